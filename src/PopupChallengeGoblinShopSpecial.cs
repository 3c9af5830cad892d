/*
 * Special goblin shop with four fixed product slots, mapped to _shopInfoList entries 7, 6, 3 and
 * 2. Slots 0 and 1 are bought through MGPurchaser and show a localized price when one exists.
 * Slots 2 and 3 are bought with a buy-product network request and are disabled while their price
 * exceeds the user's jewels. The sInfo field is overwritten by every setter and buy handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeGoblinShopSpecial : Popup
{

    #region === Variable Declare ===================================
    /// <summary>
    /// All slot arrays are indexed 0 to 3 and need at least four entries, since Awake binds four
    /// buttons.
    /// </summary>
    public Text[]    			_txtProductName;
	public Text[]				_txtProductCnt;
	public Text[]				_txtProductPrice;

	public Button[]             _btnBuyProduct;
    public Transform[]			_trmImgPos;

    private ShopInfo			sInfo;
    #endregion

    #region === Event Handler Function Declare =====================

	public override void Awake() {
		base.Awake();

		_btnBuyProduct[0].onClick.AddListener( buyProduct1 );
		_btnBuyProduct[1].onClick.AddListener( buyProduct2 );
		_btnBuyProduct[2].onClick.AddListener( buyProduct3 );
		_btnBuyProduct[3].onClick.AddListener( buyProduct4 );
	}

	public override void OnEnable() {
		base.OnEnable();

		initSpecialShopInfo();
	}

	public override void OnClose() {
		base.OnClose();
    }
	
    #endregion

    #region === Special GoblinShop 관련 함수  =======================

	private void initSpecialShopInfo() {
		// This slot-to-list mapping is repeated in the buy handlers and in refreshGoldBuyBtns, so
		// all of them must change together.
		setSingleProduct( 0, 7 );
		setSingleProduct( 1, 6 );
		setSingleProduct( 2, 3 );
		setSingleProduct( 3, 2 );
	}

	private void setSingleProduct( int pIdx, int arrayIdx ) {
		sInfo = MNSpecData.instance._shopInfoList[arrayIdx];
		_txtProductName[pIdx].text	= MNSpecData.instance.GetText(sInfo.Name);
		_txtProductCnt[pIdx].text 	= Util.GetThousandCommaText( sInfo.ItemCnt );

        // Prefers the store's localized price string and falls back to the raw Price value.
        if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(sInfo.Name))
        {
            _txtProductPrice[pIdx].text = MGPurchaser.instance.localizedPriceNameDic[sInfo.Name];
        }
        else
        {
            _txtProductPrice[pIdx].text = sInfo.Price.ToString();
        }

        // Only slots 2 and 3 depend on the jewel balance.
        if( pIdx == 2 || pIdx == 3 ) {
			checkJewel( pIdx, sInfo.Price );
		}
	}

	private void checkJewel( int idx, float price ) {
		_btnBuyProduct[idx].interactable = true;
		// A price of 300 against 250 jewels disables the button; an equal balance keeps it
		// enabled.
		if( price > MNUserData.instance.jewel ) {	
			_btnBuyProduct[idx].interactable = false;
		}
	}

	private void buyProduct1() {
		MNNetwork.instance.SetGoodsJewelPos( _txtProductCnt[0].transform.position );
		
		sInfo = MNSpecData.instance._shopInfoList[7];
       	// refreshGoldBuyBtns is passed as the completion callback so the jewel-priced buttons are
       	// re-checked after a purchase.
       	MGPurchaser.instance.BuyProduct(sInfo.Name, sInfo.PdtType, sInfo.Idx, refreshGoldBuyBtns );
	}

	private void buyProduct2() {
		MNNetwork.instance.SetGoodsJewelPos( _txtProductCnt[1].transform.position );
		
		sInfo = MNSpecData.instance._shopInfoList[6];
       	MGPurchaser.instance.BuyProduct(sInfo.Name, sInfo.PdtType, sInfo.Idx, refreshGoldBuyBtns );
	}

	private void buyProduct3() {
		MNNetwork.instance.SetGoodsGoldPos( _txtProductCnt[2].transform.position );

		sInfo = MNSpecData.instance._shopInfoList[3];
		MNNetwork.instance.Protocol_game_buy_product_Req(sInfo.Idx, sInfo.PdtType, sInfo.ItemType, sInfo.ItemIdx, () => {
			DoAfterByBuyProduct();
		} );
		// The request is only queued above; this sends it, and the callback re-checks the buttons.
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	private void buyProduct4() {
		MNNetwork.instance.SetGoodsGoldPos( _txtProductCnt[3].transform.position );

		sInfo = MNSpecData.instance._shopInfoList[2];
		MNNetwork.instance.Protocol_game_buy_product_Req(sInfo.Idx, sInfo.PdtType, sInfo.ItemType, sInfo.ItemIdx, () => {
			DoAfterByBuyProduct();
		} );
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	private void DoAfterByBuyProduct() {
		Debug.LogWarning( "=== 상품 구매 완료 후 클라 지급처리");
		refreshGoldBuyBtns();
	}

	private void refreshGoldBuyBtns() {
		// Slot 2 maps to list entry 3 and slot 3 to entry 2, matching initSpecialShopInfo.
		checkJewel(2, MNSpecData.instance._shopInfoList[3].Price);
		checkJewel(3, MNSpecData.instance._shopInfoList[2].Price);
	}
	
	#endregion
}
