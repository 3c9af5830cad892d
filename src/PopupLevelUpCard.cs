/*
 * Shows up to four cards that open at the player's current level through a ModuleItemSetter. For
 * each card, Init builds the frame, thumbnail, pattern and background sprites along with their
 * sizes. The continue button only closes the popup once TOUCHLOCK_TIME seconds have passed since
 * it was enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class PopupLevelUpCard : Popup {

	public Button _btnContinue;
	public ModuleItemSetter module;
	public GameObject titleEng;
	public GameObject titleKor;

	/// <summary>
	/// Despite the name, true here means a continue tap is accepted; it starts false on each enable
	/// and turns true after TOUCHLOCK_TIME.
	/// </summary>
	private bool _touchLock;
	private const float TOUCHLOCK_TIME = 3f;
	
	public override void Awake()
	{
		base.Awake();
		this._btnContinue.onClick.AddListener(OnClickContinue);
		// Whatever was assigned in the inspector is replaced by the ModuleItemSetter on this same
		// object.
		module = GetComponent<ModuleItemSetter>();
		// Exactly one title is active: the Korean one for country "KR" and the English one for
		// every other value.
		titleKor.SetActive(MNUserData.instance.country == "KR");
		titleEng.SetActive(MNUserData.instance.country != "KR");
	}
	
	public override void OnEnable()
	{
		base.OnEnable();

		_touchLock = false;
		DOTween.Sequence().InsertCallback(TOUCHLOCK_TIME, () =>
		                                  {
			_touchLock = true;
		});

		Init();
	}

	void OnDisable()
	{

	}

	public void OnClickContinue()
	{
		if(_touchLock == false)
			return;
		
		OnClose();
	}

	private void Init()
	{
		List<int> cardIndexs = new List<int>();
		List<ModuleItemSetterData> datas = new List<ModuleItemSetterData>();

		foreach (KeyValuePair<eCard, CardBasic> pair in MNSpecData.instance._cardDataDic)
		{
			if(pair.Value.oepnLv == MNUserData.instance.level)
				cardIndexs.Add(pair.Value.index);
		}

		// Only the first four matching cards are used, in the order the spec dictionary yields
		// them.
		int showCardCount = Mathf.Min(cardIndexs.Count, 4);
		for (int j = 0; j < showCardCount; ++j)
		{
			ModuleItemSetterData data = new ModuleItemSetterData();
			data.index = j;
			// Card indexes of 0 or below are skipped, which leaves that entry without sprites.
			if (0 < cardIndexs.Count && 0 < cardIndexs[j])
			{
				CardBasic cardSpecData = MNSpecData.instance.GetCardData(cardIndexs[j]);
				if(cardSpecData != null)
				{
					Sprite frameSprite = GameUtils.GetCardFrameSprite(cardSpecData.rank, (CardType)cardSpecData.type);
					// The "_00" thumbnail variant is tried first, and the plain card name is used
					// when that variant is not found.
					Sprite thumbnailSprite = MNRes.instance.GetThumSprite(cardSpecData.eCard.ToString() + "_00");
					
					if(thumbnailSprite == null)
					{
						thumbnailSprite = MNRes.instance.GetThumSprite(cardSpecData.eCard.ToString());
					}
					
					Sprite patternSprite = null;
					Sprite backgroundSprite = null;
					
					Sprite traitSprite = MNRes.instance.GetTraitIcon((int)cardSpecData.trait - 1);
					
					// General cards use the hero frame size, pattern and background; every other
					// type uses the normal card sizes.
					if (cardSpecData.type == eUnitType.General)
					{
						data.imageFrontSize = new Vector2(324, 458);
						data.imageFrontScale = 0.4f;
						
						patternSprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(cardSpecData.race, true));
						backgroundSprite = MNRes.instance.GetRateHeroBgSprite(cardSpecData.rank-1);
						data.imageBackSize = UIDeckCard.SIZE_HERO_PATTERN;
						data.imageBackScale = 0.41f;
					}
					else
					{
						data.imageFrontSize = new Vector2(258, 320);
						data.imageFrontScale = 0.5f;
						
						patternSprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(cardSpecData.race, false));
						backgroundSprite = MNRes.instance.GetRateBgSprite(cardSpecData.rank-1);
						data.imageBackSize = UIDeckCard.SIZE_NORMAL_PATTERN;
						data.imageBackScale = 0.4f;
					}
					
					data.imageFrontSpr = frameSprite;
					
					data.imageMiddleFrontSpr = thumbnailSprite;
					
					
					data.imageMiddleBackSpr = patternSprite;
					data.imageMiddleBackScale = 0.4f;
					
					data.imageBackSpr = backgroundSprite;
				}
			}
			
			// Entries without a thumbnail are dropped, so the list can be shorter than
			// showCardCount while the kept entries retain their original index j.
			if(null != data.imageMiddleFrontSpr)
			{
				datas.Add(data);
			}
		}
		module.SetDataList(datas, 0.3f);

	}
}
