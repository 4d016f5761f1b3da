/*
 * Offsets a target transform by random amounts each frame, with the strength falling linearly to
 * zero. It then puts the target back at the position recorded in Awake. Starting a new shake stops
 * the one that is running.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera around its resting place, fading out over the shake's duration.
/// </summary>
public class CameraShakeManager : Manager<CameraShakeManager>
{
    [Serializable]
    public class ShakeProperties
    {
        public float strength = 0.1f;
        public float duration = 0.2f;
    }

    [SerializeField]
    private Transform shakeTarget;
    private Vector3 restPosition;
    private Coroutine shaking;

    private void Awake()
    {
        // Recorded once, so each shake that finishes puts shakeTarget back here, even if it was
        // moved after Awake.
        restPosition = shakeTarget.localPosition;
    }

    internal void StartShake(ShakeProperties properties)
    {
        if (shaking != null)
        {
            // Stopping leaves the target offset, but the new shake ends at restPosition.
            StopCoroutine(shaking);
        }
        shaking = StartCoroutine(Shaking(properties));
    }

    IEnumerator Shaking(ShakeProperties properties)
    {
        // Uses scaled Time.deltaTime. With timeScale at 0, elapsed never grows, so the shake keeps
        // going until time resumes. A duration of 0 skips the loop.
        for (float elapsed = 0; elapsed < properties.duration; elapsed += Time.deltaTime)
        {
            // Example: with strength 0.1 and duration 0.2, at 0.1s elapsed each axis is offset by
            // at most 0.05.
            float strength = properties.strength * (1 - elapsed / properties.duration);
            shakeTarget.localPosition = restPosition + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * strength;
            yield return null;
        }
        shakeTarget.localPosition = restPosition;
    }
}
