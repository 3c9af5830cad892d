/*
 * Clicking activates the PopupPagePurchase canvas through the shared UI instance.
 */
using UnityEngine;

public class ButtonUserAttribute : ButtonBase
{
    public override void OnClick()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupPagePurchase);
    }
}
