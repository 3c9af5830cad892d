/*
 * Drives one day cell of the daily bonus list. Init fills the count text and icon from a
 * SpecDailyBonus. It then marks the cell claimed, claimable or neither by comparing its Day with
 * the user's current daily day and state. When the cell is today's and unclaimed, OnClick requests
 * the reward and sends the first packet of the protocol queue. The callback then tells
 * PopupDailyBonus, switches the cell to its claimed look and hides the top bar badge. Card rewards
 * appear as an instantiated deck card that opens the card info popup, and tapping the icon of a
 * type 5 reward opens the episode box info popup with the bonus Idx.
 */
using System;
using DG;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class UIDailyBonusCell : ButtonBase
{
    // Unity Event
    public override void Awake()
    {
        // Base setup runs first. The Button is then fetched from the icon image's own GameObject,
        // so the icon object must carry a Button component or the listener line throws.
        base.Awake();

        //=> Event 등록
         _btnIcon = _imgIcon.gameObject.GetComponent<Button>();
         _btnIcon.onClick.AddListener(
             () => 
             {
                 OnClickIconImg();
             });
    }

    public void Init(SpecDailyBonus dailyBonusInfo)
    {
        _bonusInfo = dailyBonusInfo;
        name = string.Format("day_{0}", dailyBonusInfo.Day);

        _txtDay.text = dailyBonusInfo.Day.ToString();

        switch ((eShopItmType) dailyBonusInfo.Type)
        {
            case eShopItmType.Gold:
            case eShopItmType.Jewel:
            case eShopItmType.Energy:
                _txtCnt.text = string.Format("+{0}", dailyBonusInfo.Cnt);
                // Currency sprites are taken from consecutive SpriteName values starting at 144:
                // ImgIdx 1 loads value 144 and ImgIdx 3 loads 146. SetNativeSize then sizes the
                // image to that sprite.
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)(144 + (dailyBonusInfo.ImgIdx - 1)));
                _imgIcon.SetNativeSize();
                break;

            case eShopItmType.Card:
                // Card rewards hide the icon image and show a deck card under _cardObj instead.
                // Cards and boxes use an x prefix on the count, while currencies use +.
                CreateHardCardBonus(dailyBonusInfo.Idx);
                _txtCnt.text = string.Format("x{0}", dailyBonusInfo.Cnt);

                break;

            case eShopItmType.Box:
                SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(dailyBonusInfo.Idx);
                // Box art is drawn at 0.35 scale and moved 10 units right and up. SetNativeSize
                // changes only the rect size, so this scale is kept.
                _imgIcon.transform.localScale = new Vector3(0.35f, 0.35f, 1);
                _imgIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(specBoxInfo.BoxImg);
                _imgIcon.transform.localPosition = new Vector3(10.0f, 10.0f, 0);
                _imgIcon.SetNativeSize();
                _txtCnt.text = string.Format("x{0}", dailyBonusInfo.Cnt);
                break;
        }

        // Claimed and available visuals are reset to their defaults before the checks, so a
        // repeated Init does not keep the previous look. Any day before the user's current day
        // counts as already claimed.
        _claimedObj.SetActive(false);

        //보상을 이미 수령했을 경우
        if (_bonusInfo.Day < MNUserData.instance.userDailyInfo.day)
        {
            _claimedObj.SetActive(true);
        }

        // 오늘 수령할 수 있을 경우
        _todayAvailableObj.SetActive(false);
        _imgAvailableBg.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_dbonus_00);
        _imgAvailableTag.sprite = ResourceLoader.LoadSprite(SpriteName.img_tag_dbonus_00);

        if (_bonusInfo.Day == MNUserData.instance.userDailyInfo.day)
        {
            // 수령하지 않았다.
            if (MNUserData.instance.userDailyInfo.state == 0)
            {
                // As last sibling the clickable button is drawn above the cell's other children
                // and is hit first by UI raycasts.
                _clickableBtnObj.transform.SetAsLastSibling();

                _todayAvailableObj.SetActive(true);
                _imgAvailableBg.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_dbonus_01);
                _imgAvailableTag.sprite = ResourceLoader.LoadSprite(SpriteName.img_tag_dbonus_01);

                // Both tweens loop forever (-1). The glow yoyos between its starting scale and
                // 0.825 every 1.5 s. It also turns 180 degrees every 2 s, each loop adding to the
                // last rotation.
                _availableGlowObj.transform.DOScale(new Vector3(0.825f, 0.825f, 2.0f), 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Flash);
                _availableGlowObj.transform.DORotate(new Vector3(0, 0, 180.0f), 2.0f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Flash);
            }
            // 수령했다.
            else
            {
                _claimedObj.SetActive(true);
            }
        }
    }

    private void CreateHardCardBonus(int itemIdx)
    {
        _imgIcon.gameObject.SetActive(false);

        GameObject objCard = Instantiate(_cardPrefab);
        Transform transCard = objCard.transform;
        UIDeckCard deckCard = objCard.GetComponent<UIDeckCard>();

        transCard.SetParent(_cardObj.transform);
        transCard.localScale = new Vector3(1.3f, 1.3f, 1.0f);
        transCard.localPosition = new Vector3(0, 70, 0);
        objCard.SetActive(true);

        UserCardData info = MNUserData.instance.GetUserCardData(itemIdx);
        CardBasic data = MNSpecData.instance.GetCardData(itemIdx);
        deckCard.Init(data, () => clickCard(), true, false);
        _deckCard = deckCard;
    }

    private void clickCard()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        // Reads the card data of _deckCard, which is only set by CreateHardCardBonus, so this path
        // needs a card reward cell.
        PopupCardInfo.instance.Init(_deckCard._cardData, eInGameType.Adventure, false, null, null);
    }

    private void OnClickIconImg()
    {
        // Only a Type equal to 5 reacts to an icon tap; every other type ignores it.
        if ( _bonusInfo.Type.Equals(5) )
        {
            PopupEpisodeRewardBoxInfo.boxIndex = _bonusInfo.Idx;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
        }
    }

    public override void OnClick()
    {
        // The icon's world position is given to all three goods setters, whatever the reward type
        // is.
        MNNetwork.instance.SetGoodsGoldPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imgIcon.transform.position);

        // Only today's cell with state 0 sends a request. The callback passes Day - 1, so Day 1 is
        // reported as 0, and then applies the same claimed look that Init gives.
        if (MNUserData.instance.userDailyInfo.day == _bonusInfo.Day && MNUserData.instance.userDailyInfo.state == 0)
        {
            MNNetwork.instance.Protocol_reward_daily_bonus_Req(_bonusInfo.Type, () =>
            {
                PopupDailyBonus.instance.DoAfterByBonusReceive((_bonusInfo.Day - 1));
                _todayAvailableObj.SetActive(false);
                _imgAvailableBg.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_dbonus_00);
                _imgAvailableTag.sprite = ResourceLoader.LoadSprite(SpriteName.img_tag_dbonus_00);
                _claimedObj.SetActive(true);

                CvsTopBar.instance.badgeDailyBonus.SetActive(false);
            }
            );

            // The cell's visuals change only inside the callback, after this send.
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }
}
