/*
 * Button handler whose click only writes a debug log line.
 */
using UnityEngine;

public class ButtonClose : ButtonBase 
{
	public override void OnClick()
	{
		Debug.Log("ButtonClose");
	}	
}
