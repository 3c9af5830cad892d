/*
 * Vertical dynamic scroll view listing the user's dispatch missions, reachable through the static
 * instance. Its row count is dispatch_list.Count, set in Awake and again in RefreshUI. The refresh
 * handler rerolls the mission list either through a rewarded ad or for jewels, then redraws the
 * dispatch screen.
 */
using Mosframe;
using UnityEngine;
using UnityEngine.UI;

public class CvsDispatchScroll : DynamicVScrollView
{
    public static CvsDispatchScroll instance;

    public ScrollRect _scrollRect;

    /// <summary>
    /// type 0 follows a rewarded ad and 1 a jewel payment; the response redraws the dispatch
    /// screen.
    /// </summary>
    void Complete(int type)
    {
        MNNetwork.instance.Protocol_dispatch_refresh_list_Req(type, () =>
        {
            CvsDispatch.instance.RefreshUI();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnClickCellRefresh()
    {
        var userData = MNUserData.instance.userDispatchData.result.user_airship;
        var airShipSpec = MNSpecData.instance._specAirShipDataList.Find(x => x.Level == userData.level);

        int adType = 0;
        // Refreshes go through an ad while refresh_count is above 0; at 0 or below they cost
        // _refreshNeedJewel jewels, confirmed in a popup.
        if (userData.refresh_count <= 0)
        {
            adType = 1;
        }

        // Short on jewels opens the charge popup instead and stops here.
        if (adType == 1 && CvsDispatch.instance._refreshNeedJewel > MNUserData.instance.jewel)
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
            popup.Init(10501);
            return;
        }  
        else if(adType == 1)
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupDispatchComplete) as PopupDispatchComplete;

            if (null != popup)
            {
                popup.Init(null, 2, CvsDispatch.instance._refreshNeedJewel
                    , () =>
                    {
                        Complete(1);
                    }, MNSpecData.instance.GetText(1820));
            }
        }
        else
        {
            AdNetworkManager.instance.ShowRewardAd("DispatchRefreshMission", 0, () =>
            {
                Complete(0);
            });
        }
    }

    /// <summary>
    /// Call after dispatch_list changes so the row count matches before the rows are refreshed.
    /// </summary>
    public void RefreshUI()
    {
        totalItemCount = MNUserData.instance.userDispatchData.result.dispatch_list.Count;
        // totalItemCount 에 데이터 크기를 넣어주고 refresh() 를 호출해서 갱신합니다.
        refresh();
    }

    protected override void Awake()
    {
        // The instance and row count are set before base.Awake runs.
        instance = this;
        totalItemCount = MNUserData.instance.userDispatchData.result.dispatch_list.Count;
        _scrollRect = gameObject.GetComponent<ScrollRect>();
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
    }
}
