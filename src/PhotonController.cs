/*
 * Keeps the last awakened instance in a static field; serialization writes and reads nothing.
 */
using UnityEngine;
using Photon.Pun;

public class PhotonController : MonoBehaviourPunCallbacks, IPunObservable
{
    public static PhotonController instance;

    void Awake()
    {
        instance = this;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }
}
