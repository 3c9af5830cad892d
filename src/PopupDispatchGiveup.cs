/*
 * Shows a mission's rewards before giving it up and, on OK, sends a cancel request for that
 * mission. The popup closes once the request's callback runs. Init must be called before OnClickOk
 * so _missionIndex holds the mission to cancel.
 */
using UnityEngine;

public class PopupDispatchGiveup : Popup
{
    [SerializeField] private CellReward[] _rewardCells;

    private int _missionIndex;

    public void Init(DspchMissionData data)
    {
        _missionIndex = data.Idx;

        for (int i = 0; i < _rewardCells.Length; ++i)
        {
            // A reward type of 0 hides that slot. The data arrays need an entry for every cell.
            if (0 != data.RewardTypes[i])
            {
                _rewardCells[i].Init((eGoodsType)data.RewardTypes[i], data.RewardCounts[i]);
                _rewardCells[i].gameObject.SetActive(true);
            }
            else
            {
                _rewardCells[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnClickOk()
    {
        MNNetwork.instance.Protocol_dispatch_cancel_Req(_missionIndex, OnCompleteGiveupReq);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnCompleteGiveupReq()
    {
        OnClose();
    }
}
