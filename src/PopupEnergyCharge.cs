/*
 * Energy charge popup whose ad and purchase buttons are wired in Awake and whose handlers only
 * write a log line.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEnergyCharge : Popup
{

    public Button _btnRewardAd;
    public Button _btnPurchase;
    /// <summary>
    /// Each call adds another listener to both buttons, so calling it again besides Awake makes
    /// each click run the handlers twice.
    /// </summary>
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
