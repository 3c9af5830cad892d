/*
 * Logs the click and opens a fixed external invite page in the browser.
 */
using UnityEngine;

public class ButtonDiscord : ButtonBase 
{
	public override void OnClick()
	{
		Debug.Log("ButtonDiscord");
		Application.OpenURL("https://discord.gg/example");
	}	
}
