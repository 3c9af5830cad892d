/*
 * Shows one entry of the challenge goblin shop (a card preview, its name and count, a gold or
 * jewel price, and a status line) and sends its purchase. Init fills the cell from a
 * SpecChallengeGShop record and builds the card through CreateHardCardBonus. The buy button, wired
 * once in Awake, calls OnClickBuy. That method posts the buy request for the next challenge round
 * and, when the reply arrives, announces the card received and marks the entry sold out. The buy
 * path reads myGShopDt, so Init must run before any purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorteria;
using Dorteria.Modals;


public partial class UIGoblinShopCell : MonoBehaviour
{
    private void Awake()
    {
        // Clearing listeners before adding one keeps a single buy handler, so a second Awake-style
        // wiring can't make one click send two requests.
        _btnBuy.onClick.RemoveAllListeners();
        _btnBuy.onClick.AddListener(() =>
        {
            OnClickBuy();
        });
    }

    public void Init(SpecChallengeGShop gShopDt)
    {
        myGShopDt = gShopDt;
        this.gameObject.SetActive(true);
        CreateHardCardBonus(myGShopDt.ItemIdx, myGShopDt.Unlock);
        _lockCardTxtObj.SetActive(false);
        _txtSubTitle.gameObject.SetActive(true);
        // The checks run in order, so ExistCard == 1 wins even for a locked entry. Only a
        // not-owned entry with Unlock == 0 swaps the subtitle for the lock text object.
        if (myGShopDt.ExistCard == 1)
        {
            _txtSubTitle.text = MNSpecData.instance.GetText("challenge_042");
        }
        else if (myGShopDt.Unlock == 0)
        {
            _lockCardTxtObj.SetActive(true);
            _txtSubTitle.gameObject.SetActive(false);
        }
        else
        {            
            _txtSubTitle.text = MNSpecData.instance.GetText("challenge_041");
        }

        CardBasic card_basic = MNSpecData.instance.GetCardData(myGShopDt.ItemIdx);
        string strCardName = MNSpecData.instance.GetText(card_basic.eCard.ToString());
        // With card name text N and ItemCnt 3, the title reads "N x3".
        _txtTitle.text = string.Format("{0} x{1}", strCardName, myGShopDt.ItemCnt);


        // Both icons are hidden first, so a price type other than gold or jewel shows the price
        // with no icon.
        _goldIconObj.SetActive(false);
        jewelIconObj.SetActive(false);
        if (myGShopDt.PriceType == (int)UIShopCell.ePriceType.GOLD)
        {
            _goldIconObj.SetActive(true);
        }
        else if (myGShopDt.PriceType == (int)UIShopCell.ePriceType.JEWEL)
        {
            jewelIconObj.SetActive(true);
        }

        _txtPrice.text = myGShopDt.Price.ToString();

        // Init clears the sold-out marker, so re-initialising a reused cell shows the entry as
        // buyable again.
        _soldoutObj.SetActive(false);
    }

    private void CreateHardCardBonus(int itemIdx, int unLock)
    {
        GameObject goDeckCard = Instantiate(_cardPrefab);
        Transform deckCardTr = goDeckCard.transform;
        UIDeckCard deckCard = goDeckCard.GetComponent<UIDeckCard>();

        // Destroy is deferred to the end of the frame, so childCount stays stable during this
        // loop. The new card is parented only after the loop, so it is not removed with the old
        // previews.
        for (int i = 0; i < _cardObj.gameObject.transform.childCount; i++)
        {
            Transform tobeRemober = _cardObj.transform.GetChild(i);
            Destroy(tobeRemober.gameObject);
        }

        deckCardTr.SetParent(_cardObj.transform);
        deckCardTr.localScale = new Vector3(1.2f, 1.2f, 1f);
        deckCardTr.localPosition = new Vector3(0, 70f, 0f);

        goDeckCard.SetActive(true);

        UserCardData _userCardData = null;
        if (MNUserData.instance._userCardDataDic.ContainsKey(itemIdx))
        {
            _userCardData = MNUserData.instance._userCardDataDic[itemIdx];
        }
        
        CardBasic card_basic = MNSpecData.instance.GetCardData(itemIdx);

        // bLock is true whenever unLock is nonzero, and false only for 0.
        bool bLock = unLock == 0 ? false : true;

        // An owned card is shown from the player's own card data. Otherwise the static spec data
        // for the index is used.
        if (_userCardData != null)
        {
            deckCard.Init(_userCardData, clickCard, bLock, true, false, false, true);
        }
        else
        {
            deckCard.Init(card_basic, clickCard, bLock, true);
        }

        _deckCard = deckCard;
    }

    private void clickCard()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        PopupCardInfo.instance.Init(_deckCard._cardData, eInGameType.Challenge);
    }

    public void OnClickBuy()
    {
        int round = MNUserData.instance._challengeInfo.round_next;

        MNNetwork.instance.Protocol_challenge_buy_payment_Req(round, myGShopDt.ItemIdx, myGShopDt.Rank, myGShopDt.Unlock,
            () =>
            {
                // This runs on the server reply. Only the first entry of exist_card, or failing
                // that of new_card, is announced, and only a new card lights the deck notification
                // icon.
                if (MNSpecData.instance._refreshProductInfo.add_card.exist_card.Count > 0)
                {
                    CardBasic cData = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.exist_card[0].Idx);
                    MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(cData.eCard.ToString())));
                }
                else if (MNSpecData.instance._refreshProductInfo.add_card.new_card.Count > 0)
                {
                    CardBasic cData = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.new_card[0].Idx);
                    MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(cData.eCard.ToString())));

                    CvsBottomBar.instance.deckNotiIcon.Init(true);
                }

                // The entry is marked sold out after any reply, even when both card lists are
                // empty.
                _soldoutObj.SetActive(true);

            }
        );
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
}
