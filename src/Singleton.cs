using UnityEngine;

/// <summary>
/// One instance per type, looked up in the loaded scenes. Immortalize keeps the first instance
/// across scene loads and destroys any later copy.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    private static T immortal;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = immortal != null ? immortal : FindObjectOfType<T>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Returns false for a later copy, which is destroyed at the end of the frame.
    /// </summary>
    protected bool Immortalize()
    {
        if (immortal != null && immortal != this)
        {
            Destroy(gameObject);
            return false;
        }
        immortal = instance = this as T;
        DontDestroyOnLoad(transform.root.gameObject);
        return true;
    }
}
