/*
 * Sets up one persistent object at launch. Awake fills NetworkEntityData's static fields (server
 * URL, device OS, device id, country code) and starts the analytics, debug and ad services, and
 * Start then brings up Firebase, Facebook and OneSignal. Status changes from the
 * InternetReachabilityVerifier are stored in CurrentNetStatus and then checked, which starts the
 * GDPR popup on the CheckLogo scene. The pause and resume callbacks end a live battle and save the
 * pause time on the way out. On the way back they compare that time to MNTimeControl's restart
 * limit to decide whether to restart the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dorteria.GDPR;
using UnityEngine.UI;

public class IRVManager : MonoBehaviour
{
    /// <summary>
    /// When true, Awake skips the reachability subscription, Fabric or SRDebug, the log switch and
    /// the platform, AppsFlyer, ad and prefs setup. The server URL, OS and country code are still
    /// set.
    /// </summary>
    public bool TEST_MODE = false;

    /// <summary>
    /// Holds Error until the verifier's first callback reaches netStatusChanged.
    /// </summary>
    public InternetReachabilityVerifier.Status CurrentNetStatus = InternetReachabilityVerifier.Status.Error;
    public InternetReachabilityVerifier _internetReachabilityVerifier;

    public eDebugLog DebugLog = eDebugLog.OFF;


    [HideInInspector]
    public bool isPaused = false;

    public static IRVManager instance;
    public eServerPick ServerPick;
    public eTutorialPass tutorialPass;
    public bool ShowADInDevMode;//광고 테스트 실기기 확인용.
    void Awake()
    {
        MNAppEvent.instance.LoadingPerformance_SendEvent("01. Before Loading", false);
        SceneManager.sceneLoaded += OnSceneLoaded;
        Debug.LogWarning("=========== Init IRVManager ");
        // A second copy destroys its own object and returns, so the first instance's setup stays
        // in force across scene loads.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        if (!TEST_MODE)
        {
            _internetReachabilityVerifier.statusChangedDelegate += netStatusChanged;
        }

        if (!TEST_MODE)
        {
            // Live starts Fabric, and every other ServerPick starts SRDebug instead.
            if (instance.ServerPick.Equals(eServerPick.Live))
            {
                Fabric.Runtime.Fabric.Initialize();
                Debug.Log("Fabric.Runtime.Fabric.Initialize();");
            }
            else
                SRDebug.Init();

            // With DebugLog OFF the Unity logger is disabled globally, so the Debug.Log calls that
            // follow print nothing.
            if (instance.DebugLog.Equals(eDebugLog.OFF))
            {
                Debug.unityLogger.logEnabled = false;
            }
        }

        // Only Dev selects the dev URL; any other ServerPick value uses the live URL.
        if (ServerPick == eServerPick.Dev)
            NetworkEntityData.ServerURL = NetworkEntityData.DevServerURL;
        else
            NetworkEntityData.ServerURL = NetworkEntityData.LiveServerURL;

        // Every platform other than iPhone, including the editor, reports "android".
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            NetworkEntityData.UserDeviceOS = "ios";
        else
            NetworkEntityData.UserDeviceOS = "android";

        if (!TEST_MODE)
        {
            NORNEVOPlatformService.instance.generate();
            NetworkEntityData.UserDeviceID= NORNEVOPlatformService.GetUniqueDeviceId();
            Debug.LogWarning(string.Format("SystemInfo.deviceUniqueIdentifier:{0},UserDeviceID:{1}", SystemInfo.deviceUniqueIdentifier, NetworkEntityData.UserDeviceID));
            AppsFlyerManager.instance.generate();
            AdNetworkManager.instance.Init();
            PlayerPrefEx.init();
        }
        // All three Chinese variants map to CHN, and any unlisted language falls back to US.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                NetworkEntityData.ContryCode = eLangCode.KR.ToString(); break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.ChineseSimplified:
                NetworkEntityData.ContryCode = eLangCode.CHN.ToString(); break;
            case SystemLanguage.Vietnamese:
                NetworkEntityData.ContryCode = eLangCode.VN.ToString(); break;
            case SystemLanguage.Thai:
                NetworkEntityData.ContryCode = eLangCode.TH.ToString(); break;
            default:
                NetworkEntityData.ContryCode = eLangCode.US.ToString(); break;
        }
    }

    private void Start()
    {
        // Without a Firebase instance Start returns early, so Facebook and OneSignal are never
        // initialized.
        if (MNFirebase.instance != null)
            MNFirebase.instance.Init();
        else
            return;

        // A ServerPick that is neither Live nor Dev leaves Facebook uninitialized.
        if(ServerPick == eServerPick.Live)
            MNFacebook.instance.Init("YOUR_FACEBOOK_APP_ID_LIVE");
        else if(ServerPick == eServerPick.Dev)
            MNFacebook.instance.Init("YOUR_FACEBOOK_APP_ID_DEV");

        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.ERROR, OneSignal.LOG_LEVEL.ERROR);
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();
        // Notifications that arrive while the app is in focus are not displayed.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.None;
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        //모든 설정은 푸시 비활성화를 기준으로 한다.
    }

    /// <summary>
    /// Only NetVerified and Offline are acted on. The GDPR popup starts only on the CheckLogo scene
    /// and only when its instance exists.
    /// </summary>
    public void CheckCurrentNetStatus()
    {
        if (CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
        {
            Debug.Log("=== NetVerified");
            if (SceneManager.GetActiveScene().name == "CheckLogo")//Intro에서는 로고가 처음에 지워지고 시작하기때문에 오브젝트 체크 조건을 안건다.
            {
                if (PopupDorteriaGDPR.Instance != null)
                    PopupDorteriaGDPR.Instance.InitGDPR();


            }
        }
        else if (CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
        {
            Debug.Log("=== Network is Offline...");
        }
    }
    void netStatusChanged(InternetReachabilityVerifier.Status newStatus)
    {
        print("InternetReachabilityVerifier.Status  = " + newStatus);
        // The field is stored before CheckCurrentNetStatus runs, because that method reads the
        // field rather than the argument.
        CurrentNetStatus = newStatus;

        if (newStatus == InternetReachabilityVerifier.Status.Error)
        {
            string verifyError = _internetReachabilityVerifier.lastError;
        }
        CheckCurrentNetStatus();
    }

    void OnApplicationFocus(bool pauseStatus)
    {
        isPaused = pauseStatus;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            isPaused = true;
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name.Equals("Stage"))
            {
                // The battle counts as live unless tutorial_step is 1 or lower, either base's hp
                // is 0 or less, or the result canvas is active. Only a live battle is ended
                // through the back-key handler.
                if (CvsBattle.instance != null && CvsBattle.instance.gameObject.activeSelf == true)
                {
                    //어플 종료시 처리

                    bool IsNowPlayingBattle = true;

                    if (MNUserData.instance != null && MNUserData.instance.tutorial_step <= 1)
                    {
                        //newbie
                        IsNowPlayingBattle = false;
                    }
                    if (MNBattle.instance != null)
                    {
                        if (MNBattle.instance._myBaseChar != null && MNBattle.instance._enemyBaseChar != null)
                        {
                            if (MNBattle.instance._myBaseChar._myStats.hp <= 0 || MNBattle.instance._enemyBaseChar._myStats.hp <= 0)
                            {
                                IsNowPlayingBattle = false;
                            }
                        }
                    }

                    if (CvsResult.instance != null)
                    {
                        if (CvsResult.instance.gameObject.activeSelf == true)
                        {
                            IsNowPlayingBattle = false;
                        }
                    }

                    //곧바로 스테이지 종료
                    if (IsNowPlayingBattle == true)
                    {
                        CvsBattle.instance.OnClickBackKey();
                    }
                }
            }
            if (MNTimeControl.instance != null)
            {
                // The Unix-second pause time saved here is subtracted from the resume time below.
                MNTimeControl.instance.pauseTimeSecond = Util.GetUnixTime();
                MNTimeControl.instance.SaveConnectedTime();
            }
        }
        else //활성화
        {
            if (isPaused)
                isPaused = false;

            // A flag set by the server alert makes the app quit as soon as it resumes.
            if (PopupServerAlert.bUpdateQuit == true)
            {
                Application.Quit();
            }

            if (MNTimeControl.instance != null)
            {
                MNTimeControl.instance.LoadConnectedTime();
                int _cur_time = Util.GetUnixTime();
                // For example, paused at 1000 and resumed at 1700 gives 700. With a
                // RESTART_TIME_SEC of 600 that triggers a restart.
                int _deltaTime = _cur_time - MNTimeControl.instance.pauseTimeSecond;

                Scene scene = SceneManager.GetActiveScene();
                string _strSceneName = scene.name;

                if (_deltaTime >= MNTimeControl.instance.RESTART_TIME_SEC)
                {
                    // Intro and CheckLogo never restart. Elsewhere the login step is marked to be
                    // passed and the pause time is cleared before the scene restarts.
                    if (_strSceneName != "Intro" && _strSceneName != "CheckLogo")
                    {
                        NORNEVOPlatformService.instance.bLoginPass = true;

                        MNTimeControl.instance.pauseTimeSecond = 0;
                        GameUtils.RestartGameScene();
                    }
                }

            }
        }
    }

    void OnApplicationQuit()
    {
        if (MNTimeControl.instance != null)
        {
            // Saving on quit keeps the connected time current when the app closes without a pause.
            MNTimeControl.instance.SaveConnectedTime();
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Intro")
        {
            MNAppEvent.instance.LoadingPerformance_SendEvent("03. Load Complete Title Resource", false);
            // The handler removes itself after the first Intro load, so the loading event is sent
            // once.
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }
    public void DestroyMe()
    {
        // The second argument lets DestroyImmediate also remove the object when it is an asset.
        DestroyImmediate(this.gameObject, true);
    }
}
