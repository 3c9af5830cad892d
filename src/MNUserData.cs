using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// 유저 데이터
/// <para>Data를 전역 변수로 처리하는 경우 이쪽으로 이동시킬 예정</para>
/// </summary>
public class MNUserData : MonoBehaviour {

	/// <summary>
	/// Single live copy, set in Awake; later duplicates destroy themselves before they can
	/// overwrite it.
	/// </summary>
	public static MNUserData instance;
	#region ==> 마스터
	public string device_id;		// 디바이스ID
	public string verify_type;		// 인증 타입 (0:게스트 계정/1:DeviceID인증 방식)
	public string verify_id;		// 유저 ID
	public string auth_key;		// 로그인 인증키
	public string token_key;		// 게임 인증키
	public string device;			// os (ios / android)
	public int localized;			// 언어값 [0:kr, 1:us]
	public string exist;			// 아이디 체크
	public string staff;			// 스탭유저 여부
	public string today_first_login;	// 오늘 최초 로그인인지 여부(D/W)
	public int lastStageResult;		// 마지막 스테이지 결과값 [-1:패배, 1:승리]
	#region ==> 일반
	public int tutorial_step;		// 튜토리얼 스텝
	public int tutorial_step_arena;	// 튜토리얼 스텝
	public string country;			// 국가코드 (Mobile Country Code)
	public int profile_img;			// 프로필 이미지
	public int cauid;			// 유저인덱스
	public int addSlotForEpisodeReward;	// 에피소드 보상에 의해 추가된 덱 슬롯
	public int lastPlayedLevel;		// 마지막 플레이 레벨
	public int first_allclear;		// 진입모드의 1차 모두 클리어 여부
	public int pvpScore;			// PVP 점수
	public int pvpScoreTemp;		// PVP 점수
	#endregion
	#region ==> Data
	public string nickname;		// 닉네임
	public string level_up;		// 레벨업 여부 (Y/N)
	public int add_exp;			// 증가된 경험치 (레벨업 연출 확인용) - 서버에서 지움 2017-09-20
	public int level;			// 레벨
	public int exp;				// 지금까지 쌓은 경험치
	public int energy;			// 에너지(AP)
	public int add_energy;		// 회복된 에너지
	public int rwd_energy;		// 지급된 에너지(보상/광고/패키지)
	public int max_energy;		// MAX 에너지
	public string refresh_energy_time;	// 에너지 충전시간 (다음 에너지 회복 예정시간)
	public double gold;			// 골드
	public double jewel;		// 쥬얼
	public int add_jewel;		// 추가된 쥬얼
	public int add_gold;		// 추가된 골드
	public int w_stone;			// 고대석
	public int sw_stone;		// 고대석
	public int w_stone_double;	// 고대석 2배
	public int add_w_stone;		// 추가된 고대석
	public int add_sw_stone;	// 추가된 고대석
	public int add_w_stone_double;	// 추가된 고대석 2배
	public int arena_add_win_count;	// 아레나 추가 승리 횟수
	public int use_w_stone_double;	// 사용된 고대석 2배
	public int arena_ticket;	// 아레나 토큰
	public int add_arena_ticket;	// 획득한 아레나 토큰
	public int use_arena_ticket;	// 사용한 아레나 토큰
	#region ==> DeckData
	public int star;			// 별
	public int sp;				// 소울 파워
	public int deck_idx;		// 대표 덱 인덱스
	#endregion
	#region ==> StageData
	public int last_stage;		// 마지막 클리어 스테이지
	public int current_stage;	// 현재 스테이지
	public int final_stage;		// 최종 스테이지
	#endregion
	#region ==> Option
	public int option_bgm;		// 배경음 ON/OFF
	public int option_sound;		// 효과음 ON/OFF
	public int option_noti_action;	// 이벤트 Push ON/OFF
	public int option_noti_general;	// 일반 Push ON/OFF
	#endregion
	#region ==> 유저 서버 정보
	public string reg_date;		// 등록일시
	public string last_access_date;	// 마지막 접속 일시
	public int pay_cnt;			// 결제 횟수
	public int pay_total;		// 결제 합계
	public float pay_price;		// 결제 금액
	public string pay_date;		// 결제 일시
	public int pay_type;		// 결제 정보
	public int energy_process_time;	// 에너지 충전 중 경과 시간 (초)
	public int unix_refresh_energy_date;// 다음 에너지 충전 예정 시간 (유닉스 타임)
	public string now_date;		// 현재시간
	public int pve_win_count;		// pve 승리한 횟수
	#endregion
	#region ==> attribute 데이타
	public int attribute_page_cnt;
	public int attribute_page;
	public string _pve_rank_master_json;// 순위 json
	public string _pve_rank_hof_json;	// 명예의 전당 json
	#endregion

