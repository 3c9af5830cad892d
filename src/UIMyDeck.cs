/*
 * Drives a deck-edit panel with three deck tabs, five card slots and one commander slot, kept in
 * step with the user's saved deck in MNUserData. Two parallel lists hold the slot views and their
 * card indices; -1 together with an inactive view marks an empty slot. RefreSlotList must run
 * before anything that touches the commander slot, because it creates that slot and pads both
 * lists to five entries. Cards enter through DeckToSlotCell, or through slot taps that route to
 * CardSwap or CardSwapForGeneral while a swap panel is open. After each change CvsDeck refreshes
 * its deck data, sorts and redraws its scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class UIMyDeck : MonoBehaviour, ISlotDeck
{
  /// <summary>
  /// Awake and OnEnable index entries 0 to 2 directly, so at least three toggles are needed.
  /// </summary>
  [SerializeField] private Toggle[] _deckToggles;

  /// <summary>
  /// Entry i is coloured white when deck i is the selected one.
  /// </summary>
  [SerializeField] private Text[] _txtToggleIdx;
  // Colour of the toggle numbers of the decks not selected.
  [SerializeField] private Color _disableColor = Color.gray;
  
  /// <summary>
  /// Template that CreateEmptySlot instantiates for every slot, the commander slot included.
  /// </summary>
  [SerializeField]
  private UIDeckCard _goCellClone;
  [SerializeField] private Transform _tsSlotRoot;

  /// <summary>
  /// While either swap panel is active, tapping a slot replaces its card instead of opening the
  /// info popup.
  /// </summary>
  [SerializeField] private GameObject _goCardSwapPn;
  [SerializeField] private GameObject _goGeneralCardSwapPn;

  /// <summary>
  /// Card index per slot, parallel to _goSlotList, with -1 for an empty slot. Both lists must be
  /// reordered together.
  /// </summary>
  private List<int> _intSlotList = new List<int>();
  private List<UIDeckCard> _goSlotList = new List<UIDeckCard>();

  /// <summary>
  /// Commander card index, or 0 when the saved deck has none.
  /// </summary>
  private int _intSlotGeneral;
  private UIDeckCard _goSlotGeneral;

  /// <summary>
  /// Card whose info popup was opened last. The parameterless OnClickSlotCardRemove removes this
  /// card. -1 means none.
  /// </summary>
  private int _selectedCardIndex = -1;
  private int _temp_deck_index;
  private bool _hasEmptySlot;	

  /// <summary>
  /// Number of regular slots that RefreSlotList pads both lists up to.
  /// </summary>
  private readonly int SLOT_COUNT_MAX = 5;

  [SerializeField]
  private RectTransform _pnCaptainDesc;

  private void Awake()
  {
    AddListenerSetting();
  }

  void OnEnable()
  {
    // Deck tabs at or above the user's allowed deck count are locked: not clickable, with the
    // label swapped for a lock icon.
    for (int deckToggleIdx = 0; deckToggleIdx < 3; deckToggleIdx++)
    {
      if (deckToggleIdx >= GameUtils.GetMaxDeckCount())
      {
        _deckToggles[deckToggleIdx].interactable = false;
        _deckToggles[deckToggleIdx].transform.Find("Label").gameObject.SetActive(false);
        _deckToggles[deckToggleIdx].transform.Find("icon_lock").gameObject.SetActive(true);
      }
      else
      {
        _deckToggles[deckToggleIdx].interactable = true;
        _deckToggles[deckToggleIdx].transform.Find("Label").gameObject.SetActive(true);
        _deckToggles[deckToggleIdx].transform.Find("icon_lock").gameObject.SetActive(false);
      }
    }

    // On tablets the captain description panel gets a left inset of 100.
    if (Util.IsTablet())
    {
      _pnCaptainDesc.SetLeft(100);
    }
  }

  private void AddListenerSetting()
  {
    _deckToggles[0].onValueChanged.AddListener(OnValueChangedDeckToggle1);
    _deckToggles[1].onValueChanged.AddListener(OnValueChangedDeckToggle2);
    _deckToggles[2].onValueChanged.AddListener(OnValueChangedDeckToggle3);
  }

  public int GetEquipedUnitCount()
  {
    int unitCount = 0;
    // GetSlotCards already keeps only positive indices, so this counts the slots holding a card.
    foreach (int item in GetSlotCards())
    {
      if (item != -1)
      {
        unitCount++;
      }
    }
    return unitCount;
  }

  public void OnValueChangedDeckToggle1(bool value)
  {
    if (value)
    {
      // 덱에 유닛들이 하나도 장착되어지지않았을 경우 선택 못하도록 한다.
      if (GetEquipedUnitCount() <= 0)
      {
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText((int)eText.DeckEditInfo), 1180);
        return;
      }
      CvsDeck.instance.OnClickDeck(0);
    }
  }

  public void OnValueChangedDeckToggle2(bool value)
  {
    if (value)
    {
      CvsDeck.instance.OnClickDeck(1);
    }
  }

  public void OnValueChangedDeckToggle3(bool value)
  {
    if (value)
    {
      CvsDeck.instance.OnClickDeck(2);
    }
  }

  public int GetSlotCount()
  {
    return SLOT_COUNT_MAX;
  }

  public void RefreshToggleTxtColor(int deckIdx)
  {
    for (int i = 0; i < _txtToggleIdx.Length; i++)
    {
      if (i == deckIdx)
      {
        _txtToggleIdx[i].color = Color.white;
      }
      else
      {
        _txtToggleIdx[i].color = _disableColor;
      }
    }
  }
  
  public bool DeckSaveCheck()
  {
    // Compares a copy, so the live slot list keeps its -1 entries.
    List<int> equippedCards = new List<int>(_intSlotList);
    equippedCards.RemoveAll(x => x == -1);

    // A deck index beyond the allowed count never counts as matching.
    if (MNUserData.instance.deck_idx >= GameUtils.GetMaxDeckCount())
    {
      return false;
    }

    List<int> savedSlots = MNUserData.instance.GetUserDeckData().slotList.FindAll(x => x != -1);
    if (equippedCards.Count != savedSlots.Count)
    {
      return false;
    }

    // True when the edited slots hold the same cards as the saved deck, in any order, and the
    // commander is unchanged. For example, edited [3,7,-1,-1,-1] against saved [7,3,-1] gives two
    // cards on each side and an intersection {3,7} of size 2.
    return equippedCards.Intersect(savedSlots).Count() == equippedCards.Count
           && MNUserData.instance.GetUserDeckData().general_idx == _intSlotGeneral;
  }

  public void RefreshDeckBtn()
  {
    // The current deck's toggle is switched on and focused first; then the remaining toggles are
    // switched off one by one.
    _deckToggles[MNUserData.instance.deck_idx].isOn = true;
    _deckToggles[MNUserData.instance.deck_idx].Select();
    RefreshToggleTxtColor(MNUserData.instance.deck_idx);
    for (int i = 0; i < _deckToggles.Length; i++)
    {
      if (MNUserData.instance.deck_idx != i)
      {
        _deckToggles[i].isOn = false;
      }
    }
  }

  private void SetSlotGeneral(UserCardData userCardData)
  {
    // Cards that are not of the General type are ignored. The last Init argument is true when the
    // card can be upgraded or is new.
    if (userCardData.type == (int)CardType.General)
    {
      _intSlotGeneral = userCardData.card_idx;
      _goSlotGeneral.Init(userCardData, () => { OnClickSlotCell(userCardData); }, true, true, false,
        GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx));
    }
  }

  public int GetSlotGeneral()
  {
    return _intSlotGeneral;
  }

  private void SetSlotCard(int slotIndex, UserCardData userCardData, bool sfx = false)
  {
    // Out-of-range indices are ignored, so callers may pass any slot number.
    if (!_intSlotList.IsSafeRange(slotIndex))
    {
      return;
    }

    _intSlotList[slotIndex] = userCardData.card_idx;
    _goSlotList[slotIndex].Init(userCardData, () => { OnClickSlotCell(userCardData); }, true, true, false, GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx));
    if (sfx)
    {
      // With sfx set, the slot plays its equip effect and sound. DeckToSlotCell uses this;
      // RefreSlotList does not.
      _goSlotList[slotIndex]._equipmentEffect.SetActive(true);
      MGSound.instance.playEff("tws_sfx_lobby_card_equip");
    }
  }

  public int GetSlotCard(int slotIndex)
  {
    if (!_intSlotList.IsSafeRange(slotIndex))
    {
      return -1;
    }

    return _intSlotList[slotIndex];
  }

  public List<int> GetSlotCards()
  {
    // Returns a new filtered list, so callers cannot change the slots through it.
    return _intSlotList.FindAll(x => x > 0);
  }

  public List<UIDeckCard> GetSlotCardData()
  {
    // Returns the live list. Removing a card reorders it.
    return _goSlotList;
  }

  private bool HasSlotCard(int cardIndex)
  {
    return _intSlotList.Contains(cardIndex);
  }

  private bool HasSlotGeneralCard(int cardIndex)
  {
    // False when the commander slot holds no card data.
    return _goSlotGeneral._cardData?.card_idx == cardIndex;
  }
  
  /// <summary>
  /// 슬롯에 카드가 있는지
  /// </summary>
  /// <param name="cardIndex"></param>
  /// <returns></returns>
  public bool HasAnySlotCard(int cardIndex)
  {
    if (_intSlotList.Contains(cardIndex))
    {
      return true;
    }

    if (_goSlotGeneral._cardData?.card_idx == cardIndex)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// 슬롯에 카드가 있을 경우 카드 갱신
  /// </summary>
  /// <param name="userCardData"></param>
  /// <returns>리스트에 카드가 있으면 true 없으면 false</returns>
  public bool UpdateCardInfo(UserCardData userCardData)
  {
    bool hasCardInSlot = false;
    // The commander slot is checked before the regular slots. The matching view is re-initialized
    // with the new data only; no click callback or badge flag is passed.
    if (HasSlotGeneralCard(userCardData.card_idx))
    {
      UpdateGeneralCardInfo(userCardData);
      hasCardInSlot = true;
    }
    else if (HasSlotCard(userCardData.card_idx))
    {
      _goSlotList[_intSlotList.IndexOf(userCardData.card_idx)].Init(userCardData);
      hasCardInSlot = true;
    }

    return hasCardInSlot;
  }

  private void UpdateGeneralCardInfo(UserCardData userCardData)
  {
    _goSlotGeneral.Init(userCardData);
  }

  public bool HasEmptySlot()
  {
    for (int slotIdx = 0; slotIdx < _goSlotList.Count; slotIdx++)
    {
      // activeInHierarchy is also false when a parent is inactive, so every slot reads as empty
      // while the panel is hidden.
      if (!_goSlotList[slotIdx].gameObject.activeInHierarchy)
      {
        return true;
      }
    }

    return false;
  }

  private UIDeckCard CreateEmptySlot()
  {
    // A new slot starts inactive under _tsSlotRoot at the origin with unit scale, which makes it
    // count as empty.
    UIDeckCard emptySlot = Instantiate<UIDeckCard>(_goCellClone);
    emptySlot.transform.SetParent(_tsSlotRoot);
    emptySlot.transform.localPosition = Vector3.zero;
    emptySlot.transform.localScale = Vector3.one;
    emptySlot.transform.gameObject.SetActive(false);

    return emptySlot;
  }

  public void RefreSlotList()
  {
    // The commander slot is created once and then reused.
    if (null == _goSlotGeneral)
    {
      _goSlotGeneral = CreateEmptySlot();
    }
    
    if (MNUserData.instance.GetUserDeckData().general_idx != 0)
    {
      UserCardData generalCard = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx);
      // If the saved commander has no card data, only its index is kept and the slot view is left
      // as it was.
      if (generalCard == null)
      {
        MNAppEvent.LogError("Have not Hero card. index : " + MNUserData.instance.GetUserDeckData().general_idx);
        _intSlotGeneral = MNUserData.instance.GetUserDeckData().general_idx;
      }
      else
      {
        SetSlotGeneral(generalCard);
      }
    }
    else
    {
      _intSlotGeneral = 0;
      _goSlotGeneral._cardData = null;
      _goSlotGeneral.gameObject.SetActive(false);
    }

    // Pads both lists up to five entries. On later calls the lists are already full, so nothing is
    // added.
    if (SLOT_COUNT_MAX > _goSlotList.Count)
    {
      int maxCardForDay = (SLOT_COUNT_MAX - _goSlotList.Count);
	  
      for (int i = 0; i < maxCardForDay; i++)
      {
        _goSlotList.Add(CreateEmptySlot());
        _intSlotList.Add(-1);
      }
    }
	
    int userDeckSlotCount = MNUserData.instance.GetUserDeckData().slotList.Count;
	
    // Slots beyond the saved list, or saved as -1, become empty. For example, saved [12,-1,40]
    // fills slots 0 and 2 and empties slots 1, 3 and 4.
    for (int i = 0; i < _goSlotList.Count; i++)
    {
      if (i < userDeckSlotCount)
      {
        if (-1 == MNUserData.instance.GetUserDeckData().slotList[i])
        {
          _goSlotList[i].gameObject.SetActive(false);
          _intSlotList[i] = -1;
          _hasEmptySlot = true;
        }
        else
        {
          UserCardData tmpCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i]);
          if (tmpCardData != null)
          {
            SetSlotCard(i, tmpCardData);
          }
          else
          {
            MNAppEvent.LogError("Have not card data by index = " + MNUserData.instance.GetUserDeckData().slotList[i]);
          }
        }
      }
      else
      {
        _goSlotList[i].gameObject.SetActive(false);
        _intSlotList[i] = -1;
        _hasEmptySlot = true;
      }
    }
  }

  public void CardSwapForGeneral(UserCardData cardData)
  {
    _intSlotGeneral = cardData.card_idx;
    _goSlotGeneral.Init(cardData, () => { OnClickSlotCell(cardData); }, true, true, false);
    _goCardSwapPn.SetActive(false);
    _goGeneralCardSwapPn.SetActive(false);
    // The effect is turned off and on again so that it restarts even if it is already showing.
    _goSlotGeneral._equipmentEffect.SetActive(false); 
    _goSlotGeneral._equipmentEffect.SetActive(true);
    MGSound.instance.playEff("tws_sfx_lobby_card_equip");
    CvsDeck.instance.RefreshDeckData();
    CvsDeck.instance.SortDeck();
    CvsDeck.instance.RefreshScroll();
  }

  public void OnClickSlotCell(UserCardData slotCardData)
  {
    // With no swap panel open, a tap only shows the card's info.
    if (!_goCardSwapPn.activeSelf && !_goGeneralCardSwapPn.activeSelf)
    {
      OnClickInfoForSlot(slotCardData);
    }
    else
    {
      // 슬롯에 장착하자는 카드
      UIDeckCardParam selectedCardParam = CvsDeck.instance.GetLastSelectedCardParam();

      if (selectedCardParam != null)
      { 
        // 지휘관 스왑
        if (slotCardData.type == (int)CardType.General && selectedCardParam._userCardData.type == (int)CardType.General)
        {
          CardSwapForGeneral(selectedCardParam._userCardData);
        }
        // 카드 스왑
        else
        {
          CardSwap(slotCardData, selectedCardParam._userCardData);
        }
      }
    }
  }

  public void OnClickInfoForSlot(UserCardData cardData)
  {
    _selectedCardIndex = cardData.card_idx;

    // Opens the popup canvas when the popup is missing, disabled or its canvas is hidden, then
    // fills it.
    if (null == PopupCardInfo.instance || !PopupCardInfo.instance.isActiveAndEnabled || !PopupCardInfo.instance.GetCanvasActive())
    {
      MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);
    }

    // Commanders get no remove callback, because the commander slot cannot be emptied from here.
    if (cardData.type is (int)CardType.General)
    {
      PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(cardData.card_idx),
        eInGameType.Adventure, true);
    }
    else
    {
      PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(cardData.card_idx),
        eInGameType.Adventure, true,
        null,
        OnClickSlotCardRemove);
    }

    ChcekDeckTuto();
  }

  public void CardSwap(UserCardData before, UserCardData after)
  {
    // When `before` is not in a slot, e.g. the commander, IndexOf returns -1 and nothing changes.
    int idx = _intSlotList.IndexOf(before.card_idx);
    if (idx < 0)
    {
      return;
    }
    // The replacement card keeps the replaced card's slot position.
    _intSlotList[idx] = after.card_idx;
    _goSlotList[idx].Init(after, () => { OnClickSlotCell(after); }, true, true, false);
    _goCardSwapPn.SetActive(false);
    _goGeneralCardSwapPn.SetActive(false);
    _goSlotList[idx]._equipmentEffect.SetActive(true);
    MGSound.instance.playEff("tws_sfx_lobby_card_equip");
    CvsDeck.instance.RefreshDeckData();
    CvsDeck.instance.SortDeck();
    CvsDeck.instance.RefreshScroll();
  }

  public void OnClickSlotCardRemove()
  {
    // Removes the card recorded by the last OnClickInfoForSlot call, then clears that record.
    OnClickSlotCardRemove(_selectedCardIndex);
  }

  public void OnClickSlotCardRemove(int selectCard, bool selectNull = true)
  {
    if (selectCard != -1)
    {
      int target = _goSlotList.FindIndex(x => x._cardData.card_idx == selectCard);
      if (target >= 0)
      {
        // The removed view is cleared, hidden and moved to the end of the list and of the sibling
        // order. Its -1 index moves the same way, so the two lists stay parallel and the remaining
        // cards shift left. For example, [5,8,9,-1,-1] with 8 removed becomes [5,9,-1,-1,-1].
        _goSlotList[target]._cardData = null;
        _goSlotList[target].gameObject.SetActive(false);

        UIDeckCard removedData = _goSlotList[target];
        _goSlotList.RemoveAt(target);
        _goSlotList.Add(removedData);
        removedData.transform.SetAsLastSibling();

        // 슬롯 시스템이 index 배열이라 -1을 추가.
        _intSlotList[target] = -1;

        int removedIndex = _intSlotList[target];
        _intSlotList.RemoveAt(target);
        _intSlotList.Add(removedIndex);

        _hasEmptySlot = true;
      }

      // Passing false keeps _selectedCardIndex.
      if (selectNull)
      {
        _selectedCardIndex = -1;
      }
    }

    // Runs even when nothing was removed.
    CvsDeck.instance.RefreshDeckData();
    CvsDeck.instance.SortDeck();
    CvsDeck.instance.RefreshScroll();
  }

  //20190109 덱 튜토리얼
  public void ChcekDeckTuto()
  {
    if (TutorialManager.instance != null)
    {
      // Passes the popup's card-count slider position first and its level-up button position
      // second.
      Vector3 target = PopupCardInfo.instance._btnLevelUp.transform.localPosition;
      Vector3 target2 = PopupCardInfo.instance._sliderCardCnt.transform.localPosition;
      TutorialManager.instance.DeckEditTuto(target2, target);
    }
  }

  //20190110 카드 조각 모을 수 있는 경우인지 체크
  public bool IsSearchUpgradeCard()
  {
    for (int i = 0; i < _goSlotList.Count; i++)
    {				
	  UIDeckCard slot = _goSlotList[i];
	  
      // True when any visible slot holds a card whose pieces reach the count needed to upgrade
      // from its level.
      if (_goSlotList[i].gameObject.activeSelf && slot._cardData != null && slot._cardData.piece >= GameUtils.GetNeedCardCountForUpgrade(slot._cardData.level))
      {
        return true;
      }
    }

    return false;
  }

  //20190110 업그레이드 되는 카드 찾기
  public void GetUpgradeCard()
  {
    for (int i = 0; i < _goSlotList.Count; i++)
    {
      UIDeckCard slot = _goSlotList[i];
	  
      if (slot._cardData.piece >= GameUtils.GetNeedCardCountForUpgrade(slot._cardData.level))
      {
        // Adds the local positions of the slot and its three ancestors, plus a downward offset of
        // 79, and hands the result to the tutorial. Only the first matching slot is used.
        Vector3 target = _goSlotList[i].gameObject.transform.localPosition
                         + _goSlotList[i].gameObject.transform.parent.transform.localPosition
                         + _goSlotList[i].gameObject.transform.parent.transform.parent.transform.localPosition
                         + _goSlotList[i].gameObject.transform.parent.transform.parent.transform.parent.transform
                           .localPosition
                         + new Vector3(0, -79, 0);
        TutorialManager.instance.FirstDeck(target);
        break;
      }
    }
  }

  public void DeckToSlotCell(UserCardData userCardData)
  {
    // 지휘관이면 바로 장착
    if (userCardData.type == (int)CardType.General)
    {
      CardSwapForGeneral(userCardData);
    }
    else if (HasEmptySlot())
    {
      // The first hidden slot takes the user's stored copy of the card, with the equip effect and
      // sound.
      for (int slotIndex = 0; slotIndex < _goSlotList.Count; slotIndex++)
      {
        if (!_goSlotList[slotIndex].gameObject.activeInHierarchy)
        {
          int targetIndex = slotIndex;
          UserCardData cardData = MNUserData.instance.GetUserCardData(userCardData.card_idx);
          SetSlotCard(targetIndex, cardData, true);
          break;
        }
      }
    }
    // 빈 슬롯이 없을 경우 스왑
    else
    {
      // When all five slots are full, the swap panel opens so that the next slot tap picks which
      // card to replace.
      _goCardSwapPn.SetActive(true);
    }
  }

  /// <summary>
  /// 로비 UIMenu에서 호출됨. IsLockEquipment가 false인 경우
  /// </summary>
  public void OnClickCaptainSkillInfo()
  {
    // 현재 장착된 지휘관 정보를 보여주고 버튼은 보이지 않도록
    _goSlotGeneral._btn.onClick.Invoke();
  }

  /// <summary>
  /// 해당 슬롯의 장착아이템 활성화 체크
  /// </summary>
  /// <returns>장착아이템 영입조건 만족 여부</returns>
  public bool IsLockEquipment()
  {
    // This deck has no equipment lock, so the four ISlotDeck queries from here down return
    // constants.
    return false;
  }

  /// <summary>
  /// 해당 슬롯에 장착 가능 여부 체크
  /// </summary>
  /// <param name="cardData">장착할려는 카드</param>
  /// <returns>장착 가능여부</returns>
  public bool IsAbleToEquip(UserCardData cardData)
  {
    return true;
  }

  /// <summary>
  /// 슬롯에 두번째 장착 이펙트를 적용하는 종류
  /// </summary>
  /// <returns>장착 종류. (CondTypeAll.TYPE_")</returns>
  public int GetEquipmentConditionType()
  {
    return 0;
  }

  /// <summary>
  /// 슬롯에 두번째 장착 이펙트를 적용하기 위한 스탯값
  /// </summary>
  /// <returns>스탯값</returns>
  public int GetEquipmentConditionValue()
  {
    return 0;
  }
}
