/*
 * Shows a box-opening reward popup. SetReward turns reward entries into slot data and plays a box
 * effect over them. The effect button then either speeds up a running effect or advances it. Once
 * ShowEffect reports true, the effect and its button are hidden and the slot layout and claim
 * button appear. Claiming notifies the box slot canvas, moves pending energy, jewel and gold into
 * the user data, and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class PopupBoxRewardCommon : Popup
{
	/// <summary>
	/// Static, so one value is shared by every instance; SetRewardCoroutine copies whatever it
	/// holds at that moment into BoxEffectCommon.boxIndex.
	/// </summary>
	public static int boxIndex = 1;

	/// <summary>
	/// Runs once and caches module, the button listener and boxEffectCommon, all of which the
	/// coroutine and click handlers use without null checks.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		Debug.Log("PopupBoxRewardCommon Awake");
		module = GetComponent<ModuleItemSetter>();
		boxEffectButton.onClick.AddListener(OnClickBoxEffect);

		CreateBoxEffectCommon();
	}

	private void CreateBoxEffectCommon()
	{
		boxEffectCommon = Instantiate(boxEffectCommonPrefab).GetComponent<BoxEffectCommon>();
		// SetParent keeps the world transform, so local position and scale are reset afterwards to
		// sit the effect exactly at boxEffectRoot's origin.
		boxEffectCommon.transform.SetParent(boxEffectRoot);
		boxEffectCommon.transform.localPosition = Vector3.zero;
		boxEffectCommon.transform.localScale = Vector3.one;
	}

	public void SetReward(List<RewardBoxCommon> rewardBoxCommonList)
	{
		StartCoroutine(SetRewardCoroutine(rewardBoxCommonList));
	}

	IEnumerator SetRewardCoroutine(List<RewardBoxCommon> rewardBoxCommonList)
	{
		// The null check comes after the one-frame wait, so a null list still waits, then exits
		// without quest progress or UI changes.
		yield return new WaitForEndOfFrame();

		if (rewardBoxCommonList is null) yield break;

		// Counted once per call before the list is read, so an empty list still records a box
		// opening.
		GameUtils.IncreaseQuestProgress(eDQType.OpenBox, 0);

		List<ModuleItemSetterData> datas = new List<ModuleItemSetterData>();
		for (int i = 0; i < rewardBoxCommonList.Count; i++)
		{
			ModuleItemSetterData data = new ModuleItemSetterData();
			data.index = i;
			data.intVal6 = rewardBoxCommonList[i].ItemTypeIdx;
			data.imageBackSize = new Vector2(120f, 154f);
			// Item types outside these four cases keep only the default back size plus the shared
			// fields set after the switch.
			switch ((eShopItmType)rewardBoxCommonList[i].ItemTypeIdx)
			{
				case eShopItmType.Gold:
					data.descStr = MNSpecData.instance.GetText(385);//코인
					data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_coin);
					data.intVal2 = rewardBoxCommonList[i].Count;
					Debug.Log("!!Gold");
					break;
				case eShopItmType.Jewel:
					data.descStr = MNSpecData.instance.GetText(384);//보석
					data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_jewel);
					data.intVal2 = rewardBoxCommonList[i].Count;
					break;
				case eShopItmType.Energy:
					data.descStr = MNSpecData.instance.GetText(386);//에너지
					data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_energy);
					data.intVal2 = rewardBoxCommonList[i].Count;
					break;
				case eShopItmType.Card:
					Debug.Log($"44444444 / {rewardBoxCommonList[i].ItemIdx}");
					CardBasic card = MNSpecData.instance.GetCardData(rewardBoxCommonList[i].ItemIdx);
					// An unknown card id leaves the entry without sprites or piece data and skips
					// the GetCardInBox quest progress.
					if (card != null) {
						data.descStr = MNSpecData.instance.GetText(card.eCard.ToString());
						data.intVal = card.rank;

						Sprite frontFrame = GameUtils.GetCardFrameSprite(card.rank, (CardType)card.type);
						Sprite middleFrontThum = MNRes.instance.GetThumSprite(card.eCard.ToString() + "_00");
						// Falls back to the thumbnail without the "_00" suffix when the suffixed
						// one is missing.
						if (middleFrontThum == null) middleFrontThum = MNRes.instance.GetThumSprite(card.eCard.ToString());
						Sprite middleBackPattern = null;
						Sprite backRateBg = null;
						Sprite trait = MNRes.instance.GetTraitIcon((int)card.trait - 1);

						if (card.type == eUnitType.General)
						{
							data.imageFrontSize = new Vector2(324f, 458f);
							data.imageFrontScale = 0.4f;
							middleBackPattern = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(card.race, true));
							backRateBg = MNRes.instance.GetRateHeroBgSprite(card.rank - 1);

							data.imageBackSize = UIDeckCard.SIZE_HERO_PATTERN;
							data.imageBackScale = 0.41f;
						}
						else
						{
							data.imageFrontSize = new Vector2(258f, 320f);
							data.imageFrontScale = 0.5f;
							middleBackPattern = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(card.race, false));
							backRateBg = MNRes.instance.GetRateBgSprite(card.rank - 1);

							data.imageBackSize = UIDeckCard.SIZE_NORMAL_PATTERN;
							data.imageBackScale = 0.4f;
						}

						data.imageFrontSpr = frontFrame;
						data.imageMiddleFrontSpr = middleFrontThum;
						data.imageMiddleBackSpr = middleBackPattern;
						data.imageMiddleBackScale = 0.4f;
						data.imageBackSpr = backRateBg;
						data.intVal2 = rewardBoxCommonList[i].Count;
						// A negative difference means the received pieces crossed a level-up.
						// Example: level 3, piece 2, Count 5 gives 2 - 5 < 0, so the slot shows
						// level 2 with pieces 2 + need(2).
						if ((rewardBoxCommonList[i].piece - rewardBoxCommonList[i].Count) < 0)
						{
							data.intVal4 = rewardBoxCommonList[i].level - 1; //level
							data.intVal5 = GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level - 1);//needpiece
							data.intVal3 = rewardBoxCommonList[i].piece + GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level - 1); //piece
						}
						else
						{
							data.intVal4 = rewardBoxCommonList[i].level;
							data.intVal5 = GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level);
							data.intVal3 = rewardBoxCommonList[i].piece;
						}

						GameUtils.IncreaseQuestProgress(eDQType.GetCardInBox, rewardBoxCommonList[i].Count);
					}

					break;
			}
			// The count is prefixed with "X" for every entry, including unrecognised types.
			data.valueStr = "X" + Util.GetThousandCommaText(rewardBoxCommonList[i].Count);
			// Reverse index: with three rewards the entries get 2, 1, 0.
			data.intVal7 = rewardBoxCommonList.Count -i - 1;
			// data is declared inside the loop, so each lambda captures its own entry rather than
			// the last one.
			data.action = () =>
						{
							Debug.Log("OnClick" + data.descStr);
						};
			datas.Add(data);
		}
		// Both the module and the effect receive the same list. The slot layout stays hidden until
		// the effect finishes.
		module.SetDataList(datas, 0.3f);
		module.slotRayout.gameObject.SetActive(false);
		boxEffectCommon.gameObject.SetActive(true);
		BoxEffectCommon.boxIndex = boxIndex;
		boxEffectCommon.SetDataList(datas, this);

		boxEffectButton.gameObject.SetActive(true);

		claimButton.gameObject.SetActive(false);

		// Starts the first effect step; its result is ignored here.
		boxEffectCommon.ShowEffect();
	}

	public void OnClickBoxEffect()
	{
		// While an effect runs, a tap only raises Time.timeScale to 3 and pauses the sound. This
		// method never sets the time scale back.
		if (boxEffectCommon.isProcess)
		{
			Time.timeScale = 3;
			MGSound.instance.PauseSingleEff();
			return;
		}
		Debug.Log("OnClickBoxEffect ");

		// A true result means the last step was shown, so the effect is swapped for the slots and
		// the claim button.
		if (boxEffectCommon.ShowEffect())
		{
			boxEffectCommon.gameObject.SetActive(false);
			boxEffectButton.gameObject.SetActive(false);
			module.slotRayout.gameObject.SetActive(true);

			claimButton.gameObject.SetActive(true);
		}
	}


	public void OnClickClaim()
	{
		Debug.Log("OnClickClaim");
		if (CvsBoxSlot.instance != null)
		{
			CvsBoxSlot.instance.DoAfterBoxRewardCommon();
		}

		GoodsCheck();

		OnClose();
	}

	/// <summary>
	/// Each nonzero pending amount is either added directly when there is no top bar, or handed to
	/// a top bar tail effect starting at the claim button. Either way it is zeroed, so a second
	/// call does nothing.
	/// </summary>
	public void GoodsCheck()
    {
		if (MNUserData.instance.add_energy != 0)
        {
			if (CvsTopBar.instance == null)
			{
				MNUserData.instance.energy += MNUserData.instance.add_energy;
				MNUserData.instance.add_energy = 0;
			}
			else
			{
				CvsTopBar.instance.CreateEnergyTailEffect(claimButton.transform.position, MNUserData.instance.add_energy);
				MNUserData.instance.add_energy = 0;
            }
		        
        }

		if (MNUserData.instance.add_jewel != 0)
        {
			if(CvsTopBar.instance == null)
			{
				MNUserData.instance.jewel += MNUserData.instance.add_jewel;
				MNUserData.instance.add_jewel = 0;
			}
			else
            {
				CvsTopBar.instance.CreateJewelTailEffect(claimButton.transform.position, MNUserData.instance.add_jewel);
				MNUserData.instance.add_jewel = 0;
            }
		}

		if (MNUserData.instance.add_gold != 0)
		{
			if (CvsTopBar.instance == null)
			{
				MNUserData.instance.gold += MNUserData.instance.add_gold;
				MNUserData.instance.add_gold = 0;
			}
			else
			{
				CvsTopBar.instance.CreateCoinTailEffect(claimButton.transform.position, MNUserData.instance.add_gold);
				MNUserData.instance.add_gold = 0;
			}
				
		}

	}
	
}
