/*
 * Pre-battle popup for the selected stage. It shows the stage number, energy cost and earned
 * stars, a background chosen from the stage index, and card cells for the player's general and
 * deck and for the stage's enemy general and enemies. Each cell comes from _cardPrefab and is
 * tracked in _CardList, which RemoveCardList destroys on disable and before RefreshAll rebuilds.
 * The battle button pre-pools objects and sends one stage-start request, guarded by PlayCheck
 * until CreateAll runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ClientData;
using MovementEffects;
using BackEnd;
using BackEnd.Tcp;
using LitJson;
using static ClientEnums;
using static ClientDefines;

public partial class PopupGameStart : Popup
{
	/// <summary>
	/// Every cell made by CreateSlotCell, so RemoveCardList can destroy them all; the constructor
	/// starts it empty.
	/// </summary>
	public List<GameObject> _CardList; 
	public static PopupGameStart instance;

	void SetBg() 
	{
		for (int i = 0; i < _goBgList.Length; i++)
			_goBgList[i].SetActive(false);

		// Takes the second and third digits of the stage index, e.g. index 1031 gives "03"; an
		// index with fewer than three digits makes Substring throw.
		string strIndex = MNUserData.instance.GetStageData().index.ToString().Substring(1, 2);

		// Value pairs pick background 0 to 3, and 09 to 14 wrap around to 0 to 2; any other value
		// leaves every background hidden because all were turned off above.
		if (strIndex == "01" || strIndex == "02")
		{
			_goBgList[0].SetActive(true);
		}
		else if (strIndex == "03" || strIndex == "04")
		{
			_goBgList[1].SetActive(true);
		}
		else if (strIndex == "05" || strIndex == "06")
		{
			_goBgList[2].SetActive(true);
		}
		else if (strIndex == "07" || strIndex == "08")
		{
			_goBgList[3].SetActive(true);
		}	
		else if (strIndex == "09" || strIndex == "10")
		{
			_goBgList[0].SetActive(true);
		}
		else if (strIndex == "11" || strIndex == "12")
		{
			_goBgList[1].SetActive(true);
		}		
		else if (strIndex == "13" || strIndex == "14")
		{
			_goBgList[2].SetActive(true);
		}
	}

    public PopupGameStart()
	{
		this._CardList = new List<GameObject>();
	}


	public override void Awake()
	{
		instance = this;
		base.Awake();
		_btnBattle.onClick.AddListener(OnClickBattle);
		_btnDeck.onClick.AddListener(OnClickDeck);
	}

	public override void OnClose()
	{
		base.OnClose();
		MNUserData.instance.OverrapFromTempDeck();
	}

	void OnDisable()
	{
		if (CvsTopBar.instance != null)
			CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;

		RemoveCardList();
	}
	
	private void RemoveCardList()
    {
		for (int i = 0; i < _CardList.Count; i++)
		{
			Destroy(_CardList[i].gameObject);
		}
		_CardList.Clear();
	}

	public void RefreshAll()
	{
		Debug.Log("RefreshAll ");

		RemoveCardList();
		CreateAll();
		RefreshIcon();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// The popup draws at order 30 and the top bar at 40 below, so the top bar stays above it.
		GetComponent<Canvas>().sortingOrder = 30;
		MGSound.instance.playEff("tws_sfx_lobby_click");

		// At tutorial step 1,0 the battle button becomes the target and arrow anchor for step 1,1
		// before the tutorial advances; step 3,4 does the same with the deck button for step 3,5.
		if (MNTutorial.instance.CheckTutorialCondition(1, 0))
		{
			MNTutorial.instance.SetTargetObj(1, 1, _btnBattle.gameObject);
			MNTutorial.instance.SetArrowTargetObj(1, 1, _btnBattle.gameObject, MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, MNTutorial.ARROW_SMALL_MOVE_FROM_TOP,
			ArrowDirection.Down, ArrowOrientation.ToTop);
			CvsTutorial.instance.ForceGoNext();
		}

		if (MNTutorial.instance.CheckTutorialCondition(3, 4))
		{
			MNTutorial.instance.SetTargetObj(3, 5, _btnDeck.gameObject);
			MNTutorial.instance.SetMaskSizeAndAdjustVec(3, 5, MNTutorial.SQUARE_240_80, Vector2.zero);
			MNTutorial.instance.SetArrowTargetObj(3, 5, _btnDeck.gameObject, MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, MNTutorial.ARROW_SMALL_MOVE_FROM_TOP,
			ArrowDirection.Down, ArrowOrientation.ToTop);
			CvsTutorial.instance.ForceGoNext();
		}

		Stage stageData = MNUserData.instance.GetStageData();
		if(stageData != null)
        {
			int useE = stageData.useEnergy;
			// Before tutorial_step 4 the energy label shows spec text 516 in place of the cost.
			if (MNUserData.instance.tutorial_step < 4)
				useEnergyText.text = MNSpecData.instance.GetText(516);
			else
				useEnergyText.text = useE.ToString();

			// A stage index ending in 6 gets text 579; others show episode and last digit, e.g.
			// index 1034 with currentViewEpisode 3 gives "3-4".
			if (stageData.index % 10 == 6)
				stageText.text = MNSpecData.instance.GetText(579);
			else
				stageText.text = CvsStage.currentViewEpisode + "-" + stageData.index % 10;
		}

		UserStage userStageData = MNUserData.instance.GetSelectedUserStageInfo();
		startImages[0].SetActive(userStageData.star_1 == 1);
		startImages[1].SetActive(userStageData.star_2 == 1);
		startImages[2].SetActive(userStageData.star_3 == 1);

		if (CvsTopBar.instance != null)
			CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;

		CreateAll();

		SetBg();

		// Spec text 144 is a format string filled with the stage's starGetHp.
		_needHp.text = string.Format(MNSpecData.instance.GetText(144), MNUserData.instance.GetStageData().starGetHp);
	}
	
	/// <summary>
	/// Turns the notice icon on at the first hit and returns: any deck slot card that can upgrade
	/// or is new, then the general card, then any entry in newCardList; otherwise it is turned off.
	/// </summary>
	public void RefreshIcon()
    {
		UserDeckData selectedDeckData = MNUserData.instance.GetUserDeckData(MNUserData.instance.deck_idx);
		foreach (var slotMemberId in selectedDeckData.slotList)
		{
			var userCardData = MNUserData.instance.GetUserCardData(slotMemberId);
			if (GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx))
			{
				notiIconBase.Init(true);
				return;
			}
		}
        {
			var userCardData = MNUserData.instance.GetUserCardData(selectedDeckData.general_idx);
			if (GameUtils.CheckUpgradeCondition(userCardData)) { notiIconBase.Init(true); return; }
			if(GameUtils.CheckNewCardCondition(selectedDeckData.general_idx)) { notiIconBase.Init(true); return; }
		}
		if(MNUserData.instance.newCardList.Count > 0) { notiIconBase.Init(true); return; }

		notiIconBase.Init(false);
	}

	//판넬에 카드 세팅한다
	public void CreateAll()
	{
		// Resetting PlayCheck re-arms the battle button each time the cells are built; with no
		// stage data, no cells are made.
		PlayCheck = false;
		Stage currentStage = MNUserData.instance.GetStageData();
		if (currentStage == null) return;
		
		if (MNUserData.instance.GetUserDeckData().general_idx != 0)
        {
			UserCardData genUserData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx);
			// type is set to 4 on the returned card data before it is drawn; a general_idx of 0
			// skips this cell.
			genUserData.type = 4;
			// Player cells pass gauge flag false and different-gauge true; enemy cells below keep
			// both false.
			CreateSlotCell(genUserData, _playerCardRoot, false, true);
        }

		for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
		{			
			UserCardData userCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i]);
			CreateSlotCell(userCardData, _playerCardRoot, false, true);
		}



		// Enemy cells are built from new UserCardData filled from the stage and the card spec, not
		// from the player's cards.
		UserCardData enemyInfo = new UserCardData();
		enemyInfo.card_idx = currentStage.EmgenIdx;
		enemyInfo.level = currentStage.EmgenLv;
		CardBasic card = MNSpecData.instance.GetCardData(enemyInfo.card_idx);
		enemyInfo.rank = card.rank;
		enemyInfo.type = (int)card.type;
		enemyInfo.isEnemy = true;
		CreateSlotCell(enemyInfo, _enemyCardRoot, false);

		for (int i = 0; i < currentStage.enemyList.Count; i++)
		{
			enemyInfo = new UserCardData();
			enemyInfo.card_idx = currentStage.enemyList[i];
			// An enemy with no matching entry in enemyLv keeps the default level.
			if(i < currentStage.enemyLv.Count)
			{
				enemyInfo.level = currentStage.enemyLv[i];
			}
			card = MNSpecData.instance.GetCardData(enemyInfo.card_idx);
			enemyInfo.rank = card.rank;
			enemyInfo.type = (int)card.type;
			enemyInfo.isEnemy = true;
			CreateSlotCell(enemyInfo, _enemyCardRoot, false);
		}
	}

	public void CreateSlotCell(UserCardData userCardData, Transform cardRoot,bool _isGaugeActive = true, bool isDifferentGauge = false)
    {
		GameObject go = Instantiate<GameObject>(_cardPrefab);
		Transform tf = go.transform;

		UIDeckCard deckCs = go.GetComponent<UIDeckCard>();

		tf.SetParent(cardRoot);
		tf.localScale = new Vector3(0.9f, 0.9f, 0.90f);
		tf.localPosition = new Vector3(0, 0, 0);
		go.SetActive(true);
		// The click callback captures this cell's UIDeckCard, so each cell opens its own card
		// info.
		deckCs.Init(userCardData, () => { OnClickSlotCell(deckCs); }, true, _isGaugeActive, isDifferentGauge);
		_CardList.Add(go);
	}

	public void OnClickSlotCell(UIDeckCard deckCs)
	{
		MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);

		var isGaugeActive = deckCs._bGaugeActive;
		// Cells flagged as different-gauge invert their stored gauge flag before PopupCardInfo
		// gets it.
		if (deckCs._bDifferentGauge)
			isGaugeActive = !isGaugeActive;

		PopupCardInfo.instance.Init(deckCs._cardData, eInGameType.Adventure, isGaugeActive);
	}

	public void OnClickBattle()
	{
		Debug.Log("OnClickBattle");

		// Pools six objects per card, named by its eCard value, for enemies, both wave lists and
		// deck slots; this runs on every click, even when PlayCheck blocks the start request.
		for (int i = 0; i < MNUserData.instance.GetStageData().enemyList.Count; i++)
        {
			CardBasic cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance.GetStageData().enemyList[i]);
			MNObjectPool.Instance.CreateObject(cardInfo.eCard.ToString(), 6);
        }
		for (int i = 0; i < MNUserData.instance.GetStageData().waveEnemyList.Count; i++)
		{
			CardBasic cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance.GetStageData().waveEnemyList[i]);
			MNObjectPool.Instance.CreateObject(cardInfo.eCard.ToString(), 6);
		}
		for (int i = 0; i < MNUserData.instance.GetStageData().waveEnemyList2.Count; i++)
		{
			CardBasic cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance.GetStageData().waveEnemyList2[i]);
			MNObjectPool.Instance.CreateObject(cardInfo.eCard.ToString(), 6);
		}
		for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
        {
			CardBasic cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[i]);
			MNObjectPool.Instance.CreateObject(cardInfo.eCard.ToString(), 6);
		}

		// Only the first click after CreateAll plays the start sound, advances tutorial step 1,1
		// or 3,10 and sends the stage-start request.
		if (!PlayCheck)
        {
			MGSound.instance.playEff("tws_sfx_lobby_start");

			if (MNTutorial.instance.CheckTutorialCondition(1, 1))
			{
				CvsTutorial.instance.ForceGoNext();
			}
			if (MNTutorial.instance.CheckTutorialCondition(3, 10))
			{
				CvsTutorial.instance.ForceGoNext();
			}

			PlayCheck = true;
			MNNetwork.instance.Protocol_game_stage_start_Req(MNUserData.instance.GetStageData().index);
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
	}

	public void OnClickDeck()
	{
		MGSound.instance.playEff("tws_sfx_lobby_click");
		CvsBottomBar.instance.OnClickBottomBtn((int)eBottomMenu.Deck, true);
	}
}
