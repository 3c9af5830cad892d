/*
 * Button handler whose click only writes a debug log line.
 */
using UnityEngine;

public class ButtonDailyQuest : ButtonBase 
{
	public override void OnClick()
	{
		Debug.Log("ButtonDailyQuest");
	}	
}