	public int energyStartTime = 0;	// 에너지 시간 측정용 (동기화)
	public int energyCurTime;		// 에너지 시간 가변적

	#endregion
	#endregion

	public List<int> newCardList = new List<int>();
	public int headmostMode = 1;
	public int headmostEpisode = 1;
	public List<characteristicData> _attribute_info = new List<characteristicData>();
	public List<characteristicAttributeData> _spec_attribute = new List<characteristicAttributeData>();
	public List<List<characteristicData>> _attribute_local_data = new List<List<characteristicData>>();
	public List<PacketDataSpecPveTierItem> _spec_pve_tier = new List<PacketDataSpecPveTierItem>();
	public PacketDataSpecPveCardAp _spec_card_ap = new PacketDataSpecPveCardAp();
	public PacketDataSpecPveDeckAp _spec_deck_ap = new PacketDataSpecPveDeckAp();
	public List<PacketDataSpecPveRewardItem> _spec_pve_reward = new List<PacketDataSpecPveRewardItem>();
	public List<ArenaPveRankinfo> _pve_rank_master = new List<ArenaPveRankinfo>();
	public List<ArenaPveRankinfo> _pve_rank_hof = new List<ArenaPveRankinfo>();

	#region ==> 일일퀘스트
	public System.Collections.Generic.List<GameDailyQuest> _gameDailyQuestList = new System.Collections.Generic.List<GameDailyQuest>();
	/// <summary>
	/// The daily quests keyed by quest type: the all-clear quest under eDQType.AllClear, the others
	/// under their Idx. Built from _gameDailyQuestList, which the network updates in place.
	/// </summary>
	public Dictionary<eDQType, GameDailyQuest> _gameDailyQuestDic
	{
		get
		{
			Dictionary<eDQType, GameDailyQuest> dic = new Dictionary<eDQType, GameDailyQuest>();
			for (int i = 0; i < _gameDailyQuestList.Count; i++)
			{
				GameDailyQuest quest = _gameDailyQuestList[i];
				eDQType key = quest.QType == (int)eDQType.AllClear ? eDQType.AllClear : (eDQType)quest.Idx;
				dic[key] = quest;
			}
			return dic;
		}
	}
	public Spine.Unity.SkeletonGraphic[] _spineDeckList;
	public int _dailyQuestExpireTime = 0;	// 만료 시간 유닉스 타임
	public int changedDailyQuestIdx;	// 변신퀘스트 완료로 인한 퀘스트 변경 예약
	public bool bDQAllReport = false;
	#endregion
	#region ==> 카드관련
	public List<UserCardData> _userCardDataList = new List<UserCardData>();
	public Dictionary<int, UserCardData> _userCardDataDic = new Dictionary<int, UserCardData>();
	#endregion
	#region ==> 파견퀘스트
	public PacketDataUserAirShipData userDispatchData;
	public System.Collections.Generic.List<int> _userDispatchDeck = new System.Collections.Generic.List<int>();
	#endregion
	#region ==> 덱
	public List<UserDeckData> _userDeckList = new List<UserDeckData>();
	#endregion
	#region ==> 상자
	public List<int> _userBoxIdxList;
	public List<int> _userBoxTimeList;
	public int _userBox6State;
	public int _userBox7State;
	public int _userRefreshIdx;
	public int _userFreeBoxTime;
	#endregion
	#region ==> 각종 TimeStamp 관리 (서버시간)
	public int _expireRefreshTime;
	public int _expire_time_special;	// 특별 상점 갱신시간
	public int _expire_time_hot;		// 인기 상점 갱신시간
	public int _expire_time_daily;		// 일일상점 갱신시간
	public string _dailyBonusRefreshTime;	// 데일리보너스 시간
	#endregion
	public int _connectAccumulateTime;
	public int _msg_count = 0;	// 우편 읽지 않은 메시지 개수
	public bool _new_msg = true;	// 우편 읽지 않은 메시지 유무
	#region ==> 특태
	public byte _challangeState_Badge;	// 특태 배지 (HTP 매뉴 최상위 우측 굴뚝 새기)
	#endregion
	#region ==> 존버퀘스트 (Daily Quest)
	public UserDailyInfo userDailyInfo;
	#endregion
	#region ==> 누적보상 (Access)
	public AccessRewardInfo userAccessRewardInfo;
	#endregion
	#region ==> selectedStage
	int _selectStageIdx;
	int _selectChallengeIdx;
	#endregion
	#region ==> Arena Mode
	public eArenaMode _eArenaMode = eArenaMode.None;	// 아레나에서 진행하는 모험 / PVP 구분
	#endregion
	#region ==> NormalGoods 화면 구분
	public eGoodsType _eGoods = eGoodsType.Box;	// 노말 굿즈 화면 구분
	#endregion
	#region ==> Enemy User
	public int _enemyUserBaseIdx;		// 진형 Idx
	public int _enemyUserBaseLv;		// 진형 Lv
	public int _enemyUserProfile;		// 적 프로필
	public int _enemyScore;				// 적 스코어
	public int _enemyCauid;				// cauid
	public string _enemyUserNick;	// 닉네임
	#endregion
	#region ==> 배틀 결과 저장
	public bool _battleEnd;		// 배틀 종료 확인용
	public bool _recentBattleResult;	// 최근 배틀 결과 (시스템 했다가 내쪽이 승리시 true)
	#endregion
	#region ==> 특태 도전 전투
	/// <summary>
	/// 특태 도전 선택 난이도
	/// 도전(challenge), 도전2(challenge2), 도전3(challenge3)
	/// </summary>
	public eDifficultyMode _challSelectedMode;
	public int _challengeExpire_time;
	#endregion
	#region ==> 레이드
	public bool _authenticated = false;	// 게임센터,PG 로그인 여부
	public string _localUserId;
	#endregion

