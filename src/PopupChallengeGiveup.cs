/*
 * Confirmation popup for giving up a challenge run. Give up queues a challenge result request with
 * CvsChallenge.OpenResultPopup as its callback and closes; continue only closes.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupChallengeGiveup : Popup
{
    [SerializeField]
    private Text _desc;

    [SerializeField]
    private Button _giveupBtn;

    [SerializeField]
    private Button _continueBtn;
    
    public override void Awake()
    {
        base.Awake();

        // Removes script-added listeners before registering, so each button runs its handler once
        // per click.
        _giveupBtn.onClick.RemoveAllListeners();
        _giveupBtn.onClick.AddListener(OnClickGiveUp);

        _continueBtn.onClick.RemoveAllListeners();
        _continueBtn.onClick.AddListener(OnclickContinue);
    }

    public override void OnEnable() {
        base.OnEnable();
        // When round_next is 1 a fixed message is shown; otherwise the message is formatted with
        // the current round.
        if(MNUserData.instance._challengeInfo.round_next == 1) {
            _desc.text = MNSpecData.instance.GetText("challenge_068");
        } else {
            _desc.text = string.Format(MNSpecData.instance.GetText("challenge_032"), MNUserData.instance._challengeInfo.round);
        }
    }

    public void OnClickGiveUp() {
        if ((null != MGSound.instance))
            MGSound.instance.playEff("tws_sfx_lobby_click");

        MNNetwork.instance.Protocol_challenge_result_Req(CvsChallenge.instance.OpenResultPopup);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
        // Closes at once without waiting for the result response; the result popup comes from the
        // callback.
        OnClose();
    }

    public void OnclickContinue() {
        if ((null != MGSound.instance))
            MGSound.instance.playEff("tws_sfx_lobby_click");

        OnClose();
    }
}
