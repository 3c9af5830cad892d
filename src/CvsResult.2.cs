/*
 * Shows the end-of-battle result panel and, when the player dismisses it, reports the outcome to
 * the server and ends the battle. On a win, Init scores three star goals: clearing the stage,
 * keeping enough base HP, and finishing within the stage's time limit. It also builds the reward
 * rows through the cached ModuleItemSetter, reveals the stars on staggered DOTween callbacks, and
 * restarts four Spine effects. OnClickScreen and the back key close the canvas and call
 * SceneChange. SceneChange recomputes the HP and time results from the same MNBattle state that
 * Init read, advances daily quests on a win, and sends a stage-end or challenge-round-end request.
 */
using DG.Tweening;
using UnityEngine;
using System;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

public partial class CvsResult : FullScreen
{
    public override void Awake()
    {
        base.Awake();

        instance = this;
        // Cached once here; Init and SetBoxInfoNormal both read module.itemList and
        // module.SetDataList from it.
        module = GetComponent<ModuleItemSetter>();
    }

    /// <summary>
    /// Replays show_time once from the beginning. Initialize(true) rebuilds the skeleton with the
    /// new starting animation, and switching the GameObject off and on forces a disable/enable
    /// cycle, so the graphic restarts even if it was already visible.
    /// </summary>
    void ActionSpine(SkeletonGraphic spine)
    {
        spine.enabled = true;
        spine.startingAnimation = "show_time";
        spine.startingLoop = false;
        spine.Initialize(true);
        spine.gameObject.SetActive(false);
        spine.gameObject.SetActive(true);
    }

