/*
 * Lists the daily bonus entries and counts down to the next refresh, reloading when the time runs
 * out. Enabling destroys the previous cells and builds one cell per daily bonus spec. Update
 * writes the remaining time every frame. Once the time reaches zero, it hides the popup, requests
 * the spec and then the check, and shows the popup again when the check answers.
 * DoAfterByBonusReceive takes a cell index and opens the common reward popup with that cell's
 * bonus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonus : Popup
{
    public static PopupDailyBonus instance;
    [HideInInspector]
    public List<UIDailyBonusCell> _cellList = new List<UIDailyBonusCell>();

    public UIDailyBonusCell _dailyBonusCellObj;
    public GameObject _cellParentObj;
    public Text _txtRefreshTime;

    public override void Awake()
    {
        base.Awake();
        // Each Awake overwrites the static reference with the newest instance.
        instance = this;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        CreateCells();
    }

    void Update()
    {
        // The current UTC time is converted so it can be subtracted from dailyBonusEndTick. The
        // same difference drives both the label and the expiry test.
        int nowtime = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
        _txtRefreshTime.text = string.Format(MNSpecData.instance.GetText(606), Util.GetReplaceTime(MNTimeControl.instance.dailyBonusEndTick - nowtime));
        // The check request is queued and sent only inside the spec callback, so the two requests
        // go out one after the other. The popup reappears only when the check answers.
        if (MNTimeControl.instance.dailyBonusEndTick - nowtime <= 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonus, false);
            MNNetwork.instance.Protocol_spec_daily_bonus_Req(() => {
                MNNetwork.instance.Protocol_reward_daily_bonus_check_Req(() => {
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonus, true);
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    void CreateCells()
    {
        // Cells from the previous enable are destroyed before new ones are made, so the list
        // matches the current spec count.
        for (int i = 0; i < _cellList.Count; ++i)
        {
            Destroy(_cellList[i].gameObject);
        }
        _cellList.Clear();

        for (int i = 0; i < MNSpecData.instance._specDailyBonusList.Count; ++i)
        {
            UIDailyBonusCell cell = Instantiate(_dailyBonusCellObj);
            GameObject tmpObj = cell.gameObject;
            tmpObj.SetActive(true);
            UIDailyBonusCell tmpCell = cell.GetComponent<UIDailyBonusCell>();
            tmpObj.transform.SetParent(_cellParentObj.transform);
            tmpObj.transform.localScale = Vector3.one;
            tmpCell.Init(MNSpecData.instance._specDailyBonusList[i]);
            _cellList.Add(cell);
        }
    }

    public void DoAfterByBonusReceive(int idx)
    {
        // idx must be a valid index into _cellList. The bonus is read from that cell, not looked
        // up in the spec list.
        SpecDailyBonus info = _cellList[idx]._bonusInfo;
        eGoodsType type = (eGoodsType)info.Type;
        switch (type)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
                {
                    PopupRewardCommon reward = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, true) as PopupRewardCommon;
                    if (reward != null)
                    {
                        RewardCommonData rewardData = new RewardCommonData();
                        rewardData.ItemTypeIdx = (eGoodsType)info.Type;
                        // Cnt is cast to int, so values must fit in an int.
                        rewardData.Count = (int)info.Cnt;
                        reward.SetExplicitReward(new List<RewardCommonData>() { rewardData });
                    }
                    break;
                }
            case eGoodsType.Card:
                {
                    PopupRewardCommon reward = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, true) as PopupRewardCommon;
                    if (reward != null)
                    {
                        RewardCommonData rewardData = new RewardCommonData();
                        rewardData.ItemTypeIdx = (eGoodsType)info.Type;
                        rewardData.ItemIdx = info.Idx;
                        rewardData.Count = (int)info.Cnt;
                        reward.SetExplicitReward(new List<RewardCommonData>() { rewardData });
                    }
                    break;
                }
        }
    }
}
