/*
 * Moves the environment sideways to follow the main camera.
 */
using UnityEngine;

public class TournamentEnvironmentHandler : Manager<TournamentEnvironmentHandler>
{
    private Transform myTransform;


    void Awake()
    {
        myTransform = transform;
    }

    public void UpdatePosition()
    {
        var currPosition = myTransform.position;
        // Only x follows the camera; y and z stay unchanged.
        currPosition.x = Camera.main.transform.position.x;
        // The copied Vector3 must be written back to move the transform.
        myTransform.position = currPosition;
    }
}
