/*
 * Keeps the sky dragon's Animator and the player's PlayerBehaviour on hand; PowerOff plays the
 * dragon's leave sound and calls PlayerGoBack, and Disable hides the dragon's GameObject.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SkyDragonBehaviour : MonoBehaviour 
{
    //---------------------------------------------------------
    //          Variables
    //---------------------------------------------------------
    internal Animator skyDragonAnimator;
    private PlayerBehaviour playerBehaviour;


    //---------------------------------------------------------
    //          Initializing methods
    //---------------------------------------------------------
    void OnEnable()
    {
        // OnEnable runs every time the object is activated, so the Animator is fetched again after
        // each Disable and re-enable.
        skyDragonAnimator = GetComponent<Animator>();
    }

    void Start()
    {
        // Requires an object tagged Player that has a PlayerBehaviour; PowerOff uses this
        // reference.
        playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
    }

    internal void Disable()
    {
        gameObject.SetActive(false);
    }


    //---------------------------------------------------------
    //          PowerOff Methods
    //---------------------------------------------------------
    void PowerOff()
    {
        MasterAudio.PlaySoundAndForget("skydragon_appear_leave");
        playerBehaviour.PlayerGoBack();
    }
}
