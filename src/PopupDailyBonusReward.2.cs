/*
 * On enable, loads the spec rewards for the user's current bonus day and shows them through the
 * attached ModuleItemSetter, labelling each item with its spec Idx and Cnt; the claim button sends
 * the first queued packet and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonusReward : Popup
{
    #region Variable.

    [SerializeField] private Button _btnClaim;

    private ModuleItemSetter module;

    #endregion

    #region Main.

    public override void Awake()
    {
        base.Awake();
        _btnClaim.onClick.AddListener(OnClickClaim);
        Debug.Log("PopupEpisodeReward Awake");
        // The setter must sit on the same GameObject, since OnEnable uses it without a null check.
        module = GetComponent<ModuleItemSetter>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        int bonusDay = MNUserData.instance.userDailyInfo.day;
        List<SpecDailyBonus> specList = MNSpecData.instance.GetSpecDailyBonus(bonusDay);
        List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();
        for (int i = 0; i < specList.Count; ++i)
        {
            ModuleItemSetterData data = new ModuleItemSetterData();
            data.index = i;
            // Example: Idx 12 and Cnt 5 give the labels "12 t" and "5 v".
            data.titleStr = specList[i].Idx + " t";
            data.valueStr = specList[i].Cnt + " v";
            dataList.Add(data);
        }
        module.SetDataList(dataList, 0.05f);
    }
    #endregion

    #region Callback.

    public void OnClickClaim()
    {
        Debug.Log("Claim");
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
        // Closes through the base Popup, since this class does not override OnClose.
        base.OnClose();
    }

    #endregion
}
