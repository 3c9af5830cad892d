/*
 * Lets the player edit their nickname in an input field capped at 10 characters. Each enable
 * reloads the current nickname through Refresh. On confirm, a changed name is queued as a server
 * request with DoAfterProtocol as its callback, while an unchanged name calls DoAfterProtocol at
 * once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class PopupEditName : Popup
{
	public override void Awake()
	{
		base.Awake();
		_btnConfirm.onClick.AddListener(OnClickConfirm);

		mainInputField.onValueChanged.AddListener((a) => { OnValueChanged(); });
		mainInputField.onEndEdit.AddListener((a) => { OnEndEdit(); });
	}

	public void OnEndEdit()
	{
		Debug.Log("@ OnEndEdit ");
	}

	public void OnValueChanged()
	{
		Debug.Log("Value Changed // " + mainInputField.text.Length);
	}

	public void OnClickConfirm()
	{
		if (mainInputField.text != MNUserData.instance.nickname)
		{
			MNNetwork.instance.Protocol_user_set_nickname_Req(mainInputField.text, DoAfterProtocol);
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
		else
		{
			DoAfterProtocol();
		}
	}

	void DoAfterProtocol()
	{
		// Runs either after the nickname request calls back or straight from confirm, so the top
		// bar text is refreshed before the popup closes.
		CvsTopBar.instance.RefreshNickNameText();
		OnClose();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Refresh();
	}

	public void Refresh()
	{
		mainInputField.characterLimit = 10;
		mainInputField.text = MNUserData.instance.nickname;
	}
}
