/*
 * Shows one day of the daily login bonus and claims it. Init takes a SpecDailyBonus entry and
 * builds the icon by goods type: a currency sprite, a card thumbnail with a rank background, or a
 * box sprite. It then compares the entry's day with the user's current daily day and state, either
 * to mark the entry claimed or to highlight it with looping glow tweens. Clicking the cell sends
 * the claim request only for today's unclaimed entry, and its callback shows the reward through
 * DoAfterByBonusReceive and switches the cell to claimed. A box icon can also be tapped to open a
 * box info popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIDailyBonusCell : ButtonBase
{
    public Image _imgIcon;

    public Image _imgIconBG;
    public Button _btnIcon;

    public Text _txtDay;
    public Text _txtCnt;

    public GameObject _todayAvailableObj;
    public GameObject _todayEff1Obj;
    public GameObject _todayEff2Obj;
    public GameObject _availableGlowObj;
    public GameObject _claimedObj;


    public Image _cardReward;

    UserCardData _deckCard;
    /// <summary>
    /// Holds one height per day, indexed by Day - 1 in TodayEffOnOff.
    /// </summary>
    readonly int[] TodayEffResizeVal = { 266, 266, 266, 266, 266, 266, 266 };

    [HideInInspector]
    public SpecDailyBonus _bonusInfo;

    public override void Awake()
    {
        base.Awake();
        // Replaces the inspector reference with the Button on the icon's own object; this listener
        // feeds OnClickIconImg.
        _btnIcon = _imgIcon.gameObject.GetComponent<Button>();
        _btnIcon.onClick.AddListener(() =>
        {
            OnClickIconImg();
        });
    }

    public void Init(SpecDailyBonus dailyBonusInfo)
    {
        _bonusInfo = dailyBonusInfo;
        // The icon starts non-interactive, and only the box case turns icon taps back on.
        _btnIcon.interactable = false;
        _imgIcon.raycastTarget = false;

        // The object is renamed after its day, so day 3 becomes "day_3".
        this.gameObject.name = string.Format("day_{0}", dailyBonusInfo.Day);
        _txtDay.text = dailyBonusInfo.Day.ToString();

        eGoodsType goodsType = (eGoodsType)dailyBonusInfo.Type;

        switch (goodsType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
            case eGoodsType.ArenaTicket:
                {
                    _txtCnt.text = string.Format("+{0}", dailyBonusInfo.Cnt);
                    _imgIconBG.gameObject.SetActive(false);
                    _imgIcon.transform.localScale = Vector3.one;
                    // The count is passed along with the type, so the currency sprite can depend
                    // on the amount.
                    _imgIcon.sprite = ResourceLoader.LoadCurrencySprite(goodsType, dailyBonusInfo.Cnt);
                    _imgIcon.transform.localPosition = Vector3.zero;
                    _imgIcon.SetNativeSize();
                    _imgIcon.raycastTarget = false;
                }
                break;

            case eGoodsType.Card:
                {
                    // A card reward gets a thumbnail and a rank background, plus a UserCardData
                    // that clickCard uses.
                    CreateHardCardBonus(dailyBonusInfo.Idx);
                    _txtCnt.text = string.Format("x{0}", dailyBonusInfo.Cnt);
                    _imgIcon.raycastTarget = false;
                }
                break;

            case eGoodsType.Box:
                {
                    _imgIconBG.gameObject.SetActive(false);

                    var boxData = MNSpecData.instance.GetSpecBoxInfo(dailyBonusInfo.Idx);

                    // The box sprite is scaled to 0.54 and offset within the cell; SetNativeSize
                    // then applies the sprite's own pixel size.
                    _imgIcon.transform.localScale = new Vector3(0.54f, 0.54f, 1f);
                    _imgIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxData.BoxImg);
                    _imgIcon.transform.localPosition = new Vector3(5f, 20f, 0f);
                    _imgIcon.SetNativeSize();
                    // Only box rewards make the icon clickable, which lets OnClickIconImg open the
                    // box contents.
                    _btnIcon.interactable = true;
                    _imgIcon.raycastTarget = true;

                    _txtCnt.text = string.Format("x{0}", dailyBonusInfo.Cnt);
                }
                break;

        }

        //오늘 수령하지 않으 보상을 이전과 동일하게 비활성화 시키기 위해서.
        _claimedObj.SetActive(_bonusInfo.Day < MNUserData.instance.userDailyInfo.day);

        TodayEffOnOff(false);
        // For today's entry, state 0 means unclaimed, so the highlight is shown and icon taps are
        // turned off, leaving claiming to OnClick; any other state marks the entry claimed.
        if (_bonusInfo.Day == MNUserData.instance.userDailyInfo.day)
        {
            if (MNUserData.instance.userDailyInfo.state == 0)
            {
                _btnIcon.interactable = false;
                _imgIcon.raycastTarget = false;
                TodayEffOnOff(true);

                // A loop count of -1 repeats forever, so the glow keeps pulsing in scale and
                // spinning until the tweens are killed.
                _availableGlowObj.transform.DOScale(new Vector3(0.825f, 0.825f, 2.0f), 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Flash);
                _availableGlowObj.transform.DORotate(new Vector3(0, 0, 180), 2.0f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Flash);
            }
            else
            {
                _claimedObj.SetActive(true);
            }
        }
    }

    void CreateHardCardBonus(int itemIdx)
    {
        _imgIcon.gameObject.SetActive(true);

        var cardItem = MNSpecData.instance.GetCardData(itemIdx);

        _imgIcon.sprite = MNRes.instance.GetThumSprite(cardItem.eCard + "_s");
        _imgIcon.SetNativeSize();

        _imgIconBG.gameObject.SetActive(true);
        // Rank is 1-based, so rank 1 takes background 0.
        _imgIconBG.sprite = MNRes.instance.GetRateBgSmall(cardItem.rank - 1);

        // The card shown is built locally from spec data rather than taken from the user's
        // collection.
        UserCardData deckItem = new UserCardData();
        deckItem.card_idx = cardItem.index;
        deckItem.rank = cardItem.rank;
        deckItem.piece = -1;
        deckItem.race = (int)cardItem.race;

        _deckCard = deckItem;
    }

    void clickCard()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);
        PopupCardInfo.instance.Init(_deckCard, eInGameType.Adventure, false);
    }

    void OnClickIconImg()
    {
        // Only bonus type value 5 opens the popup, and other types do nothing here; the icon only
        // receives taps in the box case anyway.
        if (_bonusInfo.Type.Equals(5))
        {
            var popupBoxInfo = MNUI.instance.OnActiveCanvas(eCanavs.PopupBoxInfo).GetComponent<PopupBoxInfo>();
            if (null != popupBoxInfo)
            {
                SpecBoxInfo _specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(_bonusInfo.Idx);
                if (_specBoxInfo != null)
                {
                    popupBoxInfo.SetData(_specBoxInfo);
                }
                else
                {
                    Debug.LogError("Can't find 'Daily bonus item' information by id = that invaild popup opened." + _bonusInfo.Idx);
                }
            }
            else
            {
                Debug.LogError("Can't find component as Daily bonus item.");
            }
        }
    }

    public override void OnClick()
    {
        // The icon position is passed for gold, jewel and energy alike, whatever this entry's
        // type.
        MNNetwork.instance.SetGoodsGoldPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imgIcon.transform.position);

        // A claim is sent only for today's entry while it is unclaimed, so clicks on other cells
        // are ignored.
        if (MNUserData.instance.userDailyInfo.day == _bonusInfo.Day && MNUserData.instance.userDailyInfo.state == 0)
        {
            // The callback runs after the response arrives: it shows the reward, removes the
            // highlight, marks the cell claimed and hides the top-bar daily badge.
            MNNetwork.instance.Protocol_reward_daily_bonus_Req(_bonusInfo.Type, _bonusInfo.Idx, () =>
            {
                DoAfterByBonusReceive();
                TodayEffOnOff(false);
                _claimedObj.SetActive(true);

                CvsTopBar.instance.badgeDailyBonus.SetActive(false);
            });
            // The request is only queued by the call above; this call sends the first queued
            // packet.
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    void TodayEffOnOff(bool bOnOff = false)
    {
        _todayAvailableObj.SetActive(bOnOff);
        if (bOnOff)
        {
            var panelDT1 = _todayEff1Obj.transform.GetComponent<RectTransform>();
            var panelDT2 = _todayEff2Obj.transform.GetComponent<RectTransform>();
            // Both effect panels keep their width and take the day's height from
            // TodayEffResizeVal, with day 1 using index 0.
            panelDT1.sizeDelta = panelDT2.sizeDelta = new Vector2(panelDT1.sizeDelta.x, TodayEffResizeVal[_bonusInfo.Day - 1]);
        }
    }

    /// <summary>
    /// How the reward is shown depends on the goods type. Currencies and cards open the common
    /// reward popup with the entry's count, and cards also pass the item index. Boxes are opened
    /// with the spec data's cached goods and added-card info.
    /// </summary>
    public void DoAfterByBonusReceive()
    {
        eGoodsType goodsType = (eGoodsType)_bonusInfo.Type;

        switch (goodsType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
            case eGoodsType.ArenaTicket:
                {
                    var popReward = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
                    if (popReward != null)
                    {
                        var rewardData = new RewardCommonData();
                        rewardData.ItemTypeIdx = (eGoodsType)_bonusInfo.Type;
                        rewardData.Count = _bonusInfo.Cnt;

                        popReward.SetExplicitReward(new System.Collections.Generic.List<RewardCommonData>() { rewardData });
                    }
                }
                break;

            case eGoodsType.Box:
                {
                    MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshGoodsCardInfo.goodsDt, MNSpecData.instance._refreshGoodsCardInfo.add_card, _bonusInfo.Idx);
                }
                break;

            case eGoodsType.Card:
                {
                    //데일리 보상 튜토리얼
                    if(TutorialManager.instance != null)
                    {
                        TutorialManager.instance.EndDailyTuto();
                    }

                    var popReward = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
                    if (popReward != null)
                    {
                        var rewardData = new RewardCommonData();
                        rewardData.ItemTypeIdx = (eGoodsType)_bonusInfo.Type;
                        rewardData.ItemIdx = _bonusInfo.Idx;
                        rewardData.Count = _bonusInfo.Cnt;

                        popReward.SetExplicitReward(new System.Collections.Generic.List<RewardCommonData>() { rewardData });
                    }
                }
                break;
        }
    }
}
