/*
 * Routes Photon network instantiation and destruction through MNObjectPool, keyed by prefab id.
 */
using UnityEngine;
using Photon.Pun;

public class PunSmartPoolBridge : MonoBehaviour, IPunPrefabPool
{
    public void Start()
    {
        PhotonNetwork.PrefabPool = this;
    }

    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        Debug.LogWarning("Instantiate Prefab: " + prefabId);

        GameObject result = MNObjectPool.Instance.PopFromPool(prefabId);
        result.transform.position = position;
        result.transform.rotation = rotation;
        // Naming the object after its prefab id lets Destroy return it to the matching pool,
        // because PushToPool is keyed by that name.
        result.name = prefabId;

        return result;
    }

    public void Destroy(GameObject gameObject)
    {
        MNObjectPool.Instance.PushToPool(gameObject.name, gameObject);
    }
}
