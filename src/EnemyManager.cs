/*
 * Keeps the registered enemies in a list and calls each one's ManageUpdate every frame. It also
 * exposes the burnt materials and a shared speed value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// The live enemies, in the order they came; each is updated from here.
/// </summary>
public class EnemyManager : Manager<EnemyManager>
{
    [SerializeField]
    private Material[] burntMaterials;
    private readonly List<EnemyBehaviour> enemies = new List<EnemyBehaviour>();

    internal float Speed { get; set; }

    internal ReadOnlyCollection<EnemyBehaviour> Enemies
    {
        // AsReadOnly wraps the live list, so callers see later adds and removes but cannot change
        // the list.
        get { return enemies.AsReadOnly(); }
    }

    internal Material[] BurntMaterials
    {
        get { return burntMaterials; }
    }

    internal void AddEnemy(EnemyBehaviour enemy)
    {
        // There is no duplicate check: an enemy added twice is updated twice per frame, and Remove
        // takes out only one entry.
        enemies.Add(enemy);
    }

    internal void RemoveEnemy(EnemyBehaviour enemy)
    {
        enemies.Remove(enemy);
    }

    void Update()
    {
        // Iterates over a copy, so ManageUpdate can add or remove enemies without breaking the
        // loop.
        foreach (var enemy in enemies.ToArray())
        {
            enemy.ManageUpdate();
        }
    }
}
