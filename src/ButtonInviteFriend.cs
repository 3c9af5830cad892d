using UnityEngine;

public class ButtonInviteFriend : ButtonBase 
{
	/// <summary>
	/// Empty: clicks do nothing.
	/// </summary>
	public override void OnClick()
	{
	}	
}
