/*
 * Info popup listing what box boxIndex can contain: it loads the chest sprite and name, builds one
 * display entry per item in the box's spec, and passes them to the item module.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupEpisodeRewardBoxInfo : Popup {

	/// <summary>
	/// Read on each OnEnable, so it must be set before the popup is shown.
	/// </summary>
	public static int boxIndex = 0; 
	public static EpisodeRewardType episodeRewardType = EpisodeRewardType.BossClear; 

	public ModuleItemSetter module;
	
	public Text _txtChestName;
	public Image _imgChest;

	public override void Awake()
	{
		base.Awake();
        Debug.Log("PopupEpisodeRewardBoxInfo Awake");
		module = GetComponent<ModuleItemSetter>();
	}

	/// <summary>
	/// Lists the possible contents of box boxIndex with quantity ranges. The loop below
	/// is skipped when boxInfo is null.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		SpecRewardBoxInfo boxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(boxIndex);
		
		
		if(boxInfo != null) {
			_imgChest.sprite = ResourceLoader.LoadBoxSpriteForEffect(boxInfo.BoxImg, false);
		}

		// The name key is built as "box_" plus the index, e.g. "box_5" for index 5, and is set
		// even when boxInfo is null.
		_txtChestName.text = MNSpecData.instance.GetText("box_" + boxIndex);

		List<ModuleItemSetterData> datas = new List<ModuleItemSetterData>();

		for(int i = 0; boxInfo != null && i < boxInfo.items.Count; i++) {
			ModuleItemSetterData data = new ModuleItemSetterData();

			data.index = i;

			switch(boxInfo.items[i].ItemType) {

				case 1: // 골드
					data.imageFrontSpr = MNRes.instance._sprRewardGold;
					data.descStr = string.Empty;
				break;
				case 2: //젬
					data.imageFrontSpr = MNRes.instance._sprRewardJewel;
					data.descStr = string.Empty;
				break;
				case 3: //에너지
					data.imageFrontSpr = MNRes.instance._sprRewardEnergy;
					data.descStr = string.Empty;
					data.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.Energy);
				break;
				case 4: // 랜덤 카드
					// A single tier picks its sprite by offsetting the SpriteName value by
					// TierMin; a tier range shows the generic cards icon.
					if(boxInfo.items[i].TierMin == boxInfo.items[i].TierMax) {

						data.imageFrontSpr = ResourceLoader.LoadSprite((SpriteName)(37 + boxInfo.items[i].TierMin));
					} else {
						data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_cards);
					}
					
					data.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.RandomCard);
				break;

			}

			//수량
			if(boxInfo.items[i].Min == boxInfo.items[i].Max) {
				// Equal bounds show one number; otherwise a range such as Min 100, Max 300 becomes
				// "100 ~ 300".
				data.valueStr = Util.GetThousandCommaText(boxInfo.items[i].Min);
			} else {
				data.valueStr = Util.GetThousandCommaText(boxInfo.items[i].Min) + " ~ " + Util.GetThousandCommaText(boxInfo.items[i].Max);
			}

			data.action = () =>{
				Debug.Log("OnClick" + data.descStr);
			};
			datas.Add(data);

		}

		module.SetDataList(datas, 0.3f);



	}

	public void OnClickClaim()
	{
		OnClose();
	}

	/// <summary>
	/// The back key closes the popup through the same path as the claim button.
	/// </summary>
	public override void OnClickBackKey() {
		OnClickClaim();
	}
}
