/*
 * Gives each MonoBehaviour type T one shared instance that survives scene loads. Awake registers
 * the first instance and destroys later duplicate components. Instance returns the registered one,
 * or, when read before any Awake, finds or creates one. Each closed type T has its own static
 * fields.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public abstract class ASingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;
        protected static bool isQuitting = false;

        public static T Instance
        {
            get
            {
                // While quitting, the stored value is returned as is, possibly null, so no new
                // object is created during shutdown.
                if ((isQuitting) ||
                    (instance != null))
                {
                    return instance;
                }

                Debug.LogWarning("[" + typeof(T) + "] Singleton accessed before Awake was called! " +
                    "Does the Singleton exist in the scene?");

                var instances = FindObjectsOfType<T>();
                if (instances.Length == 0)
                {
                    GameObject go = new GameObject(typeof(T).ToString());
                    instance = go.AddComponent<T>();
                }
                else
                {
                    if (instances.Length > 1)
                    {
                        Debug.LogWarning("Warning: more than one Singleton of type " + typeof(T).ToString()
                            + " found! Deleting others.");
                        for (int i = 1; i < instances.Length; i++)
                        {
                            // Only the extra components are destroyed, not their GameObjects;
                            // index 0 is kept.
                            Destroy(instances[i]);
                        }
                    }
                    instance = instances[0];
                }

                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;

                // Detached to the scene root because DontDestroyOnLoad applies to root objects.
                transform.SetParent(null);

                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
                Destroy(this);
            }
        }

        void OnApplicationQuit()
        {
            isQuitting = true;
        }
    }
}