	#region ==> 아레나 배틀
	public void SetArenaUserData(ArenaUserData arenaUserData)
	{
		_arenaUserData = arenaUserData;
		InGameType = eInGameType.PvP;
	}
	public ArenaUserData _arenaUserData;
	public ArenaUserInfo _arenaMyInfo;
	#endregion
	#region ==> arena Temp Data
	public int _arenaMyScoreTemp = 0;
	public int _arenaResetTime = -1;
	public int _arenaNextTime = -1;
	public int _arenaResetTimeTemp = -1;
	public int _arenaNextTimeTemp = -1;
	#endregion
	#region ==> 각종 유저 재화 정보 갱신
	/// <summary>
	/// Only fields the packet sends as something other than -1 are copied; -1 means "leave the
	/// current value", so a partial update never zeroes a currency.
	/// </summary>
	public void SetUserCommonGoodsData(PacketCommonGoods commonGoodsDt)
	{
		if (commonGoodsDt.gold != -1)
		{
			gold = commonGoodsDt.gold;
		}
		if (commonGoodsDt.jewel != -1)
		{
			jewel = commonGoodsDt.jewel;
		}
		if (commonGoodsDt.energy != -1)
		{
			energy = commonGoodsDt.energy;
		}
		if (commonGoodsDt.w_stone != -1)
		{
			w_stone = commonGoodsDt.w_stone;
		}
		if (commonGoodsDt.sw_stone != -1)
		{
			sw_stone = commonGoodsDt.sw_stone;
		}
		if (commonGoodsDt.w_stone_double != -1)
		{
			w_stone_double = commonGoodsDt.w_stone_double;
		}
		if (commonGoodsDt.add_gold != -1)
		{
			add_gold = commonGoodsDt.add_gold;
		}
		if (commonGoodsDt.add_jewel != -1)
		{
			add_jewel = commonGoodsDt.add_jewel;
		}
		if (commonGoodsDt.add_energy != -1)
		{
			add_energy = commonGoodsDt.add_energy;
		}
		if (commonGoodsDt.add_w_stone != -1)
		{
			add_w_stone = commonGoodsDt.add_w_stone;
		}
		if (commonGoodsDt.add_sw_stone != -1)
		{
			add_sw_stone = commonGoodsDt.add_sw_stone;
		}
		if (commonGoodsDt.add_w_stone_double != -1)
		{
			add_w_stone_double = commonGoodsDt.add_w_stone_double;
		}
		if (commonGoodsDt.use_w_stone_double != -1)
		{
			use_w_stone_double = commonGoodsDt.use_w_stone_double;
		}
		if (commonGoodsDt.arena_ticket != -1)
		{
			arena_ticket = commonGoodsDt.arena_ticket;
		}
		if (commonGoodsDt.add_arena_ticket != -1)
		{
			add_arena_ticket = commonGoodsDt.add_arena_ticket;
		}
		if (commonGoodsDt.use_arena_ticket != -1)
		{
			use_arena_ticket = commonGoodsDt.use_arena_ticket;
		}
	}
	#endregion
	#region ==> InGame 변수화
	public eInGameType _ingameType = eInGameType.Adventure;
	public eInGameType InGameType
	{
		get
		{
			return _ingameType;
		}
		set
		{
			_ingameType = value;
		}
	}
	#endregion

