// Stand-in for Photon PUN 2 (Photon.Pun), only what PhotonController.cs and PunSmartPoolBridge.cs
// use. Offline: there is no Photon server and nothing here connects, so PUN never calls
// OnPhotonSerializeView or the prefab pool. (MNPhoton.cs and PvpEvent.cs, the old real-time
// arena, are out of the build.)
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
    }

    /// <summary>The stream of a networked object's state; with no connection nothing is sent.</summary>
    public class PhotonStream
    {
    }

    public struct PhotonMessageInfo
    {
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    public static class PhotonNetwork
    {
        /// <summary>The pool PUN would instantiate and destroy networked objects through.</summary>
        public static IPunPrefabPool PrefabPool { get; set; }

        // A fresh boot of the stand-in engine (EngineLoop.Reset) has no pool registered.
        static PhotonNetwork()
        {
            EngineLoop.Resetting += () => PrefabPool = null;
        }
    }
}
