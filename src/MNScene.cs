/*
 * Keeps one persistent scene switcher that loads Unity scenes, tracks a back stack of earlier
 * scene names and starts matching background music. LoadScene is the entry point. It stores the
 * extra parameters and can push the current name onto the stack. It then shows a loading canvas
 * and loads either through the LoadSceneAsync coroutine or through LoadSceneSync. Both paths set
 * up tooltips first, hide the loading canvas afterwards and open the canvas named by the first
 * extra parameter; only the async path also frees unused assets and runs the one-shot loaded
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MNScene : MonoBehaviour
{
    /// <summary>
    /// Scene loaded by MoveHomeScene and compared in LoadScene to pick the lobby music.
    /// </summary>
    static readonly string _homeScene = "NewLobby";
    public static MNScene instance;
  

    /// <summary>
    /// Name of the last requested scene; it starts empty, so a first stacked LoadScene pushes an
    /// empty string.
    /// </summary>
    string _nameScene = string.Empty;
    Stack<string> _sceneStack = new Stack<string>();
    AsyncOperation _unLoadDone;
    /// <summary>
    /// Canvas to open after the next load; it is set from the first extra parameter and reset to
    /// None once used.
    /// </summary>
    eCanavs _defaultActiveCanvas = eCanavs.None;
    string[] _extraParams = new string[0];
    public string[] ExtraParams { get { return _extraParams; } }

    public GameObject _goCvs;
    public Transform _panel;

    #region Mono Function

    void Awake()
    {        
        // A later copy destroys itself, so only the first instance stays registered and survives
        // scene changes.
        if ( instance )
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);

        SceneManager.sceneLoaded += OnLevelFinishedLoading;
        _sceneStack.Clear();
    }

    public void DestroyMe()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        DestroyImmediate(this.gameObject, true);
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }
    #endregion
    Action _loadedCallback;
    /// <summary>
    /// The stored callback fires once after the next async load and is then cleared; the sync path
    /// never calls it.
    /// </summary>
    public void SetSceneLoadedCallBack(Action loadedCallback)
    {
        _loadedCallback = loadedCallback;
    }

    #region Public
    /// <summary>
    /// LoadScene runs with stackScene false, so nothing is pushed, and the clear then drops all
    /// back history.
    /// </summary>
    public void MoveHomeScene(params string[] extraParams)
    {
        LoadScene(_homeScene, false, true, extraParams);
        _sceneStack.Clear();
    }

    public void MoveBackScene(params string[] extraParams)
    {
        // With an empty stack, going back falls through to the home scene.
        if ( _sceneStack.Count < 1 )
        {
            MoveHomeScene(extraParams);
            return;
        }

        string scene = _sceneStack.Pop();
        LoadScene(scene, false, true, extraParams);
    }

    public void LoadScene(string sceneName, bool stackScene = true, bool loadAsync = true, params string[] extraParams)
    {
        MovementEffects.Timing.KillCoroutines();
        
        var currentSceneName = _nameScene;
        _extraParams = extraParams;
        // Pushes the scene being left. For example, loading "Stage" from "NewLobby" pushes
        // "NewLobby", which a later MoveBackScene pops.
        if ( stackScene )
        {
            _sceneStack.Push(_nameScene);
        }

        _nameScene = sceneName;

        // The first extra parameter must name an eCanavs member, because Enum.Parse throws on any
        // other string. With no parameters, the earlier value is kept.
        if(0 != extraParams.Length)
        {
            _defaultActiveCanvas = (eCanavs)Enum.Parse(typeof(eCanavs), extraParams[0]);
        }

        if ( _goCvs != null )
        {
            _goCvs.gameObject.SetActive(true);
        }

        if (loadAsync)
            StartCoroutine(LoadSceneAsync(_nameScene));
        else
            LoadSceneSync(_nameScene);

        // Music is chosen right after the load starts; on the async path the new scene is still
        // loading at this point.
        if (_nameScene.Equals(_homeScene))
        {
            // 로비(?)로 이동 하는 경우

            // 앱 켜고 잡혀온 경우는 BGM 재생 안 함
            if (currentSceneName.Equals("Intro"))
            {
                return;
            }

            MGSound.instance.playBgm("tws_bgm_lobby", true);
        }
        else if (_nameScene.Equals("Stage"))
        {
            // 스테이지(인게임)로 이동 하는 경우
            switch(MNUserData.instance.InGameType)
            {
                // The track follows MNUserData's in-game type, and any other type leaves the
                // current music playing.
                case eInGameType.Adventure:
                    {
                        MGSound.instance.playBgm("tws_bgm_ingame", true);
                        break;
                    }
                case eInGameType.Challenge:
                    {
                        MGSound.instance.playBgm("tws_bgm_challenge", true);
                        break;
                    }
                case eInGameType.PvP:
                    {
                        MGSound.instance.playBgm("tws_bgm_arena", true);
                        break;
                    }
            }
        }
    }

    #endregion


    #region Coroutine Function 
    IEnumerator UnloadState()
    {
        // Begins unloading unused assets, forces a garbage collection and then polls each frame
        // until the unload reports done.
        _unLoadDone = Resources.UnloadUnusedAssets();
        System.GC.Collect();

        while ( true )
        {
            if ( _unLoadDone.isDone )
            {
                StopCoroutine(UnloadState());
                Util.Log("Resources.UnloadUnusedAssets() 완료");
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Waits four seconds for PvP and two otherwise before loading, while the loading canvas stays
    /// visible.
    /// </summary>
    IEnumerator LoadSceneAsync(string sceneName)
    {
        LoadUiSetting();

        if (MNUserData.instance != null && MNUserData.instance.InGameType == eInGameType.PvP)
            yield return new WaitForSeconds(4f);
        else
            yield return new WaitForSeconds(2f);

        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        while ( !async.isDone )
        {
            yield return null;
        }

        // An "Intro" on top of the stack means this load left the intro scene, so a
        // loading-performance event is sent.
        if (_sceneStack.Count > 0 && _sceneStack.Peek().Equals("Intro"))
        {
            MNAppEvent.instance.LoadingPerformance_SendEvent("20. Load Complete Lobby Scene", false);
        }

        if ( _goCvs != null)
        {
            _goCvs.SetActive(false);
        }

        StartCoroutine(UnloadState());

        if ( eCanavs.None != _defaultActiveCanvas)
        {
            MNUI.instance.StackFullScreen(_defaultActiveCanvas);
            _defaultActiveCanvas = eCanavs.None;
        }

        if ( null != _loadedCallback)
        {
            _loadedCallback();
            _loadedCallback = null;
        }
    }

    public GameObject[] _goTooltip;
    public GameObject _goArenaInfo;
    /// <summary>
    /// In PvP it hides every tooltip object, shows the arena info and creates a tooltip under
    /// _panel at y -270. Otherwise it hides the arena info and, if a ToolTipManager exists, creates
    /// one at y -240.
    /// </summary>
    private void LoadUiSetting()
    {
        // 결투장인 경우 설정
        if (MNUserData.instance != null && MNUserData.instance.InGameType == eInGameType.PvP)
        {
            for (int i = 0; i < _goTooltip.Length; i++)
            {
                _goTooltip[i].SetActive(false);
            }
            _goArenaInfo.SetActive(true);
            MonoSingleton<ToolTipManager>.Instance.CreateToolTip(_panel, new Vector3(0, -270, 0), new Vector3(1f, 1f, 1f));
        }
        else
        {
            _goArenaInfo.SetActive(false);
            if (null != MonoSingleton<ToolTipManager>.Instance)
            {
                MonoSingleton<ToolTipManager>.Instance.CreateToolTip(_panel, new Vector3(0, -240, 0), new Vector3(1f, 1f, 1f));
            }
        }
    }

    void LoadSceneSync(string sceneName)
    {
        LoadUiSetting();

        // Single mode replaces all loaded scenes; this object survives because Awake marked it
        // DontDestroyOnLoad.
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

        if (_sceneStack.Count > 0 && _sceneStack.Peek().Equals("Intro"))
        {
            MNAppEvent.instance.LoadingPerformance_SendEvent("20. Load Complete Lobby Scene", false);
        }

        if (_goCvs != null)
        {
            _goCvs.SetActive(false);
        }

        if (eCanavs.None != _defaultActiveCanvas)
        {
            MNUI.instance.OnActiveCanvas(_defaultActiveCanvas, true);
            _defaultActiveCanvas = eCanavs.None;
        }
    }
    #endregion


    #region System Event Callback Function

    /// <summary>
    /// Subscribed in Awake and removed in DestroyMe and OnDestroy; its empty body means
    /// scene-loaded events trigger nothing here.
    /// </summary>
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode loadMode)
    {
    }

    #endregion

}
