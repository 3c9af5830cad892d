/*
 * Routes Photon's networked prefab creation and removal through MNObjectPool once Start registers
 * this component as PhotonNetwork.PrefabPool.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class PunSmartPoolBridge : MonoBehaviour, IPunPrefabPool
{
    public void Start() {
        PhotonNetwork.PrefabPool = this;
    }

    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation) {
        Debug.LogWarning("Instantiate Prefab: " + prefabId);
        var go = MNObjectPool.Instance.PopFromPool(prefabId, null);
        go.transform.position = position;
        go.transform.rotation = rotation;
        // The name is set to the prefab id so Destroy can return the object under the same pool
        // key.
        go.name = prefabId;
        return go;
    }

    public void Destroy(GameObject gameObject) {
        MNObjectPool.Instance.PushToPool(gameObject.name, gameObject, null);
    }
}
