/*
 * Mailbox popup. Opening it scrolls the list to the top and refreshes the item count, the
 * empty-message text and the top-bar mail badge from the message list and the user's message
 * count. DoAfterByMessageReceive reacts to a received message by its type. Gold and jewel play an
 * add effect from the message icon, a box opens the reward box with the refreshed product info,
 * and a card shows an alert naming the card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class PopupMailbox : Popup
{
    public override void Awake()
    {
        base.Awake();

        instance = this;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Resets the scroll content to the top every time the mailbox opens.
        _contentsRt.anchoredPosition = new Vector2(0f, 0f);
        RefreshMailbox();
    }

    public void RefreshMailbox()
    {
        _scrollViewList.totalItemCount = MNSpecData.instance._specMessageInfoList.Count;

        // _msg_count is forced to 0 only when the list is empty; otherwise it keeps its value. The
        // empty text and the hidden badge follow _msg_count, not the list size.
        if (MNSpecData.instance._specMessageInfoList.Count == 0)
        {
            MNUserData.instance._msg_count = MNSpecData.instance._specMessageInfoList.Count;
        }

        _txtEmptyMsg.gameObject.SetActive(false);

        if (MNUserData.instance._msg_count == 0)
        {
            _txtEmptyMsg.gameObject.SetActive(true);
            CvsTopBar.instance.badgeMail.SetActive(false);
        }
    }

    public void DoAfterByMessageReceive(int itemCount = 0)
    {
        // The message's Type is read as a shop item type, which chooses the reaction below.
        eShopItmType shopType = (eShopItmType)_msgCellInfo._msg.Type;

        switch (shopType)
        {
            case eShopItmType.Gold:
                StartCoroutine(Util.processAddEff(5, _msgCellInfo._msg.Type, _msgCellInfo._imageIcon.transform.position));
                break;
            case eShopItmType.Energy:
                // Energy messages have no effect here.
                break;
            case eShopItmType.Jewel:
                StartCoroutine(Util.processAddEff(5, _msgCellInfo._msg.Type, _msgCellInfo._imageIcon.transform.position));
                break;
            case eShopItmType.Box:
                MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshProductInfo.add_gold, MNSpecData.instance._refreshProductInfo.add_jewel,
                MNSpecData.instance._refreshProductInfo.add_energy, MNSpecData.instance._refreshProductInfo.add_card, _msgCellInfo._msg.Idx);
                break;
            case eShopItmType.Card:
                CardBasic c = null;

                // Names the first existing card, or if there is none, the first new card.
                if (MNSpecData.instance._refreshProductInfo.add_card.exist_card.Count > 0)
                {
                    c = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.exist_card[0].Idx);
                }
                else if (MNSpecData.instance._refreshProductInfo.add_card.new_card.Count > 0)
                {
                    c = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshProductInfo.add_card.new_card[0].Idx);
                }

                // A count above 1 uses text 600 with the card name and count; otherwise text 599
                // with only the name.
                if (itemCount > 1)
                {
                    MNRes.instance.ShowSimpleAlert(
                        string.Format(MNSpecData.instance.GetText(600), MNSpecData.instance.GetText(c.eCard.ToString()), itemCount));
                }
                else
                {
                    MNRes.instance.ShowSimpleAlert(
                        string.Format(MNSpecData.instance.GetText(599), MNSpecData.instance.GetText(c.eCard.ToString())));
                }

                break;
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }
}
