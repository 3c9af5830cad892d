/*
 * Displays one regular shop product and handles its purchase. Init stores the ShopInfo and makes
 * this cell CvsShop's purchased-cell reference. SetProduct then sets the price display by price
 * type (gold, jewel, rewarded ad or cash) and the icon or card preview by item type, then applies
 * sold-out and ad-count state. OnClickBuy buys through the path for the price type; every path
 * passes CvsShop.DoAfterByBasicProduct as its completion. Update keeps an ad product's buy button
 * disabled until a rewarded ad is loaded.
 */
using System;
using System.Text;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class UIShopCell : MonoBehaviour
{
    private void Awake()
    {
        _sb = new StringBuilder();
        _btnBuy.onClick.RemoveAllListeners();
        _btnBuy.onClick.AddListener(() =>
        {
            OnClickBuy();
        });

        // The icon image must carry a Button; tapping it opens box details for box products.
        _btnIcon = _imageIcon.gameObject.GetComponent<Button>();
        _btnIcon.onClick.AddListener(() =>
        {
            OnClickIconImg();
        });
    }

	public void Init(ShopInfo sInfo)
	{
        this.gameObject.SetActive(true);

        // The cell registers itself here on Init and again on each buy, so CvsShop refers to the
        // most recently initialised or clicked cell.
        CvsShop.instance._PurchasedCellInfo = this;
        _shopInfo = sInfo;
        _eItemType = (eShopItmType)_shopInfo.ItemType;
        _ePriceType = (ePriceType)_shopInfo.PriceType;

		SetProduct();
	}

    private void SetProduct()
    {
        _txtTitle.transform.localPosition = new Vector3(00f, 160f,0);
        _txtTitle.text = MNSpecData.instance.GetText(_shopInfo.Name);
        _txtCnt.text = Util.GetThousandCommaText(Convert.ToInt32(_shopInfo.ItemCnt));

        _imageIcon.gameObject.SetActive(true);
        _itemCntObj.gameObject.SetActive(true);
        _goldTypeObj.SetActive(false);
        jewelTypeObj.SetActive(false);
        adsTypeObj.SetActive(false);
        _txtPrice.gameObject.SetActive(true);

        // Gold, jewel and ad prices sit 30 units right to leave room for the currency icon. Cash
        // prices are re-centred to x = 0 below.
        _txtPrice.transform.localPosition = new Vector3(30, 3, 0);
        _txtPrice.text = _shopInfo.Price.ToString();
        if (_ePriceType == ePriceType.GOLD)
        {
            _goldTypeObj.SetActive(true);
        }
        else if (_ePriceType == ePriceType.JEWEL)
        {
            jewelTypeObj.SetActive(true);
        }
        else if (_ePriceType == ePriceType.ADS)
        {
            adsTypeObj.SetActive(true);
            // Ad products hide the price text. Their buy button starts enabled only if a rewarded
            // ad is already loaded, and Update polls until one is.
            _txtPrice.gameObject.SetActive(false);

            if (AdNetworkManager.instance.IsRwdAdLoaded())
            {
                _bLoadedAds = true;
                _btnBuy.interactable = true;
            }
            else
            {
                _bLoadedAds = false;
                _btnBuy.interactable = false;
            }
        }
        else if(_ePriceType == ePriceType.CASH)
        {
            _txtPrice.transform.localPosition = new Vector3(0, 3, 0);

            // The cash price shows the store's localized string when one is known for the product
            // name. Otherwise it falls back to the raw Price.
            if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(_shopInfo.Name))
			{
                _txtPrice.text = MGPurchaser.instance.localizedPriceNameDic[_shopInfo.Name];
			}
        }

        _imageIcon.transform.localPosition = new Vector3(0, 50f, 0f);
        _imageIcon.transform.localScale = new Vector3(1f, 1f, 1f);
        
        switch ((eShopItmType)_shopInfo.ItemType)
        {
            case eShopItmType.Gold:
                {
                    // The sprite name is built from the item's image index. ImgIdx 3 gives
                    // "shop_coin_03". Enum.Parse throws if SpriteName has no such member.
                    _imageIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_coin_0" + _shopInfo.ImgIdx));
                    _imageIcon.SetNativeSize();
                }
                break;
            case eShopItmType.Jewel:
                {
                    _imageIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_jewel_0" + _shopInfo.ImgIdx));
                    _imageIcon.SetNativeSize();
                }
                break;
            case eShopItmType.Energy:
            {                
                _imageIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_energy_0" + _shopInfo.ImgIdx));
	            _imageIcon.SetNativeSize();
            }
            break;
            case eShopItmType.Card:
            {
                CreateHardCardBonus(_shopInfo.ItemIdx);
            }
            break;
            case eShopItmType.Box:
            {
                _itemCntObj.gameObject.SetActive(false);

                SpecBoxInfo spBoxInfo = MNSpecData.instance.GetSpecBoxInfo(_shopInfo.ItemIdx);
                _imageIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                _imageIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(spBoxInfo.BoxImg);
                _imageIcon.transform.localPosition = new Vector3(15f, 45f, 0f);
                _imageIcon.SetNativeSize();

                // A loop count of -1 makes the yoyo pulse repeat forever while the cell exists.
                _imageIcon.transform.DOScale(new Vector3(0.825f, 0.825f, 1), 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Flash);
                _txtTitle.text = MNSpecData.instance.GetText("box_" + _shopInfo.ItemIdx);
            }
	            break;           
		}

        _soldoutObj.SetActive(false);

        RefreshAdsCount();
    }

    /// <summary>
    /// Reads the remaining ad count for this product and shows it as "remaining/FixMaxCnt", so 2
    /// left of 5 reads "2/5".
    /// </summary>
    public void RefreshAdsCount()
    {
        if (MNSpecData.instance._adsPdtCntDic.ContainsKey(_shopInfo.Idx))
        {
            _sb.Remove(0, _sb.Length);
            _sb.AppendFormat("{0}/{1}", MNSpecData.instance._adsPdtCntDic[_shopInfo.Idx], _shopInfo.FixMaxCnt);
            _txtAdsCnt.text = _sb.ToString();
            // The product is shown sold out when no ad views remain, or when MaxCnt is 0
            // regardless of ad count.
            if (MNSpecData.instance._adsPdtCntDic[_shopInfo.Idx] == 0)
            {
                _soldoutObj.SetActive(true);
            }
        }

        if (_shopInfo.MaxCnt == 0)
        {
            _soldoutObj.SetActive(true);
        }
    }

	/// <summary>
	/// Swaps the icon for a card preview of the item. Unlike the goblin shop cell, it does not
	/// remove earlier previews under _cardObj first.
	/// </summary>
	private void CreateHardCardBonus(int itemIdx)
    {
        _imageIcon.gameObject.SetActive(false);
        _itemCntObj.gameObject.SetActive(false);

        GameObject goDeckCard = Instantiate(_cardPrefab);
        Transform deckCardTr = goDeckCard.transform;
        UIDeckCard deckCard = goDeckCard.GetComponent<UIDeckCard>();

        deckCardTr.SetParent(_cardObj.transform);
        deckCardTr.localScale = new Vector3(1.2f, 1.2f, 1f);
        deckCardTr.localPosition = new Vector3(0, 70f, 0f);

        goDeckCard.SetActive(true);

        UserCardData _userCardData = MNUserData.instance.GetUserCardData(itemIdx);
        CardBasic card_basic = MNSpecData.instance.GetCardData(itemIdx);

        if (_userCardData != null)
        {
            deckCard.Init(_userCardData, clickCard, true, true, false, false, false);
        }
        else
        {
            deckCard.Init(card_basic, clickCard, true, false);
        }

        _txtTitle.text = MNSpecData.instance.GetText(card_basic.eCard.ToString());

        _deckCard = deckCard;
    }

    private void clickCard()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        PopupCardInfo.instance.Init(_deckCard._cardData, eInGameType.Adventure);
    }

	public void OnClickBuy()
	{
        PopupEpisodeRewardBoxInfo.boxIndex = _shopInfo.ItemIdx;

        // The icon's world position is handed to the network layer for all three goods types,
        // whichever one the product grants.
        MNNetwork.instance.SetGoodsGoldPos(_imageIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imageIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imageIcon.transform.position);
        CvsShop.instance._PurchasedCellInfo = this;

        switch (_ePriceType)
        {
            case ePriceType.ADS:
                {
                    // For ad products the buy request is sent only from the reward-ad callback,
                    // after the ad has been shown.
                    AdNetworkManager.instance.ShowRewardAd("ShopADSPdt_" + _shopInfo.ItemIdx
                        , _shopInfo.ItemCnt
                       , () =>
                    {
                        MNNetwork.instance.Protocol_game_buy_product_Req(_shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx, () =>
                        {
                            CvsShop.instance.DoAfterByBasicProduct();
                        });

                        MNNetwork.instance.SendFirstPacketInProtocolQueue();
                    });        
                }
                break;
            case ePriceType.CASH:
            {
                    Debug.LogWarning("======== 캐시캐시캐시 버튼 클릭");
                // Cash purchases go through the store purchaser rather than the game buy request,
                // with the same completion handler.
                MGPurchaser.instance.BuyProduct(_shopInfo.Name, _shopInfo.PdtType, _shopInfo.Idx, CvsShop.instance.DoAfterByBasicProduct);
            }
                break;
            case ePriceType.GOLD:
            case ePriceType.JEWEL:
            {
                MNNetwork.instance.Protocol_game_buy_product_Req(_shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx, () => 
                {
                    CvsShop.instance.DoAfterByBasicProduct();
                });

                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            break;
        }
	}

    private void OnClickIconImg()
    {
        if (_shopInfo.ItemType.Equals((int)eShopItmType.Box))
        {
            PopupEpisodeRewardBoxInfo.boxIndex = _shopInfo.ItemIdx;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
        }
    }

    /// <summary>
    /// Polling stops once _bLoadedAds becomes true, so after the first load the button stays
    /// enabled without further checks.
    /// </summary>
    private void Update()
    {
        if (_shopInfo != null && _ePriceType.Equals(ePriceType.ADS) &&
            !_bLoadedAds)
        {
            if (AdNetworkManager.instance.IsRwdAdLoaded())
            {
                _bLoadedAds = true;
            }
            else
            {
                _bLoadedAds = false;
            }

            if (_bLoadedAds)
            {
                _btnBuy.interactable = true;
            }
            else
            {
                _btnBuy.interactable = false;
            }
        }
    }
}
