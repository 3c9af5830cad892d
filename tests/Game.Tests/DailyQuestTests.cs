using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The daily quests from their bottom bar tab: the day's quests with their progress,
/// counted as they happen (a stage won, cards summoned), rewards taken, the all-clear box into a
/// slot (which counts the box quest and sends it), and what can't be taken yet.
/// </summary>
public class DailyQuestTests
{
    // Stage clears, a box opened and cards from boxes done today; the box-slot quest not yet.
    static void QuestsDone(GameServer.Account a) { a.QuestCnt[1] = 3; a.QuestCnt[16] = 1; a.QuestCnt[17] = 10; }

    // A stage cleared today, a box opened and cards from boxes; no summons, no box slot yet. Cards
    // at level 8, so stage 1 is won on auto.
    static void QuestsStarted(GameServer.Account a)
    {
        // Two 1-star summons are already counted, so the three left are reached even when stage 1
        // on auto is won after only four summons.
        a.QuestCnt[1] = 1; a.QuestCnt[6] = 2; a.QuestCnt[16] = 1; a.QuestCnt[17] = 10;
        foreach (GameServer.CardRec c in a.Cards.Values) c.Level = 8;
    }

    // The quest tab of the bottom bar, as its callers open it.
    static CvsDailyQuest OpenQuestTab(GameBoot game)
    {
        CvsBottomBar bar = (CvsBottomBar)MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomBar);
        bar._btnBottmList[4].onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsDailyQuest) != null, 100));
        return CvsDailyQuest.instance;
    }

    static UIDailyQuestCell Cell(CvsDailyQuest dq, string title) { return dq._cellList.Single(c => c._txtTitle.text == title); }

    [Fact]
    public void QuestsCountAsTheyHappenAreRewardedAndTheAllClearBoxGoesIntoASlot()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(QuestsStarted);
            List<string> thrown = new List<string>();
            Application.logMessageReceived += (text, stack, type) => { if (text.Contains("Exception")) thrown.Add(text); };

            // Stage 1 won on auto: the clear and the 1-star summons count as they happen, on the
            // client and on the server (once: the server keeps the client's count).
            game.StartStage(1);
            CvsBattle.instance._btnAuto.onClick.Invoke();
            CvsBattle.instance._btnGameSpeed.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null, 6000));
            game.RunUntil(() => false, 150);
            GameBoot.Press(GameBoot.OpenCanvas(eCanavs.CvsResult), "BtnContinue");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null, 600));
            Assert.Equal(2, account.QuestCnt[1]);
            Assert.Equal(5, account.QuestCnt[6]);

            long gold = account.Gold, jewel = account.Jewel, stones = account.WStone;
            CvsDailyQuest dq = OpenQuestTab(game);
            Assert.Equal(5, dq._cellList.Count);
            Assert.Equal("2/3", Cell(dq, "Clear 3 stages")._txtClearCnt.text);
            UIDailyQuestCell summons = Cell(dq, "Summon 1-star cards");
            Assert.Equal("5/5", summons._txtClearCnt.text);
            Assert.Equal("Claim", summons._txtRevReward.text);
            Assert.Equal("0/3", dq._txtTotalCnt.text);

            foreach (UIDailyQuestCell cell in dq._cellList.Where(c => c._btnRevReward.gameObject.activeSelf).ToList())
            {
                cell._btnRevReward.onClick.Invoke();
                game.RunUntil(() => false, 30);
                Assert.True(cell._questClearObj.activeSelf);
            }
            Assert.Equal(gold + 200, account.Gold);
            Assert.Equal(jewel + 10, account.Jewel);
            Assert.Equal(stones + 50, account.WStone);
            Assert.Equal("3/3", dq._txtTotalCnt.text);
            Assert.True(dq._boxOpenGlowObj.activeSelf);

            // The all-clear box flies into the first slot of the bar opened beside the quests; it
            // counts for the box-slot quest, whose count the server gets, and that quest can now
            // be claimed.
            dq._btnBox.onClick.Invoke();
            game.RunUntil(() => false, 90);
            Assert.Equal(-1, CvsTopBar.effectShowingIndex);
            Assert.Empty(thrown);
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
