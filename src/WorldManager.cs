using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world that is played: the selected one, or the tournament world in tournament mode. World ids
/// count from 1 in the worlds' order; 0 means the selected code names no world.
/// </summary>
public class WorldManager : Singleton<WorldManager>
{
    [SerializeField]
    private List<WorldScriptableObject> worlds;
    [SerializeField]
    private WorldScriptableObject tournamentWorld;

    internal int CurrentWorldID
    {
        get { return worlds.FindIndex(w => w.code == Singleton<UserDataManager>.Instance.worldEquip.equippedItemCode) + 1; }
    }

    internal WorldScriptableObject CurrentWorld
    {
        get { return TournamentManager.IsTournamentMode ? tournamentWorld : worlds[CurrentWorldID - 1]; }
    }

    internal int ScoreNeededToGetKey
    {
        get { return CurrentWorld.scoreNeededToGetKey; }
    }

    private void Awake()
    {
        Immortalize();
    }

    internal void SetCurrentWorld(int worldID)
    {
        Singleton<UserDataManager>.Instance.worldEquip.Equip(worlds[worldID - 1].code);
    }
}
