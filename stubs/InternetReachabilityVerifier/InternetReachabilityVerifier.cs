// Stand-in for Internet Reachability Verifier (the Asset Store component, global
// MonoBehaviour), as IRVManager.cs and MNNetwork.cs use it. The real one fetches a check URL; here
// nothing from the code is ever called, and the network the game uses is this machine's, so the
// check is plain: it passes when the component starts (status NetVerified) and again on
// forceReverification. statusChangedDelegate is told each change of status.
using System.Collections;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status
    {
        Offline,
        Error,
        NetVerified
    }

    public delegate void StatusChangedDelegate(Status newStatus);

    public event StatusChangedDelegate statusChangedDelegate;

    /// <summary>Why the last check failed; empty while none has.</summary>
    public string lastError = "";

    private Status _status = Status.Offline;

    void Start()
    {
        Verify();
    }

    /// <summary>Runs the check again.</summary>
    public void forceReverification()
    {
        Verify();
    }

    /// <summary>Yields until the status is NetVerified.</summary>
    public IEnumerator waitForNetVerifiedStatus()
    {
        while (_status != Status.NetVerified)
            yield return null;
    }

    private void Verify()
    {
        SetStatus(Status.NetVerified);
    }

    private void SetStatus(Status newStatus)
    {
        if (_status == newStatus) return;
        _status = newStatus;
        if (statusChangedDelegate != null) statusChangedDelegate(newStatus);
    }
}
