using System.Collections;
using UnityEngine;

/// <summary>
/// Places screen-space effects: at a screen point, or flying from one point to another after an
/// outward burst.
/// </summary>
public class ScreenSpaceManager : Singleton<ScreenSpaceManager>
{
    internal void MoveTo(Transform target, Vector3 screenPosition)
    {
        target.position = screenPosition;
    }

    internal void MoveTowards(Transform target, Vector3 from, Vector3 to, float force, float duration)
    {
        StartCoroutine(Moving(target, from, to, force, duration));
    }

    IEnumerator Moving(Transform target, Vector3 from, Vector3 to, float force, float duration)
    {
        var burst = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * force;
        for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
        {
            float t = elapsed / duration;
            target.position = Vector3.Lerp(from, to, t) + burst * (t * (1 - t));
            yield return null;
        }
        target.position = to;
    }
}