	#region ==> Utill
	/// <summary>
	/// Returns the first empty box slot, or -1 when none is free. Index 5 is skipped unless
	/// _userBox6State is 1, and index 6 unless _userBox7State is 1. Example: {3,0,...} gives 1;
	/// with only index 5 empty and _userBox6State 0 it gives -1.
	/// </summary>
	public int GetBlankSlotIdx()
	{
		int blankIdx = -1;
		for (int idx = 0; idx < _userBoxIdxList.Count; idx++)
		{
			if (_userBoxIdxList[idx] == 0)
			{
				if (idx == 5 && _userBox6State != 1)	// 6번째 슬롯 오픈 상태
				{
					continue;
				}
				else if (idx == 6 && _userBox7State != 1)	// 7번째 슬롯 오픈 상태
				{
					continue;
				}
				else
				{
					blankIdx = idx;
					break;
				}
			}
		}
		return blankIdx;
	}

	/// <summary>
	/// 마지막 클리어 스테이지 업데이트
	/// <para>스테이지를 클리어해서 마지막 스테이지를 업데이트 시킬때 사용</para>
	/// 인맥 슬라이더 뷰 때문에 +1 해줌
	/// </summary>
	public void IncreaseLastStage()
	{
		last_stage++;
	}

	/// <summary>
	/// 마지막 클리어 스테이지 감소
	/// 완료한 스테이지 취소시에만 사용
	/// </summary>
	public void DecreaseLastStage()
	{
		// Clamped so cancelling at stage 0 leaves last_stage at 0 instead of going negative.
		last_stage = Mathf.Max(0, last_stage - 1);
	}

	/// <summary>
	/// 현재 선택한 Normal 스테이지의 Index
	/// </summary>
	/// <returns></returns>
	public int GetSelectStageIdx()
	{
		return _selectStageIdx;
	}

	/// <summary>
	/// Normal 스테이지 클릭시 현재 선택한 스테이지 정보 세팅
	/// </summary>
	/// <param name="idx"></param>
	public void OnClickStage(int idx)
	{
		_selectStageIdx = idx;
	}

	/// <summary>
	/// Challenge 스테이지 클릭시 현재 선택한 스테이지 정보 세팅
	/// </summary>
	/// <param name="idx"></param>
	public void SetChallengeStageIdx(int idx)
	{
		_selectChallengeIdx = idx;
	}

