using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The guided tutorial (TutorialManager over the CvsTutorial canvas): a new account plays the
/// forced stages 1 to 3 and follows the finger from target to target (the hand's cards, level
/// balls, Battle, the w-stone chest, the deck, a card's level-up and Add, the daily bonus),
/// reads the dialogues and reaches the lobby with the step past 6 on the server, the back key
/// locked until then; a returning account resumes at its saved step through MNUI.TutorialTest.
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// A new account (boot to tutorial stage 1), saved on the server at tutorial_step `step` with
    /// the first `cleared` stages cleared, started again: the game opens the lobby with the world
    /// map and episode 1's stage info on top (MNUI.TutorialTest).
    /// </summary>
    static GameServer.Account Resume(GameBoot game, int step, int cleared, System.Action<GameServer.Account> setup = null)
    {
        Assert.True(game.BootPastPackageCheck());
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNNetwork.isInitSendingFinished));
        GameServer.Account a = game.Server.Game.GetAccount(MNUserData.instance.cauid);
        a.TutorialStep = step;
        a.LastStage = cleared;
        for (int i = 1; i <= cleared; i++) a.Stages[i] = new GameServer.StageRec { Idx = i, Clear = 1, Star1 = 1, RegDate = a.RegDate };
        if (setup != null) setup(a);

        game.Boot();
        Assert.True(game.BootPastPackageCheck());
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null));
        Assert.Equal(new[] { eCanavs.CvsStageInfo, eCanavs.CvsWorldMap, eCanavs.CvsLobby }, MNUI.instance._viewStack.ToArray());
        return a;
    }

    /// <summary>Waits for the next dialogue and taps through it as a player reads it; returns its lines.</summary>
    static List<string> Dialogue(GameBoot game)
    {
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsSynario) != null, 300), "no dialogue");
        DialogueManager d = (DialogueManager)GameBoot.OpenCanvas(eCanavs.CvsSynario);
        List<string> lines = new List<string>();
        while (GameBoot.OpenCanvas(eCanavs.CvsSynario) != null)
        {
            Assert.True(game.RunUntil(() => d._goNext.activeSelf, 300));
            lines.Add(d.txtName.text + ": " + d.txtSentnece.text);
            Input.PressMouseButton(0);
            game.RunUntil(() => false, 2);
        }
        return lines;
    }

    /// <summary>The finger TutorialManager shows over the step's target (a copy of its _touchPrefab), or null.</summary>
    static Transform Finger()
    {
        return Object.FindObjectsOfType<Animator>().Where(a => a.name == "TouchFinger(Clone)").Select(a => a.transform).FirstOrDefault();
    }

    static Transform FingerOnOverlay()
    {
        Transform finger = Finger();
        Assert.NotNull(finger);
        Assert.Same(CvsTutorialTest.instance.pos, finger.parent);
        Assert.True(CvsTutorialTest.instance.ArrowOverlay.activeSelf);
        return finger;
    }

    /// <summary>The back key, pressed where the tutorial locks it: the screens stay as they are.</summary>
    static void BackKeyIsLocked(GameBoot game)
    {
        eCanavs[] screens = MNUI.instance._viewStack.ToArray();
        int layers = MNUI.instance._layerList.Count;
        Input.PressKey(KeyCode.Escape);
        game.RunUntil(() => false, 3);
        Assert.Equal(screens, MNUI.instance._viewStack.ToArray());
        Assert.Equal(layers, MNUI.instance._layerList.Count);
    }

    [Fact]
    public void ReturningAccountResumesAtItsStepWithTheChestAndTheThirdStage()
    {
        using (GameBoot game = new GameBoot())
        {
            // Stage 2 cleared, tutorial_step 3: the chest guide, then stage 3.
            GameServer.Account account = Resume(game, 3, 2, a => a.Energy = 30);
            Assert.Equal(new[] { "Narrator: Every victory brings wonder stones.", "Randolf: Fill the chest below with them and it opens with new cards." }, Dialogue(game));
            Assert.True(CvsTutorialTest.instance.ArrowOverlay.activeSelf);
            Assert.True(game.RunUntil(() => account.TutorialStep == 4, 60));
            BackKeyIsLocked(game);

            // 1.5 s later the guide moves on by itself to the next dialogue and the third ball.
            Assert.Equal(new[] { "Randolf: A few more stones and the chest is ours. On to the third stage!" }, Dialogue(game));
            game.RunUntil(() => false, 3);
            FingerOnOverlay();
            CvsStageInfo info = CvsStageInfo.instance;
            info._cellLevelBallList[2]._btnClick.onClick.Invoke();
            game.RunUntil(() => false, 20);
            Assert.Equal("1-3", info._txtStageIdx.text);
            FingerOnOverlay();

            GameBoot.Press(info, "StageInfo/BtnBattle");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && GameBoot.OpenCanvas(eCanavs.CvsBattle) != null, 300));
            Assert.False(CvsTutorialTest.instance.ArrowOverlay.activeSelf);
            Assert.Equal(3, account.PlayingStage);
            Assert.Equal(4, account.TutorialStep);
        }
    }

    /// <summary>
    /// Plays the stage until its result screen: stage 1, which hides auto and speed, by using each
    /// card as it comes into the hand; the later ones on auto at x2.
    /// </summary>
    static CvsResult PlayToResult(GameBoot game, bool byHand)
    {
        // Auto and the speed stay as the last battle left them.
        if (!byHand && !CvsBattle.instance.autoMerge) CvsBattle.instance._btnAuto.onClick.Invoke();
        if (!byHand && CvsBattle.instance._gameSpeed == 0) CvsBattle.instance._btnGameSpeed.onClick.Invoke();
        int frame = 0;
        Assert.True(game.RunUntil(() =>
        {
            if (byHand && ++frame % 30 == 0)
            {
                GameBoot.PlayACard(CvsBattle.instance);
            }
            return GameBoot.OpenCanvas(eCanavs.CvsResult) != null;
        }, 15000));
        game.RunUntil(() => false, 150);
        return (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
    }

    /// <summary>The result's Continue: back to episode 1's stage info in NewLobby.</summary>
    static void Continue(GameBoot game, CvsResult result)
    {
        GameBoot.Press(result, "BtnContinue");
        Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsStageInfo) != null, 600));
        Assert.Equal(new[] { eCanavs.CvsStageInfo, eCanavs.CvsWorldMap, eCanavs.CvsLobby }, MNUI.instance._viewStack.ToArray());
    }

    /// <summary>
    /// The level ball the finger points at, then Battle where it moves next; the stage played on
    /// auto and its result continued. A lost stage is played again from the same ball, as a
    /// player does: auto's draws can lose stage 2 or 3 with the starter cards now and then.
    /// </summary>
    static void PlayBall(GameBoot game, int ball)
    {
        for (int tries = 1; ; tries++)
        {
            game.RunUntil(() => false, 3);
            FingerOnOverlay();
            CvsStageInfo.instance._cellLevelBallList[ball]._btnClick.onClick.Invoke();
            game.RunUntil(() => false, 20);
            FingerOnOverlay();
            GameBoot.Press(CvsStageInfo.instance, "StageInfo/BtnBattle");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNBattle.instance != null && CvsBattle.instance != null, 600));
            game.RunUntil(() => false, 30);
            CvsResult result = PlayToResult(game, false);
            bool won = result._goPnClear.activeSelf;
            Continue(game, result);
            if (won) return;
            Assert.True(tries < 3, "the stage was lost three times");
        }
    }

    /// <summary>The level-up popup the stage's exp brought, closed once its lines have shown (a tap closes it).</summary>
    static void CloseLevelUp(GameBoot game, int level)
    {
        PopupLevelUp popup = (PopupLevelUp)GameBoot.OpenCanvas(eCanavs.PopupLevelUp);
        Assert.NotNull(popup);
        Assert.Equal(level.ToString(), popup.transform.Find("_level").GetComponent<Text>().text);
        Assert.True(game.RunUntil(() => popup.transform.Find("_touchContinueObj").gameObject.activeSelf, 300));
        popup._btnClose.onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupLevelUp) == null, 60));
    }

    [Fact]
    public void NewAccountPlaysTheTutorialFromStageOneToTheLobby()
    {
        using (GameBoot game = new GameBoot())
        {
            // Stage 1, forced: the opening dialogue, then the finger on the hand's first card.
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNBattle.instance != null, 3000));
            GameServer.Account account = game.Server.Game.GetAccount(MNUserData.instance.cauid);
            Assert.Equal(1, account.PlayingStage);
            Assert.False(CvsBattle.instance._btnAuto.gameObject.activeSelf);
            Assert.Equal(3, Dialogue(game).Count);
            game.RunUntil(() => false, 3);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(CvsTutorialTest.instance.InGameOverlay.activeSelf);
            Assert.Same(CvsTutorialTest.instance.pos, Finger().parent);
            BackKeyIsLocked(game);
            CvsBattle battle = CvsBattle.instance;
            RectTransform card = battle._cardListRT[0];
            Assert.Equal(GameBoot.ScreenPoint(card).x, GameBoot.ScreenPoint(Finger()).x, 1);
            GameBoot.Drag(battle, GameBoot.ScreenPoint(card), GameBoot.Field);
            Assert.DoesNotContain(battle._cardListRT, rt => rt == card);

            // The enemy's first unit brings the merge dialogue; the finger drags the first card
            // onto the second, then the merged card onto the field.
            Assert.Equal(new[] { "Randolf: Two cards of the same unit? Merge them and the unit grows stronger." }, Dialogue(game));
            game.RunUntil(() => false, 3);
            Assert.NotNull(Finger());
            GameBoot.Drag(battle, GameBoot.ScreenPoint(battle._slotList[0]._uiCard.transform), GameBoot.ScreenPoint(battle._slotList[1]._uiCard.transform));
            Assert.Equal(2, battle._slotList[0]._uiCard._cardData._star);
            game.RunUntil(() => false, 3);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(game.RunUntil(() => Finger() != null, 600));

            // Stage 1 won: step 2 saved; the lobby (MNUI.TutorialTest) after the level-up.
            CvsResult first = PlayToResult(game, true);
            Assert.True(first._goPnClear.activeSelf);
            Continue(game, first);
            Assert.Equal(2, account.TutorialStep);
            Assert.Equal(1, account.Stages[1].Clear);
            CloseLevelUp(game, 2);

            // Stage 2: its dialogue, the second ball, Battle.
            Assert.Equal(new[] { "Randolf: Well fought! The orcs still hold the next stage.", "Narrator: Tap the next level ball, then press Battle." }, Dialogue(game));
            PlayBall(game, 1);
            Assert.Equal(3, account.TutorialStep);

            // The chest guide (step 4 saved), then the third ball and stage 3.
            Assert.Equal(2, Dialogue(game).Count);
            Assert.True(game.RunUntil(() => account.TutorialStep == 4, 60));
            Assert.Single(Dialogue(game));
            PlayBall(game, 2);
            Assert.Equal(5, account.TutorialStep);
            CloseLevelUp(game, 3);

            // Step 5: the finger on the w-stone chest, which the three stages' stones fill.
            game.RunUntil(() => Finger() != null, 300);
            UIWstoneCell chest = CvsBottomChest.instance._wonderStoneChest;
            Assert.NotNull(Finger());
            Assert.Same(chest.transform, Finger().parent);

            // The chest opens: step 6 is saved, the finger moves to the stage info's Deck button.
            chest._btn.onClick.Invoke();
            PopupRewardCommon reward = null;
            Assert.True(game.RunUntil(() => (reward = (PopupRewardCommon)GameBoot.OpenCanvas(eCanavs.PopupRewardCommon)) != null && reward.transform.Find("BoxEffectButton").gameObject.activeSelf, 200));
            Button tap = reward.transform.Find("BoxEffectButton").GetComponent<Button>();
            int frame = 0;
            Assert.True(game.RunUntil(() => { if (++frame % 20 == 0) tap.onClick.Invoke(); return GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null; }, 2000));
            Assert.Equal(6, account.TutorialStep);
            Assert.True(account.WStone < 100);
            FingerOnOverlay();
            BackKeyIsLocked(game);

            // The deck: its dialogue, then the finger on the first listed card (not in the deck) that
            // has the pieces for a level.
            GameBoot.Press(CvsStageInfo.instance, "MyDeck/BtnDeck");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsDeck) != null, 60));
            Assert.Equal(new[] { "Randolf: Cards grow stronger with gold and copies. Let us train one." }, Dialogue(game));
            game.RunUntil(() => false, 5);
            FingerOnOverlay();
            int cardIdx = CvsDeck.instance._scrollView.SearchUpgradeIdx();
            CvsDeck.instance._scrollView.FindItem(cardIdx)._btn.onClick.Invoke();
            game.RunUntil(() => false, 3);
            PopupCardInfo info = (PopupCardInfo)GameBoot.OpenCanvas(eCanavs.PopupCardInfo);
            Assert.NotNull(info);
            Assert.Equal(new[] { "Narrator: Open the card and press Level up, then put it in your deck." }, Dialogue(game));
            game.RunUntil(() => false, 3);
            FingerOnOverlay();

            // Level up (press, confirm): step 7 is saved; then the finger on Add.
            info._btnLevelUp.onClick.Invoke();
            game.RunUntil(() => false, 30);
            info._btnLevelUp.onClick.Invoke();
            Assert.True(game.RunUntil(() => account.TutorialStep == 7, 100));
            Assert.Equal(2, account.Cards[cardIdx].Level);
            game.RunUntil(() => false, 70);
            FingerOnOverlay();
            Assert.True(info._btnAdd.gameObject.activeInHierarchy);
            info._btnAdd.onClick.Invoke();
            game.RunUntil(() => false, 5);

            // The daily bonus button, then day 1's card in its popup: the tutorial ends.
            FingerOnOverlay();
            Assert.True(TutorialManager.IsTutorialOn);
            CvsTopBar.instance._btnDaily.GetComponent<Button>().onClick.Invoke();
            PopupDailyBonusWeek week = null;
            Assert.True(game.RunUntil(() => (week = (PopupDailyBonusWeek)GameBoot.OpenCanvas(eCanavs.PopupDailyBonusWeek)) != null && week._cellList[0].gameObject.activeSelf, 300));
            game.RunUntil(() => false, 3);
            FingerOnOverlay();
            week._cellList[0].GetComponent<Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => (reward = (PopupRewardCommon)GameBoot.OpenCanvas(eCanavs.PopupRewardCommon)) != null, 100));
            Assert.False(TutorialManager.IsTutorialOn);
            Assert.False(CvsTutorialTest.instance.ArrowOverlay.activeSelf);
            Assert.Null(Finger());
            Assert.Equal(10, account.Cards[27].Piece);
            GameBoot.Press(reward, "BoxEffectButton");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null, 100));
            week._btnClose.onClick.Invoke();

            // The back key works again: it leaves the deck, the stage info and the world map.
            for (int i = 0; i < 3; i++)
            {
                Input.PressKey(KeyCode.Escape);
                game.RunUntil(() => false, 30);
            }
            Assert.Equal(new[] { eCanavs.CvsLobby }, MNUI.instance._viewStack.ToArray());
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsLobby));
            Assert.Equal(7, account.TutorialStep);
        }
    }
}
