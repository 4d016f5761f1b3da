using UnityEngine;

/// <summary>
/// An orb that waits delay seconds, bursts out by force and flies for duration seconds, then an
/// end effect where it lands.
/// </summary>
public class OrbParticleConfig : ScriptableObject
{
    public float delay;
    public float force;
    public float duration;
    public GameObject prefab;
    public GameObject endPrefab;
}
