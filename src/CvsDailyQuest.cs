/*
 * Runs the daily quest screen: it builds one cell per quest from the user data and drives the
 * separate all-clear reward box, which has an image, a progress bar and glow or open states. The
 * first enable builds the cells, and later enables re-initialise the cells that already exist.
 * Every refresh path ends in RefreshAllClearBox, which stores _questAllClearInfo. The click
 * handler reads that field, so the box must be refreshed before it can be clicked. Update shows a
 * countdown and closes the screen when the remaining value reaches 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;
using System;

public class CvsDailyQuest : FullScreen
{
    public static CvsDailyQuest instance;
    private StringBuilder _sb;

    public Image _imgBox;
    public Slider _sliderTotalCnt;
    public Text _txtTotalCnt;
    public GameObject _boxOpenGlowObj;
    public Button _btnBox;
    public GameObject _scrollObj;
    public Text _txtRefreshTime;
    public UIDailyQuestCell _dailyQuestCell;

    [HideInInspector]
    public List<UIDailyQuestCell> _cellList = new List<UIDailyQuestCell>();

    GameDailyQuest _questAllClearInfo;

    public override void Awake()
    {
        base.Awake();
        instance = this;
        _sb = new StringBuilder();

        // Replaces any Inspector-assigned button with the Button on the box image's own object.
        _btnBox = _imgBox.gameObject.GetComponent<Button>();
        _btnBox.onClick.AddListener(() => { OnClickBoxImg(); });

        _cellList.Clear();
    }

    public void OnEnable()
    {
        // An empty list means the cells were never built; otherwise every existing cell is
        // re-initialised, because bRefreshAll is true.
        if (_cellList.Count == 0)
        {
            MakeQuestList();
        }
        else
        {
            RefreshQuestList(eDQType.None, true);
        }

        // The box slot bar opens beside the quests: the all-clear box flies into it.
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, true);

        //9. 초기화 남은시간
        _txtRefreshTime.text = Util.GetReplaceTime(MNUserData.instance._expireRefreshTime);
    }

    private void OnDisable()
    {
        if (MNUI.instance.ExistLayer(eCanavs.CvsDeck)) { CvsDeck.instance.RefreshAll(); }
    }

    private void Update()
    {
        _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._expireRefreshTime);

        int remainSec = MNUserData.instance._expireRefreshTime;
        // Only an exact 0 triggers this; the canvas is closed and bottom bar button 4 is clicked.
        if (remainSec == 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.CvsDailyQuest, false);
            CvsBottomBar.instance.OnClickBottomBtn(4, true);
        }
    }
    public void MakeQuestList()
    {
        // Destroys old cells before rebuilding, so cells are not duplicated when this is called
        // again.
        for (int i = 0; i < _cellList.Count; ++i)
        {
            Destroy(_cellList[i].gameObject);
        }

        _cellList.Clear();

        List<GameDailyQuest> questList = MNUserData.instance._gameDailyQuestList;

        for (int i = 0; i < questList.Count; ++i)
        {
            // The all-clear entry gets no cell; it only feeds the box.
            if (questList[i].QType == (int)eDQType.AllClear)
            {
                RefreshAllClearBox();
            }
            else
            {
                UIDailyQuestCell uiDQCell = Instantiate(_dailyQuestCell);
                Transform uiDQTf = uiDQCell.transform;
                UIDailyQuestCell dqCell = uiDQCell.GetComponent<UIDailyQuestCell>();
                // SetParent keeps world scale by default, so the local scale is reset to one on
                // the next line.
                uiDQTf.SetParent(_scrollObj.transform);
                uiDQTf.localScale = Vector3.one;
                dqCell.gameObject.SetActive(true);

                dqCell.Init(MNUserData.instance._gameDailyQuestList[i]);
                _cellList.Add(dqCell);
            }            
        }
    }

    public void RefreshQuestList(eDQType compareDqType, bool bRefreshAll = false)
    {
        for (int i = 0; i < _cellList.Count; ++i)
        {
            GameDailyQuest dqInfo = new GameDailyQuest();
            // Looks up fresh data by the cell's own Idx cast to eDQType, so cells are refreshed by
            // key rather than by list position.
            dqInfo = MNUserData.instance._gameDailyQuestDic[(eDQType)_cellList[i].GetMyDqInfo().Idx];
            if(dqInfo.QType == (int)eDQType.AllClear) { continue; }

            if (!bRefreshAll && compareDqType.Equals((eDQType)dqInfo.Idx))
            {
                _cellList[i].Init(dqInfo);
                break;
            }
            _cellList[i].Init(dqInfo);
        }

        //상자 갱신
        RefreshAllClearBox();
    }

    public void RefreshAllClearBox()
    {
        _questAllClearInfo = MNUserData.instance._gameDailyQuestDic[eDQType.AllClear];
        SpecRewardBoxInfo boxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(_questAllClearInfo.ItemIdx);

        //박스 이미지 변경
        _imgBox.transform.localScale = new Vector3(0.73f,0.73f,0.73f);
        _imgBox.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);
        _imgBox.SetNativeSize();

        //게이지 갱신
        float ratio = (float)_questAllClearInfo.ClearCnt / (float)_questAllClearInfo.Qval1;
        // Clamped for display only, so ClearCnt 7 with Qval1 5 gives a full bar but the text
        // "7/5".
        _sliderTotalCnt.value = ratio > 1f ? 1f : ratio;
        _txtTotalCnt.text = string.Format("{0}/{1}", _questAllClearInfo.ClearCnt, _questAllClearInfo.Qval1);

        //상자 이펙트 해제, 오픈된 상자 변경
        _boxOpenGlowObj.SetActive(false);
        // State 1 shows the glow and pulses the box between 0.73 and 0.8 scale every 1.5 s without
        // end. State 2 stops the tween and shows the open sprite.
        if (_questAllClearInfo.ClearState == 1)
        {
            _boxOpenGlowObj.SetActive(true);
            _imgBox.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
        else if (_questAllClearInfo.ClearState == 2)
        {
            _imgBox.sprite = MNRes.instance.GetUiSprite(_imgBox.sprite.name + "_open");
            _imgBox.transform.DOKill();
        }
    }

    void OnClickBoxImg()
    {
        if (_questAllClearInfo.ClearState == 0)//보상조건 만족하지않음
        {
            // The popup reads this static index, so it is set before the popup opens.
            PopupEpisodeRewardBoxInfo.boxIndex = _questAllClearInfo.ItemIdx;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
        }
        else if (_questAllClearInfo.ClearState == 1)//보상 수령
        {
            int slotIdx = MNUserData.instance.GetBlankSlotIdx();
            // An index of -1 means no free slot, and text 518 is shown instead.
            if (slotIdx > -1)
            {
                MNNetwork.instance.Protocol_reward_daily_quest_Req(_questAllClearInfo.Idx,_questAllClearInfo.ItemType, () => {
                    //이펙트 생성
                    SpecRewardBoxInfo boxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(_questAllClearInfo.ItemIdx);
                    if (boxInfo != null)
                    {
                        // The lambda captures slotIdx, so the effect flies to the slot found
                        // before the request.
                        CvsTopBar.instance.CreateBoxEffect(_imgBox.transform.position, slotIdx, boxInfo.BoxImg, true);
                    }
                    //상자 이미지 갱신
                    RefreshAllClearBox();
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            else
            {
                MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(518));
            }
        }
    }
}
