/*
 * Asset that holds a single prefab reference for a particle effect.
 */
using UnityEngine;

public class ButtonHitParticleConfig : ScriptableObject
{
    public GameObject prefab;
}
