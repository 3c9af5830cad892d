/*
 * Lobby banner with a scroll snap and a stone doubler button; Init, also runnable from the
 * inspector context menu, hooks up the button, and both click handlers only log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILobbyBanner : MonoBehaviour
{
	[SerializeField]
	ScrollSnap _scrollSnap = null;
	[SerializeField]
	Button _btnStoneDoubler = null;
	[SerializeField]
	GameObject _bannerItemPrefab = null;

	Dictionary<string, string> _bannerInfo = new Dictionary<string, string>();

	void Awake()
	{
	}
	[ContextMenu(nameof(Init))]
	public void Init()
    {
		_btnStoneDoubler.onClick.AddListener(OnClickStoneDoubler);
	}
    public void OnClickStoneDoubler()
    {
		Debug.Log("<color=E6F988>OnClickStoneDoubler</color>");
	}
    public void OnClickBannerItem(string senderName)
    {
		Debug.Log("<color=E6F988>" + senderName + "</color>");

		_bannerInfo.ContainsKey(senderName);
	}
}
