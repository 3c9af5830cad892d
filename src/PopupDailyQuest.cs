/*
 * Daily quest popup that caches its item module and wires the all-clear box button, whose handler
 * only logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyQuest : Popup
{
	public ModuleItemSetter module;

	public Text _txtRemainTime;
	public Slider _sliderProcess;
	public Text _txtPocess;


	public Button _btnAllClearBox;


	public override void Awake()
	{
		base.Awake();
        Debug.Log("PopupDailyQuest Awake");
		// The module is read from this same GameObject.
		module = GetComponent<ModuleItemSetter>();
		_btnAllClearBox.onClick.AddListener(OnClickAllClearBox);
	}

	void OnClickAllClearBox()
	{
        Debug.Log("OnClickAllClearBox");
	}


	/// <summary>
	/// Refresh runs on every show.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		Refresh();
	}


	void Refresh()
	{

	}

	public override void OnClose()
	{
		base.OnClose();
	}

	public void OnClick()
	{

	}
}
