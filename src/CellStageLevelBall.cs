/*
 * Draws one stage node of the stage info screen and animates its clear. Init sets sprites,
 * positions, stars and lock state from the stage spec and saved progress. It must run before
 * RefreshClear or OnActiveIdleFx, which read the stored stage data. RefreshClear reaches the next
 * ball through CvsStageInfo's list at _idx + 1, relocks it, then plays its unlock effect when the
 * line tween ends; index 7 has no next ball.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CellStageLevelBall : MonoBehaviour
{
    public Text _txtState;
    public Button _btnClick;
    public Image _imgTop;
    public Image _imgBottom;
    public GameObject _goLockIcon;
    public GameObject _goStarRoot;
    public Sprite[] _sprBottom;
    public Sprite[] _sprBottomClear;
    public Sprite[] _sprTop;
    public Transform[] _tsImgPosList;
    /// <summary>
    /// Zero-based position of this ball in CvsStageInfo's list, set in Init.
    /// </summary>
    int _idx = 0;
    public Slider _sldLine;
    public GameObject[] _levelBallClearEffs;
    SpecStageReward _stageData;

    public Animator _lockClick;
    public Animator[] _aniStarList;

    /// <summary>
    /// Number of star flags equal to 1, from 0 to 3; it sets how many stars RefreshClear animates.
    /// </summary>
    public int _clearCnt;

    public GameObject _goLockOpenFx;
    public GameObject[] _goIdleFx;

    public void LockOpenFx()
    {
        _goLockIcon.SetActive(false);
        _goLockOpenFx.SetActive(true);
        // Hides the unlock effect again one second later.
        DOTween.Sequence().InsertCallback(1f, () =>
        {
            _goLockOpenFx.SetActive(false);
        });
    }
    public void RefreshClear(Action callBack)
    {
        if (_idx != 7)
        {
            CvsStageInfo.instance._cellLevelBallList[_idx + 1]._goLockIcon.SetActive(true);
        }
        for (int i = 0; i < _aniStarList.Length; i++)
        {
            _aniStarList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _clearCnt; ++i)
        {
            // Copies the loop index so each delayed callback keeps its own star. With three stars
            // they open at 0, 0.3 and 0.6 seconds, and the third plays a different sound.
            int sndIdx = i;
            DOTween.Sequence().InsertCallback(0.3f * i, () =>
            {
                if (sndIdx == 2)
                {
                    MGSound.instance.playEff("tws_sfx_common_rating_02");
                }
                else
                {
                    MGSound.instance.playEff("tws_sfx_common_rating_01");
                }

                _aniStarList[sndIdx].gameObject.SetActive(true);
                _aniStarList[sndIdx].SetTrigger("Open");
            });
        }
        if (_sldLine != null)
        {
            _sldLine.value = 0;
            // The line fills over 1.3 seconds, and only then does the next ball's lock open.
            _sldLine.DOValue(1f, 1.3f).OnComplete(() =>
            {
                if (_idx != 7)
                {
                    CvsStageInfo.instance._cellLevelBallList[_idx + 1].LockOpenFx();
                }
            });
        }



        // Modes 1, 2 and 4 light clear effects 0, 1 and 2; any other mode leaves the effects as
        // they are.
        for (int i = 0; i < _levelBallClearEffs.Length; i++)
        {
            if (_stageData.specStageData.modeIdx == 1)
            {
                _levelBallClearEffs[i].SetActive(i == 0);
            }
            else if (_stageData.specStageData.modeIdx == 2)
            {
                _levelBallClearEffs[i].SetActive(i == 1);
            }
            else if (_stageData.specStageData.modeIdx == 4)
            {
                _levelBallClearEffs[i].SetActive(i == 2);
            }
        }

        // At 1.2 seconds, just before the line finishes, the caller's callback runs and all clear
        // effects go off.
        DOTween.Sequence().InsertCallback(1.2f, () =>
        {
            if (callBack != null)
            {
                callBack();
            }
            for (int i = 0; i < _levelBallClearEffs.Length; i++)
            {
                _levelBallClearEffs[i].SetActive(false);
            }
        });
    }

    public void OnActiveIdleFx(bool active)
    {
        for (int i = 0; i < _goIdleFx.Length; i++)
        {
            _goIdleFx[i].SetActive(false);

        }
        if (active)
        {
            // modeIdx is one-based, so mode 1 uses the first idle effect.
            _goIdleFx[_stageData.specStageData.modeIdx - 1].SetActive(true);

        }
    }
    public void Init(SpecStageReward stageData, int idx)
    {
        // The caller passes a one-based position.
        _idx = idx - 1;
        OnActiveIdleFx(false);
        _goLockOpenFx.SetActive(false);
        for (int i = 0; i < _levelBallClearEffs.Length; i++)
        {
            _levelBallClearEffs[i].SetActive(false);
        }
        _stageData = stageData;
        gameObject.SetActive(true);
        UserStage userStage = MNUserData.instance.GetUserStageInfo(stageData.Idx);
        if (userStage.clear >= 1)
        {
            // Mode 2 uses the second bottom sprite and every other mode the first; cleared stages
            // take it from the clear set.
            _imgBottom.sprite = _sprBottomClear[stageData.specStageData.modeIdx == 2 ? 1 : 0];
        }
        else
        {
            _imgBottom.sprite = _sprBottom[stageData.specStageData.modeIdx == 2 ? 1 : 0];
        }
        _imgTop.sprite = _sprTop[stageData.specStageData.modeIdx - 1];
        // Native size follows the sprite just assigned, so it must come after the sprite change.
        _imgTop.SetNativeSize();
        _imgBottom.SetNativeSize();

        if (stageData.specStageData.modeIdx == 2)
        {
            _imgTop.transform.localPosition = _tsImgPosList[3].localPosition;
            _imgBottom.transform.localPosition = _tsImgPosList[2].localPosition;
        }
        else
        {
            _imgTop.transform.localPosition = _tsImgPosList[1].localPosition;
            _imgBottom.transform.localPosition = _tsImgPosList[0].localPosition;
        }


        _clearCnt = 0;
        // Only a flag of exactly 1 counts as an earned star.
        if (userStage.star_1 == 1)
        {
            _clearCnt++;
        }
        if (userStage.star_2 == 1)
        {
            _clearCnt++;
        }
        if (userStage.star_3 == 1)
        {
            _clearCnt++;
        }

        for (int i = 0; i < _aniStarList.Length; i++)
        {
            _aniStarList[i].gameObject.SetActive(i < _clearCnt);
        }

        // A ball opens when its stage is cleared, when it is the stage right after last_stage, or
        // when it is the first ball of episode 1. The line is full only for a cleared stage.
        if (userStage.clear >= 1 ||
             MNUserData.instance.last_stage + 1 == _stageData.Idx ||
             (stageData.Episode == 1 && idx == 1))
        {
            if (userStage.clear >= 1 && _sldLine != null)
            {
                _sldLine.value = 1;
            }
            else if (_sldLine != null)
            {
                _sldLine.value = 0;
            }
            _goStarRoot.SetActive(true);
            _goLockIcon.SetActive(false);
        }
        else
        {
            if (_sldLine != null)
            {
                _sldLine.value = 0;
            }
            _goStarRoot.SetActive(false);
            _goLockIcon.SetActive(true);
        }
    }
}
