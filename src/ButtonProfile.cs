/*
 * Opens the settings popup on click, unless the top UI layer is the reward box info popup.
 */
using UnityEngine;


public class ButtonProfile : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonProfile");
        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        MNUI.instance.OnActiveCanvas(eCanavs.PopupSetting, true);
    }
}
