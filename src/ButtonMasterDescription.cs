/*
 * Clicking activates the master description popup canvas through the shared UI instance.
 */
using UnityEngine;

public class ButtonMasterDescription : ButtonBase
{
    public override void OnClick()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupMasterDescription);

    }
}