	/// <summary>
	/// 현재 선택한 Challenge 스테이지의 Index
	/// </summary>
	public int GetChallengeStageIndex()
	{
		return _selectChallengeIdx;
	}

	/// <summary>
	/// 스테이지 데이터
	/// <para>CvsMinStage에서 선택한 스테이지! (미사용 변수)</para>
	/// </summary>
	public List<int> _selectStageDummyList = new List<int>();
	/// <summary>
	/// The challenge round's stage selected (SetChallengeStageIdx) while in the challenge; null
	/// otherwise or when the spec has no such stage.
	/// </summary>
	public Stage GetStageData()
	{
		if (_ingameType == eInGameType.Challenge && MNSpecData.instance._challengeRoundDataDic.ContainsKey(_selectChallengeIdx))
		{
			return MNSpecData.instance._challengeRoundDataDic[_selectChallengeIdx];
		}
		return null;
	}

	/// <summary>
	/// 덱 데이터
	/// <para>선택한 덱으로 가정</para>
	/// </summary>
	/// <returns></returns>
	public UserDeckData GetUserDeckData(int idx)
	{
		return _userDeckList[idx];
	}
	public int GetUserDeckCount()
	{
		return _userDeckList.Count;
	}

	/// <summary>
	/// 선택한 덱 정보를 바로 반환
	/// </summary>
	/// <returns></returns>
	public UserDeckData GetUserDeckData()
	{
		// In the challenge the battle plays the challenge deck, as GetUserCardData reads its cards.
		if (_ingameType == eInGameType.Challenge)
		{
			return _challengeMyDeckData;
		}
		return _userDeckList[deck_idx];
	}
	public UserDeckData GetChallengetDeckData()
	{
		return null;
	}
	#endregion

	#region ==> AI 빌드 인덱스
	public int _aiMyIdx = 1;     // 내 AI 빌드 번호
	public int _aiEnemyIdx = 1;  // 적 AI 빌드 번호
	#endregion
	#region ==> AI 타임 스케일
	public int _aiTimeScale = 1;     // 초기 1배속	// 4배속 : 4, 8배속 : 8
	#endregion

	#region ==> 특태 도전
	public UserChallengeInfo _challengeInfo = new UserChallengeInfo();
	public List<SpecChallengeRound> _challengeRoundList = new List<SpecChallengeRound>();
	public List<ChallengeShuffleCard> _challengeShuffleCardList = new List<ChallengeShuffleCard>();	// 셔핑된 카드
	public List<UserCardData> _challengeMyCardDeckList = new List<UserCardData>();
	public ChallengeShuffleCacheCard _challShuffleCacheCard = new ChallengeShuffleCacheCard();
	public UserDeckData _challengeMyDeckData = new UserDeckData();

	/// <summary>
	/// 뽑힌 카드가 존재하는지 여부
	/// <para>존재시 true / 미존재시 false</para>
	/// </summary>
	/// <param name="cardDt"></param>
	/// <returns></returns>
	public bool CheckCloneCard(CardBasic cardDt)
	{
		// A card counts as drawn only if it is in both the shuffled list and the challenge deck;
		// finding it in just one gives false.
		ChallengeShuffleCard shuffleCardDt = _challengeShuffleCardList.Find((ChallengeShuffleCard container) =>
		{
			return container._data.index == cardDt.index;
		});
		UserCardData myCardDataDt = GetChallengeCardData(cardDt.index);
		if (shuffleCardDt == null || myCardDataDt == null)
		{
			return false;
		}
		Debug.LogError(string.Format("compare:{0}, shuffle:{1}, my:{2}", cardDt.eCard, shuffleCardDt._data.eCard, myCardDataDt.card_idx));
		return true;
	}

	/// <summary>
	/// 특태 전용 유저카드 데이타 겟트
	/// </summary>
	/// <param name="cardIndex"></param>
	/// <returns></returns>
	public UserCardData GetChallengeCardData(int cardIndex)
	{
		return _challengeMyCardDeckList.Find(item => 
		{
			return item.card_idx == cardIndex;
		});
	}

