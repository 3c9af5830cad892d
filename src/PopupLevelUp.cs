/*
 * Shows what the player gained on reaching the current level. Init reads the level specs to
 * compute earlier and current tower HP, max energy and talent points, and adds the bonus energy
 * and jewels. It also picks feature-unlock cells whose trigger level in the spec options equals
 * the current level. The chosen cells, then the cards that open at this level, are revealed one at
 * a time through DOTween callbacks. Closing is refused until the last cell has appeared.
 */
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

public class PopupLevelUp : Popup
{
	// 아이템 종류.
	private enum LvPopupCellType
	{
		TowerHP,
		MaxEnergy,
		AddTalentPoint,
		AddEnergy,
		AddJewel,
		UnlockTalent,
		AddTalentPage,
		AddDeckSlot,
		UnlockDispatch,
		UnLockArena,
		Count
	}
	
	[SerializeField]
	private GameObject[]  _infoCells = new GameObject[(int)LvPopupCellType.Count];
	[SerializeField]
	private Text _level;
	[SerializeField]
	private Text _beforeHp;
	[SerializeField]
	private Text _currentHp;
	[SerializeField]
	private Text _beforeEnergyMax;
	[SerializeField]
	private Text _currentEnergyMax;
	[SerializeField]
	private Text _addTalentPoint;
	[SerializeField]
	private Text _addEnergy;
	[SerializeField]
	private Text _addJewel;
	[SerializeField]
	private GameObject _touchContinueObj;
	[SerializeField]
	private Transform _unlockCardRoot;
	[SerializeField]
	private UIDeckCard _unlockCardPrefab;
	
	private List<UIDeckCard> _cardList = new List<UIDeckCard>();
	
	/// <summary>
	/// Set at the start of Init and cleared by the final reveal callback; while it is set, OnClose
	/// returns without closing.
	/// </summary>
	private bool _touchLock;
	private  const float TOUCHLOCK_TIME = 1f;
	
	public int _tempLevel = 2;
	
	public override void OnEnable()
	{
		base.OnEnable();
		Init();
		MGSound.instance.playEff("tws_sfx_ingame_user_levelup");
	}
	
	public override void OnClose()
	{
		// Taps before the reveal ends are ignored; once closed, the card instances made by
		// PcikUnlockCard are destroyed and the list is emptied for the next opening.
		if(_touchLock == true)
			return;
		
		base.OnClose();
		
		for (int i = 0; i < _cardList.Count; ++i)
		{
			Object.DestroyImmediate(_cardList[i].gameObject);
		}
		_cardList.Clear();
	}
	
