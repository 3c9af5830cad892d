/*
 * Runs the end-of-battle result screen. Init picks a path by game mode and outcome, fills in the
 * reward and star texts, starts the reveal animations and reports the result to the server. Two
 * flags gate the continue tap: _isProtocolComplet is set once the server answers (or at once on
 * the arena path), and _isAniComplet is set when the last count-up ends. OnClickContinue does
 * nothing until both are true. An adventure win runs StarsCheck, StarActiveEff, RewardActiveEff
 * and StoneDubleCheck in turn; the arena path runs SetArenaUI, ArenaStarActiveEff and
 * StoneDubleCheck; MoveScene leaves the screen.
 */
using System;
using System.Collections;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class CvsResult : FullScreen
{
    /// <summary>
    /// Set in Awake to the last awakened instance, so only one result screen is expected to exist
    /// at a time.
    /// </summary>
    public static CvsResult instance;

    /// <summary>
    /// Layout positions of the first three reward cards, saved in Awake. RewardActiveEff moves each
    /// card to _tsStartPos and slides it back to this spot, so the saved value is its only record
    /// of where it belongs.
    /// </summary>
    public Vector3[] _rewardLocalPosList = new Vector3[3];

    public GameObject _goPnClear;

    public GameObject _goPnFaill;

    public GameObject _goPnStoneDouble;

    /// <summary>
    /// One text per star condition, filled from the stage's star strings; StarsCheck tints each
    /// white when met and _clearColor when not.
    /// </summary>
    public Text[] _txtDescList;

    public GameObject[] _goCheckIconList;

    public GameObject[] _goStarIcon;

    /// <summary>
    /// Index 0 shows experience, 1 gold and 2 stones, as RewardCntTextSetting writes them;
    /// StoneDubleCheck later counts index 2 up again.
    /// </summary>
    public Text[] _txtRewardCntList;

    public Text _txtStoneDubleCnt;

    /// <summary>
    /// True once the server has answered (or at once on the arena path); one of the two conditions
    /// OnClickContinue needs.
    /// </summary>
    private bool _isProtocolComplet;

    /// <summary>
    /// True once the last reveal animation of the current path has finished; the other condition
    /// OnClickContinue needs.
    /// </summary>
    private bool _isAniComplet;

    /// <summary>
    /// Met or not for the three star conditions, in order; sent to the server as 1 or 0 by
    /// SendResultProtocol and reset to false on an adventure loss.
    /// </summary>
    private bool[] _starCheck;

    /// <summary>
    /// Stones earned, used as the start value of the stone count-up in StoneDubleCheck; set by
    /// RewardCntTextSetting or SetArenaUI.
    /// </summary>
    private int stoneCnt;

    /// <summary>
    /// Number of met stars, not which ones; StarActiveEff lights this many icons from the first
    /// slot, so stars 1 and 3 met light icons 0 and 1.
    /// </summary>
    private int starCnt;

    /// <summary>
    /// Indices 0 to 2 are the sliding reward cards and index 3 the double-stone card, which
    /// RewardActiveEff and ArenaStarActiveEff treat apart.
    /// </summary>
    public CanvasGroup[] _canvasGroups;

    public Transform _tsStartPos;

    public Transform _tsContinueTxt;

    public CvsTapper _cvsTapper;

    /// <summary>
    /// Double-stone count shown and counted down on this screen; zero means no double-stone panel
    /// or animation. Init loads it from user data and SetArenaUI replaces it.
    /// </summary>
    private int w_stone_double_Temp;

    public Spine.Unity.SkeletonGraphic _sgClear;

    public Spine.Unity.SkeletonGraphic _sgFail;

    public Text _txtFailExp;

    public CanvasGroup _cgFailExp;

    /// <summary>
    /// Base gold of the chosen reward tier, without the attribute bonus that the gold text
    /// includes.
    /// </summary>
    public int _goldValue;

    public GameObject[] _goAdventureUIList;

    public GameObject _goArena;

    public Text _txtMyScore;

    public Text _txtGetScore;

    public Text _txtArenaGetStone;

    public GameObject _fxTierUpgrade;

    public Image _fxTierMask;

    public Image _imgTier;

    public Image _imgClear;

    public Sprite _sprVictory;
    public Sprite _sprClear;

    // Colour of a star condition's text that was not met (met ones are white).
    public Color _clearColor = Color.gray;

    /// <summary>
    /// Stone the double check.
    /// </summary>
    /// <param name="txtStone">Text stone.</param>
    public void StoneDubleCheck(Text txtStone)
    {
        // The double-stone panel is shown only while a count is held, and the same test picks the
        // branch below.
        _goPnStoneDouble.SetActive(0 != w_stone_double_Temp);
        if (0 != w_stone_double_Temp)
        {
            // The amount moved is the smaller of the double count and the stones earned. For
            // example, double 5 and earned 3 moves 3: the double counter runs 5 to 2 and the
            // reward text 3 to 6.
            int stone = this.stoneCnt;
            if (w_stone_double_Temp < this.stoneCnt)
                stone = w_stone_double_Temp;

            MGSound.instance.playEff("tws_sfx_lobby_all_count", 1f, true, 0.45f);

            Sequence seq = DOTween.Sequence();

            seq.Append(_txtStoneDubleCnt.DOTextInt(
                w_stone_double_Temp,
                w_stone_double_Temp - stone,
                0.5f));

            seq.AppendCallback(() =>
            {

                MGSound.instance.playEff("tws_sfx_lobby_all_count", 1f, true, 0.45f);
            });
            {
                // This count-up starts only after the double counter and the sound callback in the
                // same sequence, so the two numbers move one after the other.
                seq.Append(txtStone.DOTextInt(stoneCnt, stoneCnt + stone, 0.5f, (it) =>
                {
                    return string.Format("+{0}", it);
                }));
                seq.AppendCallback(() =>
                {
                    _isAniComplet = true;
                    // The arena path already started the continue pulse in Init, so it is started
                    // here only for the adventure reward text; starting it again would add a
                    // second looping sequence.
                    if (txtStone != _txtArenaGetStone)
                    {
                        ContinueTxtDoScaleEff();
                    }
                });
            }
        }
        else
        {
            // With nothing to double there is no count-up, so the animation counts as finished at
            // once.
            _isAniComplet = true;
        }
    }

    private IEnumerator ArenaStarActiveEff(eTeamType defeatedTeam)
    {
        yield return new WaitForSeconds(0.4f);
        // Only a win shows stars, and the arena always shows all three; the third plays the second
        // rating sound.
        if (defeatedTeam == eTeamType.Enemy)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 2)
                {
                    MGSound.instance.playEff("tws_sfx_common_rating_02");
                }
                else
                {
                    MGSound.instance.playEff("tws_sfx_common_rating_01");
                }

                _goStarIcon[i].SetActive(true);

                yield return new WaitForSeconds(0.25f);
            }
        }
        // Fades in the double-stone card (group 3) over half a second, win or lose, and then hands
        // over to StoneDubleCheck, which sets _isAniComplet.
        DOTween.To(() => _canvasGroups[3].alpha, x => _canvasGroups[3].alpha = x, 1, 0.5f)
        .OnComplete(() =>
        {
            StoneDubleCheck(_txtArenaGetStone);
        });
    }

    public void SetArenaUI(eTeamType defeatedTeam)
    {
        // The stones already used for doubling are taken from the earned amount and added back to
        // the double count. For example, earned 10, used 4 and double 6 give stoneCnt 6 and a
        // double count of 10.
        var useStone = MNUserData.instance._arenaMyInfo.common_goods.use_w_stone_double;
        stoneCnt = MNUserData.instance._arenaMyInfo.common_goods.add_w_stone - useStone;
        w_stone_double_Temp = MNUserData.instance._arenaMyInfo.common_goods.w_stone_double + useStone;
        {
            for (var i = 0; i < 3; i++)
            {
                _goStarIcon[i].SetActive(false);
            }

            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                _imgTier.sprite = MNRes.instance.GetArenaTierIcon(MNUserData.instance._arenaMyInfo.result.pve_info.tier);

                // The score count-up starts at the season score before this match, season score
                // minus last_score, and runs to the new season score over one second.
                int scr = MNUserData.instance._arenaMyInfo.result.pve_info.season_score - MNUserData.instance._arenaMyInfo.result.pve_info.last_score;
                Sequence reward = DOTween.Sequence();
                reward.Append(_txtMyScore.DOTextInt(
                    scr,
                    MNUserData.instance._arenaMyInfo.result.pve_info.season_score,
                    1,
                        (it) =>
                        {
                            return Util.GetThousandCommaText(it);
                        }).SetEase(Ease.Linear));

                _txtGetScore.text = Util.GetThousandCommaText(MNUserData.instance._arenaMyInfo.result.pve_info.last_score);
                // A negative change is drawn red; zero or a gain is drawn white.
                if (MNUserData.instance._arenaMyInfo.result.pve_info.last_score < 0)
                    _txtGetScore.color = Color.red;
                else
                    _txtGetScore.color = Color.white;

                _txtArenaGetStone.text = stoneCnt.ToString();
            }

            if (MNUserData.instance._arenaMyInfo.result.check_tier == true)
            {
                // 등급id 를 받은 티어는 _last_score 가 양수냐 음수냐에 따라서 티어업이나 티어다운이므로 체크해줌.
                // 예) 등급id는 5인데 _last_score 에 플러스 점수가 들어왔으면 6티어 이므로 티어업, 
                // 예) 등급id는 5인데 _last_score 에 마이너스 점수가 들어왔으면 4티어 이므로 티어다운.
                if (0 < MNUserData.instance._arenaMyInfo.result.pve_info.last_score)
                {
                    _fxTierUpgrade.SetActive(true);
                    _fxTierMask.gameObject.SetActive(true);

                    // The mask shows the tier one below the reported one, the tier before the
                    // promotion, and falls back to the current icon when no icon exists for it.
                    var icon = MNRes.instance.GetArenaTierIcon(MNUserData.instance._arenaMyInfo.result.pve_info.tier - 1);
                    if (null != icon)
                    {
                        _fxTierMask.sprite = icon;
                    }
                    else
                    {
                        _fxTierMask.sprite = _imgTier.sprite;
                    }

                    // The mask's material colour is reset to opaque white and then faded to clear
                    // after 0.3 seconds, which uncovers the new tier icon beneath it.
                    _fxTierMask.material.color = Color.white;
                    Sequence anim = DOTween.Sequence();
                    anim.AppendInterval(0.3f);
                    anim.Append(_fxTierMask.material.DOColor(new Color(1, 1, 1, 0), 0.3f));
                }
                else
                {
                    _fxTierUpgrade.SetActive(false);
                    _fxTierMask.gameObject.SetActive(false);
                }
            }
            else
            {
                _fxTierUpgrade.SetActive(false);
                _fxTierMask.gameObject.SetActive(false);
            }
            // Stars, then the double-stone card, then StoneDubleCheck follow this coroutine; it is
            // the step that sets _isAniComplet on this path.
            StartCoroutine(ArenaStarActiveEff(defeatedTeam));
        }
    }

    public void OnFailExpFx()
    {
        _cgFailExp.alpha = 0f;
        _txtFailExp.text = "+0";

        // 패배 시 주어진 경험치를 표시해준다.
        Sequence seq = DOTween.Sequence();
        // SetDelay is called on the sequence that Append returns, so the whole sequence waits one
        // second before the fade and the count-up.
        seq.Append(DOTween.To(() => _cgFailExp.alpha, x => _cgFailExp.alpha = x, 1f, 0.5f)).SetDelay(1.0f);
        // The experience count runs from 0 to the stage's RwdExp4 after the panel has faded in.
        seq.Append(_txtFailExp.DOTextInt(0, MNBattle.instance._stageData.RwdExp4, 0.5f, (it) => { return string.Format("+{0}", it); }));
    }

    private void RewardCntTextSetting()
    {
        int goldCnt = 0;
        int expCnt = 0;
        // The stage's clear count picks the reward tier: 0 uses the first set, 1 the second and 2
        // or more the third. A negative count matches none of them and leaves the texts, stoneCnt
        // and _goldValue as they were.
        if (MNUserData.instance.GetUserStageInfo(MNBattle.instance._stageData.Idx).clear == 0)
        {
            // 보상 돌 계산
            stoneCnt = MNBattle.instance._stageData.RwdWs1;
            // 보상 돌 속성 증가 계산
            stoneCnt += (int)StatsAttribute.Stone_AttributeLoad(stoneCnt);
            // Each base value is raised by its attribute bonus, cut to a whole number, before it
            // is shown with a leading plus.
            _txtRewardCntList[2].text = string.Format("+{0}", stoneCnt);

            // 보상 경험치 계산
            expCnt = MNBattle.instance._stageData.RwdExp1;
            // 보상 경험치 속성 증가 계산
            expCnt += (int)StatsAttribute.Exp_AttributeLoad(expCnt);
            _txtRewardCntList[0].text = string.Format("+{0}", expCnt);

            // 보상 코인 계산
            goldCnt = MNBattle.instance._stageData.RwdGold1;
            // 보상 코인 속성 증가 계산
            goldCnt += (int)StatsAttribute.Gold_AttributeLoad(goldCnt);
            _txtRewardCntList[1].text = string.Format("+{0}", goldCnt);

            // 기본 획득 코인 보상.
            _goldValue = MNBattle.instance._stageData.RwdGold1;
        }
        else if (MNUserData.instance.GetUserStageInfo(MNBattle.instance._stageData.Idx).clear == 1)
        {
            // 보상 돌 계산
            stoneCnt = MNBattle.instance._stageData.RwdWs2;
            // 보상 돌 속성 증가 계산
            stoneCnt += (int)StatsAttribute.Stone_AttributeLoad(stoneCnt);
            _txtRewardCntList[2].text = string.Format("+{0}", stoneCnt);

            // 보상 경험치 계산
            expCnt = MNBattle.instance._stageData.RwdExp2;
            // 보상 경험치 속성 증가 계산
            expCnt += (int)StatsAttribute.Exp_AttributeLoad(expCnt);
            _txtRewardCntList[0].text = string.Format("+{0}", expCnt);

            // 보상 코인 계산
            goldCnt = MNBattle.instance._stageData.RwdGold2;
            // 보상 코인 속성 증가 계산
            goldCnt += (int)StatsAttribute.Gold_AttributeLoad(goldCnt);
            _txtRewardCntList[1].text = string.Format("+{0}", goldCnt);

            // 기본 획득 코인 보상.
            _goldValue = MNBattle.instance._stageData.RwdGold2;
        }
        else if (MNUserData.instance.GetUserStageInfo(MNBattle.instance._stageData.Idx).clear >= 2)
        {
            // 보상 돌 계산
            stoneCnt = MNBattle.instance._stageData.RwdWs3;
            // 보상 돌 속성 증가 계산
            stoneCnt += (int)StatsAttribute.Stone_AttributeLoad(stoneCnt);
            _txtRewardCntList[2].text = string.Format("+{0}", stoneCnt);

            // 보상 경험치 계산
            expCnt = MNBattle.instance._stageData.RwdExp3;
            // 보상 경험치 속성 증가 계산
            expCnt += (int)StatsAttribute.Exp_AttributeLoad(expCnt);
            _txtRewardCntList[0].text = string.Format("+{0}", expCnt);

            // 보상 코인 계산
            goldCnt = MNBattle.instance._stageData.RwdGold3;
            // 보상 코인 속성 증가 계산
            goldCnt += (int)StatsAttribute.Gold_AttributeLoad(goldCnt);
            _txtRewardCntList[1].text = string.Format("+{0}", goldCnt);

            // 기본 획득 코인 보상.
            _goldValue = MNBattle.instance._stageData.RwdGold3;
        }
    }

    public override void Awake()
    {
        base.Awake();

        instance = this;
        _starCheck = new bool[3];

        // Needs at least three canvas groups; only the three sliding cards have a saved position.
        for (int i = 0; i < 3; i++)
        {
            _rewardLocalPosList[i] = _canvasGroups[i].transform.localPosition;
        }
    }

    public void Init(eTeamType defeatedTeam)
    {
        _isAniComplet = false;
        // The current double-stone count from user data; SetArenaUI replaces it for the arena
        // path.
        w_stone_double_Temp = MNUserData.instance.w_stone_double;
        _goPnStoneDouble.SetActive(false);

        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            _imgClear.sprite = _sprVictory;
            _imgClear.SetNativeSize();
        }
        else
        {
            _imgClear.sprite = _sprClear;
            _imgClear.SetNativeSize();
        }

        // Clears state left from a previous showing: the tapper's coin count, the continue text's
        // size and its looping pulse, found by its per-instance id.
        _cvsTapper.TappingBox._coinCnt = 0;
        _tsContinueTxt.localScale = new Vector3(0, 0, 0);
        DOTween.Kill("ScaleEff" + this.GetInstanceID(), false);

        // Puts the game speed back to normal so the WaitForSeconds delays and tweens below run at
        // real speed.
        Time.timeScale = 1;
        starCnt = 0;

        for (int i = 0; i < _canvasGroups.Length; i++)
        {
            _canvasGroups[i].alpha = 0;
        }

        // Both gate flags start false; the branches below set them as their animations and server
        // calls finish.
        _isProtocolComplet = false;

        // Runs before the mode branches and for every mode; it does its own win checks.
        TutoClearStage(defeatedTeam);

        for (int i = 0; i < _goAdventureUIList.Length; i++)
        {
            _goAdventureUIList[i].SetActive(MNUserData.instance.InGameType == eInGameType.Adventure);
        }

        _goArena.SetActive(!(MNUserData.instance.InGameType == eInGameType.Adventure));

        // An adventure result is always sent, won or lost; a loss sends three unmet stars.
        if (MNUserData.instance.InGameType == eInGameType.Adventure)
        {
            if (defeatedTeam == eTeamType.Enemy)
            {
                // 보상 텍스트 설정
                RewardCntTextSetting();
                // 별 체크2
                StarsCheck();
                // Daily quests count only a won adventure stage here; a won challenge round counts
                // them in SendChallengeRoundEnd.
                CheckDailyQuestAfterGameResult();
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    _starCheck[i] = false;
                }
            }
            // 서버에 결과 정보 전송
            SendResultProtocol();
        }
        else if (MNUserData.instance.InGameType == eInGameType.Challenge)
        {
            // A challenge round brings no reward to count up: continuing waits for the server only.
            SendChallengeRoundEnd(defeatedTeam);
            ContinueTxtDoScaleEff();
            _isAniComplet = true;
        }
        else
        {
            // Covers every mode other than adventure and challenge. Nothing is sent to the server
            // on this path, so the protocol flag is set at once.
            SetArenaUI(defeatedTeam);

            ContinueTxtDoScaleEff();
            this._isProtocolComplet = true;
        }

        // 승리 페널과 실패 페널 활성 설정
        _goPnFaill.SetActive(defeatedTeam == eTeamType.My);
        _goPnClear.SetActive(defeatedTeam == eTeamType.Enemy);

        MGSound.instance.stopBgm();
        if (defeatedTeam == eTeamType.Enemy)
        {
            MGSound.instance.PlaySingleEff("tws_sfx_ingame_victory");

            _sgClear.AnimationState.ClearTracks();
            _sgClear.AnimationState.SetAnimation(0, "show_time", false);

            if (MNUserData.instance.InGameType == eInGameType.Adventure)
            {
                if (2 == MNBattle.instance._stageData.specStageData.modeIdx)
                {
                    // The tapper opens only on a win in adventure mode 2 with a stage Idx above 8;
                    // every other case hides it.
                    if (MNSpecData.instance._stageData.Idx > 8)
                    {
                        _cvsTapper.gameObject.SetActive(true);
                    }
                    else
                    {
                        _cvsTapper.gameObject.SetActive(false);
                    }
                }
                else
                {
                    _cvsTapper.gameObject.SetActive(false);
                }

                // 별 체크 설정
                string[] _starTxt = Util.GetStarInfoStringList(MNSpecData.instance._stageData.specStageData);
                // Fills as many description texts as the stage has star strings, so the list must
                // be at least that long.
                for (int i = 0; i < _starTxt.Length; i++)
                {
                    _txtDescList[i].text = _starTxt[i];
                }
            }
            else
            {
                _cvsTapper.gameObject.SetActive(false);
            }

            // Shows the double count before any countdown starts from it.
            _txtStoneDubleCnt.text = w_stone_double_Temp.ToString();
        }
        else
        {
            _cvsTapper.gameObject.SetActive(false);
            MGSound.instance.PlaySingleEff("tws_sfx_ingame_defeat");

            // 실패를 했을경우.
            OnFailExpFx();

            _sgFail.AnimationState.ClearTracks();
            _sgFail.AnimationState.SetAnimation(0, "show_time", false);
            ContinueTxtDoScaleEff();
            // A loss has no reward count-up, so continuing waits only for the server.
            this._isAniComplet = true;
            _goPnStoneDouble.SetActive(false);
        }

        if (null != TutorialManager.instance)
        {
            TutorialManager.instance.EndGuide();
        }
    }

    public void TutoClearStage(eTeamType defeatedTeam)
    {
        if (defeatedTeam == eTeamType.Enemy)
        {
            // Each tutorial check needs a tutorial manager, the stage with the matching index and
            // the exact tutorial step. Stages 2 and 3 move the step forward by one, save it to the
            // server and log a first-time event.
            if (null != TutorialManager.instance
                    && MNSpecData.instance._stageData.specStageData.idx == 1
                    && MNUserData.instance.tutorial_step == 1)
            {
                TutorialManager.instance.ClaarStep_1();
            }

            if (null != TutorialManager.instance
                    && MNSpecData.instance._stageData.specStageData.idx == 2
                    && MNUserData.instance.tutorial_step == 2)
            {
                MNUserData.instance.tutorial_step = 3;
                MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();

                MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("04. Stage 1-2 Cleared", 7);
            }

            if (null != TutorialManager.instance
                    && MNSpecData.instance._stageData.specStageData.idx == 3
                    && MNUserData.instance.tutorial_step == 4)
            {
                MNUserData.instance.tutorial_step = 5;
                MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();

                MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("05. Stage 1-3 Cleared", 12);
            }
        }

        // Runs whatever the outcome and mode. For example, last_stage 4 gives stage 5, logged as
        // "10. Stage 1-5 Cleared" with the value 19 + 5 - 3 = 21; only stages 4 to 8 are logged.
        int stag = MNUserData.instance.last_stage + 1;
        if (stag >= 4 && stag <= 8)
        {
            string format = $"{5 + stag}. Stage 1-{stag} Cleared";
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent(format, 19 + stag - 3);
        }
    }

    public void MoveScene()
    {
        // Stops both kinds of coroutine, so no pending star, reward or arena effect runs after the
        // screen closes.
        Timing.KillCoroutines();
        this.StopAllCoroutines();

        MNBattle.instance.End();
        SetActive(false);
        // A challenge round goes back to the challenge screen, which has its new state already.
        if (MNUserData.instance.InGameType == eInGameType.Challenge)
        {
            MNNetwork.instance.MoveToCvsChallenge();
            return;
        }
		// 결과창에서 나가기 버튼을 눌렀어도, ADVENTURE모드로서 처리해야 한다.
        MNUserData.instance.InGameType = eInGameType.Adventure;
        // A tutorial player who is still on step 2 after stage 1 takes the version of the scene
        // move that passes true.
        if (null != TutorialManager.instance
            && MNSpecData.instance._stageData.specStageData.idx == 1
            && MNUserData.instance.tutorial_step == 2)
        {
            // 튜토리얼일 경우 바로 스테이지 씬으로
            MNNetwork.instance.MoveFromStageScene(true);
        }
        else
        {
            MNNetwork.instance.MoveFromStageScene();
        }
    }

    public void OnClickContinue()
    {
        // Both the server answer and the animations must be done; a tap before then is ignored
        // rather than queued.
        if (!_isProtocolComplet || !_isAniComplet)
        {
            return;
        }
        _cvsTapper.OpenRewardPopup();
    }

    private void StarsCheck()
    {
        // Each slot is hidden first; StarActiveEff lights the slots later, by count.
        for (int i = 0; i < 3; i++)
        {
            _goStarIcon[i].SetActive(false);
            bool isClear = false;
            if (i == 0)
            {
                _starCheck[i] = isClear = Star1Check();
            }
            else if (i == 1)
            {
                _starCheck[i] = isClear = Star2Check();
            }
            else if (i == 2)
            {
                _starCheck[i] = isClear = Star3Check();
            }

            if (true == isClear)
            {
                _txtDescList[i].color = Color.white;
                starCnt++;
            }
            else
            {
                _txtDescList[i].color = _clearColor;
            }

            // The check icon follows the exact condition met, while the star icons follow only the
            // count.
            _goCheckIconList[i].SetActive(_starCheck[i]);
        }
        StartCoroutine(StarActiveEff());
    }

    private IEnumerator StarActiveEff()
    {
        yield return new WaitForSeconds(0.4f);

        // Lights the first starCnt icons, 0.25 seconds apart; the third plays the second rating
        // sound. Zero met stars goes straight to the rewards after the first delay.
        for (int i = 0; i < starCnt; i++)
        {
            if (i == 2)
            {
                MGSound.instance.playEff("tws_sfx_common_rating_02");
            }
            else
            {
                MGSound.instance.playEff("tws_sfx_common_rating_01");
            }
            _goStarIcon[i].SetActive(true);

            yield return new WaitForSeconds(0.25f);
        }

        StartCoroutine(RewardActiveEff());
    }

    private IEnumerator RewardActiveEff()
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < _canvasGroups.Length; i++)
        {
            // The double-stone card is skipped when there is nothing to double, so it stays
            // hidden.
            if (3 == i
            && 0 == w_stone_double_Temp)
            {
                continue;
            }

            DOTween.To(() => _canvasGroups[i].alpha, x => _canvasGroups[i].alpha = x, 1, 0.15f);

            int tmp = i;
            var seq = DOTween.Sequence();
            if (tmp != 3)
            {
                MGSound.instance.playEff("tws_sfx_ingame_card_move");
                // Each reward card jumps to the start position, slides to 25 units left of its
                // saved spot, settles on it and pops to 1.15 scale and back.
                _canvasGroups[tmp].transform.localPosition = _tsStartPos.localPosition;

                seq.Append(_canvasGroups[tmp].transform.DOLocalMoveX(_rewardLocalPosList[tmp].x - 25, 0.25f, false));
                seq.Append(_canvasGroups[tmp].transform.DOLocalMoveX(_rewardLocalPosList[tmp].x, 0.1f, false));
                seq.Append(_canvasGroups[tmp].transform.DOScale(1.15f, 0.2f));
                seq.Append(_canvasGroups[tmp].transform.DOScale(1f, 0.1f));
            }
            else if (0 != w_stone_double_Temp)
            {
                seq.Append(_canvasGroups[tmp].transform.DOScale(1.3f, 0.3f));
                // The double-stone card pulses and then starts the stone transfer into the stone
                // reward text (index 2).
                seq.Append(_canvasGroups[tmp].transform.DOScale(1f, 0.15f)).OnComplete(() =>
                {
                    StoneDubleCheck(_txtRewardCntList[2]);
                });
            }

            yield return new WaitForSeconds(0.35f);
        }

        // With no double stones, StoneDubleCheck never runs on this path, so the animation is
        // marked finished here; otherwise StoneDubleCheck marks it.
        if (0 == w_stone_double_Temp)
        {
            _isAniComplet = true;
            ContinueTxtDoScaleEff();
        }
    }

    private void ContinueTxtDoScaleEff()
    {
        _tsContinueTxt.localScale = new Vector3(1, 1, 1);
        Sequence seq = DOTween.Sequence();
        // Loops without end, growing to 1.05 and back over two seconds; the per-instance id lets
        // Init kill it before the next showing.
        seq.SetLoops(-1).SetId("ScaleEff" + this.GetInstanceID());
        seq.Append(_tsContinueTxt.DOScale(1.05f, 1f));
        seq.Append(_tsContinueTxt.DOScale(1.0f, 1f));
    }

    private bool Star1Check()
    {
        // The first star needs the player's base to be alive.
        if (MNBattle.instance._myBaseChar._myStats.hp > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool Star2Check()
    {
        // Share of the base's hp that is left, measured against _beforeHp.
        float hp = (float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp;

        int tmpModeIdx = MNSpecData.instance._stageData.specStageData.modeIdx;

        if (tmpModeIdx == 1 || tmpModeIdx == 2)
        {
            // 캐릭터 보호 or 넥서스 보호모드일경우 기지의 HP 확인
            if (((float)MNSpecData.instance._stageData.StarValue * 0.01f) <= hp)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (tmpModeIdx == 3)
        {
            // 타워방어에서 보스 유닛 2개 이상의 거점을 파괴하면 성공.
            int enemyBossCnt = 0;
            // Counts units of the player's side whose type is Strongpoint and returns as soon as
            // two are found.
            for (int i = 0; i < MNBattle.instance._myList.Count; i++)
            {
                if (MNBattle.instance._myList[i]._myStats.type == eUnitType.Strongpoint)
                {
                    enemyBossCnt++;
                }

                if (2 <= enemyBossCnt)
                {
                    return true;
                }
            }

            return false;
        }
        else if (tmpModeIdx == 4)
        {
            // 라인 파괴형
            if (MNBattle.instance._myBaseChar == null)
            {
                return false;
            }
            else if (MNBattle.instance._myBaseChar._centerPos.position.x + MNSpecData.instance._stageData.StarValue > MNBattle.instance._enemyBaseChar._transform.position.x)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        // Any other mode never earns the second star.
        return false;
    }

    private bool Star3Check()
    {
        // Time left is the star time minus whole elapsed seconds. For example, StarTime 180 and
        // _uiTime 179.9 leave 1, so the star is met; exactly 180 elapsed is not.
        if (MNSpecData.instance._stageData.StarTime - (int)System.Math.Truncate(MNBattle.instance._uiTime) > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Ends the challenge round on the server, as CvsResult.2 does: won or not, the base's hp
    /// against the stage's hp star (1 kept, 0 not), the seconds played. The challenge screen takes
    /// the new state from the reply; a lost round is to be played again (IsReStarted).
    /// </summary>
    private void SendChallengeRoundEnd(eTeamType defeatedTeam)
    {
        float hpPer = (float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp;
        // For example, StarValue 60 with hp 50 of 100 gives 0.5 < 0.6, which is sent as 0.
        hpPer = hpPer < MNBattle.instance._stageData.StarValue * 0.01f ? 0 : 1;
        // Elapsed time here comes from _curTime, while the star and quest checks use _uiTime.
        int exitTimeSec = (int)Math.Truncate(MNBattle.instance._curTime);
        if (defeatedTeam == eTeamType.Enemy)
        {
            CheckDailyQuestAfterGameResult();
            MNNetwork.instance.Protocol_challenge_round_end_Req(1, (int)hpPer, exitTimeSec, () =>
            {
                // The protocol flag is set only in the reply callback. _isAniComplet was set in
                // Init, so the continue tap opens on this answer.
                _isProtocolComplet = true;
                CvsChallenge.instance.OnCompleteRcvChallengeInfo();
            });
        }
        else
        {
            MNNetwork.instance.Protocol_challenge_round_end_Req(0, (int)hpPer, exitTimeSec, () =>
            {
                _isProtocolComplet = true;
                CvsChallenge.instance.IsReStarted = true;
                CvsChallenge.instance.OnCompleteRcvChallengeInfo();
            });
        }
        // Sends the request queued above.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// A won stage or challenge round counts for the daily quests, as CvsResult.2 does: a stage
    /// clear, a boss stage (mode 2, the stage info's BOSS) and a quick clear (120 seconds or more
    /// left of the star time).
    /// </summary>
    private void CheckDailyQuestAfterGameResult()
    {
        GameUtils.IncreaseQuestProgress(eDQType.StageClear);
        if (MNBattle.instance._stageData.specStageData.modeIdx == 2)
            GameUtils.IncreaseQuestProgress(eDQType.BossStageClear);
        // For example, StarTime 300 with _uiTime 170.6 leaves 300 - 170 = 130 seconds, which
        // counts as a quick clear.
        if (MNSpecData.instance._stageData.StarTime - (int)System.Math.Truncate(MNBattle.instance._uiTime) >= 120)
            GameUtils.IncreaseQuestProgress(eDQType.QuickClear);
    }

    private void SendResultProtocol()
    {
        // Same time-left value as Star3Check, but sent as it is, so it can be zero or negative.
        int lastTime = MNSpecData.instance._stageData.StarTime - (int)System.Math.Truncate(MNBattle.instance._uiTime);

        // The three star results are sent as 1 or 0, and EndComplete runs on the reply.
        MNNetwork.instance.Protocol_game_stage_end_Req(_starCheck[0] ? 1 : 0, _starCheck[1] ? 1 : 0, _starCheck[2] ? 1 : 0, lastTime, EndComplete);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void EndComplete()
    {
        // While a tween with the id DOUBLE_STONE_TWEEN is running, the reply leaves the protocol
        // flag false, so the continue tap stays blocked.
        if (!DOTween.IsTweening("DOUBLE_STONE_TWEEN"))
        {
            _isProtocolComplet = true;
        }
    }
}
