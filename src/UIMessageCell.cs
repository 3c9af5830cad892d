/*
 * Shows one mailbox message as a row of a dynamic scroll view and lets the player claim its
 * reward. The scroll view passes a row index to onUpdateItem, which reads that entry from the
 * shared MNSpecData message list and sets the icon, background colour, title, count and remaining
 * time from the goods type and message type. Pressing the send button registers this cell with
 * PopupMailbox and queues a receive request. When the request's callback runs, the cell shows the
 * reward, removes the message from the shared list and refreshes the mailbox. Update counts the
 * remaining time down each frame and removes the message once it reaches zero.
 */
using System;
using System.Collections.Generic;
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class UIMessageCell : UIBehaviour, IDynamicScrollViewItem
{
	public Image _imageIcon;
	public Image _imageIconBg;
	public Image _cellBg;
	public Text _txtTitle;
	public Text _txtDesc;
	public Text _txtCnt;
	public Text _txtEndTime;
	public Button _btnSend;
	public MessageInfo _msg;
	public int _msgIndex;

	/// <summary>
	/// Box icons are drawn at half size; every other type is reset to iconScale, because
	/// scroll-view cells are reused for other rows.
	/// </summary>
	readonly Vector3 boxIconScale = new Vector3(0.5f, 0.5f, 1f);
	readonly Vector3 iconScale = Vector3.one;
	protected override void Awake()
	{
		base.Awake();
		// The listener is added once, so a reused cell keeps one handler that acts on whatever
		// _msg it currently holds.
		_btnSend.onClick.AddListener(() => { OnClickReceive(); });
	}

	public void onUpdateItem(int index)
	{
		this.updateCell(index);
	}

	public void updateCell(int idx)
    {
		// If the list is empty, the cell keeps its previous content. Otherwise idx is used as it
		// is, with no range check.
		if (MNSpecData.instance._specMessageInfoList.Count > 0)
        {
			_msgIndex = idx;

			_msg = MNSpecData.instance._specMessageInfoList[idx];

			// The count is switched back on here because CreateBoxBonus hides it and this cell may
			// have shown a box before.
			_txtCnt.gameObject.SetActive(true);

			eGoodsType goodsType = (eGoodsType)_msg.Type;

			// Scale and position are reset before the switch because the box branch changes both,
			// and a reused cell would otherwise keep the box offset.
			_imageIcon.transform.localScale = iconScale;
			_imageIcon.transform.localPosition = Vector3.zero;
			// A goods type that matches no case keeps the sprite and colour from the cell's
			// previous use.
			switch (goodsType)
			{
                case eGoodsType.Gold:
				case eGoodsType.Jewel:
				case eGoodsType.Energy:
				case eGoodsType.WSDouble:
				case eGoodsType.WS:
				case eGoodsType.StarWS:
				case eGoodsType.ArenaTicket:
					CreateCurrencyBonus();
					break;
				case eGoodsType.Card:
				case eGoodsType.NormalCard:
				case eGoodsType.RareCard:
				case eGoodsType.HeroCard:
				case eGoodsType.LegendCard:
					CreateCardBonus();
					break;
				case eGoodsType.Box:
					CreateBoxBonus();
					break;
			}

			_imageIcon.SetNativeSize();

			// An icon wider than the cell is shrunk. For example, a cell 100 wide and an icon 160
			// wide give 0.625, reduced by 0.06 to 0.565 before Util.Round. The factor multiplies
			// the current scale, so for a box it compounds with the 0.5.
			if (_imageIcon.rectTransform.sizeDelta.x > _cellBg.rectTransform.sizeDelta.x)
			{
				var ratio = (float)_cellBg.rectTransform.sizeDelta.x / (float)_imageIcon.rectTransform.sizeDelta.x;
				ratio = Util.Round(ratio - .06f, 1);
				_imageIcon.transform.localScale *= ratio;
			}

			// Codes "2", "7" and "8" share the BUYR text keys. A code not listed here leaves the
			// title and description from the previous message.
			if (_msg.message_type.Equals("0"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_OPR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_OPR");
			}
			else if (_msg.message_type.Equals("1"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_EVTR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_EVTR");
			}
			else if (_msg.message_type.Equals("2"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_BUYR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_BUYR");
			}
			else if (_msg.message_type.Equals("3"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_PUR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_PUR");
			}
			else if (_msg.message_type.Equals("4"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_LVR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_LVR");
			}
			else if (_msg.message_type.Equals("5"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_CTGR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_CTGR");
			}
			else if (_msg.message_type.Equals("6"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_CARDR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_CARDR");
			}
			else if (_msg.message_type.Equals("7"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_BUYR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_BUYR");
			}
			else if (_msg.message_type.Equals("8"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_BUYR");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_BUYR");
			}
			else if (_msg.message_type.Equals("9"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_PUSH");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_PUSH");
			}
			else if (_msg.message_type.Equals("14"))
			{
				_txtTitle.text = MNSpecData.instance.GetText("MSG_TYPE_TRWD");
				_txtDesc.text = MNSpecData.instance.GetText("MSG_FROM_TRWD");
			}
			_txtCnt.text = Util.GetThousandCommaText(Convert.ToInt32(_msg.Cnt));

			// limit_date is parsed and compared with the current UTC time. The difference of the
			// two timestamps is the remaining time, which is zero or negative once expired.
			int targetTime = GameUtils.ConvertToTimestamp(DateTime.Parse(_msg.limit_date));
			int currnt = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

			_txtEndTime.text = $"{Util.GetReplaceTimeFullDay2(targetTime - currnt)}";
		}
    }

	public void OnClickReceive()
    {
		// The popup is given this cell before the request goes out, so that the popup can reach it
		// while handling the response.
		PopupMailbox.instance._msgCellInfo = this;

		// The icon's world position is handed to the network layer for gold, jewel and energy
		// alike, whatever the goods type.
		MNNetwork.instance.SetGoodsGoldPos(_imageIcon.transform.position);
		MNNetwork.instance.SetGoodsJewelPos(_imageIcon.transform.position);
		MNNetwork.instance.SetGoodsEnergyPos(_imageIcon.transform.position);

		// The callback first shows the reward from _msg, then removes the message and refreshes
		// the list.
		MNNetwork.instance.Protocol_message_receive_Req(_msg.mid, _msg.Type, _msg.Idx, delegate {

			this.DoAfterByMessageReceive();

			CellRemove();
		});

		// The receive request is only queued by the call above; this sends the packet at the head
		// of the queue.
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	/// <summary>
	/// Removes the message by reference from the shared list, then has the mailbox rebuild its rows
	/// from that list.
	/// </summary>
	private void CellRemove()
	{
		MNSpecData.instance._specMessageInfoList.Remove(_msg);

		PopupMailbox.instance.RefreshMailbox();
	}

	/// <summary>
	/// limit_date is parsed again every frame. For example, target and current timestamps that are
	/// both 1000 give 0, which removes the message.
	/// </summary>
	private void Update()
	{
		if (_msg != null)
        {
			int targetTime = GameUtils.ConvertToTimestamp(DateTime.Parse(_msg.limit_date));
			int currnt = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

			_txtEndTime.text = $"{Util.GetReplaceTimeFullDay2(targetTime - currnt)}";

			if (targetTime - currnt <= 0)
				CellRemove();
		}
	}

	/// <summary>
	/// Currency rewards hide the card rank background. Gold, WSDouble, WS and StarWS all use the
	/// ShopGold colour.
	/// </summary>
	private void CreateCurrencyBonus()
    {
		eGoodsType type = (eGoodsType)_msg.Type;

		_imageIconBg.gameObject.SetActive(false);
		_imageIcon.sprite = ResourceLoader.LoadCurrencySprite(type, _msg.Cnt);

		switch (type)
        {
			case eGoodsType.Gold:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopGold);
				break;
			case eGoodsType.Jewel:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopJewel);
				break;
			case eGoodsType.Energy:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopEnergy);
				break;
			case eGoodsType.WSDouble:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopGold);
				break;
			case eGoodsType.WS:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopGold);
				break;
			case eGoodsType.StarWS:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopGold);
				break;
			case eGoodsType.ArenaTicket:
				_cellBg.color = MNColor.instance.GetColor(ColorType.ShopArenaTicket);
				break;
		}
	}

	/// <summary>
	/// Card ranks start at 1, so rank - 1 indexes the background. The colour is offset from
	/// ColorType.Normal: rank 1 gives Normal, and rank 2 gives the next ColorType value.
	/// </summary>
	private void CreateCardBonus()
    {
		CardBasic cardBasic = MNSpecData.instance.GetCardData(_msg.Idx);

		_imageIconBg.gameObject.SetActive(true);
		_imageIconBg.sprite = MNRes.instance.GetRateBgSmall(cardBasic.rank - 1);

		// The thumbnail sprite is named after the eCard value for Idx with "_s" appended.
		_imageIcon.sprite = MNRes.instance.GetThumSprite(((eCard)_msg.Idx) + "_s");

		_cellBg.color = MNColor.instance.GetColor(ColorType.Normal + (cardBasic.rank - 1));
	}

	/// <summary>
	/// Box icons are halved, offset to (5, 12) and shown without a count. Box indices without a
	/// case fall back to the BoxIron colour.
	/// </summary>
	private void CreateBoxBonus()
    {
		_imageIconBg.gameObject.SetActive(false);

		SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(_msg.Idx);
		_imageIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);
		_imageIcon.transform.localScale = boxIconScale;
		_imageIcon.transform.localPosition = new Vector3(5, 12, 0);

		_txtCnt.gameObject.SetActive(false);

		switch ((eIdx)_msg.Idx)
        {
			case eIdx.Box_Value_Iron:
				_cellBg.color = MNColor.instance.GetColor(ColorType.BoxIron);
                break;
			case eIdx.Box_Value_Steel:
				_cellBg.color = MNColor.instance.GetColor(ColorType.Normal);
                break;
            case eIdx.Box_Value_Gold:
				_cellBg.color = MNColor.instance.GetColor(ColorType.Rare);
                break;
            case eIdx.Box_Value_Dia:
				_cellBg.color = MNColor.instance.GetColor(ColorType.Hero);
                break;
            case eIdx.Box_Value_Event:
				_cellBg.color = MNColor.instance.GetColor(ColorType.Legend);
                break;
			default:
				_cellBg.color = MNColor.instance.GetColor(ColorType.BoxIron);
                break;
        }
    }

	/// <summary>
	/// Currency and card rewards are shown through PopupRewardCommon, with cards also passing
	/// ItemIdx. If OnActiveCanvas returns null or another type, nothing is shown.
	/// </summary>
	public void DoAfterByMessageReceive()
    {
		eGoodsType goodsType = (eGoodsType)_msg.Type;

		switch (goodsType)
		{
			case eGoodsType.Gold:
			case eGoodsType.Jewel:
			case eGoodsType.Energy:
			case eGoodsType.WSDouble:
			case eGoodsType.WS:
			case eGoodsType.StarWS:
			case eGoodsType.ArenaTicket:
				PopupRewardCommon popupRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
				if (popupRewardCommon != null)
				{
					RewardCommonData rewardCommonData = new RewardCommonData();
					rewardCommonData.ItemTypeIdx = (eGoodsType)_msg.Type;
					rewardCommonData.Count = _msg.Cnt;

					popupRewardCommon.SetExplicitReward(new List<RewardCommonData>() { rewardCommonData });
				}
				break;
			case eGoodsType.Box:
				// Boxes are opened through the network layer, using the goods and added cards held
				// in _refreshProductInfo together with the box index.
				MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshProductInfo.goodsDt,
					MNSpecData.instance._refreshProductInfo.add_card, _msg.Idx);
				break;
			case eGoodsType.Card:
            case eGoodsType.NormalCard:
			case eGoodsType.RareCard:
			case eGoodsType.HeroCard:
			case eGoodsType.LegendCard:
				PopupRewardCommon popupRewardCommon2 = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
				if (popupRewardCommon2 != null)
				{
					RewardCommonData rewardCommonData = new RewardCommonData();
					rewardCommonData.ItemTypeIdx = (eGoodsType)_msg.Type;
					rewardCommonData.ItemIdx = _msg.Idx;
					rewardCommonData.Count = _msg.Cnt;

					popupRewardCommon2.SetExplicitReward(new List<RewardCommonData>() { rewardCommonData });
				}
				break;
		}
	}
}
