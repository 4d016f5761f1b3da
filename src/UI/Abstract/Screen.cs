using UnityEngine;

namespace UI.Abstract
{
    /// <summary>
    /// A screen of the loaded scene, reached through its static Instance; null when the scene has none.
    /// </summary>
    public abstract class Screen<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
