/*
 * UIDeckCard draws one deck card cell: frame, thumbnail, trait icon, lock and level text, and an
 * optional piece gauge toward the next upgrade. Each Init overload stores the possess and gauge
 * flags. UISetting then fills the view from either a spec CardBasic or a UserCardData, and
 * RefreshThum picks sprites and sizes from the spec data found by card_idx. A notification icon
 * child is set up if one exists. The open effect plays through the Animator, whose begin and end
 * events turn the button off and back on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class UIDeckCard : MonoBehaviour
    , ICardAnimator
{
    /// <summary>
    /// Hero (General) sizes versus normal sizes: each pair shares its width and differs only in
    /// height.
    /// </summary>
    private static readonly Vector2 SIZE_HERO_THUM = new Vector2(118, 172);
    private static readonly Vector2 SIZE_NORMAL_THUM = new Vector2(118, 147);
    private static readonly Vector2 SIZE_HERO_PATTERN = new Vector2(296, 421);
    private static readonly Vector2 SIZE_NORMAL_PATTERN = new Vector2(296, 368);

    void Awake()
    {
        _goEqBg.SetActive(false);
        _btn = GetComponent<Button>();
        _imgSliderFill = _sliderCardCnt.fillRect.GetComponent<Image>();
        _sliderCardCnt.interactable = false;
        // _bGaugeActive here still holds its value from before any Init, so the gauge may start
        // hidden until UISetting shows it.
        if (!_bGaugeActive)
        {
            _sliderCardCnt.gameObject.SetActive(false);
        }

        _animator = GetComponent<Animator>();

        _aniEventReceiver = GetComponent<AltaTec.AnimationEventReceiver>();
        // These handlers keep the button disabled while an animation clip plays.
        _aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
        _aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;
    }

    public void Init(UserCardData cardData, UnityAction call, bool isPossess = true, bool isGaugeActive = true, bool isDifferentGauge = false, bool isNotiIcon = false, bool showOpenEffect = false)
    {
        SetSelectCallback(call);
        Init(cardData, isPossess, isGaugeActive, isDifferentGauge, isNotiIcon, showOpenEffect);
    }

    public void Init(CardBasic cardData, UnityAction call, bool isPossess = true, bool showOpenEffect = false)
    {
        _bIsPossess = isPossess;
        // A CardBasic carries no piece count or player level, so this path forces the gauge off
        // and passes false to the notification icon.
        _bGaugeActive = false;
        _bDifferentGauge = false;

        SetSelectCallback(call);

        UISetting(cardData);

        var noticon = GetComponentInChildren<NotiIconBase>();
        if (noticon != null)
            noticon.Init(false);
        
        if (showOpenEffect)
            PlayCardAnimation();
        else
        {
            _animator.enabled = false;
            _btn.enabled = true;
        }
    }

    public void Init(UserCardData cardData, bool isPossess = true, bool isGaugeActive = true, bool isDifferentGauge = false, bool isNotiIcon = false, bool showOpenEffect = false)
    {
        _bIsPossess = isPossess;
        _bGaugeActive = isGaugeActive;
        _bDifferentGauge = isDifferentGauge;

        UISetting(cardData);

        var noticon = GetComponentInChildren<NotiIconBase>();
        if (noticon != null)
            noticon.Init(isNotiIcon);
        
        if (showOpenEffect)
            PlayCardAnimation();
        else
        {
            _animator.enabled = false;
            _btn.enabled = true;
        }
    }

    public void SetSelectCallback(UnityAction call)
    {
        // Replaces rather than adds, so a reused cell never stacks click handlers.
        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(call);

    }

    public void Refresh()
    {
        UISetting(_cardData);
    }

    private void UISetting(CardBasic specCard)
    {
        if (specCard == null)
            return;

        // A fresh UserCardData holding only card_idx lets RefreshThum look up the spec the same
        // way for both overloads.
        _cardData = new UserCardData();
        _cardData.card_idx = specCard.index;
        gameObject.SetActive(true);
        _sliderCardCnt.gameObject.SetActive(false);

        if (!_bIsPossess)
        {
            // 잠금인 경우
            _txtLevel.text = string.Empty;
            // For a card the player does not own, the lock and its level show only when the open
            // level is above the user's level, and the cell is grayed either way. For example,
            // open level 10 with user level 7 shows a lock reading "10".
            if (specCard.oepnLv > MNUserData.instance.level)
            {
                _goLock.SetActive(true);
                _txtLockLv.text = specCard.oepnLv.ToString();
            }
            else
            {
                _goLock.SetActive(false);
            }
            SetGray(true);
        }
        else
        {
            // 보유인 경우
            _goLock.SetActive(false);
            // An owned spec card is shown as level 1.
            _txtLevel.text = "LV " + 1;
            SetGray(false);
        }

        RefreshThum();

        _sliderCardCnt.gameObject.SetActive(false);
        _imgThum.SetNativeSize();
        _imgThum.transform.localScale = new Vector3(1, 1, 1);
    }

    private void UISetting(UserCardData cardData)
    {
        if (cardData == null)
            return;

        gameObject.SetActive(true);
        _cardData = cardData;

        if (!_bGaugeActive)
        {
            _sliderCardCnt.gameObject.SetActive(false);
        }
        else
        {
            _sliderCardCnt.gameObject.SetActive(true);
        }

        var rawData = MNSpecData.instance.GetCardData(cardData.card_idx);

        if (!_bIsPossess)
        {
            // 잠금인 경우
            _txtLevel.text = string.Empty;
            if (rawData.oepnLv > MNUserData.instance.level)
            {
                _goLock.SetActive(true);
                _txtLockLv.text = rawData.oepnLv.ToString();
            }
            else
            {
                _goLock.SetActive(false);
            }
            SetGray(true);
        }
        else
        {
            // 보유인 경우
            _goLock.SetActive(false);
            _txtLevel.text = "LV " + cardData.level;
            SetGray(false);
        }

        RefreshThum();

        if (!_bGaugeActive)
        {
            _sliderCardCnt.gameObject.SetActive(false);
            // 게이지 안보이는 경우
        }
        else
        {
            _sliderCardCnt.gameObject.SetActive(true);
            _txtPiece.text = $"{cardData.piece} <color=white>/ {GameUtils.GetNeedCardCountForUpgrade(cardData.level)}</color>";
            // Fill ratio is the pieces held over the count needed at the current level, capped at
            // 1 for the slider. For example, 15 of 10 gives 1.5, shown full with a green fill and
            // the second arrow sprite, while 4 of 10 gives 0.4 with a white fill.
            var _hasVal = ((float)cardData.piece / GameUtils.GetNeedCardCountForUpgrade(cardData.level));
            _sliderCardCnt.value = (_hasVal > 1) ? 1 : _hasVal;

            if(_hasVal >= 1)
            {
                _imgSliderFill.color = Color.green;
                _imgArrow.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_gauge_arrow_02);
            }
            else
            {
                _imgSliderFill.color = Color.white;
                _imgArrow.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_gauge_arrow_01);
            }
        }

        // Sizes the thumbnail to its sprite and resets its scale to 1.
        _imgThum.SetNativeSize();
        _imgThum.transform.localScale = new Vector3(1, 1, 1);
    }

    public void RefreshThum()
    {
        var specData = MNSpecData.instance.GetCardData(_cardData.card_idx);
        _imgBg.sprite = GameUtils.GetCardFrameSprite(specData.rank, (CardType)specData.type);

        Sprite thumSprite = MNRes.instance.GetThumSprite(specData.eCard.ToString() + "_00");
        if (thumSprite == null)
        {
            Sprite newThum = MNRes.instance.GetThumSprite(specData.eCard.ToString());
            _imgThum.sprite = newThum;
            thumSprite = newThum;
        }

        _imgThum.sprite = thumSprite;

        _imgIconHero.gameObject.SetActive(true);
        // Trait icons are indexed from 0, so trait value 1 selects index 0.
        _imgIconHero.sprite = MNRes.instance.GetTraitIcon(((int)specData.trait - 1));

        // Hero, Normal 구분
        if (specData.type == eUnitType.General)
        {
            // General units get the 324x458 frame at scale 0.4 with the hero thumbnail and pattern
            // sizes and the hero rate background. Every other type uses the 258x320 frame at 0.5
            // and the normal rate background, both picked by rank minus 1.
            _imgBg.rectTransform.sizeDelta = new Vector2(324, 458);
            _imgBg.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            _imgThum.rectTransform.sizeDelta = SIZE_HERO_THUM;

            _imgPattern.sprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(specData.race, true));
            _imgPattern.rectTransform.sizeDelta = SIZE_HERO_PATTERN;
            _imgPattern.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            _imgBackgroundColor.sprite = MNRes.instance.GetRateHeroBgSprite(specData.rank - 1);
            _imgBackgroundColor.rectTransform.sizeDelta = SIZE_HERO_PATTERN;
            _imgBackgroundColor.transform.localScale = new Vector3(0.41f, 0.41f, 0.41f);
        }
        else
        {
            _imgBg.rectTransform.sizeDelta = new Vector2(258, 320);
            _imgBg.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            _imgThum.rectTransform.sizeDelta = SIZE_NORMAL_THUM;

            _imgPattern.sprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(specData.race));
            _imgPattern.rectTransform.sizeDelta = SIZE_NORMAL_PATTERN;
            _imgPattern.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            _imgBackgroundColor.sprite = MNRes.instance.GetRateBgSprite(specData.rank - 1);
            _imgBackgroundColor.rectTransform.sizeDelta = SIZE_NORMAL_PATTERN;
            _imgBackgroundColor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
    }

    private void SetGray(bool gray)
    {
        if (gray)
        {
            // Gray darkens the tinted images; white shows the sprites in their own colours.
            _imgThum.color = Color.gray;
            _imgBackgroundColor.color = Color.gray;
            _imgBg.color = Color.gray;
            _imgIconHero.color = Color.gray;
        }
        else
        {
            _imgThum.color = Color.white;
            _imgBackgroundColor.color = Color.white;
            _imgBg.color = Color.white;
            _imgIconHero.color = Color.white;
        }
    }

    public void SetGrayThum(bool gray)
    {

    }

    public void OnBeginAnimation(AnimatorClipInfo willDoAnimationClip)
    {
        // 애니메이션 이펙트 끝날 때 까지 버튼 끄기
        _btn.enabled = false;
    }

    public void OnEndAnimation(AnimatorClipInfo endAnimationClip)
    {
        // 애니메이션 이펙트 끝나서 버튼 키기
        _btn.enabled = true;
    }

    public void PlayCardAnimation()
    {
        if (null != _animator)
        {
            // The animator is turned on only to play the open clip, together with the shuffle
            // sound.
            _animator.enabled = true;
            _animator.Play("Cell_DeckCard_Challenge");
            MGSound.instance.playEff("tws_sfx_challenge_shuffle");
        }
    }

    public void StopCardAnimation()
    {
        if (null != _animator)
        {
            // Only the Animator is disabled; _btn.enabled is left as it is.
            _animator.enabled = false;
        }
    }

}
