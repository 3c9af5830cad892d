/*
 * Shows one shop offer, with its price, currency icon and item cells, and carries out the
 * purchase. Init must run first: it records the offer in this popup and in CvsShop and works out
 * finalPrice, which OnClickBuy later checks against the player's gold or jewels. Gold and jewel
 * purchases go through a server request; cash purchases go through MGPurchaser and block input
 * until the processing block is lifted. On success, both paths hand control back to
 * CvsShop.DoAfterByBasicProduct.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PopupShopItemInfo : Popup
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static PopupShopItemInfo instance;

    [Header("- 오브젝트 링크")]
    public GameObject _itemGroupObj;
    public UIShopCellEx _itemObj;
    public GameObject _stoneDObj;
    public GameObject _mailboxObj;
    public BoxInfoView _boxInfoViewObj;
    public GameObject _buyProcessingBlockObj;

    [Header("- 이미지 링크")]
    public Image _imgCurrencyIcon;

    [Header("- 텍스트 링크")]
    public Text _txtPrice;
    public Text _txtNum;

    [Header("- 버튼 링크")]
    public Button _btnBuy;
    public Button _btnGoMailbox;
    public Button _btnBoxinfoBack;

    private ShopInfo _shopInfo;

    /// <summary>
    /// Price that is shown and checked on purchase; for SEC_HOT it is the discounted price.
    /// </summary>
    private int finalPrice;

    public override void Awake()
    {
        base.Awake();

        instance = this;

        // Listeners are cleared before adding, so only one handler per button remains.
        if (_btnBuy != null) { _btnBuy.onClick.RemoveAllListeners(); _btnBuy.onClick.AddListener(() => { OnClickBuy(); }); }
        if (_btnGoMailbox != null) { _btnGoMailbox.onClick.RemoveAllListeners(); _btnGoMailbox.onClick.AddListener(() => { OnClickMailbox(); }); }
        if (_btnBoxinfoBack != null) { _btnBoxinfoBack.onClick.RemoveAllListeners(); _btnBoxinfoBack.onClick.AddListener(() => { OnClickBoxinfoBack(); }); }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        _boxInfoViewObj.gameObject.SetActive(false);
        // Each time the popup opens, the box info view is hidden and the purchase block is lifted,
        // re-enabling outside-touch close.
        SetBuyProcessingBlock(false);
    }

    /// <summary>
    /// sInfoList must be non-empty: its first entry is taken as the offer being bought and decides
    /// price and currency, while every entry gets its own item cell.
    /// </summary>
    public void Init(eShopType sType, List<ShopInfo> sInfoList)
    {
        CvsShop.instance._selectedShopType = sType;
        CvsShop.instance._PurchasedInfo = sInfoList[0];
        _shopInfo = sInfoList[0];

        _stoneDObj.gameObject.SetActive(false);
        _itemGroupObj.SetActive(false);
        _btnBuy.gameObject.SetActive(true);
        _mailboxObj.SetActive(false);
        _txtPrice.gameObject.SetActive(true);
        _txtPrice.transform.localPosition = new Vector3(30, 0, 0);

        finalPrice = (int)_shopInfo.Price;
        _txtPrice.text = finalPrice.ToString();
        
        if (sType == eShopType.SEC_HOT)
        {
            // The SEC_HOT discount is read from the first SEC_HOT entry in spec data. Price 1000
            // with Sale 2000 gives a discount of 1000 × 2000 × 0.0001 = 200 and a final price of
            // 800. Math.Round on a double rounds halves to even.
            float price = MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT][0].Price;
            var discountRate = price * MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT][0].Sale * 0.0001;
            var tobePrice = price - (float)Math.Round(discountRate);

            finalPrice = (int)tobePrice;
            _txtPrice.text = finalPrice.ToString();
        }

        _imgCurrencyIcon.gameObject.SetActive(true);
        if (sType == eShopType.SEC_STNDOUBLE)
        {
            _stoneDObj.gameObject.SetActive(true);
            _imgCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.reward_jewel00);
            _imgCurrencyIcon.SetNativeSize();

            _txtNum.text = _shopInfo.ItemCnt.ToString();
        }
        else
        {
            _itemGroupObj.SetActive(true);

            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // loop removes the previous offer's cells.
            for (int i = 0; i < _itemGroupObj.transform.childCount; i++)
            {
                Destroy(_itemGroupObj.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < sInfoList.Count; i++)
            {
                UIShopCellEx _go = Instantiate(_itemObj);
                Transform _trans = _go.transform;
                _trans.SetParent(_itemGroupObj.transform);
                _trans.localScale = Vector3.one;

                _go.Init(sType, sInfoList[i]);
            }

            switch (sInfoList[0].PriceType)
            {
                case (int)ePriceType.GOLD:
                    _imgCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.reward_coin00);
                    _imgCurrencyIcon.SetNativeSize();
                    break;

                case (int)ePriceType.JEWEL:
                    _imgCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.reward_jewel00);
                    _imgCurrencyIcon.SetNativeSize();
                    break;
                case (int)ePriceType.ADS:
                    _imgCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_ads_01);
                    _imgCurrencyIcon.SetNativeSize();
                    break;

                // Cash offers hide the currency icon, centre the text and show the store-localized
                // price when MGPurchaser has one for the product name; otherwise the number set
                // above stays.
                case (int)ePriceType.CASH:
                    _txtPrice.transform.localPosition = new Vector3(0, 0, 0);
                    _imgCurrencyIcon.gameObject.SetActive(false);
                    // "무료" 또는 "가격 텍스트"를 출력해야 함
                    if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(_shopInfo.Name)) {
                        _txtPrice.text = MGPurchaser.instance.localizedPriceNameDic[_shopInfo.Name];
                    }
                    break;
            }
        }
    }

    public void ShowMailBtn()
    {
        _btnBuy.gameObject.SetActive(false);
        _mailboxObj.SetActive(true);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// 구매 처리
    /// </summary>
    void OnClickBuy()
    {
        // Gold and jewel offers that the player can afford fall through to the server buy request
        // below. Cash starts a store purchase and returns, and any other price type returns
        // without doing anything.
        switch (_shopInfo.PriceType)
        {
            case (int)ePriceType.JEWEL:
                // If the player cannot afford it, the popup closes, shows a shortage alert and
                // scrolls the shop to the matching currency section instead of buying.
                if (finalPrice > MNUserData.instance.jewel)
                {
                    OnClose();
                    int specIdx = 112;
                    MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(specIdx), MNUI.AlertMessageColorTypeNormal);
                    
                    CvsShop.instance.AutoSectionFocus(eGoodsType.Jewel);
                    return;
                }

                // For item type 5 the item index is stored in PopupRewardCommon.boxIndex before
                // the request is sent.
                if (_shopInfo.ItemType.Equals(5))
                {
                    PopupRewardCommon.boxIndex = _shopInfo.ItemIdx;
                }

                break;

            case (int)ePriceType.GOLD: //  골드 재화가 부족한지 체크
                if (finalPrice > MNUserData.instance.gold)
                {
                    OnClose();
                    int specIdx = 110;
                    MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(specIdx), MNUI.AlertMessageColorTypeNormal);
                    
                    CvsShop.instance.AutoSectionFocus(eGoodsType.Gold);
                    return;
                }
                break;

            case (int)ePriceType.CASH:
                Debug.LogWarning("======== 캐시캐시캐시 버튼 클릭 : " + _shopInfo.Name);
                // The block stays up until something calls SetBuyProcessingBlock(false), or until
                // the popup is enabled again.
                SetBuyProcessingBlock(true);
                MGPurchaser.instance.BuyProduct(_shopInfo.Name, _shopInfo.PdtType, _shopInfo.Idx, CvsShop.instance.DoAfterByBasicProduct);
                return;

            default:
                return;
        }

        //결제처리
        MNNetwork.instance.Protocol_game_buy_product_Req(_shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx,
            () => {
                CvsShop.instance.DoAfterByBasicProduct();
            }
        );
        // The request is only queued by the call above; this sends it.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    void OnClickMailbox()
    {
        OnClose();

        // The mailbox list is requested first, and PopupMailbox is initialised in the response
        // callback, after the mailbox canvas has been activated below.
        MNNetwork.instance.Protocol_message_list_Req(() => { PopupMailbox.instance.Init(); });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();

        MNUI.instance.OnActiveCanvas(eCanavs.PopupMailbox);
    }

    void OnClickBoxinfoBack()
    {
        _boxInfoViewObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// While a purchase is processing, _rtOutTouchClose is cleared; otherwise it is set back to
    /// _rtPopup.
    /// </summary>
    public void SetBuyProcessingBlock(bool onOff)
    {
        _buyProcessingBlockObj.SetActive(onOff);

        if (onOff == true)
        {
            _rtOutTouchClose = null;
        }
        else
        {
            _rtOutTouchClose = _rtPopup;
        }
    }
}
