/*
 * Shows the daily bonus entries for the user's current day through a ModuleItemSetter. On each
 * enable, the list for userDailyInfo.day becomes item rows holding the entry's Idx and Cnt, which
 * are passed to SetDataList with 0.05f. Claiming sends the first packet waiting in the network
 * queue and then closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonusReward : Popup
{
    public static int boxIndex = 0;
    public ModuleItemSetter module;
    public Button _btnClaim;

    public override void Awake()
    {
        base.Awake();
        _btnClaim.onClick.AddListener(OnClickClaim);
        Debug.Log("PopupEpisodeReward Awake");

        // Overwrites the public field with the module on the same object, so any Inspector
        // assignment is replaced.
        module = GetComponent<ModuleItemSetter>();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        int nowValue = MNUserData.instance.userDailyInfo.day;
        List<SpecDailyBonus> list = MNSpecData.instance.GetSpecDailyBonus(nowValue);
        List<ModuleItemSetterData> itemSetterData = new List<ModuleItemSetterData>();

        for (int i = 0; i < list.Count; i++)
        {
            ModuleItemSetterData data = new ModuleItemSetterData();
            // index is the position within that day's list, starting at 0.
            data.index = i;
            data.titleStr = list[i].Idx + " t";
            data.valueStr = list[i].Cnt + " v";

            itemSetterData.Add(data);
        }

        module.SetDataList(itemSetterData, 0.05f);
    }

    public void OnClickClaim()
    {
        Debug.Log("Claim");

        MNNetwork.instance.SendFirstPacketInProtocolQueue();

        OnClose();
    }
}
