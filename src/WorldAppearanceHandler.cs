/*
 * Activates only the tournament world in tournament mode, and only the normal world otherwise,
 * once at Awake.
 */
using UnityEngine;

public class WorldAppearanceHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject normalWorld;

    [SerializeField]
    private GameObject tournamentWorld;

    private void Awake()
    {
        normalWorld.SetActive(!TournamentManager.IsTournamentMode);
        tournamentWorld.SetActive(TournamentManager.IsTournamentMode);
    }
}
