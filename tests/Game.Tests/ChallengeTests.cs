using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The challenge mode from its bottom bar tab (job 36): joining a difficulty, picking the deck,
/// the bonus card and a reshuffle, giving up with the result; and the refusals on the way.
/// </summary>
public class ChallengeTests
{
    static T Find<T>(Component root, string path) where T : Component { return root.transform.Find(path).GetComponent<T>(); }

    // Today's free entry taken: the gold and jewel entries are offered.
    static void FreeEntryUsed(GameBoot game, GameServer.Account a) { a.Challenge.FreeDateKey = (int)(game.Server.Game.Clock() / 86400); }

    // The challenge tab of the bottom bar, as its callers open it, once the challenge info is in.
    static CvsChallenge OpenChallengeTab(GameBoot game)
    {
        CvsBottomBar bar = (CvsBottomBar)MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomBar);
        bar._btnBottmList[3].onClick.Invoke();
        Assert.True(game.RunUntil(() => CvsChallenge.instance != null && CvsChallenge.instance.transform.Find("Main/JoinGold").gameObject.activeSelf, 200));
        return CvsChallenge.instance;
    }

    // Picks the first card on offer that is not in the challenge deck yet, through its card info's Add.
    static int PickCard(GameBoot game, Transform offer)
    {
        UIDeckCard card = offer.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UIDeckCard>())
            .First(c => c != null && MNUserData.instance.GetChallengeCardData(c._cardData.card_idx) == null);
        card._btn.onClick.Invoke();
        Assert.True(PopupCardInfo.instance._btnAdd.gameObject.activeSelf);
        PopupCardInfo.instance._btnAdd.onClick.Invoke();
        game.RunUntil(() => false, 30);
        return card._cardData.card_idx;
    }

    [Fact]
    public void JoiningForGoldPickingTheDeckAndGivingUpEndsTheRunWithItsResult()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Level = 5; a.Gold = 5000; a.Jewel = 50; FreeEntryUsed(game, a); });
            CvsChallenge ch = OpenChallengeTab(game);
            Assert.Equal("1000", Find<Text>(ch, "Main/JoinGold/Price").text);
            Assert.Equal("20", Find<Text>(ch, "Main/JoinJewel/Price").text);

            Find<Button>(ch, "Main/JoinGold").onClick.Invoke();
            Assert.True(game.RunUntil(() => ch.transform.Find("Stage/DeckSelection/_heroRoot").childCount == 4, 100));
            Assert.Equal(4000, account.Gold);
            Assert.Equal(1, account.Challenge.State);
            Assert.Equal(1, account.Challenge.PriceType);

            // The general first, then cards: the second pick opens the bonus card (gold) and
            // reshuffles (jewels) before it picks.
            int general = PickCard(game, ch.transform.Find("Stage/DeckSelection/_heroRoot"));
            Transform offer = ch.transform.Find("Stage/DeckSelection/Cards");
            Assert.Equal("Pick a card [2/6]", Find<Text>(ch, "Stage/DeckSelection/_selectedDeckCount").text);
            Find<Button>(ch, "Stage/DeckSelection/Cards/BonusCard/_button").onClick.Invoke();
            game.RunUntil(() => false, 30);
            Assert.Equal(3700, account.Gold);
            Assert.Equal(account.Challenge.CacheCard.Card4Bn + account.Challenge.CacheCard.Card5Bn, 1);
            Find<Button>(ch, "Stage/DeckSelection/_refreshButton").onClick.Invoke();
            game.RunUntil(() => false, 30);
            Assert.Equal(40, account.Jewel);
            Assert.Equal(1, account.Challenge.CardRefresh);
            Assert.Equal("2/3", Find<Text>(ch, "Stage/DeckSelection/_refreshCount").text);
            int[] cards = Enumerable.Range(0, 5).Select(i => PickCard(game, offer)).ToArray();

            // The deck is the round's on the server, and the run's time has started.
            GameServer.ChallengeRound round = account.Challenge.Rounds[0];
            Assert.Equal(general, round.GeneralIdx);
            Assert.Equal(cards, round.Slots);
            Assert.True(account.Challenge.StartTime > 0);
            Assert.True(ch.transform.Find("Stage/CommonButtons/EnterBattle").gameObject.activeInHierarchy);
            Assert.Equal("Round 1[Normal]", Find<Text>(ch, "Stage/_stageTitle").text);

            ch.OnClickGiveupButton();
            game.RunUntil(() => false, 10);
            ((PopupChallengeGiveup)GameBoot.OpenCanvas(eCanavs.PopupChallengeGiveup)).OnClickGiveUp();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupChallengeResult) != null, 100));
            PopupChallengeResult result = (PopupChallengeResult)GameBoot.OpenCanvas(eCanavs.PopupChallengeResult);
            Assert.Equal("You gave up the challenge.", Find<Text>(result, "_subTitle").text);
            Assert.Equal("-", Find<Text>(result, "_roundNumber").text);
            Assert.True(result.transform.Find("_noRewardIcon").gameObject.activeSelf);

            Find<Button>(result, "_btnOk").onClick.Invoke();
            Assert.True(game.RunUntil(() => ch.transform.Find("Main").gameObject.activeSelf, 100));
            Assert.Equal(0, account.Challenge.State);
        }
    }

    [Fact]
    public void TooLittleGoldAndALockedModeShowTheGamesMessagesAndChangeNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Level = 5; a.Gold = 500; FreeEntryUsed(game, a); });
            CvsChallenge ch = OpenChallengeTab(game);

            // Hard opens at level 10: the mode stays Normal.
            Find<Button>(ch, "Main/ModeSelect/Modes/Hard").onClick.Invoke();
            Assert.Equal("Hard opens at level 10.", Object.FindObjectsOfType<UISimpleAlert>().Last()._txtDesc.text);
            Assert.Equal(eDifficultyMode.Normal, MNUserData.instance._challSelectedMode);

            Find<Button>(ch, "Main/JoinGold").onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge) != null, 100));
            Assert.Equal("Not enough gold", Find<Text>(GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge), "_txtTitle").text);
            Assert.Equal(500, account.Gold);
            Assert.Equal(0, account.Challenge.State);
            Assert.True(ch.transform.Find("Main").gameObject.activeSelf);
        }
    }
}
