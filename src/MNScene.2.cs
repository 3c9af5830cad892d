/*
 * Keeps one instance alive across scene loads and loads scenes asynchronously behind a canvas with
 * a progress bar. It chooses background music from the target scene and the in-game type. Once
 * loading finishes, it hides the canvas and starts releasing unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class MNScene : MonoBehaviour
{
    void Awake()
    {
        // The first instance wins; later copies destroy themselves at once, so only one survives
        // scene changes.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    string _nameScene;
    public void LoadScene(string nameScene, string prevSceneName = "")
    {
        // Stops running Timing coroutines before switching scenes.
        MovementEffects.Timing.KillCoroutines();
        _nameScene = nameScene;

        _goCvs.gameObject.SetActive(true);
        _progressBarObj.Value = 0;
        StartCoroutine(LoadSceneSync(_nameScene));

        if(nameScene.Equals("Lobby"))
        {
            // Arriving from "Intro" keeps the current music; a Stage with any other game type also
            // starts no new track.
            if(!prevSceneName.Equals("Intro"))
            {
                MGSound.instance.playBgm("tws_bgm_lobby", true);
            }
        }
        else if( nameScene.Equals("Stage"))
        {
            if(MNUserData.instance.InGameType == eInGameType.Adventure)
            {
                MGSound.instance.playBgm("tws_bgm_ingame", true);
            }
            else if(MNUserData.instance.InGameType == eInGameType.Challenge)
            {
                MGSound.instance.playBgm("tws_bgm_challenge", true);
            }
            else if(MNUserData.instance.InGameType == eInGameType.PvP)
            {
                MGSound.instance.playBgm("tws_bgm_arena", true);
            }
        }
    }

    AsyncOperation _unLoadDone;
    IEnumerator UnloadState()
    {
        _unLoadDone = Resources.UnloadUnusedAssets();
        System.GC.Collect();

        while (true)
        {
            if (_unLoadDone.isDone)
            {
                StopCoroutine(UnloadState());
                Util.Log("Resources.UnloadUnusedAssets() 완료");
                break;
            }
            yield return null;
        }
    }

    IEnumerator LoadSceneSync(string nomScene)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(nomScene);
        while (!async.isDone)
        {
            // Unity reports loading progress only up to 0.9, so dividing rescales it to 0..1; for
            // example, 0.45 becomes 0.5.
            _progressBarObj.Value = async.progress / 0.9f;
            yield return null;
        }
        // The canvas is hidden only after the load completes, and asset unloading starts
        // afterwards.
        _goCvs.SetActive(false);
        StartCoroutine(UnloadState());
    }

    public void DestroyMe()
    {
        // Passing true also permits destroying assets.
        DestroyImmediate(gameObject, true);
    }
}
