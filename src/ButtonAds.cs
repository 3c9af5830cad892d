/*
 * Button handler whose click only writes a debug log line.
 */
using UnityEngine;

public class ButtonAds : ButtonBase 
{
	public override void OnClick()
	{
		Debug.Log("ButtonAds");
	}	
}
