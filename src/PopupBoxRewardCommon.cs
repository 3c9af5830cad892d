/*
 * Shows the rewards of an opened box in two stages: a box-opening effect that plays first, then a
 * slot list of the rewards with a claim button. SetReward turns each reward entry into display
 * data and hands the same list to the module and to the effect object. OnClickBoxEffect either
 * speeds up a running effect or advances it, and swaps in the slot list and claim button once the
 * effect reports it is done. Claiming flushes the user's pending goods into the top-bar effects or
 * the totals before closing.
 */
using DG.Tweening;
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBoxRewardCommon : Popup
{
	/// <summary>
	/// Set in Awake before base.Awake runs, so it already points at this popup during base setup.
	/// </summary>
	public static PopupBoxRewardCommon instance;
	/// <summary>
	/// Copied into BoxEffectCommon.boxIndex each time the popup is enabled, so callers must set it
	/// before showing the popup.
	/// </summary>
	public static int boxIndex = 1;

	public ModuleItemSetter module;

	public Text _txtChestName;
	public GameObject boxEffectCommonPrefab;
	public BoxEffectCommon boxEffectCommon;

	public Transform boxEffectRoot;
	public Button boxEffectButton;

	public Button claimButton;

	/// <summary>
	/// Resets the popup to its first stage on every show: box effect and its button visible, claim
	/// button hidden, wait effect playing.
	/// </summary>
	public override void OnEnable() {
		base.OnEnable();
		boxEffectCommon.gameObject.SetActive(true);
		BoxEffectCommon.boxIndex = boxIndex;
		boxEffectButton.gameObject.SetActive(true);
		claimButton.gameObject.SetActive(false);

		boxEffectCommon.ShowOpenWaitEffect();
    }

	/// <summary>
	/// Awake runs before the first OnEnable, so the effect instance built here exists by the time
	/// OnEnable uses it.
	/// </summary>
	public override void Awake()
	{
		instance = this;
		base.Awake();
        Debug.Log("PopupBoxRewardCommon Awake");
		module = GetComponent<ModuleItemSetter>();
		boxEffectButton.onClick.AddListener(OnClickBoxEffect);

		CreateBoxEffectCommon();
	}

	/// <summary>
	/// The instance is parented under boxEffectRoot, then its local position and scale are reset so
	/// it sits at the root's origin at unit size.
	/// </summary>
	void CreateBoxEffectCommon()
	{
		boxEffectCommon = Instantiate(boxEffectCommonPrefab).GetComponent<BoxEffectCommon>();
		boxEffectCommon.transform.SetParent(boxEffectRoot);
		boxEffectCommon.transform.localPosition = Vector3.zero;
		boxEffectCommon.transform.localScale = Vector3.one;
	}

	public void SetReward(List<RewardBoxCommon> rewardBoxCommonList)
	{
		StartCoroutine(SetRewardCoroutine(rewardBoxCommonList));
	}

	System.Collections.IEnumerator SetRewardCoroutine(List<RewardBoxCommon> rewardBoxCommonList)
	{
		// Defers the rest of the work until the end of the current frame.
		yield return new WaitForEndOfFrame();
		
		// A null list stops here with no quest progress counted; an empty list still counts one
		// box opening and sends an empty list on.
		if(rewardBoxCommonList == null) {
			yield break;
		}

		GameUtils.IncreaseQuestProgress (eDQType.OpenBox);
		List<ModuleItemSetterData> datas = new List<ModuleItemSetterData>();

		for(int i = 0; i < rewardBoxCommonList.Count; i++) {
			ModuleItemSetterData data = new ModuleItemSetterData();

			data.index = i;
			data.intVal6 = rewardBoxCommonList[i].ItemTypeIdx;
			data.imageBackSize = new Vector2(120,154);

			switch((eGoodsType)rewardBoxCommonList[i].ItemTypeIdx) {
				case eGoodsType.Gold:
						data.descStr = MNSpecData.instance.GetText(385);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_coin);
						data.intVal2 = rewardBoxCommonList[i].Count;
						Debug.Log("!!Gold");
					break;
				case eGoodsType.Jewel:
						data.descStr = MNSpecData.instance.GetText(384);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_jewel);
						data.intVal2 = rewardBoxCommonList[i].Count;
					break;
				case eGoodsType.Energy:
						data.descStr = MNSpecData.instance.GetText(386);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_energy);
						data.intVal2 = rewardBoxCommonList[i].Count;
					break;
				case eGoodsType.WSDouble:
						data.descStr = MNSpecData.instance.GetText(1044);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_doubler);
						data.intVal2 =rewardBoxCommonList[i].Count;
					break;
				case eGoodsType.WS:
						data.descStr = MNSpecData.instance.GetText(1063);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_stone);
						data.intVal2 =rewardBoxCommonList[i].Count;
					break;
				case eGoodsType.StarWS:
						data.descStr = MNSpecData.instance.GetText(1064);
						data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_wstone);
						data.intVal2 =rewardBoxCommonList[i].Count;
					break;
				// Card rewards take their text, frame, thumbnail, pattern and rank background from
				// the card data; if no card data is found, no text or sprites are set, though the
				// count text and order below are still filled in.
				case eGoodsType.Card:
						CardBasic cardInfo = MNSpecData.instance.GetCardData (rewardBoxCommonList[i].ItemIdx);
						if (cardInfo != null) {
							data.descStr = MNSpecData.instance.GetText(cardInfo.eCard.ToString());
							data.intVal = cardInfo.rank;
							Sprite spr_front = GameUtils.GetCardFrameSprite (cardInfo.rank, (CardType)cardInfo.type);
							// The "_00" thumbnail is tried first; the bare card name is the
							// fallback when it returns null.
							Sprite spr_center = MNRes.instance.GetThumSprite (cardInfo.eCard.ToString() + "_00");
							if (spr_center == null) {
								spr_center = MNRes.instance.GetThumSprite (cardInfo.eCard.ToString());
							}
							Sprite spr_back = null;
							Sprite spr_rate = null;
							Sprite spr_trait = MNRes.instance.GetTraitIcon ((int)cardInfo.trait - 1);
							if (cardInfo.type == eUnitType.General) {
								data.imageFrontSize = new Vector2 (324,458);
								data.imageFrontScale = 0.4f;
								spr_back = MNRes.instance.GetRatePatternSprite (GameUtils.GetPatternType (cardInfo.race, true));
								spr_rate = MNRes.instance.GetRateHeroBgSprite (cardInfo.rank - 1);
								data.imageBackSize = UIDeckCard.SIZE_HERO_PATTERN;
								data.imageBackScale = 0.41f;
							} else {
								data.imageFrontSize = new Vector2 (258,320);
								data.imageFrontScale = 0.5f;
								spr_back = MNRes.instance.GetRatePatternSprite (GameUtils.GetPatternType (cardInfo.race, false));
								spr_rate = MNRes.instance.GetRateBgSprite (cardInfo.rank - 1);
								data.imageBackSize = UIDeckCard.SIZE_NORMAL_PATTERN;
								data.imageBackScale = 0.4f;
							}
							data.imageFrontSpr = spr_front;
							data.imageMiddleFrontSpr = spr_center;
							data.imageMiddleBackSpr = spr_back;
							data.imageMiddleBackScale = 0.4f;
							data.imageBackSpr = spr_rate;
							
							data.intVal2 = rewardBoxCommonList[i].Count;

							// When the stored piece count is below the count just received, the
							// display steps back one level. For example level 3, piece 2, Count 5:
							// 2 - 5 < 0, so intVal4 = 2, intVal5 = need(2) and intVal3 = 2 +
							// need(2); otherwise level 3 and piece 2 are shown with need(3).
							if(rewardBoxCommonList[i].piece - rewardBoxCommonList[i].Count < 0) {
								data.intVal4 = rewardBoxCommonList[i].level - 1;
								data.intVal5 = GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level - 1);
								data.intVal3 = rewardBoxCommonList[i].piece + GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level - 1);
							} else {
								data.intVal4 = rewardBoxCommonList[i].level;
								data.intVal5 = GameUtils.GetNeedCardCountForUpgrade(rewardBoxCommonList[i].level);
								data.intVal3 = rewardBoxCommonList[i].piece;
							}

							GameUtils.IncreaseQuestProgress (eDQType.GetCardInBox, rewardBoxCommonList[i].Count);
						}
					break;
			}

			data.valueStr = "X" + Util.GetThousandCommaText(rewardBoxCommonList[i].Count);
			// Counts how many entries follow this one: with 3 rewards, i = 0, 1, 2 give 2, 1, 0.
			data.intVal7 = rewardBoxCommonList.Count - i - 1;
			// The lambda captures this iteration's own data, so each slot logs its own
			// description.
			data.action = () =>{
				Debug.Log("OnClick" + data.descStr);
			};
			datas.Add(data);
		}

		module.SetDataList(datas,0.3f);
		// The slot list stays hidden while the box effect plays; OnClickBoxEffect shows it again.
		module.slotRayout.gameObject.SetActive(false);
		boxEffectCommon.SetDataList(datas, this);
		boxEffectCommon.OpenContinue();
	}

	public void OnClickBoxEffect()
	{
		// A tap during a running effect sets the global time scale to 3 to speed it up; this
		// method does not set it back.
		if (boxEffectCommon.isProcess) {
			Time.timeScale = 3f;
			MGSound.instance.PauseSingleEff();
		} else {
			Debug.Log("OnClickBoxEffect ");
			// ShowEffect returns true when the effect sequence is finished, which is when the
			// second stage is switched in.
			bool destroy = boxEffectCommon.ShowEffect();
			
			if(destroy) {
				boxEffectCommon.gameObject.SetActive(false);
				boxEffectButton.gameObject.SetActive(false);
				module.slotRayout.gameObject.SetActive(true);
				claimButton.gameObject.SetActive(true);
			}
		}
	}

	public void OnClickClaim()
	{
		Debug.Log("OnClickClaim");
		if(MNTutorial.instance.CheckTutorialCondition(3,2)){
			CvsBottomBar.instance.StartDeckSettingTutorial();
		}
		GoodsCheck();
		OnClose();
	}

	/// <summary>
	/// Pending amounts are either flown in by the top bar, which then clears them, or added
	/// straight to the totals when there is no top bar. In that second case the pending field is
	/// cleared after it is added.
	/// </summary>
	public void GoodsCheck()
	{
		// The stone display is refreshed first when it is visible.
		if (CvsWstone.instance != null && CvsWstone.instance.gameObject.activeSelf) {
			CvsWstone.instance.RefreshWstone (0);
		}

		if (MNUserData.instance.add_energy != 0) {
			if(CvsTopBar.instance != null) {
				CvsTopBar.instance.CreateEnergyTailEffect(claimButton.transform.position, MNUserData.instance.add_energy);

				MNUserData.instance.add_energy = 0;
			} else {
				MNUserData.instance.energy += MNUserData.instance.add_energy;
				MNUserData.instance.add_energy = 0;
			}
		}
		if (MNUserData.instance.add_jewel != 0) {
			if(CvsTopBar.instance != null) {
				CvsTopBar.instance.CreateJewelTailEffect(claimButton.transform.position, MNUserData.instance.add_jewel);

				MNUserData.instance.add_jewel = 0;
			} else {
				MNUserData.instance.jewel += MNUserData.instance.add_jewel;
				MNUserData.instance.add_jewel = 0;
			}
		}
		if (MNUserData.instance.add_gold != 0) {
			if(CvsTopBar.instance != null) {
				CvsTopBar.instance.CreateCoinTailEffect(claimButton.transform.position, MNUserData.instance.add_gold);
				MNUserData.instance.add_gold = 0;
			} else {
				MNUserData.instance.gold += MNUserData.instance.add_gold;
				MNUserData.instance.add_gold = 0;
			}
		}


		// Stone amounts are not added here; the stone display is given a start position and
		// refreshed, then the pending field is cleared.
		if (MNUserData.instance.add_sw_stone != 0) {
			CvsWstone.instance.SetStoneWorldStartPos (eWstoneType.StarWstone, Vector3.zero);
			CvsWstone.instance.RefreshWstone (0);
			MNUserData.instance.add_sw_stone = 0;
		}
		if (MNUserData.instance.add_w_stone != 0) {
			CvsWstone.instance.SetStoneWorldStartPos (eWstoneType.Wstone, Vector3.zero);
			CvsWstone.instance.RefreshWstone (1);
			MNUserData.instance.add_w_stone = 0;
		}
		if (MNUserData.instance.add_w_stone_double != 0) {
		}
	}
}
