/*
 * A lazy generic singleton for MonoBehaviours. Instance returns the cached T, finds one in the
 * scene, or creates a persistent GameObject with a new T and calls Init on it. Once
 * OnApplicationQuit has run, Instance returns null so that nothing is created during shutdown.
 */
using System;
using UnityEngine;

public partial class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	static Singleton()
	{
		Singleton<T>._lock = new object();
		Singleton<T>.applicationIsQuitting = false;
	}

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
			if (Singleton<T>.applicationIsQuitting)
			{
				return (T)((object)null);
			}
			object @lock = Singleton<T>._lock;
			T result;
			lock (@lock)
			{
				if (Singleton<T>._instance == null)
				{
					Singleton<T>._instance = (T)((object)UnityEngine.Object.FindObjectOfType(typeof(T)));
					// When more than one T exists, the first one found is cached and returned as
					// it is, and Init is not called.
					if (UnityEngine.Object.FindObjectsOfType(typeof(T)).Length > 1)
					{
						result = Singleton<T>._instance;
						return result;
					}
					if (Singleton<T>._instance == null)
					{
						GameObject gameObject = new GameObject();
						Singleton<T>._instance = gameObject.AddComponent<T>();
						gameObject.name = "[ " + typeof(T) + " ]";
						UnityEngine.Object.DontDestroyOnLoad(gameObject);
						Singleton<T>._instance.Init();
					}
				}
				result = Singleton<T>._instance;
			}
			return result;
		}
	}

	public void OnApplicationQuit()
	{
		Singleton<T>.applicationIsQuitting = true;
	}
}
