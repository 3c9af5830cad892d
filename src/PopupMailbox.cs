/*
 * Lists the player's mail messages in a virtual scroll view driven by the spec message list.
 * OnEnable clears the list and shows a loading state, and Init hides that state and calls
 * RefreshMailbox. RefreshMailbox sets the item count, the empty notice, the claim-all button and
 * the count text. Claim-all receives messages one by one through the first visible cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Mosframe;

public class PopupMailbox : Popup
{
	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke most recently.
	/// </summary>
	public static PopupMailbox instance;
	
	[SerializeField]
	private Text _txtMsgCount;
	
	[SerializeField]
	private GameObject _scrollObj;
	
	[SerializeField]
	private Text _txtEmptyMsg;
	
	[SerializeField]
	private Mosframe.DynamicVScrollView _scrollViewList;

	[SerializeField]
	private RectTransform _contentsRt;

	[SerializeField]
	private UnityEngine.UI.Button _btnClaimAll;
	
	[NonSerialized]
	public UIMessageCell _msgCellInfo;



	[SerializeField]
	private GameObject _loadingRoot;

	public override void Awake()
	{
		base.Awake ();
		
		instance = this;
	}

	public void Init()
	{
		_loadingRoot.SetActive(false);
		_contentsRt.anchoredPosition = new Vector2(0, 0);

		MNUserData.instance._new_msg = false;
		this.RefreshMailbox ();
	}

	public override void OnEnable ()
	{
		// The item count is cleared before base.OnEnable so the view starts empty until
		// RefreshMailbox sets the real count.
		_scrollViewList.totalItemCount = 0;

		base.OnEnable ();

		_txtEmptyMsg.gameObject.SetActive (false);
		
		CvsTopBar.instance.badgeMail.SetActive (false);

		_loadingRoot.SetActive(true);
	}

	public void RefreshMailbox()
	{
		// _msg_count is forced to the list size only when the list is empty; otherwise the value
		// already held in user data is what gets displayed.
		_scrollViewList.totalItemCount = MNSpecData.instance._specMessageInfoList.Count;

		if (MNSpecData.instance._specMessageInfoList.Count == 0)
		{
			MNUserData.instance._msg_count = MNSpecData.instance._specMessageInfoList.Count;
		}

		if (MNUserData.instance._msg_count == 0)
		{
			_txtEmptyMsg.gameObject.SetActive (true);
			_btnClaimAll.interactable = false;
			CvsTopBar.instance.badgeMail.SetActive (false);
		}
		else
		{
			_txtEmptyMsg.gameObject.SetActive (false);
			_btnClaimAll.interactable = true;
		}
	
		_txtMsgCount.text = string.Format(MNSpecData.instance.GetText(1634), MNUserData.instance._msg_count.ToString());
	}

	public override void OnClose()
	{
		base.OnClose ();
	}
	
	/// <summary>
	/// Receives every message the list holds, one after another as a tap on its cell does: the
	/// next once the last one's reward popup has closed. A refused message ends it.
	/// </summary>
	public void OnClickClaimAll()
	{
		StartCoroutine(ClaimAll());
	}

	/// <summary>
	/// The first UIMessageCell is bound to index 0 and made to receive that message. The coroutine
	/// then waits while a network request is in flight or the common reward popup is active. If the
	/// message is still in the list afterwards, it stops; otherwise it loops until the list is
	/// empty. For example, 3 messages take three passes when each one is removed.
	/// </summary>
	IEnumerator ClaimAll()
	{
		List<MessageInfo> list = MNSpecData.instance._specMessageInfoList;
		UIMessageCell cell = _contentsRt.GetComponentInChildren<UIMessageCell>();
		while (list.Count > 0)
		{
			MessageInfo msg = list[0];
			cell.updateCell(0);
			cell.OnClickReceive();
			while (MNNetwork.instance._bNetworkIng || (PopupRewardCommon.instance != null && PopupRewardCommon.instance.gameObject.activeSelf))
				yield return null;
			if (list.Contains(msg))
				yield break;
		}
	}
}