    public void Init(eTeamType teame)
    {
        if (MNUserData.instance.InGameType != eInGameType.Challenge)
        {
            _singleModeWinDefeatObj.SetActive(true);
            _challengeModeWinDefeatObj.SetActive(false);
        }
        else
        {
            _challengeModeWinDefeatObj.SetActive(true);
            _singleModeWinDefeatObj.SetActive(false);
        }
        _objFail.SetActive(false);
        _objClear.SetActive(false);
        // DOTween sequences use scaled time by default, so the reveal timings below run at normal
        // speed only if the scale is restored first.
        Time.timeScale = 1.0f;

        _teame = teame;

        // This loop indexes _txtGoals by _goStarList.Length, so _txtGoals needs at least as many
        // entries as there are stars.
        for(int i = 0; i < _goStarList.Length; i++)
        {
            _goStarList[i].SetActive(false);
            _txtGoals[i].color = MNRes.instance._colorLightGray;
        }

        // Text 144 is a format string whose {0} receives starGetHp, the stage's HP percentage
        // threshold.
        _txtHpDesc.text = string.Format(MNSpecData.instance.GetText(144), MNUserData.instance.GetStageData().starGetHp);

        for (int i = 0; i < _goCheckIconList.Length; i++)
        {
            _goCheckIconList[i].SetActive(false);
        }

        for (int i = 0; i < _goFaillIconList.Length; i++)
        {
            _goFaillIconList[i].SetActive(false);
        }
        int cleardStarCount = 0;

        // Enemy is handled as the victory branch, with the victory sound and the CLEAR label, and
        // the star group is shown only in that case.
        _starGroup.SetActive(teame == eTeamType.Enemy);
        if (teame == eTeamType.Enemy)
        {
            for(int i = 0; i < module.itemList.Count; i++)
            {
                module.itemList[i].gameObject.SetActive(true);
            }

            MGSound.instance.playBgm("tws_sfx_ingame_victory", false);

            Util.CallFuncAfterTime(
                6.0f,
                () =>
                {
                    MGSound.instance.playBgm("tws_bgm_ingame", true);
                });
            for (int i = 0; i < _goFaillIconList.Length; i++)
            {
                _goFaillIconList[i].SetActive(false);
            }
            // The first goal is met just by reaching this branch, so a win always earns at least
            // one star.
            cleardStarCount++;
            _txtGoals[0].gameObject.SetActive(true);
            _txtGoals[0].color = _colorSucc;
            _goCheckIconList[0].SetActive(true);
            // The casts to float avoid integer division. For example, hp 60 over _beforeHp 80
            // gives 0.75; with starGetHp 70 the target is 0.70, so the HP star is earned.
            float hpPer = (float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp;
            float targetPer = (float)MNUserData.instance.GetStageData().starGetHp * 0.01f;

            if (hpPer >= targetPer)
            {
                cleardStarCount++;
            }
            _goCheckIconList[1].SetActive(hpPer >= targetPer);

            if (hpPer >= targetPer)
            {
                _txtGoals[1].color = _colorSucc;
            }
            else
            {
                _txtGoals[1].color = _colorFaill;
                _goFaillIconList[1].SetActive(true);
            }
            Debug.Log("!!!!!! / " + MNBattle.instance._curTime);
            // This is the limit minus the whole seconds elapsed. For example, starGetTime 180 and
            // _curTime 95.7 give 180 - 95 = 85, which earns the star. Finishing exactly on the
            // limit gives 0, which fails.
            float targetTime = MNUserData.instance.GetStageData().starGetTime - (int)Math.Truncate(MNBattle.instance._curTime);
            // The shown stage number is the spec index minus 101000, so index 101005 displays
            // "STAGE 5 CLEAR".
            _txtStage.text = "STAGE " + String.Format("{0} CLEAR", MNUserData.instance.GetStageData().index - 101000);
            if (targetTime > 0)
            {
                _txtGoals[2].color = _colorSucc;
            }
            else
            {
                _txtGoals[2].color = _colorFaill;
                _goFaillIconList[2].SetActive(true);
            }
            _goCheckIconList[2].SetActive(targetTime > 0);
            if (targetTime > 0)
            {
                cleardStarCount++;
            }
            _objFail.SetActive(false);
            _objClear.SetActive(true);

            _challVictoryObj.SetActive(true);
            _challDefeatObj.SetActive(false);
            for (int i = 0; i < _goStarList.Length; i++)
            {
                _txtGoals[i].color = MNRes.instance._colorLightGray;
            }
            SetBoxInfoNormal();
            // cleardStarCount is 1 to 3 here, and processStars shows that many stars, starting
            // from the first.
            processStars(cleardStarCount);
        }
        else
        {
            // Defeat branch: every goal gets a fail icon and no stars are scheduled.
            MGSound.instance.playBgm("tws_sfx_ingame_defeat", false);
            Util.CallFuncAfterTime(
                5.5f,
                () =>
                {
                    MGSound.instance.playBgm("tws_bgm_ingame", true);
                });
            for (int i = 0; i < module.itemList.Count; i++)
            {
                module.itemList[i].gameObject.SetActive(false);
            }

            _objFail.SetActive(true);
            _objClear.SetActive(false);

            _challDefeatObj.SetActive(true);
            _challVictoryObj.SetActive(false);

            for (int i = 0; i < _goFaillIconList.Length; i++)
            {
                _goFaillIconList[i].SetActive(true);
            }
            for (int i = 0; i < _goCheckIconList.Length; i++)
            {
                _goCheckIconList[i].SetActive(false);
            }
            _txtStage.text = "STAGE " + string.Format("{0} FAILL", MNUserData.instance.GetStageData().index - 101000);
            for (int i = 0; i < _goStarList.Length; i++)
            {
                _goStarList[i].SetActive(false);
                _txtGoals[i].color = MNRes.instance._colorLightGray;
            }
        }

        // All four effects restart whatever the outcome; which of them the player sees depends on
        // the panels activated above.
        ActionSpine(_winEffectSpine);
        ActionSpine(_failEffectSpine);
        ActionSpine(_challengeWinSpine);
        ActionSpine(_challengeFailSpine);

        // After 1.1665 s only the two defeat effects switch to a looping idle, while the win
        // effects are left on their single play of show_time.
        DOTween.Sequence().InsertCallback(1.1665f, () =>
        {
            ActionSpineIdle(_failEffectSpine);
            ActionSpineIdle(_challengeFailSpine);
        });
    }

    void ActionSpineIdle(SkeletonGraphic spine)
    {
        // Clearing track 0 before setting the looping idle drops the show_time entry, so idle
        // starts immediately rather than being mixed in.
        spine.AnimationState.ClearTrack(0);
        spine.AnimationState.SetAnimation(0, "idle", true);
    }

    /// <summary>
    /// Star i appears at (i+1)*0.27 s and its sound plays at (i+1)*0.31+0.525 s. For 3 stars that
    /// gives appearances at 0.27, 0.54 and 0.81 s and sounds at 0.835, 1.145 and 1.455 s. count
    /// must not exceed _goStarList.Length.
    /// </summary>
    void processStars(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Copying i gives each closure its own index; without the copy, every callback would
            // capture the loop variable's final value.
            int idx = i;
            DOTween.Sequence().InsertCallback((idx + 1) * 0.27f,
                () =>
                {
                    _goStarList[idx].SetActive(true);
                });

            DOTween.Sequence().InsertCallback((idx + 1) * 0.31f + 0.525f,
                () =>
                {
                    MGSound.instance.playEff("tws_sfx_common_rating_0" + (idx + 1), 1f);
                });
        }
    }

