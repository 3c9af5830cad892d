/*
 * Confirms restarting around a Google sign-in change. On open it shows only the restart button and
 * loads the two texts from spec data. Restart signs an authenticated user out and restarts the
 * scene. Otherwise it tries a sign-in, restarts on success and closes the popup on failure.
 */
using UnityEngine.UI;
using UnityEngine;

public class PopupLogoutCheck : Popup
{
	public UnityEngine.UI.Button _btnRestart;
	public UnityEngine.UI.Button _btnOk;
	public UnityEngine.UI.Text _txtPopupTitle;
	public UnityEngine.UI.Text _txtDescTitle;
	
	public override void Awake()
	{
		base.Awake ();
		
		this._btnRestart.onClick.AddListener (this.OnClickRestart);
		this._btnOk.onClick.AddListener (this.OnClickOk);
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		// Only the restart button is shown on each opening; the OK button, which just closes the
		// popup, starts hidden.
		_btnRestart.gameObject.SetActive(true);
		_btnOk.gameObject.SetActive(false);

		_txtPopupTitle.text = MNSpecData.instance.GetText (617);
		_txtDescTitle.text = MNSpecData.instance.GetText (618);
	}
	
	void OnClickRestart()
	{
		if (UnityEngine.Social.localUser.authenticated)
		{
			NORNEVOPlatformService.instance.GoogleLogout (() =>
			 {
				   GameUtils.RestartGameScene ();
			});
		}
		else
		{
			NORNEVOPlatformService.instance.GoogleLogin (() =>
			 {
				   if (UnityEngine.Social.localUser.authenticated)
			   			GameUtils.RestartGameScene ();
				   	else
					   OnClose();
			});
		}
	}
	
	void OnClickOk()
	{
		this.OnClose ();
	}
}
