/*
 * Each test starts from GameData.FreshWorld and calls PlayerPrefEx.init before use. Lists and
 * dictionaries read back as stored, and setting a different pref version and then calling init
 * again removes stored keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerPrefExTests
{
    public PlayerPrefExTests()
    {
        GameData.FreshWorld();
    }

    [Fact]
    public void ListAndDictionaryComeBackAsStored()
    {
        PlayerPrefEx.init();
        PlayerPrefEx.setList("deck", new List<int> { 3, 1, 2 });
        PlayerPrefEx.setDic("cards", new Dictionary<string, int> { { "archer", 4 } });

        Assert.Equal(new List<int> { 3, 1, 2 }, PlayerPrefEx.getList<int>("deck"));
        Assert.Equal(4, PlayerPrefEx.getDic<string, int>("cards")["archer"]);
    }

    [Fact]
    public void AnotherPrefVersionClearsTheStoredValues()
    {
        PlayerPrefEx.init();
        PlayerPrefEx.setInt("stage", 7);
        PlayerPrefEx.setPrefVersion("9.9.9 ");
        // This second init, after the version change, is the one that clears the stage key.
        PlayerPrefEx.init();
        Assert.False(PlayerPrefs.HasKey("stage"));
        PlayerPrefEx.setPrefVersion("0.0.1 ");
    }
}
