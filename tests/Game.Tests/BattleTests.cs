using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The adventure battle, from the lobby to its end, through the game's own code on the host's
/// Stage scene and the server stand-in: the player turns on auto play and the x2 speed, the
/// battle plays on the frame loop, and a base falls (or the player gives up).
/// </summary>
public class BattleTests
{
    /// <summary>The stage started from the lobby as the player starts it, then the player's auto and speed buttons.</summary>
    static void StartStage(GameBoot game, int stage, bool auto = true)
    {
        game.StartStage(stage);
        if (auto) CvsBattle.instance._btnAuto.onClick.Invoke();
        CvsBattle.instance._btnGameSpeed.onClick.Invoke();
    }

    static JObject StageSpec(GameBoot game, int stage)
    {
        return game.Server.Game.Specs.Stage(stage);
    }

    // Plays until the result screen (after the continue popup, when one opens) has shown.
    static CvsResult PlayToResult(GameBoot game)
    {
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null || GameBoot.OpenCanvas(eCanavs.PopupBattleContinue) != null, 6000));
        game.RunUntil(() => false, 150);
        return (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
    }

    static void ContinueToLobby(GameBoot game, CvsResult result)
    {
        GameBoot.Press(result, "BtnContinue");
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null, 600));
        Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsBattle));
    }

    [Fact]
    public void Stage1IsWonAndItsRewardsShownAndAdded()
    {
        using (GameBoot game = new GameBoot())
        {
            // Cards at level 8, so the stage is won well within its star time.
            GameServer.Account account = game.BootToLobby(a => { foreach (GameServer.CardRec c in a.Cards.Values) c.Level = 8; });
            JObject spec = StageSpec(game, 1);
            int energy = account.Energy, exp = account.Exp, stones = account.WStone;
            long gold = account.Gold;

            StartStage(game, 1, false);
            Assert.Equal(energy - (int)spec["UseEnergy"], account.Energy);

            // The deck's five cards are drawn into the hand's slots; using one summons its unit.
            Assert.True(game.RunUntil(() => CvsBattle.instance._cardListRT.Count == 5, 300));
            UICard card = CvsBattle.instance._slotList[0]._uiCard;
            eCard summoned = card._cardData._eCard;
            CvsBattle.instance.OnUseCard(card);
            Assert.False(CvsBattle.instance._cardListRT.Contains(card._rectTransform));
            Assert.True(game.RunUntil(() => MNBattle.instance._myList.Any(u => u._eCard == summoned), 60));

            CvsBattle.instance._btnAuto.onClick.Invoke();
            Assert.True(CvsBattle.instance.autoMerge);
            CvsResult result = PlayToResult(game);

            Assert.True(MNUserData.instance._recentBattleResult);
            Assert.True(result._goPnClear.activeSelf);
            GameServer.StageRec cleared = account.Stages[1];
            Assert.Equal(1, cleared.Star1);
            Assert.Equal(cleared.Star1 + cleared.Star2 + cleared.Star3, result._goStarIcon.Count(star => star.activeSelf));
            Assert.Equal(new[] { "+" + spec["RwdExp1"], "+" + spec["RwdGold1"], "+" + spec["RwdWs1"] }, result._txtRewardCntList.Select(t => t.text));
            Assert.Equal(1, cleared.Clear);
            Assert.Equal(gold + (int)spec["RwdGold1"], account.Gold);
            Assert.Equal(exp + (int)spec["RwdExp1"], account.Exp);
            Assert.Equal(stones + (int)spec["RwdWs1"], account.WStone);
            Assert.Equal(account.Gold, MNUserData.instance.gold);

            ContinueToLobby(game, result);
        }
    }

    [Fact]
    public void ALostStageOffersAContinueAndRefusingItShowsTheDefeat()
    {
        using (GameBoot game = new GameBoot())
        {
            // A one-card deck against the strong waves of stage 16, and no jewels to pay a continue.
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.LastStage = 15;
                a.Jewel = 0;
                a.Decks[0].Slots = new[] { 27, 0, 0, 0, 0 };
            });
            JObject spec = StageSpec(game, 16);
            int exp = account.Exp;

            StartStage(game, 16);
            Assert.Null(PlayToResult(game));
            PopupBattleContinue popup = (PopupBattleContinue)GameBoot.OpenCanvas(eCanavs.PopupBattleContinue);
            Assert.False(MNUserData.instance._recentBattleResult);

            // Too few jewels: the game's own message, and no continue request.
            int requests = game.Server.RequestCount;
            popup._btnOk.onClick.Invoke();
            game.RunUntil(() => false, 10);
            Assert.Contains(Manger.instance.cvsGroupTs.GetComponentsInChildren<UISimpleAlert>(), a => a._txtDesc.text == MNSpecData.instance.GetText(112));
            Assert.Equal(requests, game.Server.RequestCount);

            popup._btnNo.onClick.Invoke();
            CvsResult result = PlayToResult(game);
            Assert.True(result._goPnFaill.activeSelf);
            Assert.False(result._goPnClear.activeSelf);
            Assert.Equal("+" + spec["RwdExp4"], result._txtFailExp.text);
            Assert.False(account.Stages[16].Clear > 0);
            Assert.Equal(exp + (int)spec["RwdExp4"], account.Exp);
            Assert.Equal(0, account.PlayingStage);

            ContinueToLobby(game, result);
        }
    }

    // A pointer on a card or slot of the battle's hand, in screen space.
    static PointerEventData PointerAt(RectTransform rect)
    {
        return new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(rect.position) };
    }

    [Fact]
    public void TheWildCardMergesOnAutoAndByHandAndGivingUpLeavesTheBattle()
    {
        using (GameBoot game = new GameBoot())
        {
            // Archers and Rogues: from two stars each attacks faster by its card's Mg2AyV.
            GameServer.Account account = game.BootToLobby(a => a.Decks[0].Slots = new[] { 27, 31, 0, 0, 0 });

            StartStage(game, 5);
            CvsBattle battle = CvsBattle.instance;

            // On auto, the wild card merges into a card of the hand once its points are in (they
            // are spent).
            float points = 0;
            Assert.True(game.RunUntil(() => { bool spent = battle._wildPoint < points; points = battle._wildPoint; return spent; }, 3000));
            Assert.Equal(0f, battle.current_Wild_card);

            // By hand: auto off, the oldest card played now and then until the wild card is full
            // again and the hand holds a card it can merge into, then the wild card dragged onto
            // that card, which gains a star.
            battle._btnAuto.onClick.Invoke();
            int frame = 0;
            UICard card = null;
            Assert.True(game.RunUntil(() =>
            {
                if (++frame % 60 == 0 && battle._cardListRT.Count > 1) battle.OnUseCard(battle._slotList[0]._uiCard);
                card = battle._slotList.Select(s => s._uiCard).FirstOrDefault(c => c != null && c._cardData._star < 3 && c._imgCoolTime.fillAmount <= 0f && !c.RunningMegedCoolTime());
                return battle.current_Wild_card >= 1 && card != null;
            }, 3000));
            int star = card._cardData._star + 1;
            battle.OnPointerDown(PointerAt(battle._wildCard._rectTransform));
            battle.OnDrag(PointerAt(card._slot._rectTransform));
            battle.OnEndDrag(PointerAt(card._slot._rectTransform));
            Assert.Equal(star, card._cardData._star);
            Assert.Equal(0f, battle.current_Wild_card);

            // The merged card's units attack faster than the card's speed, by its Mg2AyV.
            eCard merged = card._cardData._eCard;
            CharCharacter[] before = MNBattle.instance._myList.ToArray();
            battle.OnUseCard(card);
            CharCharacter unit = null;
            Assert.True(game.RunUntil(() => (unit = MNBattle.instance._myList.FirstOrDefault(u => u._eCard == merged && u._myStats.star == star && !before.Contains(u))) != null, 60));
            float mg2 = (float)game.Server.Game.Specs.Card((int)merged)["Mg2AyV"];
            Assert.True(mg2 > 0f);
            Assert.Equal(unit._myStats.attackSpeed / (1f + mg2), unit.GetAttackSpeed(), 4);

            CvsBattle.instance._btnClose.onClick.Invoke();
            PopupGameExit popup = (PopupGameExit)GameBoot.OpenCanvas(eCanavs.PopupGameExit);
            Assert.NotNull(popup);
            Assert.Equal(0f, Time.timeScale);

            popup._btnYes.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null, 600));
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsBattle));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupGameExit));
            Assert.Equal(0, account.Stages[5].Clear);
        }
    }
}
