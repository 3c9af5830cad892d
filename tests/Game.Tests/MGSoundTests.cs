/*
 * Builds an MGSound by hand, with two background and three effect speakers, on a holder kept
 * inactive until its arrays are set. It then plays effects against four sound files added to the
 * resources. The test checks that a loop with a play time stops on its own, and which speaker each
 * later effect lands on. Dispose puts back the resources path that ResourcesWith replaced.
 */
using System;
using UnityEngine;
using Xunit;

public class MGSoundTests : IDisposable
{
    /// <summary>
    /// The resources path from before the test, restored in Dispose.
    /// </summary>
    readonly string _resourcesBefore;

    public MGSoundTests()
    {
        GameData.FreshWorld();
        _resourcesBefore = GameData.ResourcesWith(
            "RealSound/tws_sfx_lobby_all_count.wav", "", "RealSound/tws_sfx_magic_blackhole_03_loop.wav", "",
            "RealSound/tws_sfx_lobby_click.wav", "", "RealSound/tws_sfx_lobby_reward_normal.wav", "");
        PlayerPrefEx.init();
        PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
    }

    public void Dispose()
    {
        EngineLoop.ResourcesPath = _resourcesBefore;
    }

    static GameObject Speaker(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<AudioSource>();
        return go;
    }

    [Fact]
    public void AnEffectWithAPlayTimeStopsAfterThatTime()
    {
        GameObject holder = new GameObject("MGSound");
        // Unity does not run Awake on an inactive object, so MGSound starts only after its
        // speakers are assigned below.
        holder.SetActive(false);
        MGSound sound = holder.AddComponent<MGSound>();
        sound._bgmObj = new[] { Speaker("Bgm0", holder.transform), Speaker("Bgm1", holder.transform) };
        sound._effObj = new[] { Speaker("Eff0", holder.transform), Speaker("Eff1", holder.transform), Speaker("Eff2", holder.transform) };
        sound._singleEffObj = Speaker("Single", holder.transform);
        holder.SetActive(true);

        // CvsResult's counting sound: a loop for 0.45 s. A loop with no play time goes on.
        AudioSource counting = MGSound.instance.playEff("tws_sfx_lobby_all_count", 1f, true, 0.45f).mySource;
        AudioSource hole = MGSound.instance.playEff("tws_sfx_magic_blackhole_03_loop", 1f, true, -1f).mySource;
        Assert.True(counting.isPlaying);

        EngineLoop.Step(12);
        Assert.True(counting.isPlaying);
        EngineLoop.Step(3);
        // The 0.45 s stop falls between the 12th and the 15th step.
        Assert.False(counting.isPlaying);
        EngineLoop.Step(30);
        Assert.True(hole.isPlaying);

        // A running loop is not cut off by other effects, but the speaker of a loop that has
        // stopped plays them again.
        EffectSource click = MGSound.instance.playEff("tws_sfx_lobby_click");
        // Counting's speaker is stopped and the hole's speaker still plays, so the click takes the
        // third speaker and the reward reuses counting's.
        EffectSource reward = MGSound.instance.playEff("tws_sfx_lobby_reward_normal");
        Assert.NotNull(reward);
        Assert.Equal("tws_sfx_lobby_click", click.myName);
        Assert.Same(counting, reward.mySource);
        Assert.True(hole.isPlaying);
        Assert.Equal("tws_sfx_magic_blackhole_03_loop", hole.clip.name);
    }
}
