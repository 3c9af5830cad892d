/*
 * Runs the dispatch screen. Awake reads the jewel price of a manual refresh from the option spec.
 * OnCanvasEnable and RefreshUI push the user's airship data into the refresh buttons, the airship
 * view and the scroll list. Update counts down to the airship's refresh date. When the countdown
 * passes zero, Update asks the server once for fresh dispatch user info, guarded by _isNetworking,
 * and redraws when the reply arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CvsDispatch : FullScreen
{
    public static CvsDispatch instance;

    // Common   
    public CvsDispatchScroll _cvsScroll;
    public UIAirShip _uiAirShip;
    public Text _txtRefreshTime;
    public Text _txtAdsRefresh;
    public TxtCost _txtCostRefresh;

    public int _refreshNeedJewel;
    public GameObject _goRefreshAds;
    public GameObject _goRefreshJewel;

    /// <summary>
    /// Stops Update from sending repeat requests while one is outstanding. It is cleared on enable,
    /// and cleared once a reply shows a refresh date that is still ahead.
    /// </summary>
    bool _isNetworking = false;

    public override void Awake()
    {
        instance = this;        
        base.Awake();        
        // When the option is absent, the inspector value of _refreshNeedJewel stays as the price.
        if(MNSpecData.instance.GetOption(eOptionType.DispatchRefreshJewel) != null)
        {
            _refreshNeedJewel = int.Parse(MNSpecData.instance.GetOption(eOptionType.DispatchRefreshJewel).option_value);
        }
        _txtCostRefresh.Init(eGoodsType.Jewel, _refreshNeedJewel);
    }
    public override void OnCanvasEnable()
    {
        _isNetworking = false;
        RefreshUI();
        UISetDragHold.instance.SetDragThreshold(0.3f);
    }

    public void RefreshUI()
    {
        UserAirShipData userData = MNUserData.instance.userDispatchData.result.user_airship;
        DspchAirshipData airshipSpec = MNSpecData.instance._specAirShipDataList.Find(x => x.Level == userData.level);

        // The ads button shows while free refreshes remain and the jewel button shows at zero, so
        // exactly one of the two is visible.
        _goRefreshAds.SetActive(userData.refresh_count > 0);
        _goRefreshJewel.SetActive(userData.refresh_count <= 0);
        _txtAdsRefresh.text = string.Format(MNSpecData.instance.GetText(1809), userData.refresh_count, userData.refresh_max_count);

        _uiAirShip.SetAirShipData();
        _cvsScroll.RefreshUI();
    }

    private void Update()
    {
        // Seconds left until refresh; for example, refresh_date 1000 at unix time 940 gives 60,
        // which is shown as text.
        int totalTime = MNUserData.instance.userDispatchData.result.user_airship.refresh_date - Util.GetUnixTime();
                
        if (totalTime >= 0)
        {
            _txtRefreshTime.text = Util.GetReplaceTimeFullDay2(totalTime);
        }
        else if(!_isNetworking)
        {
            _isNetworking = true;
            MNNetwork.instance.Protocol_dispatch_user_info_Req(() =>
            {
                totalTime = MNUserData.instance.userDispatchData.result.user_airship.refresh_date - Util.GetUnixTime();
                // If the reply still holds a past refresh date, the flag stays set, so Update
                // sends no further request until the canvas is enabled again.
                if(totalTime >= 0) _isNetworking = false;
                RefreshUI();
            });
            // Sends the request queued just above; without this call the callback would not run.
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    public override void OnCanvasDisable()
    {
    }
}
