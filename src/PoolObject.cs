using UnityEngine;

/// <summary>
/// An object that PoolManager reuses: disabling it returns it to its pool.
/// </summary>
public class PoolObject : MonoBehaviour
{
    internal virtual void OnObjectReuse()
    {
    }

    internal void Disable()
    {
        gameObject.SetActive(false);
    }
}
