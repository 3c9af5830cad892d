using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class UtilTests
{
    public UtilTests()
    {
        GameData.FreshWorld();
    }

    [Fact]
    public void GoodsAndCountdownsReadAsTheScreensShowThem()
    {
        CultureInfo before = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("1,234,567", Util.GetThousandCommaText(1234567));
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
        }

        // Shop and quest refresh timers: hours past a day are not wrapped.
        Assert.Equal("25:01:01", Util.GetReplaceTime(90061));
        Assert.Equal("00:00:00", Util.GetReplaceTime(-5));
        // Dispatch and special-shop waits: the two largest parts.
        Assert.Equal("1h 30m", Util.GetReplaceTime2(5400));
        Assert.Equal("1m 35s", Util.GetReplaceTime2(95));
        Assert.Equal("40s", Util.GetReplaceTime2(40));
        // Box and battle clocks: minutes:seconds under an hour.
        Assert.Equal("02:05", Util.GetReplaceTime3(125));
        Assert.Equal("1:02:05", Util.GetReplaceTime3(3725));
        // Mail expiry and dispatch times count whole days first.
        Assert.Equal("1d 2h", Util.GetReplaceTimeFullDay2(93600));
        Assert.Equal("1h 0m", Util.GetReplaceTimeFullDay2(3600));
        // Challenge clear times.
        Assert.Equal("01:02:05", Util.HHmmssFromNumeric(3725));
    }

    [Fact]
    public void IsSafeRangeAcceptsOnlyAnExistingElement()
    {
        List<int> times = new List<int> { 5, 6, 7 };
        Assert.True(times.IsSafeRange(0));
        Assert.True(times.IsSafeRange(2));
        Assert.False(times.IsSafeRange(3));
        Assert.False(times.IsSafeRange(-1));
        Assert.False(new List<int>().IsSafeRange(0));
        Assert.False(Util.IsSafeRange((List<int>)null, 0));
        Assert.True(new[] { "a" }.IsSafeRange(0));
    }

    [Fact]
    public void SummonRangeIsTheCardsOwnPlusTalentAndVayneForItsSide()
    {
        GameData.Managers();
        GameData.SpecCards("[{\"Idx\":101,\"Name\":\"Archer\",\"SmRng\":3},{\"Idx\":102,\"Name\":\"Knight\",\"SmRng\":0}]");
        CardData archer = new CardData { _eCard = eCard.Archer };
        CardData knight = new CardData { _eCard = eCard.Knight };

        Assert.Equal(3f, Util.GetSummonRange(eTeamType.My, archer));
        Assert.Equal(0f, Util.GetSummonRange(eTeamType.My, knight));

        // The summon-range talent (Value 0.5 a point, 2 points) widens the player's side only.
        for (int i = 1; i <= 34; i++)
            MNUserData.instance._spec_attribute.Add(new characteristicAttributeData { Idx = i, Value = i == (int)AttributeType.SUMMONS_RNAGE_UP + 1 ? 0.5f : 0f });
        CharacteristicManager.characteristicList.Add(new characteristicData { idx = (int)AttributeType.SUMMONS_RNAGE_UP + 1, point = 2 });
        Assert.Equal(4f, Util.GetSummonRange(eTeamType.My, archer));
        Assert.Equal(3f, Util.GetSummonRange(eTeamType.Enemy, archer));

        // A living Vayne Zeolite adds its range to its own side's summons (CharVayneZeolite).
        GameObject battle = new GameObject("MNBattle");
        battle.SetActive(false);
        battle.AddComponent<MNBattle>().TEST_MODE = true;
        battle.SetActive(true);
        MNBattle.instance._addVayneUnitSummonRange = 1.5f;
        MNBattle.instance._addEnemyVayneUnitSummonRange = 2f;
        Assert.Equal(5.5f, Util.GetSummonRange(eTeamType.My, archer));
        Assert.Equal(5f, Util.GetSummonRange(eTeamType.Enemy, archer));
    }

    [Fact]
    public void TheCameraShowsTheMapWidthItIsAskedFor()
    {
        // The map runs from -mapSize to +mapSize with the area behind each base on both sides.
        Assert.Equal((1280f + GlobalNew.BASE_BACK_AREA) * 2f, Util.GetScrollMapSize(1280f));

        int w = Screen.width, h = Screen.height;
        try
        {
            Screen.width = 1920;
            Screen.height = 1080;
            float size = Util.GetCameraSize(1480f);
            // An orthographic size is half the view's height; half its width is size * aspect,
            // in world units (a map unit is a hundredth).
            Assert.Equal(1480f, size * 1920f / 1080f * 100f, 2);
        }
        finally
        {
            Screen.width = w;
            Screen.height = h;
        }
    }

    [Fact]
    public void TheSpecCacheReadsBackWhatItSaved()
    {
        GameObject holder = new GameObject("Manger");
        holder.SetActive(false);
        holder.AddComponent<Manger>()._managerPrefab = new GameObject[0];
        holder.SetActive(true);
        PlayerPrefEx.init();

        string json = "{\"result\":[{\"Idx\":101,\"Name\":\"Archer\",\"Desc\":\"궁수 \\\"A\\\"\"}]}";
        SpecDataXML.SaveSpecDataJson(MNNetwork.NetWork_Type.spec_card, 3, json);

        string file = Path.Combine(EngineLoop.PersistentDataPath, "spec_card.json");
        Assert.NotEqual(json, File.ReadAllText(file));
        Assert.Equal(json, SpecDataXML.LoadSpecDataJson(MNNetwork.NetWork_Type.spec_card, 3));
        // A newer version on the server is fetched again.
        Assert.Null(SpecDataXML.LoadSpecDataJson(MNNetwork.NetWork_Type.spec_card, 4));
    }
}
