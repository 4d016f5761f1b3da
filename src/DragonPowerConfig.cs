/*
 * Asset that groups the orb settings with two prefabs for a power effect.
 */
using UnityEngine;

public class DragonPowerConfig : ScriptableObject
{
    public OrbParticleConfig orbParticleConfig;
    public GameObject powerFullPrefab;
    public GameObject powerConsumePrefab;
}
