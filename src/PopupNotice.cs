/*
 * Displays the notice text stored in _noticeData and a "don't show today" checkbox. The content
 * height is fitted to the text once layout has settled. On close, the checkbox state is saved per
 * account, together with today's day id, or 0 when it is unchecked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupNotice : Popup
{
	[SerializeField]
	public UnityEngine.RectTransform _rtContent;
	[SerializeField]
	public UnityEngine.UI.Text _txtDesc;
	[SerializeField]
	private UnityEngine.UI.ScrollRect _scrollRect;
	/// <summary>
	/// Stored as a static so it can be filled before the popup opens; each literal backslash-n
	/// sequence is turned into a line break when shown.
	/// </summary>
	public static string _noticeData = "";                      //공지사항.

	public Toggle _checkOnOff;

	public override void OnEnable()
	{
		base.OnEnable ();
		Init();
	}

	void Init()
	{
		_checkOnOff.onValueChanged.AddListener((bool a) =>
		                                       {
			this.checkValueChanged(_checkOnOff);
		});

		// The checkbox starts from the saved flag, where 1 means checked.
		if(1 == NetworkEntityData.NoticeCheckTodayShow)
		{
			_checkOnOff.isOn = true;
		}
		else
		{
			_checkOnOff.isOn = false;
		}

		string tempStr = _noticeData;
		if (0 < tempStr.Length)
		{
			_txtDesc.text = tempStr.Replace("\\n", "\n");
		}

		StartCoroutine(ResizeContentView());
	}
	
	IEnumerator ResizeContentView()
	{
		// Three frames pass before reading preferredHeight so the text layout is up to date. The
		// height is 250 plus the text height, so a 400-high text gives a 650-high content area,
		// with the scroll reset to the top.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Vector2 position = _rtContent.anchoredPosition;
		position.y = 0;
		_rtContent.anchoredPosition = position;

		_rtContent.sizeDelta = new Vector2(_rtContent.sizeDelta.x, 250f + _txtDesc.preferredHeight);
	}

	private void checkValueChanged(Toggle change)
	{
		_checkOnOff.isOn = change.isOn;
	}

	public override void OnClose ()
	{
		base.OnClose ();
		
		if (null != CvsTopBar.instance)
		{
			CvsTopBar.instance.badgeNotice.SetActive (false);
		}

		// The flag is written to the pref key with the account's cauid; when it is 1, today's day
		// id is stored as the last shown day, and when it is 0, that day is reset to 0.
		if (_checkOnOff.isOn == true)
		{
			NetworkEntityData.NoticeCheckTodayShow = 1;
		}
		else
		{
			NetworkEntityData.NoticeCheckTodayShow = 0;
		}

		PlayerPrefEx.setInt("NoticeCheckTodayShow" + MNUserData.instance.cauid, NetworkEntityData.NoticeCheckTodayShow);
		
		if (1 == NetworkEntityData.NoticeCheckTodayShow)
		{
			int today = Util.GetDayIdValue();
			string noticeValue = "LastNoticeShowTime" + MNUserData.instance.cauid;
			PlayerPrefEx.setInt(noticeValue, today);
		}
		else
		{
			string noticeValue = "LastNoticeShowTime" + MNUserData.instance.cauid;
			PlayerPrefEx.setInt (noticeValue, 0);
		}
	}
}
