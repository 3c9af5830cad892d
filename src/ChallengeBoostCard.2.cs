/*
 * Displays one booster card from the challenge shuffle. Init stores the user card data and the
 * click callback, and then Refresh looks up the spec entry and fills in the target-type and
 * boost-amount texts. SetCardImage picks the sprite separately. The button is disabled between the
 * animation begin and end events.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ChallengeBoostCard : MonoBehaviour, ICardAnimator
{
    public int CardIndex
    {
        get { return _cardData.card_idx; }
    }

    /// <summary>
    /// Reads the spec entry cached by Refresh, so it only has a value after Init has run.
    /// </summary>
    public int TargetCount
    {
        get { return _cardbasic.TgtCnt; }
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _aniEventReceiver = GetComponent<AltaTec.AnimationEventReceiver>();

        if (null != _aniEventReceiver)
        {
            _aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
            _aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;
        }

        _btn = GetComponent<Button>();
    }

    public void Init(UserCardData cardData, UnityEngine.Events.UnityAction call)
    {
        _cardData = cardData;       
        SetSelectCallback(call);
        Refresh();
    }

    public void Refresh()
    {
        _cardbasic = MNSpecData.instance.GetCardData(CardIndex);

        // Spec data that is not a booster is logged, and the texts are left as they were.
        if (_cardbasic.trait != eUnitTrait.Booster)
        {
            Debug.LogError("Invalid CardBasic data. the data should has 'Booster' type.");
            return;
        }

        //전체 or 1마리
        if (_cardbasic.TgtCnt == 100)
        {
            // A target count of 100 and a target count of 1 each pick their own text key. Any
            // other count keeps the previous type text.
            _boostType.text = MNSpecData.instance.GetText("challenge_037");
        }
        else if (_cardbasic.TgtCnt == 1)
        {
            _boostType.text = MNSpecData.instance.GetText("challenge_036");
        }

        // SkPer1 is cast to int and inserted into the challenge_035 template.
        int boostCount = (int)_cardbasic.SkPer1;
        _boostCount.text =  string.Format(MNSpecData.instance.GetText("challenge_035"), boostCount) ;
    }

    /// <summary>
    /// 전체 강화 or 하나만 강화 image
    /// </summary>
    public void SetCardImage()
    {
        // Fetches the spec data into a local rather than the field, so it works without Refresh.
        // Counts other than 100 and 1 keep the current sprite.
        CardBasic _cardbasic = MNSpecData.instance.GetCardData(CardIndex);

        if (_cardbasic.TgtCnt == 100)
        {
            _cardSprite.sprite = ResourceLoader.LoadSprite(SpriteName.img_Ccard_upgrade_all);
        }
        else if (_cardbasic.TgtCnt == 1)
        {
            _cardSprite.sprite = ResourceLoader.LoadSprite(SpriteName.img_Ccard_upgrade_one);
        }
    }

    public void SetSelectCallback(UnityEngine.Events.UnityAction call)
    {
        // Removing the runtime listeners first means only the latest callback fires on a click.
        if (null != _button)
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(call);
        }
    }

    public void ActiveEffect(bool active)
    {
        if(null != _activeEffect)
        {
            _activeEffect.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// 애니매이션 출력
    /// </summary>
    public void PlayCardAnimation()
    {
        if (null != _animator)
        {
            Debug.Log("Cell_DeckCard_Challenge");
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

    /// <summary>
    /// Reachable from the component's context menu in the editor, to rerun Refresh by hand.
    /// </summary>
    [ContextMenu("Refresh")]
    public void TestFunc()
    {
        Refresh();
    }
}
