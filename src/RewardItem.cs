/*
 * A Unity UI cell that shows one reward. It picks a background sprite, an icon and an "X"-prefixed
 * count label, and for cards it also adds a rank frame and a trait badge, taking the data from
 * either a RewardCommonData or a RewardBoxCommon. Both SetData overloads fill shared fields
 * (_goodsType, _rank, _index and a pooled appear effect). CheckAndPlayAni must run afterwards,
 * because it reads those fields to show the new/changed markers, play a rank-based sound and scale
 * the item in. Callers poll FinishedAppearAnimation to learn when that pop-in has ended.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour
{
    /// <summary>
    /// Count label. It always starts with "X" followed by the comma-grouped amount, and the jackpot
    /// tweens in the first SetData overload rewrite it every frame while they run.
    /// </summary>
    [SerializeField]
    private Text _count;
    [SerializeField]
    private Image _goodsIcon;
    [SerializeField]
    private Image _badgeIcon;
    /// <summary>
    /// The new and changed markers are only ever switched on by CheckAndPlayAni, from the box data
    /// flags. The RewardCommonData overload hides both markers, while the box overload hides only
    /// _newIcon.
    /// </summary>
    [SerializeField]
    private Image _newIcon;
    [SerializeField]
    private Image _changedIcon;
    /// <summary>
    /// Front layer for the rank frame. Every non-card case turns it off, and only the card path
    /// turns it back on.
    /// </summary>
    [SerializeField]
    private Image _frontBackground;
    /// <summary>
    /// Per-type backdrop. Every case that the switches handle resizes it to 110 by 107.
    /// </summary>
    [SerializeField]
    private Image _middleBackground;
    [SerializeField]
    private Image _background;
    /// <summary>
    /// When true, CheckAndPlayAni pops the item in from zero scale, staggered by _index. When
    /// false, the appear step finishes at once.
    /// </summary>
    [SerializeField]
    private bool _scaleAni = false;
    /// <summary>
    /// When true, a card reward pulls an FX_ModuleItemReward object from the pool, once per item,
    /// and keeps its RewardItemFX as _appearFx.
    /// </summary>
    [SerializeField]
    private bool _useEffect = false;
    /// <summary>
    /// Set only by the RewardCommonData overload.
    /// </summary>
    private RewardCommonData _data;
    /// <summary>
    /// Set only by the box overload. CheckAndPlayAni shows the markers only while this is non-null.
    /// </summary>
    private RewardBoxCommon _boxData;

    /// <summary>
    /// Stays assigned once found, so the null check in the card path stops later SetData calls from
    /// popping a second effect.
    /// </summary>
    private RewardItemFX _appearFx;

    /// <summary>
    /// Starts true so that FinishedAppearAnimation reports done before any animation has run. Only
    /// the scale branch of CheckAndPlayAni sets it to false, until its tween completes.
    /// </summary>
    private bool _isFinishedAppearAni = true;

    /// <summary>
    /// Read by CheckAndPlayAni to decide whether the frame, particle and glow effects play.
    /// </summary>
    private eGoodsType _goodsType = eGoodsType.Gold;
    /// <summary>
    /// List position used for the appear stagger. For example, index 3 waits 3 × 0.25 = 0.75 s
    /// before its sound and scale start.
    /// </summary>
    private int _index;
    /// <summary>
    /// Zero for any non-card reward, or for a card whose spec lookup fails. Otherwise it holds the
    /// card's rank, which picks the sound in GetSfxName and the effect tier.
    /// </summary>
    private int _rank;

    /// <summary>
    /// Binds a RewardCommonData. The default index of 0 means no appear delay. A type not listed in
    /// the switch changes nothing but the markers and _rank, so the sprites and text from an
    /// earlier use of this object stay on screen.
    /// </summary>
    public void SetData(RewardCommonData rewardItem, int index = 0)
    {
        _data = rewardItem;
        _index = index;

        if (null != _newIcon)
            _newIcon.gameObject.SetActive(false);

        if (null != _changedIcon)
            _changedIcon.gameObject.SetActive(false);

        // Reset before the switch so that a reused cell that last showed a card does not keep the
        // card's sound and effect tier.
        _rank = 0;

        _goodsType = _data.ItemTypeIdx;
        // The OnUpdate callbacks below compare the label against this string. It starts as the
        // bare number, but the label always begins with "X", so the first tween update always
        // differs and plays one tick.
        var tempStr = _data.Count.ToString();
        switch (_data.ItemTypeIdx)
        {
            // Gold and ArenaTicket share this layout. The check below lets only Gold run the
            // jackpot count-up.
            case eGoodsType.Gold:   //골드
            case eGoodsType.ArenaTicket:
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_coin);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_data.ItemTypeIdx, _data.Count);
                // Scaled after SetNativeSize, so the icon shows at 90% of its sprite's own pixel
                // size.
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                Debug.Log("!!Gold");
                // The count-up runs only while the reward popup exists with _dispJackpot set and
                // the dispatched gold bonus is non-zero.
                if (_goodsType == eGoodsType.Gold &&
                    PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                    MNUserData.instance.userDispatchData.common_goods.add_gold != 0)
                {
                    // Starts after a 2 s delay and lasts 1 s, using _data.Count and add_gold as
                    // its two ends. The InExpo ease keeps the number near its start and rushes at
                    // the end. The formatter keeps the same "X" plus comma text as the static
                    // label.
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_gold, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(()=>
                    {
                        // Plays the count sound only when the shown integer changes. Frames where
                        // the eased value rounds to the same number stay silent.
                        if (_count.text != tempStr)
                        {
                            tempStr = _count.text;
                            MGSound.instance.playEff("tws_sfx_lobby_all_count");
                        }
                    });

                }
                break;
            // Same layout and count-up pattern as gold, with the gem backdrop and the add_jewel
            // bonus.
            case eGoodsType.Jewel:  //쥬얼
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_gem);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(eGoodsType.Jewel, _data.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                  MNUserData.instance.userDispatchData.common_goods.add_jewel != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_jewel, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if(_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }                                
                        });
                }
                break;
            // Same pattern again, with the energy backdrop and the add_energy bonus.
            case eGoodsType.Energy: //에너지
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_energy);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(eGoodsType.Energy, _data.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                 MNUserData.instance.userDispatchData.common_goods.add_energy != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_energy, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if (_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }
                        });
                }
                break;
            // WSDouble and WS (below) both use the stone backdrop. They differ only in the icon
            // type and in their bonus fields (add_w_stone_double and add_w_stone).
            case eGoodsType.WSDouble:
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(eGoodsType.WSDouble, _data.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                    MNUserData.instance.userDispatchData.common_goods.add_w_stone_double != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_w_stone_double, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if (_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }
                        });
                }
                break;
            case eGoodsType.WS:
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(eGoodsType.WS, _data.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                 MNUserData.instance.userDispatchData.common_goods.add_w_stone != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_w_stone, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if (_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }
                        });
                }
                break;
            // StarWS also uses the stone backdrop, and it takes its bonus from add_sw_stone.
            // Unlike the other currency cases, it reaches _badgeIcon without a null check, so this
            // path needs the badge assigned.
            case eGoodsType.StarWS:
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(eGoodsType.StarWS, _data.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                MNUserData.instance.userDispatchData.common_goods.add_sw_stone != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.common_goods.add_sw_stone, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if (_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }
                        });
                }
                break;
            // The Exp bonus comes from result.check_level.add_exp, not from common_goods like the
            // other currencies.
            case eGoodsType.Exp:    //경험치
                if (null != _badgeIcon)
                {
                    _badgeIcon.gameObject.SetActive(false);
                }
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_xp);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                // Exp loads its icon with 0 in place of the amount, so the icon does not depend on
                // how much experience is given.
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, 0);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_data.Count);
                if (PopupRewardCommon.instance != null && PopupRewardCommon.instance._dispJackpot &&
                 MNUserData.instance.userDispatchData.result.check_level.add_exp != 0)
                {
                    DOTweenEx.DOTextInt(_count, _data.Count, MNUserData.instance.userDispatchData.result.check_level.add_exp, 1f,
                        (it) => string.Format("X{0}", Util.GetThousandCommaText(it))).SetEase(Ease.InExpo).SetDelay(2f).OnUpdate(() =>
                        {
                            if (_count.text != tempStr)
                            {
                                tempStr = _count.text;
                                MGSound.instance.playEff("tws_sfx_lobby_all_count");
                            }
                        });
                }
                break;
            // All five card types share this path. ItemIdx is cast to eCard for the spec lookup,
            // and when that lookup returns null the cell keeps whatever it showed before.
            case eGoodsType.Card:
            case eGoodsType.NormalCard:
            case eGoodsType.RareCard:
            case eGoodsType.HeroCard:
            case eGoodsType.LegendCard:
                CardBasic CData = MNSpecData.instance.GetCardData((eCard)_data.ItemIdx);
                if (null != CData)
                {
                    _rank = CData.rank;

                    // The sprite enum is offset by rank. With cardRank_1 at rank r1, a card of
                    // rank r1 + 2 gets UI_popup_reward_back_normalcard + 2. This relies on the
                    // rank sprites being listed in order after the normal one.
                    _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_normalcard - (int)eCardRank.cardRank_1 + CData.rank);
                    _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                    // The thumbnail is looked up by the card enum's name with "_s" appended.
                    _goodsIcon.sprite = MNRes.instance.GetThumSprite(CData.eCard.ToString() + "_s");
                    _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    _goodsIcon.SetNativeSize();

					_frontBackground.gameObject.SetActive(true);
					// The frame and trait lookups use one less than the card's values. For
					// example, rank 3 asks for small frame 2, and trait 2 asks for trait icon 1.
					_frontBackground.sprite = MNRes.instance.GetRateBgSmall(CData.rank - 1);
					_frontBackground.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

					if (null != _badgeIcon)
                    {
                        _badgeIcon.gameObject.SetActive(true);
                        _badgeIcon.sprite = MNRes.instance.GetTraitIcon((int)CData.trait - 1);
                        _badgeIcon.rectTransform.sizeDelta = new Vector2(36f, 36f);
                    }
                    _count.text = "X" + Util.GetThousandCommaText(_data.Count);

                    // Runs only for cards, and only while no effect is held yet. The pooled object
                    // is parented to this transform and reset to unit scale at the local origin.
                    if (_useEffect && null == _appearFx)
                    {
                        var fx = MNObjectPool.Instance.PopFromPool("FX_ModuleItemReward", transform);
                        fx.SetActive(true);
                        fx.transform.localScale = Vector3.one;
                        fx.transform.localPosition = Vector3.zero;
                        fx.transform.SetSiblingIndex(fx.transform.childCount - 2);
                        if (null != fx)
                           _appearFx = fx.GetComponent<RewardItemFX>();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Binds a RewardBoxCommon, which has no jackpot count-up. Every case here uses _badgeIcon
    /// without a null check, so prefabs used with this overload need the badge assigned.
    /// </summary>
    public void SetData(RewardBoxCommon rewardBox, int index)
    {
        _boxData = rewardBox;
        _index = index;

        if (null != _newIcon)
            _newIcon.gameObject.SetActive(false);

        _rank = 0;

        // The box stores its type as a number, so it is cast to eGoodsType before the switch.
        _goodsType = (eGoodsType)_boxData.ItemTypeIdx;
        switch (_goodsType)
        {
            case eGoodsType.Gold:   //골드
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_coin);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                Debug.Log("!!Gold");
                break;
            case eGoodsType.Jewel:  //쥬얼
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_gem);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.Energy: //에너지
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_energy);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.StarWS:
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.WSDouble:
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.WS:
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, _boxData.Count);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.Exp:    //경험치
                _badgeIcon.gameObject.SetActive(false);
                _frontBackground.gameObject.SetActive(false);
                _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_xp);
                _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                _goodsIcon.sprite = ResourceLoader.LoadCurrencySprite(_goodsType, 0);
                _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                _goodsIcon.SetNativeSize();
                _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);
                break;
            case eGoodsType.Card:
            case eGoodsType.NormalCard:
            case eGoodsType.RareCard:
            case eGoodsType.HeroCard:
            case eGoodsType.LegendCard:
                CardBasic CData = MNSpecData.instance.GetCardData((eCard)_boxData.ItemIdx);
                if (null != CData)
                {
                    _rank = CData.rank;

                    _middleBackground.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_normalcard - (int)eCardRank.cardRank_1 + CData.rank);
                    _middleBackground.rectTransform.sizeDelta = new Vector2(110f, 107f);
                    _goodsIcon.sprite = MNRes.instance.GetThumSprite(CData.eCard.ToString() + "_s");
                    _goodsIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    _goodsIcon.SetNativeSize();

					_frontBackground.gameObject.SetActive(true);
					_frontBackground.sprite = MNRes.instance.GetRateBgSmall(CData.rank - 1);
					_frontBackground.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					
					_badgeIcon.gameObject.SetActive(true);
                    _badgeIcon.sprite = MNRes.instance.GetTraitIcon((int)CData.trait - 1);
                    _badgeIcon.rectTransform.sizeDelta = new Vector2(36f, 36f);
                    _count.text = "X" + Util.GetThousandCommaText(_boxData.Count);

                    if (_useEffect && null == _appearFx)
                    {
                        var fx = MNObjectPool.Instance.PopFromPool("FX_ModuleItemReward", transform);
                        fx.SetActive(true);
                        fx.transform.localScale = Vector3.one;
                        fx.transform.localPosition = Vector3.zero;
                        fx.transform.SetSiblingIndex(fx.transform.childCount - 2);
                        if (null != fx)
                            _appearFx = fx.GetComponent<RewardItemFX>();
                    }
                }
                break;
        }

        // Resets any held effect so that a reused cell does not show leftover frame, particle or
        // glow states before CheckAndPlayAni runs.
        if (null != _appearFx)
        {
            _appearFx.Reset();
        }
    }

    /// <summary>
    /// Call after a SetData overload. It shows the box markers, resets the effect, and then either
    /// scales the item in or finishes at once. In both paths the particle and glow effects play
    /// only for the Card type.
    /// </summary>
    public void CheckAndPlayAni()
    {
        // The markers come only from box data. After a RewardCommonData binding that follows an
        // earlier box binding, _boxData still holds the old box.
        if(_boxData != null)
        {
            if (null != _newIcon)
                _newIcon.gameObject.SetActive(_boxData.isNew);

            if (null != _changedIcon)
                _changedIcon.gameObject.SetActive(_boxData.isChanged);
        }

        if (null != _appearFx)
        {
            _appearFx.Reset();
            // The frame is shown only when the type is exactly Card. The other card types in the
            // switch keep their rank but skip this step.
            if (_goodsType == eGoodsType.Card)
            {
                _appearFx.ShowFrame(_rank);
            }
        }


        if (_scaleAni)
        {
            _isFinishedAppearAni = false;
            // Kills any tweens registered under this GameObject's instance id before the scale
            // restarts from zero.
            DOTween.Kill(gameObject.GetInstanceID());
            transform.localScale = new Vector3(0, 0, 0);
            // Stagger by list position. For example, index 2 delays both the sound and the scale
            // by 0.5 s.
            var delayTerm = _index * 0.25f;

            // An empty sequence used only as a timer to fire the rank sound after delayTerm.
            DOTween.Sequence().AppendCallback(() =>
            {
                MGSound.instance.playEff(GetSfxName());
            }).SetDelay(delayTerm);

            // The scale-in takes 0.25 s and starts 0.01 s after the sound. The completion callback
            // plays the card particle and glow, then marks the appear animation done.
            transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetDelay(delayTerm + 0.01f).OnComplete(() =>
            {
                if (_goodsType == eGoodsType.Card && null != _appearFx)
                {
                    _appearFx.ShowParticle(_rank);
                    _appearFx.ShowGlow(_rank);
                }
                _isFinishedAppearAni = true;                
            });

        }
        else
        {
            // Without the scale animation, the card effects fire at once and the item counts as
            // finished straight away.
            if (_goodsType == eGoodsType.Card && null != _appearFx)
            {
                _appearFx.ShowParticle(_rank);
                _appearFx.ShowGlow(_rank);
            }
            _isFinishedAppearAni = true;
        }

    }

    /// <summary>
    /// Returns false only while a scale-in started by CheckAndPlayAni is still running.
    /// </summary>
    public bool FinishedAppearAnimation()
    {
        return _isFinishedAppearAni;
    }

    /// <summary>
    /// Maps _rank to a reward sound. Ranks 2, 3 and 4 get the rare, hero and legend clips. Rank 0
    /// (non-card), cardRank_1 and any other value fall back to the normal clip.
    /// </summary>
    private string GetSfxName()
    {
        string sfx_name = "tws_sfx_lobby_reward_normal";
        switch (_rank)
        {
            case (int)eCardRank.cardRank_2:
                sfx_name = "tws_sfx_lobby_reward_rare";
                break;
            case (int)eCardRank.cardRank_3:
                sfx_name = "tws_sfx_lobby_reward_hero";
                break;
            case (int)eCardRank.cardRank_4:
                sfx_name = "tws_sfx_lobby_reward_legend";
                break;
        }

        return sfx_name;
    }
}
