/*
 * Opens the weekly daily bonus popup and, when a tutorial manager exists, ends its forced daily
 * step.
 */
using UnityEngine;

public class ButtonDailyBonus : ButtonBase
{
    public override void OnClick()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonusWeek);

        if (TutorialManager.instance != null)
        {
            TutorialManager.instance.EndForcingDaily();
        }
    }
}
