/*
 * Drives the full-screen shop: it lays out product cells for each shop section from
 * MNSpecData.instance._shopInfoDic, fills the special, hot-deal and stone-doubler panels, keeps
 * the countdown labels ticking, and completes purchases on the client side. Awake wires the three
 * panel buttons and builds empty cell dictionaries. OnEnable, also reached through OnCanvasEnable,
 * then creates or reuses cells, fills the panels and scrolls to the section for
 * MNUserData.instance._eGoods. Once _expireRefreshTime reaches zero, Update closes the screen,
 * requests fresh shop data and stacks the shop again. DoAfterByBasicProduct expects
 * _selectedShopType, _PurchasedInfo and _selectedCell to describe the purchase just finished.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CvsShop : FullScreen
{
    public static CvsShop instance;

    StringBuilder _sb;

    [Header("- 오브젝트 링크")]
    public GameObject[] _sectionObj;
    public GameObject[] _cellParentObj;
    public UIShopCell _shopCell;
    public UIShopCellEx _shopCellEx;
    public ScrollRect _scrollRt;

    public GameObject _specialMainObj;
    public GameObject _specialWaitTimeObj;
    public Text _txtSpecialWaitTime;

    /// <summary>
    /// Product of the purchase being completed; for purchases outside the special and hot sections,
    /// DoAfterByBasicProduct reads its ItemType, ItemCnt, ItemIdx and Idx.
    /// </summary>
    [HideInInspector]
    public ShopInfo _PurchasedInfo;
    [HideInInspector]
    public UIShopCell _selectedCell;
    [HideInInspector]
    public eShopType _selectedShopType;

    [Header("- 텍스트 링크")]
    public Text _txtTimeSpecial;
    public Text _txtTimeHot;
    public Text _txtTimeDaily;

    public Text _txtSpecialTitle;
    public Text _txtSpecialPrice;

    public Text txtSaleTag;
    public GameObject _saleTagObj;

    public Text _txtHotDealBeforePrice;
    public Text _txtHotDealNowPrice;

    public Text _txtStoneMyCnt;
    public Text _txtStonePrice;
    public Text _txtStoneDesc;

    [Header("- 버튼 링크")]
    public Button _btnSpecial;
    public Button _btnHot;
    public Button _btnStone;

    /// <summary>
    /// Cells per shop type, kept in the same order as that type's product list, so the cell at
    /// position j is reused for product j on the next CreateShopItemCell. The special and hot
    /// sections use the Ex dictionary below instead.
    /// </summary>
    private Dictionary<eShopType, List<UIShopCell>> _cellDic = new Dictionary<eShopType, List<UIShopCell>>();
    private Dictionary<eShopType, List<UIShopCellEx>> _cellDicEx = new Dictionary<eShopType, List<UIShopCellEx>>();

    public override void Awake()
    {
        base.Awake();

        instance = this;
        _sb = new StringBuilder();

        // Each button is optional and skipped when unassigned; when present, its runtime listeners
        // are dropped before the click handler is added, so the handler is registered once.
        if (_btnSpecial != null)
        {
            _btnSpecial.onClick.RemoveAllListeners();
            _btnSpecial.onClick.AddListener
                (
                    () =>
                    {
                        OnClickSpecial();
                    }
                );
        }

        if (_btnHot != null)
        {
            _btnHot.onClick.RemoveAllListeners();
            _btnHot.onClick.AddListener
                (
                    () =>
                    {
                        OnClickHot();
                    }
                );
        }

        if (_btnStone != null)
        {
            _btnStone.onClick.RemoveAllListeners();
            _btnStone.onClick.AddListener
                (
                    () =>
                    {
                        OnClickStone();
                    }
                );
        }
        // Must run before the first CreateShopItemCell, which indexes both dictionaries by shop
        // type without checking that the key exists.
        ClearCellDics();
    }

    public override void OnCanvasEnable()
    {
        OnEnable();
    }

    public void OnEnable()
    {
        UISetDragHold.instance.SetDragThreshold(0.3f);

        CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;

        _txtTimeSpecial.text = Util.GetReplaceTime(MNUserData.instance._expire_time_special);
        _txtTimeHot.text = Util.GetReplaceTime(MNUserData.instance._expire_time_hot);
        _txtTimeDaily.text = Util.GetReplaceTime(MNUserData.instance._expire_time_daily);

        // CreateShopItemCell reactivates every section. A section hidden on an earlier visit, such
        // as the hot deal, therefore shows again unless the check below hides it.
        CreateShopItemCell();

        // Moves section i to sibling index i - 1 for each i from 1 upward. If the sections are
        // siblings starting in index order, sections A, B, C end up as B, C, A, with section 0
        // pushed behind the others.
        for (int i = 1; i < _sectionObj.Length; ++i)
        {
            _sectionObj[i].transform.SetSiblingIndex(i - 1);
        }

        // With a special offer, the panel shows the first entry's localized title, its store price
        // and an "X" tag with its Multiple. With none, it switches to a wait countdown and
        // disables the button. The price text is left unchanged when the store has no localized
        // price for the name.
        if (MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL].Count > 0)
        {
            _specialMainObj.SetActive(true);
            _specialWaitTimeObj.SetActive(false);
            _btnSpecial.enabled = true;
            string _spName = MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL][0].Name;
            _txtSpecialTitle.text = MNSpecData.instance.GetText(_spName);

            if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(_spName))
                _txtSpecialPrice.text = MGPurchaser.instance.localizedPriceNameDic[_spName];

            txtSaleTag.text = "X"+MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL][0].Multiple.ToString();
        }
        else
        {
            _specialWaitTimeObj.SetActive(true);
            _specialMainObj.SetActive(false);
            _btnSpecial.enabled = false;
            _txtSpecialWaitTime.text = Util.GetReplaceTime2(MNUserData.instance._expire_time_special);
        }

        if (MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT].Count > 0)
        {
            float _beforePrice = MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT][0].Price;
            _txtHotDealBeforePrice.text = _beforePrice.ToString();
            // Sale is applied in units of 0.0001 of the price, and the discount is rounded to a
            // whole number. For example, Price 12000 with Sale 2500 gives a discount of 12000 ×
            // 2500 × 0.0001 = 3000, so the shown price is 9000.
            float _salePrice = _beforePrice - (float)System.Math.Round(_beforePrice * MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT][0].Sale * 0.0001, 0);
            _txtHotDealNowPrice.text = _salePrice.ToString();
        }
        else
        {
            // Without a hot deal, section 1 is hidden; DoAfterByBasicProduct hides the same
            // section after a hot-deal purchase.
            _sectionObj[1].SetActive(false);
        }

        var _stoneDoubler = MNSpecData.instance._stoneDoubler;
        _txtStoneMyCnt.text = MNUserData.instance.w_stone_double.ToString();
        _txtStonePrice.text = string.Format("{0}", _stoneDoubler.Price);
        // The localized format string receives the stone doubler's item count as its only
        // argument.
        _txtStoneDesc.text = string.Format(MNSpecData.instance.GetText(1646), _stoneDoubler.ItemCnt);

        // After a timed refresh the saved goods type is Empty4, which AutoSectionFocus treats as
        // having no target section.
        AutoSectionFocus(MNUserData.instance._eGoods);
    }

    /// <summary>
    /// Runs every frame while enabled, so the labels count down live. Once _expireRefreshTime is
    /// zero or below, the cells are destroyed and the screen is closed before new shop data is
    /// requested. The response callback stacks the shop again, and the next CreateShopItemCell
    /// creates every cell anew. The request is only queued until SendFirstPacketInProtocolQueue
    /// sends it.
    /// </summary>
    void Update()
    {
        _txtTimeSpecial.text    = Util.GetReplaceTime(MNUserData.instance._expire_time_special);
        _txtTimeHot.text        = Util.GetReplaceTime(MNUserData.instance._expire_time_hot);
        _txtTimeDaily.text      = Util.GetReplaceTime(MNUserData.instance._expire_time_daily);
        _txtSpecialWaitTime.text = Util.GetReplaceTime2(MNUserData.instance._expire_time_special);

        if (MNUserData.instance._expireRefreshTime <= 0)
        {
            ClearCellDics();
            OnClose();
            MNNetwork.instance.Protocol_spec_shop_Req(() =>
                {
                    MNUserData.instance._eGoods = eGoodsType.Empty4;
                    MNUI.instance.StackFullScreen(eCanavs.CvsShop);
                }
            );
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    /// <summary>
    /// This destroys the cells built so far and rebuilds both dictionaries with one empty list per
    /// section.
    /// </summary>
    public void ClearCellDics()
    {
        // The null checks skip cells that were already destroyed, which Unity reports as null.
        // Keys start at 1 so that section index i maps to shop type i + 1, with one entry per
        // section even when that type has no products.
        foreach (var _lstCell in _cellDic.Values)
            foreach (var _c in _lstCell)
                if (_c != null) Destroy(_c.gameObject);
        foreach (var _lstCellEx in _cellDicEx.Values)
            foreach (var _c in _lstCellEx)
                if (_c != null) Destroy(_c.gameObject);

        _cellDic.Clear();
        for (int i = 0; i < _sectionObj.Length; ++i)
        {
            _cellDic.Add((eShopType)(i + 1), new List<UIShopCell>());
        }

        _cellDicEx.Clear();
        for (int i = 0; i < _sectionObj.Length; ++i)
        {
            _cellDicEx.Add((eShopType)(i + 1), new List<UIShopCellEx>());
        }
    }

    public void CreateShopItemCell()
    {
        if (_sectionObj != null && _sectionObj.Length > 0)
        {
            for (int i = 0; i < _sectionObj.Length; ++i)
            {
                _sectionObj[i].gameObject.SetActive(true);
            }
        }

        // Visits shop types 1 through Count - 1. With 10 entries in _shopInfoDic, types 1 to 9 are
        // processed, and index i also selects _cellParentObj[i].
        int _len = MNSpecData.instance._shopInfoDic.Count - 1;
        for (int i = 0; i < _len; ++i)
        {
            List<ShopInfo> _lst = new List<ShopInfo>();
            eShopType _eshoptype = (eShopType)(i + 1);
            _lst = MNSpecData.instance._shopInfoDic[_eshoptype];

            // 스톤 더블러
            if (_eshoptype == eShopType.SEC_STNDOUBLE)
                continue;

            for (int j = 0; j < _lst.Count; ++j)
            {
                if (_eshoptype == eShopType.SEC_SPECIAL || _eshoptype == eShopType.SEC_HOT)
                {
                    UIShopCellEx _cell = null;
                    // Cells are pooled by position: cell j is created only when the list holds
                    // fewer than j + 1 cells, and otherwise the existing one is reused. Cells
                    // beyond the current product count are left as they are.
                    if (_cellDicEx[_eshoptype].Count <= j)
                    {
                        _cell = Instantiate(_shopCellEx);
                        Transform _trCell = _cell.transform;
                        _trCell.SetParent(_cellParentObj[i].transform);
                        // SetParent keeps the world transform by default, so the local scale is
                        // reset to one after reparenting.
                        _trCell.localScale = Vector3.one;
                        _cellDicEx[_eshoptype].Add(_cell);
                    }
                    else
                    {
                        _cell = _cellDicEx[_eshoptype][j];
                    }

                    _cell.Init(_eshoptype, _lst[j]);
                }
                else
                {
                    UIShopCell _cell = null;
                    if (_cellDic[_eshoptype].Count <= j)
                    {
                        _cell = Instantiate(_shopCell);
                        Transform _trCell = _cell.transform;
                        _trCell.SetParent(_cellParentObj[i].transform);
                        _trCell.localScale = Vector3.one;
                        _cellDic[_eshoptype].Add(_cell);
                        _cell.Init(_eshoptype, _lst[j]);
                    }
                    else
                    {
                        _cell = _cellDic[_eshoptype][j];
                    }

                    // A reused plain cell keeps the ShopInfo it was given when it was created, and
                    // only its ad count is refreshed here. The Ex cells above, by contrast, are
                    // re-initialized with the current product every time.
                    _cell.RefreshAdsCount();
                }
            }
        }
    }

    #region ::: Button click 처리

    void OnClickSpecial()
    {
        var _popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupShopItemInfo, true) as PopupShopItemInfo;

        List<ShopInfo> _lst = new List<ShopInfo>();
        for (int i = 0; i < MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL].Count; i++)
        {
            ShopInfo _info = new ShopInfo();
            _info = MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL][i];
            _lst.Add(_info);
        }

        _popup.Init(eShopType.SEC_SPECIAL, _lst);
    }

    void OnClickHot()
    {
        var _popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupShopItemInfo, true) as PopupShopItemInfo;

        // The popup receives a new list holding the hot entries. When DoAfterByBasicProduct later
        // clears the dictionary's own hot list, this list is unaffected.
        List<ShopInfo> _lst = new List<ShopInfo>();
        for (int i = 0; i < MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT].Count; i++)
        {
            ShopInfo _info = new ShopInfo();
            _info = MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT][i];
            _lst.Add(_info);
        }

        _popup.Init(eShopType.SEC_HOT, _lst);
    }

    void OnClickStone()
    {
        var _popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupShopItemInfo, true) as PopupShopItemInfo;

        List<ShopInfo> _lst = new List<ShopInfo>();
        // Only the first stone doubler entry is offered; an empty list makes this index throw.
        _lst.Add(MNSpecData.instance._shopInfoDic[eShopType.SEC_STNDOUBLE][0]);

        _popup.Init(eShopType.SEC_STNDOUBLE, _lst);
    }
    // 특정 재화 보유중 재화 포커스 이동
    public void AutoSectionFocus(eGoodsType gType)
    {
        RectTransform _rct = null;
        bool isMove = false;

        // Jewel, Gold, Energy, WSDouble and ArenaTicket map to sections 5, 6, 7, 3 and 8. Every
        // other type only resets the scroll to section 1's height, without animation. The
        // ArenaTicket case needs _sectionObj to hold at least nine entries.
        switch (gType)
        {
            case eGoodsType.Jewel:
                _rct = _sectionObj[5].GetComponent<RectTransform>();
                isMove = true;
                break;
            case eGoodsType.Gold:
                _rct = _sectionObj[6].GetComponent<RectTransform>();
                isMove = true;
                break;
            case eGoodsType.Energy:
                _rct = _sectionObj[7].GetComponent<RectTransform>();
                isMove = true;
                break;
            case eGoodsType.WSDouble:
                _rct = _sectionObj[3].GetComponent<RectTransform>();
                isMove = true;
                break;
            case eGoodsType.ArenaTicket:
                _rct = _sectionObj[8].GetComponent<RectTransform>();
                isMove = true;
                break;
            default:
                _rct = _sectionObj[1].GetComponent<RectTransform>();
                break;
        }

        if (isMove)
        {
            // After a 0.1 second delay, the content snaps to section 1's height and then tweens
            // over 0.5 seconds to the target's negated anchored y minus 240. For example, a
            // section at anchored y -1500 gives a content y of 1500 - 240 = 1260.
            var _seq = DOTween.Sequence();
            _seq.AppendInterval(0.1f).
                 AppendCallback
                 (
                    ()=>
                    {
                        _scrollRt.content.localPosition = new Vector3(_scrollRt.content.localPosition.x, _sectionObj[1].transform.localPosition.y, 0f);
                        _scrollRt.content.DOLocalMoveY(-_rct.anchoredPosition.y - 240f, 0.5f);
                    }
                );
        }
        else
        {
            _scrollRt.content.localPosition = new Vector3(_scrollRt.content.localPosition.x, _sectionObj[1].transform.localPosition.y, 0f);
        }
    }

    /// <summary>
    /// 상품 구매 완료 후 클라 지급처리
    /// </summary>
    public void DoAfterByBasicProduct()
    {
        UnityEngine.Debug.LogWarning("=== 상품 구매 완료 후 클라 지급처리");

        // Counts toward the BuyShopItem quest for every purchase type, before any branching.
        GameUtils.IncreaseQuestProgress(eDQType.BuyShopItem);

        if (_selectedShopType == eShopType.SEC_SPECIAL || _selectedShopType == eShopType.SEC_HOT)
        {
            // For a hot-deal purchase, the hot list is cleared and its section hidden, so later
            // OnEnable calls keep it hidden until new shop data fills the list.
            if (_selectedShopType == eShopType.SEC_HOT)
            {
                _sectionObj[1].SetActive(false);
                MNSpecData.instance._shopInfoDic[eShopType.SEC_HOT].Clear();
                PopupShopItemInfo.instance.ShowMailBtn();
            }
            else
            {
                // For a special purchase, fresh shop data is requested. The callback destroys and
                // recreates the special cells under _cellParentObj[0] instead of reusing them,
                // then refills the panel the same way OnEnable does. The request goes out only
                // once SendFirstPacketInProtocolQueue runs.
                MNNetwork.instance.Protocol_spec_shop_Req(() =>
                    {
                        List<ShopInfo> _lst = new List<ShopInfo>();
                        _lst = MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL];
                        if (_lst.Count > 0)
                        {
                            _specialMainObj.SetActive(true);
                            _specialWaitTimeObj.SetActive(false);
                            _btnSpecial.enabled = true;

                            for (int i = 0; i < _cellDicEx[eShopType.SEC_SPECIAL].Count; i++)
                            {
                                Destroy(_cellDicEx[eShopType.SEC_SPECIAL][i].gameObject);
                            }
                            _cellDicEx[eShopType.SEC_SPECIAL].Clear();

                            for (int j = 0; j < _lst.Count; ++j)
                            {
                                UIShopCellEx _cell = Instantiate(_shopCellEx);
                                Transform _trCell = _cell.transform;
                                _trCell.SetParent(_cellParentObj[0].transform);
                                _trCell.localScale = Vector3.one;
                                _cellDicEx[eShopType.SEC_SPECIAL].Add(_cell);
                            
                                _cell.Init(eShopType.SEC_SPECIAL, _lst[j]);
                            }

                            string _name = MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL][0].Name;
                            _txtSpecialTitle.text = MNSpecData.instance.GetText(_name);
                            if (MGPurchaser.instance.localizedPriceNameDic.ContainsKey(_name))
                                _txtSpecialPrice.text = MGPurchaser.instance.localizedPriceNameDic[_name];

                            txtSaleTag.text = "X"+MNSpecData.instance._shopInfoDic[eShopType.SEC_SPECIAL][0].Multiple.ToString();
                        }
                        else
                        {
                            _specialWaitTimeObj.SetActive(true);
                            _specialMainObj.SetActive(false);
                            _btnSpecial.enabled = false;
                            _txtSpecialWaitTime.text = Util.GetReplaceTime2(MNUserData.instance._expire_time_special);
                        }

                        PopupShopItemInfo.instance.ShowMailBtn();
                    }
                );
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
        else
        {
            PopupRewardCommon _popup = null;

            // The listed goods types get a reward popup showing ItemCnt of that type, with ItemIdx
            // set only for cards. Box purchases instead open the reward box from
            // _refreshProductInfo. Any other type shows nothing but still goes through the counter
            // and cell updates below.
            switch (_PurchasedInfo.ItemType)
            {
                case (int)eGoodsType.Gold:
                case (int)eGoodsType.Jewel:
                case (int)eGoodsType.Energy:
                case (int)eGoodsType.Card:
                case (int)eGoodsType.WSDouble:
                case (int)eGoodsType.WS:
                case (int)eGoodsType.StarWS:
                case (int)eGoodsType.ArenaTicket:
                    // 스톤 더블러의 보유수가 즉시 변경될 수 있으므로.
                    _txtStoneMyCnt.text = MNUserData.instance.w_stone_double.ToString();
            
                    eGoodsType _type = (eGoodsType)_PurchasedInfo.ItemType;
                    _popup = (MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, true) as PopupRewardCommon);
                    if (_popup != null)
                    {
                        RewardCommonData _rd = new RewardCommonData();
                        _rd.ItemTypeIdx = _type;
                        _rd.Count = _PurchasedInfo.ItemCnt;
                        if (_PurchasedInfo.ItemType == (int)eGoodsType.Card)
                        {
                            _rd.ItemIdx = _PurchasedInfo.ItemIdx;
                        }
                        _popup.SetExplicitReward(new List<RewardCommonData>(){ _rd });
                    }
                    break;
                case (int)eGoodsType.Box:
                    MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshProductInfo.goodsDt, MNSpecData.instance._refreshProductInfo.add_card, _PurchasedInfo.ItemIdx);
                    break;
            }

            // The product's remaining ad count is decremented only when the product is tracked in
            // _adsPdtCntDic.
            if (MNSpecData.instance._adsPdtCntDic.ContainsKey(_PurchasedInfo.Idx))
            {
                --MNSpecData.instance._adsPdtCntDic[_PurchasedInfo.Idx];
            }

            // The cell the purchase came from takes MaxCnt from _refreshProductInfo first, so the
            // ad count refresh and sold-out check that follow read the updated limit.
            if (_selectedCell != null)
            {
                _selectedCell._shopInfo.MaxCnt = MNSpecData.instance._refreshProductInfo.MaxCnt;
                _selectedCell.RefreshAdsCount();
                _selectedCell.SetSoldout();
            }

            MNUI.instance.OnActiveCanvas(eCanavs.PopupShopItemInfo, false);
        }
    }
    #endregion ::: Button click 처리
}
