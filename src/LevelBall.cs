/*
 * Draws one stage button on the stage map for a given stage number. Refresh first classifies the
 * ball as Normal or Bonus from the stage's last digit, then decides Lock, Opened or Cleared from
 * the user's stage record and progress. Only then does it restyle the sprite, animator, gauge,
 * stars and label, since each of those reads the type and state. Shared CvsStage values drive
 * one-time effects: newClearedLevelTemp triggers the clear animation and gauge fill, and
 * newClearedLevel triggers the star reveal. A delayed tween callback resets each to 0, so the
 * effect plays once, and ShowOpenEffect is meant to be called after Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelBall : MonoBehaviour
{
    public Button _btnLevelBall;
    public int _stage;
    public Text _textLevelBall;
    public GameObject _lockObj;
    /// <summary>
    /// Written by FinalStageCheck and read by every drawing step; an Opened ball is the only state
    /// in which NextStageOpenPopup fires the click or ShowOpenEffect plays.
    /// </summary>
    public LevelBallState _levelBallState;
    public LevelBallType _levelBallType;
    /// <summary>
    /// Paired by index with _starEffObjs, which must be at least as long, since RefreshStars walks
    /// both arrays with the same counter.
    /// </summary>
    public GameObject[] _starObjs;
    public GameObject[] _starEffObjs;
    public GameObject _objLevelBallTotal;
    public Animator _aniLevelBallTotal;
    public Image _levelBallImg;
    /// <summary>
    /// Position of this ball counted across all modes and episodes, compared against the user's
    /// final_stage to decide whether the ball is unlocked.
    /// </summary>
    public int _curIdx;
    /// <summary>
    /// Set by RefreshLevelBall when an Opened ball is drawn while CvsStage.newClearedLevelTemp is
    /// nonzero, and read by ShowOpenEffect.
    /// </summary>
    public bool isOpenEffect;
    /// <summary>
    /// Sets up the ball for stage and binds call as its click handler; the type and state steps
    /// must run before the drawing steps, which read both.
    /// </summary>
    public void Refresh(int stage, UnityEngine.Events.UnityAction call)
    {
        _stage = stage;
        SetLevelBallType();
        FinalStageCheck();

        // Removing old listeners first means a ball refreshed many times still runs only the
        // latest call on click.
        _btnLevelBall.onClick.RemoveAllListeners();
        _btnLevelBall.onClick.AddListener(call);

        RefreshLevelBall();
        RefreshStars();
        RefreshText(stage);
    }
    void SetLevelBallType()
    {
        // Only the last decimal digit counts, so stage 23 gives 3 and stage 14 gives 4; a ball is
        // Bonus only when that digit equals GameUtils.LEVELBALL_CNT.
        int stageIndex = _stage % 10;
        if (stageIndex == GameUtils.LEVELBALL_CNT)
        {
            _levelBallType = LevelBallType.Bonus;
        }
        else
        {
            _levelBallType = LevelBallType.Normal;
        }

    }
    void FinalStageCheck()
    {
        int stageIndex = _stage % 10;
        int lastStage = MNUserData.instance.final_stage;
        int episodeIdx = CvsStage.currentViewEpisode;
        // Each mode spans LEVELBALL_CNT * 15 indices and each episode LEVELBALL_CNT, so _curIdx is
        // the mode offset plus the episode offset plus the last digit; mode 1, episode 1, stage 23
        // gives 3.
        int mode = (CvsStage.currentViewMode - 1) * (GameUtils.LEVELBALL_CNT * 15);
        _curIdx = mode + (GameUtils.LEVELBALL_CNT * (episodeIdx - 1)) + stageIndex;
        // These print calls log the index parts to the Unity console on every refresh.
        print("curIdx " + _curIdx);
        print("mode " + mode);
        print("(GameUtils.LEVELBALL_CNT * (episodeIdx - 1)) " + (GameUtils.LEVELBALL_CNT * (episodeIdx - 1)));
        print("stageIndex " + stageIndex);

        UserStage userStage = MNUserData.instance.GetUserStageInfo(_stage);
        if (userStage != null)
        {
            // A cleared record always wins; otherwise the ball opens at index 1 or 61, or when it
            // lies at most one step past final_stage, so with final_stage 7 index 8 is opened and
            // index 9 is locked.
            if (userStage.clear == 1)
            {
                _levelBallState = LevelBallState.Cleared;
            }
            else if (_curIdx == 1 || _curIdx == 61)
            {
                _levelBallState = LevelBallState.Opened;
            }
            else
            {
                if (_curIdx <= lastStage + 1)
                {
                    _levelBallState = LevelBallState.Opened;
                }
                else
                {
                    _levelBallState = LevelBallState.Lock;
                }
            }
        }
        else
        {
            // With no stage record the same unlock rules apply, but the ball can never be Cleared.
            if (_curIdx == 1 || _curIdx == 61)
            {
                _levelBallState = LevelBallState.Opened;
            }
            else
            {
                if (_curIdx <= lastStage + 1)
                {
                    _levelBallState = LevelBallState.Opened;
                }
                else
                {
                    _levelBallState = LevelBallState.Lock;
                }
            }
        }
    }
    void SetLevelBallState()
    {
        int stageIndex = _stage % 10;
        int lastStage = MNUserData.instance.last_stage % 10;

        if (CvsStage.currentViewMode < MNUserData.instance.GetLastModeIndex())
        {
            UserStage userStage = MNUserData.instance.GetUserStageInfo(_stage);
            if (userStage != null)
            {
                if (userStage.clear == 1)
                {
                    _levelBallState = LevelBallState.Cleared;
                }
                else
                {
                    _levelBallState = LevelBallState.Opened;
                }
            }
            return;
        }

        if (MNUserData.instance.CheckIfLastStageInPrevEpisodeCleared() && lastStage >= GameUtils.LEVELBALL_CNT
            && MNUserData.instance.GetLastEpisodeIndex() + 1 == CvsStage.currentViewEpisode)
        {
            if (stageIndex > 1)
            {
                _levelBallState = LevelBallState.Lock;
            }
            else
            {
                _levelBallState = LevelBallState.Opened;
            }
        }
        else
        {
            if (MNUserData.instance.GetLastEpisodeIndex() < CvsStage.currentViewEpisode)
            {
                _levelBallState = LevelBallState.Lock;
                return;
            }
            else if (MNUserData.instance.GetLastEpisodeIndex() > CvsStage.currentViewEpisode)
            {
                UserStage userStage = MNUserData.instance.GetUserStageInfo(_stage);
                if (userStage != null)
                {
                    if (userStage.clear == 1)
                    {
                        _levelBallState = LevelBallState.Cleared;
                    }
                    else
                    {
                        _levelBallState = LevelBallState.Opened;
                    }
                }
                return;
            }

            if (_levelBallType == LevelBallType.Normal || _levelBallType == LevelBallType.Bonus)
            {
                if (stageIndex <= Mathf.Min(GameUtils.LEVELBALL_CNT, lastStage + 1))
                {
                    UserStage userStage = MNUserData.instance.GetUserStageInfo(_stage);
                    if (userStage != null)
                    {
                        if (userStage.clear == 1)
                        {
                            _levelBallState = LevelBallState.Cleared;
                        }
                        else
                        {
                            _levelBallState = LevelBallState.Opened;
                        }
                    }
                    else
                    {
                        _levelBallState = LevelBallState.Opened;
                    }
                }
                else
                {
                    _levelBallState = LevelBallState.Lock;
                }
            }
        }
    }
    /// <summary>
    /// Plays the opening animation only when the last RefreshLevelBall flagged it, using the red
    /// trigger for Bonus balls and the blue one for Normal balls.
    /// </summary>
    public void ShowOpenEffect()
    {
        if (isOpenEffect && _levelBallState == LevelBallState.Opened)
        {
            if (_levelBallType == LevelBallType.Bonus)
            {
                _aniLevelBallTotal.SetTrigger("RedNormalOpen");
            }
            else
            {
                _aniLevelBallTotal.SetTrigger("BlueNormalOpen");
            }
        }
    }
    void RefreshLevelBall()
    {
        // Both are reset so that a ball whose state changed since its last refresh keeps neither
        // the old animator object nor a stale open-effect flag.
        isOpenEffect = false;
        _objLevelBallTotal.SetActive(false);
        if (_levelBallState == LevelBallState.Lock)
        {
            // Locked balls show the lock overlay and leave the animator object hidden.
            _lockObj.SetActive(true);
            if (_levelBallType == LevelBallType.Bonus)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_hard_lock);
            }
            else if (_levelBallType == LevelBallType.Normal)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_default_lock);
            }
        }
        else if (_levelBallState == LevelBallState.Opened)
        {
            _lockObj.SetActive(false);
            if (_levelBallType == LevelBallType.Bonus)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_hard_unlock);
                _objLevelBallTotal.SetActive(true);
                // Both branches play the same idle trigger; a pending new clear only flags the
                // ball so ShowOpenEffect can later play the opening animation.
                if (CvsStage.newClearedLevelTemp != 0)
                {
                    isOpenEffect = true;
                    _aniLevelBallTotal.SetTrigger("RedNormalIdle");
                }
                else
                {
                    _aniLevelBallTotal.SetTrigger("RedNormalIdle");
                }
            }
            else if (_levelBallType == LevelBallType.Normal)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_default_unlock);
                _objLevelBallTotal.SetActive(true);
                if (CvsStage.newClearedLevelTemp != 0)
                {
                    isOpenEffect = true;
                    _aniLevelBallTotal.SetTrigger("BlueNormalIdle");
                }
                else
                {
                    _aniLevelBallTotal.SetTrigger("BlueNormalIdle");
                }
            }
        }
        else if (_levelBallState == LevelBallState.Cleared)
        {
            _lockObj.SetActive(false);
            if (_levelBallType == LevelBallType.Bonus)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_hard_clear);
                _objLevelBallTotal.SetActive(true);
                // Only the ball for the stage just cleared animates; after 0.8s the callback plays
                // the clear animation and zeroes newClearedLevelTemp, so later refreshes take the
                // idle branch. Balls refreshed before the callback runs still see the nonzero
                // value.
                if (_stage == CvsStage.newClearedLevelTemp && CvsStage.newClearedLevelTemp != 0)
                {
                    DOTween.Sequence().InsertCallback(0.8f, delegate
                    {
                        _aniLevelBallTotal.SetTrigger("RedClearOpen");
                        CvsStage.newClearedLevelTemp = 0;
                    });
                    int stageIndex = _stage % 10;
                    // The gauge segment after this ball sits at index stageIndex - 1 of
                    // CvsStage._rtGauge, so stage 23 uses index 2; balls whose last digit is 4
                    // touch no gauge.
                    if (stageIndex != 4)
                    { 
                        var gaugeRt = CvsStage.instance._rtGauge[(stageIndex - 1)];
                        // Width is set to 0 first so the 0.3s tween grows the segment from empty
                        // to 90 while keeping its height.
                        CvsStage.instance._rtGauge[(stageIndex - 1)].sizeDelta = 
                            new Vector2(0, gaugeRt.sizeDelta.y);
                        CvsStage.instance._rtGauge[(stageIndex - 1)].DOSizeDelta(new Vector2(90, gaugeRt.sizeDelta.y), 0.3f);
                    }
                }
                else
                {
                    _aniLevelBallTotal.SetTrigger("RedClearIdle");
                    int stageIndex = _stage % 10;
                    if (stageIndex != 4)
                    {
                        var gaugeRt = CvsStage.instance._rtGauge[(stageIndex - 1)];
                        // Without a fresh clear, the segment jumps straight to its full width of
                        // 90.
                        CvsStage.instance._rtGauge[(stageIndex - 1)].sizeDelta =
                            new Vector2(90, gaugeRt.sizeDelta.y);
                    }
                }
            }
            else if (_levelBallType == LevelBallType.Normal)
            {
                _levelBallImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_lvball_default_clear);
                _objLevelBallTotal.SetActive(true);
                // Same flow as the Bonus branch, using the blue triggers.
                if (_stage == CvsStage.newClearedLevelTemp && CvsStage.newClearedLevelTemp != 0)
                {
                    DOTween.Sequence().InsertCallback(0.8f, delegate
                    {
                        _aniLevelBallTotal.SetTrigger("BlueClearOpen");
                        CvsStage.newClearedLevelTemp = 0;
                    });

                    int stageIndex = _stage % 10;
                    if (stageIndex != 4)
                    {
                        var gaugeRt = CvsStage.instance._rtGauge[(stageIndex - 1)];
                        CvsStage.instance._rtGauge[(stageIndex - 1)].sizeDelta = 
                            new Vector2(0, gaugeRt.sizeDelta.y);
                        CvsStage.instance._rtGauge[(stageIndex - 1)].DOSizeDelta(new Vector2(90, gaugeRt.sizeDelta.y), 0.3f);
                    }
                }
                else
                {
                    _aniLevelBallTotal.SetTrigger("BlueClearIdle");
                    int stageIndex = _stage % 10;
                    if (stageIndex != 4)
                    {
                        var gaugeRt = CvsStage.instance._rtGauge[(stageIndex - 1)];
                        CvsStage.instance._rtGauge[(stageIndex - 1)].sizeDelta =
                            new Vector2(90, gaugeRt.sizeDelta.y);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replays the ball's click handler, running whatever call was passed to Refresh, but only for
    /// an Opened ball.
    /// </summary>
    public void NextStageOpenPopup()
    {
        if (_levelBallState == LevelBallState.Opened)
        {
            _btnLevelBall.onClick.Invoke();
        }
    }

    void RefreshStars()
    {
        // All stars and their effects start hidden so a ball reused for another stage keeps no
        // stars from before.
        int i = 0;
        for (i = 0; i < _starObjs.Length; i++)
        {
            _starObjs[i].SetActive(false);
            _starEffObjs[i].SetActive(false);
        }

        // With no stage record, no star shows.
        UserStage userStage = MNUserData.instance.GetUserStageInfo(_stage);
        if (userStage != null)
        {
            // The sum indexes _starObjs below, so it must not exceed _starObjs.Length.
            int starSum = userStage.star_1 + userStage.star_2 + userStage.star_3;

            // The staggered reveal runs only for the stage just cleared with lastStageResult 1,
            // and only while the ball is active in the hierarchy; an inactive newly cleared ball
            // shows no stars on this refresh.
            if (_stage == CvsStage.newClearedLevel && CvsStage.newClearedLevel != 0 && MNUserData.instance.lastStageResult == 1)
            {
                if (gameObject.activeInHierarchy)
                {
                    processActiveStars(starSum);
                }
            }
            else
            {
                for (i = 0; i < starSum; i++)
                {
                    _starObjs[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Schedules an effect and then a sound for each earned star, later stars later; for starSum 3
    /// the effects turn on at 0.27, 0.54 and 0.81s and the sounds play at 0.835, 1.145 and 1.455s.
    /// </summary>
    private void processActiveStars(int starSum)
    {
        for (int i = 0; i < starSum; i++)
        {
            _starObjs[i].SetActive(false);
            // Copying i gives each closure its own index; capturing the for-loop variable would
            // leave every callback with its final value.
            int idx = i;
            DOTween.Sequence().InsertCallback(((float)idx + 1) * 0.27f, delegate
            {
                _starEffObjs[idx].SetActive(true);
            });
            DOTween.Sequence().InsertCallback((((float)idx + 1) * 0.31f) + 0.525f, delegate
            {
                // The clip name ends in _01, _02 or _03 for the first, second or third star.
                MGSound.instance.playEff("tws_sfx_common_rating_0" + (idx + 1), 0.5f);
                if (idx == starSum - 1) /// 마지막 경유
                {
                    // Clearing newClearedLevel after the last sound keeps the reveal from
                    // replaying on the next refresh.
                    CvsStage.newClearedLevel = 0;
                }
            });
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void RefreshText(int stage)
    {
        // The label is a fixed prefix followed by the full stage number, not the per-episode
        // digit.
        string strStage = "스테이지 " + stage.ToString();
        _textLevelBall.text = strStage;
    }
}
