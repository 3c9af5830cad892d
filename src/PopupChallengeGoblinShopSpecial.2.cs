/*
 * Shows four fixed shop products and handles buying them. Each slot is tied to a hard-coded index
 * into the spec shop list. Slots 0 and 1 are bought through the store purchaser and show its
 * localized price text when one exists for the product name. Slots 2 and 3 are bought with a
 * server request, and their buttons are disabled whenever the product price exceeds the player's
 * jewel count. The shared sInfo field is overwritten by every setup and purchase call, so it only
 * holds the last product touched. After a purchase, the jewel check on slots 2 and 3 runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeGoblinShopSpecial : Popup
{
    [SerializeField] private Button[] _btnBuyProduct;
    [SerializeField] private Text[] _txtProductName;
    [SerializeField] private Text[] _txtProductCnt;
    [SerializeField] private Text[] _txtProductPrice;

    SpecShopInfo sInfo;

    public override void Awake()
    {
        base.Awake();
        // These four listeners assume each serialized array has at least four entries.
        _btnBuyProduct[0].onClick.AddListener(buyProduct1);
        _btnBuyProduct[1].onClick.AddListener(buyProduct2);
        _btnBuyProduct[2].onClick.AddListener(buyProduct3);
        _btnBuyProduct[3].onClick.AddListener(buyProduct4);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        initSpecialShopInfo();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// 특수 상점 정보 셋업
    /// </summary>
    private void initSpecialShopInfo()
    {
        // Slot-to-list mapping: slot 0 shows entry 7, slot 1 entry 6, slot 2 entry 3 and slot 3
        // entry 2. The buy handlers and refreshGoldBuyBtns repeat the same pairs, so changing one
        // place means changing the others.
        setSingleProduct(0, 7);
        setSingleProduct(1, 6);
        setSingleProduct(2, 3);
        setSingleProduct(3, 2);
    }

    /// <summary>
    /// 상품 하나 세팅하기.
    /// </summary>
    /// <param name="pIdx">Product index</param>
    /// <param name="arrayIdx"></param>
    private void setSingleProduct(int pIdx, int arrayIdx)
    {
        sInfo = MNSpecData.instance._shopInfoList[arrayIdx];

        _txtProductName[pIdx].text = MNSpecData.instance.GetText(sInfo.Name);
        _txtProductCnt[pIdx].text = Util.GetThousandCommaText(sInfo.ItemCnt);

        // Gold인경우 확인
        if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(sInfo.Name))
        {
            _txtProductPrice[pIdx].text = MGPurchaser.instance.localizedPriceNameDic[sInfo.Name];
        }
        else
        {
            _txtProductPrice[pIdx].text = sInfo.Price.ToString();
        }
        
        // 보유 젬 체크해서 보유젬 부족하면 비활성화
        if(pIdx == 2 || pIdx == 3)
            checkJewel(pIdx, sInfo.Price);
    }

    /// <summary>
    /// 젬 부족하면 비활성화시켜줌
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="price"></param>
    private void checkJewel(int idx, float price)
    {
        // Re-enables the button first, so a button disabled earlier comes back once jewels
        // suffice. Example: a price of 500 with 499 jewels disables it, while exactly 500 keeps it
        // enabled because the test is strictly greater-than.
        _btnBuyProduct[idx].interactable = true;

        int currJewel = MNUserData.instance.jewel;

        if (price > currJewel)
        {
            _btnBuyProduct[idx].interactable = false;
        }
    }

    #region Product Click MNUI Event
    private void buyProduct1()
    {
        // Hands the slot's count-text position to the network object before the purchase starts.
        MNNetwork.instance.SetGoodsJewelPos(_txtProductCnt[0].transform.position);

        sInfo = MNSpecData.instance._shopInfoList[7];

        // refreshGoldBuyBtns is passed as the completion callback, so the jewel check on slots 2
        // and 3 is redone after a store purchase too.
        MGPurchaser.instance.BuyProduct(sInfo.Name, sInfo.PdtType, sInfo.Idx, refreshGoldBuyBtns);
    }

    private void buyProduct2()
    {
        MNNetwork.instance.SetGoodsJewelPos(_txtProductCnt[1].transform.position);

        sInfo = MNSpecData.instance._shopInfoList[6];

        MGPurchaser.instance.BuyProduct(sInfo.Name, sInfo.PdtType, sInfo.Idx, refreshGoldBuyBtns);
    }

    private void buyProduct3()
    {
        MNNetwork.instance.SetGoodsGoldPos(_txtProductCnt[2].transform.position);

        sInfo = MNSpecData.instance._shopInfoList[3];

        // The buy request is queued, then sent by the next call; DoAfterByBuyProduct runs from the
        // response callback.
        MNNetwork.instance.Protocol_game_buy_product_Req(sInfo.Idx, sInfo.PdtType, sInfo.ItemType, sInfo.ItemIdx, () =>
        {
            DoAfterByBuyProduct();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void buyProduct4()
    {
        MNNetwork.instance.SetGoodsGoldPos(_txtProductCnt[3].transform.position);

        sInfo = MNSpecData.instance._shopInfoList[2];

        MNNetwork.instance.Protocol_game_buy_product_Req(sInfo.Idx, sInfo.PdtType, sInfo.ItemType, sInfo.ItemIdx, () =>
        {
            DoAfterByBuyProduct();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    #endregion

    private void DoAfterByBuyProduct()
    {
        Debug.LogWarning("=== 상품 구매 완료 후 클라 지급처리");
        refreshGoldBuyBtns();
        // Advances the quest progress for the BuyShopItem type after each completed purchase.
        GameUtils.IncreaseQuestProgress(eDQType.BuyShopItem, 0);
    }

    private void refreshGoldBuyBtns()
    {
        // Uses the same slot-to-index pairs as initSpecialShopInfo: slot 2 reads entry 3 and slot
        // 3 reads entry 2.
        checkJewel(2, MNSpecData.instance._shopInfoList[3].Price);
        checkJewel(3, MNSpecData.instance._shopInfoList[2].Price);
    }
}
