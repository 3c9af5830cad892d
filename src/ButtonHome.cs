/*
 * Home button that returns to the lobby and drives a notice icon. A click clears the full screen
 * stack and pushes the lobby, but only once MNUI agrees the current screen may close. Update
 * checks every ten seconds and shows the icon in two cases. The first is an access reward that can
 * be claimed. Failing that, it shows when the airship upgrade or any running dispatch mission has
 * reached its end time.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonHome : ButtonBase
{
    [SerializeField] private GameObject _noticeIcon;

    /// <summary>
    /// Seconds since the last notice check; reset to zero once it passes 10.
    /// </summary>
    private float _pastTime;

    private void OnEnable()
    {
        RefreshRewardCount();
    }
    public override void OnClick()
    {
        MNUI.instance.CheckAbleToDeactivateCurFullScreen(() =>
        {
            MNUI.instance.ClearStack();
            MNUI.instance.StackFullScreen(eCanavs.CvsLobby);
        });
       
    }

    private void Update()
    {
        _pastTime += Time.deltaTime;

        if (_pastTime > 10f)
        {
            _pastTime = 0f;

            // The reward check wins; the airship and dispatch checks run only when it reports
            // nothing to show.
            bool isActive = RefreshRewardCount();

            if (isActive == false)
            {
                isActive = RefreshArishipState();
            }

            _noticeIcon.SetActive(isActive);
        }
    }

    private bool RefreshRewardCount()
    {
        if (MNSpecData.instance._specAccessRewardList.Count == 0)
        {
            MNAppEvent.LogError("The Accessreward spec-data is empty.");
            return false;
        }

        // acidx is matched against the AcIdx of a spec entry, and index acidx-1 must first pass
        // Util.IsSafeRange for the spec list.
        int receivedCount = MNUserData.instance.userAccessRewardInfo.acidx;
        int maxCount = Mathf.Max(MNSpecData.instance._specAccessRewardList.Count, 1);
        if (Util.IsSafeRange(MNSpecData.instance._specAccessRewardList, (receivedCount - 1)))
        {
            SpecAccessReward accessReward = MNSpecData.instance._specAccessRewardList.Find(x => x.AcIdx == receivedCount);
            if (accessReward != null)
            {
				//출첵은 UserAccessRewardInfo.state가 1 이면 Live, 3이면 예약, 0 (값이 없으면)연속
                if (MNUserData.instance.userAccessRewardInfo.state == 1)
                {
                    receivedCount -= 1;
                    // Claimable once the accumulated connect time reaches the entry's Time; for
                    // example, 600 accumulated against a Time of 300 gives true.
                    return MNUserData.instance._connectAccumulateTime >= accessReward.Time;
                }
                else
                {
                    // Any state other than 1 hides the icon directly as well as returning false.
                    _noticeIcon.SetActive(false);
                    return false;
                }
            }
            else
            {
                MNAppEvent.LogError("Can't find a SpecAccessReward by acidx. value = " + MNUserData.instance.userAccessRewardInfo.acidx);
            }

        }
        else
        {
            MNAppEvent.LogError("The AccessRewardInfo acidx is invalid. value = " + MNUserData.instance.userAccessRewardInfo.acidx);
        }

        return false;
    }

    private bool RefreshArishipState()
    {
        UserAirShipData airShip = MNUserData.instance.userDispatchData.result.user_airship;
        if (airShip != null)
        {
            if (airShip.state == 1)
            {
                // Compares elapsed time since the start with the full duration, which amounts to
                // now reaching upgrade_end. For example, start 1000, end 1600 and now 1650 give
                // 650 ≥ 600, so true.
                int upgradeTIme = airShip.upgrade_end - airShip.upgrade_start;
                if (Util.GetUnixTime() - airShip.upgrade_start >= upgradeTIme)
                    return true;
            }
        }

        List<DspchMissionData> dispatchMission = MNUserData.instance.userDispatchData.result.dispatch_list;
        for(int i = 0; i < dispatchMission.Count; ++i)
        {
            // Only missions in the Ing state count, and the first one past its end time returns
            // true. dispatch_list must be non-null.
            if(dispatchMission[i].State == (int)eDspchMissionType.Ing)
            {
                int duration = dispatchMission[i].EndDate - dispatchMission[i].StartDate;
                if (Util.GetUnixTime() - dispatchMission[i].StartDate >= duration)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
