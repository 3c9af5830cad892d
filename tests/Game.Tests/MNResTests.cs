/*
 * Checks that MNRes finds sprites by the names and 0-based indexes its callers use. It also checks
 * that a simple alert is cloned into the canvas group as its last child and later removed. Both
 * tests wire the components by hand on GameObjects, and the constructor resets the world before
 * each test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MNResTests
{
    public MNResTests()
    {
        GameData.FreshWorld();
    }

    static Sprite Art(string name)
    {
        // Sprites are loaded from the Art folder of the resources.
        return Resources.Load<Sprite>("Art/" + name);
    }

    [Fact]
    public void SpritesAreFoundByTheNamesAndRanksCallersAskWith()
    {
        Sprite okButton = Art("btn-ok"), archerSmall = Art("Archer_s");
        Sprite[] rankBgs = { Art("bg_normal"), Art("bg_special"), Art("bg_rare"), Art("bg_epic") };
        Sprite[] stars = { Art("star_1"), Art("star_2"), Art("star_3") };

        GameObject holder = new GameObject("MNRes");
        // Kept inactive so MNRes does not start before its sprite arrays are assigned.
        holder.SetActive(false);
        MNRes res = holder.AddComponent<MNRes>();
        res._uiSprites = new[] { okButton };
        res._thumSprites = new[] { archerSmall };
        res._rateBgSprites = rankBgs;
        res._starSprites = stars;
        holder.SetActive(true);

        // A merged sprite list keeps "-" as "_" (ResourceLoader asks by SpriteName).
        Assert.Same(okButton, MNRes.instance.GetUiSprite("btn_ok"));
        Assert.Same(archerSmall, MNRes.instance.GetThumSprite(eCard.Archer + "_s"));
        // Ranks 1-4 and stars 1-3 are asked for as rank - 1 and star - 1.
        Assert.Same(rankBgs[2], MNRes.instance.GetRateBgSprite(3 - 1));
        Assert.Same(stars[0], MNRes.instance.GetStarSprite(1 - 1));
    }

    [Fact]
    public void ASimpleAlertShowsItsTextOnTopAndGoesAway()
    {
        GameObject manger = new GameObject("Manger");
        manger.SetActive(false);
        // Manger gets no manager prefabs and a bare CvsGroup transform, which the alert will be
        // placed under.
        manger.AddComponent<Manger>()._managerPrefab = new GameObject[0];
        manger.GetComponent<Manger>().cvsGroupTs = new GameObject("CvsGroup").transform;
        manger.SetActive(true);
        // CvsLobby makes the group's single child before the alert.
        new GameObject("CvsLobby").transform.SetParent(Manger.instance.cvsGroupTs);

        GameObject clone = new GameObject("UISimpleAlert");
        // The alert template stays inactive; only its clone is shown.
        clone.SetActive(false);
        clone.AddComponent<CanvasGroup>();
        UISimpleAlert cloneAlert = clone.AddComponent<UISimpleAlert>();
        cloneAlert._txtDesc = new GameObject("Desc").AddComponent<Text>();
        cloneAlert._txtDesc.transform.SetParent(clone.transform);
        GameObject holder = new GameObject("MNRes");
        holder.AddComponent<MNRes>()._simpleAlertClone = cloneAlert;

        MNRes.instance.ShowSimpleAlert("Saved");

        Transform group = Manger.instance.cvsGroupTs;
        // The shown alert is the group's last child.
        Transform shown = group.GetChild(group.childCount - 1);
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Equal("Saved", shown.GetComponent<UISimpleAlert>()._txtDesc.text);

        EngineLoop.Step(30 * 5);
        // After 150 steps only CvsLobby is left, so the alert has gone.
        Assert.Equal(1, group.childCount);
    }
}
