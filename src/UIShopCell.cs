/*
 * Shows one purchasable shop product and handles its purchase. Init stores the ShopInfo and
 * derives the item and price types. SetProduct then fills in the title, count, icon and price, and
 * ends by calling RefreshAdsCount and SetSoldout to set the ad counter and the sold-out overlay.
 * Init then tints the background and sold-out overlay for the shop section. While an ad-priced
 * product is shown, Update polls whether a rewarded ad is loaded and enables the button to match.
 * A click either plays a rewarded ad and then sends a buy request whose callback refreshes this
 * cell, or opens the item info popup for this product.
 */
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class UIShopCell : MonoBehaviour
{
	private static StringBuilder _stringBuilder = new StringBuilder();

	public Image	_imageBackground;	
	public Image	_imageIcon;
	public Text		_txtTitle;
	public Text		_txtCnt;	
	
	public Image	_imageCurrencyIcon;	// 재화 이미지 (골드, 젬)
	public Text		_txtPrice;			// 상품 가격
	public Text		_txtAdsCnt;

	/// <summary>
	/// Cached in Awake; SetProduct reads its sizeDelta only for the cash-price log line.
	/// </summary>
	RectTransform	_rctPriceTrm;

	/// <summary>
	/// Price text position captured in Awake. SetProduct restores it on every call, so the 22-unit
	/// left shift for cash prices does not build up when a cell is shown again.
	/// </summary>
	Vector3			_originalPricePos;

    /// <summary>
    /// Parent of the card preview made by CreateHardCardBonus; SetSoldout hides it when a card
    /// product is sold out.
    /// </summary>
    [SerializeField]
    private Transform _playerCardRoot;
    public GameObject _cardPrefab;

    #region CardBonusItem
    /// <summary>
    /// Created on the first card product and reused by later SetProduct calls instead of being
    /// instantiated again.
    /// </summary>
    UIDeckCard				_deckCard = null;
    #endregion

    [HideInInspector]
	public ShopInfo			_shopInfo;

    /// <summary>
    /// Derived from the ShopInfo in Init; Update, SetSoldout and OnClickBtn branch on these values.
    /// </summary>
    eShopType				_eShopType;
	eGoodsType				_eItemType;
	ePriceType				_ePriceType;

	
	[Header("--- 게임오브젝트 링크")]
	public GameObject		_adsObj;

	public GameObject		_soldoutObj;
	public Text				_txtSoldout;
	/// <summary>
	/// Taken from _soldoutObj in Awake; Init tints it with the same color as the background.
	/// </summary>
	Image					_imageSoldoutBack;

	public GameObject		_adsRemainTimeObj;
	public Text				_txtAdsRemainTime;

	public Button			_btnObj;

	/// <summary>
	/// Per-instance builder for the ad counter text; RefreshAdsCount clears it before each format.
	/// </summary>
	StringBuilder			_sb;


	void Awake()
	{
		_sb = new StringBuilder();

        _btnObj = gameObject.GetComponent<Button>();
        if (_btnObj != null)
        {
            // Clears listeners added from code before adding this one, so repeated setup leaves a
            // single OnClickBtn handler from this script.
            _btnObj.onClick.RemoveAllListeners();
            _btnObj.onClick.AddListener(() =>
            {
                OnClickBtn();
            });
        }

        // Captured before any SetProduct call moves the price text, so it holds the layout
        // position.
        _originalPricePos = _txtPrice.transform.localPosition;
        _rctPriceTrm = _txtPrice.GetComponent<RectTransform>();

		if(_soldoutObj != null)
		{
			_imageSoldoutBack = _soldoutObj.GetComponent<Image>();
		}
    }


	/// <summary>
	/// Becomes true once a rewarded ad is seen loaded, which stops the polling in Update;
	/// RefreshAdsCount resets it to false so polling starts again.
	/// </summary>
	bool		_bLoadedAds;

	

	void Update()
	{
		if(_shopInfo != null)
		{
			// A sold-out ad product shows a countdown that is refreshed every frame from the daily
			// expiry time.
			if(_shopInfo.MaxCnt == 0 && _ePriceType == ePriceType.ADS)
			{
				_txtAdsRemainTime.text = Util.GetReplaceTime2(MNUserData.instance._expire_time_daily);
			}			

			// Until an ad is reported loaded, the button stays non-interactable each frame; after
			// the first loaded frame the flag stops the check and the button stays interactable.
			if(_ePriceType.Equals(ePriceType.ADS) && _bLoadedAds == false)
			{
				if(AdNetworkManager.instance.IsRwdAdLoaded() == true)
				{
					_bLoadedAds = true;
				}
				else
				{
					_bLoadedAds = false;
				}

				if(_bLoadedAds == true)
				{
					_btnObj.interactable = true;
				}
				else
				{
					_btnObj.interactable = false;
				}
			}
		}
	}


	/// <summary>
	/// Expects a non-null sInfo, because the GameObject is renamed after the product before
	/// anything else runs. Awake must already have run, since the section colors write to
	/// _imageSoldoutBack.
	/// </summary>
	public void Init(eShopType sType, ShopInfo sInfo)
	{
		gameObject.SetActive(true);
		gameObject.name = sInfo.Name;

		_shopInfo = sInfo;

		_eShopType = sType;
		_eItemType = (eGoodsType)_shopInfo.ItemType;
		_ePriceType = (ePriceType)_shopInfo.PriceType;

		SetProduct();
		
		if(sType == eShopType.SEC_DAILY)
		{
			_imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.ShopDaily);
			_txtSoldout.color = new Color32(25, 176, 155, 255);
		}
		else if(sType == eShopType.SEC_BOX)
		{
			int boxIdx = sInfo.ItemIdx;

			switch(boxIdx)
			{
				// Box indices 101 to 105 each pick a tier color; any other index keeps whatever
				// background color the cell already had.
				case 101 : _imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.BoxIron); break;
				case 102 : _imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.Normal); break;
				case 103 : _imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.Rare); break;
				case 104 : _imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.Hero); break;
				case 105 : _imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.Legend); break;
			}

			_txtSoldout.color = MNColor.instance.GetColor(ColorType.ShopHot);
		}
		else if(sType == eShopType.SEC_JEWEL)
		{
			_imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.ShopJewel);
			_txtSoldout.color = new Color32(21,205,255, 255);
		}
		else if(sType == eShopType.SEC_GOLD)
		{
			_imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.ShopGold);				
			_txtSoldout.color = new Color32(244,195,4, 255);
		}
		else if(sType == eShopType.SEC_ENERGY)
		{
			_imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.ShopEnergy);
			_txtSoldout.color = new Color32(66, 217, 11, 255);
		}
		else if(sType == eShopType.SEC_ARENATICKET)
		{
			_imageBackground.color = _imageSoldoutBack.color = MNColor.instance.GetColor(ColorType.ShopArenaTicket);
			_txtSoldout.color = new Color32(243, 112, 32, 255);
		}
	}

	/// <summary>
	/// The title and count both start as the item count with thousands separators; the card and box
	/// branches then replace the title. The price position and currency icon are reset first, so an
	/// earlier cash layout does not remain.
	/// </summary>
	void SetProduct()
	{		
		_txtTitle.text = Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));
		_txtCnt.text = Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));

		_imageIcon.gameObject.SetActive(true);
		_txtPrice.gameObject.SetActive(true);
		_txtPrice.text = _shopInfo.Price.ToString();

		_txtPrice.transform.localPosition = _originalPricePos;
		_imageCurrencyIcon.gameObject.SetActive(true);

		//재화 아이콘
		switch(_ePriceType)
		{
			case ePriceType.GOLD :
				_imageCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.reward_coin00);
				_imageCurrencyIcon.SetNativeSize();
				break;
			case ePriceType.JEWEL :
				_imageCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.reward_jewel00);
				_imageCurrencyIcon.SetNativeSize();
				break;
			case ePriceType.ADS :
				_imageCurrencyIcon.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_ads_01);
				_imageCurrencyIcon.SetNativeSize();
				// The ad icon is scaled to 0.55 after native sizing.
				_imageCurrencyIcon.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
				break;
			case ePriceType.CASH:
				Debug.LogWarning($"캐시아이템 {_shopInfo.Name}:{_rctPriceTrm.sizeDelta}");
				// With the currency icon hidden, the price moves 22 units left. The store's
				// localized price replaces the numeric Price only when the purchaser has an entry
				// under the product name.
				_txtPrice.transform.localPosition = new Vector3(_originalPricePos.x-22.0f, _originalPricePos.y, _originalPricePos.z);
				_imageCurrencyIcon.gameObject.SetActive(false);
				if(MGPurchaser.instance.localizedPriceNameDic.ContainsKey(_shopInfo.Name) == true)
				{
					_txtPrice.text = MGPurchaser.instance.localizedPriceNameDic[_shopInfo.Name];
				}
				break;
		}
				

		eGoodsType type = (eGoodsType)_shopInfo.ItemType;

		switch (type)
		{
			case eGoodsType.Gold :
			case eGoodsType.Jewel :
			case eGoodsType.Energy:
			case eGoodsType.WSDouble:
			case eGoodsType.WS:
			case eGoodsType.StarWS:
            case eGoodsType.ArenaTicket:
                // The currency sprite is chosen from both the type and the amount.
                _imageIcon.sprite = ResourceLoader.LoadCurrencySprite((eGoodsType)_shopInfo.ItemType, _shopInfo.ItemCnt);
				_imageIcon.SetNativeSize();				
                break;
			case eGoodsType.Card :
                // Card products replace the icon with a card preview.
                CreateHardCardBonus(_shopInfo.ItemIdx);                
			break;
			case eGoodsType.Box :
				SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(_shopInfo.ItemIdx);
				if (boxInfo != null)
					{
						_imageIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
						_imageIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);
						_imageIcon.transform.localPosition = new Vector3(9.0f, 10.0f, 0.0f);
						_txtTitle.text = MNSpecData.instance.GetText($"newbox_{boxInfo.BoxIdx}");
					}
					else
					{
						// If the box is missing from the spec data, only an error is logged and
						// the icon keeps its earlier sprite.
						Debug.LogError("Can't find item information by id = " + _shopInfo.ItemIdx);
					}
				break;			
        }
        RefreshAdsCount();

        // This runs after RefreshAdsCount, so a nonzero MaxCnt hides the overlay even when the ad
        // count has reached 0.
        SetSoldout();
	}


	/// <summary>
	/// A product listed in _adsPdtCntDic shows "remaining/FixMaxCnt" in place of its price, for
	/// example 2 and 5 give "2/5". A count of 0 turns on the sold-out overlay. Products not listed
	/// only have the ad marker hidden. Returns early if Init has not set a product.
	/// </summary>
	public void RefreshAdsCount()
	{
		if (_shopInfo == null)
			return;

        _adsObj.SetActive(false);
        // 광고 버튼 표기
        if (MNSpecData.instance._adsPdtCntDic.ContainsKey(_shopInfo.Idx))
        {
			_bLoadedAds = false;
            _adsObj.SetActive(true);
			_txtPrice.gameObject.SetActive(false);
			_txtAdsCnt.gameObject.SetActive(true);
			_sb.Remove(0, _sb.Length);
			_sb.AppendFormat("{0}/{1}", MNSpecData.instance._adsPdtCntDic[_shopInfo.Idx], _shopInfo.FixMaxCnt);
			_txtAdsCnt.text = _sb.ToString();

            if (MNSpecData.instance._adsPdtCntDic[_shopInfo.Idx] == 0)
                _soldoutObj.SetActive(true);
        }

    }

	public void SetSoldout()
	{
		if(_eShopType == eShopType.SEC_DAILY)
		{
			Debug.LogWarning($"_shopInfo : {_shopInfo.MaxCnt}");
		}

		// MaxCnt 0 means sold out. The Button component itself is disabled, not just made
		// non-interactable. The else branch does not show the card preview again;
		// CreateHardCardBonus turns it back on at the next SetProduct.
		if(_shopInfo.MaxCnt == 0)
		{
			_soldoutObj.SetActive(true);
			_btnObj.enabled = false;

			if(_eItemType == eGoodsType.Card)
			{
				_playerCardRoot.gameObject.SetActive(false);
			}

			if(_ePriceType == ePriceType.ADS)
			{
				_adsRemainTimeObj.SetActive(true);
            }
        }
		else
		{
			_soldoutObj.SetActive(false);
			_adsRemainTimeObj.SetActive(false);
			_btnObj.enabled = true;
		}
	}

    /// <summary>
    /// 카드 보너스 상품 연출 함수 
    /// </summary>
    void CreateHardCardBonus(int itemIdx)
    {
        _imageIcon.gameObject.SetActive(false);

        // The preview sits under the card root at scale 1, placed 96 units up.
        if (null == _deckCard)
        {
            var instanceObj = GameObject.Instantiate(_cardPrefab);
            var trm = instanceObj.transform;
            var dCard = instanceObj.GetComponent<UIDeckCard>();
            trm.SetParent(_playerCardRoot);
            trm.localScale = new Vector3(1f, 1f, 1f);
            trm.localPosition = new Vector3(0f, 96f, 0f);
            _deckCard = dCard;
        }

        _playerCardRoot.gameObject.SetActive(true);
        _deckCard.gameObject.SetActive(true);

        UserCardData uData = MNUserData.instance.GetUserCardData(itemIdx);
        CardBasic sData = MNSpecData.instance.GetCardData(itemIdx);
        // A card the player owns is shown from the player's data; otherwise it is shown from the
        // spec data.
        if (uData != null)
        {
            _deckCard.Init(uData,null,true, true);
        }
        else
        {
            _deckCard.Init(sData, null, true);
        }

        // Overrides the plain count title set earlier in SetProduct with an "x" prefix, for
        // example "x3".
        _txtTitle.text = "x" + Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));
    }

    void OnClickBtn()
	{
		Debug.LogWarning("Clicked Btn " + gameObject.name);

		// The shop canvas records this cell and product before either branch, so the later
		// purchase handling can refer back to them.
		CvsShop.instance._PurchasedInfo = _shopInfo;
		CvsShop.instance._selectedCell = this;
		CvsShop.instance._selectedShopType = eShopType.SEC_DISABLE;

		if (_ePriceType == ePriceType.ADS)
		{
            // Runs only after the rewarded ad invokes its callback. The buy request is registered
            // with a completion callback and SendFirstPacketInProtocolQueue is called to send it.
            // When the response arrives, the shop runs its after-purchase step and this cell
            // refreshes its ad count and sold-out state.
            AdNetworkManager.instance.ShowRewardAd($"ShopADSPdt_{_shopInfo.ItemIdx}", _shopInfo.ItemCnt, () =>
			{
				MNNetwork.instance.Protocol_game_buy_product_Req(_shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx, ()=> 
				{
					CvsShop.instance.DoAfterByBasicProduct();
					RefreshAdsCount();
					SetSoldout();
				});
				MNNetwork.instance.SendFirstPacketInProtocolQueue();
			});
		}
		else
		{
			//구매 팝업 띄워줌.
			var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupShopItemInfo, true) as PopupShopItemInfo;
			// The popup takes a list, so this single product is wrapped in a one-element list.
			var shopList = new System.Collections.Generic.List<ShopInfo>();
			shopList.Add(_shopInfo);
			popup.Init(_eShopType, shopList);
		}
		
	}

}
