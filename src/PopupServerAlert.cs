/*
 * Shows a blocking alert for a server or app state and decides what its single button does. A
 * caller sets the static eAlertType before enabling the popup, and OnEnable passes the common
 * reward popup canvas to MNUI with false, then hands that type to Init. Init fills the title, text
 * and button label and attaches one handler. Korean labels are used when the network country code
 * is "KR", English otherwise. The handlers close the popup, quit the app, restart the game scene
 * or open the store after a delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupServerAlert : Popup
{
    /// <summary>
    /// Read on every OnEnable to choose which alert is shown.
    /// </summary>
    public static eServerAlertType eAlertType = eServerAlertType.NONE;
    public static string serverAlertStr;
    /// <summary>
    /// Set just before the store is opened from the update alert.
    /// </summary>
    public static bool bUpdateQuit = false;

    public Text _txtDesc;
    public Text _txtTitle;
    public Text _txtBtn;
    public Button _btnOk;

    string storeUrliOS = "itms-apps://itunes.apple.com/app/";
    string storeUrlAndroid = "market://details?id=";
    /// <summary>
    /// In the common arrays, index 0 is the network error title, 1 the server alert title and 2 the
    /// button label; only the English array has index 3, used as the maintenance text.
    /// </summary>
    string[] _commonLabelsKR = { "네트워크 오류", "서버 알림", "확인" };
    string[] _commonLabelsENG = { "NETWORK ERROR", "SERVER ALERT", "OK", "SERVER MAINTENANCE" };
    string[] _updateLabelsENG = { "UPDATE ALERT", "A NEW VERSION HAS BEEN RELEASED. PLEASE UPDATE YOUR GAME!", "UPDATE NOW" };
    string _errorMsgENG = "Network is unstable. Please confirm the network environment.";
    string _errorMsgKR = "통신 상태가 원활하지 않습니다. 통신 환경을 확인해주세요.";
    string _invalidPackageTitle = "Alert";
    string _invalidPakcageMsg = "Cloned game detected.\n(Not made by original developer, can contain malware)";
    /// <summary>
    /// Built in Awake from localized text; Unity runs Awake before OnEnable, so it is filled when
    /// Init needs it.
    /// </summary>
    string[] _updateLabelsKR;

    public override void Awake()
    {
        base.Awake();
        _updateLabelsKR = new string[] { LocalizedLocal.instance.GetText(233),
                                         LocalizedLocal.instance.GetText(234),
                                         LocalizedLocal.instance.GetText(235) };
    }

    public override void OnEnable()
    {
        base.OnEnable();
        MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, false);
        Init(eAlertType);
    }

    void Init(eServerAlertType errorType)
    {
        // The popup is reused, so old handlers are dropped first; without this, one tap would run
        // the handlers of every earlier alert type.
        _btnOk.onClick.RemoveAllListeners();
        switch (errorType)
        {
            case eServerAlertType.UPDATE:
                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    _txtTitle.text = _updateLabelsKR[0];
                    _txtDesc.text = _updateLabelsKR[1];
                    _txtBtn.text = _updateLabelsKR[2];
                }
                else
                {
                    _txtTitle.text = _updateLabelsENG[0];
                    _txtDesc.text = _updateLabelsENG[1];
                    _txtBtn.text = _updateLabelsENG[2];
                }
                _btnOk.onClick.AddListener(OnClickUpdate);
                break;
            case eServerAlertType.ERROR:
                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    _txtTitle.text = _commonLabelsKR[0];
                    // The network error code is appended on a new line, so code 7 gives the
                    // message followed by "(ErrorCode:7)".
                    _txtDesc.text = string.Format("{0}\n(ErrorCode:{1})", _errorMsgKR, MNNetwork.instance._errorCode);
                    _txtBtn.text = _commonLabelsKR[2];
                }
                else
                {
                    _txtTitle.text = _commonLabelsENG[0];
                    _txtDesc.text = string.Format("{0}\n(ErrorCode:{1})", _errorMsgENG, MNNetwork.instance._errorCode);
                    _txtBtn.text = _commonLabelsENG[2];
                }
                _btnOk.onClick.AddListener(OnClickError);
                break;
            case eServerAlertType.NOTICE:
                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    _txtTitle.text = _commonLabelsKR[1];
                    _txtDesc.text = string.Format("{0}\n(ErrorCode:{1})", _errorMsgKR, MNNetwork.instance._errorCode);
                    _txtBtn.text = _commonLabelsKR[2];
                }
                else
                {
                    _txtTitle.text = _commonLabelsENG[1];
                    _txtDesc.text = string.Format("{0}\n(ErrorCode:{1})", _errorMsgENG, MNNetwork.instance._errorCode);
                    _txtBtn.text = _commonLabelsENG[2];
                }
                _btnOk.onClick.AddListener(OnClickNotice);
                break;
            case eServerAlertType.MAINTENANCE:
                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    _txtTitle.text = _commonLabelsKR[1];
                    _txtBtn.text = _commonLabelsKR[2];
                }
                else
                {
                    _txtTitle.text = _commonLabelsENG[1];
                    _txtBtn.text = _commonLabelsENG[2];
                }
                // Only the title and button follow the country code; the maintenance text comes
                // from the English array in both cases.
                _txtDesc.text = _commonLabelsENG[3];
                _btnOk.onClick.AddListener(OnClickMaintenance);
                break;
            // Restart labels come from spec data, not from the built-in arrays.
            case eServerAlertType.RESTART:
                _txtTitle.text = MNSpecData.instance.GetText(561);
                _txtDesc.text = MNSpecData.instance.GetText(997);
                _txtBtn.text = MNSpecData.instance.GetText(16);
                _btnOk.onClick.AddListener(OnClickRestart);
                break;
            case eServerAlertType.INVALIDPACKAGE:
                _txtTitle.text = _invalidPackageTitle;
                _txtDesc.text = _invalidPakcageMsg;
                _txtBtn.text = "Quit";
                // Uses the notice handler, so this button closes the popup and quits.
                _btnOk.onClick.AddListener(OnClickNotice);
                break;
            // WORKING, like NONE which has no case, sets no text and no handler, so the labels
            // keep their previous values and the button does nothing.
            case eServerAlertType.WORKING:
                break;
        }
    }

    void OnClickUpdate()
    {
        base.OnClose();

        // The store is opened 0.5 seconds after closing, with bUpdateQuit set just before it.
        Util.CallFuncAfterTime(0.5f, () =>
        {
            bUpdateQuit = true;
            Application.OpenURL(NetworkEntityData.AndroidStoreURL);
        });
    }

    void OnClickError()
    {
        base.OnClose();
    }

    void OnClickNotice()
    {
        base.OnClose();
        Application.Quit();
    }

    void OnClickRestart()
    {
        // Restarts without closing the popup first.
        GameUtils.RestartGameScene();
    }
    void OnClickMaintenance()
    {
        // Quits without closing the popup first.
        Application.Quit();
    }
}
