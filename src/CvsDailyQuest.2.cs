/*
 * Shows the daily quest list and the all-clear reward box. On enable it builds one cell per quest
 * from MNUserData, or re-inits existing cells. Each frame it updates the refresh countdown,
 * closing itself and pressing bottom button 4 once the expire time is 0. The quest with QType 99
 * gets no cell; its ClearCnt, Qval1 and ClearState drive the box's progress bar, glow tween and
 * opened sprite. Clicking the box shows its contents before completion and claims it when ready if
 * a box slot is free.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;

public partial class CvsDailyQuest : FullScreen {
    /// <summary>
    /// The list is created here so Awake and OnEnable can use it without a null check.
    /// </summary>
    public CvsDailyQuest() {
        _cellList = new List<UIDailyQuestCell>();
    }

    public override void Awake() {
        base.Awake();
        instance = this;

        _sb = new StringBuilder();
        _btnBox = _imgBox.gameObject.GetComponent<Button>();
        _btnBox.onClick.AddListener(() => OnClickBoxImg());

        _cellList.Clear();
    }

    public void OnEnable() {

        // An empty list means the cells were never built; otherwise every existing cell is
        // re-initialised.
        if (_cellList.Count == 0) {
            MakeQuestList();
        }
        else {
            RefreshQuestList(eDQType.None, true);
        }

        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, true);

        _txtRefreshTime.text = Util.GetReplaceTime(MNUserData.instance._expireRefreshTime);
    }
    /// <summary>
    /// Refreshes the deck screen on close, but only when its layer exists.
    /// </summary>
    private void OnDisable() {

        if (MNUI.instance.ExistLayer(eCanavs.CvsDeck))
        {
            CvsDeck.instance.RefreshAll();
        }
    }
    
    /// <summary>
    /// When _expireRefreshTime reaches 0 this closes its own canvas and triggers bottom button 4.
    /// </summary>
    private void Update()
    {
        _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._expireRefreshTime);

        if (MNUserData.instance._expireRefreshTime == 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.CvsDailyQuest, false);
            CvsBottomBar.instance.OnClickBottomBtn(4, true);
        }
    }
    public void MakeQuestList() {
        // Old cells are destroyed first, so calling this again rebuilds the list instead of
        // appending.
        for(int i=0; i<_cellList.Count; i++) {
            Destroy(_cellList[i].gameObject);
        }

        _cellList.Clear();

        List<GameDailyQuest> questList = MNUserData.instance._gameDailyQuestList;
        for(int i=0; i<questList.Count; i++) {
            // The all-clear quest is shown as the box, not as a cell.
            if (questList[i].QType == 99) {
                RefreshAllClearBox();
                continue;
            }

            UIDailyQuestCell dailyQuestCell = Instantiate(_dailyQuestCell);
            Transform cellTransform = dailyQuestCell.transform;
            UIDailyQuestCell cell = dailyQuestCell.GetComponent<UIDailyQuestCell>();

            cellTransform.SetParent(_scrollObj.transform);
            cellTransform.localScale = Vector3.one;
            cell.gameObject.SetActive(true);

            cell.Init(MNUserData.instance._gameDailyQuestList[i]);
            _cellList.Add(cell);
        }
    }

    /// <summary>
    /// Re-inits cells from _gameDailyQuestDic, keyed by each cell's quest idx. Without bRefreshAll
    /// it re-inits every cell up to and including the one matching compareDqType, then stops,
    /// leaving later cells untouched. The box is refreshed either way.
    /// </summary>
    public void RefreshQuestList(eDQType compareDqType, bool bRefreshAll = false) {               
        for (int i=0; i<_cellList.Count; i++) {

            GameDailyQuest gameDailyQuest = new GameDailyQuest();
            gameDailyQuest = MNUserData.instance._gameDailyQuestDic[(eDQType)_cellList[i].GetMyDqInfo().Idx];
            
            if (gameDailyQuest.QType == 99) {
                continue;
            }

            if (!bRefreshAll && compareDqType.Equals((eDQType)gameDailyQuest.Idx)) {
                _cellList[i].Init(gameDailyQuest);
                break;
            }

            _cellList[i].Init(gameDailyQuest);
        }

        RefreshAllClearBox();
    }

    public void RefreshAllClearBox() {
        _questAllClearInfo = MNUserData.instance._gameDailyQuestDic[eDQType.AllClear];
        SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(_questAllClearInfo.ItemIdx);

        _imgBox.transform.localScale = new Vector3(0.73f, 0.73f, 0.73f);
        _imgBox.sprite = ResourceLoader.LoadBoxSpriteByIndex(specBoxInfo.BoxImg);
        _imgBox.SetNativeSize();
        
        // The ratio is clamped to 1 for the slider: 7 cleared of 5 needed gives a full bar while
        // the text reads 7/5.
        float percentage = (float)_questAllClearInfo.ClearCnt / (float)_questAllClearInfo.Qval1;
        _sliderTotalCnt.value = percentage > 1f ? 1f : percentage;
        _txtTotalCnt.text = string.Format("{0}/{1}", _questAllClearInfo.ClearCnt, _questAllClearInfo.Qval1);

        _boxOpenGlowObj.SetActive(false);
        // State 1 (ready) adds the glow and an endless yoyo scale from 0.73 to 0.8 over 1.5 s.
        // State 2 (claimed) swaps in the sprite named with an "_open" suffix and kills the tween.
        if (1 == _questAllClearInfo.ClearState) {
            _boxOpenGlowObj.SetActive(true);
            _imgBox.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
        else if (2 == _questAllClearInfo.ClearState) {
            _imgBox.sprite = MNRes.instance.GetUiSprite(_imgBox.sprite.name + "_open");
            _imgBox.transform.DOKill();
        }
    }

    private void OnClickBoxImg() {
        if (0 == _questAllClearInfo.ClearState) {
            PopupEpisodeRewardBoxInfo.boxIndex = _questAllClearInfo.ItemIdx;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
        }
        else if (1 == _questAllClearInfo.ClearState) {
            // -1 means no free box slot; an alert is shown and no claim is sent. On success the
            // callback flies a box effect to that slot and refreshes the box.
            int blankSlotIdx = MNUserData.instance.GetBlankSlotIdx();

            if (blankSlotIdx > -1) {
                MNNetwork.instance.Protocol_reward_daily_quest_Req(_questAllClearInfo.Idx, _questAllClearInfo.ItemType, delegate {
                    SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(_questAllClearInfo.ItemIdx);
                    if (null != specBoxInfo) {
                        CvsTopBar.instance.CreateBoxEffect(_imgBox.transform.position, blankSlotIdx, specBoxInfo.BoxImg, true);
                    }

                    RefreshAllClearBox();
                });

                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            else {
                MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(518));
            }
        }
    }
}
