using UnityEngine;

    public enum eAirShipState
    {
        Wait,       //대기중
        Upgrading   //업그레이드중 
    }

    public enum PrefabName
    {
        prefab_daily_bonus_enable_effect
    }

    /* SpriteName
        리스트 프리팹 병합으로 저장되는 스프라이트는 프리팹 이름으로 저장됨
        리스트 프리팹 병합에서 Extension은 -가 언더바로 변경됨
        
        ex)
            a_a-g.png --> a_a_g
            a_a.png --> a_a
     */

    public enum ColorType
    {
        Intoxication,
        BurningBuilding,
        CoolTimeBar,
        Slow,
        Normal,
        Rare,
        Hero,
        Legend,
        ShopSpecial,
        ShopHot,
        ShopDaily,
        ShopJewel,
        ShopGold,
        ShopEnergy,
        BoxIron,
        ToggledText,
        ToggledTextOutLine,
        ToggledIcon,
        UntoggledText,
        UntoggledTextOutLine,
        UntoggledIcon,
        OrangeText,
        BrightOrangeText,
        ReachGoal,
        FailGoal,
        ShopArenaTicket,
        /// <summary>
        /// Dispatch mission rarity 1 to 4, read as DISPATCH_RANK1 + rarity - 1, so the four must
        /// stay consecutive.
        /// </summary>
        DISPATCH_RANK1,
        DISPATCH_RANK2,
        DISPATCH_RANK3,
        DISPATCH_RANK4,
        /// <summary>
        /// The other colours run 0 to 29; Blank is set apart at 99, leaving room for 69 more.
        /// </summary>
        Blank = 99
    }

    /// <summary>
    /// No explicit values, so inserting a name anywhere renumbers every later member and changes
    /// what a stored integer field refers to.
    /// </summary>
    public enum SpriteName
    {
        img_icon_reward_disable,
        img_icon_reward_enable,
        img_icon_reward_rewarded,
        img_daily_bonus_front,
        img_daily_bonus_back,
        img_btn_lvball_normal,
        img_btn_lvball_bonus,
        img_btn_lvball_default_clear,
        img_btn_lvball_default_lock,
        img_btn_lvball_default_unlock,
        img_btn_lvball_hard_clear,
        img_btn_lvball_hard_lock,
        img_btn_lvball_hard_unlock,
        img_chest_00,
        img_chest_00_open,
        img_chest_01,
        img_chest_01_open,
        img_chest_02,
        img_chest_02_open,
        img_icon_dataload,
        img_icon_linkdata,
        img_box_bonus,
        img_box_bonus_open,
        img_box_extream,
        img_box_extream_open,
        img_box_hard,
        img_box_hard_open,
        img_box_master,
        img_box_master_open,
        img_box_normal,
        img_box_normal_open,
        img_icon_cards,
        img_icon_cards_normal,
        img_icon_cards_special,
        img_icon_cards_rare,
        img_icon_cards_epic,
        img_card_normal_frame,
        img_card_special_frame,
        img_card_rare_frame,
        img_card_epic_frame,
        img_card_normal_frame_hero,
        img_card_special_frame_hero,
        img_card_rare_frame_hero,
        img_card_epic_frame_hero,
        Box_Bonus_close,
        Box_Bonus_open,
        Box01_close,
        Box01_open,
        Box02_close,
        Box02_open,
        Box03_close,
        Box03_open,
        Box_normal_close,
        Box_normal_open,
        Box_hard_close,
        Box_hard_open,
        Box_extreme_close,
        Box_extreme_open,
        Box_master_close,
        Box_master_open,
        img_icon_gauge_arrow_01,
        img_icon_gauge_arrow_02,
        MaskCircle,
        MaskRect,
        img_btn_basic_01,
        img_btn_basic_01_s,
        img_btn_yellow,
        img_btn_yellow_s,
        img_btn_basic_02,
        img_btn_basic_02_s,
        img_btn_blue,
        img_btn_blue_s,
        img_btn_purple,
        img_btn_purple_s,
        img_btn_red,
        img_btn_red_s,
        img_btn_disable,
        img_btn_disable_s,
        img_btn_green,
        img_btn_green_s,
        img_btn_arrow_00,
        img_btn_arrow_01,
        img_reward_coin_00,
        img_reward_jewel_00,
        img_icon_jewel,
        img_icon_coin,
        img_box_bonus_bottom,
        img_box_bonus_top,
        img_box_bonus_top_opened,
        img_box_extreme,
        img_box_extreme_bottom,
        img_box_extreme_top,
        img_box_extreme_top_opened,
        img_box_hard_bottom,
        img_box_hard_top,
        img_box_hard_top_opened,
        img_box_master_bottom,
        img_box_master_top,
        img_box_master_top_opened,
        img_box_normal_bottom,
        img_box_normal_top,
        img_box_normal_top_opened,
        img_chest_0_bottom,
        img_chest_00_top,
        img_chest_00_top_opened,
        img_chest_01_bottom,
        img_chest_01_top,
        img_chest_01_top_opened,
        img_chest_02_bottom,
        img_chest_02_top,
        img_chest_02_top_opened,
        img_box_shop00,
        img_box_shop00_bottom,
        img_box_shop00_top,
        img_box_shop00_top_opened,
        img_box_shop00_open,
        img_box_shop01,
        img_box_shop01_bottom,
        img_box_shop01_top,
        img_box_shop01_top_opened,
        img_box_shop01_open,
        img_box_shop02,
        img_box_shop02_bottom,
        img_box_shop02_top,
        img_box_shop02_top_opened,
        img_box_shop02_open,
        img_mode_hard,
        img_mode_extreme,
        img_mode_master,
        shop_stone_01,
        shop_stone_02,
        shop_stone_03,
        img_icon_mode_00,
        img_icon_mode_01,
        img_icon_mode_02,
        img_icon_mode_03,
        img_bg_notenoughgold,
        img_bg_notenoughjewel,
        img_bg_notenoughenergy,
        img_bg_notenoughticket,
        img_bg_dbonus_00,
        img_bg_dbonus_01,
        img_tag_dbonus_00,
        img_tag_dbonus_01,
        img_bg_dbonus_02,
        pattern_O_hero,
        pattern_U_hero,
        pattern_O,
        img_card_hero_special_frame_bg,
        pattern_U,
        img_card_hero_normal_frame_bg,
        img_card_hero_rare_frame_bg,
        img_card_hero_epic_frame_bg,
        pattern_H_hero,
        icon_cross,
        icon_sword,
        icon_tower,
        icon_cane,
        icon_wing,
        icon_shield,
        icon_bow,
        img_card_lv_bg_hero,
        img_card_lv_bg,
        img_btn_lobby,
        img_btn_deck,
        img_reward_jewel_01,
        img_icon_reward_00,     //exp
        reward_xp,
        img_icon_bonus,
        img_icon_cardmerge_02,
        img_btn_back,
        img_icon_reward_01,
        test1,
        img_icon_cardmerge_00,
        img_icon_reward_box,
        img_icon_reward_unlockdeck,
        img_icon_cardmerge_01,
        img_box_extreme_open,
        img_icon_battle_01,
        img_icon_battle_02,
        img_icon_battle_03,
        img_icon_battle_04,
        img_icon_battle_05,
        img_icon_flag_02,
        Lever_Ball_Effct_01,
        Lever_Ball_Effct_02,
        Lever_light,
        Lever_light_02,
        img_icon_energy_adventure_1,
        img_btn_lvball_default_light_2,
        img_btn_lvball_hard_light_2,
        img_btn_lvball_hard_light,
        img_btn_lvball_default_light,
        img_box_challenge01,
        img_box_challenge02,
        img_box_challenge03,
        img_box_challenge04,
        img_box_challenge01_bottom,
        img_box_challenge02_bottom,
        img_box_challenge03_bottom,
        img_box_challenge04_bottom,
        img_box_challenge01_open,
        img_box_challenge02_open,
        img_box_challenge03_open,
        img_box_challenge04_open,
        img_box_challenge01_opened,
        img_box_challenge02_opened,
        img_box_challenge03_opened,
        img_box_challenge04_opened,
        img_box_challenge01_top,
        img_box_challenge02_top,
        img_box_challenge03_top,
        img_box_challenge04_top,
        img_Ccard_upgrade_one,
        img_Ccard_upgrade_all,
        img_bg_popup_inner_blue,
        img_bg_popup_inner_purple,
        img_bg_popup_inner_sky,
        img_bg_popup_inner_yellow,
        img_icon_bgm,
        img_icon_battery,
        img_icon_connect,
        img_icon_qna,
        img_icon_off,
        img_icon_music_off,
        img_icon_Glogin,
        img_icon_sound,
        img_icon_vibrate,
        img_icon_push,
        img_icon_rate,
        img_icon_coin_2,
        img_icon_coin_01,
        img_icon_coin_02,
        reward_coin00,
        reward_coin01,
        reward_coin02,
        reward_coin03,
        reward_coin04,
        reward_jewel00,
        reward_jewel01,
        reward_jewel02,
        reward_jewel03,
        reward_jewel04,
        reward_energy00,
        reward_energy01,
        reward_energy02,
        reward_energy03,
        reward_energy04,
        reward_stone2,
        reward_stone1,
        reward_stonedoubler,
        reward_arena_ticket00,
        reward_arena_ticket01,
        reward_arena_ticket02,
        reward_arena_ticket03,
        reward_arena_ticket04,
        UI_popup_reward_back_coin,
        UI_popup_reward_back_stone,
        UI_popup_reward_back_energy,
        UI_popup_reward_back_gem,
        UI_popup_reward_back_normalcard,
        UI_popup_reward_back_rarecard,
        UI_popup_reward_back_purplecard,
        UI_popup_reward_back_legendcard,
        img_icon_ads_01,
        UI_popup_reward_back_xp,
        img_icon_new,
        icon_status_AttackToTower,
        icon_status_UnitCount,
        icon_status_MoveSpeed,
        icon_status_Target_tower,
        icon_status_HP,
        icon_status_TargetCount,
        icon_status_AttackRange_tower,
        icon_status_SummonRange,
        icon_status_SummonTime,
        icon_status_CriticalRate,
        icon_status_AttackSpeed,
        icon_status_AttackHeal,
        icon_status_HP_tower,
        icon_status_AttackDamage_tower,
        icon_status_CastingSpeed,
        icon_status_AttackRange,
        icon_status_EffectiveArea,
        icon_status_CriticalDamage,
        icon_status_CastingDuration,
        icon_status_AttackDamage,
        icon_status_AttackSpeed_tower,
        icon_status_TargetCount_tower,
        icon_status_Target,
        Skill_Vayne_s,
        Skill_Randolf_s,
        Skill_Garon_s,
        Skill_Deina_s,
        UI_popup_reward_board_2,
        img_popup_reward_board,
        UI_icon_deck,
        img_icon_dispatch,
        img_icon_reward_coin,
        img_icon_reward_jewel,
        img_icon_reward_energy,
        img_icon_reward_doubler,
        img_icon_reward_stone,
        img_icon_reward_wstone,
    }

    public enum ConvertCase
    {
        None,
        UpperCase,
        LowerCase,

    }

    // 탑바에서 현재 위치정보 판별할때 쓰임.
    public enum eCanavs
    {
        /// <summary>
        /// Screens run from 0 (CvsLobby) to 18 (CvsMainArena), well below the 200 block.
        /// </summary>
        CvsLobby,
        CvsStage,
        CvsDeck,
        CvsBattle,
        CvsTopBar,
        CvsResult,
        CvsTutorial,
        CvsShop,
        CvsArena,
        CvsBoxSlot,
        CvsBottomBar,
        CvsDailyQuest,
        CvsChallenge,
        CvsArenaResult,
        CvsBottomChest,
        CvsSynario,
        CvsCharacteristic,
        CvsTapper,
        CvsMainArena,

        /// <summary>
        /// Map screens start at 200: CvsStageInfo is 201 and CvsDispatch 202.
        /// </summary>
        CvsWorldMap = 200,
        CvsStageInfo,
        CvsDispatch,

        /// <summary>
        /// Popups run 500 (PopupBoxReward) to 544 (PopupDispatchGiveup); 155 more fit before
        /// reaching the 700 block.
        /// </summary>
        PopupBoxReward = 500,
        PopupGameExit,
        PopupCardInfo,
        PopupGameStart,
        PopupServerAlert,
        PopupNotice,
        PopupBattleContinue,
        PopupEpisodeReward,
        PopupDailyBonus,
        PopupDailyQuest,
        PopupEpisodeRewardBoxInfo,
        PopupDailyBonusReward,
        PopupSetting,
        PopupProfile,
        PopupEpisodeOpen,
        PopupGoldJewelCharge,
        PopupMailbox,
        PopupRemoveFriend,
        PopupRewardBoxInfo,
        PopupRewardCommon,
        PopupEditName,
        PopupLevelUp,
        PopupLevelUpCard,
        PopupShop,
        PopupRateUs,
        PopupLogoutCheck,
        PopupGuestMode,
        PopupChallengeGiveup,
        PopupChallengeGoblinShop,
        PopupChallengeGoblinShopSpecial,
        PopupChallengeRank,
        PopupChallengeResult,
        PopupChallengeReward,
        PopupDailyBonusWeek,
        PopupBoxInfo,
        PopupAccessReward,
        PopupPagePurchase,
        PopupMasterDescription,
        PopupAttributeSave,
        PopupShopItemInfo,
        PopupCardAbilitySave,
        PopupDispatchAirshipInfo,
        PopupDispatchComplete,
        PopupDispatchFuelShortage,
        PopupDispatchGiveup,

        /// <summary>
        /// Arena popups: PopupArenaRuleInfo is 700 and PopupArenaReward 701.
        /// </summary>
        PopupArenaRuleInfo = 700,
        PopupArenaReward,

        /// <summary>
        /// PopupCommon is 1000 and PopupCommon9 1008, so PopupCommonMax is 1009 and None's 1010
        /// follows directly; a member added after PopupCommonMax would also get 1010 and share
        /// None's value.
        /// </summary>
        PopupCommon = 1000,
        PopupCommon2,
        PopupCommon3,
        PopupCommon4,
        PopupCommon5,
        PopupCommon6,
        PopupCommon7,
        PopupCommon8,
        PopupCommon9,
        PopupCommonMax,     // 별도 처리하지 않고 생성된 팝업이 지정한 녀석 사용함. 이 밑으로 선언 하지 말 것.

        None = 1010,
    }

    public interface ITabChangeObserver
    {
        void OnDataUpdate(int index);

        void OnCardUpgrade();
    }

    public enum ItemSprType
    {
        Gold,
        Jewel,
        Energy,
        Card,
        CardFrame,
        RandomCard,
    }

    public enum TimeType
    {
        Energy,             //에너지
        Common,             //
        ShopSpecial,        //스페셜숍
        ShopHotDeal,        //핫딜숍
        ShopDailyDeal,      //데일리숍
        ChallengeReset,     //일일도전퀘스트 리셋 시간
        Connect,            //네트워크 연결
        TwoDay,             //도전 이틀 제한 (ChallengeRoundSetting)
    }

    public enum DeckMode
    {
        BattleDeck,     //배틀덱
        DsipatchDeck,   //파견덱
    }

    public enum DeckSortType
    {
        Race,
        Rank,
        Level,
        /// <summary>
        /// MAX is 3, the count of sort types before it; keep it last so it stays equal to that
        /// count.
        /// </summary>
        MAX,
    }

    public enum eMapSize
    {
        None,
        Small, //250x170
        Middle, //500x330
        Large,
    }

    /// <summary>
    /// Human is 1, Orc 2 and Undead 3 here, but 0, 2 and 4 in PatternType, so the two do not
    /// convert by cast.
    /// </summary>
    public enum DeckFilterType
    {
        None,
        Human,
        Orc,
        Undead,
        Common,
        Elf,
    }

    /// <summary>
    /// None is 0, so an unset card type reads as None.
    /// </summary>
    public enum CardType
    {
        None,
        Unit,
        Magic,
        Object,
        General,
        Strongpoint,
        CommonSkill
    }

    public enum CardState
    {
        None,
        InBattleDeck,
        InDispatchDeck,
        NoAbleToUse,
    }

    public enum PopupSettingItemType
    {
        Sound,
        Music,
        Rate,
        Inqury,
        Baterry,
        Vibrate,
        LocalNotification,
        GoogleLogin,
        GameCenter,
        /// <summary>
        /// MAX is 9, the count of setting items before it; keep it last.
        /// </summary>
        MAX,
    }
    public enum PopupIconType
    {
        Scroll,
        Jewel,
        JewelBox,
        KnightHead,
        Deck,

        Battle,
    }

    public enum AttributeType
    {
        /// <summary>
        /// Values are implicit: BOSS_COOLDOWN is 0 and MASTER_UNIT_ATTACK 33. The blank lines do
        /// not affect numbering, so inserting inside a group shifts every later value.
        /// </summary>
        BOSS_COOLDOWN,//보스 쿨다운
        TOWER_ATTACK, //타워 공격력
        TOWER_HP_1, //타워 체력(1차)
        EXP,//경험치
        GOLD,//골드

        WONDERCODE_POINT_DOWN,//코드사용 워더포인트감소

        SUMMONS_RNAGE_UP,//소환범위 증가
        CRITICAL_PERCENT,//치명타 발생 확률
        CRITICAL_DAMAGE, //치명타 추가피해
        NEAR_ATTACK, //근거리 유닛 공격력

        TANKER_HP, //탱커 체력
        FLY_HP, //비행 체력
        MASIC_EFFECT, //마법 효과
        LONG_ATTACK, //원거리 유닛 공격력
        HEALER_HP, //힐러 체력

        ENERGY_REGEN,//에너지 재생
        TOWER_HP_2, //타워 체력(2차)
        MASIC_TOWER_ATTACK,//마법 공격력
        ONE_MERGE_ATTACK, //1카드 병합 추가 공격력
        TWO_MERGE_ATTACK, //2카드 병합 추가 공격력

        THREE_MERGE_ATTACK, //3카드 병합 추가 공격력
        ONE_MERGE_HP, //1카드 병합 추가 체력
        TWO_MERGE_HP, //2카드 병합 추가 체력
        THREE_MERGE_HP, //3카드 병합 추가 체력
        CARD_REGEN, //카드 재충전

        TWO_MERGE_DELAY, //2병합 생산속도
        THREE_MERGE_DELAY, //3병합 생산속도
        ATTACK_SPEED,//공격 속도
        TOWER_RECOVERY, //타워 체력 회복

        BASIC_STON_GET, //WS 추가획득
        MASTER_TOWER_HP,//마스터 타워 체력 %증가
        MASTER_MAX_WONDER_CARD, //마스터 타워 최대 WC개수 +1
        MASTER_TOWER_ATTACK,//마스터 타워 공격력
        MASTER_UNIT_ATTACK,
    }

        #region 착용 조건 관련
        /// <summary>
        /// Values start at 1, so 0 matches no condition type.
        /// </summary>
        enum eDeckSlotCondition
        {
            Rank = 1,       //등급
            Race = 2,       //종족
            Level = 3,      //레벨
        }
        #endregion

        public enum UIBoxType
        {
            Normal,
            TimeBonus,
        }


        #region PlayerPreference Define 
        /// <summary>
        /// Implicit values, DrawDelay being 0; keep order stable. Units in the member comments
        /// matter: ArenaCostTime of 30 means 1800 seconds, and WstoneOpenCnt of 3 means 300,000.
        /// </summary>
        public enum eOptionType
        {
            DrawDelay,  //생산 딜레이 유닛
            BurningTime,    //공격력 0 감소 하락 지속시간
            DrawCardCnt,    //소환 등급별 카드 개수
            EmGetSoul,  //암흑 정령
            AlGetSoul,  //대지 정령
            WCard,      //원더 카드
            SumPo,      //정화의 물약
            ContinueJewel, //보석으로 부활가능횟수
            DeckAddLv,  //덱추가 해방 레벨

            DefaultEnergyTerm, //에너지회복 시간

            CastleDamMagic,//성벽 마법 데미지
            DrawDelay1,//병합 1단계 생산 딜레이
            DrawDelay2,//병합 2단계 생산 딜레이
            DrawDelay3,//병합 3단계 생산 딜레이
            DrawDelay4,//병합 4단계 생산 딜레이
            DrawDelay5,//병합 5단계 생산 딜레이
            ArenaCostTime,//아레나 티켓 회복 시간(분단위)
            ArenaCostCnt,//아레나 일일 획득 티켓 개수
            ArenaCostStart,//아레나 첫 진입-초기 제공 티켓 개수
            ChallGShopRefreshMaxCnt, //고블린샵 갱신 횟수 최대
            ChallCardRefreshMaxCnt, //카드 갱신 횟수 최대
            ChallengeOpenLv,//도전퀘스트 일반난이도 오픈 레벨
            ChallengeHardOpenLv,//도전퀘스트 어려움 난이도 오픈 레벨
            CHALLENGE_TIME_LIMIT,//도전퀘스트 시간 제한(초단위)
            ArenaOpenLv,//아레나 오픈 레벨
            ArenaAiMinMMR,//AI 아레나AI 시작 MMR
            WstoneOpenCnt,//WS 획득 가능 개수(100000단위)
            SWstoneOpenCnt, //SWS 획득 가능 개수(10000단위)
            SWstoneBoxIdx,//SWStone 판매 상품 Idx
            WstoneBoxIdx,//WStone 판매 상품 Idx
            ArenaWinCountMax,//아레나 최대 연승
            ArenaAiOddsPer,//아레나AI출현확률(%)
            ArenaAiPoint1,//아레나AI_점수보정
            ArenaAiPoint2,//아레나AI_점수보정
            ArenaAiPoint3,//아레나AI_점수보정
            AiPointFormula,//AI_점수보정_계수
            ArenaAiPlayCnt,//아레나AI_플레이횟수
            ArenaAiDefaultDiff,//아레나AI_기본난이도
            MergeDelay2,//2병합일때 생산시간
            MergeDelay3,//3병합일때 생산시간
            CardAbilityResetCost,//카드 특성 초기화 비용
            UserAttributeResetCost,//유저 특성 초기화 비용
            UserAttributeAdd_Lv,//유저 특성 증가 레벨 (레벨업시 특정 레벨마다 증가)
            WildCardMergeDelay2,//와일드 카드 2병합 생산시간
            WildCardMergeDelay3,//와일드 카드 3병합 생산시간
            TalentMenuOpenLv,//유저 특성 메뉴 해금
            TalentOpenPoint,//유저 특성 해금 증가 포인트
            ContinueJewelAdd,//보석으로 부활 하였을때의 체력 회복 추가치
            StageResultBonusCoin,//스테이지 TIME BONUS 코인 획득 (x초 마다)
            StageResultBonusTime,//스테이지 TIME BONUS 시간
            MaxCardLevel,
            TSURL,                  // 이용약관 페이지
            PPURL,                  // 개인정보정책 페이지
            DispatchRefreshJewel,       // 임무 보상 갱신에 필요한 보석 개수
            LocalMessageTerm,
            MaxUserLevel,
            DispatchBigRate,      // 임무 결과 비율(대성공)
            DispatchUnLockLv,      // 임무 서비스 해제레벨
            ArenaMaxTicket,         // 아레나 소유 가능한 최대 티켓 개수
        }

        #endregion
        #region ETC TYPE

        /// <summary>
        /// NONE is 0 and matches no notification; WaitingForYou1 is 1, WaitingForYou2 2,
        /// DispatchMissionComplete 3 and AirshipUpgradeCompelte 4.
        /// </summary>
        public enum LNtype
        {
            NONE = 0,
            WaitingForYou1 = 1,
            WaitingForYou2,
            DispatchMissionComplete,
            AirshipUpgradeCompelte
        }

        public enum eChallPaymentType
        {
            /// <summary>
            /// Free is 0, so an unset payment type reads as Free.
            /// </summary>
            Free = 0,
            Gold = 1,
            Jewel = 2,
            Ads = 3,
        }
        public enum eChallCardShuffleDecoStep
        {
            /// <summary>
            /// Step N and pack round N share the same numbers, 1 to 6.
            /// </summary>
            Step1 = 1,
            Step2 = 2,
            Step3 = 3,
            Step4 = 4,
            Step5 = 5,
            Step6 = 6,
        }
        public enum eChallCardShuffleMode
        {
            Normal = 1,
            Refresh = 2,
        }

        public enum eChallCardShufflePack
        {
            First   = 1,
            Round2 = 2,
            Round3 = 3,
            Round4 = 4,
            Round5 = 5,
            Round6 = 6,
        }

        public enum eChallRefreshType
        {
            /// <summary>
            /// Values 5 to 7 fall in the gap between eChallengePrice's 0 and 8, so the two enums
            /// never share a number.
            /// </summary>
            Bounus = 5,
            Card = 6,
            GShop = 7,
        }

        public enum eChallengePrice
        {
            EnterPayment = 0,   //플레이에 지불하는 재화 타입
            OpenBonusCard = 8,  //보너스 카드 오픈 요금
            RefreshCards = 9,   //카드 갱신 비용
            RefreshGShop = 10,  //고블린샵 갱신 요금
            GShopPrice1 = 11,   //고블린샵 가격1
            GShopPrice2 = 12,   //고블린샵 가격2
            GShopPrice3 = 13,   //고블린샵 가격3
            GShopPrice4 = 14,   //고블린샵 가격4
        }
        #endregion
        public enum eLocalData
        {
            SpecLocalized_Virsion,
            OptionSound,
            OptionBgm,
            OptionBaterry,
            OptionVibrate,
            InGameZoom,
            OptionLocalNotification,
            InGameSpeed,
        }

        #region Enum 카드관련
        /// <summary>
        /// Slow is 0, so an unset eCCType reads as Slow, not as no effect. Numbers differ from
        /// eCCTypeNew (Stun 1 here, 5 there), so casting between them mixes up effects.
        /// </summary>
        public enum eCCType
        {
            //버프
            Slow = 0,    //이동속도 감소
            Stun = 1,    //기절
            KnockBack = 2,   //넉백
            Dot = 3,      //공격력 감소
            Bleeding = 4,//체력 감소
            SlowAttack = 5, //공격 지연
            Haste = 6,
            Pig = 7, //피그

            MoveLock = 8,   //소환물 이동 X

            BlackHole = 9, //흡수

            Intoxication = 10,  //중독
            AirBorne = 11,  //넉백의 버티깓
            Attack = 12,

            DotHeal = 13,   //체력회복
            OneProtect = 14,   //1스택 공격력 무시 방어
            BurningBuilding = 15,   //성벽에게 피해2배

            Seduction = 16, //도발
        }

        public enum eCCTypeNew
        {
            /// <summary>
            /// None is 0, so an unset value carries no effect.
            /// </summary>
            None = 0,
            Slow = 1,       //이동속도 감소 적용
            Suicide = 2,
            Hide = 3,
            Strike = 4,
            Stun = 5,       //기절
            Knockback = 6,  //넉백
            Aggro = 7,      //도발
        }

        public enum eCCEffectType
        {
            None,
            TornadoMoveLock, //토네이도
        }

        /// <summary>
        /// Poison is 0, so an unset value reads as Poison; None is set apart at 999.
        /// </summary>
        public enum eDotType
        {
            Poison = 0,     //독
            Fire = 1,       //불
            None = 999,
        }

        /// <summary>
        /// Unity stores serialized enum fields as their integer, so these numbers must stay fixed
        /// once data exists; add new cards with new values instead of renumbering.
        /// </summary>
        [System.Serializable]
        public enum eCard
        {
            /// <summary>
            /// Crystal and WildCard are negative, outside every positive range listed below.
            /// </summary>
            Crystal = -99, //크리스탈
            WildCard = -11, //와일드카드
            None = 0,       // 없음

            //Unit:        1 ~ 999
            //근유단 : 0 ~ 99
            //원유단:  100 ~ 199
            //트랩:   200 ~ 299
            //탑전용:  300 ~ 499

            Assassin = 1,   //어쌔신        근거리, 인간
            Reaper = 2,     //심판자        근거리, 인간
            Ghost = 3,      //유령          근거리, 언데드
            SkeletonWarrior = 4,    //스켈레톤 워리어   근거리, 언데드
            DeathHunter = 5,    //데쓰헌터      원거리, 인간
            Warlock = 6,    //흑마법사      원거리, 인간
            DarkBat = 7,    //다크 뱃       비행, 언데드
            BoneDragon = 8, //본 드레곤     비행 원거리 인간
            Necromancer = 9,    //강령술사      원거리, 언데드

            Vayne = 10, //베인          근거리, 인간, 히어로
            DarkPortal = 11,    //다크 포탈     특수, 언데드, 히어로 //텔레포트 소환전용
            OrcWarrior = 12,    //오크 워리어   근거리, 오크
            OrcBomber = 13,     //오크 폭파병   근거리, 오크
            TaurenSlayer = 14,  //타우렌 슬레이어   근거리 탱커, 오크
            OrcChampion = 15,   //오크 챔피언   근거리, 오크
            Wolfrider = 16,     //늑대 기수     근거리, 오크
            TrollArcher = 17,   // 트롤 아쳐    원거리 오크
            BeastHunter = 18,   //비스트 헌터   원거리, 오크
            Catapult = 19,      //투석기        원거리, 오크
            Voodooist = 20,     //부두교도      원거리, 오크
            Garon = 21,         //가론          근거리, 오크, 히어로
            OrcWatchtower = 22, //오크 망루     원거리 인식 오크
            Guard = 23,         //가드          근거리, 인간
            Knight = 24,        //나이트        근거리, 인간
            Spearman = 25,      //스피어맨      근거리, 인간
            Paladin = 26,       //팔라딘        근거리, 인간
            Archer = 27,         //아쳐          원거리, 인간
            Musketeer = 28,     //머스킷 보병   원거리, 인간
            Priest = 29,        //사제          원거리, 인간
            GriffinRider = 30,   //그리핀 라이더   비행 근접 원거리 인간
            Rogue = 31,         //도적          근거리, 인간
            Randolf = 32,       //랜돌프        원거리, 인간, 히어로
            CannonTower = 33,  //캐논타워      근접인식 원거리 인간
            Reinforce = 34, //마법            보강 반드시 뒤에 위치, 공통
            Haste = 35,     //질주            가속, 병합, 공통, 카드, 사회자 동시 사강, 공통
            Meteor = 36,    // 메테오         단일타겟 공격, 가장 시작
            Poison = 37,    //독              범위 공격
            Heal = 38,      //치유            부상자가 힐을 해줌 병합x 앞에 있어야됨, 공통
            Blackhole = 39, //블랙홀         1회 발동, 돌림x 사회자 범위0 공격
            Blizzard = 40,  //블리자드        범위 공격
            RainofFire = 41,    //히트          영웅카드 범위 공격
            Eruption = 42,  //분출            영웅카드
            Tornado = 43,   //토네이도         영웅카드
            Lightning = 44, //번개           영웅카드
            Gargoyle = 45, //가고일          공통 5만
            Transmuter = 46, //트랜스뮤터     공통 8만
            LevelBooster1 = 47, //레벨 올림
            LevelBoosterAll1 = 48, //레벨올림 모두
            LevelBooster2 = 49, //레벨 올림 모두
            LevelBoosterAll2 = 50, //레벨 올림 모두
            LevelBooster3 = 51, //레벨 올림 모두
            LevelBoosterAll3 = 52, //레벨 올림 모두
            Wyvern = 53, //와이번
            Succubus = 54,  //래피
            WoodenWall = 55, //성벽 나무 성벽
            IronedWall = 56, //성벽 철판 성벽
            SpringWall = 57, //성벽 유리 성벽
            AutoBallista = 58, //성곽 무기
            Mine = 59, //트랩 지뢰
            SpikeTrap = 60, //트랩 스파이크 함정
            Deina = 61, //수호자 엘프 칼 갑옷
            ElvenBallistar = 62, //엘프 근위 궁수 원거리, 인간
            Sniper = 63, //엘프 스나이퍼 원거리, 인간
            OrcDefender = 64, //오크수비군 대 근거리, 인간
            DarkSlime = 65, //탑전용 보스 B
            /// <summary>
            /// Its value puts it after MagicEnd; declaration order does not matter because every
            /// value is explicit. Objects take 12001 to 12003.
            /// </summary>
            Object = 12000, //오브젝트 앞자리가 12인 카드는 소환되지 않고 리스트와 덱 출력만 가능한 카드임

            VayneZeolite = 12001, //제올라이트 오벨리스크
            DarkSlimeB = 12002, //다크슬라임
            DarkSlimeC = 12003, //다크슬라임

            //Projectile =============================
            //보조적 이펙트 카드는 여기에 위치.
            Projectile = 1000, //발사체의 최초 값. 변경 금지.
            ArcherArrow = 1001, //아쳐 화살 발사체
            ArcherArrow2 = 1002, //아쳐 화살 발사체2
            BoneDragonFire = 1003, //본드래곤 발사체
            CannonTowerBom = 1004, //캐논타워 폭탄
            CatapultStone = 1005, //캐터펄트 돌
            OrcWatchtowerArrow = 1006, //오크 망루 화살
            BeastHuntersAxe = 1007, //비스트헌터의 도끼 발사체
            GaronAxe = 1008, //가론 도끼 발사체
            GriffinHammer = 1009, //그리핀라이더 망치 발사체
            TrollArcherArrow = 1010, //트롤아처 화살
            WarlockFire = 1011, //흑마법사 발사체
            DeathHunterArrow = 1012, //데쓰 헌터 화살 발사체
            TransmuterStone = 1013, //트랜스뮤터 돌 발사체
            PaladinHammer = 1014, //팔라딘 망치 발사체
            WyvernBomb = 1015, //와이번 폭탄 발사체 
            DeinaArrow = 1016, //디나 화살 발사체
            DeinaSkill = 1017, //디나 스킬 발사체
            DarkSlimeMucus = 1018, //탑전용 보스 B

            ProjectileEnd = 2000, //발사체 마지막. 변경 금지.

            //Magic=================================
            Magic = 3000, //마법의 최초 값. 변경 금지.
            RangeDot = 3001, //광역 도트(독, 화염)
            DragonEruption = 3002, //드래곤 분출 광역 도트(화염)
            MagicEnd = 4000, //마법 마지막. 변경 금지.
        }
        #endregion

        #region Option 관련
        public enum BuildType
        {
            None,
            BigUpdate,
            SamllUpdae,
        }

        public delegate void SROptionsPropertyChanged(object sender, string propertyName);

        /// <summary>
        /// KR is 0 and US 1, matching eLanguage's KR and EN; CHN 2, VN 3 and TH 4 have no eLanguage
        /// counterpart.
        /// </summary>
        public enum eLangCode
        {
            KR,
            US,
            CHN,
            VN,
            TH,
        }
        #endregion



        #region Define
        public enum eMergeAbilType
        {
            /// <summary>
            /// Starts at 1, so 0 matches no merge ability.
            /// </summary>
            CriticalDamage = 1,         //크리티컬 데미지
        }
        #endregion

        public enum eDspchMissionType
        {
            /// <summary>
            /// Wait is 0, so an unset mission state reads as waiting.
            /// </summary>
            Wait,       // 대기중
            Ing,        // 임무 진행중
        }

    #region 전투 유닛
    /// <summary>
    /// My is 0 and Enemy 1: UISkillInfoContainer casts (isEnemy ? 1 : 0). None is a unit with no
    /// team yet (or hidden), skipped by the target scans.
    /// </summary>
    public enum eTeamType
    {
        My,
        Enemy,
        None,
    }

    /// <summary>
    /// CharCharacter.SetAnimation plays _myState.ToString() as the Spine animation name, so each
    /// name must match the animation in the skeleton data exactly (`start` is lower-case).
    /// </summary>
    public enum eState
    {
        None,
        Idle,
        Move,
        Move2,
        MoveStart,
        MoveEnd,
        MoveAttack,
        MoveAttack2,
        Run,
        Attack,
        Attack2,
        AttackAdd,
        Attack_start,
        Attack_loop,
        Attack_end,
        Attack2_start,
        Attack2_loop,
        Attack2_end,
        Delay,
        DelayAfter,
        Heal,
        Skill,
        Skill01,
        Skill02,
        Stun,
        Death,
        Death_01_loop,
        Death_02,
        Death_02_Boom,
        Revival_Loop,
        Stone_Loop,
        start,
    }

    public enum eSummonPos
    {
        Ground,
        Flying,
        All,
        Object,
    }

    /// <summary>
    /// Cast from the server's card type, which the code also compares with CardType
    /// (UIMyDeck: type == (int)CardType.General), so the shared names keep CardType's numbers.
    /// Projectile is no server type; it sits past CardType.CommonSkill (6).
    /// </summary>
    public enum eUnitType
    {
        None = 0,
        Unit = 1,
        Magic = 2,
        Object = 3,
        General = 4,
        Strongpoint = 5,
        Projectile = 7,
    }

    /// <summary>
    /// Cast from the server's Trait; 0 means "any trait" in the challenge card rows and the trait
    /// icons are read at trait - 1, so values start at 1.
    /// </summary>
    public enum eUnitTrait
    {
        Melee = 1,
        Ranged = 2,
        Tanker = 3,
        Magic = 4,
        Booster = 5,
        Castle = 6,
    }

    public enum eStunType
    {
        Lightning,
        Star,
        Freezing,
    }

    public enum eTestMode
    {
        None,
        EditMode,
        RecodingPlay,
        PlayMode,
        Stop,
    }

    /// <summary>
    /// Order of the switch in UIStatInfoCell; the inspector arrays of UIStatInfoContainer store
    /// these as integers.
    /// </summary>
    public enum eStatType
    {
        HP,
        AttackToTower,
        AttackDamage,
        AttackHeal,
        AttackSpeed,
        MoveSpeed,
        Target,
        AttackRange,
        SummonTime,
        SummonRange,
        TargetCount,
        UnitCount,
        CriticalDamage,
        CriticalRate,
        CastingSpeed,
        CastingDuration,
        EffectiveArea,
    }

    /// <summary>
    /// Returned as an int by CardBasic.GetLvAbilMgIcon: the one-based number of the icon in
    /// MNRes._mergeLvSprites that UICardGrowCell reads (MergeLv - 1).
    /// </summary>
    public enum eSpriteAbilityIcon
    {
        att = 1,
        cri,
        hp,
    }

    /// <summary>
    /// Card rank 1 to 4 (Normal, Rare, Hero, Legend).
    /// </summary>
    public enum eCardRank
    {
        cardRank_1 = 1,
        cardRank_2 = 2,
        cardRank_3 = 3,
        cardRank_4 = 4,
    }
    #endregion

    #region 상점 / 재화
    /// <summary>
    /// CvsShop keys its sections (eShopType)(index + 1), and MNNetwork reads section_1 to
    /// section_9 in this order, then section_disable.
    /// </summary>
    public enum eShopType
    {
        SEC_SPECIAL = 1,
        SEC_HOT = 2,
        SEC_DAILY = 3,
        SEC_STNDOUBLE = 4,
        SEC_BOX = 5,
        SEC_JEWEL = 6,
        SEC_GOLD = 7,
        SEC_ENERGY = 8,
        SEC_ARENATICKET = 9,
        SEC_DISABLE = 10,
    }

    /// <summary>
    /// Index into CvsWstone's two start positions and stone cells.
    /// </summary>
    public enum eWstoneType
    {
        Wstone = 0,
        StarWstone = 1,
    }

    public enum eTicketType
    {
        Heart,
        Energy,
    }

    /// <summary>
    /// Box item idx as the server sends it in a message (the shop's box indices 101 to 105).
    /// </summary>
    public enum eIdx
    {
        Box_Value_Iron = 101,
        Box_Value_Steel = 102,
        Box_Value_Gold = 103,
        Box_Value_Dia = 104,
        Box_Value_Event = 105,
    }

    /// <summary>
    /// The state argument of ResourceLoader.LoadBoxPartSprite: 0 bottom, 1 top, 2 top opened.
    /// </summary>
    public enum eBoxPartType
    {
        Bottom = 0,
        Top = 1,
        TopOpened = 2,
    }

    /// <summary>
    /// Sent to AppsFlyer as its name.
    /// </summary>
    public enum eSceneType
    {
        ON_SHOP,
    }
    #endregion

    #region 서버
    public enum eServerPick
    {
        Live,
        Dev,
        STAGING,
    }

    public enum eServerAlertType
    {
        NONE,
        ERROR,
        NOTICE,
        UPDATE,
        RESTART,
        MAINTENANCE,
        WORKING,
        INVALIDPACKAGE,
    }

    /// <summary>
    /// The server's daily quest Idx, cast directly to this enum. The all-clear quest is 99 (its
    /// QType is 99 too).
    /// </summary>
    public enum eDQType
    {
        None = 0,
        StageClear = 1,
        BossStageClear = 2,
        QuickClear = 3,
        KillMonster = 4,
        MagicMaster = 5,
        SummonTier1 = 6,
        SummonTier2 = 7,
        SummonTier3 = 8,
        UseHeroSkill = 9,
        UseGold = 10,
        WSCreate = 11,
        WSMerge = 12,
        WSMergeTier3 = 13,
        BuyShopItem = 14,
        PutBoxSlot = 15,
        OpenBox = 16,
        GetCardInBox = 17,
        ClearDeckDefense = 18,
        ClearDeckFly = 19,
        ClearDeckHero = 20,
        ClearDeckLegend = 21,
        ClearDeckMelee = 22,
        ClearDeckRange = 23,
        ClearTier1 = 24,
        ClearTier2 = 25,
        ClearTier3 = 26,
        AllClear = 99,
    }

    /// <summary>
    /// The access reward state the server sends: 1 while rewards are still being earned, 2 once
    /// every reward is received.
    /// </summary>
    public enum eAccessRewardState
    {
        Completed = 1,
        Receive = 2,
    }

    /// <summary>
    /// Arena tier; Dragon is the top tier, 13.
    /// </summary>
    public enum eArenaTier
    {
        Dragon = 13,
    }

    /// <summary>
    /// Dispatch mission State as the server sends it: 0 open, 1 in progress, 2 finished.
    /// </summary>
    public enum DISPATCH_STATE
    {
        START = 1,
        FINISH = 2,
    }

    /// <summary>
    /// Index into UIDispatchDeck._stateColor.
    /// </summary>
    public enum eStartButtonState
    {
        Able,
        Disabled,
        Stop,
    }

    /// <summary>
    /// Read as text-table ids, GetText((int)eText.X). The code shows no id for them; 1 and 4 are
    /// the texts GetText(1) and GetText(4) read elsewhere, so those two stand beside the other
    /// dispatch texts, and the text table holds these texts under the same numbers.
    /// </summary>
    public enum eText
    {
        Txt_DispatchCell_1 = 0,
        Txt_DispatchCell_3 = 1821,
        Txt_DispatchCell_4 = 2,
        DispatchCell_2 = 3,
        DispatchCell_3 = 1822,
        DeckEditInfo = 5,
    }

    public enum eTxtType
    {
    }
    #endregion

    #region 튜토리얼
    public enum eTutorialPass
    {
        ON,
    }

    /// <summary>
    /// First-time-experience steps as MNAppEvent stores them: 13 is sent when the w-stone tutorial
    /// 4-1 starts, 14 when its reward popup closes.
    /// </summary>
    public enum eTutorialStep
    {
        GetReward = 13,
        ClosePopupReward = 14,
    }

    public enum TutorialTargetType
    {
        UI,
    }

    public enum TutorialDescPlace
    {
        NONE,
        TOP,
        CENTER,
        BOTTOM,
    }

    public enum ArrowDirection
    {
        None,
        Down,
    }

    public enum ArrowOrientation
    {
        ToTop,
    }

    public enum MaskType
    {
        Auto,
        Rect,
        Circle,
        RoundRect,
    }
    #endregion

    #region 에피소드
    /// <summary>
    /// Values are the box sprite indices of ResourceLoader.LoadBoxPartSprite: 1, 3 and 9 the star
    /// chests, 2 and 4 the bonus box, 5 to 8 the normal, hard, extreme and master boxes.
    /// UIEpisodeRewardBox reads 5 to 8 as the all-clear rewards.
    /// </summary>
    public enum EpisodeRewardType
    {
        Star1 = 1,
        Bonus = 2,
        Star2 = 3,
        BossClear = 4,
        AllClear1 = 5,
        AllClear2 = 6,
        AllClear3 = 7,
        AllClear4 = 8,
        Star3 = 9,
    }

    public enum RewardState
    {
        None,
        Disable,
        Enable,
        Rewarded,
    }

    public enum LevelBallType
    {
        Normal,
        Bonus,
    }

    public enum LevelBallState
    {
        Lock,
        Opened,
        Cleared,
    }
    #endregion
