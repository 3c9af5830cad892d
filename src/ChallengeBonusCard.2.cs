/*
 * Acts as a paid slot that holds cards hidden from the player. A click sends a bonus payment
 * request, and the response runs the callback given to Init, which the owner uses to reveal one
 * queued card. Animation begin and end events disable and then re-enable the button.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ChallengeBonusCard : MonoBehaviour, ICardAnimator
{
    private void Awake()
    {
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnClickOpenCard);
        _animator = GetComponent<Animator>();
        _aniEventReceiver = GetComponent<AltaTec.AnimationEventReceiver>();
        _aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
        _aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;
        _btn = GetComponent<Button>();
    }

    public void Init(UnityEngine.Events.UnityAction call)
    {
        _openSuccessCallback = call;
        // The price shown is the gold entry for opening the bonus card, formatted with thousands
        // separators.
        var pirce = MNUserData.instance.GetChallengePriceData(eChallengePrice.OpenBonusCard, eChallPaymentType.Gold);
        _priceText.text = Util.GetThousandCommaText(pirce.Price);

    }

    /// <summary>
    /// 계약서 구매
    /// </summary>
    private void OnClickOpenCard()
    {
        // The request is queued with OnRcvOpenCard as its response handler, and then the first
        // queued packet is sent.
        MNNetwork.instance.Protocol_challenge_make_payment_Req(eChallRefreshType.Bounus, OnRcvOpenCard);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// 구매 성공
    /// </summary>
    private void OnRcvOpenCard()
    {
        if (null != _openSuccessCallback)
        {
            _openSuccessCallback();            
        }
    }

    public void ClearHiddenCard()
    {
        while (_hiddenCard.Count != 0)
        {
            GameObject temp = _hiddenCard.Dequeue();
            // Unity defers Destroy to the end of the frame, but the queue itself empties at once.
            Destroy(temp);
        }
    }

    public void PlayCardAnimation()
    {
        if (null != _animator)
        {
            _animator.Play("Idle");
            _animator.Play("Cell_DeckCard_Challenge");

            MGSound.instance.playEff("tws_sfx_challenge_shuffle");
        }
    }

    public void StopCardAnimation()
    {

    }

    public void OnBeginAnimation(AnimatorClipInfo willDoAnimationClip)
    {
        _btn.enabled = false;
    }

    public void OnEndAnimation(AnimatorClipInfo endAnimationClip)
    {
        _btn.enabled = true;
    }
}
