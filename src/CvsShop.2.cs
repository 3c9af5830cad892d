/*
 * Runs the shop screen. Five tab toggles (box, jewel, gold, energy, card) each rebuild the cell
 * list from spec data for their item type when switched on, and highlight their title. OnEnable
 * brings the top bar forward, hides the box-slot canvas and opens the tab saved in user data;
 * Update shows the refresh countdown and leaves the shop once the expire time reads 0.
 * DoAfterByBasicProduct applies client-side effects after a purchase, reading the bought cell from
 * _PurchasedCellInfo and the granted items from _refreshProductInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public partial class CvsShop : FullScreen
{

    public CvsShop()
    {
        colorToggleTitleOff = new Color32(235, 201, 163, 255);
        _cellList = new List<UIShopCell>();
    }


    public override void Awake()
    {
        base.Awake();
        instance = this;

        _sb = new StringBuilder();

        // Toggle indices 0 to 4 must match the order used in OpenShopTab and
        // changeToggleTitleColor.
        shopTypeToggles[0].onValueChanged.AddListener(OnValueChangedBox);
        shopTypeToggles[1].onValueChanged.AddListener(OnValueChangedJewel);
        shopTypeToggles[2].onValueChanged.AddListener(OnValueChangedGold);
        shopTypeToggles[3].onValueChanged.AddListener(OnValueChangedEnergy);
        shopTypeToggles[4].onValueChanged.AddListener(OnValueChangedCard);
    }

    public void OnEnable()
    {
        CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, false);

        _txtRefreshTime.text = Util.GetReplaceTime(MNUserData.instance._expireRefreshTime);
        // Setting a toggle's isOn fires its listener, and that listener is what builds the cells
        // for the tab.
        OpenShopTab(MNUserData.instance._eShopType);
    }

    void OnDisable()
    {
        if (MNUI.instance.ExistLayer(eCanavs.CvsDeck))
        {
            CvsDeck.instance.RefreshAll();
        }
    }

    void Update()
    {
        _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._expireRefreshTime);
        // When the refresh expire time reads 0, the shop closes and bottom-bar button 0 is
        // pressed.
        if (MNUserData.instance._expireRefreshTime == 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.CvsShop, false);
            CvsBottomBar.instance.OnClickBottomBtn(0, true);
        }
    }

    public void OpenShopTab(eShopItmType sType)
    {
        // Every toggle is switched off first, so turning one on afterwards raises its on-change. A
        // type outside the five cases leaves every toggle off and the cells unchanged.
        for (int i = 0; i < shopTypeToggles.Length; i++)
        {
            shopTypeToggles[i].isOn = false;
        }

        switch (sType)
        {
            case eShopItmType.Box:
                shopTypeToggles[0].isOn = true;
                break;
            case eShopItmType.Jewel:
                shopTypeToggles[1].isOn = true;
                break;
            case eShopItmType.Gold:
                shopTypeToggles[2].isOn = true;
                break;
            case eShopItmType.Energy:
                shopTypeToggles[3].isOn = true;
                break;
            case eShopItmType.Card:
                shopTypeToggles[4].isOn = true;
                break;
        }
    }

    void changeToggleTitleColor(int onIdx)
    {
        for (int i = 0; i < txtToggleTitles.Length; i++)
        {
            txtToggleTitles[i].color = colorToggleTitleOff;
        }
        // onIdx must be a valid index into txtToggleTitles; all titles get the off color before
        // the selected one turns white.
        txtToggleTitles[onIdx].color = Color.white;
    }

    public void MakeCell(eShopItmType sType)
    {
        // The click sound also plays when a tab is opened from code, for example from OnEnable.
        MGSound.instance.playEff("tws_sfx_lobby_click", 1f);

        // Previous cells are destroyed and the list cleared, so each tab switch shows only its own
        // type's items.
        for (int i = 0; i < _cellList.Count; i++)
        {
            GameObject.Destroy(_cellList[i].gameObject);
        }
        _cellList.Clear();


        List<ShopInfo> stypeList = MNSpecData.instance.GetShopInfoByItemType(sType);

        for (int i = 0; i < stypeList.Count; i++)
        {
            UIShopCell shopCell = Instantiate(_shopCell);
            Transform _shopCellTr = shopCell.transform;
            UIShopCell _comShopCell = shopCell.GetComponent<UIShopCell>();

            _shopCellTr.SetParent(_scrollObj.transform);
            // SetParent keeps the world transform by default, so the scale is reset to one under
            // the scroll content.
            _shopCellTr.localScale = Vector3.one;
            _comShopCell.Init(stypeList[i]);

            _cellList.Add(shopCell);
        }
    }

    void OnValueChangedBox(bool value)
    {
        // Only the switch-on edge rebuilds, so the tab being turned off does not redraw the list.
        if (value == true)
        {
            MakeCell(eShopItmType.Box);
            changeToggleTitleColor(0);
        }
    }

    void OnValueChangedJewel(bool value)
    {
        if (value == true)
        {
            MakeCell(eShopItmType.Jewel);
            changeToggleTitleColor(1);
        }
    }

    void OnValueChangedGold(bool value)
    {
        if (value == true)
        {
            MakeCell(eShopItmType.Gold);
            changeToggleTitleColor(2);
        }
    }

    void OnValueChangedEnergy(bool value)
    {
        if (value == true)
        {
            MakeCell(eShopItmType.Energy);
            changeToggleTitleColor(3);
        }
    }

    void OnValueChangedCard(bool value)
    {
        if (value == true)
        {
            MakeCell(eShopItmType.Card);
            changeToggleTitleColor(4);
        }
    }

    // 구매 완료 후 클라에서 지급처리
    public void DoAfterByBasicProduct()
    {
        Debug.LogWarning("=== 상품 구매 완료 후 클라 지급처리");

        GameUtils.IncreaseQuestProgress(eDQType.BuyShopItem);

        // Gold and Jewel play five fly-in effects from the bought cell's icon, and Energy adds no
        // effect here. Box opens a reward box with the amounts from _refreshProductInfo. Card
        // names the first already-owned card, or else the first new card.
        switch ((eShopItmType)_PurchasedCellInfo._shopInfo.ItemType)
        {
            case eShopItmType.Gold:
                StartCoroutine(Util.processAddEff(5, _PurchasedCellInfo._shopInfo.ItemType, _PurchasedCellInfo._imageIcon.transform.position));
                break;
            case eShopItmType.Energy:
                break;
            case eShopItmType.Jewel:
                StartCoroutine(Util.processAddEff(5, _PurchasedCellInfo._shopInfo.ItemType, _PurchasedCellInfo._imageIcon.transform.position));
                break;

            case eShopItmType.Box:
                MNNetwork.instance.OpenRewardBox(
                MNSpecData.instance._refreshProductInfo.add_gold,
                MNSpecData.instance._refreshProductInfo.add_jewel,
                MNSpecData.instance._refreshProductInfo.add_energy,
                MNSpecData.instance._refreshProductInfo.add_card,
                _PurchasedCellInfo._shopInfo.ItemIdx);

                break;
            case eShopItmType.Card:
                {
                    if (MNSpecData.instance._refreshProductInfo.add_card.exist_card.Count > 0)
                    {
                        var cardInfo = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.exist_card[0].Idx);
                        MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(cardInfo.eCard.ToString())));
                    }
                    else if (MNSpecData.instance._refreshProductInfo.add_card.new_card.Count > 0)
                    {
                        var cardInfo = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.new_card[0].Idx);
                        MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(cardInfo.eCard.ToString())));
                    }
                }
                break;
        }

        // 광고상품에 대한 잔여 구매 횟수 상세하기 화면 닫혀서 클라 지급처리
        // 다녀온 후에도 숫자 정상적용 되도록 처리
        if (MNSpecData.instance._adsPdtCntDic.ContainsKey(_PurchasedCellInfo._shopInfo.Idx))
        {
            MNSpecData.instance._adsPdtCntDic[_PurchasedCellInfo._shopInfo.Idx]--;
        }

        _PurchasedCellInfo.RefreshAdsCount();
    }
}