	/// <summary>
	/// 난이도에 맞는 선금/라운드 당 보상 추출하기
	/// </summary>
	/// <param name="priceType">[1: 선금(최초 진입비),2: 라운드 당 가격,3: 필드 OPEN 가격,4: 본래 진입비 100%,5: 본래 진입비 90%,6: 본래 진입비 80%]</param>
	/// <param name="paymentType">1: 무료, 2: 유료</param>
	/// <returns></returns>
	public SpecChallengePrice GetChallengePriceData(eChallengePrice priceType, eChallPaymentType paymentType = eChallPaymentType.Free)
	{
		SpecChallengePrice priceDt = null;
		int dataIdx = (int)priceType;
		// The bound check uses >=, so a dataIdx equal to Count returns null before it reaches
		// the indexer.
		if (dataIdx < 0 || dataIdx >= MNSpecData.instance._challengePriceDataList.Count) // len Check
		{
			return priceDt;
		}
		if (priceType.Equals(eChallengePrice.EnterPayment))
		{
			// For the entry payment the list index comes from difficulty and payment type, not
			// from priceType: (difficulty - 1) * 2 + (payment - 1). Example: difficulty 2, paid
			// (2) gives 2 + 1 = 3. The enum values are treated as starting at 1.
			byte difficultIdx = (byte)_challSelectedMode;
			byte payIdx = (byte)paymentType;
			dataIdx = ((difficultIdx - 1) * 2) + (payIdx - 1);
			priceDt = MNSpecData.instance._challengePriceDataList[dataIdx];
		}
		else
		{
			priceDt = MNSpecData.instance._challengePriceDataList[dataIdx];
		}
		return priceDt;
	}
	#endregion

