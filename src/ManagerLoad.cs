/*
 * Persistent root that instantiates each _managerPrefab entry as its child once; any later
 * ManagerLoad sees instance set and destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ManagerLoad : MonoBehaviour
{
    public static ManagerLoad instance = null;

    public GameObject[] _managerPrefab;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            for (int i = 0; i < _managerPrefab.Length; i++)
            {
                GameObject manager = Instantiate(_managerPrefab[i]);
                manager.transform.SetParent(transform);
                manager.transform.localPosition = new Vector3(0, 0, 0);
            }
            Debug.LogWarning("Awake ManagerLoad");
        }
    }

    /// <summary>
    /// Destroys this root together with every manager instantiated under it.
    /// </summary>
    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }
}
