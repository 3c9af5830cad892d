using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The challenge mode from its bottom bar tab: joining a difficulty, picking the deck,
/// a round played in the Stage battle and ended or left, the goblin shop, giving up with the
/// result, its box and the ranking; and the refusals on the way.
/// </summary>
public class ChallengeTests
{
    static T Find<T>(Component root, string path) where T : Component { return root.transform.Find(path).GetComponent<T>(); }

    // Today's free entry taken: the gold and jewel entries are offered.
    static void FreeEntryUsed(GameBoot game, GameServer.Account a) { a.Challenge.FreeDateKey = (int)(game.Server.Game.Clock() / 86400); }

    // The challenge tab of the bottom bar, as its callers open it, once the challenge info is in.
    static CvsChallenge OpenChallengeTab(GameBoot game, string join)
    {
        CvsBottomBar bar = (CvsBottomBar)MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomBar);
        bar._btnBottmList[3].onClick.Invoke();
        Assert.True(game.RunUntil(() => CvsChallenge.instance != null && CvsChallenge.instance.transform.Find(join).gameObject.activeSelf, 200));
        return CvsChallenge.instance;
    }

    // Picks the first card on offer that is not in the challenge deck yet, through its card info's Add.
    static int PickCard(GameBoot game, CvsChallenge ch, string offer = "Stage/DeckSelection/Cards")
    {
        UIDeckCard card = ch.transform.Find(offer).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UIDeckCard>())
            .First(c => c != null && MNUserData.instance.GetChallengeCardData(c._cardData.card_idx) == null);
        card._btn.onClick.Invoke();
        Assert.True(PopupCardInfo.instance._btnAdd.gameObject.activeSelf);
        PopupCardInfo.instance._btnAdd.onClick.Invoke();
        game.RunUntil(() => false, 30);
        return card._cardData.card_idx;
    }

    // Joins with the button, picks the general and five cards (after the first, between picks: the
    // bonus card and a reshuffle when asked), and enters the round's battle with auto play.
    static void JoinPickAndEnterBattle(GameBoot game, CvsChallenge ch, string join, bool bonusAndReshuffle = false)
    {
        Find<Button>(ch, join).onClick.Invoke();
        Assert.True(game.RunUntil(() => ch.transform.Find("Stage/DeckSelection/_heroRoot").childCount == 4, 100));
        PickCard(game, ch, "Stage/DeckSelection/_heroRoot");
        if (bonusAndReshuffle)
        {
            Find<Button>(ch, "Stage/DeckSelection/Cards/BonusCard/_button").onClick.Invoke();
            game.RunUntil(() => false, 30);
            Find<Button>(ch, "Stage/DeckSelection/_refreshButton").onClick.Invoke();
            game.RunUntil(() => false, 30);
        }
        for (int i = 0; i < 5; i++) PickCard(game, ch);
        Find<Button>(ch, "Stage/CommonButtons/EnterBattle").onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNBattle.instance != null, 600));
        CvsBattle.instance._btnAuto.onClick.Invoke();
        CvsBattle.instance._btnGameSpeed.onClick.Invoke();
    }

    [Fact]
    public void ARoundIsWonInTheBattleAndTheRunGivenUpEndsWithItsBoxAndRank()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => a.Level = 5);
            CvsChallenge ch = OpenChallengeTab(game, "Main/JoinFree");
            JoinPickAndEnterBattle(game, ch, "Main/JoinFree");

            // The round plays its stage with the challenge deck's general for a base.
            GameServer.ChallengeRound round = account.Challenge.Rounds[0];
            Assert.Equal(1, account.Challenge.Playing);
            Assert.Equal(round.RoundIdx, MNBattle.instance._stageData.specStageData.idx);
            Assert.StartsWith(MNSpecData.instance.GetCardData(round.GeneralIdx).eCard.ToString(), MNBattle.instance._myBaseChar.name);

            // With the merge abilities (spec_card 5) the round takes 1 700 to 9 500 frames on auto.
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null, 15000));
            CvsResult result = (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
            Assert.True(result._goPnClear.activeSelf);
            game.RunUntil(() => false, 60);
            Assert.Equal(2, round.Clear);
            Assert.Equal(2, account.Challenge.RoundNext);

            // Back on the challenge screen, round 2 starts with a card to pick.
            GameBoot.Press(result, "BtnContinue");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsChallenge) != null, 600));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsBattle));
            Assert.Equal("Round 2[Normal]", Find<Text>(ch, "Stage/_stageTitle").text);
            Assert.True(ch.transform.Find("Stage/DeckSelection").gameObject.activeSelf);

            Find<Button>(ch, "Stage/CommonButtons/Giveup").onClick.Invoke();
            game.RunUntil(() => false, 10);
            GameBoot.Press(GameBoot.OpenCanvas(eCanavs.PopupChallengeGiveup), "_giveupBtn");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupChallengeResult) != null, 100));
            PopupChallengeResult popup = (PopupChallengeResult)GameBoot.OpenCanvas(eCanavs.PopupChallengeResult);
            Assert.Equal("You gave up the challenge.", Find<Text>(popup, "_subTitle").text);
            Assert.Equal("1", Find<Text>(popup, "_roundNumber").text);
            Assert.Equal("1", Find<Text>(popup, "_rank").text);
            Assert.True(popup.transform.Find("_rewardBoxIcon").gameObject.activeSelf);

            // The box of round 1 (80) opens with its gold and cards, and the run is over.
            long gold = account.Gold;
            int pieces = account.Cards.Values.Sum(c => c.Count);
            Find<Button>(popup, "_btnOk").onClick.Invoke();
            Assert.True(game.RunUntil(() => ch.transform.Find("Main").gameObject.activeSelf, 200));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            Assert.InRange(account.Gold - gold, 100, 200);
            Assert.True(account.Cards.Values.Sum(c => c.Count) > pieces);
            Assert.Equal(0, account.Challenge.State);

            Find<Button>(ch, "CommonButtons/Ranking").onClick.Invoke();
            game.RunUntil(() => false, 60);
            CanvasR rank = GameBoot.OpenCanvas(eCanavs.PopupChallengeRank);
            Assert.Equal("1", Find<Text>(rank, "MyRank/_txtRank").text);
            Assert.Equal(account.Nickname, Find<Text>(rank, "MyRank/_txtNickname").text);
            Assert.Equal("Round 1", Find<Text>(rank, "MyRank/_txtRound").text);
        }
    }

    [Fact]
    public void LeavingARoundCostsAHeartAndTheGoblinShopSellsItsCards()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Level = 5; a.Gold = 5000; a.Jewel = 50; FreeEntryUsed(game, a); });
            CvsChallenge ch = OpenChallengeTab(game, "Main/JoinGold");
            Assert.Equal("1000", Find<Text>(ch, "Main/JoinGold/Price").text);
            JoinPickAndEnterBattle(game, ch, "Main/JoinGold", true);
            // The entry (1000) and the bonus card (300) in gold, the reshuffle (10) in jewels.
            Assert.Equal(3700, account.Gold);
            Assert.Equal(40, account.Jewel);
            Assert.Equal(1, account.Challenge.CardRefresh);

            game.RunUntil(() => false, 100);
            CvsBattle.instance._btnClose.onClick.Invoke();
            ((PopupGameExit)GameBoot.OpenCanvas(eCanavs.PopupGameExit))._btnYes.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsChallenge) != null, 600));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsBattle));
            Assert.Equal(2, account.Challenge.Heart);
            Assert.Equal(1, account.Challenge.RoundNext);

            // The round is played again; the goblin shop opens before it.
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupChallengeGoblinShop) != null, 200));
            Transform offers = PopupChallengeGoblinShop.instance._scrollObj.transform;
            UIGoblinShopCell first = offers.GetChild(0).GetComponent<UIGoblinShopCell>();
            GameServer.ShopOffer offer = account.Challenge.Shop[0];
            int owned = account.Cards.TryGetValue(offer.ItemIdx, out GameServer.CardRec card) ? card.Count : 0;
            Assert.Equal(offer.Price.ToString(), first._txtPrice.text);
            first._btnBuy.onClick.Invoke();
            game.RunUntil(() => false, 30);
            Assert.True(first._soldoutObj.activeSelf);
            Assert.Equal(3700 - offer.Price, account.Gold);
            Assert.Equal(owned + offer.ItemCnt, account.Cards[offer.ItemIdx].Count);

            // Too few jewels for the last offer: the shop's special offers show, nothing is bought.
            account.Jewel = 0;
            offers.GetChild(3).GetComponent<UIGoblinShopCell>()._btnBuy.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupChallengeGoblinShopSpecial) != null, 60));
            Assert.Equal(0, account.Challenge.Shop[3].Bought);
            Assert.Equal(0, account.Jewel);
        }
    }

    [Fact]
    public void ADeckCardThatTwoShuffleRowsNameIsOfferedOnlyOnce()
    {
        // Round 1 won with the Musketeer (28) in the deck. Round 2's pack always offers it, and a
        // third of its shuffles name it again in the first drawn group; four runs of a shuffle and
        // three reshuffles almost surely meet that.
        for (int run = 0; run < 4; run++)
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Level = 5; a.Jewel = 50;
                a.Challenge = new GameServer.ChallengeRec { State = 1, Heart = 3, HeartMax = 3, RoundNext = 2, StartTime = game.Server.Game.Clock() };
                a.Challenge.Rounds.Add(new GameServer.ChallengeRound { Round = 1, RoundIdx = 10101, Clear = 2, GeneralIdx = 21, GeneralLv = 1,
                    Slots = new[] { 23, 24, 25, 27, 28 }, SlotLv = new[] { 2, 2, 2, 2, 2 } });
            });
            CvsChallenge ch = OpenChallengeTab(game, "Stage/DeckSelection");

            // Each offer (as the game saves it) holds four or five cards, the Musketeer once.
            for (int i = 0; i < 4; i++)
            {
                if (i > 0) Find<Button>(ch, "Stage/DeckSelection/_refreshButton").onClick.Invoke();
                game.RunUntil(() => false, 10);
                Assert.Equal(i, account.Challenge.CardRefresh);
                int[] offer = account.Challenge.CacheCard.Cards.Where(c => c != 0).ToArray();
                Assert.InRange(offer.Length, 4, 5);
                Assert.Single(offer, 28);
            }
        }
    }

    [Fact]
    public void TooLittleGoldAndALockedModeShowTheGamesMessagesAndChangeNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Level = 5; a.Gold = 500; FreeEntryUsed(game, a); });
            CvsChallenge ch = OpenChallengeTab(game, "Main/JoinGold");

            // Hard opens at level 10: the mode stays Normal.
            Find<Button>(ch, "Main/ModeSelect/Modes/Hard").onClick.Invoke();
            Assert.Equal("Hard opens at level 10.", GameBoot.LastAlert());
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
