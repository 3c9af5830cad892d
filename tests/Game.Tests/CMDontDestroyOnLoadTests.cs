/*
 * Loads CheckLogo, which builds a CMDontDestroyOnLoad, then Intro and CheckLogo again, and checks
 * that the first copy survives both loads, stays the static instance and is the only one left.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CMDontDestroyOnLoadTests
{
    [Fact]
    public void OnlyTheFirstCopyIsKeptAndItOutlivesSceneLoads()
    {
        GameData.FreshWorld();
        EngineLoop.RegisterScene("CheckLogo", () => new GameObject("Keeper").AddComponent<CMDontDestroyOnLoad>());
        EngineLoop.RegisterScene("Intro", () => { });

        SceneManager.LoadScene("CheckLogo");
        EngineLoop.Step();
        CMDontDestroyOnLoad first = CMDontDestroyOnLoad.instance;
        Assert.True(first != null);

        // Coming back to the first scene builds another copy: it goes at once.
        SceneManager.LoadScene("Intro");
        EngineLoop.Step();
        SceneManager.LoadScene("CheckLogo");
        EngineLoop.Step();
        // Unity's overloaded != is false for a destroyed object, so this checks that the first
        // copy survived.
        Assert.True(first != null);
        Assert.Same(first, CMDontDestroyOnLoad.instance);
        Assert.Single(Object.FindObjectsOfType<CMDontDestroyOnLoad>());
    }
}
