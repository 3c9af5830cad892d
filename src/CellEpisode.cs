/*
 * Shows one episode cell on the world map. On enable it loads the episode's stages for the
 * difficulty chosen in the world map dropdown, then derives the lock state, title, star totals and
 * highlight from the user's progress. Init must fill _specStageList before RefreshIcon reads it.
 * Clicking a locked cell plays a lock animation and an alert; otherwise, or off the Live server,
 * it opens the stage info screen for this episode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CellEpisode : MonoBehaviour
{
    public Text _txtName;
    public Text _txtIdx;
    public Text _txtStarCnt;
    public Slider _sldStarCnt;
    public Sprite[] _sprOnIcon;
    public Sprite[] _sprOffIcon;

    public GameObject _goLock;
    public GameObject _goInfo;
    public GameObject _goLight;

    public Animator _aniLock;
    public Image _imgIcon;

    private void OnEnable()
    {
        // Runs on every enable, so the cell reflects current progress and the dropdown each time
        // it is shown.
        Init();
    }
    public void RefreshIcon()
    {
        // Picks the icon by the race of the first stage's first enemy. The sprite stays unchanged
        // unless the list holds exactly LEVELBALL_CNT stages with data and an enemy, or when the
        // race is none of the three cases.
        if (_iconChange)
        {
            if (_specStageList.Count != GameUtils.LEVELBALL_CNT)
            {
                return;
            }
            if (_specStageList[0] == null)
            {
                return;
            }
            if (_specStageList[0].specStageData == null)
            {
                return;
            }
            if (_specStageList[0].specStageData.enemyInfoList.Length == 0)
            {
                return;
            }
            switch (MNSpecData.instance.GetCardData(_specStageList[0].specStageData.enemyInfoList[0].cardType).race)
            {
                case DeckFilterType.Human:
                    {
                        _imgIcon.sprite = _sprOnIcon[0];
                        break;
                    }
                case DeckFilterType.Orc:
                    {
                        _imgIcon.sprite = _sprOnIcon[1];
                        break;
                    }
                case DeckFilterType.Undead:
                    {
                        _imgIcon.sprite = _sprOnIcon[2];
                        break;
                    }
            }
        }
    }
    public void Init()
    {
        int episode = idx;
        // The stage offset for the chosen difficulty: each difficulty spans LEVELBALL_CNT stages
        // per episode cell. With 8 balls, 5 cells and dropdown value 1, the offset is 40, so
        // last_stage 57 leaves 17.
        int oneDifLastEpisode = GameUtils.LEVELBALL_CNT * CvsWorldMap.instance._cellEpiList.Count;
        int lastLevelBall = MNUserData.instance.last_stage - CvsWorldMap.instance._diffDropDown.value * oneDifLastEpisode;
        // Raising zero to one lets episode 1 unlock: its divisor below is 0, so 1/0 gives
        // infinity, while 0/0 would give NaN and fail the check.
        if (lastLevelBall == 0)
        {
            lastLevelBall = 1;
        }
        // Progress divided by the stage count of all earlier episodes. With 17, episode 3 needs 16
        // and unlocks at 1.06, while episode 4 needs 24 and stays locked.
        float per = (float)lastLevelBall / (float)((episode - 1) * GameUtils.LEVELBALL_CNT);
        _specStageList = MNSpecData.instance.GetEpisodeStageDataList(episode, CvsWorldMap.instance._diffDropDown.value + 1);
        RefreshIcon();

        if (per >= 1f)
        {
            _goLock.SetActive(false);
            _goInfo.SetActive(true);
            _imgIcon.material = null;
        }
        else
        {
            _goInfo.SetActive(false);
            _goLock.SetActive(true);
            _imgIcon.material = MNRes.instance._grayMaterial;
        }

        _txtName.text = string.Format("<size=25><color=Orange>{0}. </color></size>{1}", Util.ConvertRomaNumber(episode), MNSpecData.instance.GetText("Episode_" + episode));
        _txtIdx.text = episode.ToString();
        // Each stage holds three stars, and the slider shows the earned fraction.
        int starAllCnt = _specStageList.Count * 3;
        int usStartCnt = 0;
        int useClearCnt = 0;
        for (int i = 0; i < _specStageList.Count; i++)
        {
            UserStage userStage = MNUserData.instance.GetUserStageInfo(_specStageList[i].Idx);
            if (userStage.clear >= 1)
            {
                useClearCnt++;
            }
            usStartCnt += userStage.star_1;
            usStartCnt += userStage.star_2;
            usStartCnt += userStage.star_3;
        }
        _txtStarCnt.text = string.Format("{0}/{1}", usStartCnt, starAllCnt);
        _sldStarCnt.value = (float)usStartCnt / (float)starAllCnt;
        // The highlight marks an unlocked episode with fewer than LEVELBALL_CNT stages cleared.
        _goLight.SetActive(!_goLock.activeSelf && useClearCnt < GameUtils.LEVELBALL_CNT);
    }
    public void OnClickButton()
    {
        if (_goLock.activeSelf)
        {
            _aniLock.SetTrigger("Click");
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1662), 1180f);

            // A locked episode stops here only on the Live server; elsewhere it still opens the
            // stage screen.
            if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
            {
                return;
            }
        }
        MNUI.instance.StackFullScreen(eCanavs.CvsStageInfo, null);
        CvsStageInfo.instance.Init(idx);

        if (idx == 1)
        {
            CvsStageInfo.instance.TutorialLevelBallTouchCheck();
        }
    }
    /// <summary>
    /// One-based episode number, used for the stage lookup, the title text key and the stage info
    /// screen.
    /// </summary>
    public int idx = 1;
    private List<SpecStageReward> _specStageList = new List<SpecStageReward>();
    public bool _iconChange = true;
}
