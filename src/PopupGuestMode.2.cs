/*
 * Guest-mode prompt whose login button starts the platform service's GoogleLogin. Only when the
 * callback finds bLoginPass set does it destroy the listed manager objects and load the CheckLogo
 * scene.
 */
using ClientData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorteria.GDPR;
using static ClientEnums;

public partial class PopupGuestMode : Popup
{
    public override void Awake()
    {
		base.Awake();
		_btnLogin.onClick.AddListener(OnClickLogin);
    }

	void OnClickLogin()
	{
		NORNEVOPlatformService.instance.GoogleLogin(() => 
		{
			if (NORNEVOPlatformService.instance.bLoginPass)
			{
				IRVManager.instance.DestroyMe();
				Manger.instance.DestroyMe();
				PopupDorteriaGDPR.Instance.DestroyMe();
				UICamera.instance.DestroyMe();
				UIGroup.instance.DestroyMe();
				ManagerLoad.instance.DestroyMe();
				SceneManager.LoadScene("CheckLogo");
			}
		});
	}
}
