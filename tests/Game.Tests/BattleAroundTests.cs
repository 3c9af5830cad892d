using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Around the adventure battle, from the lobby through the game's own screens: the level-up after a
/// won stage, the continue after a fallen base, the goblin tapper after a boss stage, and energy
/// coming back on the game's timer and checked with the server.
/// </summary>
public class BattleAroundTests
{
    /// <summary>A stage as the player starts it from the lobby, with the game's auto play and x2 speed.</summary>
    static void StartStage(GameBoot game, int stage)
    {
        game.StartStage(stage);
        CvsBattle.instance._btnAuto.onClick.Invoke();
        CvsBattle.instance._btnGameSpeed.onClick.Invoke();
    }

    // Plays until the result screen (after the continue popup, which a win passes by) has shown.
    static CvsResult PlayToResult(GameBoot game)
    {
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null, 6000));
        game.RunUntil(() => false, 150);
        return (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
    }

    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    [Fact]
    public void AWonStagePastTheLevelsExpShowsTheLevelUpWithTheCardsItUnlocks()
    {
        using (GameBoot game = new GameBoot())
        {
            // Level 4 ends at 260 exp; stage 1's first clear gives 24.
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Level = 4; a.Exp = 250;
                foreach (GameServer.CardRec c in a.Cards.Values) c.Level = 8;
            });
            long jewel = account.Jewel;
            StartStage(game, 1);
            CvsResult result = PlayToResult(game);
            Assert.False(result._cvsTapper.gameObject.activeSelf);
            GameBoot.Press(result, "BtnContinue");

            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupLevelUp) != null, 600));
            Assert.Equal(5, account.Level);
            Assert.Equal(jewel + 15, account.Jewel);
            PopupLevelUp popup = (PopupLevelUp)GameBoot.OpenCanvas(eCanavs.PopupLevelUp);
            game.RunUntil(() => false, 120);

            // Level 5: the tower HP and max energy of spec_level, its talent points, jewels and
            // energy, the talent menu and a second deck; the cards whose OpenLv is 5.
            Assert.Equal("5", ((Text)Field(popup, "_level")).text);
            Assert.Equal(new[] { "TowerHP", "MaxEnergy", "AddTalentPoint", "AddEnergy", "AddJewel", "UnlockTalent", "AddDeckSlot" },
                ((GameObject[])Field(popup, "_infoCells")).Where(c => c.activeSelf).Select(c => c.name));
            Assert.Equal("+20", ((Text)Field(popup, "_addTalentPoint")).text);
            Assert.Equal("+15", ((Text)Field(popup, "_addJewel")).text);
            int[] unlocked = game.Server.Game.Specs.Rows("spec_card").Where(r => (int)r["OpenLv"] == 5).Select(r => (int)r["Idx"]).ToArray();
            Assert.Equal(unlocked, popup.GetComponentsInChildren<UIDeckCard>().Select(c => c._cardData.card_idx).OrderBy(i => i));

            popup._btnClose.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupLevelUp) == null, 60));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsStageInfo));
        }
    }

    [Fact]
    public void AFallenBaseIsRevivedForJewelsAndTheDearerSecondContinueIsRefused()
    {
        using (GameBoot game = new GameBoot())
        {
            // Stage 16's strong waves against a player who summons nothing, with jewels for one
            // continue (ContinueJewel 20, then 10 more a continue).
            GameServer.Account account = game.BootToLobby(a => { a.LastStage = 15; a.Jewel = 20; });
            int exp = account.Exp;
            game.StartStage(16);
            CvsBattle.instance._btnGameSpeed.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupBattleContinue) != null, 6000));
            PopupBattleContinue popup = PopupBattleContinue.instance;
            CharCharacter myBase = MNBattle.instance._myBaseChar;
            Assert.Equal("20", popup._txtGemCnt.text);
            Assert.Equal(0, myBase._myStats.hp);

            // The continue is sent and paid on the server once, even for Ok pressed twice before
            // the reply; the base's HP comes back and the battle goes on with the hand of cards the
            // player had.
            UICard[] hand = CvsBattle.instance._cardListRT.Select(rt => rt.GetComponent<UICard>()).ToArray();
            Assert.NotEmpty(hand);
            int sent = game.Server.RequestCount;
            popup._btnOk.onClick.Invoke();
            popup._btnOk.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupBattleContinue) == null, 300));
            Assert.Equal(0, account.Jewel);
            Assert.Equal(1, account.ContinueCount);
            Assert.Equal(0, MNUserData.instance.jewel);
            Assert.Equal(myBase._beforeHp, myBase._myStats.hp);
            Assert.False(MNUserData.instance._battleEnd);
            Assert.True(myBase.gameObject.activeInHierarchy);
            Assert.Equal(hand, CvsBattle.instance._cardListRT.Select(rt => rt.GetComponent<UICard>()));
            Assert.All(hand, card => Assert.True(card.gameObject.activeInHierarchy && card._cardData != null));

            // The base falls again: the second continue costs 30, and with no jewels left the
            // game's own message shows and nothing is sent.
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupBattleContinue) != null, 6000));
            Assert.Equal("30", popup._txtGemCnt.text);
            int requests = game.Server.RequestCount;
            // The two presses at the first continue sent a single request.
            Assert.Equal(sent + 1, requests);
            popup._btnOk.onClick.Invoke();
            game.RunUntil(() => false, 10);
            Assert.Contains(Manger.instance.cvsGroupTs.GetComponentsInChildren<UISimpleAlert>(), a => a._txtDesc.text == MNSpecData.instance.GetText(112));
            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Equal(1, account.ContinueCount);

            popup._btnNo.onClick.Invoke();
            CvsResult result = PlayToResult(game);
            Assert.True(result._goPnFaill.activeSelf);
            Assert.Equal(exp + (int)game.Server.Game.Specs.Stage(16)["RwdExp4"], account.Exp);
        }
    }

    [Fact]
    public void TheGoblinAfterABossStageCountsTapsAndTheAdDoublesItsCoins()
    {
        using (GameBoot game = new GameBoot())
        {
            // Stage 12 is a boss stage (mode 2) past index 8: its win brings out the goblin.
            GameServer.Account account = game.BootToLobby(a => { foreach (GameServer.CardRec c in a.Cards.Values) c.Level = 8; });
            StartStage(game, 12);
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null, 6000));
            CvsResult result = CvsResult.instance;
            CvsTapper tapper = result._cvsTapper;
            Assert.True(tapper.gameObject.activeInHierarchy);

            // Twenty taps in the goblin's time (StageResultBonusTime 10 s, a tap each 0.1 s at most):
            // a fifth of the stage's gold.
            for (int i = 0; i < 20; i++)
            {
                tapper.TappingBox._btn.onClick.Invoke();
                game.RunUntil(() => false, 4);
            }
            Assert.Equal(20, tapper.TappingBox._coinCnt);
            GameObject rewardPopup = (GameObject)Field(tapper, "_rewardPopup");
            Assert.True(game.RunUntil(() => rewardPopup.activeSelf, 400));
            int coins = (int)game.Server.Game.Specs.Stage(12)["RwdGold1"] / 5;
            Assert.True(game.RunUntil(() => ((Text)Field(tapper, "_txtCoin")).text == coins.ToString(), 60));

            // The ad button: no ad is shown on the host's dev server, the doubled claim (type 1)
            // is sent and the game goes back to the lobby.
            long gold = account.Gold;
            GameBoot.Press(tapper, "RewardPopup/Ads");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null && !MNNetwork.instance._bNetworkIng, 600));
            Assert.Equal(gold + 2 * coins, account.Gold);
            Assert.Equal(account.Gold, MNUserData.instance.gold);
        }
    }

    static long RealNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    [Fact]
    public void SpentEnergyComesBackOnTheTimerAndTheTopBarFollowsTheServersCheck()
    {
        using (GameBoot game = new GameBoot())
        {
            // The server's clock stands still while the game starts: 10 seconds to the next energy,
            // which the game's own timer counts down from the moment the lobby's answer came.
            long start = RealNow();
            GameServer.Account account = game.BootToLobby(a =>
            {
                game.Server.Game.Clock = () => start;
                a.Level = 5; a.Energy = 10; a.EnergyTick = start - 590;
            });
            EnergyBar bar = CvsTopBar.instance._btnEnergy.GetComponent<EnergyBar>();
            Assert.Equal("10/30", bar._txtEnergyCount.text);
            Assert.Contains(bar._txtRemainTime.text, Enumerable.Range(1, 10).Select(Util.GetReplaceTime3));
            game.Server.Game.Clock = RealNow;

            // MNTimeControl's timer gives the energy back on the game's side.
            Assert.True(game.RunUntil(() => { Thread.Sleep(10); return bar._txtEnergyCount.text == "11/30"; }, 2000));
            Assert.Equal(10, account.Energy);

            // A saved talent has the game check its energy with the server in the background.
            GameBoot.Press(CvsLobby.instance, "Btns/Talent");
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsCharacteristic) != null, 30);
            CharacteristicManager talents = CharacteristicManager.instance;
            talents.PageObj.GetComponent<CharateristicBg>().cell[0].GetComponent<CharacteristicCellData>().iconimg.GetComponent<Button>().onClick.Invoke();
            talents._btnIconPlus.GetComponent<CharacteristicPlusButton>().btn.onClick.Invoke();
            talents.SaveBtn.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => !MNNetwork.instance._bNetworkIng && account.Energy == 11, 300));
            game.RunUntil(() => false, 2);
            Assert.Equal("11/30", bar._txtEnergyCount.text);
            Assert.InRange(MNUserData.instance.energy_process_time, 598 - (int)(RealNow() - account.EnergyTick), 600 - (int)(RealNow() - account.EnergyTick));
        }
    }
}
