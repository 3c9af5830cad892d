/*
 * Pops the current full screen, but only after MNUI confirms that screen may be deactivated.
 */
using UnityEngine;

public class ButtonBackKey : ButtonBase 
{
	public override void OnClick()
	{
		MNUI.instance.CheckAbleToDeactivateCurFullScreen(()=>
		{
			MNUI.instance.PopFullScreen();
		});
	}	
}