	private void Init()
	{
		_touchLock = true;
		_touchContinueObj.SetActive (false);
		
		{
			int _itemCount = (int)LvPopupCellType.Count;
			for (int i= 0 ; i < _itemCount; i++)
			{
				if (null != _infoCells[i])
					_infoCells[i].SetActive (false);
			}
		}
		
		List<GameObject> beActiveCells = new List<GameObject>();
		
		int currentLv = MNUserData.instance.level;
		
		_level.text = currentLv.ToString();
		
		int beforeTowerHP = 0;
		int beforeMaxEnergy = 0;
		int beforeTotalAp = 0;
		
		// Tower HP is summed over every level below the current one, while max energy and total AP
		// come from the level just below it. At level 3, for example, the HP of levels 1 and 2 is
		// summed and level 2 supplies the rest; at level 1 the loop does not run and all three
		// stay 0.
		for (int i = 1; i < currentLv; ++i)
		{
			SpecLevel spec = MNSpecData.instance.GetSpecLevel(i);
			if(spec == null)
			{
				MNAppEvent.LogError("SpecLevel data is null. level b : " + (currentLv-1).ToString());
				// Returning here happens before any reveal is scheduled, so _touchLock stays set
				// for this opening.
				return;
			}
			
			beforeTowerHP += spec.TowerHP;
			
			if(i == (currentLv-1))
			{
				beforeTotalAp = spec.TotalAP;
				beforeMaxEnergy = spec.MaxEnergy;
			}
		}
		
		SpecLevel specCurrent = MNSpecData.instance.GetSpecLevel(currentLv);
		
		if(specCurrent == null)
		{
			MNAppEvent.LogError("SpecLevel data is null. level c : " + currentLv.ToString());
			return;
		}
		
		_beforeHp.text = beforeTowerHP.ToString();
		_currentHp.text = (beforeTowerHP + specCurrent.TowerHP).ToString();
		beActiveCells.Add(_infoCells[(int)LvPopupCellType.TowerHP]);
		
		// The earlier max energy is shown only when it differs from the current one; otherwise
		// only the current value is visible.
		if(beforeMaxEnergy != specCurrent.MaxEnergy)
		{
			_beforeEnergyMax.gameObject.SetActive(true);
			_beforeEnergyMax.text = beforeMaxEnergy.ToString();
		}
		else
		{
			_beforeEnergyMax.gameObject.SetActive(false);
		}
		
		_currentEnergyMax.text = specCurrent.MaxEnergy.ToString();
		beActiveCells.Add(_infoCells[(int)LvPopupCellType.MaxEnergy]);
		
		
		// This is the gain between the two levels: for example, TotalAP of 5 now and 3 before
		// shows "+2", and the cell is skipped when the gain is 0 or less.
		int upTotalAp = specCurrent.TotalAP - beforeTotalAp;
		
		if(upTotalAp > 0)
		{
			_addTalentPoint.text = "+" + upTotalAp.ToString();
			beActiveCells.Add(_infoCells[(int)LvPopupCellType.AddTalentPoint]);
		}
		
		if(0 < MNUserData.instance.add_energy)
		{
			_addEnergy.text = "+" + MNUserData.instance.add_energy.ToString();
			beActiveCells.Add(_infoCells[(int)LvPopupCellType.AddEnergy]);
		}
		
		if(0 < MNUserData.instance.add_jewel)
		{
			_addJewel.text = "+" + MNUserData.instance.add_jewel.ToString();
			beActiveCells.Add(_infoCells[(int)LvPopupCellType.AddJewel]);
		}
		
		// The option value is split on commas into two levels at which the deck-slot cell appears;
		// int.Parse throws if either part is missing or not a number.
		string[] ReferenceData = MNSpecData.instance.GetOption(eOptionType.DeckAddLv).option_value.Split(',');
		
		int lvTalentDeckPopup = int.Parse(ReferenceData[0]);
		int lvTalentDeckPopup2 = int.Parse(ReferenceData[1]);
		
		
		//중요) 아래코드는, 레벨업팝업 여부가 아닌, 특정option값에 의존함.
		int unlockTalentLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv).option_value);
		if (currentLv == unlockTalentLv)
		{
			beActiveCells.Add(_infoCells[(int)LvPopupCellType.UnlockTalent]);
		}
		
		
		
		int unlockDispatch = int.Parse(MNSpecData.instance.GetOption(eOptionType.DispatchUnLockLv).option_value);
		if (currentLv == unlockDispatch) beActiveCells.Add(_infoCells[(int)LvPopupCellType.UnlockDispatch]);
		
		int unlockArena = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaOpenLv).option_value);
		if (currentLv == unlockArena) beActiveCells.Add(_infoCells[(int)LvPopupCellType.UnLockArena]);
		
		int addTalentPageLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.UserAttributeAdd_Lv).option_value);
		if (currentLv == addTalentPageLv) beActiveCells.Add(_infoCells[(int)LvPopupCellType.AddTalentPage]);
		
		
		
		if (currentLv == lvTalentDeckPopup || currentLv == lvTalentDeckPopup2) beActiveCells.Add(_infoCells[(int)LvPopupCellType.AddDeckSlot]);
		
		
		
		// The reveals are spread so that the last one lands at 1 second. For example, 4 cells give
		// steps of 0.25, shown at 0.25, 0.5, 0.75 and 1.0, and the lock lifts at 1.25. TowerHP and
		// MaxEnergy are always added, so the count is never 0.
		float aniSpeed = 1f / beActiveCells.Count;
		for (int i = 0; i < beActiveCells.Count; ++i)
		{
			// The index is copied so that each callback keeps its own value rather than the loop
			// variable.
			int idx = i;
			float delay = (i + 1) * aniSpeed;
			DOTween.Sequence().InsertCallback(delay, () =>
			                                  {
				MGSound.instance.playEff("tws_sfx_challenge_shuffle");
				beActiveCells[idx].SetActive(true);
			});
		}
		
		DOTween.Sequence().InsertCallback((beActiveCells.Count + 1) * aniSpeed, () =>
		                                  {
			_touchLock = false;
			_touchContinueObj.SetActive(true);
		});
		
		PcikUnlockCard();
		
		if(0 < _cardList.Count)
		{
			// Cards use half-length steps, and each card's mask unlocks 0.5 seconds after it
			// appears: two cards, for example, appear at 0.25 and 0.5 and unlock at 0.75 and 1.0.
			// This schedule does not affect _touchLock.
			float cardSpeed = 1f / _cardList.Count;
			for (int i = 0; i < _cardList.Count; ++i)
			{
				int idx = i;
				_cardList[idx].gameObject.SetActive(false);
				
				float delay = (i + 1) * cardSpeed * 0.5f;
				DOTween.Sequence().InsertCallback(delay, () =>
				                                  {
					_cardList[idx].gameObject.SetActive(true);
				}).
					InsertCallback(0.5f + delay, () =>
				               {
					// Unlock is called on whichever of the two masks is active on that card, which
					// can be both or neither.
					if(_cardList[idx]._haveMask.gameObject.activeSelf == true)
						_cardList[idx]._haveMask.Unlock(true);
					if(_cardList[idx]._notHaveMask.gameObject.activeSelf == true)
						_cardList[idx]._notHaveMask.Unlock(true);
				});
			}
		}
	}
	
	/// <summary>
	/// Creates a hidden card under _unlockCardRoot for each spec card whose oepnLv equals the
	/// current level. An owned card is initialised from the user's card data and an unowned one
	/// from the spec entry. Each instance is added to _cardList, which Init animates and OnClose
	/// destroys.
	/// </summary>
	private void PcikUnlockCard()
	{
		int currentLv = MNUserData.instance.level;
		
		List<CardBasic> cards = MNSpecData.instance._cardDataDic.Values.Where(x =>  x.oepnLv == currentLv).ToList();
		if(0 < cards.Count)
		{
			for (int i = 0; i < cards.Count; ++i)
			{
				UserCardData uc = MNUserData.instance.GetUserCardData(cards[i].index);
				
				UIDeckCard card = GameObject.Instantiate(_unlockCardPrefab) as UIDeckCard;
				card.gameObject.SetActive(false);
				card.transform.SetParent(this._unlockCardRoot);
				card.transform.localScale = Vector3.one;
				
				if(uc != null)
				{
					card.Init(uc, null, true, true, false, false, false, true);
				}
				else
				{
					card.Init(cards[i], null, true, false, true, true);
				}
				
				_cardList.Add(card);
			}
		}
	}
}
