/*
 * Airship panel on the dispatch screen showing level, upgrade cost and time, ad counter, free
 * dispatch slots and fuel. SetAirShipData reads the user's airship record and caches the spec row
 * for its level in _specAirShip. It runs on enable and after upgrade and ad responses, and
 * GetMyFuelCnt, IsAirshipMaxSpaceCheck, the countdown and the click handlers all read that cache.
 * While the airship state is not 0, Update recomputes the upgrade gauge and the cost to finish now
 * into _needCnt. Finishing sends a request whose response redraws the dispatch screen and replays
 * the level-up effect.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIAirShip : MonoBehaviour
{
    public Text _txtLevel;
    public Text _txtTitle;
    public Text _txtUpgradeTime;
    public Text _txtCostCnt;

    public Text _txtAdsTime;
    public Text _txtAdsCnt;

    public TxtCost _txtCostUpgrade;
    public TxtCost _txtCostComplete;
    public Slider _sldUpgrading;

    public GameObject _goBtnUp;
    public GameObject _goBtnComplete;
    public GameObject _goConfirm;
    public GameObject _goLevelUpEff;
    public GameObject _goMaxLevel;

    public Button _btnUpgrade;
    public Button _btnComplete;
    public Button _btnConfirm;
    public Button _btnAds;

    /// <summary>
    /// Stays null until SetAirShipData first finds the spec row for the user's level.
    /// </summary>
    private DspchAirshipData _specAirShip = null;

    public RectTransform _rtCloud;
    /// <summary>
    /// True only while the Complete callback runs CvsDispatch.RefreshUI, letting SetAirShipData
    /// animate the cloud if that refresh reaches it.
    /// </summary>
    bool _completeCheck = false;

    /// <summary>
    /// At max level the cloud height becomes 488, tweened over 1 s when ani is set; below max it
    /// snaps to 373, and below max with ani set nothing changes.
    /// </summary>
    void SetCloud(bool maxLv, bool ani = false)
    {
        if (maxLv && ani)
        {
            _rtCloud.DOSizeDelta(new Vector2(_rtCloud.sizeDelta.x, 488), 1f);
        }
        else if (maxLv && !ani)
        {
            _rtCloud.sizeDelta = new Vector2(_rtCloud.sizeDelta.x, 488);
        }
        else if (!maxLv && !ani)
        {
            _rtCloud.sizeDelta = new Vector2(_rtCloud.sizeDelta.x, 373);
        }
    }

    void Awake()
    {
        _btnUpgrade.onClick.AddListener  ( OnClickUpgrade );
        _btnComplete.onClick.AddListener ( OnClickComplete );
        _btnConfirm.onClick.AddListener  ( OnClickConfirm );
        _btnAds.onClick.AddListener      ( OnClickAds );
    }

    private void OnEnable()
    {
        SetAirShipData();
    }

    public void SetAirShipData()
    {
        // Returns without drawing when the user or dispatch data is not loaded.
        if( MNUserData.instance == null ||
            MNUserData.instance.userDispatchData == null )
            return;

        _goConfirm.SetActive( false );

        var userData = MNUserData.instance.userDispatchData.result.user_airship;
        // State 0 shows the upgrade button, and 1 shows the finish button with the slider;
        // RefreshUpgradeTime swaps both for Confirm when time runs out.
        _goBtnUp.SetActive        ( userData.state == 0 );
        _goBtnComplete.SetActive  ( userData.state == 1 );
        _sldUpgrading.gameObject.SetActive( userData.state == 1 );

        _specAirShip    = MNSpecData.instance._specAirShipDataList.Find(x => x.Level == userData.level);

        _txtCostUpgrade.Init((eGoodsType)_specAirShip.CostType, _specAirShip.Cost);

        _txtLevel.text  = userData.level.ToString();

        _txtAdsCnt.text = string.Format("({0}/{1})", userData.upgrade_ad_cnt, _specAirShip.AdCnt);
        _txtAdsTime.text = "-" + Util.GetReplaceTime2(_specAirShip.AdTime);

        _txtUpgradeTime.text = Util.GetReplaceTimeFullDay2(_specAirShip.UpgTime);
        // Same value GetMyFuelCnt returns.
        _txtCostCnt.text = Util.GetThousandCommaText(_specAirShip.FuelMax - userData.fuel);


        // Missions in any State other than 0 hold a slot. The title shows free slots out of
        // AirshipCnt, e.g. AirshipCnt 4 with 3 such missions shows 1 of 4.
        var dispatchedCount = 0;
        for (int i = 0; i < MNUserData.instance.userDispatchData.result.dispatch_list.Count; i++)
        {
            if (MNUserData.instance.userDispatchData.result.dispatch_list[i].State != 0)
            {
                dispatchedCount++;
            }
        }

        _txtTitle.text = string.Format(MNSpecData.instance.GetText(1798), _specAirShip.AirshipCnt - dispatchedCount, _specAirShip.AirshipCnt);

        // Greyed, not disabled; OnClickAds itself ignores taps at 0 or below.
        if (userData.upgrade_ad_cnt <= 0)
        {
            _btnAds.image.material = MNRes.instance._grayMaterial;
        }
        else
        {
            _btnAds.image.material = null;
        }

        // Treats the last spec entry as the highest level.
        var maxLv = (MNSpecData.instance._specAirShipDataList[MNSpecData.instance._specAirShipDataList.Count - 1].Level == userData.level);

        SetCloud(maxLv, _completeCheck);

        if (maxLv)
        {
            _btnUpgrade.gameObject.SetActive(false);
            _txtUpgradeTime.gameObject.SetActive(false);
            _goMaxLevel.gameObject.SetActive(true);
        }
        else
        {
            _goMaxLevel.SetActive(false);
        }

    }

    /// <summary>
    /// Needs SetAirShipData to have cached _specAirShip first; CellDispatch compares a mission's
    /// DisFuel with this value.
    /// </summary>
    public int GetMyFuelCnt()
    {
        
        var userData = MNUserData.instance.userDispatchData.result.user_airship;
        return _specAirShip.FuelMax - userData.fuel;
    }

    /// <summary>
    /// True once missions with State other than 0 reach AirshipCnt; e.g. AirshipCnt 3 with two
    /// missions in progress and one finished returns true.
    /// </summary>
    public bool IsAirshipMaxSpaceCheck()
    {
        int availableMissionCount = 0;
        for (int i = 0; i < MNUserData.instance.userDispatchData.result.dispatch_list.Count; i++)
        {
            if (MNUserData.instance.userDispatchData.result.dispatch_list[i].State != 0)
            {
                availableMissionCount++;
            }
        }

        if (availableMissionCount >= _specAirShip.AirshipCnt)
            return true;

        return false;
    }
    /// <summary>
    /// Runs every frame while enabled; RefreshUpgradeTime returns at once while the airship state
    /// is 0.
    /// </summary>
    void Update()
    {
        RefreshUpgradeTime();
    }

    void RefreshUpgradeTime()
    {
        var userData = MNUserData.instance.userDispatchData.result.user_airship;
        if (userData == null || userData.state == 0)
            return;

        var needTime    = userData.upgrade_end - userData.upgrade_start;
        // Same scheme as the mission countdown: AdTime times AdCnt minus upgrade_ad_cnt is added
        // to total and elapsed time alike, so it advances the gauge while the remaining time stays
        // upgrade_end minus now.
        var adTime      = _specAirShip.AdTime * ( _specAirShip.AdCnt - userData.upgrade_ad_cnt);

        var totalTime = needTime + adTime;

        var time        = Util.GetUnixTime() - userData.upgrade_start;
        time += adTime;
        var gauge = (float)time / (float)totalTime;
        
        if(gauge > 1)
            gauge = 1;

        _sldUpgrading.value = gauge;

        var revertTime = (totalTime - time);
        _txtUpgradeTime.text = Util.GetReplaceTimeFullDay2(revertTime);

        if (revertTime >= 0)
        {
            _txtUpgradeTime.text = Util.GetReplaceTimeFullDay2(revertTime);
            // Minutes left times ICCostCnt, rounded up; e.g. 130 s with ICCostCnt 4 gives
            // ceil(8.67) = 9.
            _needCnt = Mathf.CeilToInt(revertTime / 60f * _specAirShip.ICCostCnt);
            _txtCostComplete.Init((eGoodsType)_specAirShip.ICCostType, _needCnt);
        }

        // At zero or below, Confirm replaces both buttons; the gauge is already clamped at 1.
        if (revertTime <= 0)
        {
            _goConfirm.SetActive(true);
            _goBtnUp.SetActive(false);
            _goBtnComplete.SetActive(false);
        }

    }

    /// <summary>
    /// type 0 comes from Confirm after time runs out, 1 from the pay-to-finish popup.
    /// </summary>
    void Complete(int type)
    {
        MNNetwork.instance.Protocol_dispatch_airship_complete_Req(type, () => 
        {
            _completeCheck = true;
            CvsDispatch.instance.RefreshUI();
            // Switched off and then on so the effect object is re-enabled even when it is already
            // active.
            _goLevelUpEff.gameObject.SetActive(false);
            _goLevelUpEff.gameObject.SetActive(true);
            MGSound.instance.PlaySingleEff("tws_sfx_lobby_card_levelup");
            // Reset right after RefreshUI so later SetAirShipData calls snap the cloud instead of
            // animating it.
            _completeCheck = false;
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnClickConfirm()
    {
        Complete(0);
    }

    /// <summary>
    /// Cost to finish now, rewritten each frame by RefreshUpgradeTime and read by OnClickComplete.
    /// </summary>
    int             _needCnt;
    public void OnClickComplete()
    {                
        var costType = 10501;
        var haveCost = 0d;

        // costType switches from 10501 only for gold; any other ICCostType leaves haveCost at 0.
        if (_specAirShip.ICCostType == 1)
        {
            costType = 10502;
            haveCost = MNUserData.instance.gold;
        }
        else if (_specAirShip.ICCostType == 2)
        {
            haveCost = MNUserData.instance.jewel;
        }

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
                // The price shown is _needCnt from the latest tick; confirming finishes with type
                // 1.
                popup.Init(null, 2, _needCnt
                    , () => 
                {
                    Complete(1);
                }, MNSpecData.instance.GetText(1819));
            }
        }
    }
    public void OnClickUpgrade()
    {
        var costType = 10501;
        var haveCost = 0d;

        if (_specAirShip.CostType == 1)
        {
            costType = 10502;
            haveCost = MNUserData.instance.gold;
        }
        else if (_specAirShip.CostType == 2)
        {
            haveCost = MNUserData.instance.jewel;
        }

        // The upgrade pays Cost in CostType, separate from the finish-now price; on success the
        // response re-reads the airship data.
        if (haveCost < _specAirShip.Cost)
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
            popup.Init(costType);
        }
        else
        {
            MNNetwork.instance.Protocol_dispatch_airship_upgrade_Req(() => {
                SetAirShipData();
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    public void OnClickAds()
    {
        // Matches the grey material that SetAirShipData applies at the same count.
        if (MNUserData.instance.userDispatchData.result.user_airship.upgrade_ad_cnt <= 0)
            return;

        AdNetworkManager.instance.ShowRewardAd("DispatchAirShipTime", 0, () =>
        {
            // Here the arguments are 0 and 0, where CellDispatch sends 1 and a mission Idx; the
            // response reruns SetAirShipData.
            MNNetwork.instance.Protocol_dispatch_advertising_Req(0, 0, SetAirShipData);

            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        });
    }

    public void OnClickShipInfo()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupDispatchAirshipInfo);
    }
}
