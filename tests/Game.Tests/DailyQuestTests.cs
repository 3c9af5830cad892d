using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The daily quests from their bottom bar tab (job 37): the day's quests with their progress,
/// rewards taken, the all-clear box into a slot (which counts the box quest and sends it), and
/// what can't be taken yet.
/// </summary>
public class DailyQuestTests
{
    // Stage clears, a box opened and cards from boxes done today; the box-slot quest not yet.
    static void QuestsDone(GameServer.Account a) { a.QuestCnt[1] = 3; a.QuestCnt[16] = 1; a.QuestCnt[17] = 10; }

    // The quest tab of the bottom bar, as its callers open it (the box slot bar beside it).
    static CvsDailyQuest OpenQuestTab(GameBoot game)
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot);
        CvsBottomBar bar = (CvsBottomBar)MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomBar);
        bar._btnBottmList[4].onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsDailyQuest) != null, 100));
        return CvsDailyQuest.instance;
    }

    static UIDailyQuestCell Cell(CvsDailyQuest dq, string title) { return dq._cellList.Single(c => c._txtTitle.text == title); }

    [Fact]
    public void FinishedQuestsAreRewardedAndTheAllClearBoxGoesIntoASlot()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(QuestsDone);
            long gold = account.Gold, jewel = account.Jewel, stones = account.WStone;
            CvsDailyQuest dq = OpenQuestTab(game);
            Assert.Equal(4, dq._cellList.Count);
            UIDailyQuestCell stages = Cell(dq, "Clear 3 stages");
            Assert.Equal("3/3", stages._txtClearCnt.text);
            Assert.Equal("Claim", stages._txtRevReward.text);
            Assert.Equal("0/3", dq._txtTotalCnt.text);

            foreach (UIDailyQuestCell cell in dq._cellList.Where(c => c._btnRevReward.gameObject.activeSelf).ToList())
            {
                cell._btnRevReward.onClick.Invoke();
                game.RunUntil(() => false, 30);
                Assert.True(cell._questClearObj.activeSelf);
            }
            Assert.Equal(gold + 300, account.Gold);
            Assert.Equal(jewel + 10, account.Jewel);
            Assert.Equal(stones + 50, account.WStone);
            Assert.Equal("3/3", dq._txtTotalCnt.text);
            Assert.True(dq._boxOpenGlowObj.activeSelf);

            // The all-clear box goes into the first slot; it counts for the box-slot quest, whose
            // count the server gets, and that quest can now be claimed.
            dq._btnBox.onClick.Invoke();
            game.RunUntil(() => false, 90);
            Assert.Equal(101, account.Slots[0].BoxIdx);
            Assert.Equal(101, MNUserData.instance._userBoxIdxList[0]);
            Assert.Contains(99, account.QuestDone);
            Assert.Equal(1, account.QuestCnt[15]);
            UIDailyQuestCell boxSlot = Cell(dq, "Put a box in a slot");
            Assert.Equal("1/1", boxSlot._txtClearCnt.text);
            Assert.True(boxSlot._btnRevReward.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AQuestsGoOpensItsScreen()
    {
        using (GameBoot game = new GameBoot())
        {
            game.BootToLobby();
            Cell(OpenQuestTab(game), "Clear 3 stages")._btnQuickMove.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsWorldMap) != null, 30));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsDailyQuest));

            Cell(OpenQuestTab(game), "Open a box")._btnQuickMove.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) != null, 30));
        }
    }

    [Fact]
    public void UnfinishedQuestsAndTheBoxBeforeAllAreDoneCannotBeTaken()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(QuestsDone);
            CvsDailyQuest dq = OpenQuestTab(game);
            int sent = game.Server.RequestCount;

            // The box-slot quest is at 0/1: no reward button, the way to its screen instead.
            UIDailyQuestCell boxSlot = Cell(dq, "Put a box in a slot");
            Assert.Equal("0/1", boxSlot._txtClearCnt.text);
            Assert.False(boxSlot._btnRevReward.gameObject.activeSelf);
            Assert.True(boxSlot._btnQuickMove.gameObject.activeSelf);

            // The box before three rewards are taken shows what it holds.
            dq._btnBox.onClick.Invoke();
            game.RunUntil(() => false, 10);
            PopupEpisodeRewardBoxInfo info = (PopupEpisodeRewardBoxInfo)GameBoot.OpenCanvas(eCanavs.PopupEpisodeRewardBoxInfo);
            Assert.NotNull(info);
            Assert.Equal("Iron box", info._txtChestName.text);
            Assert.Equal(2, info.transform.Find("Items").childCount);

            Assert.Equal(sent, game.Server.RequestCount);
            Assert.Empty(account.QuestDone);
            Assert.Equal(0, account.Slots[0].BoxIdx);
        }
    }
}
