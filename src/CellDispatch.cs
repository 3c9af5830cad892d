/*
 * Drives one row of the dispatch mission list. The scroll view calls onUpdateItem with a row
 * index. The row then looks up that mission in the user's dispatch_list, keeps it in _mission, and
 * draws its rewards, condition, cards and buttons by State: 0 offers Select, 1 shows a countdown
 * with Remove plus Ads or Complete, and 2 shows Confirm. While State is 1, Update recomputes the
 * progress gauge and the cost to finish now into _needCnt, which OnClickComplete checks against
 * the player's currency. Complete sends the finish request and, on its response, shows the rewards
 * popup and redraws the whole dispatch screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

public class CellDispatch : UIBehaviour, Mosframe.IDynamicScrollViewItem
{
    public Image        _imgBg;
    public Image        _imgThum;
    public Image        _imgProgressBar;
    public Sprite[]     _sprBgList;
    public Sprite[]     _sprThumList;
    public Sprite[]     _sprProgress;
    public Sprite       _sprGrayBtn;
    public Sprite       _sprGreenBtn;

    public Text         _txtNeedTime;
    public Text         _txtAdsTime;
    public Text         _txtProgressTime;
    public Text         _txtTitle;
    public Text         _txtAdCnt;
    public Text         _txtProgressDesc;

    public TxtCost      _txtCostComplete;
    public Slider       _sldTime;

    public GameObject _goNeedTime;
    public GameObject _goMyDeckRoot;
    public GameObject _goIngRoot;

    public CellReward[] _cellRewardList;
    public CellCardThum[] _cellMyCardList;

    public DispatchCondition _disCondition;

    public Button _btnConfirm;
    public Button _btnComplete;
    public Button _btnAds;
    public Button _btnSelect;
    public Button _btnRemove;

    /// <summary>
    /// Set by onUpdateItem; OnClickConfirm, OnClickComplete and OnClickAds return early while it is
    /// null.
    /// </summary>
    private DspchMissionData _mission;
    /// <summary>
    /// Row index from the last onUpdateItem call, reused after an ad so the same row redraws
    /// itself.
    /// </summary>
    private int             _idx;
    /// <summary>
    /// Cost to finish now, rewritten every frame by RefreshUpgradeTime; OnClickComplete compares
    /// the player's balance with this value.
    /// </summary>
    private int             _needCnt;
    /// <summary>
    /// Spec entry matching the user's airship level, looked up in onUpdateItem; RefreshUpgradeTime
    /// does nothing until it is set.
    /// </summary>
    private DspchAirshipData _specAirShip = null;

    /// <summary>
    /// Rewards to show once the finish request succeeds; built before the request so the response
    /// callback can read them.
    /// </summary>
    List<RewardCommonData> _rewardItemList = new List<RewardCommonData>();

    protected override void Awake()
    {
        _btnConfirm.onClick.AddListener        ( OnClickConfirm );
        _btnComplete.onClick.AddListener       ( OnClickComplete );
        _btnAds.onClick.AddListener            ( OnClickAds );
        _btnSelect.onClick.AddListener         ( OnClickSelect );
        _btnRemove.onClick.AddListener         ( OnClickRemove );
        base.Awake();
    }

    /// <summary>
    /// type is 0 from Confirm and 1 from the pay-to-finish popup, and is passed to the server
    /// unchanged.
    /// </summary>
    public void Complete(int type)
    {
        _rewardItemList.Clear();
        _rewardItemList = new List<RewardCommonData>();

        // Experience rewards are left out of the display when the user is already at this level or
        // above.
        var maxUserLevel = int.Parse(MNSpecData.instance.GetOption(eOptionType.MaxUserLevel).option_value);

        // Walks RewardTypes by index and reads RewardCounts at the same index, so both lists need
        // at least this many entries; NONE entries are skipped.
        for(int j = 0; j < _mission.RewardTypes.Count; j++)
        {
            var type1 = (eGoodsType)_mission.RewardTypes[j];
            var cnt1  = _mission.RewardCounts[j];

            if(type1 == eGoodsType.NONE)
                continue;

            if(type1 == eGoodsType.Exp  &&
                MNUserData.instance.level >= maxUserLevel)
                continue;

            var data = new RewardCommonData();
            data.ItemTypeIdx = type1;
            data.Count = cnt1;
            _rewardItemList.Add(data);
        }

        // The callback runs on the server response; SendFirstPacketInProtocolQueue follows right
        // after, the same pairing every network call in these files uses.
        MNNetwork.instance.Protocol_dispatch_complete_Req(type, _mission.Idx, () =>
        {
            // With no rewards to show, only the screen refresh below runs.
            if (_rewardItemList.Count != 0)
            {
                if (CvsTopBar.instance != null)
                    CvsTopBar.instance.RefreshUserInfo(true);

                var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
                if (popup != null)
                    popup.SetExplicitReward(_rewardItemList, MNUserData.instance.userDispatchData.result.big_reward == 1 ? true : false);
            }

            // Redraws the whole dispatch screen whether or not rewards were shown.
            CvsDispatch.instance.RefreshUI();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnClickConfirm()
    {
        if (_mission == null)
            return;

        Complete(0);
    }

    public void OnClickComplete()
    {
        if (_mission == null)
            return;
        // Any ICCostType other than 1 or 2 leaves haveCost at 0, so the charge popup opens
        // whenever _needCnt is above 0.
        double haveCost = 0;
        // Code passed to the charge popup; it switches from 10501 to 10502 only when the mission
        // is paid in gold.
        int    costType = 10501;

        if (_mission.ICCostType == 1)
        {
            costType = 10502;
            haveCost = MNUserData.instance.gold;
        }
        else if (_mission.ICCostType == 2)
        {
            haveCost = MNUserData.instance.jewel;
        }
        // Compares with _needCnt from the last frame's tick, not with the cost computed below.
        if (haveCost < _needCnt)
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
            popup.Init(costType);
        }
        else
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupDispatchComplete) as PopupDispatchComplete;
            if (null != popup)
            {
                // totalTime minus elapsed equals EndDate minus now, the same remaining time
                // RefreshUpgradeTime shows. Example: 90 s left with ICCostCnt 3 gives ceil(1.5 ×
                // 3) = ceil(4.5) = 5.
                var totalTime = _mission.EndDate - _mission.StartDate;
                var time      = Util.GetUnixTime() - _mission.StartDate;
                var needTime  = totalTime - time;
                var cost = Mathf.CeilToInt((needTime / 60f) * _mission.ICCostCnt);
                popup.Init(_mission, _mission.ICCostType, cost
                    , OnCloseImmediatlyCompletePopup, "");
            }
        }
    }

    /// <summary>
    /// Runs when the player confirms in the finish-now popup, finishing with type 1.
    /// </summary>
    void OnCloseImmediatlyCompletePopup()
    {
        Complete(1);
    }

    public void OnClickAds()
    {
        if (_mission == null)
            return;

        // The server call is made only after the rewarded ad completes; on its response only this
        // row redraws, through onUpdateItem(_idx), instead of the whole screen.
        AdNetworkManager.instance.ShowRewardAd("DispatchMissionTime", 0, () =>
        {
            // Here the arguments are 1 and the mission's Idx, where UIAirShip sends 0 and 0.
            MNNetwork.instance.Protocol_dispatch_advertising_Req(1, _mission.Idx, () =>
            {
                onUpdateItem(_idx);
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        });
    }

    public void OnClickSelect()
    {
        // These two checks also pick the grey or green Select sprite in onUpdateItem. This one
        // fails when missions in State 1 or 2 already fill the airship's slots.
        if (CvsDispatch.instance._uiAirShip.IsAirshipMaxSpaceCheck() == true)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1807), 1180);
            return;
        }

        // DisFuel is compared with GetMyFuelCnt, which returns FuelMax minus the user's fuel
        // field.
        if (_mission.DisFuel >
            CvsDispatch.instance._uiAirShip.GetMyFuelCnt())
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1806), 1180);

            return;
        }

        // The deck screen receives the dispatch mode and the mission index as string parameters.
        LinkParams param = new LinkParams();
        param.Add("mode", DeckMode.DsipatchDeck.ToString());
        param.Add("dispatch_index", _mission.Idx.ToString());
        MNUI.instance.StackFullScreen(eCanavs.CvsDeck, param);
    }

    public void OnClickRemove()
    {
        LinkParams param = new LinkParams();
        param.Add("mode", DeckMode.DsipatchDeck.ToString());
        param.Add("dispatch_index", _mission.Idx.ToString());
        // Same screen and parameters as OnClickSelect, plus the giveup flag.
        param.Add("giveup", "true");
        MNUI.instance.StackFullScreen(eCanavs.CvsDeck, param);
    }

    /// <summary>
    /// Fills one card thumbnail per slot from _mission.CardIndices, which needs at least as many
    /// entries as there are slots.
    /// </summary>
    void SetMyCard(DspchMissionData mission)
    {
        for (int i = 0; i < _cellMyCardList.Length; i++)
        {
            _cellMyCardList[i].Init(_mission.CardIndices[i]);
        }
    }

    /// <summary>
    /// One reward cell per slot from RewardTypes and RewardCounts at the same index; a type of 0
    /// hides that cell.
    /// </summary>
    void SetReward(DspchMissionData mission)
    {
        for (int i = 0; i < _cellRewardList.Length; i++)
        {
            if (_mission.RewardTypes[i] == 0)
            {
                _cellRewardList[i].gameObject.SetActive(false);
            }
            else
            {
                _cellRewardList[i].Init((eGoodsType)_mission.RewardTypes[i], _mission.RewardCounts[i]);
            }
        }
    }

    /// <summary>
    /// Finished look: full slider, second progress sprite, finished text and Confirm as the only
    /// action button. Reached from RefreshUpgradeTime when time runs out and from onUpdateItem for
    /// State 2.
    /// </summary>
    void CompleteUI()
    {
        _btnConfirm.gameObject.SetActive(true);
        _imgProgressBar.sprite = _sprProgress[1];
        _txtProgressTime.text = MNSpecData.instance.GetText(1805);
        _btnRemove.gameObject.SetActive(false);
        _btnAds.gameObject.SetActive(false);
        _btnComplete.gameObject.SetActive(false);
        _sldTime.value = 1;
    }

    void RefreshUpgradeTime()
    {
        if (_mission == null || _specAirShip == null)
            return;

        //  남은횟수에 따라 시간변경 되도록

        var needTime    = _mission.EndDate - _mission.StartDate;
        // AdTime is counted once for each of MiAdCnt minus AdCnt and added to both total and
        // elapsed time, so it moves the gauge forward while the remaining time still equals
        // EndDate minus now.
        var adTime      = _mission.AdTime * ( _specAirShip.MiAdCnt - _mission.AdCnt);

        var totalTime   = needTime + adTime;

        var time        = Util.GetUnixTime() - _mission.StartDate;
        time += adTime;
        // Example: StartDate 1000, EndDate 4600, AdTime 600, MiAdCnt 3, AdCnt 1 and now 2000 give
        // needTime 3600, adTime 1200, totalTime 4800, time 2200, gauge about 0.46 and 2600 s left.
        float gauge     = (float)time / (float)totalTime;

        // Clamped because time keeps growing after EndDate has passed.
        if(gauge > 1f)
            gauge = 1f;

        _sldTime.value = gauge;

        var revertTime = (totalTime - time);
        // Zero or less switches the row to the finished look and skips the cost update, so
        // _needCnt keeps its last value.
        if (revertTime <= 0)
        {
            CompleteUI();
            return;
        }

        _imgProgressBar.sprite = _sprProgress[0];
        if (revertTime >= 0)
        {
            // Minutes left times ICCostCnt, rounded up; the 2600 s above with ICCostCnt 2 gives
            // ceil(86.67) = 87.
            _needCnt = Mathf.CeilToInt(revertTime / 60f * _mission.ICCostCnt);
            _txtCostComplete.Init((eGoodsType)_mission.ICCostType, _needCnt);
            _txtProgressTime.text = Util.GetReplaceTimeFullDay2(revertTime);
        }
    }

    /// <summary>
    /// Only State 1 missions tick; rows in State 0 or 2 stay static until redrawn.
    /// </summary>
    void Update()
    {
        if (_mission != null && _mission.State == 1)
        {
            RefreshUpgradeTime();
        }
    }

    /// <summary>
    /// Called by the scroll view with a row index and by OnClickAds; an index outside dispatch_list
    /// hides the row.
    /// </summary>
    public void onUpdateItem(int index)
    {
        _idx = index;

        var missionList = MNUserData.instance.userDispatchData.result.dispatch_list;
        if (missionList.Count - 1 < index ||
            index < 0 )
        {
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);

        _mission = missionList[index];
        // DisRarity and ImgIdx are 1-based, so a value of 1 picks element 0 of each sprite array;
        // the same rarity offsets the colour from DISPATCH_RANK1.
        _imgBg.sprite = _sprBgList[_mission.DisRarity - 1];
        _imgThum.sprite = _sprThumList[_mission.ImgIdx - 1];

        _txtNeedTime.text = Util.GetReplaceTimeFullDay2(_mission.DisTime);
        _txtAdsTime.text = string.Concat("-" , Util.GetReplaceTime2(_mission.AdTime));
        _txtTitle.text = MNSpecData.instance.GetText("Dispatch_Mission_Title_" + _mission.Idx);
        _txtProgressDesc.color = MNColor.instance.GetColor((ColorType.DISPATCH_RANK1 + _mission.DisRarity - 1));

        // This spec row supplies MiAdCnt for the ad counter and for the RefreshUpgradeTime gauge.
        _specAirShip = MNSpecData.instance._specAirShipDataList.Find(x => x.Level == MNUserData.instance.userDispatchData.result.user_airship.level);
        
        
        _txtAdCnt.text = string.Format("({0}/{1})", _mission.AdCnt, _specAirShip.MiAdCnt);

        _disCondition.Init(_mission.DisType, _mission.DisIdx, _mission.DisCCnt, _mission.DisFuel);

        SetReward(_mission);
        SetMyCard(_mission);

        // State 0 shows requirements and Select; States 1 and 2 show the deck and slider. In State
        // 1, Ads shows while AdCnt is above 0, otherwise Complete takes its place.
        _goNeedTime.SetActive                 ( _mission.State == 0 );
        _disCondition.gameObject.SetActive    ( _mission.State == 0 );
        _goMyDeckRoot.SetActive               ( _mission.State != 0  );
        _sldTime.gameObject.SetActive         ( _mission.State != 0 );
        _btnComplete.gameObject.SetActive     ( _mission.AdCnt <= 0 && _mission.State == 1 );
        _btnAds.gameObject.SetActive          (_mission.AdCnt > 0 && _mission.State == 1);
        _btnSelect.gameObject.SetActive       ( _mission.State == 0 );
        _btnRemove.gameObject.SetActive       ( _mission.State == 1 );
        _btnConfirm.gameObject.SetActive      (_mission.State == 2 );

        _goIngRoot.SetActive(_mission.State != 0);

        // Greys Select with the same two checks OnClickSelect makes before opening the deck
        // screen.
        if (CvsDispatch.instance._uiAirShip.IsAirshipMaxSpaceCheck()
            || _mission.DisFuel > CvsDispatch.instance._uiAirShip.GetMyFuelCnt())
            _btnSelect.image.sprite = _sprGrayBtn;
        else
            _btnSelect.image.sprite = _sprGreenBtn;

        // A State 2 mission gets the finished look at once, since Update only ticks State 1.
        if (_mission.State == 2)
        {
            CompleteUI();
        }
    }

}