    /// <summary>
    /// When there is no current episode it returns early and module gets no new rows.
    /// </summary>
    public void SetBoxInfoNormal()
    {
        SpecEpisode currentSpecEpisode = MNSpecData.instance.GetCurrentSpecEpisode();
        if (currentSpecEpisode == null)
        {
            return;
        }

        List<ModuleItemSetterData> datas = new List<ModuleItemSetterData>();

        UserStage st = MNUserData.instance.GetUserStageInfo(MNUserData.instance.GetStageData().index);
        int stageRewardGold = MNUserData.instance.GetStageData().stageRewardGold;
        int stageRewardExp = MNUserData.instance.GetStageData().stageRewardExp;
        int rewardBox = 0;

        // A stage already cleared (clear == 1) gives the repeat box. A first clear gives the
        // first-clear box, or the repeat box when FCRwdIdx is 0. Tutorial step 0 gives no box.
        if (st.clear == 1)
        {
            rewardBox = MNUserData.instance.GetStageData().RCRwdIdx;
        }
        else
        {
            if (MNUserData.instance.GetStageData().FCRwdIdx != 0)
            {
                rewardBox = MNUserData.instance.GetStageData().FCRwdIdx;
            }
            else
            {
                rewardBox = MNUserData.instance.GetStageData().RCRwdIdx;
            }
        }

        if (MNUserData.instance.tutorial_step == 0)
        {
            rewardBox = 0;
        }

        if (st.clear == 1)
        {
            // Repeat clears show a fifth of the rewards, using integer division, so 123 gold
            // becomes 24.
            stageRewardGold /= 5;
            stageRewardExp /= 5;
        }

        // Slot 0 is xp, 1 is gold and 2 is the box, which exists only when rewardBox is non-zero.
        // Skips test the spec amount before division, and mData.index keeps the slot number even
        // when an earlier slot is skipped.
        for (int i = 0; i < (rewardBox != 0 ? 3 : 2); i++)
        {
            ModuleItemSetterData mData = new ModuleItemSetterData();
            if (i == 0 && MNUserData.instance.GetStageData().stageRewardExp <= 0)
            {
                continue;
            }
            else if (i == 1 && MNUserData.instance.GetStageData().stageRewardGold <= 0)
            {
                continue;
            }
            else
            {
                mData.index = i;
                if (i == 0)
                {
                    mData.titleStr = "xp";
                    mData.valueStr = stageRewardExp.ToString();
                }
                else if (i == 1)
                {
                    mData.titleStr = "gold";
                    mData.valueStr = stageRewardGold.ToString();
                }
                else if (i == 2)
                {
                    if (rewardBox != 0)
                    {
                        mData.titleStr = MNSpecData.instance.GetText("box_" + rewardBox);
                        mData.valueStr = "1";
                        mData.boxSpr = ResourceLoader.LoadBoxPartSprite(MNSpecData.instance.GetSpecBoxInfo(rewardBox).BoxImg, 3);
                    }
                }
                mData.action = () => {
                    Debug.Log("OnClick" + mData.descStr);
                };
                datas.Add(mData);
            }
        }
        module.SetDataList(datas, 0.3f);
    }

