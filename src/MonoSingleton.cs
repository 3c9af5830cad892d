/*
 * Gives each component type T one shared instance: Instance finds an existing T in the scenes or
 * creates a hidden one, and Awake registers itself, renames its object and keeps it across scene
 * loads.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : Component
{
  private static T _instance;

  public static T Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
        if (_instance == null)
        {
            _instance = new GameObject { hideFlags = HideFlags.HideAndDontSave }.AddComponent<T>();
        }

      }
      return _instance;
    }
  }

  public virtual void Awake()
  {
    gameObject.name = typeof(T).ToString();
    DontDestroyOnLoad(gameObject);
    _instance = this as T;
  }
}
