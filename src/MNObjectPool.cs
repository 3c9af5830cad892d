using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pools game objects by key. A key is the name of a prefab at the root of Resources (the way
/// ResourceLoader.LoadPrefab loads prefabs), and a new object is named after its key. An object
/// pushed back is handed out again before a new one is created.
/// The pool lives across scene loads (Singleton), so objects made ahead of a scene change stay.
/// </summary>
public class MNObjectPool : Singleton<MNObjectPool>
{
    // Objects waiting in the pool, by key.
    private Dictionary<string, List<GameObject>> _poolDic = new Dictionary<string, List<GameObject>>();
    // Every object the pool has made, by key (and under each other key it was pushed back with), so
    // AllPushObject can take back those still out.
    private Dictionary<string, List<GameObject>> _createdDic = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, GameObject> _prefabDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Hands out an active object for the key, a pooled one first. With a parent it is moved
    /// under that parent. Returns null when no prefab has that name.
    /// </summary>
    public GameObject PopFromPool(string key, Transform parent = null)
    {
        GameObject go = null;
        List<GameObject> pool;
        if (_poolDic.TryGetValue(key, out pool))
        {
            // Objects destroyed while pooled (e.g. with their old parent) are dropped.
            while (pool.Count > 0 && go == null)
            {
                go = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
        }

        if (go == null)
        {
            go = NewObject(key);
            if (go == null)
            {
                return null;
            }
        }

        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Takes an object back: it is switched off and, with a parent, moved under it. An object the
    /// pool made under another key is kept under this one as well. Returns false (and keeps
    /// nothing) when the object is gone, has no key or is not one the pool made, so the caller can
    /// destroy it instead; a battle's base (instantiated) stays as it is when it falls, for a
    /// continue to revive it (PopupBattleContinue.OnContinue).
    /// </summary>
    public bool PushToPool(string key, GameObject go, Transform parent = null)
    {
        if (go == null || string.IsNullOrEmpty(key) || !_createdDic.Values.Any(made => made.Contains(go)))
        {
            return false;
        }

        List<GameObject> pool;
        if (!_poolDic.TryGetValue(key, out pool))
        {
            pool = new List<GameObject>();
            _poolDic.Add(key, pool);
            _createdDic.Add(key, new List<GameObject>());
        }
        if (!_createdDic[key].Contains(go))
        {
            _createdDic[key].Add(go);
        }

        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }

        // Pushing the same object twice must not hand it out twice.
        if (!pool.Contains(go))
        {
            pool.Add(go);
        }
        return true;
    }

    /// <summary>
    /// Makes count more objects for the key ahead of use and keeps them in the pool.
    /// </summary>
    public void CreateObject(string key, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go = NewObject(key);
            if (go == null)
            {
                return;
            }

            go.SetActive(false);
            _poolDic[key].Add(go);
        }
    }

    /// <summary>
    /// Takes back every object the pool made that is still out, but those a screen (a Canvas)
    /// holds: the screen gives them back itself, and the battle's hand of cards stays through a
    /// continue (MNBattle.End, then StarGame(true)).
    /// </summary>
    public void AllPushObject()
    {
        foreach (KeyValuePair<string, List<GameObject>> pair in _createdDic)
        {
            List<GameObject> created = pair.Value;
            created.RemoveAll(x => x == null);

            for (int i = 0; i < created.Count; i++)
            {
                if (!_poolDic[pair.Key].Contains(created[i]) && created[i].GetComponentsInParent<Canvas>(true).Length == 0)
                {
                    PushToPool(pair.Key, created[i], transform);
                }
            }
        }
    }

    private GameObject NewObject(string key)
    {
        GameObject prefab;
        if (!_prefabDic.TryGetValue(key, out prefab) || prefab == null)
        {
            prefab = Resources.Load<GameObject>(key);
            if (prefab == null)
            {
                Debug.LogError("MNObjectPool : no prefab named " + key);
                return null;
            }
            _prefabDic[key] = prefab;
        }

        GameObject go = Instantiate(prefab);
        go.name = key;
        go.transform.SetParent(transform);

        if (!_poolDic.ContainsKey(key))
        {
            _poolDic.Add(key, new List<GameObject>());
            _createdDic.Add(key, new List<GameObject>());
        }
        _createdDic[key].Add(go);

        return go;
    }
}
