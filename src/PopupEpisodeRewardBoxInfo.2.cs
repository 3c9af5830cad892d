/*
 * Lists the possible contents of the box at boxIndex. Each enable rebuilds one display entry per
 * spec item, picking an icon by item type and a quantity label, and passes the list to the
 * ModuleItemSetter fetched in Awake. Claim and the back key both just close the popup.
 */
using ClientData;
using System.Collections.Generic;
using UnityEngine;
using static ClientEnums;
using UnityEngine.Events;

public partial class PopupEpisodeRewardBoxInfo : Popup
{
	public override void Awake()
	{
		base.Awake();
		Debug.Log("PopupEpisodeRewardBoxInfo Awake");
		module = GetComponent<ModuleItemSetter>();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// The sprite load and the item loop below both skip a missing spec.
		SpecBoxInfo spec = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
		if (spec != null)
			_imgChest.sprite = ResourceLoader.LoadBoxSpriteForEffect(spec.BoxImg);

		_txtChestName.text = MNSpecData.instance.GetText("box_" + boxIndex);

		List<ModuleItemSetterData> ModuleItemSetterDataList = new List<ModuleItemSetterData>();

		for (int idx = 0; spec != null && idx < spec.items.Count; idx++)
		{
			var DataModel = new ModuleItemSetterData();
			DataModel.index = idx;
			// An item type outside these four cases leaves imageFrontSpr unset for that entry.
			switch (spec.items[idx].ItemType)
			{
				case (int)eItemType.GOLD:
					DataModel.imageFrontSpr = MNRes.instance._sprRewardGold;
					DataModel.descStr = string.Empty;
					break;
				case (int)eItemType.JEWEL:
					DataModel.imageFrontSpr = MNRes.instance._sprRewardJewel;
					DataModel.descStr = string.Empty;
					break;
				case (int)eItemType.ENERGY:
					DataModel.imageFrontSpr = MNRes.instance._sprRewardEnergy;
					DataModel.descStr = string.Empty;
					DataModel.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.Energy);
					break;
				case (int)eItemType.CARD:
					// A fixed tier picks the card icon offset from the bronze sprite by TierMin; a
					// tier range shows the generic cards icon.
					if (spec.items[idx].TierMin == spec.items[idx].TierMax)
						DataModel.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_card_bronze + spec.items[idx].TierMin);
					else
						DataModel.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_cards);
					DataModel.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.RandomCard);
					break;
			}

			// Equal bounds show one number; otherwise Min 100 and Max 500 become "100 ~ 500", each
			// part formatted by Util.GetThousandCommaText.
			if(spec.items[idx].Min == spec.items[idx].Max)
				DataModel.valueStr = Util.GetThousandCommaText(spec.items[idx].Min);
			else
				DataModel.valueStr = string.Concat(Util.GetThousandCommaText(spec.items[idx].Min),
											" ~ ",
											Util.GetThousandCommaText(spec.items[idx].Max));
			// DataModel is declared inside the loop, so each closure logs its own entry.
			DataModel.action = 
				() =>
				{
					Debug.Log("OnClick" + DataModel.descStr);
				};
			ModuleItemSetterDataList.Add(DataModel);
		}
		module.SetDataList(ModuleItemSetterDataList, 0.3f);
	}

	public void OnClickClaim()
	{
		OnClose();
	}

    public override void OnClickBackKey()
    {
        OnClickClaim();
    }
}
