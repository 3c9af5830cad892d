/*
 * Lights the badge when something is ready to collect: an upgrading airship or started dispatch
 * whose duration has elapsed, or any dispatch already in FINISH state.
 */
using UnityEngine;

public class DispatchNotiIcon : NotiIconBase
{
    public override void Refresh()
    {
        UserAirShipData upgradeData = MNUserData.instance.userDispatchData.result.user_airship;
        if (upgradeData != null && upgradeData.state == (int)eAirShipState.Upgrading)
        {
            // 업그레이드 타입일때
            int needTime = upgradeData.upgrade_end - upgradeData.upgrade_start;
            // Example: start 1000, end 1600, now 1650 gives 650 elapsed against 600 needed, so the
            // badge turns on.
            if (Util.GetUnixTime() - upgradeData.upgrade_start >= needTime)
            {
                Init(turnOn: true);
                return;
            }
        }

        var list = MNUserData.instance.userDispatchData.result.dispatch_list;
        for (int i = 0; i < list.Count; i++)
        {
            if ((int)DISPATCH_STATE.START == list[i].State)
            {
                int needTime = list[i].EndDate - list[i].StartDate;
                if (Util.GetUnixTime() - list[i].StartDate >= needTime)
                {
                    Init(turnOn: true);
                    return;
                }
            }
            else if ((int)DISPATCH_STATE.FINISH == list[i].State)
            {
                Init(turnOn: true);
                return;
            }
        }

        // Reached only when nothing is ready, so the badge hides.
        Init();
    }
}
