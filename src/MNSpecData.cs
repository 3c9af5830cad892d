/*
 * Holds the game's loaded spec tables in one MonoBehaviour that survives scene loads and is
 * reached through the static instance, and answers lookups against those tables. Awake keeps the
 * first copy, destroys any later one, and indexes the inspector-filled card list by eCard and by
 * index; other tables arrive through public lists, PushSpecOptionData and SettingLocalized. The
 * challenge shuffle runs in order: RegroupFiveCards draws up to five spec rows from
 * _challShuffleGroupCardList using weighted picks from GetShuffleCardRandomIdx, then
 * SetChallengeShuffleCard turns each row into a card in the player's shuffle list through
 * PickChallengeCardByShuffle and hides the last two as bonus sockets. Text lookups give Korean
 * when the user's country is "KR" and a Korean string exists, and English otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Globalization;
using UnityEngine.UI;
using System.Xml.Serialization;

public class MNSpecData : MonoBehaviour
{
    /// <summary>
    /// Set by the first copy in Awake; later copies destroy themselves and leave it unchanged.
    /// </summary>
    public static MNSpecData instance;

    /// <summary>
    /// Caps the regrouped rows at five: rows fixed at rate 1000 go in first, then one weighted pick
    /// per RIdx group from 1 to 5 until the cap is reached.
    /// </summary>
    private const int CHALL_SHUFFLE_CARD_MAX = 5;
    /// <summary>
    /// Number of trailing shuffle cards treated as bonus sockets in SetChallengeShuffleCard; with
    /// five cards these are positions 3 and 4.
    /// </summary>
    private const int CHALL_BONUS_CARD_MAX = 2;
    public ShopInfo _stoneDoubler;

    //Hero Start
    public float _waveTimeMin;
    public float _waveTimeMax;
    //Hero End

    //Card Start
    public Dictionary<int, SpecLocalized> _textIndexDic = new Dictionary<int, SpecLocalized>();
    public Dictionary<string, SpecLocalized> _textIndexNameDic = new Dictionary<string, SpecLocalized>(); // indexName : SpecLocalized

    //Challenge Start
    public List<Stage> _challengeRoundDataList = new List<Stage>();
    public Dictionary<int, Stage> _challengeRoundDataDic = new Dictionary<int, Stage>();  //Rnd_Idx , Stage
    public Dictionary<int, eChallCardShufflePack> _challShufflePackIdxDic = new Dictionary<int, eChallCardShufflePack>();   // cIdx , ePack
    /// <summary>
    /// All challenge card rows. RegroupFiveCards reads this list by mid - 1, so a row's mid must
    /// equal its 1-based position.
    /// </summary>
    public List<SpecChallengeCard> _challengeAllCardDataList = new List<SpecChallengeCard>();
    /// <summary>
    /// Source rows for RegroupFiveCards; this class only reads this list.
    /// </summary>
    public List<SpecChallengeCard> _challShuffleGroupCardList = new List<SpecChallengeCard>();
    /// <summary>
    /// Output of RegroupFiveCards, cleared at its start, and the input SetChallengeShuffleCard
    /// walks in order.
    /// </summary>
    public List<SpecChallengeCard> _challFinalRegroupCardList = new List<SpecChallengeCard>();
    public List<SpecChallengePrice> _challengePriceDataList = new List<SpecChallengePrice>();
    public List<SpecChallengeGShop> _challengeGShopDataList = new List<SpecChallengeGShop>();

    //Challenge End

    //Card Start
    public List<CardBasic> _cardDataList = new List<CardBasic>();

    [Header("------UI 방향 -1 , 1 입력")]
    public int _uiDirection; //1왼쪽 ->오른쪽 , -1 오른쪽 -> 왼쪽 
    [Header("------영웅 스킬 쿨타임")]
    public int _heroSkillCool;
    /// <summary>
    /// Built from _cardDataList by PushCardDataDic during Awake, together with _cardDataDicByIndex.
    /// </summary>
    public Dictionary<eCard, CardBasic> _cardDataDic = new Dictionary<eCard, CardBasic>();  // elementIdx - eCard 이넘
    public Dictionary<int, CardBasic> _cardDataDicByIndex = new Dictionary<int, CardBasic>();  // elementIdx - eCard 이넘
    //Card End

    //Option Start

    public Dictionary<eOptionType, SpecOption> _optionDic = new Dictionary<eOptionType, SpecOption>();
    [Header("------유닛 사이즈 조정---")]
    public List<float> _smallUnitSize;
    public List<float> _middleUnitSize;
    public List<float> _largeUnitSize;

    /// <summary>
    /// Written only by SetArenaSpecOption and holds 0 until that runs; the same holds for the two
    /// fields after it.
    /// </summary>
    public float _specArenaCostTime;
    public float _specArenaCostCnt;
    public float _specArenaCoastStart;
    //Option End


    public List<ShopInfo> _shopInfoList = new List<ShopInfo>();
    public Dictionary<eShopType, List<ShopInfo>> _shopInfoDic = new Dictionary<eShopType,List<ShopInfo>>();   //섹션별로 가져오는 리스트

    public Dictionary<int, int> _adsPdtCntDic = new Dictionary<int, int>();

    public List<string> _inappPdtNameList = new List<string>();

    public RefreshGoodsCardInfo _refreshProductInfo = new RefreshGoodsCardInfo();
    // Item Info Start
    public Dictionary<int, SpecRewardBoxInfo> _specRewardBoxInfoDic = new Dictionary<int, SpecRewardBoxInfo>();
    public List<SpecRewardBoxInfo> _specRewardBoxInfoList = new List<SpecRewardBoxInfo>();
    public List<SpecCurrency> _specCurrencyList = new List<SpecCurrency>();
    public List<SpecBoxInfo> _specBoxInfoList = new List<SpecBoxInfo>();
    public List<SpecBoxProbability> _specBoxProbList = new List<SpecBoxProbability>();
    public List<SpecEpisode> _specEpisodeList = new List<SpecEpisode>();


    /// <summary>
    /// Keyed by card level; GetSpecCardLevel returns null for a level with no entry.
    /// </summary>
    public Dictionary<int, SpecCardLevel> _specCardLevelList = new Dictionary<int,SpecCardLevel>();

    public List<SpecLevel> _specLevelList = new List<SpecLevel>();

    public List<SpecDailyBonus> _specDailyBonusList = new List<SpecDailyBonus>();

    public RefreshGoodsCardInfo _refreshGoodsCardInfo = new RefreshGoodsCardInfo();
    // Item Info End

    public int _mergeCardMax = 3;
    public float _speedModeTime = 10.0f;
    public float _buningModeTime = 90.0f;

    //Message Start
    public List<MessageInfo> _specMessageInfoList = new List<MessageInfo>();
    //Message end

    //AccessReward Start
    public List<SpecAccessReward> _specAccessRewardList = new List<SpecAccessReward>();
    //AccessReward End

    //DrawCard Start
    public List<DrawPercent> _unitDrawPercent = new List<DrawPercent>();
    public List<DrawPercent> _skillDrawPercent = new List<DrawPercent>();
    public List<DrawPercent> _objectDrawPercent = new List<DrawPercent>();
    //DrawCard End

    //Stage Reward Start
    public List<SpecStageReward> _stageRewardList = new List<SpecStageReward>();
    int mapTestIdx;
    //Stage Reward End

    public List<int> GetRankRandUnitCardIdx(int rank)
    {
        // Returns every matching card index instead of one random pick, in _cardDataDic's
        // enumeration order, and an empty list when nothing matches.
        List<int> randList = new List<int>();

        foreach(KeyValuePair<eCard,CardBasic>pair in _cardDataDic)
        {
            // Only cards of type Unit at the requested rank with oepnLv above zero count.
            if(pair.Value.rank== rank && pair.Value.type == eUnitType.Unit && pair.Value.oepnLv > 0)
            {
                randList.Add(pair.Value.index);
            }
        }

        return randList;
    }

    //Stage Start
    public SpecStageReward _stageData;

    public void SetStage(MNMapTool.StageSaveData stageData)
    {
        // Only specStageData is set on the wrapper, so its other reward fields keep their
        // defaults.
        SpecStageReward specData = new SpecStageReward();
        specData.specStageData = stageData;
        SetStage(specData);
    }

    public void SetStage(SpecStageReward stageData)
    {
        _stageData = stageData;
    }

    public void SetStage(int stageDataIdx)
    {
        // GetStageReward gives null for an unknown idx, so _stageData becomes null in that case.
        SpecStageReward specData = GetStageReward(stageDataIdx);
        SetStage(specData);
    }

    public void PushRewardStageData()
    {
        // Links each reward row to the stage layout that has the same idx in _stageDataListTemp.
        // This must run after that list is filled; rows with no match get null.
        for(int i = 0; i < _stageRewardList.Count; i++)
        {
            _stageRewardList[i].specStageData = GetStageData(_stageRewardList[i].Idx);
        }
    }

    public List<SpecStageReward> GetEpisodeStageDataList(int episode, int diff)
    {
        // Linear filter that keeps the order of _stageRewardList; an empty list comes back when no
        // row matches both episode and difficulty.
        List<SpecStageReward> list = new List<SpecStageReward>();

        for(int i = 0; i < _stageRewardList.Count; i++)
        {
            if(_stageRewardList[i].Episode == episode && _stageRewardList[i].Difficulty == diff)
            {
                list.Add(_stageRewardList[i]);
            }
        }
        return list;
    }

    public SpecStageReward GetStageReward(int idx)
    {
        // First row with this Idx, or null when there is none.
        return _stageRewardList.Find(x => x.Idx == idx);
    }
    //Stage End

    public List<MNMapTool.StageSaveData> _stageDataListTemp = new List<MNMapTool.StageSaveData>();
    private MNMapTool.StageSaveData GetStageData(int idx)
    {
        // First layout with this idx, or null when there is none.
        return _stageDataListTemp.Find(x => x.idx == idx);
    }

    public int tempStageIdxTest = -1;

    //AirShipStart
    public List<DspchAirshipData> _specAirShipDataList = new List<DspchAirshipData>();
    //AirShipEnd

    //아레나
    public void SetArenaSpecOption()
    {
        // Every arena option must be loaded first, because a missing option makes GetOption return
        // null. Values are parsed with the invariant culture, so "1.5" reads the same in every
        // locale.
        _specArenaCostTime = float.Parse(instance.GetOption(eOptionType.ArenaCostTime).option_value, CultureInfo.InvariantCulture);
        _specArenaCostCnt = float.Parse(instance.GetOption(eOptionType.ArenaCostCnt).option_value, CultureInfo.InvariantCulture);
        _specArenaCoastStart = float.Parse(instance.GetOption(eOptionType.ArenaCostStart).option_value, CultureInfo.InvariantCulture);
    }
    //아레나


    void Awake()
    {
        // Keeps the object loaded first: a later copy destroys its own GameObject before it
        // touches instance or builds indexes.
        if( instance )
        {
            DestroyImmediate( this.gameObject );
            return;
        }
        instance = this;
        GameObject.DontDestroyOnLoad( this.gameObject );
        // Builds the card indexes once, on the surviving copy only. Dictionary.Add throws on a key
        // that is already present, so calling this again without clearing the dictionaries fails
        // on the first card.
        PushCardDataDic();
    }

    public void PushCardDataDic()
    {
        for(int i = 0; i < _cardDataList.Count; i++)
        {
            // A duplicate eCard or index in _cardDataList makes Add throw and leaves the loop, and
            // both indexes, partly filled.
            _cardDataDic.Add( _cardDataList[i].eCard, _cardDataList[i] );
            _cardDataDicByIndex.Add(_cardDataList[i].index, _cardDataList[i]);
        }
    }

    public CardBasic GetCardData(eCard eCard)
    {
        // Returns null instead of throwing for a card that was never indexed; the int overload
        // below works the same way through _cardDataDicByIndex.
        if( _cardDataDic.ContainsKey( eCard ) )
        {
            return _cardDataDic[eCard];
        }
        return null;
    }

    public CardBasic GetCardData(int idx)
    {
        if (_cardDataDicByIndex.ContainsKey(idx))
        {
            return _cardDataDicByIndex[idx];
        }
        return null;
    }

    public SpecEpisode GetCurrentSpecEpisode()
    {
        // Matches the episode and mode currently viewed, read from CvsStage statics; gives the
        // first match, or null.
        return _specEpisodeList.Find(item => item.Episode == CvsStage.currentViewEpisode && item.Mode == CvsStage.currentViewMode);
    }

    public SpecCardLevel GetSpecCardLevel(int level)
    {
        if( _specCardLevelList.ContainsKey(level))
        {
            return _specCardLevelList[level];
        }
        return null;
    }

    public SpecLevel GetSpecLevel(int level)
    {
        // When several rows share a Level, FindLast makes the last one win.
        return instance._specLevelList.FindLast(x => x.Level == level);
    }

    public SpecBoxInfo GetSpecBoxInfo(int boxIndex)
    {
        return _specBoxInfoList.Find(x => x.BoxIdx == boxIndex);
    }

    public SpecBoxProbability GetSpectBoxProbability(int userLevel)
    {
        // A level above the last row's Level is clamped to that row. This needs a non-empty list
        // sorted by ascending Level. Example: with rows for levels 1 to 30, userLevel 45 returns
        // row 30, while a level that has no row gives null.
        if(userLevel > _specBoxProbList[_specBoxProbList.Count-1].Level)
        {
            return _specBoxProbList[_specBoxProbList.Count - 1];
        }
        return _specBoxProbList.Find(x => x.Level == userLevel);
    }

    public SpecRewardBoxInfo GetSpecRewardBoxInfo(int index)
    {
        SpecRewardBoxInfo specRewardBoxInfo = null;
        if (_specRewardBoxInfoDic.ContainsKey(index))
        {
            specRewardBoxInfo = _specRewardBoxInfoDic[index];
        }
        return specRewardBoxInfo;
    }

    public List<ShopInfo> GetShopInfoByItemType(eGoodsType itemType)
    {
        // The enum is turned into its integer value so it can be compared with the integer
        // ItemType; FindAll returns a new list, which is empty when nothing matches.
        int typeIdx = System.Convert.ToInt32(itemType);
        return _shopInfoList.FindAll(x => x.ItemType == typeIdx);
    }

    public List<ShopInfo> GetShopListBySection(eShopType sectionType)
    {
        // Uses the indexer directly, so a section with no entry throws KeyNotFoundException
        // instead of returning null.
        return _shopInfoDic[sectionType];
    }

    public List<SpecDailyBonus> GetSpecDailyBonus(int day)
    {
        // The three day lookups differ only in what they return: every row for the day, the first
        // row, or the last row.
        return _specDailyBonusList.FindAll(x => x.Day == day);
    }

    public SpecDailyBonus GetTodaySpecDailyBonus(int day)
    {
        return _specDailyBonusList.Find(x => x.Day == day);
    }

    public SpecDailyBonus GetLastDataSpecDailyBonus(int day)
    {
        return _specDailyBonusList.FindLast(x => x.Day == day);
    }

    public SpecOption GetOption(eOptionType eOptionType)
    {
        if( _optionDic.ContainsKey( eOptionType ) )
        {
            return _optionDic[eOptionType];
        }
        return null;
    }

    public void PushSpecOptionData( SpecOption specOption )
    {
        // Add throws on a second option of the same type, so each eOptionType can be pushed once.
        _optionDic.Add( specOption.eOptionType, specOption );
    }

    public string GetText( string indexName )
    {
        // A null or empty key gives a fixed placeholder string instead of a lookup.
        if (string.IsNullOrEmpty(indexName))
            return "emtpy";

        if( _textIndexNameDic.ContainsKey( indexName ) )
        {
            // The country is read on every call, so a change to MNUserData's country affects the
            // next lookup. Example: with country "KR" and an empty kor string, the eng text is
            // returned.
            string country = MNUserData.instance.country;
            if( country == "KR")
            {
                if( _textIndexNameDic[indexName].kor.Length == 0)
                {
                    return _textIndexNameDic[indexName].eng;
                }
                return _textIndexNameDic[indexName].kor;
            }
            return _textIndexNameDic[indexName].eng;
        }

        // An unknown key comes back as itself, so a missing entry shows its key name.
        return indexName;
    }
    public string GetText( int index )
    {
        if( _textIndexDic.ContainsKey( index ) )
        {
            string country = MNUserData.instance.country;
            if (country == "KR")
            {
                if (_textIndexDic[index].kor.Length == 0)
                {
                    return _textIndexDic[index].eng;
                }
                return _textIndexDic[index].kor;
            }
            return _textIndexDic[index].eng;
        }

        // The int overload follows the same language rules and falls back to the number written as
        // text.
        return index.ToString();
    }

    public void SettingLocalized( List<SpecLocalized> localList = null, bool fromLocalData = false )
    {
        // With no list given, the rows are read from the XML path that Manger holds.
        if( localList == null )
        {
            localList = SpecDataXML.ReadLocalized( Manger.instance.pathSpecLocalized );
        }

        for( int i = 0; i < localList.Count; i++ )
        {
            // The two dictionaries are checked separately, so a row that repeats only an indexName
            // is still stored by its index, and the reverse.
            if(_textIndexDic.ContainsKey(localList[i].index))
            {
                Debug.LogError("The localized data already contains the index key as " + localList[i].index );
            }
            else
            {
                _textIndexDic.Add(localList[i].index, localList[i]);
            }
            
            if( _textIndexNameDic.ContainsKey( localList[i].indexName ) )
            {
                Debug.LogError( string.Format( "The localized data already contains the index name as '{0}, index {1}'", localList[i].indexName, localList[i].index ) );
            }
            else
            {
                _textIndexNameDic.Add( localList[i].indexName, localList[i] );
            }
        }

        // Reports loading progress once, after all rows are processed, passing on whether the data
        // came from local storage.
        MNAppEvent.instance.LoadingPerformance_SendEvent( "08. Load Complete Spec Localized", fromLocalData );

    }

    public List<SpecChallengeCard> GetChallengeShuffleCardData(eChallCardShufflePack cPackIdx, eChallCardShuffleDecoStep decoNum = eChallCardShuffleDecoStep.Step1)
    {
        List<SpecChallengeCard> scList = null;

        if (cPackIdx == eChallCardShufflePack.First)           //초기형태는 riIdx 기반으로한 그룹에서 카드 추출 
        {
            // The first pack draws from pack 1 rows at the requested deco step; a decoNum below
            // Step2 or above Step6 returns null.
            if (decoNum < eChallCardShuffleDecoStep.Step2 || decoNum > eChallCardShuffleDecoStep.Step6)
            {
                return null;
            }
            scList = _challengeAllCardDataList.FindAll(item => item.CPakIdx == 1 && item.DecoNum == (int)decoNum);
        }
        else                                                    //    그 이후는 고유의 Pack 등급에서 카드 추출 
        {
            // Later packs draw from their own pack rows at deco 1, and only Round2 through Round6
            // are accepted. FindAll returns an empty list rather than null, so null here always
            // means the input was out of range.
            if (cPackIdx < eChallCardShufflePack.Round2 || cPackIdx > eChallCardShufflePack.Round6)
            {
                return null;
            }

            scList = _challengeAllCardDataList.FindAll(item => item.CPakIdx == (int)cPackIdx && item.DecoNum == 1);
        }
        
        return scList;
    }

    public void RegroupFiveCards(eChallCardShuffleMode sMode = eChallCardShuffleMode.Normal)
    {
        int i = 0;
        List<SpecChallengeCard> grList = new List<SpecChallengeCard>();
        _challFinalRegroupCardList.Clear();
        // Normal mode reads Rate and RIdx; any other mode reads ReRate and ReRIdx.
        if(sMode == eChallCardShuffleMode.Normal)
        {
            grList = _challShuffleGroupCardList.FindAll(item => item.Rate == 1000);
        }
        else
        {
            grList = _challShuffleGroupCardList.FindAll(item => item.ReRate == 1000);
        }

        for (i = 0; i < grList.Count; i++)        //rate 값이 이미 1000 되어있는 애들에 대해서는 바로 checkList0 에 넣고 시작 
        {
            _challFinalRegroupCardList.Add(grList[i]);
        }

        grList.Clear();

        // Trace: with two rows fixed at 1000, i = 0, 1 and 2 each add one pick from groups 1, 2
        // and 3, the count reaches five, and i = 3 breaks, so groups 4 and 5 are never drawn.
        for (i = 0; i < CHALL_SHUFFLE_CARD_MAX; i++)     //rate 값이 랜덤으로 계산되어야 하는 애들에 대해서 그룹에서 하나씩 꺼내 랜덤 카드 추출하고 체크리스트에 넣기 
        {
            if (_challFinalRegroupCardList.Count < CHALL_SHUFFLE_CARD_MAX)
            {
                if (sMode == eChallCardShuffleMode.Normal)
                {
                    grList = _challShuffleGroupCardList.FindAll(item => item.RIdx == i + 1);
                }
                else
                {
                    grList = _challShuffleGroupCardList.FindAll(item => item.ReRIdx == i + 1);
                }

                // A group with no rows is skipped, so the final list can hold fewer than five
                // rows.
                if (grList == null || grList.Count == 0)
                {
                    continue;
                }
                // The returned mid is used as a 1-based position. Example: mid 7 reads element 6
                // of _challengeAllCardDataList.
                _challFinalRegroupCardList.Add(_challengeAllCardDataList[GetShuffleCardRandomIdx(grList, sMode) - 1]);
            }
            else
                break;
        }

        // Sorted by ascending mid; SetChallengeShuffleCard consumes the rows in this order, which
        // decides which cards land in the bonus positions.
        _challFinalRegroupCardList.Sort(delegate (SpecChallengeCard sdt1, SpecChallengeCard sdt2)
        {
            return sdt1.mid.CompareTo(sdt2.mid);
        });

        Debug.LogWarning("그룹 카드 최종 갯수 : " + _challFinalRegroupCardList.Count);

        for (i = 0; i < _challFinalRegroupCardList.Count; i++)
        {
            Debug.LogWarning("mid : " + _challFinalRegroupCardList[i].mid);
        }
    }

    /// <summary>
    /// Weighted pick. Each card's mid is added once per point of Rate (ReRate outside Normal mode).
    /// With rates 300 and 700 the pool holds 1000 entries, so the second card comes out 70% of
    /// the time. At least one card needs a rate above zero; an empty pool has no entry at index 0
    /// to read.
    /// </summary>
    public int GetShuffleCardRandomIdx(List<SpecChallengeCard> regroupCardList, eChallCardShuffleMode sMode = eChallCardShuffleMode.Normal)
    {
        List<int> mtList = new List<int>();
        int i = 0;
        int j = 0;
        for (i = 0; i < regroupCardList.Count; i++)
        {
            // A row whose rate is zero or negative adds no entries, so it can never be picked.
            for (j = 0; j < (sMode == eChallCardShuffleMode.Normal ? regroupCardList[i].Rate : regroupCardList[i].ReRate); j++)
            {
                mtList.Add(regroupCardList[i].mid);
            }
        }

        Util.ShuffleList<int>(mtList);
        Util.ShuffleList<int>(mtList);

        // Range with int arguments excludes the upper bound, so rndIdx runs from 0 to Count - 1.
        int rndIdx = UnityEngine.Random.Range(0, mtList.Count);

        return mtList[rndIdx];
    }

    public void SetChallengeShuffleCard(bool keepBonusSocket)
    {
        List<bool> bBony = new List<bool>();
        
        // Saves the hidden flags by position before the list is cleared, so they can be put back
        // on the same positions afterward.
        if (keepBonusSocket)                //회차 만큼 증가된 보안 요청에 의해 리셋하는게 아닌 경우, 원래 닫힌 보너스 소켓 내역 기억 
        {
            for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++)
            {
                bBony.Add(MNUserData.instance._challengeShuffleCardList[i]._isHidden);                
            }
        }

        MNUserData.instance._challengeShuffleCardList.Clear();

        for(int i = 0; i < _challFinalRegroupCardList.Count; i++)
        {
            // Each row adds at most one card, and a failed pick or an owned fixed card adds none,
            // so the list can be shorter than the number of rows.
            PickChallengeCardByShuffle(_challFinalRegroupCardList[i]);
        }

        for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++ )
        {
            Debug.LogWarning(string.Format("셔플 유닛 : {0}", MNUserData.instance._challengeShuffleCardList[i]._data.eCard));
        }

        // Example: five cards give bIdx 3, so cards 3 and 4 are bonus sockets; a single card gives
        // -1, which is clamped to 0, so that one card becomes the bonus socket.
        int bIdx = MNUserData.instance._challengeShuffleCardList.Count - CHALL_BONUS_CARD_MAX;
        if (0 > bIdx)
        {
            bIdx = 0;
        }
        if (!keepBonusSocket)        //회차 만큼 증가된 보안 요청에 의해 리셋하는게 아닌 경우, 보너스 소켓 닫도록 
        {
            for (int j = bIdx; j < MNUserData.instance._challengeShuffleCardList.Count; j++)
            {
                MNUserData.instance._challengeShuffleCardList[j]._isHidden = true;
            }
        }
        else
        {
            for (int j = bIdx; j < MNUserData.instance._challengeShuffleCardList.Count; j++)  //이미 확인 했다면 그대로 보인 채로 유지
            {
                // When the new list is longer than the saved flags, the extra positions keep the
                // _isHidden value a new ChallengeShuffleCard starts with.
                if (bBony.Count > j)
                {
                    MNUserData.instance._challengeShuffleCardList[j]._isHidden = bBony[j];
                }
            }
        }

        Debug.LogWarning("==================================================");
    }

    void PickChallengeCardByShuffle(SpecChallengeCard cardData, bool retried = false)
    {
        CardBasic cardBasic = null;
        List<CardBasic> backupList = new List<CardBasic>();

        if (cardData.CIdx == 999)            //지정되지 않은, unitType이 유닛, 종족이 몇번, 등급이 몇번이 아니라 whatever인 경우 이거 랜덤뽑아야함 
        {
            // Each of the three chains sets the filter when its pattern of non-zero fields
            // matches, and a later chain that also matches applies the same filter again. The
            // result filters on exactly the fields above zero. If all three are zero the list
            // stays empty, and the method ends at the null check with an error.
            if (cardData.Trait > 0 && cardData.Type > 0 && cardData.Rank > 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && (int)item.type == cardData.Type && item.rank == cardData.Rank);
            }
            else if (cardData.Trait > 0 && cardData.Type == 0 && cardData.Rank == 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait);
            }
            else if (cardData.Trait > 0 && cardData.Type > 0 && cardData.Rank == 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && (int)item.type == cardData.Type);
            }
            else if (cardData.Trait > 0 && cardData.Type == 0 && cardData.Rank > 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.trait == cardData.Trait && item.rank == cardData.Rank);
            }

            if (cardData.Type > 0 && cardData.Trait == 0 && cardData.Rank == 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.type == cardData.Type);
            }
            else if (cardData.Type > 0 && cardData.Trait > 0 && cardData.Rank == 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.type == cardData.Type && (int)item.trait == cardData.Trait);
            }
            else if (cardData.Type > 0 && cardData.Trait == 0 && cardData.Rank > 0)
            {
                backupList = _cardDataList.FindAll(item => (int)item.type == cardData.Type && item.rank == cardData.Rank);
            }

            if (cardData.Rank > 0 && cardData.Trait == 0 && cardData.Type == 0)
            {
                backupList = _cardDataList.FindAll(item => item.rank == cardData.Rank);
            }
            else if (cardData.Rank > 0 && cardData.Trait > 0 && cardData.Type == 0)
            {
                backupList = _cardDataList.FindAll(item => item.rank == cardData.Rank && (int)item.trait == cardData.Trait);
            }
            else if (cardData.Rank > 0 && cardData.Trait == 0 && cardData.Type > 0)
            {
                backupList = _cardDataList.FindAll(item => item.rank == cardData.Rank && (int)item.type == cardData.Type);
            }

            if (backupList != null && backupList.Count > 0)
            {
                int playerDeckNum = MNUserData.instance._challengeMyCardDeckList.Count;
                // Removes at most one entry for each deck card, matched by index. Card indexes are
                // unique because PushCardDataDic would throw on a duplicate.
                for (int j = 0; j < playerDeckNum; j++)       
                {
                    //챌린지 시작시 +2 되어 변경된 유닛이 덱에 있으면 리스트에서 지움 
                    for (int k = 0; k < backupList.Count; k++)
                    {
                        if (backupList[k].index == MNUserData.instance._challengeMyCardDeckList[j].card_idx)
                        {
                            backupList.RemoveAt(k);
                            
                            break;
                        }
                    }
                }

                int shuffleNum = MNUserData.instance._challengeShuffleCardList.Count;
                // Also drops cards already drawn in this shuffle, so a wildcard row cannot repeat
                // an earlier pick.
                for (int j = 0; j < shuffleNum; j++)       //셔플로 나온 카드가 리스트에 있으면 없앰 
                {
                    for (int k = 0; k < backupList.Count; k++)
                    {
                        if (backupList[k].index == MNUserData.instance._challengeShuffleCardList[j]._data.index)
                        {
                            backupList.RemoveAt(k);
                            
                            break;
                        }
                    }
                }

                if (backupList.Count > 0)
                {
                    int randIdx = UnityEngine.Random.Range(0, backupList.Count);
                    cardBasic = backupList[randIdx];
                }
                else if (retried)
                {
                    // A second empty pool, after one widening, gives up, and the row adds no card.
                    Debug.LogError("no card left to shuffle : " + cardData.mid);
                    return;
                }
                else              //더이상 뽑을카드 없다면 종족-타입-등급 중 하나를 다른 것으로 바꿔서 다시 시도 
                {
                    // A copy, so the widened trait or rank stays out of the spec row that later
                    // shuffles draw from.
                    SpecChallengeCard newRndStruct = JsonUtility.FromJson<SpecChallengeCard>(JsonUtility.ToJson(cardData, false));
                    //종족 바꾸기(1회차는 한칸옆으로 2회차는 한칸반대로)
                    if (MNUserData.instance._challengeInfo.round_next <= 1)
                    {
                        // In round 1 or earlier, the trait swaps inside the pairs 1/2 and 5/6; any
                        // other trait stays the same, so the retry uses the same filter. In later
                        // rounds the rank cycles 3 to 2 to 1 to 3; for example, rank 1 retries as
                        // rank 3.
                        if (newRndStruct.Trait == 1)
                            newRndStruct.Trait = 2;
                        else if (newRndStruct.Trait == 2)
                            newRndStruct.Trait = 1;

                        if (newRndStruct.Trait == 5)
                            newRndStruct.Trait = 6;
                        else if (newRndStruct.Trait == 6)
                            newRndStruct.Trait = 5;
                    }
                    else //등급바꾸기
                    {
                        if (newRndStruct.Rank == 3)
                            newRndStruct.Rank = 2;
                        else if (newRndStruct.Rank == 2)
                            newRndStruct.Rank = 1;
                        else if (newRndStruct.Rank == 1)
                            newRndStruct.Rank = 3;
                    }

                    // Passing retried = true allows only one widening step before giving up.
                    PickChallengeCardByShuffle(newRndStruct, true);
                    return;
                }
            }
        }
        else
        {
            // A fixed row is looked up by index; an unknown index gives null and ends at the error
            // below.
            cardBasic = GetCardData(cardData.CIdx);
        }

        if (cardBasic == null)
        {
            Debug.LogError("selectedCard is null : " + cardData.mid);
            return;
        }

        // A card the player already owns is redrawn by calling this method again with the same
        // row. A fixed CIdx has no other card to draw, so an owned fixed card is left out.
        if (cardBasic != null && MNUserData.instance.CheckCloneCard(cardBasic))    //지정된 카드인 경우 중복되어 있다면 재추출 시도 
        {
            if (cardData.CIdx == 999)
                PickChallengeCardByShuffle(cardData, retried);
        }
        else
        {
            // A fresh CardBasic takes the row's level, so the spec entry shared through
            // _cardDataDic is not given that level.
            CardBasic newCard = new CardBasic(); //셔플하여 나온 카드를 데이터화
            newCard.CopyData(cardBasic);
            newCard.lv = cardData.Lv;

            ChallengeShuffleCard newShuffle = new ChallengeShuffleCard();
            newShuffle._data = newCard;
            MNUserData.instance._challengeShuffleCardList.Add(newShuffle);
        }
    }

	public void DestroyMe()
	{
		// Passing true to DestroyImmediate allows the object to be destroyed even if it is an
		// asset, and removal happens at once rather than at the end of the frame.
		DestroyImmediate(this.gameObject, true);
	}
}
