/*
 * Keeps a list of instantiated copies for each prefab, keyed by the prefab reference. Reuse takes
 * the first inactive copy or makes a new one, activates it and calls PoolObject.OnObjectReuse if
 * that component is present. Returning a copy only deactivates it, so anything that deactivates a
 * copy frees it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs under this object. An inactive copy is free; a pool grows when all of its
/// copies are in use.
/// </summary>
public class PoolManager : Manager<PoolManager>
{
    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    internal void CreatePool(GameObject prefab, int size)
    {
        for (int i = 0; i < size; i++)
        {
            // Copies made here start inactive, so they are free for the next ReuseObject.
            Pool(prefab).Add(NewCopy(prefab));
        }
    }

    internal GameObject ReuseObject(GameObject prefab)
    {
        var pool = Pool(prefab);
        // Uses activeSelf, so a copy counts as free only when the copy itself is disabled, not
        // just a parent.
        var go = pool.Find(o => !o.activeSelf);
        if (go == null)
        {
            go = NewCopy(prefab);
            pool.Add(go);
        }
        // Activated before OnObjectReuse, so the copy's OnEnable runs first.
        go.SetActive(true);
        var poolObject = go.GetComponent<PoolObject>();
        if (poolObject != null)
        {
            poolObject.OnObjectReuse();
        }
        return go;
    }

    internal GameObject ReuseEnemyObject(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var go = ReuseObject(prefab);
        // Position and rotation are set after activation and OnObjectReuse, so those steps still
        // see the old transform.
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    internal void ReturnObject(GameObject go)
    {
        // Null is ignored; an object that came from no pool is just deactivated.
        if (go != null)
        {
            go.SetActive(false);
        }
    }

    List<GameObject> Pool(GameObject prefab)
    {
        if (!pools.ContainsKey(prefab))
        {
            // Pools are created on first use, so ReuseObject works without a prior CreatePool.
            pools[prefab] = new List<GameObject>();
        }
        return pools[prefab];
    }

    GameObject NewCopy(GameObject prefab)
    {
        // Copies are parented to this object, so they sit under it in the hierarchy.
        var go = Instantiate(prefab, transform);
        go.SetActive(false);
        return go;
    }
}
