using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ParticleGroup
{
    Combat
}

/// <summary>
/// Spawns the named combat effects from the pool and returns each once it has played.
/// </summary>
public class CombatParticleSpawnManager : Singleton<CombatParticleSpawnManager>
{
    [Serializable]
    public class NamedParticle
    {
        public ParticleGroup group;
        public string name;
        public GameObject prefab;
    }

    [SerializeField]
    private List<NamedParticle> particles;

    /// <summary>
    /// Plays every particle system of the effect; answers how long the longest lasts.
    /// </summary>
    internal static float PlayParticles(GameObject go)
    {
        float duration = 0;
        foreach (var particle in go.GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
            duration = Mathf.Max(duration, particle.main.duration);
        }
        return duration;
    }

    internal void Spawn(ParticleGroup group, string particleName, Transform at, Quaternion rotation)
    {
        var particle = particles.Find(p => p.group == group && p.name == particleName);
        var go = Manager<PoolManager>.Instance.ReuseObject(particle.prefab);
        go.transform.position = at.position;
        go.transform.rotation = rotation;
        StartCoroutine(Returning(go, PlayParticles(go)));
    }

    IEnumerator Returning(GameObject go, float duration)
    {
        yield return new WaitForSeconds(duration);
        Manager<PoolManager>.Instance.ReturnObject(go);
    }
}