    public void SceneChange()
    {
        // Both MEC and Unity coroutines are stopped before the outcome is reported.
        Timing.KillCoroutines();
        StopAllCoroutines();

        MNUserData.instance.OverrapFromTempDeck();
        float hpPer = (float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp;
        // The HP ratio collapses to a 0/1 flag for the request: 1 when the starGetHp threshold is
        // met, 0 otherwise.
        if (hpPer < MNUserData.instance.GetStageData().starGetHp * 0.01f)
        {
            hpPer = 0;
        }
        else
        {
            hpPer = 1;
        }
        // This is the same remaining-time value Init used; it goes negative when the limit was
        // exceeded.
        int time = (MNUserData.instance.GetStageData().starGetTime - (int)Math.Truncate(MNBattle.instance._curTime));

        bool isWin = false;
        ;
        // The win is decided from the base's remaining HP, independently of the team passed to
        // Init.
        if (MNBattle.instance._myBaseChar._myStats.hp > 0)
        {
            isWin = true;
        }

        if (MNUserData.instance.InGameType != eInGameType.Challenge)
        {
            var stageIdx = MNUserData.instance.GetStageData().index;
            if (MNUserData.instance.tutorial_step == 0)
            {
                MNFirebase.instance.FirstTimeUserExperiece_SendEvent("03. Stage 1-1 Cleared");
            }
            else if (MNUserData.instance.tutorial_step > 0 && MNUserData.instance.tutorial_step < 4)
            {
                MNFirebase.instance.FirstTimeUserExperiece_SendEvent("05. Stage 1-2 Cleared");
            }

            // Tutorial steps below 4 report a fixed win (hp flag 1, time 30) and return early,
            // skipping quest progress and the normal win/loss reporting.
            if (MNUserData.instance.tutorial_step < 4)
            {
                MNNetwork.instance.Protocol_game_stage_end_Req(1, 1, 30);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();

                MNBattle.instance.End();
                return;
            }

            if (isWin)
            {
                CheckDailyQuestAfterGameResult(time);
                MNNetwork.instance.Protocol_game_stage_end_Req(1, (int)hpPer, time);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            else
            {
                MNNetwork.instance.Protocol_game_stage_end_Req(0, (int)hpPer, time);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
        else
        {
            // Challenge rounds report whole elapsed seconds, whereas stage ends report remaining
            // seconds.
            int ExitTimeSec = (int)Math.Truncate(MNBattle.instance._curTime);
            if (isWin)
            {
                CheckDailyQuestAfterGameResult(time);
                MNNetwork.instance.Protocol_challenge_round_end_Req(1, (int)hpPer, ExitTimeSec, CvsChallenge.instance.OnCompleteRcvChallengeInfo);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            else
            {
                // A lost round sets IsReStarted before reusing the same completion handler that a
                // win passes directly.
                MNNetwork.instance.Protocol_challenge_round_end_Req(0, (int)hpPer, ExitTimeSec, () =>
                {
                    CvsChallenge.instance.IsReStarted = true;
                    CvsChallenge.instance.OnCompleteRcvChallengeInfo();
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }

        MNBattle.instance.End();
    }

    void CheckDailyQuestAfterGameResult(int pTime)
    {
        GameUtils.IncreaseQuestProgress(eDQType.StageClear);

        // Indices ending in 6, for example 101006, also count as boss stages.
        if (MNUserData.instance.GetStageData().index % 10 == 6)
        {
            GameUtils.IncreaseQuestProgress(eDQType.BossStageClear);
        }

        // pTime is the remaining seconds, so a clear with at least 120 s left counts as quick.
        if (pTime >= 120)
        {
            GameUtils.IncreaseQuestProgress(eDQType.QuickClear);
        }

        GameUtils.CheckClearCondition();
    }

    public void OnClickScreen()
    {
        // The canvas is hidden before SceneChange sends the result and ends the battle.
        MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, false);

        SceneChange();
    }

    public override void OnClickBackKey()
    {
        OnClickScreen();
    }
}
