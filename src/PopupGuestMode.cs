/*
 * Records today's day id for the current account each time it is shown. Its login button starts a
 * Google sign-in, then restarts the game scene if the user is authenticated, or closes the popup
 * if not.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class PopupGuestMode : Popup
{
	public Button _btnLogin;

	public override void Awake ()
	{
		base.Awake();
		_btnLogin.onClick.AddListener(OnClickLogin);
	}

	public override void OnEnable ()
	{
		base.OnEnable();

		int today = Util.GetDayIdValue();
		// The key carries the account's cauid, so each account on the device has its own
		// last-shown day.
		string key = "LastGuestLoginShowTime" + MNUserData.instance.cauid;
		PlayerPrefEx.setInt (key, today);
	}

	void OnClickLogin()
	{
		NORNEVOPlatformService.instance.GoogleLogin (() =>
		{
			if (Social.localUser.authenticated)
				GameUtils.RestartGameScene();
			else
				OnClose();
		});
	}
}
