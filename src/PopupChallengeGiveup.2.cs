/*
 * Asks whether to abandon the current challenge. Give Up requests the result, opens the result
 * popup through its callback and closes; Continue only closes.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class PopupChallengeGiveup : Popup
{
    public PopupChallengeGiveup()
    {
    }

    public override void Awake()
    {
        base.Awake();

        // Existing listeners are cleared before adding, so each button keeps a single handler.
        _giveupBtn.onClick.RemoveAllListeners();
        _giveupBtn.onClick.AddListener(this.OnClickGiveUp);

        _continueBtn.onClick.RemoveAllListeners();
        _continueBtn.onClick.AddListener(this.OnclickContinue);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // When the next round is 1 a fixed text is shown; otherwise the current round number is
        // formatted into the message.
        if (MNUserData.instance._challengeInfo.round_next == 1)
        {
            _desc.text = MNSpecData.instance.GetText("challenge_068");
        }
        else
        {
            _desc.text = string.Format(MNSpecData.instance.GetText("challenge_032"), MNUserData.instance._challengeInfo.round);
        }

    }

    public void OnClickGiveUp()
    {
        if (null != MGSound.instance)
        {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        MNNetwork.instance.Protocol_challenge_result_Req(CvsChallenge.instance.OpenResultPopup);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();

        // The popup closes at once, without waiting for the result response.
        base.OnClose();
    }
    public void OnclickContinue()
    {
        if (null != MGSound.instance)
        {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        base.OnClose();
    }
}
