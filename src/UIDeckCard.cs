/*
 * Renders one card cell in the deck view: frame, thumbnail, trait and rank art, level text, lock
 * and busy masks and a piece gauge, and it forwards taps through its button. Callers pick an Init
 * overload: a CardBasic spec gives a view with lock masks only and no gauge, while a UserCardData
 * drives ownership, busy state and upgrade progress. Both paths end in a UISetting overload that
 * calls RefreshThum, so _cardData must be set before RefreshThum runs. Refresh re-renders from the
 * stored _cardData and _cardStateParam. The animation receiver's begin and end events turn the
 * button off during a clip and then restore it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIDeckCard : MonoBehaviour, ICardAnimator
{
    public static Vector2 SIZE_HERO_THUM = new Vector2(118f, 172f);
    public static Vector2 SIZE_NORMAL_THUM = new Vector2(118f, 147f);
    public static Vector2 SIZE_HERO_PATTERN = new Vector2(296f, 421f);
    public static Vector2 SIZE_NORMAL_PATTERN = new Vector2(296f, 368f);

    /// <summary>
    /// Shared by all instances. -1 means the value has not been read yet. The first Awake parses
    /// the max card level option into it, and if parsing fails it logs an error and falls back to
    /// 30.
    /// </summary>
    static int MAX_LEVEL = -1;

    public Text _txtLevel;
    public Text _txtPiece;
    public Text _txtNeedPiece;

    public Image _imgThum;
    public Image _imgBg;

    public Image _imgIconHero;
    public Image _imgIconCapt;
    public Image _imgArrow;
    public Image _imgPattern;
    public Image _imgBackgroundColor;

    public Button _btn;
    public UserCardData _cardData;

    public Slider _sliderCardCnt;
    public Image _imgSliderFill;
    public Sprite _spriteGreenGauge;
    public Sprite _spriteYellowGauge;

    public bool _bGaugeActive = true;
    public bool _bDifferentGauge = true;
    public bool _bIsPossess;
    public bool bIsHiden;

    [SerializeField]
    Animator _animator;
    [SerializeField]
    WStone.AnimationEventReceiver _aniEventReceiver;

    // Noti Icon .
    [SerializeField]
    NotiIconBase _notiIcon;

    [SerializeField]
    public LockCardMask _notHaveMask;
    [SerializeField]
    public LockCardMask _haveMask;
    [SerializeField]
    public BusyCardMask _busyMask;
    [SerializeField]
    public GameObject _equipmentEffect;

    /// <summary>
    /// Kept from the last Init. For a card that is not level-locked, it picks between the plain
    /// mask and the unlock-effect form of the mask.
    /// </summary>
    bool _showUnlockEffect;
    /// <summary>
    /// Button state saved by OnBeginAnimation, so OnEndAnimation puts back what was there rather
    /// than forcing the button on.
    /// </summary>
    bool _btnEnabledBeforeAnimation = true;

    /// <summary>
    /// Busy-state info from the last UserCardData Init, reused by Refresh. The CardBasic path sets
    /// it to null.
    /// </summary>
    CardStateParam _cardStateParam;

    void Awake()
    {
        // Hooked in Awake so that a clip started by PlayCardAnimation during Init already toggles
        // the button.
        _aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
        _aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;

        if (MAX_LEVEL == -1)
        {
            if (!int.TryParse(MNSpecData.instance.GetOption(eOptionType.MaxCardLevel).option_value, out MAX_LEVEL))
            {
                MNAppEvent.LogError("Max card level option value parsing error");
                MAX_LEVEL = 30;
            }
        }
    }

    /// <summary>
    /// Replaces any earlier tap listener with call, then hands off to the UserCardData overload
    /// that takes no callback.
    /// </summary>
    public void Init(UserCardData cardData, UnityAction call, bool isPossess = true, bool isGaugeActive = true, bool isDifferentGauge = false, bool isNotiIcon = false, bool showOpenEffect = false, bool showUnlockEffect = false, CardStateParam cardStateParam = null)
    {
        SetSelectCallback(call);
        Init(cardData, isPossess, isGaugeActive, isDifferentGauge, isNotiIcon, showOpenEffect, showUnlockEffect, cardStateParam);
    }

    /// <summary>
    /// Spec-only setup. The gauge is forced off, the equipment effect is hidden and the noti icon
    /// is cleared. With showlockMask false the card is left unmasked and tappable.
    /// </summary>
    public void Init(CardBasic cardData, UnityAction call, bool isPossess = true, bool showOpenEffect = false, bool showUnlockEffect = false, bool showlockMask = true)
    {
        _bIsPossess = isPossess;

        _bGaugeActive = false;
        _bDifferentGauge = false;
        _showUnlockEffect = showUnlockEffect;
        _equipmentEffect.SetActive(false);

        SetSelectCallback(call);
        UISetting(cardData, showlockMask);

        if (_notiIcon != null)
        {
            _notiIcon.Init(false);
        }

        if (showOpenEffect == true)
        {
            PlayCardAnimation();
        }
        else
        {
            // Without the open effect the animator is disabled, so the cell stays in its static
            // pose.
            _animator.enabled = false;
        }
    }

    public void Init(UserCardData cardData, bool isPossess = true, bool isGaugeActive = true, bool isDifferentGauge = false, bool isNotiIcon = false, bool showOpenEffect = false, bool showUnlockEffect = false, CardStateParam cardStateParam = null)
    {
        _bIsPossess = isPossess;
        _bGaugeActive = isGaugeActive;
        _bDifferentGauge = isDifferentGauge;
        _showUnlockEffect = showUnlockEffect;
        _equipmentEffect.SetActive(false);

        UISetting(cardData, cardStateParam);

        // Finds the noti icon among the children instead of using the serialized _notiIcon field
        // that the CardBasic overload uses.
        NotiIconBase notiIcon = GetComponentInChildren<NotiIconBase>();

        if (notiIcon != null)
        {
            notiIcon.Init(isNotiIcon);
        }

        if (showOpenEffect == true)
        {
            PlayCardAnimation();
        }
        else
        {
            _animator.enabled = false;
        }
    }

    void SetSelectCallback(UnityAction call)
    {
        // Clearing first matters because cells are reused: without it, each Init would add another
        // callback to the same button. A null call leaves the button with no listener.
        _btn.onClick.RemoveAllListeners();

        if (call != null)
            _btn.onClick.AddListener(call);
    }

    public void Refresh()
    {
        // Always goes through the UserCardData overload. After a CardBasic Init it therefore
        // re-renders the minimal record built there, which has only card_idx set.
        UISetting(_cardData, _cardStateParam);
    }

    void UISetting(CardBasic specCard, bool showlockMask)
    {
        if (specCard == null)
            return;

        if (_cardData != null)
            _cardData = null;

        // A new record holding only card_idx is built because RefreshThum reads the card index
        // from _cardData.
        _cardData = new UserCardData();
        _cardData.card_idx = (int)specCard.index;
        _cardStateParam = null;

        gameObject.SetActive(true);

        RefreshThum();


        if (_bIsPossess == false)
        {
            _txtLevel.text = string.Empty;
        }

        _haveMask.gameObject.SetActive(false);

        if (showlockMask == false)
        {
            _notHaveMask.gameObject.SetActive(false);
            _btn.enabled = true;
        }
        else
        {
            // While the lock mask is shown the card is never tappable, whatever its level.
            _btn.enabled = false;

            // If the card is locked by level, the mask shows the open level. Otherwise, an open
            // level of 0 or a false unlock flag gives the plain mask, and only a nonzero open
            // level with the flag set plays the unlock variant.
            if (specCard.oepnLv > MNUserData.instance.level)
            {
                _notHaveMask.gameObject.SetActive(true);
                _notHaveMask.Init(true, specCard.oepnLv, true, false);
            }else
            {
                _notHaveMask.gameObject.SetActive(true);
                
                
                if (specCard.oepnLv == 0)
                {
                    _notHaveMask.Init(false, specCard.oepnLv); //잠금없음.

                }
                else if (_showUnlockEffect == false)
                {
                    _notHaveMask.Init(false, specCard.oepnLv); //잠금없음.

                }else
                {
                    _notHaveMask.Init(true, specCard.oepnLv, true, true);
                }
            }
            

            // RefreshThum has just turned these icons on, so masked cards hide them again.
            _imgIconHero.gameObject.SetActive(false);
            _imgIconCapt.gameObject.SetActive(false);
        }


        _busyMask.gameObject.SetActive(false);
        _sliderCardCnt.gameObject.SetActive(false);

        // The thumbnail is sized to its sprite and unscaled, which clears any scale left from an
        // earlier use of the cell.
        _imgThum.SetNativeSize();
        _imgThum.transform.localScale = Vector3.one;
    }

    void UISetting(UserCardData cardData, CardStateParam cardStateParam)
    {
        if (cardData == null)
            return;

        gameObject.SetActive(true);
        _cardData = cardData;
        _cardStateParam = cardStateParam;

        CardBasic specCard = MNSpecData.instance.GetCardData(cardData.card_idx);
        // True when the card's open level is above the player's level.
        bool isNotLockCard = specCard.oepnLv > MNUserData.instance.level;
        RefreshThum();

        _notHaveMask.gameObject.SetActive(false);
        _haveMask.gameObject.SetActive(false);

        // Owned cards stay tappable, including level-locked ones. Only a busy state from
        // cardStateParam disables the button.
        if (_bIsPossess == true)
        {
            _btn.enabled = true;

            _txtLevel.text = _cardData.level.ToString();

            if ( isNotLockCard == true)
            {
                _haveMask.gameObject.SetActive(true);
                _haveMask.Init(true, specCard.oepnLv);

                // Level-locked generals get the Normal color on the captain icon. The unlocked
                // branch below resets it to white, so a reused cell does not keep the tint.
                if (specCard.type == eUnitType.General)
                {
                    _imgIconCapt.color = MNColor.instance.GetColor(ColorType.Normal);
                }

                _busyMask.gameObject.SetActive(false);
            }
            else
            {
                if(_showUnlockEffect == true)
                {
                    _haveMask.gameObject.SetActive(true);
                    _haveMask.Init(true, specCard.oepnLv, true, true);
                }
                // Any state other than None puts the busy mask over the card, passing its
                // condition type and value.
                if (_cardStateParam != null && _cardStateParam._cardState != CardState.None)
                {
                    _btn.enabled = false;

                    _busyMask.gameObject.SetActive(true);
                    _busyMask.Init(_cardStateParam._cardState, _cardStateParam._conditionType,_cardStateParam._conditionValue);
                }
                else
                {
                    _busyMask.gameObject.SetActive(false);
                }               

                if (specCard.type == eUnitType.General)
                {
                    _imgIconCapt.color = Color.white;
                }
            }
        }
        else
        {
            // Cards the player does not own are never tappable. The mask choice matches the
            // CardBasic path.
            _btn.enabled = false;

            if (isNotLockCard == true)
            {
                _notHaveMask.gameObject.SetActive(true);
                _notHaveMask.Init(true, specCard.oepnLv, true, false);
            }else
            {
                _notHaveMask.gameObject.SetActive(true);
                if(specCard.oepnLv == 0)
                {
                    _notHaveMask.Init(false, specCard.oepnLv); //잠금없음.
                    
                }
                else if (_showUnlockEffect == false)
                {
                    _notHaveMask.Init(false, specCard.oepnLv); //잠금없음.
                    
                } else{
                    _notHaveMask.Init(true, specCard.oepnLv, true,true);
                }
            }
                        
            _busyMask.gameObject.SetActive(false);
            _imgIconHero.gameObject.SetActive(false);
            _imgIconCapt.gameObject.SetActive(false);
        }

        if (_bGaugeActive == false)
        {
            _sliderCardCnt.gameObject.SetActive(false);
        }
        else
        {
            _sliderCardCnt.gameObject.SetActive(true);

            // Progress is pieces held over pieces needed at the current level. For example, 15 of
            // 10 gives 1.5, which the slider shows as full.
            float diff = (float)cardData.piece / (float)GameUtils.GetNeedCardCountForUpgrade(cardData.level);
            _sliderCardCnt.value = diff > 1f ? 1f : diff;

            // A full gauge turns yellow and shows the arrow only when the card is not
            // level-locked; otherwise it stays green.
            if(diff >= 1f && specCard.oepnLv <= MNUserData.instance.level)
            {
                _imgSliderFill.sprite = _spriteYellowGauge;
                _imgArrow.gameObject.SetActive(true);
            }else
            {
                _imgSliderFill.sprite = _spriteGreenGauge;
                _imgArrow.gameObject.SetActive(false);
            }

            // The piece count is tinted orange under the same condition and is white otherwise,
            // for example 15 / 10 on an unlocked card.
            _txtPiece.text = string.Format("<color={2}>{0}</color> / {1}", cardData.piece, GameUtils.GetNeedCardCountForUpgrade(cardData.level), (isNotLockCard == false && _sliderCardCnt.value == 1f) ? MNColor.instance.GetColorHexCode(ColorType.BrightOrangeText) : "white");
            
            // At or above the max level the gauge goes back to green, the arrow is hidden and the
            // count text is replaced by spec text 1003. This overrides everything set just above.
            if(_cardData.level >= MAX_LEVEL)
            {
                _imgSliderFill.sprite = _spriteGreenGauge;
                _imgArrow.gameObject.SetActive(false);
                _txtPiece.text = MNSpecData.instance.GetText(1003);
            }
        }

        _imgThum.SetNativeSize();
        _imgThum.transform.localScale = Vector3.one;
    }

    public void RefreshThum()
    {
        CardBasic specCard = MNSpecData.instance.GetCardData(_cardData.card_idx);
        _imgBg.sprite = GameUtils.GetCardFrameSprite(specCard.rank, CardType.Unit);

        // Tries the "_00" variant of the thumbnail name first and falls back to the bare card name
        // when that sprite is missing.
        Sprite thumSprite = MNRes.instance.GetThumSprite(specCard.eCard.ToString() + "_00");
        
        if(thumSprite == null)
        {
            thumSprite = _imgThum.sprite = MNRes.instance.GetThumSprite(specCard.eCard.ToString());
        }

        _imgThum.sprite = thumSprite;
        _imgIconHero.gameObject.SetActive(true);
        // The lookups are indexed one below trait and rank, so rank 3 reads background entry 2.
        _imgIconHero.sprite = MNRes.instance.GetTraitIcon((int)specCard.trait - 1);
        _imgBackgroundColor.sprite = MNRes.instance.GetRateBgSprite(specCard.rank - 1);

        // The captain icon shows only for General units.
        if (specCard.type == eUnitType.General)
        {
            _imgIconCapt.gameObject.SetActive(true);
        }
        else
        {
            _imgIconCapt.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// The button is off while a clip plays so a tap can't select a card mid-animation; the end
    /// handler restores the state it had before.
    /// </summary>
    public void OnBeginAnimation(AnimatorClipInfo willDoAnimationClip)
    {
        _btnEnabledBeforeAnimation = _btn.enabled;
        _btn.enabled = false;
    }

    public void OnEndAnimation(AnimatorClipInfo endAnimationClip)
    {
        _btn.enabled = _btnEnabledBeforeAnimation;
    }

    public void PlayCardAnimation()
    {
        // Re-enables the animator because Init disables it when no open effect is wanted, and
        // plays the shuffle sound with the clip. Does nothing if no animator is assigned.
        if (null != _animator)
        {
            _animator.enabled = true;
            _animator.Play("Cell_DeckCard_Challenge");
            MGSound.instance.playEff("tws_sfx_challenge_shuffle");
        }
    }
    public void StopCardAnimation()
    {
        // Disables the animator without resetting the pose the clip had reached.
        if (null != _animator)
        {
            _animator.enabled = false;
        }
    }
}
