/*
 * Declares what a deck-slot view must offer. It answers queries on slot contents: the slot count,
 * the general, the card at a slot, the equipped units and whether a slot is empty. It updates,
 * swaps and removes cards, and reacts to clicks on slots and their info buttons. It also reports
 * equipment locks and equip conditions. The interface holds no state or call order, so each
 * implementer defines both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public interface ISlotDeck
{
    int GetSlotCount();
    void RefreshToggleTxtColor(int deckIdx);
    bool DeckSaveCheck();
    void RefreshDeckBtn();
    int GetSlotGeneral();
    int GetSlotCard(int slotIndex);
    int GetEquipedUnitCount();
    List<int> GetSlotCards();
    List<UIDeckCard> GetSlotCardData();
    bool HasAnySlotCard(int cardIndex);
    bool UpdateCardInfo(UserCardData userCardData);
    bool HasEmptySlot();
    void RefreSlotList();
    void CardSwapForGeneral(UserCardData cardData);
    void OnClickSlotCell(UserCardData slotCardData);
    void OnClickInfoForSlot(UserCardData cardData);
    void CardSwap(UserCardData before, UserCardData after);
    void OnClickSlotCardRemove();
    void OnClickSlotCardRemove(int selectCard, bool selectNull = true);
    bool IsSearchUpgradeCard();
    void GetUpgradeCard();
    void DeckToSlotCell(UserCardData userCardData);
    void OnClickCaptainSkillInfo();
    bool IsLockEquipment();
    bool IsAbleToEquip(UserCardData cardData);
    int GetEquipmentConditionType();
    int GetEquipmentConditionValue();
}
