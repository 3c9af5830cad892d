/*
 * Shows one item of the challenge goblin shop and buys it. Init stores the SpecChallengeGShop
 * entry and spawns a fresh card under _cardObj through CreateHardCardBonus. It then sets the
 * subtitle, title, price icon and price from the entry's ExistCard, Unlock, PriceType and Price
 * values. OnClickBuy sends a purchase request for the current challenge round, and its callback
 * shows an alert with the card's name and marks the cell sold out. Tapping the card opens the card
 * info popup for the card created most recently.
 */
using UnityEngine;
using UnityEngine.UI;
using Mosframe;

public class UIGoblinShopCell : MonoBehaviour
{
    public Text _txtTitle;
    public Text _txtSubTitle;

    public GameObject _lockCardTxtObj;

    public GameObject _cardPrefab;
    public GameObject _cardObj;

    UIDeckCard _deckCard;

    public Button _btnBuy;

    public Text _txtPrice;

    public GameObject _goldIconObj;
    public GameObject jewelIconObj;


    public GameObject _soldoutObj;

    private SpecChallengeGShop myGShopDt;

    void Awake() 
    {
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

		// The card is rebuilt on each Init and replaces the previous one.
		CreateHardCardBonus(myGShopDt.ItemIdx, myGShopDt.Unlock);

		_lockCardTxtObj.SetActive(false);
		_txtSubTitle.gameObject.SetActive(true);

		// ExistCard 1 shows the owned text; otherwise, Unlock 0 shows the lock label in place of
		// the subtitle.
		if (myGShopDt.ExistCard == 1)
		{
			//가지고 있음
			_txtSubTitle.text = MNSpecData.instance.GetText("challenge_042");
		}
		else
		{
			if (myGShopDt.Unlock == 0)
			{
				_lockCardTxtObj.SetActive(true);
				_txtSubTitle.gameObject.SetActive(false);
			}
			else
			{
				_txtSubTitle.text = MNSpecData.instance.GetText("challenge_041");
			}

		}
		//Card Name + ItemCnt
		var cardInfo = MNSpecData.instance.GetCardData(myGShopDt.ItemIdx);
		string cardName = MNSpecData.instance.GetText(cardInfo.eCard.ToString());
		// The title reads as the localised card name followed by the count, for example "Name x3".
		_txtTitle.text = string.Format("{0} x{1}", cardName, myGShopDt.ItemCnt);


		//Price Icon
		_goldIconObj.SetActive(false);
		jewelIconObj.SetActive(false);

		// PriceType 1 shows the gold icon and 2 the jewel icon; any other value shows neither.
		if (myGShopDt.PriceType == 1) _goldIconObj.SetActive(true);
		else if (myGShopDt.PriceType == 2) jewelIconObj.SetActive(true);

		//Price
		_txtPrice.text = myGShopDt.Price.ToString();

		_soldoutObj.SetActive(false);
	}

	void CreateHardCardBonus(int itemIdx, int unLock)
    {
        GameObject newCardObj = GameObject.Instantiate(_cardPrefab);
        Transform newCardTransform = newCardObj.transform;
        UIDeckCard newCardInst = newCardObj.GetComponent<UIDeckCard>();

        // Old children are destroyed before the new card is parented, so the new card is not
        // caught by this loop; Destroy takes effect at the end of the frame.
        for (int i = 0; i < _cardObj.gameObject.transform.childCount; i++)
        {
            GameObject.Destroy(_cardObj.transform.GetChild(i).gameObject);
        }

        newCardTransform.SetParent(_cardObj.transform);
        newCardTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
        newCardTransform.localPosition = new Vector3(0, 70, 0);
        newCardObj.SetActive(true);

        UserCardData getCardData = null;
        // A card the user owns is shown from their own data, and any other card from spec data.
        if (MNUserData.instance._userCardDataDic.ContainsKey(itemIdx) == true)
        {
            getCardData = (MNUserData.instance._userCardDataDic[itemIdx]);
        }

        CardBasic cardData = MNSpecData.instance.GetCardData(itemIdx);
        // Unlock 0 shows the card as not possessed, and any other value as possessed.
        var isPossess = unLock == 0 ? false : true; ;

        if (getCardData != null)
        {
            newCardInst.Init(getCardData, clickCard, isPossess, true, false, false, true, false, null);
        }
        else
        {
            newCardInst.Init(cardData, clickCard, isPossess, true, false, true);
        }

        _deckCard = newCardInst;
    }

    void clickCard()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);
        PopupCardInfo.instance.Init(_deckCard._cardData, eInGameType.Challenge, false);
    }

    public void OnClickBuy()
    {
        // The purchase is tied to the round stored in round_next.
        int curChallengeRound = MNUserData.instance._challengeInfo.round_next;
        MNNetwork.instance.Protocol_challenge_buy_payment_Req(curChallengeRound, myGShopDt.ItemIdx, myGShopDt.Rank, myGShopDt.Unlock, () =>
        {
            // The alert names the first card in exist_card if there is one, or else the first in
            // new_card; with neither, only the sold-out mark appears.
            if (MNSpecData.instance._refreshProductInfo.add_card.exist_card.Count > 0)
            {
                CardBasic distinCard = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.exist_card[0].Idx);
                MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(distinCard.eCard.ToString())), 1180);
            }
            else if (MNSpecData.instance._refreshProductInfo.add_card.new_card.Count > 0)
            {
                CardBasic newCard = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.new_card[0].Idx);
                MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(572), MNSpecData.instance.GetText(newCard.eCard.ToString())), 1180);
            }

            _soldoutObj.SetActive(true);
        });

        // The request is only queued by the call above; this call sends the first queued packet.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
}
