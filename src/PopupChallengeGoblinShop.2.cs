/*
 * Builds a scrolling list of goblin shop cells from spec data and lets the player pay to reroll
 * it, up to a configured limit. On each enable, cells are created on the first build (while the
 * cached list is empty); later enables only re-initialise the existing cells from the current spec
 * list. After that, the refresh button's price, used/max counter and grey state are recomputed. A
 * refresh click is gated by bRefreshOn and queues a payment request; its callback redraws the
 * cells and the button when the response arrives. Closing the popup notifies the challenge canvas
 * through its goblin shop callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class PopupChallengeGoblinShop : Popup
{
    /// <summary>
    /// Static handle assigned in Awake to the most recently awakened popup, so other code can reach
    /// it.
    /// </summary>
    public static PopupChallengeGoblinShop instance;

    [SerializeField] private Button _btnGShopRefresh;          

    [SerializeField] private Text _txtGShopRefreshPrice;       
    [SerializeField] private Text _txtGShopRefreshCount;

    [SerializeField] private UIGoblinShopCell _gShopCell;
    [SerializeField] private ScrollRectItemsAdapter8 _scrollObj;

    /// <summary>
    /// Written by setGShopRefreshBtnInfo; false once the used refresh count reaches the maximum,
    /// which makes refresh clicks do nothing.
    /// </summary>
    private bool bRefreshOn = true;
    private Image _imgBtnGShop;

    /// <summary>
    /// Cells made by makeGShopList; the list survives disable, so later enables reuse these cells
    /// instead of instantiating new ones.
    /// </summary>
    private List<UIGoblinShopCell> _cellList = new List<UIGoblinShopCell>();

    public override void Awake()
    {
        instance = this;
        base.Awake();
        _btnGShopRefresh.onClick.AddListener(OnClickGShopRefresh);
        _imgBtnGShop = _btnGShopRefresh.transform.GetComponent<Image>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        makeGShopList();
        setGShopRefreshBtnInfo();
    }

    public override void OnClose()
    {
        base.OnClose();
        CvsChallenge.instance.runGoblinShopCallbackFunc();
    }

    /// <summary>
    /// 고블린상점 리스트 만들기
    /// </summary>
    private void makeGShopList()
    {
        // Cells are only instantiated on the first build; with cells present, the existing ones
        // are re-initialised in place.
        if (_cellList.Count == 0)
        {
            for (int i = 0; i < _cellList.Count; i++)
            {
                Destroy(_cellList[i].gameObject);
            }
            _cellList.Clear();

            for (int i = 0; i < MNSpecData.instance._challengeGShopDataList.Count; i++)
            {
                var cell = Instantiate(_gShopCell);
                var cellRect = cell.transform;
                var spec = cell.GetComponent<UIGoblinShopCell>();

                cellRect.SetParent(_scrollObj.transform);
                cellRect.localScale = Vector3.one;

                spec.gameObject.SetActive(true);

                SpecChallengeGShop sInfo = new SpecChallengeGShop();
                sInfo = MNSpecData.instance._challengeGShopDataList[i];
                spec.Init(sInfo);

                _cellList.Add(spec);
            }
        }
        else
        {
            refreshGShopList();
        }
    }

    private void setGShopRefreshBtnInfo()
    {
        // price
        // 적용할 가격정보 가져오기
        SpecChallengePrice sPrice = MNUserData.instance.GetChallengePriceData(eChallengePrice.RefreshGShop, eChallPaymentType.Jewel);
        _txtGShopRefreshPrice.text = sPrice.Price.ToString();

        // count
        int currRefCnt = MNUserData.instance._challengeInfo.shop_refresh;
        // The option value is parsed with int.Parse, which throws if the stored text is not a
        // plain integer.
        int maxRefCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallGShopRefreshMaxCnt).option_value);

        _txtGShopRefreshCount.text = string.Format("{0}/{1}", currRefCnt, maxRefCnt);

        // Example: 3 refreshes used of a maximum of 3 shows "3/3", greys the button and turns
        // refresh off.
        if(currRefCnt >= maxRefCnt)
        {
            // 회색으로
            _imgBtnGShop.material = MNRes.instance._grayMaterial;
            bRefreshOn = false;
        }
        else
        {
            // Clearing the material restores the default UI look after an earlier grey state.
            _imgBtnGShop.material = null;
            bRefreshOn = true;
        }
    }

    /// <summary>
    /// 고블린 상점 다시 고르기
    /// </summary>
    private void refreshGShopList()
    {
        // Cell i is initialised from spec entry i, so the cell list and the spec list are paired
        // by position.
        for (int i = 0; i < _cellList.Count; i++)
        {
            if (MNSpecData.instance._challengeGShopDataList.Count > 0)
            {
                SpecChallengeGShop sInfo = new SpecChallengeGShop();
                sInfo = MNSpecData.instance._challengeGShopDataList[i];
                _cellList[i].Init(sInfo);
            }
        }
    }

    /// <summary>
    /// 상점 리스트 다시 구성
    /// </summary>
    private void OnClickGShopRefresh()
    {
        if (bRefreshOn)
        {
            // 상점 리스트 다시 구성 하라고 보냄
            MNNetwork.instance.Protocol_challenge_make_payment_Req(eChallRefreshType.GShop, () =>
            {
                // 사야할 리스트들도 다시 제대로 그려줘야함
                refreshGShopList();
                setGShopRefreshBtnInfo();
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }
}
