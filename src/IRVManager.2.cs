/*
 * Sets up one persistent manager for the app's lifetime. Awake keeps a single instance, then
 * chooses debug tooling, logging, the server URL, the device OS, the device ID and a country code,
 * initializes the ad and preference services, and subscribes to reachability changes. Each
 * reachability change stores the new status in CurrentNetStatus and logs it through
 * CheckCurrentNetStatus. Pausing during a battle can trigger the battle's back-key action.
 * Resuming may request a reward video, and it quits the app when the update-quit flag is set.
 */
using UnityEngine;


public partial class IRVManager : MonoBehaviour
{

    void Awake()
    {
        Debug.LogWarning("=========== Init IRVManager ");

        // A second copy destroys itself and returns at once, so the setup below runs only for the
        // first instance, which survives scene loads.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // Live initializes Fabric. Any other ServerPick initializes SRDebug instead.
        if (instance.ServerPick.Equals(eServerPick.Live))
        {
            Fabric.Runtime.Fabric.Initialize();
            Debug.Log("Fabric.Runtime.Fabric.Initialize();");
        }
        else
            SRDebug.Init();

        // With DebugLog OFF, the logger is disabled before the log calls that follow, so those
        // calls print nothing.
        if (instance.DebugLog.Equals(eDebugLog.OFF))
            Debug.unityLogger.logEnabled = false;

        // Only Dev selects the dev URL. Every other ServerPick, Live included, gets the live URL.
        if(ServerPick.Equals(eServerPick.Dev))
            NetworkEntityData.ServerURL =  NetworkEntityData.DevServerURL;
        else
            NetworkEntityData.ServerURL = NetworkEntityData.LiveServerURL;

        // Any platform other than iPhone, the editor included, is reported as "android".
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            NetworkEntityData.UserDeviceOS = "ios";
        else
            NetworkEntityData.UserDeviceOS = "android";

        // generate runs before GetUniqueDeviceId is read.
        NORNEVOPlatformService.instance.generate();
        NetworkEntityData.UserDeviceID = NORNEVOPlatformService.GetUniqueDeviceId();
        Debug.LogWarning(string.Format("SystemInfo.deviceUniqueIdentifier:{0},UserDeviceID:{1}", SystemInfo.deviceUniqueIdentifier, NetworkEntityData.UserDeviceID));
        AppsFlyerManager.instance.generate();

        AdNetworkManager.instance.Init();
        PlayerPrefEx.init();

        // Languages not listed fall back to US, the same as English. For example, Japanese gives
        // "US".
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                NetworkEntityData.ContryCode = eLangCode.KR.ToString();
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                NetworkEntityData.ContryCode = eLangCode.CHN.ToString();
                break;
            case SystemLanguage.English:
                NetworkEntityData.ContryCode = eLangCode.US.ToString();
                break;
            case SystemLanguage.Thai:
                NetworkEntityData.ContryCode = eLangCode.TH.ToString();
                break;
            case SystemLanguage.Vietnamese:
                NetworkEntityData.ContryCode = eLangCode.VN.ToString();
                break;
            default:
                NetworkEntityData.ContryCode = eLangCode.US.ToString();
                break;
        }

        // Only the surviving instance reaches this subscription, so each status change is handled
        // once.
        _internetReachabilityVerifier.statusChangedDelegate += netStatusChanged;

    }

    private void Start()
    {
        MNFirebase.instance.Init();
    }

	public void CheckCurrentNetStatus()
	{
		if (CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
		{
			Debug.Log("=== NetVerified");
		}
		else if (CurrentNetStatus == InternetReachabilityVerifier.Status.NetNotAvailable)
		{
			Debug.Log("=== Network is Offline...");
		}
	}


    void netStatusChanged(InternetReachabilityVerifier.Status newStatus)
    {
        print("InternetReachabilityVerifier.Status  = " + newStatus);

		CurrentNetStatus = newStatus;

        if (newStatus == InternetReachabilityVerifier.Status.Error)
        {
            string error = _internetReachabilityVerifier.lastError;
        }
        CheckCurrentNetStatus();
    }

    private void OnApplicationFocus(bool pauseStatus)
	{

        isPaused = pauseStatus;
    }

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			isPaused = true;

            if (CvsBattle.instance != null && CvsBattle.instance.gameObject.activeSelf)
            {
                // bDo stays true unless the battle is PvP, tutorial_step is 2 or less, or either
                // side's hp has reached zero. Only then does pausing call OnClickBackKey.
                bool bDo = true;
                if (MNUserData.instance != null)
                {
                    if (MNUserData.instance.InGameType == eInGameType.PvP)
                        bDo = false;
                    if (MNUserData.instance.tutorial_step <= 2)
                        bDo = false;
                }

                if(MNBattle.instance != null)
                {
                    if (MNBattle.instance._myBaseChar != null && MNBattle.instance._enemyBaseChar != null)
                    {
                        if (MNBattle.instance._myBaseChar._myStats.hp <= 0 || MNBattle.instance._enemyBaseChar._myStats.hp <= 0)
                            bDo = false;
                    }
                }

                if (bDo)
                    CvsBattle.instance.OnClickBackKey();
            }
        }
		else
        {
			if (isPaused)
			{
				isPaused = false;
			}

			// On resume, a reward video is requested only when none is loaded, and only if the ad
			// manager exists.
			if(AdNetworkManager.instance != null && AdNetworkManager.instance.IsRwdAdLoaded() == false)
			{
                Debug.LogWarning("=== 앱 멈췄다가 들어왔을 때 광고 요청!!!");
			    AdNetworkManager.instance.RequestRewardBasedVideo();
			}

			// When PopupServerAlert.bUpdateQuit is set, returning to the app closes it.
			if (PopupServerAlert.bUpdateQuit)
			{
				Application.Quit();
			}
		}
    }

    private void OnApplicationQuit()
    {
    }

    public void DestroyMe()
	{
		// The true argument lets DestroyImmediate remove the object even if it is an asset.
		DestroyImmediate(gameObject, true);
	}
}
