/*
 * Logs the click, then opens the settings popup as a UI layer.
 */
using UnityEngine;

public class ButtonSetting : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonSetting");
        MNUI.instance.OnActiveCanvas(eCanavs.PopupSetting, true);
    }
}
