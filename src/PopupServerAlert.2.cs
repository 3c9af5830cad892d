using System;
using UnityEngine;

public partial class PopupServerAlert : Popup
{
    public PopupServerAlert()
    {
        this.storeUrliOS = "itms-apps://itunes.apple.com/app/id";
        this.storeUrlAndroid = "market://details?id=";

        this._commonLabelsKR = new string[]{
            "네트워크 오류",
            "서버 알림",
            "확인"
        };

        this._commonLabelsENG = new string[]{
            "NETWORK ERROR",
            "SERVER ALERT",
            "OK"
        };
        
        this._updateLabelsENG = new string[]{
            "UPDATE ALERT",
            "A NEW VERSION HAS BEEN RELEASED. PLEASE UPDATE YOUR GAME!",
            "UPDATE NOW"
        };
    }

    public override void Awake()
    {
        base.Awake();

        this._updateLabelsKR = new string[]{
            LocalizedLocal.instance.GetText(233),
            LocalizedLocal.instance.GetText(234),
            LocalizedLocal.instance.GetText(235),
        };
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Init(eAlertType);
    }

    private void Init(eServerAlertType errorType)
    {
        _btnOk.onClick.RemoveAllListeners();

        switch (errorType)
        {
            case eServerAlertType.UPDATE:

                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    this._txtTitle.text = this._updateLabelsKR[0];
                    this._txtDesc.text = this._updateLabelsKR[1];
                    this._txtBtn.text = this._updateLabelsKR[2];
                }
                else
                {
                    this._txtTitle.text = this._updateLabelsENG[0];
                    this._txtDesc.text = this._updateLabelsENG[1];
                    this._txtBtn.text = this._updateLabelsENG[2];
                }

                this._btnOk.onClick.AddListener(OnClickUpdate);

                break;
            case eServerAlertType.ERROR:
                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    this._txtTitle.text = this._commonLabelsKR[0];
                }
                else
                {
                    this._txtTitle.text = this._commonLabelsENG[0];
                }

                _txtDesc.text = MNSpecData.instance.GetText(MNNetwork.instance._errorCode.ToString()) + " " + MNNetwork.instance._errorCode;
                _txtBtn.text = MNSpecData.instance.GetText(16);

                _btnOk.onClick.AddListener(OnClickError);

                break;
            case eServerAlertType.NOTICE:

                if (NetworkEntityData.ContryCode.Equals("KR"))
                {
                    this._txtTitle.text = this._commonLabelsKR[1];
                }
                else
                {
                    this._txtTitle.text = this._commonLabelsENG[1];
                }

                _txtDesc.text = MNSpecData.instance.GetText(MNNetwork.instance._errorCode.ToString()) + " " + MNNetwork.instance._errorCode;
                _txtBtn.text = MNSpecData.instance.GetText(16);

                _btnOk.onClick.AddListener(OnClickNotice);

                break;
            case eServerAlertType.WORKING:

                break;
            case eServerAlertType.RESTART:

                _txtTitle.text = MNSpecData.instance.GetText(561);
                _txtDesc.text = MNSpecData.instance.GetText("challenge_075");
                _txtBtn.text = MNSpecData.instance.GetText(16);

                _btnOk.onClick.AddListener(OnClickRestart);

                break;

        }
    }

    private void OnClickUpdate()
    {
        OnClose();

        Util.CallFuncAfterTime(0.5f, delegate
        {
            bUpdateQuit = true;

#if UNITY_IOS
            Application.OpenURL(storeUrliOS + BundleVersion.bundleid);
#else
            Application.OpenURL(storeUrlAndroid + BundleVersion.bundleid);
#endif

        });

    }

    private void OnClickError()
    {
        OnClose();
    }

    private void OnClickNotice()
    {
        OnClose();
        Application.Quit();
    }

    private void OnClickRestart()
    {
        GameUtils.RestartGameScene();
    }
}
