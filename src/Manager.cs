/*
 * Shared singleton base: Instance finds an active object of type T on first use and caches it
 * under a lock.
 */
using UnityEngine;

public abstract class Manager<T> : MonoBehaviour where T : Manager<T>
{
  private static T instance;
  private static object _lock = new object();

  internal static T Instance
  {
    get
    {
      lock (_lock)
      {
        if (instance == null)
        {
          instance = FindObjectOfType<T>();
        }
      }
      return instance;
    }
  }
}
