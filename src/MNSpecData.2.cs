/*
 * Holds the game's spec tables in one singleton that survives scene loads, and answers lookups on
 * them: cards, episodes, levels, boxes, shop items, daily bonuses, options and localized text. The
 * challenge shuffle works in steps over shared lists. RegroupFiveCards fills
 * _challFinalRegroupCardList from _challShuffleGroupCardList, using fixed entries and weighted
 * draws. SetChallengeShuffleCard then turns each regrouped entry into a concrete card through
 * PickChallengeCardByShuffle. The picked cards go into
 * MNUserData.instance._challengeShuffleCardList, and its last two slots carry the hidden flag. A
 * pick leaves out cards already in the user's challenge deck and cards already picked in this
 * shuffle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class MNSpecData : MonoBehaviour
{
    private void Awake()
    {
        // A second copy destroys itself and returns before touching any table, so only the first
        // instance fills the card dictionary; filling it twice would throw on the repeated keys.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;

        // Keeps the spec tables alive across scene loads, so every scene reads the same instance.
        DontDestroyOnLoad(this.gameObject);

        PushCardDataDic();
    }

    public void PushCardDataDic()
    {
        // Dictionary.Add throws on a repeated eCard, so each card in _cardDataList needs its own
        // eCard and this must run only once per instance.
        for(int i = 0; i < _cardDataList.Count; i++)
        {
            _cardDataDic.Add(_cardDataList[i].eCard, _cardDataList[i]);
        }
    }

    public CardBasic GetCardData(eCard eCard)
    {
        // Returns null when the eCard has no entry.
        CardBasic sdt = null;

        if (_cardDataDic.ContainsKey(eCard))
        {
            sdt = _cardDataDic[eCard];
        }

        return sdt;
    }

    public CardBasic GetCardData(int idx)
    {
        // This overload scans the list for the card's index field instead of using the eCard
        // dictionary; the first match wins, and null means no card has that index.
        for (int i = 0; i < _cardDataList.Count; i++)
        {
            if (_cardDataList[i].index == idx) return _cardDataList[i];
        }
        return null;
    }

    #region SpecEpisode
    public SpecEpisode GetCurrentSpecEpisode()
    {
        SpecEpisode sdt = null;

        // Both the episode and the mode currently shown by CvsStage must match; the first matching
        // entry is returned, or null when none match.
        sdt = _specEpisodeList.Find(item => item.Episode == CvsStage.currentViewEpisode && item.Mode == CvsStage.currentViewMode);

        return sdt;
    }
    #endregion SpecEpisode

    #region SpecLevel
    public SpecCardLevel GetSpecCardLevel(int level)
    {
        // FindLast means a later row with the same Level wins over an earlier one; with no match
        // the result is the type's default. It reads through the static instance rather than this
        // object.
        SpecCardLevel sdt = instance._specCardLevelList.FindLast(x => x.Level == level);

        return sdt;
    }

    public SpecLevel GetSpecLevel(int level)
    {
        SpecLevel sdt = instance._specLevelList.FindLast(x => x.Level == level);

        return sdt;
    }
    #endregion SpecLevel

    #region SpecBoxInfo
    public SpecBoxInfo GetSpecBoxInfo(int index)
    {
        SpecBoxInfo sdt = null;

        // Null when no box has this index.
        if (_specBoxInfoDic.ContainsKey(index))
        {
            sdt = _specBoxInfoDic[index];
        }

        return sdt;
    }
    #endregion SpecBoxInfo

    #region SpecShopInfo
    public List<ShopInfo> GetShopInfoByItemType(eShopItmType itemType)
    {
        // ShopInfo stores its type as a plain int, so the enum is turned into its underlying value
        // before matching. FindAll returns an empty list, not null, when nothing matches.
        int typeIdx = Convert.ToInt32(itemType);
        List<ShopInfo> sdtList = _shopInfoList.FindAll(x => x.ItemType == typeIdx);

        return sdtList;
    }

    #endregion SpecShopInfo

    #region SpecDailyBonus
    public List<SpecDailyBonus> GetSpecDailyBonus(int day)
    {
        // All rows for the day, in table order, or an empty list.
        List<SpecDailyBonus> sdtList = _specDailyBonusList.FindAll(x => x.Day == day);

        return sdtList;
    }

    public SpecDailyBonus GetTodaySpecDailyBonus(int day)
    {
        // This and GetLastDataSpecDailyBonus differ only on a day with several rows: with rows for
        // day 3 at positions 4 and 7, this returns position 4 and the other returns position 7.
        SpecDailyBonus sdt = _specDailyBonusList.Find(x => x.Day == day);

        return sdt;
    }

    public SpecDailyBonus GetLastDataSpecDailyBonus(int day)
    {
        SpecDailyBonus sdt = _specDailyBonusList.FindLast(x => x.Day == day);

        return sdt;
    }
    #endregion SpecDailyBonus

    #region SpecOption
    public SpecOption GetOption(eOptionType eOptionType)
    {
        // A missing option prints a message and returns null, so a caller that reads a field of
        // the result needs the option to exist.
        if (_optionDic.ContainsKey(eOptionType))
        {
            return _optionDic[eOptionType];
        }

        MonoBehaviour.print("GetOption = null");

        return null;
    }
    public void PushSpecOptionData(SpecOption specOption)
    {
        // Add throws if an option of the same type was already pushed.
        _optionDic.Add(specOption.eOptionType, specOption);
    }
    #endregion SpecOption

    #region Localized
    public string GetText(string indexName)
    {
        // There are three outcomes: a known key with country KR, US, VN or TH gives that
        // language's text; an unknown key returns the key itself; a known key with any other
        // country code falls through to the literal "empty".
        if (_textIndexNameDic.ContainsKey(indexName))
        {
            switch (MNUserData.instance.country)
            {
                case "KR":
                    return _textIndexNameDic[indexName].kor;
                case "US":
                    return _textIndexNameDic[indexName].eng;
                case "VN":
                    return _textIndexNameDic[indexName].vtn;
                case "TH":
                    return _textIndexNameDic[indexName].thai;
            }
        }
        else
        {
            return indexName;
        }
        return "empty";
    }

    public string GetText(int index)
    {
        // Same rules as the string overload, keyed by number; an unknown index 42 comes back as
        // "42".
        if (_textIndexDic.ContainsKey(index))
        {
            switch (MNUserData.instance.country)
            {
                case "KR":
                    return _textIndexDic[index].kor;
                case "US":
                    return _textIndexDic[index].eng;
                case "VN":
                    return _textIndexDic[index].vtn;
                case "TH":
                    return _textIndexDic[index].thai;
            }
        }
        else
        {
            return index.ToString();
        }
        return "empty";
    }

    public void SettingLocalized(List<SpecLocalized> localList = null)
    {
        // With no list given, the file at Manger.instance.pathSpecLocalized is parsed.
        if (localList == null)
        {
            localList = SpecDataXML.ReadLocalized(Manger.instance.pathSpecLocalized);
        }

        for (int i = 0; i < localList.Count; i++)
        {
            // The two dictionaries are checked separately: a repeated index is logged and the
            // first row is kept, yet that row can still enter the name dictionary if its indexName
            // is new, and the reverse.
            if (_textIndexDic.ContainsKey(localList[i].index))
            {
                Debug.LogError("The localized data already contains the index key as " + localList[i].index);
            }
            else
            {
                _textIndexDic.Add(localList[i].index, localList[i]);
            }

            if (_textIndexNameDic.ContainsKey(localList[i].indexName))
            {
                Debug.LogError("The localized data already contains the index name as " + localList[i].indexName);
            }
            else
            {
                _textIndexNameDic.Add(localList[i].indexName, localList[i]);
            }
        }
    }
    #endregion Localized

    #region SpecChallengeCardShuffle
    public List<SpecChallengeCard> GetChallengeShuffleCardData(eChallCardShufflePack cPackIdx, eChallCardShuffleDecoStep decoNum = eChallCardShuffleDecoStep.Step1)
    {
        List<SpecChallengeCard> sdtList = null;
        // The first pack is chosen by decoration step, Step2 through Step6, with CPakIdx fixed at
        // 1. The other packs, Second through Sixth, are chosen by pack number with DecoNum fixed
        // at 1. The range checks use enum order and return null outside it, so the default Step1
        // gives null for the first pack.
        if(cPackIdx == eChallCardShufflePack.First)
        {
            if(decoNum < eChallCardShuffleDecoStep.Step2 || decoNum > eChallCardShuffleDecoStep.Step6)
            {
                return null;
            }

            sdtList = _challengeAllCardDataList.FindAll(item => item.CPakIdx == 1 && item.DecoNum == (int)decoNum);
        }
        else
        {
            if(cPackIdx < eChallCardShufflePack.Second || cPackIdx > eChallCardShufflePack.Sixth)
            {
                return null;
            }

            // The enum's underlying value is compared with the stored CPakIdx, so the two
            // numberings must agree.
            sdtList = _challengeAllCardDataList.FindAll(item => item.CPakIdx == (int)cPackIdx && item.DecoNum == 1);
        }
        return sdtList;
    }

    public void RegroupFiveCards(eChallCardShuffleMode sMode = eChallCardShuffleMode.Normal)
    {
        int i = 0;
        List<SpecChallengeCard> sdtList = new List<SpecChallengeCard>();
        // Cleared first, so each call rebuilds the regrouped list from scratch.
        _challFinalRegroupCardList.Clear();

        // Entries whose weight is 1000 in the active mode (Rate for Normal, ReRate otherwise) go
        // in without any random draw.
        if (sMode == eChallCardShuffleMode.Normal)
            sdtList = _challShuffleGroupCardList.FindAll(item => item.Rate == 1000);
        else
            sdtList = _challShuffleGroupCardList.FindAll(item => item.ReRate == 1000);

        for (i = 0; i < sdtList.Count; i++)
        {
            _challFinalRegroupCardList.Add(sdtList[i]);
        }
        sdtList.Clear();

        // Then groups 1 to 5 (RIdx or ReRIdx) each add one weighted pick until the list holds
        // five. Example: with two fixed entries, groups 1, 2 and 3 add one each and the loop stops
        // at group 4. An empty group adds nothing, so the list can end with fewer than five; more
        // than five fixed entries are all kept.
        for (i = 0; i < 5; i++)
        {
            if (_challFinalRegroupCardList.Count >= 5)
                break;

            if (sMode == eChallCardShuffleMode.Normal)
                sdtList = _challShuffleGroupCardList.FindAll(item => item.RIdx == i + 1);
            else
                sdtList = _challShuffleGroupCardList.FindAll(item => item.ReRIdx == i + 1);

            if (sdtList != null && sdtList.Count > 0)
                _challFinalRegroupCardList.Add(_challengeAllCardDataList[GetShuffleCardRandomIdx(sdtList, sMode) - 1]);
        }

        // 카드 정렬 재실행 해줌
        _challFinalRegroupCardList.Sort(delegate (SpecChallengeCard sdt1, SpecChallengeCard sdt2) { return sdt1.mid.CompareTo(sdt2.mid); });

        Debug.LogWarning("그룹 카드 최종 갯수 : " + _challFinalRegroupCardList.Count);
        for (i = 0; i < _challFinalRegroupCardList.Count; i++)
        {
            Debug.LogWarning("mid : " + _challFinalRegroupCardList[i].mid);
        }
    }

    public int GetShuffleCardRandomIdx(List<SpecChallengeCard> regroupCardList)
    {
        // Weighted draw: each entry's mid is repeated Rate times, so a mid's chance is its Rate
        // over the sum of all Rates. Example: Rates 300 and 700 give 30% and 70%. Random.Range
        // with int bounds leaves out the upper one, so every slot can be drawn. At least one entry
        // needs a positive Rate, or the list stays empty.
        List<int> randomList = new List<int>();

        for (int i = 0; i < regroupCardList.Count; i++)
        {
            for (int j = 0; j < regroupCardList[i].Rate; j++)
            {
                randomList.Add(regroupCardList[i].mid);
            }
        }

        Util.ShuffleList<int>(randomList);
        Util.ShuffleList<int>(randomList);

        return randomList[UnityEngine.Random.Range(0, randomList.Count)];
    }

    private int GetShuffleCardRandomIdx(List<SpecChallengeCard> regroupCardList, eChallCardShuffleMode sMode)
    {
        // Normal mode reuses the Rate-weighted overload; other modes run the same draw weighted by
        // ReRate.
        if (sMode == eChallCardShuffleMode.Normal)
            return GetShuffleCardRandomIdx(regroupCardList);

        List<int> randomList = new List<int>();

        for (int i = 0; i < regroupCardList.Count; i++)
        {
            for (int j = 0; j < regroupCardList[i].ReRate; j++)
            {
                randomList.Add(regroupCardList[i].mid);
            }
        }

        Util.ShuffleList<int>(randomList);
        Util.ShuffleList<int>(randomList);

        return randomList[UnityEngine.Random.Range(0, randomList.Count)];
    }
    public void SetChallengeShuffleCard(bool keepBonusSocket)
    {
        List<bool> socketChkList = new List<bool>();

        // With keepBonusSocket, the old hidden flags are saved by position before the list is
        // cleared, so they can be put back on the same slots.
        if (keepBonusSocket)
        {
            for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++)
            {
                socketChkList.Add(MNUserData.instance._challengeShuffleCardList[i]._isHidden);
            }
        }
        MNUserData.instance._challengeShuffleCardList.Clear();
        int j = 0;
        // One pick per regrouped entry; a pick can be skipped, so the new list can be shorter than
        // the regrouped list.
        for (j = 0; j < _challFinalRegroupCardList.Count; j++)
        {
            PickChallengeCardByShuffle(_challFinalRegroupCardList[j]);
        }

        for (j = 0; j < MNUserData.instance._challengeShuffleCardList.Count; j++)
        {
            Debug.LogWarning(string.Format("셔플 유닛 : {0}", MNUserData.instance._challengeShuffleCardList[j]._data.eCard));
        }
        // Only the last two slots are bonus sockets. Example: five cards give a start of 3, so
        // slots 3 and 4 are affected; with one card the start is clamped to 0 and that single slot
        // is affected.
        int bonusSocketCnt = MNUserData.instance._challengeShuffleCardList.Count - 2;
        if (bonusSocketCnt < 0) bonusSocketCnt = 0;

        if (keepBonusSocket == false)
        {
            // A fresh shuffle hides both bonus slots.
            for (j = bonusSocketCnt; j < MNUserData.instance._challengeShuffleCardList.Count; j++)
            {
                MNUserData.instance._challengeShuffleCardList[j]._isHidden = true;
            }
        }
        else
        {
            for (j = bonusSocketCnt; j < MNUserData.instance._challengeShuffleCardList.Count; j++)
            {
                // Slots past the old list's length have no saved flag and keep the value of the
                // new card.
                if (socketChkList.Count <= j) continue;
                MNUserData.instance._challengeShuffleCardList[j]._isHidden = socketChkList[j];
            }
        }

        //End 생성 마지막 줄
        Debug.LogWarning("==================================================");
    }
    void PickChallengeCardByShuffle(SpecChallengeCard cardData, bool retried = false)
    {
        CardBasic selectedCard = null;
        List<CardBasic> cardList = new List<CardBasic>();

        // CIdx 999 marks a search by Trait, Type and Rank, where 0 means no filter; any other CIdx
        // names a card index directly.
        if (cardData.CIdx == 999)
        {
            // The three blocks below overlap, and a later block that matches replaces cardList,
            // but every block that matches a given combination applies the same filters. The case
            // with all three set is handled only by this first block. With all three at 0,
            // cardList stays empty and the slot is skipped.
            if (cardData.Trait > 0 && cardData.Type > 0 && cardData.Rank > 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && (int)item.type == cardData.Type && item.rank == cardData.Rank);
            }
            else if (cardData.Trait > 0 && cardData.Type == 0 && cardData.Rank == 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait);
            }
            else if (cardData.Trait > 0 && cardData.Type > 0 && cardData.Rank == 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && (int)item.type == cardData.Type);
            }
            else if (cardData.Trait > 0 && cardData.Type == 0 && cardData.Rank > 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && item.rank == cardData.Rank);
            }

            if (cardData.Type > 0 && cardData.Trait == 0 && cardData.Rank == 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.type == cardData.Type);
            }
            else if (cardData.Type > 0 && cardData.Trait > 0 && cardData.Rank == 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.type == cardData.Type && (int)item.trait == cardData.Trait);
            }
            else if (cardData.Type > 0 && cardData.Trait == 0 && cardData.Rank > 0)
            {
                cardList = _cardDataList.FindAll(item => (int)item.type == cardData.Type && item.rank == cardData.Rank);
            }

            if (cardData.Rank > 0 && cardData.Trait == 0 && cardData.Type == 0)
            {
                cardList = _cardDataList.FindAll(item => item.rank == cardData.Rank);
            }
            else if (cardData.Rank > 0 && cardData.Trait > 0 && cardData.Type == 0)
            {
                cardList = _cardDataList.FindAll(item => item.rank == cardData.Rank && (int)item.trait == cardData.Trait);
            }
            else if (cardData.Rank > 0 && cardData.Trait == 0 && cardData.Type > 0)
            {
                cardList = _cardDataList.FindAll(item => item.rank == cardData.Rank && (int)item.type == cardData.Type);
            }

            if (cardList != null && cardList.Count > 0)
            {
                int count = MNUserData.instance._challengeMyCardDeckList.Count;

                // Each card in the user's challenge deck removes the first candidate with the same
                // index.
                for (int k = 0; k < count; k++)
                {
                    for (int j = 0; j < cardList.Count; j++)
                    {
                        if (cardList[j].index == MNUserData.instance._challengeMyCardDeckList[k].card_idx)
                        {
                            cardList.RemoveAt(j);
                            break;
                        }
                    }
                }

                count = MNUserData.instance._challengeShuffleCardList.Count;
                // Cards already picked in this shuffle remove candidates the same way.
                for (int k = 0; k < count; k++)
                {
                    for (int j = 0; j < cardList.Count; j++)
                    {
                        if (cardList[j].index == MNUserData.instance._challengeShuffleCardList[k]._data.index)
                        {
                            cardList.RemoveAt(j);
                            break;
                        }
                    }
                }

                // The widened retry below runs only when the filters matched cards that were all
                // removed; a filter that matched nothing goes straight to the null check.
                if (cardList.Count > 0)
                {
                    // Uniform choice among the remaining candidates; Random.Range leaves out the
                    // upper bound.
                    int randomIdx = UnityEngine.Random.Range(0, cardList.Count);
                    selectedCard = cardList[randomIdx];
                }
                else if (!retried)
                {
                    // 한계치까지 뽑고도 못찾았을 경우
                    // 카드 정렬 기준으로 카드 다시 찾음
                    // A copy, so the Trait or Rank change below stays out of the shared spec
                    // entry that later shuffles read.
                    SpecChallengeCard sdt = JsonUtility.FromJson<SpecChallengeCard>(JsonUtility.ToJson(cardData, false));

                    // When nothing is left, the search widens. On round 1 or earlier it swaps
                    // trait 1↔2 or 5↔6. Later rounds cycle rank 3→2→1→3. The search is widened
                    // once; if that finds nothing either, the slot is skipped.
                    if (MNUserData.instance._challengeInfo.round_next <= 1)
                    {
                        // A trait outside 1, 2, 5 and 6 in the early rounds, or a rank outside 1
                        // to 3 in later rounds, leaves the copy unchanged, so the retry repeats
                        // the same search.
                        if (sdt.Trait == 1)
                        {
                            sdt.Trait = 2;
                        }
                        else if (sdt.Trait == 2)
                        {
                            sdt.Trait = 1;
                        }
                        if (sdt.Trait == 5)
                        {
                            sdt.Trait = 6;
                        }
                        else if (sdt.Trait == 6)
                        {
                            sdt.Trait = 5;
                        }
                    }
                    else
                    {
                        if (sdt.Rank == 3)
                        {
                            sdt.Rank = 2;
                        }
                        else if (sdt.Rank == 2)
                        {
                            sdt.Rank = 1;
                        }
                        else if (sdt.Rank == 1)
                        {
                            sdt.Rank = 3;
                        }
                    }

                    // Passing retried as true prevents a second widening.
                    PickChallengeCardByShuffle(sdt, true);
                    return;
                }
            }
        }
        else
        {
            // Direct lookup by the card's index field.
            selectedCard = GetCardData(cardData.CIdx);
        }

        // A direct CIdx that is not in the card table, or filters that match no card, give null.
        // The slot is then skipped.
        if (selectedCard == null)
        {
            Debug.LogError("selectedCard is null : " + cardData.mid);
            return;
        }

        // A card the user already holds as a clone triggers a fresh pick. Random picks usually
        // change, but a fixed CIdx would repeat the same card, so that slot is skipped.
        if (selectedCard != null && MNUserData.instance.CheckCloneCard(selectedCard))
        {
            if (cardData.CIdx != 999) return;
            // The same spec entry and retried flag are passed on, so a search pick draws again
            // with the same filters.
            PickChallengeCardByShuffle(cardData, retried);
        }
        else
        {
            // A new CardBasic is filled through CopyData from the table card, and the level is set
            // on that new object, not on the _cardDataList entry.
            CardBasic card = new CardBasic();
            card.CopyData(selectedCard);
            card.lv = cardData.Lv;

            ChallengeShuffleCard challengeCard = new ChallengeShuffleCard();
            challengeCard._data = card;

            MNUserData.instance._challengeShuffleCardList.Add(challengeCard);
        }
    }
    #endregion SpecChallengeCardShuffle

    public void DestroyMe()
    {
        // Passing true allows asset objects to be destroyed as well.
        DestroyImmediate(this.gameObject, true);
    }
}
