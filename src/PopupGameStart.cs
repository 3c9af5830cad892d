/*
 * Pre-battle popup for the selected stage: it lays out the player's general and deck cards beside
 * the stage's enemy cards, shows energy cost, stage label, stars and a notice icon, and starts the
 * battle. OnEnable builds the cards and OnDisable destroys them, with RefreshAll rebuilding them
 * in between. OnClickBattle checks energy, pre-creates pooled objects for every enemy and deck
 * card, then sends the start request once, guarded by PlayCheck, which CreateAll clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupGameStart : Popup
{

	public GameObject[] _goBgList;

	public Button _btnBattle;
	public Button _btnDeck;
	public GameObject _cardPrefab;
	public Transform _playerCardRoot;
	public Transform _enemyCardRoot;
	/// <summary>
	/// Guards against sending the stage start more than once; CreateAll resets it.
	/// </summary>
	bool PlayCheck = false;

	public static PopupGameStart instance;

	public Text _needHp;

	/// <summary>
	/// Holds every card instance created by CreateSlotCell so RemoveCardList can destroy them.
	/// </summary>
	public List<GameObject> _CardList = new List<GameObject>();
	[SerializeField] private Text _freeText;
	public Text useEnergyText;
	public Text stageText;
	public GameObject[] startImages;
	public NotiIconBase notiIconBase;

	void SetBg()
	{
		for(int i = 0; i < _goBgList.Length; i++) {
			_goBgList[i].SetActive(false);
		}

		// The background index is 1-based, so index 1 turns on the first element.
		_goBgList[GameUtils.GetBgImageIndexByCurrentViewEpisode() -1].SetActive(true);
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
		// Runs after the base close.
		MNUserData.instance.OverrapFromTempDeck();
	}
	void OnDisable()
	{
		if(CvsTopBar.instance != null) {
			// Puts the top bar back at order 40, matching OnEnable, and destroys the card
			// instances built for this showing.
			CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;
		}

		RemoveCardList();
	}

	void RemoveCardList()
	{
		for(int i = 0; i < _CardList.Count; i++) {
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

		// This popup draws at order 30, below the top bar, which is set to 40 further down.
		GetComponent<Canvas>().sortingOrder = 30;

		MGSound.instance.playEff("tws_sfx_lobby_click");
		if(MNTutorial.instance.CheckTutorialCondition(1,0))
		{
			MNTutorial.instance.SetTargetObj(1, 1, _btnBattle.gameObject);
			MNTutorial.instance.SetArrowTargetObj(1, 1, _btnBattle.gameObject, new Vector2(50,0), default(Vector2), ArrowDirection.Down, ArrowOrientation.ToTop);
			CvsTutorial.instance.ForceGoNext();	
		} else if(MNTutorial.instance.CheckTutorialCondition(3, 8)) {
			MNTutorial.instance.SetDesc(3,9,MNSpecData.instance.GetText(363));

			MNTutorial.instance.SetTargetObj(3,9, _btnBattle.gameObject);
			MNTutorial.instance.SetMaskSizeAndAdjustVec(3,9, MNTutorial.SIZE_LARGE_BUTTON);
			MNTutorial.instance.SetArrowTargetObj(3, 9, _btnBattle.gameObject, new Vector2(50,0), default(Vector2), ArrowDirection.Down, ArrowOrientation.ToTop);
			CvsTutorial.instance.ForceGoNext();
		}

		Stage stageData = MNUserData.instance.GetStageData();
		if(stageData != null) {
			
			int userEnergy = stageData.useEnergy;
			// While tutorial_step is below 4 the free label replaces the energy cost.
			if (MNUserData.instance.tutorial_step < 4) {
				useEnergyText.gameObject.SetActive(false);
				_freeText.gameObject.SetActive(true);
			} else {
				_freeText.gameObject.SetActive(false);
				useEnergyText.gameObject.SetActive(true);
				useEnergyText.text = userEnergy.ToString();
			}
			// The stage number is index % 10, so episode 2 with stage index 23 shows "2-3".
			stageText.text = string.Format(MNSpecData.instance.GetText(114), (CvsStage.currentViewEpisode + "-" + (stageData.index % 10)));
		}

		UserStage stageInfo = MNUserData.instance.GetSelectedUserStageInfo();

		// Each star image is shown only when that star's flag equals 1.
		startImages[0].SetActive(stageInfo.star_1 == 1);
		startImages[1].SetActive(stageInfo.star_2 == 1);
		startImages[2].SetActive(stageInfo.star_3 == 1);

		if(CvsTopBar.instance != null) {
			CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;
		}

		CreateAll();
		SetBg();

	_needHp.text = string.Format(MNSpecData.instance.GetText(144), MNUserData.instance.GetStageData().starGetHp);
	}

	/// <summary>
	/// Turns on the notice icon at the first deck card, then the general, that can be upgraded or
	/// is new; otherwise it depends on whether newCardList is non-empty.
	/// </summary>
	public void RefreshIcon()
	{
		UserDeckData userDeckData = MNUserData.instance.GetUserDeckData(MNUserData.instance.deck_idx);
		foreach(int card in userDeckData.slotList) {
			UserCardData item = MNUserData.instance.GetUserCardData(card);
			if(GameUtils.CheckUpgradeCondition(item) || GameUtils.CheckNewCardCondition(item.card_idx)) {
				notiIconBase.Init(true);
				return;
			}
		}
		UserCardData hero = MNUserData.instance.GetUserCardData(userDeckData.general_idx);
		if(GameUtils.CheckUpgradeCondition(hero) || GameUtils.CheckNewCardCondition(userDeckData.general_idx)) {
			notiIconBase.Init(true);
			return;
		}
		if(MNUserData.instance.newCardList.Count > 0) {
			notiIconBase.Init(true);
		} else {
			notiIconBase.Init(false);
		}
	}

	public void CreateAll()
	{
		PlayCheck = false;
		Stage stageData = MNUserData.instance.GetStageData();

		if(stageData == null) {
			return;
		}

		// A general index of 0 means no general, and none is drawn.
		if(MNUserData.instance.GetUserDeckData().general_idx != 0) {
			UserCardData generalCardData;
			generalCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx);
			// The general's card data is given type 4 before its cell is built.
			generalCardData.type = 4;
			CreateSlotCell(generalCardData, _playerCardRoot, false, true);
		}

		for(int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++) {
			UserCardData slotCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i]);
			CreateSlotCell(slotCardData, _playerCardRoot, false, true);
		}

		// The enemy side starts with the stage's EmgenIdx card, then adds each card in enemyList.
		UserCardData userCardData = new UserCardData();
		userCardData.card_idx = stageData.EmgenIdx;
		userCardData.level = stageData.EmgenLv;
		CardBasic cardInfo = MNSpecData.instance.GetCardData(userCardData.card_idx);
		userCardData.rank = cardInfo.rank;
		userCardData.type = (int) cardInfo.type;
		userCardData.isEnemy = true;
		CreateSlotCell(userCardData, _enemyCardRoot, false, false);
		
		for(int i = 0; i < stageData.enemyList.Count; i++) {
			userCardData = new UserCardData();
			userCardData.card_idx = stageData.enemyList[i];
			// A level is read only when enemyLv has an entry at this index; otherwise the new card
			// data keeps its default level.
			if(i < stageData.enemyLv.Count) {
				userCardData.level = stageData.enemyLv[i];
			}
			cardInfo = MNSpecData.instance.GetCardData(userCardData.card_idx);
			userCardData.rank = cardInfo.rank;
			userCardData.type = (int) cardInfo.type;
			userCardData.isEnemy = true;
			CreateSlotCell(userCardData, _enemyCardRoot, false, false);
		}
	}

	/// <summary>
	/// Each cell is shown at 0.9 scale at the root's origin; its click opens the card info popup
	/// for that cell.
	/// </summary>
	public void CreateSlotCell(UserCardData userCardData, Transform cardRoot, bool _isGaugeActive = true, bool isDifferentGauge = false)
	{
		GameObject item = Instantiate(_cardPrefab);
		Transform tr = item.transform;
		UIDeckCard deckCs = item.GetComponent<UIDeckCard>();
		tr.SetParent(cardRoot);
		tr.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		tr.localPosition = new Vector3(0, 0, 0);
		item.SetActive(true);

		deckCs.Init(userCardData, ()=>{OnClickSlotCell(deckCs);}, true, _isGaugeActive, isDifferentGauge);
		_CardList.Add(item);
	}

	public void OnClickSlotCell(UIDeckCard deckCs)
	{
		MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);
		bool isGaugeActive = deckCs._bGaugeActive;
		// The popup gauge is the cell's gauge flag, inverted when _bDifferentGauge is set: player
		// cells (false, true) open with the gauge on, enemy cells (false, false) with it off.
		if(deckCs._bDifferentGauge) {
			isGaugeActive = !isGaugeActive;
		}
		PopupCardInfo.instance.Init(deckCs._cardData, eInGameType.Adventure, isGaugeActive);
	}

	public void OnClickBattle()
	{
		Debug.Log("OnClickBattle");

		// When the stage costs more energy than the user has, the charge popup opens and nothing
		// else runs.
		if(MNUserData.instance.GetStageData().useEnergy > MNUserData.instance.energy) {
			var cvs = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
			cvs.Init(10503);
			return;
		}
		// Creates objects in the pool, 6 for each entry, for stage enemies, both wave lists and
		// the deck's slot cards before leaving the scene.
		for(int i=0; i < MNUserData.instance.GetStageData().enemyList.Count; i++) {
			var cInfo = MNSpecData.instance.GetCardData( MNUserData.instance.GetStageData().enemyList[i] );
			MNObjectPool.Instance.CreateObject(cInfo.eCard.ToString(), 6);
		}


		for(int i=0; i < MNUserData.instance.GetStageData().waveEnemyList.Count; i++) {
			var cInfo = MNSpecData.instance.GetCardData( MNUserData.instance.GetStageData().waveEnemyList[i] );
			MNObjectPool.Instance.CreateObject(cInfo.eCard.ToString(), 6);
		}

		for(int i=0; i < MNUserData.instance.GetStageData().waveEnemyList2.Count; i++) {
			var cInfo = MNSpecData.instance.GetCardData( MNUserData.instance.GetStageData().waveEnemyList2[i] );
			MNObjectPool.Instance.CreateObject(cInfo.eCard.ToString(), 6);
		}
		
		for(int i=0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++) {
			var cInfo = MNSpecData.instance.GetCardData( MNUserData.instance.GetUserDeckData().slotList[i] );
			MNObjectPool.Instance.CreateObject(cInfo.eCard.ToString(), 6);
		}

		// Only the first press after CreateAll sends the start request and changes scene.
		if(!PlayCheck) {
			MGSound.instance.playEff("tws_sfx_lobby_start");

			if(MNTutorial.instance.CheckTutorialCondition(1,1))
			{
				CvsTutorial.instance.ForceGoNext();	
			}
			if(MNTutorial.instance.CheckTutorialCondition(3, 8))
			{
				CvsTutorial.instance.ForceGoNext();	
			}

			PlayCheck = true;
			MNNetwork.instance.Protocol_game_stage_start_Req(MNUserData.instance.GetStageData().index); //단순 출전시도 로그
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
			MNNetwork.instance.MoveToStageScene(string.Empty);
		}

	}

	public void OnClickDeck()
	{
		MGSound.instance.playEff("tws_sfx_lobby_click");

		// Opens the deck through the bottom bar's button 1.
		CvsBottomBar.instance.OnClickBottomBtn(1, true);
	}
}
