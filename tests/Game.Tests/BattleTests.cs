using System.Collections.Generic;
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

    // Plays until the result screen (after the continue popup, when one opens) has shown; by
    // hand, a card of the hand is dragged onto the field every half second.
    static CvsResult PlayToResult(GameBoot game, bool byHand = false)
    {
        int frame = 0;
        Assert.True(game.RunUntil(() =>
        {
            if (byHand && ++frame % 30 == 0) GameBoot.PlayACard(CvsBattle.instance);
            return GameBoot.OpenCanvas(eCanavs.CvsResult) != null || GameBoot.OpenCanvas(eCanavs.PopupBattleContinue) != null;
        }, 6000));
        game.RunUntil(() => false, 150);
        return (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
    }

    static void ContinueToLobby(GameBoot game, CvsResult result)
    {
        GameBoot.Press(result, "BtnContinue");
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null, 600));
        Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsBattle));
    }

    // A unit of the card summoned as the battle summons it, then held still (_stop) at x, so that
    // only the calls of the test make it fight.
    static CharCharacter Summon(GameBoot game, eTeamType team, eCard card, float x, int star = 1)
    {
        List<CharCharacter> list = team == eTeamType.My ? MNBattle.instance._myList : MNBattle.instance._enemyList;
        CharCharacter[] before = list.ToArray();
        if (team == eTeamType.My) MNBattle.instance.CreateCharMy(team, MNBattle.instance.CreateCardData(star, 1, 0, 0, card));
        else MNBattle.instance.CreateStageEnemy(1, 8, 0, 0, card);
        CharCharacter unit = null;
        Assert.True(game.RunUntil(() => (unit = list.FirstOrDefault(u => !before.Contains(u) && u._eCard == card)) != null, 5));
        unit._stop = true;
        unit._transform.position = new Vector3(x, unit._transform.position.y, unit._transform.position.z);
        return unit;
    }

    // Stage 1 with the given account, its hand dealt and its own enemies held at the far end of
    // the field, so that only the units the test summons fight.
    static void StartWithEnemiesHeld(GameBoot game, System.Action<GameServer.Account> setup)
    {
        game.BootToLobby(setup);
        game.StartStage(1);
        Assert.True(game.RunUntil(() => CvsBattle.instance._cardListRT.Count == 8 && !CvsBattle.instance._goTouchLock.activeSelf, 1200));
        foreach (CharCharacter e in MNBattle.instance._enemyList.Where(e => e != MNBattle.instance._enemyBaseChar))
        {
            e._stop = true;
            e._transform.position = new Vector3(18f, e._transform.position.y, e._transform.position.z);
        }
    }

    static int[] Hp(CharCharacter[] units)
    {
        return units.Select(u => u._myStats.hp).ToArray();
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

            // Cards are drawn into the hand's eight slots, side by side in the panel at the bottom
            // of the screen: a finger picks up the card of each slot.
            CvsBattle battle = CvsBattle.instance;
            Assert.True(game.RunUntil(() => battle._cardListRT.Count == 8 && !battle._goTouchLock.activeSelf, 1200));
            game.RunUntil(() => false, 30);
            foreach (RectTransform rt in battle._cardListRT.ToArray())
            {
                PointerEventData touch = GameBoot.Touch(GameBoot.ScreenPoint(rt));
                battle.OnPointerDown(touch);
                Assert.Same(rt, battle._rtSelectCard);
                battle.OnPointerClick(touch);
            }

            // Played by hand: a card dragged from its slot to the field above the panel summons its unit.
            UICard card = battle._slotList[0]._uiCard;
            eCard summoned = card._cardData._eCard;
            GameBoot.Drag(battle, GameBoot.ScreenPoint(card.transform), GameBoot.Field);
            Assert.DoesNotContain(battle._cardListRT, rt => rt == card._rectTransform);
            Assert.True(game.RunUntil(() => MNBattle.instance._myList.Any(u => u._eCard == summoned), 60));
            CvsResult result = PlayToResult(game, true);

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

    [Fact]
    public void TheWildCardMergesOnAutoAndByHandAndGivingUpLeavesTheBattle()
    {
        using (GameBoot game = new GameBoot())
        {
            // Archers and Rogues: from two stars each attacks faster by its card's Mg2AyV. At level
            // 3 they hold the base while the merges below wait for their cards.
            GameServer.Account account = game.BootToLobby(a => { a.Decks[0].Slots = new[] { 27, 31, 0, 0, 0 }; a.Cards[27].Level = a.Cards[31].Level = 3; });

            StartStage(game, 5);
            CvsBattle battle = CvsBattle.instance;

            // On auto, the wild card merges into a card of the hand once its points are in (they
            // are spent).
            float points = 0;
            Assert.True(game.RunUntil(() => { bool spent = battle._wildPoint < points; points = battle._wildPoint; return spent; }, 3000));
            Assert.Equal(0f, battle.current_Wild_card);

            // By hand: auto off, a card played onto the field now and then. The wild card, full
            // again, dragged from its place beside the slots onto a card of the hand: that card
            // gains a star.
            battle._btnAuto.onClick.Invoke();
            int frame = 0;
            System.Func<UICard, bool> canMerge = c => GameBoot.InSlot(c) && c._cardData._star < 3 && c._imgCoolTime.fillAmount <= 0f && !c.RunningMegedCoolTime();
            UICard card = null;
            Assert.True(game.RunUntil(() =>
            {
                if (++frame % 60 == 0 && battle._cardListRT.Count > 1) GameBoot.PlayACard(battle);
                card = battle._slotList.Select(s => s._uiCard).FirstOrDefault(canMerge);
                return battle.current_Wild_card >= 1 && card != null;
            }, 3000));
            int star = card._cardData._star + 1;
            GameBoot.Drag(battle, GameBoot.ScreenPoint(battle._wildCard.transform), GameBoot.ScreenPoint(card.transform));
            Assert.Equal(star, card._cardData._star);
            Assert.Equal(0f, battle.current_Wild_card);

            // The merged card's units attack faster than the card's speed, by its Mg2AyV.
            eCard merged = card._cardData._eCard;
            Assert.True(game.RunUntil(() => !card.RunningMegedCoolTime(), 600));
            CharCharacter[] before = MNBattle.instance._myList.ToArray();
            GameBoot.Drag(battle, GameBoot.ScreenPoint(card.transform), GameBoot.Field);
            CharCharacter unit = null;
            Assert.True(game.RunUntil(() => (unit = MNBattle.instance._myList.FirstOrDefault(u => u._eCard == merged && u._myStats.star == star && !before.Contains(u))) != null, 60));
            float mg2 = (float)game.Server.Game.Specs.Card((int)merged)["Mg2AyV"];
            Assert.True(mg2 > 0f);
            Assert.Equal(unit._myStats.attackSpeed / (1f + mg2), unit.GetAttackSpeed(), 4);

            // A card dropped on its twin in another slot than the first merges into it, which
            // gains a star.
            UICard[] twins = null;
            Assert.True(game.RunUntil(() =>
            {
                if (++frame % 60 == 0 && battle._cardListRT.Count > 1) GameBoot.PlayACard(battle);
                UICard[] hand = battle._slotList.Select(s => s._uiCard).Where(canMerge).ToArray();
                twins = hand.SelectMany(a => hand.Where(b => b != a && b._slot._idx > 0 && b._cardData._eCard == a._cardData._eCard && b._cardData._star == a._cardData._star).Select(b => new[] { a, b })).FirstOrDefault();
                return twins != null && !battle._goTouchLock.activeSelf;
            }, 3000));
            star = twins[1]._cardData._star + 1;
            GameBoot.Drag(battle, GameBoot.ScreenPoint(twins[0].transform), GameBoot.ScreenPoint(twins[1].transform));
            Assert.Equal(star, twins[1]._cardData._star);
            Assert.DoesNotContain(battle._cardListRT, rt => rt == twins[0]._rectTransform);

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

    [Fact]
    public void TheChampionsSlamHitsNoMoreThanItsTargetsAndTheGriffinsHammerBounces()
    {
        using (GameBoot game = new GameBoot())
        {
            StartWithEnemiesHeld(game, a => { foreach (int card in new[] { 15, 30 }) a.Cards[card] = new GameServer.CardRec { Idx = card, Level = 8 }; });

            // An Orc Champion's slam strikes attackMaxCount (1) of the three Orc Warriors in its reach.
            CharCharacter champion = Summon(game, eTeamType.My, eCard.OrcChampion, 0f);
            CharCharacter[] near = { Summon(game, eTeamType.Enemy, eCard.OrcWarrior, 0.6f), Summon(game, eTeamType.Enemy, eCard.OrcWarrior, 0.7f), Summon(game, eTeamType.Enemy, eCard.OrcWarrior, 0.8f) };
            int[] hp = Hp(near);
            Assert.Equal(1, champion._myStats.attackMaxCount);
            Assert.Equal(1, champion.Attack());
            Assert.Equal(new[] { true, false, false }, Hp(near).Select((h, i) => h < hp[i]));

            // A Griffin Rider's hammer, thrown at the nearer of two warriors side by side, bounces
            // on to the other.
            CharCharacter rider = Summon(game, eTeamType.My, eCard.GriffinRider, -3f);
            CharCharacter[] pair = { Summon(game, eTeamType.Enemy, eCard.OrcWarrior, -1.5f), Summon(game, eTeamType.Enemy, eCard.OrcWarrior, -1.2f) };
            hp = Hp(pair);
            rider.SetAttack();
            rider.Attack();
            Assert.True(game.RunUntil(() => Hp(pair)[0] < hp[0] && Hp(pair)[1] < hp[1], 300));
        }
    }

    [Fact]
    public void TwoPaladinsKeepTheirOwnBlessAndABlackholeGivesBackTheUnitsItSwallows()
    {
        using (GameBoot game = new GameBoot())
        {
            StartWithEnemiesHeld(game, a =>
            {
                a.Cards[26] = new GameServer.CardRec { Idx = 26, Level = 8 };
                // Ability 2 at 30 makes the 3-star Blackhole's swallow chance 10 + 3 * 30 = 100%.
                a.Cards[39] = new GameServer.CardRec { Idx = 39, Level = 8, Ability2 = 30 };
            });

            // Two 2-star paladins side by side; when one walks off, the other keeps its own reflect.
            CharCharacter first = Summon(game, eTeamType.My, eCard.Paladin, 0f, 2), second = Summon(game, eTeamType.My, eCard.Paladin, 0.5f, 2);
            float reflect = second._myStatsPer._reflectPer;
            Assert.True(reflect > 0f);
            game.RunUntil(() => false, 10);
            second._transform.position = new Vector3(10f, second._transform.position.y, second._transform.position.z);
            game.RunUntil(() => false, 10);
            Assert.Equal(new[] { reflect, reflect }, new[] { first._myStatsPer._reflectPer, second._myStatsPer._reflectPer });

            // A 3-star Blackhole swallows the warriors in its zone; once it has closed, a warrior
            // summoned again from the pool stands on the field.
            CharCharacter[] warriors = { Summon(game, eTeamType.Enemy, eCard.OrcWarrior, -4f), Summon(game, eTeamType.Enemy, eCard.OrcWarrior, -3.8f) };
            MNBattle.instance.CreateCharMy(eTeamType.My, MNBattle.instance.CreateCardData(3, 1, 0, 0, eCard.Blackhole), new Vector3(-4f, -1f, 0f));
            CharBlackhole hole = null;
            Assert.True(game.RunUntil(() => (hole = Object.FindObjectsOfType<CharBlackhole>().SingleOrDefault()) != null, 60));
            Assert.True(game.RunUntil(() => !hole.gameObject.activeSelf, 600));
            Assert.DoesNotContain(MNBattle.instance._enemyList, warriors.Contains);
            Assert.True(Summon(game, eTeamType.Enemy, eCard.OrcWarrior, -4f)._gameObject.activeInHierarchy);
        }
    }
}
