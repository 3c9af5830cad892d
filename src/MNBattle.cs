/*
 * Runs one in-game battle as a scene singleton: Awake stores the instance and calls InitSetting,
 * which rebuilds both bases, loads stage data (or arena data in PvP), sizes the map, sets up the
 * UI and calls StarGame. StarGame hands off to StartArenaGame or StartGame2; these queue the
 * opening card draws on DOTween sequences 0.3 s apart and then start the UpdateTime coroutine on
 * MEC Timing under the tag "UpdateTime". Each frame that coroutine advances _curTime and _uiTime,
 * fills draw and hero-skill cooldowns and auto-summons. Outside the arena it also drives timed,
 * wave and elite spawns, all of which reach the pool through CreateChar and CreateChar2. Wave
 * state is shared through waveList, whose front entry is the active wave, and through the -1
 * sentinels on _waveHpTime and _elteTime; End and TestModeEnd stop the loop and return units to
 * the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using MovementEffects;
using JsonFx.Json;

/// <summary>
/// 이건 오직 인게임만 관여한다.
/// </summary>
public class MNBattle : MonoBehaviour
{
    /// <summary>
    /// Signature of the per-frame timer callback; UpdateTime passes the whole seconds left,
    /// converted from int to float.
    /// </summary>
    private delegate void dTimeUiUpdate(float time);

    //Enemy, My 는 전장의 기준이다. 유저가 보고 있는 시점
    public Transform _tsIngameRoot;
    /// <summary>
    /// When true, Awake returns before InitSetting, SetStageData swaps in reward data by stage
    /// index, CreateObjects does nothing, and StartGame2 subscribes the timer listener itself.
    /// </summary>
    public bool TEST_MODE = false;

    /// <summary>
    /// Invoked at the end of every UpdateTime frame. Each AddListener call appends one more
    /// subscription, and a multicast delegate calls a handler once per subscription it holds.
    /// </summary>
    private dTimeUiUpdate onCallBackTimeUiUpdate = null;

    /// <summary>
    /// SetMapSize deactivates every entry and then activates one, either by the stage's map index
    /// or at random when the index is -1.
    /// </summary>
    public GameObject[] _bgList;

    /// <summary>
    /// Live list of enemy-side units, including the enemy base, which EnemyBaseSetting and
    /// BaseSetting add. GetUnitList and GetOpponentUnitData return this same list object, so
    /// callers see later changes.
    /// </summary>
    public List<CharCharacter> _enemyList = new List<CharCharacter>();
    /// <summary>
    /// Live list of my-side units, including my base once MyBaseSetting or BaseSetting has run.
    /// </summary>
    public List<CharCharacter> _myList = new List<CharCharacter>();
    /// <summary>
    /// End and TestModeEnd mark each entry stopped, push it back to the object pool and then clear
    /// the list.
    /// </summary>
    public List<CharCharacter> _projectileList = new List<CharCharacter>();
    public eTeamType _targetTeamType = eTeamType.My;
    /// <summary>
    /// Assigned in Awake; many methods reach state through this static reference rather than this,
    /// so it must be set before InitSetting runs.
    /// </summary>
    public static MNBattle instance;

    /// <summary>
    /// Cleared whenever my base is rebuilt in MyBaseSetting; PigListRemove drops single entries.
    /// </summary>
    public List<CharCharacter> _pigList = new List<CharCharacter>();

    //스폰 지점
    public Transform _enemySpawnPos;
    /// <summary>
    /// MyBaseSetting sets this to the base prefab's "MySpawn" child. CreateChar2 uses only the x of
    /// the spawn points, and only when both are non-null; otherwise units start at x 0.
    /// </summary>
    public Transform _mySpawnPos;

    /// <summary>
    /// MapSetting and MapSettingArena point this at the same new transform as _enemySpawnPos.
    /// </summary>
    public Transform _enemySpawnPos2;

    /// <summary>
    /// 내 기지
    /// </summary>  
    public Transform _myArea;

    /// <summary>
    /// InitSetting seeds this at -10,000,000 and GiveUserUnitRno adds 1000 before returning, so the
    /// first user unit gets -9,999,000.
    /// </summary>
    [HideInInspector]
    private int userUnitRno;

    /// <summary>
    /// InitSetting seeds this at 10,000,000 and GiveEnemyUnitRno subtracts 1000 before returning,
    /// so the first enemy unit gets 9,999,000; the two sequences would only meet at 0 after 10,000
    /// units per side.
    /// </summary>
    [HideInInspector]
    private int enemyUnitRno;

    //적 기지.
    public CharCharacter _enemyBaseChar;
    /// <summary>
    /// Both bases are rebuilt by InitSetting; CreateChar refuses to spawn anything once either is
    /// null or its hp is 0 or less.
    /// </summary>
    public CharCharacter _myBaseChar;

    /// <summary>
    /// Seconds accumulated toward my next card draw in UpdateMyDrawCard; it resets to 0 after each
    /// draw and in DataClear.
    /// </summary>
    public float _myDrawDelay = 0f;
    public float _enemyReadyDelay = -1f;
    /// <summary>
    /// Arena counterpart of _myDrawDelay, advanced by UpdateArenaEnemyDrawCard.
    /// </summary>
    public float _enemyDrawDelay = 0f;
    /// <summary>
    /// Only a fresh start, DataClear(false), resets this; a continue keeps it.
    /// </summary>
    public float _enemySpawnRandDelay = -1;
    /// <summary>
    /// DataClear resets this with the other battle counters.
    /// </summary>
    private float _baseSkillCurTime = 0f;

    /// <summary>
    /// Kept across a continue; only DataClear(false) zeroes this and the enemy counterpart.
    /// </summary>
    public float _addVayneUnitSummonRange = 0f;
    public float _addEnemyVayneUnitSummonRange = 0f;

    /// <summary>
    /// SetStageData overwrites this with the stage's StarTime; UpdateTime subtracts the elapsed
    /// whole seconds of _uiTime from it for the countdown.
    /// </summary>
    public int _stageTime = 180;

    //전체 스테이지 소환시간
    public float _curTime = 0f;
    //UI 에 보여주기 위한시간.
    public float _uiTime = 0f;

    /// <summary>
    /// My hand. UpdateMyDrawCard compares its size with MAX_CARD_COUNT (8) to decide whether the
    /// draw timer keeps running.
    /// </summary>
    [Header("---------나의 손패-----------")]
    public List<CardData> _myCardList = new List<CardData>();

    /// <summary>
    /// Enemy hand, used only by the arena draw timer.
    /// </summary>
    public List<CardData> _enemyCardList = new List<CardData>();
    /// <summary>
    /// Working copy of the stage's timed enemy entries. ResetEnemyList refills it and
    /// UpdateEnemySpawn removes each entry once it has spawned; it is separate from the live unit
    /// list _enemyList.
    /// </summary>
    private List<MapToolEnemyCellData> enemyList = new List<MapToolEnemyCellData>();
    /// <summary>
    /// Waves cloned with GetClone in SetStageData, so removing spawned entries leaves the stage
    /// data intact; index 0 is always the wave being spawned.
    /// </summary>
    private List<MNMapTool.MapToolWaveData> waveList = new List<MNMapTool.MapToolWaveData>();
    
    //카운트.
    public int _enemySummonCnt = 0;
    /// <summary>
    /// DataClear zeroes these spawn counters on every start and continue.
    /// </summary>
    public int _enemySummonAllCnt = 0;
    public int _enemyWaveIdx = 0;
    /// <summary>
    /// StarGame increments this on each Adventure continue and clears it on a fresh start; End
    /// reports it in the stage-end statistics.
    /// </summary>
    public int _continueCnt = 0;

    /// <summary>
    /// Base prefabs are found by matching their name to the eCard's ToString(); index 3 is used
    /// directly for the -99 base in EnemyBaseSetting.
    /// </summary>
    public GameObject[] _heroBasePrefabList;


    /// <summary>
    /// MyBaseSetting resets this to 0 whenever my base is rebuilt.
    /// </summary>
    public float _additiveGettingSoulCount = 0;   // 돼지들이 추가로 얻음

    /// <summary>
    /// Makes the skill-ready sound play once per fill: set when it plays, cleared on any frame
    /// where the skill point is still below the cooldown.
    /// </summary>
    private bool _skillSoundCheck = false;

    /// <summary>
    /// Starts at -0.1 and is advanced only when the stage has a non-zero waveTime; UpdateWaveSpawn
    /// sets it to 0 when a wave finishes, so the next wave waits another full waveTime.
    /// </summary>
    public float _waveTime = -0.1f;
    /// <summary>
    /// Counts down by damage in CheckHpWave; UpdateWaveHp refills it from the stage's waveHp after
    /// an HP-triggered wave has spawned completely.
    /// </summary>
    public int _waveHp = 0;
    /// <summary>
    /// -1 means no HP-triggered wave is active; otherwise it holds the seconds since the trigger,
    /// and UpdateWaveHp spawns wave entries against it.
    /// </summary>
    public float _waveHpTime = -1f;
    /// <summary>
    /// True from a time-based wave's alert until its last entry spawns; while true,
    /// RefreshWaveGauge shows one wave fewer.
    /// </summary>
    private bool _waving = false;
    private bool _enemySkillOn = false;
    /// <summary>
    /// Elite release timer: starts at -0.1, grows in UpdateElteMode, and becomes exactly -1 once
    /// the elite base has been set moving.
    /// </summary>
    public float _elteTime = -0.1f;
    /// <summary>
    /// Holds the elite base's own move speed, saved before EnemyBaseSetting zeroes it, so MoveElte
    /// can restore a fraction of it.
    /// </summary>
    private float _elteMoveSpeed = 0f;
    /// <summary>
    /// Seconds accumulated toward the enemy base's hero skill in UpdateBossMode; it is held at the
    /// cooldown value until the skill actually fires.
    /// </summary>
    public float _enemySkillTime = 0;


    //세이브 데이터 = >스테이지 1 = 추가가 된다.
    public SpecStageReward _stageData;

    //자동소환.
    public float _autoSummonTime;
    /// <summary>
    /// Both auto-summon timers advance every UpdateTime frame; AutoSummon(team) resets the one it
    /// used after summoning.
    /// </summary>
    public float _autoSummonTimeEnemy;

    // ======== 통계 데이터 입니다 ==========
    // 자동전투 여부
    public float _autoModeTime;

    // 온속 시간
    public float _ffModeTime = 0f;

    // =================================

    private int MAX_CARD_COUNT = 8;


    /// <summary>
    /// //v1.1.7 튜토리얼 예외처리
    /// </summary>
    public void DrawTutoAi()
    {
        // Starts the battle loop 1 second later through a DOTween sequence callback, without the
        // opening draws that StartGame2 performs.
        Sequence mySequence = DOTween.Sequence();
        mySequence.InsertCallback(1, () =>
        {
            // 딜레이 후 실행.
            Timing.RunCoroutine(UpdateTime(), "UpdateTime");
        });
    }

    #region [ Summon AI ]

    /// <summary>
    /// Plays two ready cards at random for one side once its timer passes the threshold. For the
    /// enemy side it uses the arena deck, the enemy card row and _autoSummonTimeEnemy. When fewer
    /// than two cards qualify, the timer is not reset, so the check repeats on the next frame.
    /// </summary>
    private void AutoSummon(eTeamType teamType)
    {
        int slotCnt = MNUserData.instance.GetUserDeckData().slotList.Count;
        List<RectTransform> list = CvsBattle.instance._cardListRT;
        float delayTime = _autoSummonTime;
        if (teamType == eTeamType.Enemy)
        {
            slotCnt = MNUserData.instance._arenaUserData._userDeckList.Count;
            list = CvsBattle.instance._cardListEnemyRT;
            delayTime = _autoSummonTimeEnemy;
        }

        // Threshold is 2.25 times the side's draw delay. For example, if GetDrawDelay returns 4
        // and the cooldown attribute is 1, summoning happens once the timer reaches (4 - 1) * 2.25
        // = 6.75 s.
        if (delayTime >= (Util.GetDrawDelay(slotCnt) - StatsAttribute.Card_CoolDown_AttributeLoad()) * 2.25f)
        {
            // 2넘기기
            var cards = new List<UICard>();
            for (int i = 0; i < list.Count; i++)
            {
                // A card qualifies when its cooldown fill is 0 or less, no merge cooldown is
                // running, and MagicCardAiCheck allows it; the check passes every non-magic card.
                var uiCard = list[i].GetComponent<UICard>();
                // 쿨타임 사용 가능 && 매직오브젝트는 AI체크
                if (uiCard._imgCoolTime.fillAmount <= 0 && !uiCard.RunningMegedCoolTime() && MagicCardAiCheck(uiCard._cardData, teamType))
                    cards.Add(uiCard);
            }

            if (cards.Count < 2)            
                return;

            // The integer Random.Range excludes its upper bound, and removing the chosen card
            // keeps the second pick distinct from the first.
            for (int j = 0; j < 2; ++j)
            {
                UICard card = cards[UnityEngine.Random.Range(0, cards.Count)];

                CvsBattle.instance.OnUseCard(card, false, teamType);

                cards.Remove(card);
            }

            if (teamType == eTeamType.Enemy)
                _autoSummonTimeEnemy = 0;
            else
                _autoSummonTime = 0;
        }        
    }

    /// <summary>
    /// Runs when the battle canvas exists with autoMerge on, or in PvP whatever the canvas state.
    /// The enemy side auto-summons only in PvP, while my side auto-summons in every mode that
    /// reaches here.
    /// </summary>
    public void AutoSummon()
    {
        if (CvsBattle.instance != null && CvsBattle.instance.autoMerge || MNUserData.instance.InGameType == eInGameType.PvP)
        {
                // 자동 합성모드            
                if (CvsBattle.instance != null && CvsBattle.instance.autoMerge || MNUserData.instance.InGameType == eInGameType.PvP)
                    CvsBattle.instance.UpdateAutoMerge();

                // 아레나만 적쪽 카드 자동소환            
                if (MNUserData.instance.InGameType == eInGameType.PvP)
                    AutoSummon(eTeamType.Enemy);

 
            // 아레나, 일반모험 적용
            // 나쪽 카드 자동소환               
            AutoSummon(eTeamType.My);            
        }
    }
    #endregion

    
    /// <summary>
    /// 엘리트 모드에서
    /// </summary>
    private void MoveElte()
    {
        // moveSpeed가 없을 경우
        if (_stageData.specStageData.eliteData.moveSpeed == 0)
            _enemyBaseChar._myStats.moveSpeed = _elteMoveSpeed * 0.3f;
        else
            this._enemyBaseChar._myStats.moveSpeed = _stageData.specStageData.eliteData.moveSpeed;

        // Releases the elite base: it clears _stop and switches the animation from Idle to Move.
        // When the stage gives no elite moveSpeed, the speed becomes 30% of the saved value, so a
        // saved 2.0 gives 0.6.
        this._enemyBaseChar._stop = false;
        this._enemyBaseChar.SetAnimation(eState.Idle, false);
        this._enemyBaseChar.SetAnimation(eState.Move, true);
    }

    /// <summary>
    /// In modeIdx 4, while _elteTime is not -1, the timer advances and the middle gauge shows
    /// elapsed over the elite's time; with a time of 30, the gauge reads 0.5 at 15 s.
    /// </summary>
    private void UpdateElteMode()
    {
        if (_stageData.specStageData.modeIdx == 4 && _elteTime != -1)
        {
            //UI 세팅
            CvsBattle.instance._sldMiddleGauge.gameObject.SetActive(true);
            _elteTime += Time.deltaTime;
            CvsBattle.instance._sldMiddleGauge.value = _elteTime / _stageData.specStageData.eliteData.time;

            // At release the gauge is pinned to 1 and the -1 sentinel stops further updates, so
            // MoveElte runs once per release.
            if (_elteTime >= _stageData.specStageData.eliteData.time)
            {
                CvsBattle.instance._sldMiddleGauge.value = 1f;
                _elteTime = -1;
                MoveElte();
            }
        }

        // The elite icon is moved on every call, in every mode, while the canvas exists.
        if (CvsBattle.instance != null)
            CvsBattle.instance.UpdateElteIconMove();
    }
    
    /// <summary>
    /// 영웅들이 데미지 입혔을때 체크하고.
    /// 웨이브 몇번째인지 계산후 .
    /// hp체크 해서
    /// 0 이되면 체력 깎엿으니 다시 400넘겨서 진행.
    /// </summary>
    private void CheckHpWave(int damage)
    {
        // Stages with waveHp 0 have no HP-triggered waves, and nothing happens once every wave has
        // been consumed.
        if (_stageData.specStageData.waveHp == 0)
            return;

        if (this.waveList.Count == 0)
            return;

        // Damage only counts while no HP wave is already spawning; hits during a spawn do not
        // carry over.
        if (_waveHpTime == -1)
            _waveHp -= damage;        

        // Crossing 0 triggers the wave: an alert, then _waveHpTime = 0 lets UpdateWave start
        // UpdateWaveHp. For example, waveHp 400, remaining 30 and a hit of 50 give -20, which
        // triggers the wave and is clamped to 0.
        if (_waveHp <= 0 && _waveHpTime == -1)
        {
            if (CvsBattle.instance != null)
                CvsBattle.instance.OnWaveAleart();

            _waveHpTime = 0;
            _waveHp = 0;
        }
    }

    /// <summary>
    /// Spawns entries of the front wave whose time is at or below the seconds since the HP trigger.
    /// Each spawned entry is removed and i is stepped back so the next entry is not skipped; magic
    /// entries that MagicCardAiCheck refuses stay and are retried next frame.
    /// </summary>
    private void UpdateWaveHp()
    {
        if (_waveHpTime == -1)
            return;

        if (this.waveList.Count == 0)
            return;

        for (int i = 0; i < waveList[0].enemyList.Count; i++)
        {
            MapToolEnemyCellData ecell = waveList[0].enemyList[i];
            // ecell.idx indexes the stage's enemyInfoList, which supplies the level, both ability
            // levels and the card type; the star comes from the wave entry itself.
            MapToolCarLvCellData lvCellData = _stageData.specStageData.enemyInfoList[ecell.idx];

            if (_waveHpTime >= ecell.time)
            {
                var cardData = CreateCardData(ecell.star, lvCellData.lv, lvCellData.abil1, lvCellData.abil2, lvCellData.cardType);
  

                if (MagicCardAiCheck(cardData, eTeamType.Enemy))
                {

                    CreateChar(eTeamType.Enemy, cardData);
                    waveList[0].enemyList.Remove(ecell);
                    i--;
                }
            }

            // Checked after every entry: the wave ends when its list is empty. The sentinel then
            // returns to -1, the wave is dropped from the front, and the HP pool refills for the
            // next wave.
            if (waveList[0].enemyList.Count == 0)
            {
                _waveHpTime = -1;
                waveList.RemoveAt(0);
                _waveHp = (int)_stageData.specStageData.waveHp;

                return;
            }
        }
    }

    /// <summary>
    /// Public entry for damage reports, forwarded unchanged to the HP-wave counter.
    /// </summary>
    public void BeHitDamage(int damage)
    {
        CheckHpWave(damage);
    }

    /// <summary>
    /// 적 데이터 리셋.
    /// </summary>
    private void ResetEnemyList()
    {
        // Restarting _curTime at 0 with a full list makes the timed spawns repeat. UpdateTime
        // calls this whenever _curTime reaches StarTime, so with StarTime 60 an entry at time 10
        // fires again on each cycle, and entries timed at 60 or later never fire.
        _curTime = 0;

        enemyList.Clear();
        for (int i = 0; i < _stageData.specStageData.enemyList.Length; i++)
            enemyList.Add(_stageData.specStageData.enemyList[i]);
    }

    /// <summary>
    /// Resets all wave and elite timers to their starting sentinels, clones the waves and refills
    /// the timed enemy list. In TEST_MODE the given stage layout is attached to the reward entry
    /// with the same index; if there is none, an alert shows and reward 1 is used with that layout.
    /// </summary>
    public void SetStageData(SpecStageReward stageData)
    {
        _waving = false;
        if (TEST_MODE)
        {
            var saveData = stageData.specStageData;
            stageData = MNSpecData.instance.GetStageReward(saveData.idx) ;
            if (stageData == null)
            {
                MNRes.instance.ShowSimpleAlert(string.Format("스펙스테이지 데이터 리워드 시트에 해당 인덱스 추가해주세요."), 1180);
                stageData = MNSpecData.instance.GetStageReward(1);
                stageData.specStageData = saveData;
            }
            else            
                stageData.specStageData = saveData;            
        }

        // The countdown length comes from the reward's StarTime, the same value UpdateTime uses to
        // restart the timed spawns.
        _stageTime = stageData.StarTime;

        waveList.Clear();
        this._stageData = stageData;
        _enemySkillTime = 0;
        // -1 marks no HP wave in progress, and the -0.1 starts let both wave and elite timers
        // begin just below zero.
        _waveHpTime = -1.0f;
        _waveTime = -0.1f;
        _elteTime = -0.1f;
        
        // The HP pool starts full, cast to int.
        _waveHp = (int)_stageData.specStageData.waveHp;

        // 웨이브 데이터 복사
        for (int i = 0; i < _stageData.specStageData.waveDataList.Length; i++)
            waveList.Add(_stageData.specStageData.waveDataList[i].GetClone());

        ResetEnemyList();
    }
   
    /// <summary>
    /// Removes one occurrence of the unit when it is present; absent units are ignored.
    /// </summary>
    public void PigListRemove(CharCharacter charchar)
    {
        if (_pigList.Contains(charchar))
            _pigList.Remove(charchar);
    }

    /// <summary>
    /// 영웅 스킬 테스트
    /// </summary>
    public void UpdateHeroSkillCoolTime()
    {
        // 모험모드 + 글로벌실행중 + 튜토리얼
        if (MNUserData.instance.InGameType == eInGameType.Adventure && instance._stageData.specStageData.idx <= 1 && MNUserData.instance.tutorial_step <= 2 && !instance.TEST_MODE)
            return;

        // Returns before this point on the first adventure stage while tutorial_step is 2 or lower
        // (outside TEST_MODE), and whenever the battle canvas is missing.
        if (CvsBattle.instance == null)
            return;

        // 영웅 스킬 사용부분.
        if (CvsBattle.instance._heroSkillPoint >= MNSpecData.instance._heroSkillCool)
        {
            // Once the point reaches the cooldown it stops growing. The skill tutorial hook runs
            // every such frame, and the ready sound plays only on the first.
            SkillTurorialOn();

            // 사운드
            if (!_skillSoundCheck)
            {
                MGSound.instance.playEff("tws_sfx_ingame_captain_skill_ready");
                _skillSoundCheck = true;
            }

            return;
        }       

        // Points are seconds of scaled game time, so a cooldown of 10 fills after 10 s at normal
        // speed.
        CvsBattle.instance._heroSkillPoint += Time.deltaTime;
        CvsBattle.instance.RefreshHeroSkillPoint();
        _skillSoundCheck = false;
    }

    /// <summary>
    /// Never runs in PvP, and the first-skill tutorial starts only on stages with idx above 1.
    /// </summary>
    private void SkillTurorialOn()
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
            return;

        if (TutorialManager.instance != null)
        {
            // 1-2 스테이지  조건이 안됐을 경우
            if (instance._stageData.specStageData.idx > 1)
            {
                TutorialManager.instance.FirstSkillOn();
            }
        }
    }
    
    /// <summary>
    /// Returns null for any team value other than Enemy or My.
    /// </summary>
    public CharCharacter GetBaseChar(eTeamType teamType)
    {
        if (teamType == eTeamType.Enemy)
            return _enemyBaseChar;
        else if (teamType == eTeamType.My)
            return _myBaseChar;

        return null;
    }

    /// <summary>
    /// Returns the live list itself, or null for any other team value.
    /// </summary>
    public List<CharCharacter> GetUnitList(eTeamType teamType)
    {
        if (teamType == eTeamType.Enemy)
            return _enemyList;
        else if (teamType == eTeamType.My)
            return _myList;

        return null;
    }

    /// <summary>
    /// Maps a side to the opposing side's live unit list and team type; for any other team value
    /// the default result is returned unchanged.
    /// </summary>
    public OpponentUnitData GetOpponentUnitData(eTeamType teamType)
    {
        OpponentUnitData opponentUnitData = default;

        if(teamType == eTeamType.My)
        {
            opponentUnitData._targets = _enemyList;
            opponentUnitData._eTargetTeam = eTeamType.Enemy;
            return opponentUnitData;
        }
        else if(teamType == eTeamType.Enemy)
        {
            opponentUnitData._targets = _myList;
            opponentUnitData._eTargetTeam = eTeamType.My;
            return opponentUnitData;
        }

        return opponentUnitData;
    }
   
    //유닛 컨트롤 인게임 ui 등.. 테스트모드 끝.
    public void TestModeEnd()
    {
        // The loops are stopped first so that no coroutine or tween spawns units while the lists
        // are being emptied.
        StopUpdate();

        for (int i = 0; i < _projectileList.Count; i++)
        {
            _projectileList[i]._stop = true;
            MNObjectPool.Instance.PushToPool(_projectileList[i]._name, _projectileList[i].gameObject);
        }

        // Null slots are skipped, Strongpoint units stay out of the pool, Object units are
        // destroyed, and other units are reset and pooled.
        for (int i = 0; i < _enemyList.Count; i++)
        {
            if (_enemyList[i] == null)
                continue;

            if (_enemyList[i]._myStats.type == eUnitType.Strongpoint)
                continue;
            
            if(_enemyList[i]._myStats.type == eUnitType.Object)
            {
                Destroy(_enemyList[i].gameObject);
                continue;
            }

            _enemyList[i]._stop = true;
            _enemyList[i]._gameEnd = false;
            _enemyList[i].ResetObj(false);

            MNObjectPool.Instance.PushToPool(_enemyList[i]._name, _enemyList[i].gameObject);
        }

        for (int i = 0; i < _myList.Count; i++)
        {
            if (_myList[i] == null)
                continue;

            _myList[i]._stop = true;
            _myList[i]._gameEnd = false;
            _myList[i].ResetObj(false);
            MNObjectPool.Instance.PushToPool(_myList[i]._name, _myList[i].gameObject);            
        }

        // Returns whatever else the pool still has outstanding.
        MNObjectPool.Instance.AllPushObject();

        
        _enemyList.Clear();
        _myList.Clear();
        _projectileList.Clear();

        // Clearing removed the bases from the lists; they are restored to their original hp and
        // re-added so the edit view keeps both bases.
        if(_myBaseChar != null)
        {
            _myBaseChar._myStats.hp = this._myBaseChar._originalBeforeHp;
            _myBaseChar.UpdateHp(true);
            _myList.Add(_myBaseChar);
        }

        if (_enemyBaseChar != null)
        {
            // An x scale of -1 keeps the enemy base facing left.
            this._enemyBaseChar.transform.localScale = new Vector2(-1, this._enemyBaseChar.transform.localScale.y);
            _enemyBaseChar._myStats.hp = this._enemyBaseChar._originalBeforeHp;
            _enemyBaseChar.UpdateHp(true);
            _enemyList.Add(_enemyBaseChar);
        }

        // Back in edit mode, UpdateTime skips the gameplay block but keeps refreshing the elite
        // gauge and the countdown.
        MNMapTool.instance._eTestMode = eTestMode.EditMode;
        Timing.RunCoroutine(UpdateTime(), "UpdateTime");
    }

    public void End()
    {
        // Remaining base hp as a rounded percentage of _beforeHp: hp 250 of 1000 gives 25.
        int mHp = Util.RoundToInt(((float)_myBaseChar._myStats.hp / (float)_myBaseChar._beforeHp) * 100);
        int eHp = Util.RoundToInt(((float)_enemyBaseChar._myStats.hp / (float)_enemyBaseChar._beforeHp) * 100);

        // Stage-end statistics are recorded before the timers are reset.
        MNAppEvent.instance.SetStageEndData(Util.Ceiling(_uiTime, -1), Util.ToInt(_ffModeTime), Util.ToInt(_autoModeTime), _continueCnt, mHp, eHp);

        _curTime = 0;
        _uiTime = 0;

        for (int i = 0; i < _projectileList.Count; i++)
        {
            _projectileList[i]._stop = true;
            MNObjectPool.Instance.PushToPool(_projectileList[i]._name, _projectileList[i].gameObject);
        }

        // Strongpoint units are left where they are; any unit the pool refuses is destroyed
        // instead.
        for (int i = 0; i < _enemyList.Count; i++)
        {
            _enemyList[i]._stop = true;
            _enemyList[i]._gameEnd = false;

            if (_enemyList[i] == null)
                continue;

            if (_enemyList[i]._myStats.type == eUnitType.Strongpoint)
                continue;

            if (!MNObjectPool.Instance.PushToPool(_enemyList[i]._name, _enemyList[i].gameObject))
                Destroy(_enemyList[i].gameObject);
        }

        for (int i = 0; i < _myList.Count; i++)
        {
            _myList[i]._stop = true;
            _myList[i]._gameEnd = false;

            if (_myList[i] == null)
                continue;

            if (_myList[i]._myStats.type == eUnitType.Strongpoint)
                continue;

            if (!MNObjectPool.Instance.PushToPool(_myList[i]._name, _myList[i].gameObject))
                Destroy(_myList[i].gameObject);
        }

        // After pooling, all three lists are cleared, bases included, and the time scale returns
        // to normal speed.
        MNObjectPool.Instance.AllPushObject();

        _enemyList.Clear();
        _myList.Clear();
        _projectileList.Clear();

        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Resets the draw, spawn and skill counters on every start. The hands, summon range bonuses
    /// and the spawn random delay are reset only when gameContinue is false, so a continue keeps
    /// the current hands.
    /// </summary>
    public void DataClear(bool gameContinue)
    {
        _enemyDrawDelay = 0f;
        _myDrawDelay = 0f;
        _enemyReadyDelay = -1f;
        _curTime = 0;
        _uiTime = 0;
        _enemySummonCnt = 0;
        _enemySummonAllCnt = 0;
        _enemyWaveIdx = 0;
        _baseSkillCurTime = 0;
        _skillSoundCheck = false;

        if (!gameContinue)
        {
            _addVayneUnitSummonRange = 0;
            _addEnemyVayneUnitSummonRange = 0;
            _enemySpawnRandDelay = -1;

            _myCardList.Clear();
            _enemyCardList.Clear();
        }

    }

    /// <summary>
    /// Refreshes the hero skill point display when the battle canvas exists.
    /// </summary>
    private void UpdateHeroSkillCool()
    {
        if (CvsBattle.instance != null)
            CvsBattle.instance.RefreshHeroSkillPoint();
    }

    /// <summary>
    /// CvsBattle.instance must exist here: a delegate cannot be bound to an instance method through
    /// a null reference.
    /// </summary>
    public void AddListener()
    {
        //event 추가
        onCallBackTimeUiUpdate += CvsBattle.instance.OnTimeUiUpdate;
    }

    /// <summary>
    /// On stage 1 at tutorial step 1 this loads tutorial (1, 0) and hides and locks the close,
    /// speed and auto buttons; with a TutorialManager present it always ends the guide and applies
    /// the card and skill locks.
    /// </summary>
    public void SetTutorial()
    {
        if (TutorialManager.instance != null)
        {
            // 인게임 튜토리얼 세팅
            if (_stageData.specStageData.idx == 1 && MNUserData.instance.tutorial_step == 1)
            {
                TutorialManager.instance.LoadTutorial(1, 0);

                // 튜토리얼 버튼체크
                TutoBtnFalse(false);
            }

            TutorialManager.instance.EndGuide();

            SetTutorialLock();
        }
    }

    public void SetTutorialLock()
    {
        // 1-1,2 스테이지인지 + 튜토리얼 단계가 5단계보다 낮을 경우  (소환수 튜토리얼때만 사용하도록)
        if (instance._stageData.specStageData.idx <= 2 && MNUserData.instance.tutorial_step < 5)
        {
            // The loop covers every element except the last, while index 3 is toggled on its own,
            // so with four images indices 0-2 and 3 always end up in opposite states. Stages with
            // idx 2 or lower at tutorial_step below 5 hide 0-2 and show 3.
            for (int i = 0; i < CvsBattle.instance._goTutoWilCardImg.Length - 1; i++)
                CvsBattle.instance._goTutoWilCardImg[i].SetActive(false);

            CvsBattle.instance._goTutoWilCardImg[3].SetActive(true);
        }
        else
        {
            for (int i = 0; i < CvsBattle.instance._goTutoWilCardImg.Length - 1; i++)
                CvsBattle.instance._goTutoWilCardImg[i].SetActive(true);

            CvsBattle.instance._goTutoWilCardImg[3].SetActive(false);
        }

        // 1-3  미만 && 튜토리얼 단계가 2번까지일때
        if (instance._stageData.specStageData.idx <= 1 && MNUserData.instance.tutorial_step <= 2)
        {
            // Skill images 0 and 1 are also kept in opposite states, with image 1 shown only on
            // stage idx 1 or lower at tutorial_step 2 or lower.
            CvsBattle.instance._goTutoSkillImg[0].SetActive(false);
            CvsBattle.instance._goTutoSkillImg[1].SetActive(true);
        }
        else
        {
            CvsBattle.instance._goTutoSkillImg[0].SetActive(true);
            CvsBattle.instance._goTutoSkillImg[1].SetActive(false);
        }
    }

    /// <summary>
    /// In PvP the speed button is always shown and the auto button always hidden, whatever the
    /// argument; in other modes both follow the argument.
    /// </summary>
    public void AutoSpeedBtnActive(bool active)
    {
        CvsBattle.instance._btnGameSpeed.gameObject.SetActive(active);

        if (MNUserData.instance.InGameType == eInGameType.PvP) {
            CvsBattle.instance._btnGameSpeed.gameObject.SetActive(true);
            CvsBattle.instance._btnAuto.gameObject.SetActive(false);
        }
        else
            CvsBattle.instance._btnAuto.gameObject.SetActive(active);
    }

    /// <summary>
    /// Sets the close, speed and auto buttons' interactable state and visibility together to IsOn;
    /// false hides and locks all three, true restores them.
    /// </summary>
    public void TutoBtnFalse(bool IsOn)
    {
        CvsBattle.instance._btnClose.interactable = IsOn;
        CvsBattle.instance._btnGameSpeed.interactable = IsOn;
        CvsBattle.instance._btnAuto.interactable = IsOn;

        CvsBattle.instance._btnClose.gameObject.SetActive(IsOn);
        CvsBattle.instance._btnGameSpeed.gameObject.SetActive(IsOn);
        CvsBattle.instance._btnAuto.gameObject.SetActive(IsOn);
    }

    /// <summary>
    /// Destroys the previous bases (Unity destroys them at the end of the frame) and empties both
    /// unit lists before InitSetting builds new ones.
    /// </summary>
    void ResetBase()
    {
        if(instance._myBaseChar != null)
            Destroy(instance._myBaseChar.gameObject);
        if(instance._enemyBaseChar != null)
            Destroy(instance._enemyBaseChar.gameObject);
        
        instance._myList.Clear();
        instance._enemyList.Clear();
    }

    /// <summary>
    /// KillAll with true completes tweens before killing them, except those with the excluded ids.
    /// Unity coroutines on this component and MEC coroutines, including the "UpdateTime" loop, are
    /// stopped as well.
    /// </summary>
    public void StopUpdate()
    {
        DOTween.KillAll(true, GlobalNew.TWEEN_DO_NOT_KILL, CvsDeck.ID_DECK_TWEEN);
        StopAllCoroutines();
        Timing.KillCoroutines();
        DOTween.Kill("SummonAI");
        DOTween.Kill("UseHeroSkillAI");
        Timing.KillCoroutines("UpdateTime");
        StopCoroutine("UpdateLogic");
        StopCoroutine("UpdateLogic2");
    }

    /// <summary>
    /// Decrements first and returns the new value.
    /// </summary>
    public int GiveEnemyUnitRno()
    {
        return enemyUnitRno-=1000;
    }

    /// <summary>
    /// Increments first and returns the new value.
    /// </summary>
    public int GiveUserUnitRno()
    {
        return userUnitRno+=1000;
    }

    /// <summary>
    /// The timer runs while the hand holds fewer than 8 cards, or holds 8 and the cooldown image is
    /// not yet empty. Once the hand is full and the fill reaches 0, the timer waits until a card
    /// leaves the hand.
    /// </summary>
    public void UpdateMyDrawCard()
    {        
        if(_myCardList.Count == MAX_CARD_COUNT && CvsBattle.instance._imgCoolTime.fillAmount != 0f || _myCardList.Count< MAX_CARD_COUNT)
        {
            // When the cooldown image is missing, the method returns before the timer is touched.
            if (CvsBattle.instance._imgCoolTime == null)
                return;

            float dt = Time.deltaTime;
            _myDrawDelay += dt;

            // The delay depends on the number of deck slots, reduced by the card cooldown
            // attribute.
            float drawDeley = Util.GetDrawDelay(MNUserData.instance.GetUserDeckData().slotList.Count) - StatsAttribute.Card_CoolDown_AttributeLoad();

            // The fill counts down from 1: with a delay of 3 s and 1.5 s elapsed, it shows 0.5.
            CvsBattle.instance._imgCoolTime.fillAmount = 1f - _myDrawDelay / drawDeley;

            // On reaching the delay, the fill is zeroed, the timer restarts and one card is drawn
            // for my side.
            if (_myDrawDelay >= drawDeley)
            {
                CvsBattle.instance._imgCoolTime.fillAmount = 0f;
                _myDrawDelay = 0;
                CvsBattle.instance.OnDrawCard(false, false, false, eCard.None);
            }
        }
    }

    //실시간 소환.
    public void UpdateArenaEnemyDrawCard()
    {
        // Arena enemy draw timer, following the same rules as UpdateMyDrawCard but with the arena
        // deck size and the enemy next-card cooldown image.
        if (_enemyCardList.Count == MAX_CARD_COUNT && CvsBattle.instance._nextCardEnemy._imgCoolTime.fillAmount != 0f || _enemyCardList.Count < MAX_CARD_COUNT)
        {
            float dt = Time.deltaTime;
            _enemyDrawDelay += dt;

            float drawDeley = Util.GetDrawDelay(MNUserData.instance._arenaUserData._userDeckList.Count) - StatsAttribute.Card_CoolDown_AttributeLoad();

            CvsBattle.instance._nextCardEnemy._imgCoolTime.fillAmount = 1 - _enemyDrawDelay / drawDeley;

            if(_enemyDrawDelay >= drawDeley)
            {
                CvsBattle.instance._nextCardEnemy._imgCoolTime.fillAmount = 0f;
                _enemyDrawDelay = 0;
                // The extra arguments draw one card into the enemy hand.
                CvsBattle.instance.OnDrawCard(false, false, false, eCard.None, 1, eTeamType.Enemy);
            }
        }
    }

    /// <summary>
    /// Runs in modeIdx 2 when the enemy base and the canvas exist, and in every PvP frame. The
    /// cooldown is the enemy hero's SkPer3 minus the boss cooldown attribute: 20 minus 2 gives 18
    /// s, and the gauge reads 0.5 at 9 s.
    /// </summary>
    private void UpdateBossMode()
    {        
        if (_stageData.specStageData.modeIdx == 2 && this._enemyBaseChar != null && CvsBattle.instance != null || MNUserData.instance.InGameType == eInGameType.PvP)
        {
            float coolTime = Util.GetStrongToHeroData(_enemyBaseChar._eCard).SkPer3 - StatsAttribute.Boss_CoolDown_AttributeLoad();
            float gauge = _enemySkillTime / coolTime;
            // The gauge is clamped so the display never passes full.
            if (gauge > 1f)
                gauge = 1f;

            if(MNUserData.instance.InGameType == eInGameType.PvP)
                CvsBattle.instance._imgArenaEnemyHeroSkill.fillAmount = gauge;
            else
                CvsBattle.instance._sldEnemyGauge.value = gauge;

            _enemySkillTime += Time.deltaTime;

            // At the cooldown the timer is held at its maximum and resets only when OnHeroSkill
            // reports success, so a refused skill is retried every frame.
            if (_enemySkillTime >= coolTime)
            {
                _enemySkillTime = coolTime;

                if (_enemyBaseChar.OnHeroSkill())
                    _enemySkillTime = 0;
            }
        }
    }

    /// <summary>
    /// 웨이브 업데이트
    /// </summary>
    private void UpdateWave()
    {
        // The HP-wave spawn clock only runs after CheckHpWave has triggered a wave.
        if (_waveHpTime != -1)
        {
            _waveHpTime += Time.deltaTime;
            UpdateWaveHp();
        }

        // Time-based waves exist only when the stage's waveTime is non-zero.
        if (_stageData.specStageData.waveTime != 0)
        {
            _waveTime += Time.deltaTime;
            UpdateWaveSpawn();
        }
    } 

    /// <summary>
    /// On stage 1 at tutorial step 1, a detected merge loads tutorial (1, 4).
    /// </summary>
    public void UpdateCheckTutorial()
    {
        // 1스테이지이고 튜토리얼 1단계일때
        if (instance._stageData.specStageData.idx == 1 && TutorialManager.instance != null && MNUserData.instance.tutorial_step == 1)
        {
            if (TutorialManager.instance.IsCheckMerge())
            {
                TutorialManager.instance.LoadTutorial(1, 4);
            }
        }
    }
    
    /// <summary>
    /// MEC coroutine that runs once per frame until it is killed by tag or by StopUpdate. In PvP,
    /// once _curTime reaches PVP_TIME while the battle has not ended, the base with the higher hp
    /// percentage wins; on a tie, GameEnd is called on my base.
    /// </summary>
    private IEnumerator<float> UpdateTime()
    {        
        while (true)
        {
            if (MNUserData.instance.InGameType == eInGameType.PvP && _curTime >= GameUtils.PVP_TIME &&
                MNUserData.instance._battleEnd == false)
            {
                // 아레나: 타임오버 시, 기지 체력이 더 높은 쪽이 승리
                if (_myBaseChar.GetHpPercent()> _enemyBaseChar.GetHpPercent())
                    _enemyBaseChar.GameEnd(true, false, false);                                
                else
                    _myBaseChar.GameEnd(true, false, false);
            }
            
            /// 맵 툴 또는 기본 모드에서 사용된다. instance._stageData
            if (!(MNMapTool.instance != null && MNMapTool.instance._eTestMode == eTestMode.EditMode) || MNMapTool.instance == null)
            {
               // 튜토리얼 확인
               UpdateCheckTutorial();

                //나.
                UpdateMyDrawCard();
                
                // The gameplay block runs unless the map tool exists in edit mode. In the arena it
                // also advances the enemy hand's draw timer every frame.
                if (MNUserData.instance.InGameType == eInGameType.PvP)
                    UpdateArenaEnemyDrawCard();
   
                UpdateHeroSkillCoolTime();

                // 자동합성일때 통계데이터 확인
                if (_myBaseChar != null && CvsBattle.instance != null && CvsBattle.instance.autoMerge)
                {
                    // With autoMerge on, the statistic time grows and the hero skill button is
                    // pressed every frame.
                    _autoModeTime += Time.deltaTime;
                    CvsBattle.instance.OnClickHeroSkill();
                }

                // Time spent with _gameSpeed equal to 1 is counted as a statistic.
                if (_myBaseChar != null && CvsBattle.instance != null && CvsBattle.instance._gameSpeed == 1)
                    _ffModeTime += Time.deltaTime;

                //적
                if (MNUserData.instance.InGameType != eInGameType.PvP && _curTime >= _stageData.StarTime)
                    ResetEnemyList();

                // Both auto-summon timers always advance; AutoSummon decides whether either is
                // used.
                _autoSummonTime += Time.deltaTime;
                _autoSummonTimeEnemy += Time.deltaTime;
                AutoSummon();
                
                // The clocks advance after the restart check and before the spawn checks, so an
                // entry timed at t spawns on the first frame whose accumulated time reaches t.
                _uiTime += Time.deltaTime;
                _curTime += Time.deltaTime;

                // Gauges, elite release, waves and timed spawns belong to stages only and are
                // skipped in PvP.
                if (MNUserData.instance.InGameType != eInGameType.PvP)
                {
                    RefreshWaveGauge(); // 갯수 표시.
                    UpdateElteMode();
                    UpdateWave();
                    UpdateEnemySpawn();
                }

                // Also drives the arena enemy's hero skill gauge.
                UpdateBossMode();
            }

            // Runs even in map tool edit mode.
            if (CvsBattle.instance != null)
                CvsBattle.instance.RefreshElteGauge();

            // Seconds left are the stage time minus whole elapsed seconds: 180 - trunc(12.7) =
            // 168. The callback is skipped only when the result is exactly -1; other negative
            // values are passed on.
            int leftTime = _stageTime - (int)System.Math.Truncate(_uiTime);
            if (leftTime != -1 && onCallBackTimeUiUpdate != null)
            {
                onCallBackTimeUiUpdate(leftTime);
            }
         
            // Yielding Timing.DeltaTime resumes the loop on the next frame.
            yield return Timing.DeltaTime;
        }
    }

    /// <summary>
    ///  웨이브 소환
    /// </summary>
    private void UpdateWaveSpawn()
    {
        // Returns when no waves are left, or when the front wave has no entries.
        if (waveList.Count == 0 || waveList[0].enemyList.Count == 0 )
            return;

        // 웨이브 시작
        if (_stageData.specStageData.waveTime != 0 && _waveTime >= _stageData.specStageData.waveTime)
        {
            // 웨이브 알람
            if (!_waving && CvsBattle.instance != null)
            {
                // The alert fires once per wave, at its first spawning frame.
                CvsBattle.instance.OnWaveAleart();
                _waving = true;
            }

            for (int i = 0; i < waveList[0].enemyList.Count; i++)
            {
                MapToolEnemyCellData ecell = waveList[0].enemyList[i];
                
                MapToolCarLvCellData lvCellData = _stageData.specStageData.enemyInfoList[ecell.idx];

                // Entry times are measured from the wave start: with waveTime 20, an entry with
                // time 3 spawns once _waveTime reaches 23. Spawned entries are removed with i
                // stepped back; refused magic entries stay for later frames.
                if (_waveTime - _stageData.specStageData.waveTime >= ecell.time)
                {
                    var cardData = CreateCardData(ecell.star, lvCellData.lv, lvCellData.abil1, lvCellData.abil2, lvCellData.cardType);
           

                    if (MagicCardAiCheck(cardData, eTeamType.Enemy))
                    {
                        CreateChar(eTeamType.Enemy, cardData);
                        waveList[0].enemyList.Remove(ecell);
                        i--;
                    }
                }

                // 웨이브 종료
                if (waveList[0].enemyList.Count == 0)          
                {
                    // Restarting _waveTime at 0 makes the next wave start another full waveTime
                    // after this one ends.
                    _waving = false;
                    _waveTime = 0;

                    waveList.RemoveAt(0);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 적 스폰
    /// </summary>
    private void UpdateEnemySpawn()
    {
        // Scans the remaining timed entries every frame and spawns each entry whose time _curTime
        // has reached, removing it with i stepped back. A refused magic entry stays in the list
        // and is checked again on later frames.
        for (int i = 0; i < enemyList.Count; i++)
        {
            MapToolEnemyCellData ecell = enemyList[i];
            
            // Entries index enemyInfoList through ecell.idx for the level, abilities and card
            // type.
            MapToolCarLvCellData lvCellData = _stageData.specStageData.enemyInfoList[ecell.idx];
            if (_curTime >= ecell.time)
            {

                var cardData = CreateCardData(ecell.star, lvCellData.lv, lvCellData.abil1, lvCellData.abil2, lvCellData.cardType);

                if (MagicCardAiCheck(cardData, eTeamType.Enemy))
                {
                    CreateChar(eTeamType.Enemy, cardData);
                    enemyList.Remove(ecell);
                    i--;
                }

            }
        }
    }

    /// <summary>
    /// Builds a 1-star card from the card's base data and spawns one enemy-side unit at pos through
    /// CreateChar2 at once. This skips the base checks and the split count, and returns the unit so
    /// CreateObjects can set its stats.
    /// </summary>
    public CharCharacter CreateObject(CardBasic cardBasic, Vector3 pos)
    {
        var cardData = new CardData();
        cardData._star = 1;
        cardData._eCard = cardBasic.eCard;
        cardData._type = cardBasic.type;

        return CreateChar2(eTeamType.Enemy, cardData, pos);
    }

    /// <summary>
    /// With units being drag-selected, the position is replaced. If the base x plus the summon
    /// range reaches _rangeSummonPos.x, the first dragged unit's position is used; otherwise the
    /// point is held at the range limit with y -0.01. For example, base -10, range 6 and limit -5
    /// give -4 ≥ -5, so the dragged position is used.
    /// </summary>
    public void CreateCharMy(eTeamType teamType, CardData cardData, Vector3 pos = default, bool draging = false)
    {
        if(CvsBattle.instance._dragSelectChar.Count != 0)
        {
            if(_myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) >= CvsBattle.instance._rangeSummonPos.x)
                pos = CvsBattle.instance._dragSelectChar[0]._transform.position;
            else
                pos = new Vector2(_myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData), -0.01f);
        }

        CreateChar(teamType, cardData, pos, draging);
    }

    /// <summary>
    /// Builds the card with CreateCardData and spawns it on the enemy side through CreateChar's
    /// checks.
    /// </summary>
    public void CreateStageEnemy(int starLv, int lv, int abilityLv1, int abilityLv2, eCard selectCard = eCard.None, Vector3 pos = default)
    {
        CreateChar(eTeamType.Enemy, CreateCardData(starLv, lv, abilityLv1, abilityLv2, selectCard, pos));
    }

    /// <summary>
    /// Only the card type comes from the spec data; the star, level and both ability levels are
    /// taken from the arguments.
    /// </summary>
    public CardData CreateCardData(int starLv, int lv, int abilityLv1, int abilityLv2, eCard selectCard = eCard.None, Vector3 pos = default)
    {
        var cardData = new CardData();
        cardData._eCard = selectCard;

        CardBasic cardInfo = MNSpecData.instance.GetCardData(cardData._eCard);
        cardData._type = cardInfo.type;
        cardData._star = starLv;

        cardData._lv = lv;

        cardData._userAbilityLevel1 = abilityLv1;
        cardData._userAbilityLevel2 = abilityLv2;

        return cardData;
    }

    /// <summary>
    /// 카드 데이터로 유닛을 소환한다. 추가 소환수만큼 시간차를 두고 생성.
    /// </summary>
    private void CreateChar(eTeamType teamType, CardData cardData, Vector3 pos = default, bool draging = false)
    {
        // 베이스 파괴됐을때 소환이 남는 것 방지
        if (instance == null || instance._myBaseChar == null || instance._myBaseChar._myStats.hp <= 0 ||
            instance._enemyBaseChar == null || instance._enemyBaseChar._myStats.hp <= 0)
            return;

        // 승패 결정났을때 소환 안되게 수정.
        if (CvsResult.instance != null && CvsResult.instance.gameObject.activeSelf)
            return;

        // Execution reaches here only when both bases exist with hp above 0 and the result screen
        // is not showing. The spec lookup supplies the unit type, which makes magic cards spawn
        // once.
        CardBasic cardData2 = MNSpecData.instance.GetCardData(cardData._eCard);
        int splitCount = 0;

        // For my side the split count uses the ability levels stored for the owned card; for the
        // enemy side it uses the levels carried in cardData.
        if (teamType == eTeamType.My)
        {
            UserCardData userCardData = MNUserData.instance.GetUserCardData((int)cardData._eCard);
            splitCount = Util.GetAdditiveSummonCount(cardData._eCard, cardData._star, userCardData.ability_lv1, userCardData.ability_lv2);
            
            SetMyDragTutorial();
        }
        else
        {
            splitCount = Util.GetAdditiveSummonCount(cardData._eCard, cardData._star, cardData._userAbilityLevel1, cardData._userAbilityLevel2);

            SetEnemySummonTutorial();
        }

        // v1.1.8 매직오브젝트는 한개만 생성 예외처리
        if (cardData2.type == eUnitType.Magic)
            splitCount = 1;

        // Without a drag, one unit per split is scheduled 0.35 s apart: a split of 3 spawns at 0,
        // 0.35 and 0.70 s, and a split of 0 spawns nothing. A drag always spawns exactly one unit
        // at once. The delayed spawns do not repeat the base checks above.
        if (!draging)
        {
            for (int i = 0; i < splitCount; ++i)
            {
                Sequence mySequence = DOTween.Sequence();
                mySequence.InsertCallback(i * 0.35f, () =>
                {
                    CreateChar2(teamType, cardData, pos, draging);
                });
            }
        }
        else
            CreateChar2(teamType, cardData, pos, draging);
    }

    /// <summary>
    /// 내 유닛이 소환될때 튜토리얼 체크
    /// </summary>
    public void SetMyDragTutorial()
    {
        // On stage 1 at tutorial step 1 each of my summons loads tutorial (1, 2) while the
        // tutorial count is 2 or lower, and (1, 5) after that.
        if (instance._stageData.specStageData.idx == 1 && TutorialManager.instance != null && MNUserData.instance.tutorial_step == 1)
        {
            // 하나 더 뽑기 튜토리얼
            if (TutorialManager.instance.count <= 2)
                TutorialManager.instance.LoadTutorial(1, 2);
            else // 소환수 튜토리얼
                TutorialManager.instance.LoadTutorial(1, 5);
        }
    }

    /// <summary>
    /// 속박마법 튜토리얼 체크
    /// </summary>
    public void SetEnemySummonTutorial()
    {
        // On stage 1 at tutorial step 1, an enemy summon loads tutorial (1, 3) when the enemy list
        // already holds at least one unit.
        if (instance._stageData.specStageData.idx == 1 && TutorialManager.instance != null && _enemyList.Count > 0 && MNUserData.instance.tutorial_step == 1)        
            TutorialManager.instance.LoadTutorial(1, 3);        
    }

    /// <summary>
    /// Takes a unit from the pool by the card's enum name, sets its star, team, serial number and
    /// level, positions it and initialises it unless it is being dragged. It returns the unit with
    /// its summon count recorded.
    /// </summary>
    private CharCharacter CreateChar2(eTeamType teamType, CardData cardData, Vector3 pos = default, bool draging = false)
    {
        float randY = 0.0f;
        Transform trObj = MNObjectPool.Instance.PopFromPool(cardData._eCard.ToString()).transform;

        CharCharacter _loadedChar = trObj.GetComponent<CharCharacter>();
        CardBasic cardInfo = MNSpecData.instance.GetCardData(cardData._eCard);
        // The summon range is read once and used both to choose magic placement and to detect
        // zero-range magic.
        float detectRange = Util.GetSummonRange(teamType, cardData);

        _loadedChar._myStats.star = cardData._star;

        // Z-order Setting
        randY = Util.GetUnitPosY(_loadedChar) + UnityEngine.Random.Range(0.1f, 0.2f);
        // randY is the unit's base y plus a random 0.1-0.2. The sorting order is randY * 1000
        // truncated, so 2.153 gives 2153; flying units first subtract FLY_UNIT_POS_Y and use the
        // FlyUnit layer.
        if (_loadedChar._spineMesh != null)
        {
            if (_loadedChar.GetCardData().summonPos == eSummonPos.Flying)
            {
                _loadedChar._spineMesh.sortingLayerName = "FlyUnit";
                randY -= GlobalNew.FLY_UNIT_POS_Y;
            }
            else            
                _loadedChar._spineMesh.sortingLayerName = "Unit";            
               
            _loadedChar._spineMesh.sortingOrder = (int)(randY * 1000);
        }

        // A unit being dragged stays stopped and is added to the drag selection instead of being
        // initialised.
        _loadedChar._stop = draging;
        //v1.1.8
        _loadedChar.SetTeamType(teamType);

        // Serial numbers come from separate counters, so enemy and user units never share one
        // within 10,000 units per side.
        _loadedChar._rNo = teamType == eTeamType.Enemy ? this.GiveEnemyUnitRno() : this.GiveUserUnitRno();
        _loadedChar._myStats.lv = cardData._lv;
     

        // Units appear at their side's spawn x, or at x 0 when either spawn point is missing.
        float posx = 0;
        //#현 위치에서 YPos-랜덤 값과 함께 -3(Z축) 위치에 생성//#
        if (_enemySpawnPos != null && _mySpawnPos != null)
        {
            posx = teamType == eTeamType.Enemy ? _enemySpawnPos.position.x : _mySpawnPos.position.x;        
        }

        //매직 오브젝트 일때 예외처리
        if (cardInfo.type == eUnitType.Magic && CvsBattle.instance != null && detectRange != 0 && pos == Vector3.zero &&
            (teamType == eTeamType.My && CvsBattle.instance.autoMerge && CvsBattle.instance._dragSelectChar.Count == 0 || teamType == eTeamType.Enemy))
        {
            // Placed by MagicPosAi when the card is magic with a non-zero range and no position
            // was given, for an enemy caster, or for my side with autoMerge on and nothing being
            // dragged; the drag selection is then cleared.
            MagicPosAi(cardData, trObj, teamType, randY);
            CvsBattle.instance.ClearSelectDraging();
        }
        //v1.1.8
        else if (cardData._type == eUnitType.Object)        
            trObj.position = new Vector3(pos.x, -2.04f, pos.z);        
        else
        {
            // -0.01f = 클릭 소환
            // Vector3.zero = 그외 소환
            if (pos == Vector3.zero)
                trObj.position = new Vector3(posx, -randY, -3);
            else if (detectRange == 0 && cardInfo.type == eUnitType.Magic)
                trObj.position = new Vector3(posx, -randY, -3);
            else
                //카드 드래그 swipe 소환
                trObj.position = new Vector3(pos.x, -randY, -3);
        }

        // Objects use the given x at y -2.04. A zero position or zero-range magic uses the spawn
        // x, and any other position keeps the dragged x; all of these except objects use depth -3.
        if (!draging)
            _loadedChar.Init();
        else
            CvsBattle.instance._dragSelectChar.Add(_loadedChar);
        
        // The unit records the same additive summon count that CreateChar used to split the spawn.
        if(teamType == eTeamType.My)
        {
            UserCardData userCardData = MNUserData.instance.GetUserCardData((int)cardData._eCard);
            _loadedChar._myStats.summonCount = Util.GetAdditiveSummonCount(cardData._eCard, cardData._star, userCardData.ability_lv1, userCardData.ability_lv2);
        }
        else
            _loadedChar._myStats.summonCount = Util.GetAdditiveSummonCount(cardData._eCard, cardData._star, cardData._userAbilityLevel1, cardData._userAbilityLevel2);

        return _loadedChar;
    }

    /// <summary>
    /// 매직 오브젝트가 소환될때 AI
    /// </summary>
    public void MagicPosAi(CardData cardData, Transform objTs, eTeamType teamType, float randY)
    {
        // 버프 마법이면 가장 뒤에가 영웅인곳
        if (Util.IsBuffMagic(cardData._eCard))
        {
            // Buff magic targets the caster's own units, using the first non-object unit within
            // range of the caster's base. For my side that means x < base x + range, so base -10
            // and range 5 accept x < -5; for the enemy side, x > base x - range.
            List<CharCharacter> units = GetUnitList(teamType);
            CharCharacter _forwardUnit = null;

            if (teamType == eTeamType.Enemy)
                _forwardUnit = units.Find(x => this._enemyBaseChar._transform.position.x - Util.GetSummonRange(teamType, cardData) < x._transform.position.x && x._myStats.type != eUnitType.Object);
            else
                _forwardUnit = units.Find(x => this._myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) > x._transform.position.x && x._myStats.type != eUnitType.Object);                        

            // 영웅이 범위안에 없을 경우
            if (_forwardUnit == null)
            {
                // When no unit satisfies the range test, objTs.position is not changed by this
                // method.
                for (int i = 0; i < units.Count; i++)
                {
                    if (teamType == eTeamType.My && _myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) > units[i]._transform.position.x &&
                        units[i]._myStats.type != eUnitType.Object)
                    {
                        objTs.position = new Vector3(units[i]._transform.position.x, -randY, -3);
                        break;
                    }
                    else if (teamType == eTeamType.Enemy && _enemyBaseChar._transform.position.x - Util.GetSummonRange(teamType, cardData) < units[i]._transform.position.x &&
                        units[i]._myStats.type != eUnitType.Object)
                    {
                        objTs.position = new Vector3(units[i]._transform.position.x, -randY, -3);
                        break;
                    }
                }
                return;
            }
            else
            {
                objTs.position = new Vector3(_forwardUnit._transform.position.x, -randY, -3);
            }
        }
        else
        {
            // Other magic searches the opposing side's list, but the range is still measured from
            // the caster's own base; the first qualifying unit in list order is used, not the
            // nearest one.
            eTeamType _otherTeamType = teamType == eTeamType.My ? eTeamType.Enemy : eTeamType.My;
            List<CharCharacter > units = GetUnitList(_otherTeamType);

            for (int i = 0; i < units.Count; i++)
            {
                if (teamType == eTeamType.My && _myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) > units[i]._transform.position.x &&
                            units[i]._myStats.type != eUnitType.Object)
                {
                    objTs.position = new Vector3(units[i]._transform.position.x, -randY, -3);
                    break;
                }
                else if (teamType == eTeamType.Enemy && _enemyBaseChar._transform.position.x - Util.GetSummonRange(teamType, cardData) < units[i]._transform.position.x &&
                    units[i]._myStats.type != eUnitType.Object)
                {
                    objTs.position = new Vector3(units[i]._transform.position.x, -randY, -3);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 체크될 마법카드인지 확인
    /// </summary>
    /// <param name="cardData"></param>
    /// <param name="teamType"></param>
    /// <returns></returns>
    public bool MagicCardAiCheck(CardData cardData, eTeamType teamType)
    {
        // Returns true for every non-magic card and for magic with zero summon range. Otherwise
        // non-buff magic needs the forward unit from Util.GetForwardUnit to be neither Strongpoint
        // nor Object and within range of the caster's base: base -10, range 4 and a forward unit
        // at -7 pass, since -6 > -7.
        if (cardData._type == eUnitType.Magic && Util.GetSummonRange(teamType, cardData) != 0)
        {
            List<CharCharacter> units = GetUnitList(teamType);
            CharCharacter _forwardUnit = Util.GetForwardUnit(teamType);

            if (teamType == eTeamType.My && _forwardUnit != null && _forwardUnit._myStats.type != eUnitType.Strongpoint &&
                !Util.IsBuffMagic(cardData._eCard) && _myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) > _forwardUnit._transform.position.x &&
                _forwardUnit._myStats.type != eUnitType.Object)
            {
                return true;
            }
            else if (teamType == eTeamType.Enemy && _forwardUnit != null && _forwardUnit._myStats.type != eUnitType.Strongpoint &&
                !Util.IsBuffMagic(cardData._eCard) && _enemyBaseChar._transform.position.x - Util.GetSummonRange(teamType, cardData) < _forwardUnit._transform.position.x &&
                _forwardUnit._myStats.type != eUnitType.Object)
            {
                return true;
            }
            // 버프마법인데 유닛/몬스터가 3개 이상일 경우 소환
            else if (Util.IsBuffMagic(cardData._eCard) && units.Count >= 3)
            {
                // Buff magic needs at least 3 units in its own list, and then at least 2
                // non-object units within range; counting stops at 2. Non-buff magic that failed
                // the range test gets false.
                int cnt = 0;
                for (int i = 0; i < units.Count; i++)
                {
                    if (teamType == eTeamType.My && _myBaseChar._transform.position.x + Util.GetSummonRange(teamType, cardData) > units[i]._transform.position.x &&
                                units[i]._myStats.type != eUnitType.Object)
                    {
                        cnt++;

                        // 버프 마법이 2마리이상 있어야 소환되게 체크
                        if (cnt >= 2)
                            break;
                    }
                    else if (teamType == eTeamType.Enemy && _enemyBaseChar._transform.position.x - Util.GetSummonRange(teamType, cardData) < units[i]._transform.position.x &&
                        units[i]._myStats.type != eUnitType.Object)
                    {
                        cnt++;

                        // 버프 마법이 2마리이상 있어야 소환되게 체크. 2개이상일 경우 조건 체크
                        if (cnt >= 2)
                            break;
                    }
                }

                if (cnt >= 2)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        else
            return true;
    }

    /// <summary>
    /// The drag threshold is set whenever the holder exists. The root and the static instance are
    /// stored before the TEST_MODE return, because the setup methods and the map tool path read
    /// them.
    /// </summary>
    private void Awake()
    {
        if(UISetDragHold.instance != null)
            UISetDragHold.instance.SetDragThreshold(0.15f);

        _tsIngameRoot = this.transform.parent;
        instance = this;
        if (TEST_MODE == true)
            return;

        MNUserData.instance._battleEnd = false;
        InitSetting();
    }

    /// <summary>
    /// Wraps map tool save data in a new reward object so the main overload can reset waves and
    /// timers from it.
    /// </summary>
    public void SetStageData(MNMapTool.StageSaveData stageData)
    {
        SpecStageReward newData = new SpecStageReward();
        newData.specStageData = stageData;

        SetStageData(newData);
    }

    /// <summary>
    /// Re-adds each base to its list only when it is missing, so repeated calls create no
    /// duplicates.
    /// </summary>
    public void BaseSetting()
    {
        if (!_myList.Contains(_myBaseChar))
            _myList.Add(_myBaseChar);

        if (!_enemyList.Contains(_enemyBaseChar))
            _enemyList.Add(_enemyBaseChar);
    }

    //#최초 시작//#
    public void InitSetting()
    {        
        //#마지막에 등록된 캐릭터 번호//#
        userUnitRno = -10000000;
        // Serial counters start at opposite extremes; see GiveUserUnitRno and GiveEnemyUnitRno.
        enemyUnitRno = 10000000;

        // Old bases must be gone before MapSetting or MapSettingArena creates new ones.
        ResetBase();

        // A challenge round plays its stage as an adventure stage does (the frame loop spawns a
        // stage's enemies in every mode but the arena's).
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            // Stage data must be loaded before MapSetting, which reads map size and mode, and
            // MapSetting must run before AdventureUiSetting reads the enemy base.
            SetStageData(MNSpecData.instance._stageData);
            AddListener();
            MapSetting();
            RefreshWaveGauge();
            AdventureUiSetting();
        }
        else
        {
            // The arena forces autoMerge, so AutoSummon runs merging and summoning for both sides.
            AddListener();
            CvsBattle.instance.autoMerge = true;
            ArenaUiSetting();
            MapSettingArena();
        }

        // Speed and auto buttons unlock once last_stage is 8 or more or level is above 4;
        // TEST_MODE always shows them.
        if (!TEST_MODE)
            AutoSpeedBtnActive(MNUserData.instance.last_stage >= 8 || MNUserData.instance.level > 4);
        else
            AutoSpeedBtnActive(true);

        CvsBattle.instance.GenaralUISetting();
        // The game starts right after setup.
        StarGame();
    }

    private void MapSettingArena() {
        // Uses a random background and the arena map size, and places the bases at ±PVP_MAP_SIZE /
        // 100, so a size of 2400 gives ±24 with a root scale of 1.2.
        UserDeckData deckData = MNUserData.instance.GetUserDeckData();

        MyBaseSetting(deckData.general_idx);
        EnemyBaseSetting(MNUserData.instance._arenaUserData.generalIdx, MNUserData.instance._arenaUserData.generalLv);

        SetMapSize(-1, GameUtils.PVP_MAP_SIZE);

        float mapSize = GameUtils.PVP_MAP_SIZE * 0.01f;

        instance._myBaseChar.transform.position = new Vector2(-mapSize, instance._myBaseChar.transform.position.y);
        instance._enemyBaseChar.transform.position = new Vector2(mapSize, instance._enemyBaseChar.transform.position.y);
        instance._myArea.position = new Vector2(instance._myBaseChar._transform.position.x, instance._myArea.position.y);


        // A new empty child placed at the enemy base serves as both enemy spawn points.
        var newObj = new GameObject();
        newObj.transform.SetParent(instance.transform);

        newObj.transform.position = instance._enemyBaseChar.transform.position;
        _enemySpawnPos = newObj.transform;
        _enemySpawnPos2 = newObj.transform;

        // Refreshes both hp bars after repositioning.
        _myBaseChar.UpdateHp(true);
        _enemyBaseChar.UpdateHp(true);
    }

    /// <summary>
    /// Sizes above 2000 scale the whole in-game root by 1 + (size - 2000) / 2000, so 3000 gives
    /// 1.5; smaller sizes keep scale 1. The integer Random.Range excludes its upper bound.
    /// </summary>
    private void SetMapSize(int mapIdx,int mapSize)
    {
        for (int i = 0; i < _bgList.Length; i++)
            _bgList[i].SetActive(false);

        if(mapIdx == -1)
            _bgList[UnityEngine.Random.Range(0, _bgList.Length)].SetActive(true);
        else
            _bgList[mapIdx].SetActive(true);

        if(mapSize > 2000)
        {
            float addScale = (mapSize-2000)/ 2000f;
            _tsIngameRoot.localScale = new Vector3(1 + addScale, 1 + addScale, 1 + addScale);
        }
        else        
            _tsIngameRoot.localScale = new Vector3(1, 1, 1);        
    }
    //#기본 세팅/#
    public void MapSetting()
    {
        // Inside the map tool, my base takes its level and ability levels from the tool's first
        // level cell.
        SetMapSize(_stageData.specStageData.mapIdx, _stageData.specStageData.mapSize);

        UserDeckData deckData = MNUserData.instance.GetUserDeckData();

        if (MNMapTool.instance != null)
            MyBaseSetting(deckData.general_idx, CvsBattleMapTool.instance._lvCellDataList[0].lv);
        else
            MyBaseSetting(deckData.general_idx);

        if (MNMapTool.instance != null)
        {           
            _myBaseChar._myStats.UserAbilLv1 = CvsBattleMapTool.instance._lvCellDataList[0].abil1;
            _myBaseChar._myStats.UserAbilLv2 = CvsBattleMapTool.instance._lvCellDataList[0].abil2;
        }

        // modeIdx 3 builds the -99 base with mercuryHp, modeIdx 4 builds the elite with its hp,
        // and any other mode uses the first enemyInfoList entry's card type and level;
        // EnemyBaseSetting reads its second argument as hp in modes 3 and 4.
        if (_stageData.specStageData.modeIdx == 3)
            EnemyBaseSetting(-99, _stageData.specStageData.mercuryHp);
        else if(_stageData.specStageData.modeIdx == 4)     
            EnemyBaseSetting(_stageData.specStageData.eliteData.idx, _stageData.specStageData.eliteData.hp);
        else
            EnemyBaseSetting((int)_stageData.specStageData.enemyInfoList[0].cardType, _stageData.specStageData.enemyInfoList[0].lv);   //적 메인  

        // 맵의 길이 = mapSize * 2
        float mapSize = _stageData.specStageData.mapSize * 0.01f;

        // Bases sit at ±mapSize / 100, and my area follows my base's x.
        instance._myBaseChar.transform.position = new Vector2(-mapSize, instance._myBaseChar.transform.position.y);
        instance._enemyBaseChar.transform.position = new Vector2(mapSize, instance._enemyBaseChar.transform.position.y);
        instance._myArea.position = new Vector2(instance._myBaseChar._transform.position.x, instance._myArea.position.y);

        var newObj = new GameObject();
        newObj.transform.SetParent(instance.transform);

        newObj.transform.position = instance._enemyBaseChar.transform.position;
        _enemySpawnPos = newObj.transform;
        _enemySpawnPos2 = newObj.transform;

        _myBaseChar.UpdateHp(true);
        _enemyBaseChar.UpdateHp(true);

        // Stage objects are spawned after both bases exist, then the close, speed and auto buttons
        // are shown and enabled.
        CreateObjects();
        TutoBtnFalse(true);
    }

    /// <summary>
    /// 적 기지 세팅
    /// </summary>
    /// <param name="enemyHeroNo"></param>
    /// <param name="lv"></param>
    public void EnemyBaseSetting(int enemyHeroNo, int lv)
    {
        // Builds the enemy base in one of three ways and adds it to _enemyList. In modeIdx 4 the
        // elite comes from the pool, falling back to OrcChampion when the card is missing. -99
        // uses prefab 3, and any other value uses the prefab whose name matches the card.
        float mapSize = _stageData.specStageData.mapSize * 0.01f;
        CharCharacter _charChacarter;

        //엘리트 기지
        if (_stageData.specStageData.modeIdx == 4)
        {
            var cardData = MNSpecData.instance.GetCardData(enemyHeroNo);

            if (cardData == null)
                cardData = MNSpecData.instance.GetCardData(eCard.OrcChampion);

            Transform trBase = MNObjectPool.Instance.PopFromPool(cardData.eCard.ToString()).transform;
            _charChacarter = trBase.GetComponent<CharCharacter>();
            _charChacarter.SetTeamType(eTeamType.Enemy);
            _enemyBaseChar = _charChacarter;

            // etcResId 맵툴 지정
            _charChacarter._myStats.star = _stageData.specStageData.eliteData.star == 0 ? 1 : _stageData.specStageData.eliteData.star;

            // 2022.07  spine3.8
            if (cardData.summonPos == eSummonPos.Ground)
            {
                // Ground elites stand at y -2.53 with order 2530; flying elites use y 5 with order
                // 5000.
                trBase.position = new Vector3(mapSize, -2.53f);
                _charChacarter._spineMesh.sortingLayerName = "Unit";
                _charChacarter._spineMesh.sortingOrder = 2530;
            }
            else
            {
                _charChacarter._spineMesh.sortingLayerName = "FlyUnit";
                _charChacarter._spineMesh.sortingOrder = 5000;
                trBase.position = new Vector3(mapSize, 5f);
            }

            _charChacarter._myStats.lv = _stageData.specStageData.eliteData.level;
            _charChacarter._myStats.type = eUnitType.Strongpoint;

            // Init runs before abilities, attack and hp are applied, so these stage values replace
            // whatever Init set. An lv of 0 gives 100 hp.
            _charChacarter.Init();
            _charChacarter._myStats.UserAbilLv1 = _stageData.specStageData.eliteData.abill1;
            _charChacarter._myStats.UserAbilLv2 = _stageData.specStageData.eliteData.abill2;
            _charChacarter._myStats.attack = _stageData.specStageData.eliteData.damage;
            _charChacarter._myStats.hp = lv == 0 ? 100 : lv;

            // _beforeHp feeds the end-of-stage percentage, and _originalBeforeHp is what
            // TestModeEnd restores.
            _charChacarter._beforeHp = _charChacarter._myStats.hp;
            _charChacarter._originalBeforeHp = _charChacarter._myStats.hp;

            // The type is assigned both before and after Init, so it is Strongpoint whatever Init
            // does.
            _charChacarter._myStats.type = eUnitType.Strongpoint;
            _charChacarter.AddStrongPointImmune();

            _charChacarter.UpdateHp(true);
            _charChacarter.SetAnimation(eState.Idle, true);

            _charChacarter._hpBar.ShowGrade(false);
            _charChacarter._hpBar.ShowHpBar(false);

            // The elite stands still with speed 0 until MoveElte restores its saved speed or the
            // stage's speed.
            _elteMoveSpeed = _charChacarter._myStats.moveSpeed;
            _charChacarter._myStats.moveSpeed = 0;
            trBase.localScale = new Vector3(1.75f, 1.75f, 1.75f);
            _enemyList.Add(_charChacarter);
            // The elite's attack and detect ranges are both extended by 2 on top of the 1.75
            // scale.
            _charChacarter._myStats.attackRange += 2;
            _charChacarter._myStats.detectRange += 2;

            return;
        }
        //보스 머큐리 기지 짱에
        else if(enemyHeroNo == -99)
        {
            // In this branch lv is used directly as hp, before-hp and original hp.
            Transform trBase = UnityEngine.Object.Instantiate(_heroBasePrefabList[3]).transform;
            _charChacarter = trBase.GetComponent<CharCharacter>();
            _charChacarter.SetTeamType(eTeamType.Enemy);
            _enemyBaseChar = _charChacarter;
            _enemyList.Add(_enemyBaseChar);

            _charChacarter.Init();

            _charChacarter._myStats.hp = lv;
            _charChacarter._beforeHp = lv;
            _charChacarter._originalBeforeHp = lv;

            _charChacarter.UpdateHp(true);
            // A negative x scale makes the base face left.
            trBase.localScale = new Vector2(-1, 1);
            return;
        }

        CardBasic cardData2 = MNSpecData.instance.GetCardData(enemyHeroNo);

        // When no prefab name matches the card, no base is created and _enemyBaseChar keeps its
        // previous value.
        for (int i = 0; i < _heroBasePrefabList.Length; ++i)
        {
            if (_heroBasePrefabList[i].name == cardData2.eCard.ToString())
            {
                Transform trBase = UnityEngine.Object.Instantiate(_heroBasePrefabList[i]).transform;
                _charChacarter = trBase.GetComponent<CharCharacter>();
                _charChacarter.SetTeamType(eTeamType.Enemy);
                //#적 클래스 저장//#
                _enemyBaseChar = _charChacarter;
                _enemyList.Add(_enemyBaseChar);
                // The level is set before Init so Init can use it.
                _charChacarter._myStats.lv = lv;
                _charChacarter.Init();

                // Below tutorial step 5, outside TEST_MODE, the enemy base's hp is forced to 500.
                if (MNUserData.instance.tutorial_step < 5 && !instance.TEST_MODE)
                {
                    _charChacarter._myStats.hp = 500;

                    _charChacarter._beforeHp = 500;
                    _charChacarter._originalBeforeHp = 500;
                    _charChacarter.UpdateHp(true);
                }
                trBase.localScale = new Vector2(-1, 1);
            }
        }
    }

    /// <summary>
    /// 나의 기지
    /// </summary>
    /// <param name="userHeroNo"></param>
    /// <param name="lv"></param>
    public void MyBaseSetting(int userHeroNo, int lv = -1)
    {
        // Clears the extra soul count and the pig list, then instantiates the prefab named after
        // the general's card. The level comes from user card data (1 when absent), or from lv when
        // it is not -1.
        _additiveGettingSoulCount = 0;
        _pigList.Clear();

        //#등록된 비스켓//#
        CardBasic cardData = MNSpecData.instance.GetCardData(userHeroNo);

        for (int i = 0; i < _heroBasePrefabList.Length; ++i)
        {
            if (_heroBasePrefabList[i].name == cardData.eCard.ToString())
            {
                Transform trBase = Instantiate(_heroBasePrefabList[i]).transform;
                trBase.localScale = new Vector2(1, 1);
                CharCharacter _charChacarter = trBase.GetComponent<CharCharacter>();

                //#나에게 생성//#
                _charChacarter.SetTeamType(eTeamType.My);
                // Transform.Find returns null when the prefab has no such child.
                _mySpawnPos = trBase.Find("MySpawn");
                _myBaseChar = _charChacarter;
                _myList.Add(_myBaseChar);

                if (MNUserData.instance.GetUserCardData(userHeroNo) != null)
                    _charChacarter._myStats.lv = MNUserData.instance.GetUserCardData(userHeroNo).level;
                else
                    _charChacarter._myStats.lv = 1;

                //#나의 현재 랭크 설정//#
                if (lv != -1)
                    _charChacarter._myStats.lv = lv;

                _charChacarter.Init();
            }
        }
    }

    /// <summary>
    /// The arena hides the wave and enemy gauges, shows the normal widgets instead of the elite
    /// ones, and shows both hp percentage texts.
    /// </summary>
    private void ArenaUiSetting()
    {
        CvsBattle.instance._sldMiddleGauge.gameObject.SetActive(false);
        CvsBattle.instance._goEnemyGauge.SetActive(false);
        CvsBattle.instance._txtEnemyGauge.text = string.Empty;

        for (int i = 0; i < CvsBattle.instance._goNomalList.Length; i++)
            CvsBattle.instance._goNomalList[i].SetActive(true);

        for (int i = 0; i < CvsBattle.instance._goElteList.Length; i++)
            CvsBattle.instance._goElteList[i].SetActive(false);

        CvsBattle.instance._txtEnemyGauge.text = string.Empty;

        CvsBattle.instance._txtMyHpPercent.gameObject.SetActive(true);
        CvsBattle.instance._txtEnemyHpPercent.gameObject.SetActive(true);
    }


    /// <summary>
    /// UI 설정
    /// </summary>
    private void AdventureUiSetting()
    {
        // wave 존재 할 경우
        if (_stageData.specStageData.modeIdx == 4 && waveList.Count == 0)
            CvsBattle.instance._goEnemyGauge.SetActive(false);
        else if (_stageData.specStageData.modeIdx == 4)
        {
            // Only modeIdx 4 with waves shows both the middle and enemy gauges, modeIdx 2 also
            // shows the enemy gauge, and every other case hides it. The elite widgets show only in
            // mode 4, the normal widgets otherwise, and the hp percentage texts are hidden.
            CvsBattle.instance._sldMiddleGauge.gameObject.SetActive(true);
            CvsBattle.instance._goEnemyGauge.SetActive(true);
        }
        else
            CvsBattle.instance._goEnemyGauge.SetActive(false);

        if (_stageData.specStageData.modeIdx == 2)
            CvsBattle.instance._goEnemyGauge.SetActive(true);

        for (int i = 0; i < CvsBattle.instance._goElteList.Length; i++)
            CvsBattle.instance._goElteList[i].SetActive(_stageData.specStageData.modeIdx == 4);

        for (int i = 0; i < CvsBattle.instance._goNomalList.Length; i++)
            CvsBattle.instance._goNomalList[i].SetActive(!(_stageData.specStageData.modeIdx == 4));

        if (Util.GetStrongToHeroData(_enemyBaseChar._eCard) != null)
            CvsBattle.instance._txtEnemyGauge.text = string.Empty;

        CvsBattle.instance._txtMyHpPercent.gameObject.SetActive(false);
        CvsBattle.instance._txtEnemyHpPercent.gameObject.SetActive(false);
    }

    //v1.1.8
    public void StarGame(bool gameContinue = false)
    {    
        // In Adventure a continue counts up and reloads the stage data, which resets waves and
        // timed spawns, while a fresh start zeroes the count.
        if (MNUserData.instance.InGameType == eInGameType.Adventure)
        {
            if (!gameContinue)
                _continueCnt = 0;
            else
            {
                _continueCnt++;
                SetStageData(MNSpecData.instance._stageData);
            }
        }

        if(MNUserData.instance != null)
            MNUserData.instance._battleEnd = false;

        // Both bases are released and put into the Move state before the mode-specific start.
        instance._myBaseChar._stop = false;
        instance._enemyBaseChar._stop = false;

        instance._myBaseChar._myState = eState.Move;
        instance._enemyBaseChar._myState = eState.Move;
        
        // The arena always starts its own flow, ignoring StartGame's result; other modes call
        // StartGame2 only when StartGame returns true.
        if(MNUserData.instance.InGameType == eInGameType.PvP)
        {
            StartArenaGame();
            CvsBattle.instance.StartGame(false);
        }
        else
        {
            if (CvsBattle.instance.StartGame(gameContinue))
                StartGame2(gameContinue);
        }
        
    }

    private void StartArenaGame()
    {

        // 통계 초기화
        _autoModeTime = 0;
        // Statistics and both hands are cleared before the arena opening draws.
        _ffModeTime = 0;

        DataClear(false);
        MNUserData.instance._battleEnd = false;

        Sequence mySequence = DOTween.Sequence();
        float delayTime = 0;

        Sequence mySequence2 = DOTween.Sequence();
        float delayTime2 = 0;

        int myCardCount = MNUserData.instance.GetUserDeckData().slotList.Count;
        for (int i = 0; i < myCardCount; ++i)
        {
            // A loop-local copy is required because the delayed callbacks would otherwise all read
            // the one shared loop variable after the loop has ended.
            int idx = i;
            mySequence.InsertCallback(delayTime, () =>
            {
                // 카드 5장 뽑고 멈추게 할지 체크
                CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[idx]).eCard);
            });

            // Draws are spaced 0.3 s apart: five cards draw at 0 to 1.2 s, and the closing call at
            // 1.5 s.
            delayTime += 0.3f;
        }

        int enemyCardCount = MNUserData.instance._arenaUserData._userDeckList.Count;
        for (int i = 0; i < enemyCardCount; ++i)
        {
            int idx = i;
            mySequence2.InsertCallback(delayTime2, () =>
            {
                // 카드 5장 뽑고 멈추게 할지 체크
                CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData._userDeckList[idx].cardIdx).eCard, 1, eTeamType.Enemy);
            });

            delayTime2 += 0.3f;
        }

        // The closing draw for both hands is timed by my deck's length, and the battle loop starts
        // 0.1 s after it.
        mySequence.InsertCallback(delayTime, () =>
        {
            // 카드 5장 뽑고 멈추게 할지 체크
            CvsBattle.instance.OnDrawCard(false, true);
            CvsBattle.instance.OnDrawCard(false, true, false, eCard.None, 1, eTeamType.Enemy);
        });


        mySequence.InsertCallback(delayTime + 0.1f, () =>
        {
            Timing.RunCoroutine(UpdateTime(), "UpdateTime");
        });
    }

    //v1.1.8
    public void StartGame2(bool gameContinue = false)
    {
        // 통계 초기화
        _autoModeTime = 0;
        // In TEST_MODE, Awake skipped InitSetting, so the timer listener is subscribed here.
        _ffModeTime = 0;

        if (TEST_MODE == true)
            AddListener();
        
        //#누적적 데이터 초기화//#
        DataClear(gameContinue);
        MNUserData.instance._battleEnd = false;       

        Sequence mySequence = DOTween.Sequence();
        float delayTime = 0f;
        
        // A continue restarts the elite timer just below zero, so its gauge refills even after a
        // release.
        if (gameContinue)
            _elteTime = -0.01f;
        else
        {
            // 팝업에서 사용함
            if (PopupBattleContinue.instance != null)
                PopupBattleContinue.instance._continueCnt = 0;
        }

        if (instance._stageData.specStageData.idx == 1 && TutorialManager.instance != null && MNUserData.instance.tutorial_step == 1)
        {
            // The first tutorial stage uses a fixed list of three identical card indices instead
            // of the deck.
            List<int> stage1 = new List<int>();
            stage1.Add(23);
            stage1.Add(23);
            stage1.Add(23);

            int myCardCount = stage1.Count;

            // A positive draw count from the editor config overrides the number of opening draws;
            // indices past the list's end draw a random card from the list.
            if(CvsBattle.instance != null && EditorGameConfig.Instance != null)
            {
                if(EditorGameConfig.Instance._cardDrawCnt > 0)
                {
                    myCardCount = EditorGameConfig.Instance._cardDrawCnt;
                }
            }


            if (!gameContinue)
            {
                for (int i = 0; i < myCardCount; ++i)
                {
                    int idx = i;
                    mySequence.InsertCallback(delayTime, () =>
                    {
                        // 카드 5장 뽑고 멈추게 할지 체크
                        if(MNUserData.instance._eArenaMode != eArenaMode.AITest)
                        {
                            if (stage1.Count - 1 < idx)
                            {
                                CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(stage1[UnityEngine.Random.Range(0, stage1.Count)]).eCard);
                            }
                            else
                            {
                                CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(stage1[idx]).eCard);
                            }
                        }                            
                    });

                    delayTime += 0.3f;
                }
            }
        }
        else
        {
            // Draws come from the deck's slots, using the same editor override and random
            // fallback; a continue or map tool edit mode draws nothing here.
            int myCardCount = MNUserData.instance.GetUserDeckData().slotList.Count;

            if (CvsBattle.instance != null && EditorGameConfig.Instance != null)
            {
                if (EditorGameConfig.Instance._cardDrawCnt > 0)
                {
                    myCardCount = EditorGameConfig.Instance._cardDrawCnt;
                }
            }

            if (!gameContinue)
            {
                // 맵툴 편집 모드가 아닐 경우에만 카드 드로우
                if ((MNMapTool.instance != null && MNMapTool.instance._eTestMode != eTestMode.EditMode) || MNMapTool.instance == null)
                {
                    for (int i = 0; i < myCardCount; ++i)
                    {
                        int idx = i;
                        mySequence.InsertCallback(delayTime, () =>
                        {
                            // 카드 5장 뽑고 멈추게 할지 체크
                            if(MNUserData.instance._eArenaMode != eArenaMode.AITest)
                            {
                                if (MNUserData.instance.GetUserDeckData().slotList.Count - 1 < idx)
                                {
                                    CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[UnityEngine.Random.Range(0, MNUserData.instance.GetUserDeckData().slotList.Count)]).eCard);
                                }
                                else
                                {
                                    CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[idx]).eCard);
                                }
                            }                            
                        });

                        delayTime += 0.3f;
                    }
                }
            }
        }

        // The closing draw call comes after the opening draws, unless the map tool is in edit
        // mode.
        mySequence.InsertCallback(delayTime, () =>
        {
            // 맵툴 편집 모드가 아닐 경우에만 카드 드로우
            if ((MNMapTool.instance != null && MNMapTool.instance._eTestMode != eTestMode.EditMode) || MNMapTool.instance == null)
            {
                // 카드 5장 뽑고 멈추게 할지 체크
                CvsBattle.instance.OnDrawCard(false, true);
            }

        });

        // On the first tutorial stage the battle loop is not started here; tutorial (1, 1) loads
        // 0.3 s after the last draw instead. Otherwise the loop starts 0.1 s after it, or at 0.1 s
        // on a continue, where no cards are drawn.
        if (instance._stageData.specStageData.idx == 1 && TutorialManager.instance != null && MNUserData.instance.tutorial_step == 1)
        {
            mySequence.InsertCallback(delayTime + 0.3f, () =>
            {
                TutorialManager.instance.LoadTutorial(1, 1);
            });
        }
        else
        {
            mySequence.InsertCallback(delayTime + 0.1f, () =>
            {
                Timing.RunCoroutine(UpdateTime(), "UpdateTime");
            });
        }
    }

    /// <summary>
    /// //v1.1.7
    /// 스테이지의 적 오브젝트 생성
    /// </summary>
    void CreateObjects()
    {
        // Nothing is spawned in TEST_MODE or when the stage lists no objects.
        if (instance.TEST_MODE)
            return;
        
        //오브젝트 생성.
        if (_stageData.specStageData.enemyObjList == null)
            return;
        // Enum.Parse throws when idxName is not a defined card name. Objects spawn at their
        // configured x through CreateObject.
        for (int i = 0; i < _stageData.specStageData.enemyObjList.Length; i++)
        {
            //#문자열을 배열안에서 검색 -> 비스켓으로 변환 시키는거임//#
            eCard eObj = (eCard)System.Enum.Parse(typeof(eCard), _stageData.specStageData.enemyObjList[i].idxName);

            CharCharacter charObj = this.CreateObject(MNSpecData.instance.GetCardData(eObj), new Vector3(_stageData.specStageData.enemyObjList[i].posX, 0, 0));

            // Mine objects keep their own hp, except that 0 becomes 1; every other object takes
            // the configured hp. Before-hp, original hp and attack always come from the
            // configuration.
            if (charObj._eCard != eCard.Mine)
                charObj._myStats.hp = _stageData.specStageData.enemyObjList[i].hp;
            else if (charObj._myStats.hp == 0)
                charObj._myStats.hp = 1;                    
            
            charObj._beforeHp = _stageData.specStageData.enemyObjList[i].hp;
            charObj._originalBeforeHp = _stageData.specStageData.enemyObjList[i].hp;

            charObj._myStats.attack = _stageData.specStageData.enemyObjList[i].damage;
        }
    }

    /// <summary>
    /// //v1.1.7
    /// 스테이지정보 나타내기
    /// </summary>
    public void RefreshWaveGauge()
    {
        // In modeIdx 4 the enemy gauge and its text are used, and the wave count text is cleared.
        UnityEngine.UI.Slider sld = CvsBattle.instance._sldMiddleGauge;
        UnityEngine.UI.Text text = CvsBattle.instance._txtWaveCnt;

        // v1.1.7 머큐리 모드일때 엘리트쪽으로 변경
        if (_stageData.specStageData.modeIdx == 4)
        {
            CvsBattle.instance._txtWaveCnt.text = "";
            sld = CvsBattle.instance._sldEnemyGauge;
            text = CvsBattle.instance._txtEnemyGauge;
        }


        if (CvsBattle.instance == null)
            return;

        // For time-based waves the slider shows progress toward the next wave, clamped at 1: with
        // waveTime 20, _waveTime 5 shows 0.25. It hides once no waves remain.
        if (_stageData.specStageData.waveTime != 0)
        {
            //#웨이브 시스템인 경우//#
            text.gameObject.SetActive(true);
            sld.gameObject.SetActive(true);

            if (waveList.Count == 0)
            {
                sld.gameObject.SetActive(false);
                sld.value = 0;
                text.text = "";
            }
            else
            {
                float val = _waveTime / this._stageData.specStageData.waveTime;
                if (val > 1)
                    val = 1;
                sld.value = val;
            }
            // The text shows the waves left as "x{n}", one fewer while the current wave is
            // spawning.
            string str = string.Format("x{0}", waveList.Count);

            if (_waving)
                str = string.Format("x{0}", waveList.Count - 1);

            // The text is assigned only when it changes, not on every frame.
            if (text.text != str)
                text.text = str;
        }
        else if (_stageData.specStageData.waveHp != 0)
        {
            text.gameObject.SetActive(true);
            sld.gameObject.SetActive(true);
            //시작시.
            if (waveList.Count == 0)
            {
                sld.gameObject.SetActive(false);
                sld.value = 0;
                text.text = "";
            }
            else
            {
                // For HP waves the fill is the remaining pool over waveHp, with negative values
                // treated as 0. A rising value jumps straight there, and a falling value tweens
                // over 0.25 s.
                float val = ((_waveHp < 0 ? 0 : _waveHp) / _stageData.specStageData.waveHp);
                if (sld.value < val)
                    sld.value = val;
                else
                    sld.DOValue(val, 0.25f);
            }

            var str = string.Format("x{0}", waveList.Count);

            // While an HP wave is spawning, the displayed count leaves out the wave in progress.
            if (_waveHpTime != -1)
                str = string.Format("x{0}", waveList.Count - 1);

            if (text.text != str)
                text.text = str;
        }
        else
        {
            // Stages without waves hide both widgets.
            sld.value = 0;
            text.text = "";
            text.gameObject.SetActive(false);
            sld.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// MEC coroutine that yields once per frame and does nothing else.
    /// </summary>
    private IEnumerator<float> UpdateTimeTestMode()
    {
        while (true)
        {     
            yield return Timing.DeltaTime;
        }
    }
}
