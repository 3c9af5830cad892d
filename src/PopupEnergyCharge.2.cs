/*
 * Wires the reward-ad and purchase buttons once in Awake; both handlers only write a log line and
 * grant nothing.
 */
using ClientData;
using UnityEngine;
using static ClientEnums;
using UnityEngine.Events;

public partial class PopupEnergyCharge : Popup
{
	public void SetButtonListeners()
	{
		_btnRewardAd.onClick.AddListener(OnClickRewardAd);
		_btnPurchase.onClick.AddListener(OnClickPurchase);
	}

	public override void Awake()
	{
		base.Awake();
		SetButtonListeners();
	}

	void OnClickRewardAd()
	{
		Debug.Log("OnClickRewardAd");
	}

	void OnClickPurchase()
    {
		Debug.Log("OnClickPurchase");
    }
}
