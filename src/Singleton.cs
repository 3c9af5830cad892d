/*
 * Gives each subclass T one shared instance. Instance first looks for an existing T in the scene.
 * If none is found, it creates a GameObject that persists across scene loads, adds T, and calls
 * Init only on that new instance. After the application starts quitting, Instance returns null so
 * nothing is created.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _instance;

    private static System.Object _lock = new System.Object();
    private static bool applicationIsQuitting = false;

    private void Awake()
    {
    }

    public virtual void Init()
    {

    }

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    int numberOfInstances = FindObjectsOfType(typeof(T)).Length;

                    // With several copies in the scene, the first one found is cached and
                    // returned, and no new object is made.
                    if (numberOfInstances > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "[ " + typeof(T).ToString() + " ]";

                        DontDestroyOnLoad(singleton);

                        (_instance as Singleton<T>).Init();
                    }
                }

                return _instance;
            }
        }
    }

    public void OnApplicationQuit()
    {
        // The flag is static per T, so a quit on any instance disables Instance for that whole
        // type.
        Singleton<T>.applicationIsQuitting = true;
    }

}
