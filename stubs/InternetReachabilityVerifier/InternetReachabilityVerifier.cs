// Stand-in for Internet Reachability Verifier (the Asset Store component, global
// MonoBehaviour), as IRVManager.cs and MNNetwork.cs use it. The real one also fetches a check URL;
// here no host from the code is ever called, so the check is plain: the network is verified while
// Application.internetReachability says it is reachable, checked from Start on every frame and
// on forceReverification (Offline, with lastError, while it is not). statusChangedDelegate is told
// each change of status.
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

    void Update()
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
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            lastError = "internet not reachable";
            SetStatus(Status.Offline);
            return;
        }
        SetStatus(Status.NetVerified);
    }

    private void SetStatus(Status newStatus)
    {
        if (_status == newStatus) return;
        _status = newStatus;
        if (statusChangedDelegate != null) statusChangedDelegate(newStatus);
    }
}
