/*
 * Describes one arena AI opponent: a suitable ELO range, five card slots given as spec index and
 * level, a general, and tuning rates. GetCardData turns one slot into a CardData, and
 * PushDeckCardData gathers the slots into _deckCardDataList once. GetUserDeckData, GetDeckCount
 * and GetRandomCardData fill that list before reading it, but GetCardLevel does not, so it only
 * finds cards after one of those has run.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ArenaAI  
{
    public int Idx; //AI_실행 인덱스(DB Idx)
    public string AIName;

    public int AIEloPMin; //적합 ELO 점수_Min
    public int AIEloPMax; //적합 ELO 점수_Max

    public int EmIdx1;
    public int EmLv1;
    public int EmIdx2;
    public int EmLv2;
    public int EmIdx3;
    public int EmLv3;
    public int EmIdx4;
    public int EmLv4;
    public int EmIdx5;
    public int EmLv5;
    public int EmgenIdx;
    public int EmgenLv;

    public int AILv;
    public float DanP;
    public float DanCURate;
    public float CURate;
    public float DanMCURate;
    public float MCURate;
    public float CostMaxCURate;
    public float CardMaxCURate;
    public float CostOverDealy;
    public float DecDelay;

    public List<CardData> _deckCardDataList = new List<CardData>();

    //위험
    public UserDeckData _userDeckData;
    /// <summary>
    /// Builds the deck from the slot fields on first use and keeps it, so later calls return the
    /// same object.
    /// </summary>
    public UserDeckData GetUserDeckData()
    {
        // A general_idx of 0 marks the deck as not built yet.
        if(_userDeckData.general_idx == 0)  //없으면 만들기
        {
            _userDeckData = new UserDeckData();
            _userDeckData.deck_idx = 0;
            _userDeckData.general_idx = EmgenIdx;

            PushDeckCardData();
            for(int i = 0; i < _deckCardDataList.Count; i ++)
            {
                // Each slot entry is the index of the spec card looked up by the deck card's
                // _eCard, kept in deck order.
                _userDeckData.slotList.Add(MNSpecData.instance.GetCardData(_deckCardDataList[i]._eCard).index);
            }
        }
        return _userDeckData;
    }
    public int Difficulty;

    public void PushAI() {

    }

    public void PushDeckCardData()
    {
        // Only an empty list is filled, so repeated calls never add the slots twice.
        if(_deckCardDataList.Count == 0)
        {
            for (int i = 0; i < 5; i++)
            {
                CardData cardData = GetCardData(i + 1);
                // Slots with card index 0 come back null and are skipped, so the deck can hold
                // fewer than five cards.
                if(cardData != null)
                _deckCardDataList.Add(cardData);
            }
        }
    }
    public int GetDeckCount()
    {
        if (_deckCardDataList.Count == 0)
        {
            PushDeckCardData();
            Debug.LogError("아레나 AI 스펙데이터 덱이 비어있습니다. _deckCardDataList.Count = 0 ");
        }
        return _deckCardDataList.Count;
    }

    //카드 단순 랜덤
    public CardData GetRandomCardData()
    {
        PushDeckCardData();
        // The int overload excludes the upper bound, so a deck of 4 gives 0 to 3.
        int rand = Random.Range(0, _deckCardDataList.Count);

        CardData cardData = new CardData();
        cardData.CopyData(_deckCardDataList[rand]);
        return cardData;
    }

    //AI 예상 레벨 구하기
    public int GetCardLevel(int idx)    //(eCard.index)
    {
        // Converts the spec index to its eCard and returns the level of the first deck card with
        // that eCard.
        CardData _CardData = _deckCardDataList.Find(item => item._eCard == MNSpecData.instance.GetCardData(idx).eCard);
        if(_CardData != null)
        {
            return _CardData._lv;
        }
        else
        {
            Debug.LogError("GetCardLevel() 맞지 않은 인덱스입니다. ");
            return -1;
        }
    }

    public CardData GetCardData(int idx)    //1~5까지 슬롯 인덱스를 받는다.
    {
        int eCardIdx =-1;
        int level = -1;
        switch (idx)    //슬롯 인덱스
        {
            case 1:
                level = EmLv1;
                eCardIdx = EmIdx1;
                break;
            case 2:
                level = EmLv2;
                eCardIdx = EmIdx2;
                break;
            case 3:
                level = EmLv3;
                eCardIdx = EmIdx3;
                break;
            case 4:
                level = EmLv4;
                eCardIdx = EmIdx4;
                break;
            case 5:
                level = EmLv5;
                eCardIdx = EmIdx5;
                break;
            default:
                break;
        }
        // Only 0 returns null, so EmIdx3 = 0 drops slot 3; a slot outside 1 to 5 keeps -1 and
        // still reaches the lookup.
        if (eCardIdx == 0) return null; //idx가 0일땐 null
        
        CardBasic cardData = MNSpecData.instance.GetCardData(eCardIdx);

        CardData myCard = new CardData();
        myCard._wildCard = false;
        myCard._star = 1;
        myCard._lv = level;
        myCard._type = cardData.type;
        myCard._eCard = cardData.eCard;

        return myCard;
    }
}
