/*
 * Wraps Google Play Games sign-in in a persistent singleton. Awake configures and activates the
 * Play Games platform with saved games enabled, GoogleLogin authenticates through Unity's Social
 * API, and GoogleLogout signs out. The login result is kept in bLoginPass, which GoogleLogout
 * checks, so signing out only happens after a successful GoogleLogin. Static helpers read the
 * authenticated state, the user name and the device identifier.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Stores;

public partial class NORNEVOPlatformService : MonoBehaviour
{
    /// <summary>
    /// If no instance exists in the scene, a hidden GameObject is created; adding the component
    /// triggers Awake, which registers it and runs Init.
    /// </summary>
    public static NORNEVOPlatformService instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NORNEVOPlatformService)) as NORNEVOPlatformService;

                if (_instance == null)
                {
                    var _go = new GameObject();

                    _go.hideFlags = HideFlags.HideAndDontSave;
                    _instance = _go.AddComponent<NORNEVOPlatformService>();
                }
            }
            return _instance;

        }
    }


    public void generate() { Debug.LogWarning("NORNEVOPlatformService is Generated!"); }

    /// <summary>
    /// Init runs on every Awake, including on a duplicate that Destroy is about to remove.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }


        Init();
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }

    #region WirthCalcUtil
    public static bool LoginState
    {
        get { return Social.localUser.authenticated; }
    }
    public static string UserName
    {
        get { return Social.localUser.userName; }
    }
    #endregion



    void Init()
    {
        _GPGConfig = new PlayGamesClientConfiguration
         .Builder()
        .EnableSavedGames()
        .Build();


        PlayGamesPlatform.InitializeInstance(_GPGConfig);
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Reinitializes the platform before each attempt. When isAutoLogin is false nothing happens
    /// and onEndCall is never invoked; otherwise onEndCall runs once authentication reports,
    /// whether it succeeded or failed.
    /// </summary>
    public void GoogleLogin(Action onEndCall = null)
    {
        Init();

        if (instance.isAutoLogin == true)
        {
            Login((succeess, errormessage) =>
            {
                Debug.Log(string.Format(@"GooglePlay Login!! :: {0}, ErrorMessage :: {1}, Name: :: {2}"
                                                                , succeess
                                                                , errormessage
                                                                , Social.localUser.userName));
                bLoginPass = succeess;


                if (onEndCall != null)
                {
                    onEndCall();
                }
            });
        }

    }


    void Login(Action<bool, string> onResult = null)
    {
        Social.localUser.Authenticate(onResult);
    }

    /// <summary>
    /// Does nothing, and skips onEndCall, unless the last GoogleLogin succeeded.
    /// </summary>
    public void GoogleLogout(Action onEndCall = null)
    {
        if (bLoginPass == true)
        {
            PlayGamesPlatform.Instance.SignOut();
            bLoginPass = false;

            if (onEndCall != null)
            {
                onEndCall();
            }
        }
    }

    public static string GetUniqueDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

}
