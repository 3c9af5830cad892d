using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupAccessReward : Popup
{
    [SerializeField]
    private Text _txtRefreshTime;

    [SerializeField]
    private List<UIAccessRewardCell> _cellList = new List<UIAccessRewardCell>();

    public override void OnEnable()
    {
        base.OnEnable();
        Init();
    }

    /// <summary>
    /// Pairs spec entries with cells by index; entries beyond the number of cells are skipped.
    /// </summary>
    private void Init()
    {
        // 접속 보상 리스트를 불러온다
        for(int i = 0; i < MNSpecData.instance._specAccessRewardList.Count; i++)
        {
            if(_cellList.IsSafeRange(i))
                _cellList[i].Init(MNSpecData.instance._specAccessRewardList[i]);
        }
    }
    
    private void Update()
    {
        // The last spec entry is taken as the highest time threshold; an empty list would throw
        // here every frame.
        int maxConnectTiem = MNSpecData.instance._specAccessRewardList[MNSpecData.instance._specAccessRewardList.Count-1].Time;

        // After all thresholds are reached it shows the time until reset instead of the
        // accumulated time.
        if(MNUserData.instance._connectAccumulateTime >= maxConnectTiem)
        {
            _txtRefreshTime.text = string.Format("{0}:{1}", MNSpecData.instance.GetText(1009), Util.GetReplaceTime(MNUserData.instance._expireRefreshTime));
        }else
        {
            _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._connectAccumulateTime);
        }
    }

    /// <summary>
    /// Takes every reward already due, one after another as a tap on its cell does: each cell in
    /// turn, once the last one's reward popup has closed (a cell not yet due sends nothing).
    /// </summary>
    public void OnClickReceiveAll()
    {
        StartCoroutine(ReceiveAll());
    }

    IEnumerator ReceiveAll()
    {
        foreach (UIAccessRewardCell cell in _cellList)
        {
            // A frame first: the cell marks itself due in its Update.
            yield return null;
            cell.OnClick();
            while (MNNetwork.instance._bNetworkIng || (PopupRewardCommon.instance != null && PopupRewardCommon.instance.gameObject.activeSelf))
                yield return null;
        }
    }
}