	void Awake()
	{
		_arenaResetTime = -1;

		// Seven box slots, all empty (0); slots 6 and 7 also need their state flags before
		// GetBlankSlotIdx will hand them out.
		_userBoxIdxList = new List<int>() { 0, 0, 0, 0, 0, 0, 0 };
		// -1 marks a slot with no running timer, one entry per box slot.
		_userBoxTimeList = new List<int>() { -1, -1, -1, -1, -1, -1, -1 };

		_eArenaMode = eArenaMode.None;

		_aiMyIdx = 1;
		_aiEnemyIdx = 1;

        // Runs after the box and AI fields are reset, so a duplicate still resets its own fields
        // before it is destroyed; the surviving instance keeps its state across scene loads.
        if (instance)
        {
			DestroyImmediate(this.gameObject);
            return;
        }
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 직전 스테이지 완료 여부
	/// </summary>
	public bool CheckIfLastStageInPrevEpisodeCleared()
	{
		return false;
	}

	/// <summary>
	/// 유저 스테이지 정보
	/// </summary>
	public List<UserStage> _userStageList = new List<UserStage>();
	public Dictionary<int, UserStage> _userStageDic = new Dictionary<int, UserStage>();
	public UserStage GetSelectedUserStageInfo()
	{
		int stageIdx = MNSpecData.instance._stageData.Idx;
		return GetUserStageInfo(stageIdx);
	}

	/// <summary>
	/// 특정 스테이지의 세이브정보 반환하기, 없으면 새로 만들기
	/// </summary>
	/// <param name="stageIdx"></param>
	/// <returns></returns>
	public UserStage GetUserStageInfo(int stageIdx)
	{
		if (_userStageDic.ContainsKey(stageIdx))
		{
			return _userStageDic[stageIdx];
		}
		else
		{
			UserStage tmp = new UserStage();
			tmp.index = stageIdx;
			_userStageList.Add(tmp);
			_userStageDic.Add(tmp.index, tmp);
			return tmp;
		}
	}

	/// <summary>
	/// 특정 스테이지 세이브정보 갱신하기
	/// </summary>
	/// <param name="userStage"></param>
	public void SetUserStageInfo(UserStage userStage)
	{
		if (_userStageDic.ContainsKey(userStage.index))
		{
			_userStageDic[userStage.index] = userStage;
			return;
		}
		_userStageDic.Add(userStage.index, userStage);
	}

	//////////////////////////////////////////////////////////////////////////////////////
	///                                     Action
	/// <summary>
	/// 임시 덱 정보 (사냥터에서 덱 선택시 1세트만 카드 변경)
	/// <para>CvsStage에서 덱을 건드렸을 경우</para>
	/// <para>CvsDeck 배틀 전에 OK버튼 클릭시 적용 시켜줌</para>
	/// </summary>
	public void OverrapFromTempDeck()
	{
	}

	void OnDestroy()
	{
		StopCoroutine("UpdateEnergyTime");
	}

	#region ==> 상자
	#endregion
	#region ==> 각종 TimeStamp 관리 (서버시간)
	#endregion
	#region ==> 카드
	/// <summary>
	/// Challenge reads the challenge deck, and every other mode reads the regular card dictionary.
	/// </summary>
	public UserCardData GetUserCardData(eInGameType gameType, int cardIndex)
	{
        UserCardData dt = null;
        switch (gameType)
        {
			// 일반 사냥 모드 / 특태 도전 모드 구분
            case eInGameType.Adventure:
            case eInGameType.PvP:
                dt = GetUserCardData(cardIndex);
				break;
			case eInGameType.Challenge:
				dt = GetChallengeCardData(cardIndex);
				break;
			default:
				dt = GetUserCardData(cardIndex);
				break;
        }
		return dt;
	}

	//아레나매칭 - 2019.08.12 수정
	//아레나는 확률때문에 여기서 getter에 처리할 수밖에 없었음. 기타 다른곳에서 호출될 경우를 대비해 추가.
	// - 처리할 곳에서 dictionary에 data 넣어줘야 함.
	public UserCardData GetUserCardData(int idx)
    {
        if(_ingameType == eInGameType.Challenge)
        {
			return GetChallengeCardData(idx);
        }

		if (_userCardDataDic.ContainsKey(idx))
		{
			return _userCardDataDic[idx];
		}

		return null;
	}
	#endregion

	public List<UserEpisode> _userEpisodeList = new List<UserEpisode>();

	/// <summary>
	/// 사냥터 유저정보 업데이트
	/// </summary>
	/// <param name="userEpisode"></param>
	public void SetUserEpisodeItem(UserEpisode userEpisode)
	{
		// One entry per episode and mode pair: an existing one is replaced in place, and anything
		// else is appended.
		if(instance._userEpisodeList.Exists(x => x.episode == userEpisode.episode && x.mode == userEpisode.mode))
		{
			int index = instance._userEpisodeList.FindIndex(x => x.episode == userEpisode.episode && x.mode == userEpisode.mode);
			instance._userEpisodeList[index] = userEpisode;
		}
		else
		{
			instance._userEpisodeList.Add(userEpisode);
		}
	}

	public UserEpisode GetCurrentUserEpisode()
	{
		return _userEpisodeList.Find((UserEpisode item) => item.episode == CvsStage.currentViewEpisode && item.mode == CvsStage.currentViewMode);
	}

	public int GetLastEpisodeIndexSimple()
	{
		return last_stage / 1000 % 100;
	}

	/// <summary>
	/// Past stage 5 of episode 10, moves last_stage to episode 1 of the next mode, capped at mode
	/// 3; mode 2 keeps its value.
	/// </summary>
	public int GetLastEpisodeIndex()
	{
		if (CheckLastModeLevel())
		{
			int lastModeIndex = GetLastModeIndex();
			if (lastModeIndex == 2)
			{
				return last_stage / 1000 % 100;
			}
			int num = Mathf.Min(lastModeIndex + 1, 3);
			instance.last_stage = num * 100000 + 1000;
		}
		return last_stage / 1000 % 100;
	}

	public bool CheckLastModeLevel()
	{
		bool result = false;
		if (GetLastEpisodeIndexSimple() == 10 && last_stage % 10 == 5)
		{
			result = true;
			Debug.Log("!!! result true ++ // ");
		}
		return result;
	}

	/// <summary>
	/// 현재 진행 맵의 모드 구하기
	/// </summary>
	public int GetLastModeIndex()
	{
		// Each mode spans 60 stages. Example: final_stage 59 gives mode 1, and 60 gives mode 2.
		return (final_stage / 60) + 1;
	}

	public void IncreaseTutorialStep()
	{
		tutorial_step += 1;
	}
	public void IncreaseArenaTutorialStep()
	{
		tutorial_step_arena += 1;
	}

	/// <summary>
	/// 클리어한 스테이지 수를 반환
	/// </summary>
	/// <returns></returns>
	public int GetClearedStageCount()
	{
		return last_stage;
	}

	public void SetUserStartData(PacketDataUserStartDataResult result)
	{
		// A zero ca_uid keeps the cauid already held.
		if (result.ca_uid != 0)
			cauid = result.ca_uid;
		tutorial_step_arena = result.tutorial_step_arena;
		tutorial_step = result.tutorial_step;
		nickname = result.nickname;
		level = result.level;
		exp = result.exp;
		max_energy = result.max_energy;
		refresh_energy_time = result.refresh_energy_time;
		gold = result.gold;
		jewel = result.jewel;
		pve_win_count = result.pve_win_count;
		star = result.star;
		sp = result.sp;
		deck_idx = result.deck_idx;
		// A profile image of 0 falls back to the Archer card's index.
		if (result.profile_img == 0)
		{
			profile_img = MNSpecData.instance.GetCardData(eCard.Archer).index;
		}
		else
		{
			profile_img = result.profile_img;
		}
		// last_stage only changes when the server sends a positive value, so a 0 keeps the local
		// count.
		if (result.last_stage > 0) MNUserData.instance.last_stage = result.last_stage;
		current_stage = result.current_stage;
		final_stage = result.final_stage;
		option_bgm = result.option_bgm;
		option_sound = result.option_sound;
		option_noti_action = result.option_noti_action;
		option_noti_general = result.option_noti_general;
		reg_date = result.reg_date;
		last_access_date = result.last_access_date;
		pay_cnt = result.pay_cnt;
		pay_total = result.pay_total;
		pay_price = result.pay_price;
		pay_date = result.pay_date;
		pay_type = result.pay_type;
		unix_refresh_energy_date = result.unix_refresh_energy_date;
		now_date = result.now_date;
		arena_add_win_count = result.add_win_count;
		add_sw_stone = result.add_sw_stone;
		sw_stone = result.sw_stone;
		add_w_stone = result.add_w_stone;
		add_w_stone_double = result.add_w_stone_double;
		w_stone = result.w_stone;
		w_stone_double = result.w_stone_double;
		use_w_stone_double = result.use_w_stone_double;
		attribute_page = result.attribute_page;
		attribute_page_cnt = result.attribute_page_cnt;
		_attribute_info = result.attribute_info;
		arena_ticket = result.arena_ticket;
		add_arena_ticket = result.add_arena_ticket;
		use_arena_ticket = result.use_arena_ticket;

		// Energy goes through MNNetwork together with its elapsed charge time rather than being
		// assigned here, and it is set after the other fields.
		MNNetwork.instance.SetEnergy(result.energy, result.energy_process_time);
        MNAppEvent.instance.SetPrevCcies();
		MNAppEvent.instance.SetLastEventTime(result.now_date);
	}
	#region ==> 특태 보정치 저장 및 로드 : Challenge Dev Test
	/// <summary>
	/// 덱의 번호를 저장한다
	/// </summary>
	public void SaveLocalSelectDeckIndex()
	{
		// The key is per cauid, so it should be saved and loaded only after cauid is set from
		// start data.
		PlayerPrefEx.setInt("selectDeckIndex_" + cauid, deck_idx);
	}
	/// <summary>
	/// 덱의 번호를 로드한다
	/// </summary>
	public void LoadLocalSelectDeckIndex()
	{
		// The current deck_idx is the default, so a missing key leaves it unchanged.
		int loadTemp = PlayerPrefEx.getInt("selectDeckIndex_" + cauid, deck_idx);
		if (deck_idx != loadTemp)
		{
			deck_idx = loadTemp;
		}
	}
	#endregion
}
