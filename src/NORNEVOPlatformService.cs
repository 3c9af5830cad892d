using System;

using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class NORNEVOPlatformService : MonoBehaviour
{
    private static NORNEVOPlatformService _instance;
    public static NORNEVOPlatformService instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NORNEVOPlatformService)) as NORNEVOPlatformService;
                if (_instance == null)
                {
                    var obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<NORNEVOPlatformService>();
                }
            }
            return _instance;
        }
    }

    public void generate()
    {
        Debug.LogWarning("NORNEVOPlatformService is Generated!");
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        Init();
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);//if we're currently in the editor, we have to use DestroyImmediate.
    }

    public bool isAutoLogin = true;

    public string _googleIdToken = null;

    public bool bLoginPass = false;

    private static PlayGamesClientConfiguration _GPGConfig;

    public static bool LoginState {
        get { return UnityEngine.Social.localUser.authenticated; }
    }

    public static String UserName {
        get { return Social.localUser.userName; }
    }

    private void Init() {
        _GPGConfig = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(_GPGConfig);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }


    #region Google
    public void GoogleLogin(Action onEndCall = null)
    {
        Init();

        if (instance.isAutoLogin)
        {
            string osName = "blank";

#if UNITY_ANDROID
            osName = "GooglePlay";
#elif UNITY_IOS
            osName = "Game Center";
#endif

            Login((bool succeess, string errormessage) =>
            {
                Debug.Log(String.Format("{0}!! :: {1}, ErrorMessage :: {2}, Name: :: {3}", osName, succeess, errormessage, Social.localUser.userName));
                bLoginPass = succeess;

                if(onEndCall != null)
                    onEndCall();

            });
        }
    }

    private void Login(Action<bool, string> onResult = null)
    {
        Social.localUser.Authenticate(onResult);
    }

    public void GoogleLogout(Action onEndCall = null)
    {
        if(bLoginPass)
        {
            PlayGamesPlatform.Instance.SignOut();
            bLoginPass = false;

            if(onEndCall != null)
                onEndCall();
        }
    }
    #endregion

    public static string GetUniqueDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

}
