/*
 * Runs the battle loop of MNBattle. Awake and Start build the base characters, background and cost
 * limits, then StarGame hands off to CvsBattle and, if that succeeds, StartGame2 schedules the
 * opening draws and starts the per-frame UpdateTime coroutine. Each frame UpdateTime advances the
 * player's cost and draw timers, the match clock and the burning timer; once burning is reached,
 * cost, draws and enemy spawn delays run at double rate. In stage modes it also runs the rage
 * cycle, HP-triggered waves and timed enemy spawns. Units of either side are popped from the
 * object pool through CreateEnemy and CreateEnemy2, staggered with DOTween callbacks. In arena AI
 * modes, AI 0 plays the enemy side and AI 1 plays the player's side in AITest; each keeps its own
 * hand, cost, wild and skill points in arrays built by ResetDataAI, and the UpdateLogic coroutines
 * fill and spend _summonList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;


public partial class MNBattle : MonoBehaviour
{

    /// <summary>
    /// Returns the side an AI fights against. AI 0 spawns Enemy-team units, so its opponents are
    /// _myList. Any other index, in practice AI 1 in AITest, gets _enemyList.
    /// </summary>
    public List<CharCharacter> GetEnemyUnitListAI(int aiIdx)
    {
        if (aiIdx == 0)
        {
            return this._myList;
        }
        else
        {
            return this._enemyList;
        }

    }

    /// <summary>
    /// Mirror of GetEnemyUnitListAI. Index 1 gets _myList, and every other index, including 0, gets
    /// _enemyList.
    /// </summary>
    public List<CharCharacter> GetMyUnitListAI(int aiIdx)
    {
        if (aiIdx == 1)
        {
            return this._myList;
        }
        else
        {
            return this._enemyList;
        }

    }

    /// <summary>
    /// Cost is stored as time. _costCurTime counts seconds toward _costMaxTime, and the shown cost
    /// is that fraction times _maxCost. Example: _maxCost 10, _costMaxTime 30, _costCurTime 16.5
    /// gives slider 0.55 and text "5". Nothing moves until StartPvp sets _costUpdate.
    /// </summary>
    public void UpdateCost()
    {
        if (!this._costUpdate)
            return;

        // Once the burning timer has reached _burningTime, cost refills twice as fast.
        if (this._burningCurTime >= this._burningTime)
        {
            this._costCurTime += Time.deltaTime * 2;
        }
        else
        {
            this._costCurTime += Time.deltaTime;
        }

        // Clamps at the full gauge, so surplus time while full is discarded.
        if (this._costMaxTime <= this._costCurTime)
        {
            this._costCurTime = this._costMaxTime;
        }

        CvsBattle.instance._costSldier.value = this._costCurTime / this._costMaxTime;
        CvsBattle.instance._txtCost.text = ((int)((this._costCurTime / this._costMaxTime) * this._maxCost)).ToString();
    }

    public bool UseCost(int cost)
    {
        // Converts cost points to seconds. With 30 s for 10 points, a cost of 3 removes 9 s from
        // _costCurTime.
        float value = (this._costMaxTime / this._maxCost) * cost;

        if (value <= this._costCurTime)
        {
            this._costCurTime -= value;
            // Reuses UpdateCost to redraw the slider and text. When _costUpdate is set it also
            // applies that method's own deltaTime increment.
            this.UpdateCost();
            return true;
        }
        else
        {
            // On failure the cost is left untouched and the player only sees the alert text.
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_022"));
            return false;
        }
    }

    /// <summary>
    /// Maps a team to its base character. Team types other than Enemy and My give null, and callers
    /// such as GetValueB dereference the result directly.
    /// </summary>
    public CharCharacter GetBaseChar(eTeamType teamType)
    {

        if (teamType == eTeamType.Enemy)
        {
            return this._enemyBaseChar;
        }
        else if (teamType == eTeamType.My)
        {
            return this._myBaseChar;
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Same mapping as GetBaseChar, but for the live unit lists, which also contain the base
    /// characters added at setup.
    /// </summary>
    public List<CharCharacter> GetUnitList(eTeamType teamType)
    {
        if (teamType == eTeamType.Enemy)
        {
            return this._enemyList;
        }
        else if (teamType == eTeamType.My)
        {
            return this._myList;
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Tears the battle down. Every unit and projectile is stopped and pushed back to the pool
    /// under its _name, then AllPushObject runs and the lists are emptied so no stale references
    /// remain for the next battle.
    /// </summary>
    public void End()
    {
        this._curTime = 0;

        for (int i = 0; i < this._enemyList.Count; i++)
        {
            this._enemyList[i]._stop = true;
            // _gameEnd is cleared before pooling so a reused object does not start its next life
            // in the ended state.
            this._enemyList[i]._gameEnd = false;
            MNObjectPool.Instance.PushToPool(this._enemyList[i]._name, this._enemyList[i].gameObject, null);
        }

        for (int i = 0; i < this._myList.Count; i++)
        {
            this._myList[i]._stop = true;
            this._myList[i]._gameEnd = false;
            MNObjectPool.Instance.PushToPool(this._myList[i]._name, this._myList[i].gameObject, null);
        }

        for (int i = 0; i < this._projectileList.Count; i++)
        {
            this._projectileList[i]._stop = true;
            MNObjectPool.Instance.PushToPool(this._projectileList[i]._name, this._projectileList[i].gameObject, null);
        }

        MNObjectPool.Instance.AllPushObject();
        this._enemyList.Clear();
        this._myList.Clear();
        this._projectileList.Clear();

        // Puts the global time scale back to 1 so any speed change made during the battle does not
        // carry over.
        Time.timeScale = 1f;

    }

    /// <summary>
    /// Resets stage spawn, wave and rage counters. The -1 values act as the "not armed" marker that
    /// EnemySpwanCheck and UpdateTime test for before starting a new spawn delay.
    /// </summary>
    public void DataClear()
    {
        this._myDrawDelay = 0f;
        this._enemyReadyDelay = -1;
        this._curTime = 0;
        this._enemySummonCnt = 0;
        this._enemySummonAllCnt = 0;
        this._enemyWaveIdx = 0;
        this._enemySpawnRandDelay = -1;
        this._baseSkillCurTime = 0f;
        this._addVayneUnitSummonRange = 0f;
        this._addEnemyVayneUnitSummonRange = 0f;
        this._rageMode = false;
        this._rageModeCurTime = 0f;
        this._rageModeLifeCurTime = 0f;


    }

    private void UpdateHeroSkillCool()
    {
        CvsBattle.instance.RefreshHeroSkillPoint();
    }

    /// <summary>
    /// Puts both bases into their team lists. MyBaseSetting and EnemyBaseSetting already add the
    /// base they create, so this applies only to bases set up some other way.
    /// </summary>
    public void BaseSetting()
    {
        this._myList.Add(this._myBaseChar);
        this._enemyList.Add(this._enemyBaseChar);

    }

    /// <summary>
    /// Subscribes the canvas timer display to onCallBackTimeUiUpdate, which UpdateTime invokes once
    /// per frame with the remaining seconds.
    /// </summary>
    private void AddListener()
    {
        this.onCallBackTimeUiUpdate += CvsBattle.instance.OnTimeUiUpdate;
    }

    /// <summary>
    /// Picks the background and, for Adventure and Challenge, builds the enemy base from the
    /// current stage data. PvP only shows background 4, and its enemy base is built later in
    /// StartPvp.
    /// </summary>
    public void MapSetting()
    {
        instance = this;
        AddListener();
        this._burningTime = float.Parse(MNSpecData.instance.GetOption(eOptionType.BurningTime).option_value);
        if (MNUserData.instance.InGameType == eInGameType.Adventure)
        {
            // Takes characters 1–2 of the stage index as text. For index 10304 the string is
            // "10304" and the result is "03", so _bgList[1] is shown.
            string str = MNUserData.instance.GetStageData().index.ToString().Substring(1, 2);
            this.EnemyBaseSetting(MNUserData.instance.GetStageData().EmgenIdx, MNUserData.instance.GetStageData().EmgenLv);

            // Pairs of stage numbers map onto backgrounds 0–3 in turn, restarting at 09 and 17.
            // Values outside 01–18 activate no background.
            if (str == "01" || str == "02")
            {
                this._bgList[0].SetActive(true);
            }
            else if (str == "03" || str == "04")
            {
                this._bgList[1].SetActive(true);
            }
            else if (str == "05" || str == "06")
            {
                this._bgList[2].SetActive(true);
            }
            else if (str == "07" || str == "08")
            {
                this._bgList[3].SetActive(true);
            }
            else if (str == "09" || str == "10")
            {
                this._bgList[0].SetActive(true);
            }
            else if (str == "11" || str == "12")
            {
                this._bgList[1].SetActive(true);
            }
            else if (str == "13" || str == "14")
            {
                this._bgList[2].SetActive(true);
            }
            else if (str == "15" || str == "16")
            {
                this._bgList[3].SetActive(true);
            }
            else if (str == "17" || str == "18")
            {
                this._bgList[0].SetActive(true);
            }
        }

        else if (MNUserData.instance.InGameType == eInGameType.Challenge)
        {
            this.EnemyBaseSetting(MNUserData.instance.GetStageData().EmgenIdx, MNUserData.instance.GetStageData().EmgenLv);
            this._bgList[5].SetActive(true);
        }
        else if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            this._bgList[4].SetActive(true);
        }
    }

    /// <summary>
    /// Builds the enemy base from the prefab whose name equals the card's eCard name. If no prefab
    /// matches, nothing is created and _enemyBaseChar keeps its previous value.
    /// </summary>
    public void EnemyBaseSetting(int enemyHeroNo, int lv)
    {
        CardBasic card = MNSpecData.instance.GetCardData(enemyHeroNo);
        for (int i = 0; i < this._heroBasePrefabList.Length; i++)
        {
            if (this._heroBasePrefabList[i].name == card.eCard.ToString())
            {
                GameObject go = Instantiate(this._heroBasePrefabList[i]) as GameObject;
                Transform trans = go.transform;
                // A negative x scale mirrors the prefab so it faces the player's side.
                trans.localScale = new Vector2(-1, 1);
                CharCharacter character = trans.GetComponent<CharCharacter>();
                character.SetTeamType(eTeamType.Enemy);
                // MySpawn is used for normal enemy spawns and EnemySpawn for wave spawns in
                // CreateEnemy2.
                this._enemySpawnPos = trans.Find("MySpawn");
                this._enemySpawnPos2 = trans.Find("EnemySpawn");
                this._enemyBaseChar = character;
                this._enemyList.Add(this._enemyBaseChar);

                // The level is assigned before Init runs.
                character._myStats.lv = lv;

                character.Init();
                // Tutorial steps below 4 replace the base HP: 1200 on step 0 and 1500 on steps
                // 1–3. _beforeHp is set to match because waves, the PvP timeout and the AI scores
                // all divide current HP by it, so the base starts at a ratio of 1.
                if (MNUserData.instance.tutorial_step < 4)
                {
                    if (MNUserData.instance.tutorial_step < 1) { character._myStats.hp = 1200; }
                    else if (MNUserData.instance.tutorial_step >= 1) { character._myStats.hp = 1500; }

                    character._beforeHp = character._myStats.hp;

                    character.UpdateHp();
                }
            }
        }
    }

    /// <summary>
    /// Decides a PvP match when time runs out by comparing each base's remaining HP ratio. Example:
    /// mine at 600/1000 = 0.6 against the enemy's 300/600 = 0.5 calls GameEnd on the enemy base.
    /// Equal ratios below full fall to the last branch and call GameEnd on my base.
    /// </summary>
    private void PvpTimeOut()
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            float percentMyHp = (float)instance._myBaseChar._myStats.hp / (float)instance._myBaseChar._beforeHp;
            float percentEnemyHp = (float)instance._enemyBaseChar._myStats.hp / (float)instance._enemyBaseChar._beforeHp;

            // Only when neither base has lost any HP is GameEnd called with its second argument
            // true.
            if (instance._enemyBaseChar._myStats.hp == instance._enemyBaseChar._beforeHp &&
                instance._myBaseChar._beforeHp == instance._myBaseChar._myStats.hp)
            {
                instance._enemyBaseChar.GameEnd(true, true);
            }
            else if (percentMyHp > percentEnemyHp)
            {
                instance._enemyBaseChar.GameEnd(true, false);
            }
            else
            {
                instance._myBaseChar.GameEnd(true, false);
            }
        }
    }

    /// <summary>
    /// Player-side counterpart of EnemyBaseSetting. It keeps normal scale, reads only the MySpawn
    /// anchor and clears _pigList first.
    /// </summary>
    private void MyBaseSetting(int userHeroNo, int lv = -1)
    {
        this._pigList.Clear();
        CardBasic card = MNSpecData.instance.GetCardData(userHeroNo);
        for (int i = 0; i < this._heroBasePrefabList.Length; i++)
        {
            if (this._heroBasePrefabList[i].name == card.eCard.ToString())
            {
                GameObject go = Instantiate(this._heroBasePrefabList[i]) as GameObject;
                Transform trans = go.transform;
                trans.localScale = new Vector2(1, 1);
                CharCharacter character = trans.GetComponent<CharCharacter>();
                character.SetTeamType(eTeamType.My);
                this._mySpawnPos = trans.Find("MySpawn");
                this._myBaseChar = character;
                this._myList.Add(this._myBaseChar);
                // The level comes from the player's owned card, or 1 if the player has no such
                // card. An explicit lv other than the default -1 overrides both.
                if (MNUserData.instance.GetUserCardData(userHeroNo) != null)
                {
                    character._myStats.lv = MNUserData.instance.GetUserCardData(userHeroNo).level;
                }
                else
                {
                    character._myStats.lv = 1;
                }

                if (lv != -1)
                {
                    character._myStats.lv = lv;
                }

                character.Init();
            }
        }

    }

    /// <summary>
    /// Starts an arena match. It builds the opposing base, starts the AI in AI modes, registers the
    /// match with the server in AI and Click modes, and finally turns on cost regeneration.
    /// </summary>
    public void StartPvp()
    {
        MNPhoton.instance._cvsPing.SetActive(false);
        print("startPvp");


        if (MNUserData.instance._eArenaMode == eArenaMode.AITest || MNUserData.instance._eArenaMode == eArenaMode.AI)
        {
            // In AITest, Awake skipped MyBaseSetting, so the player's base is built here from AI
            // 1's general and level.
            if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
            {
                this.MyBaseSetting(MNUserData.instance.GetArenaAI(1).EmgenIdx, MNUserData.instance.GetArenaAI(1).EmgenLv);
            }

            this.EnemyBaseSetting(MNUserData.instance.GetArenaAI(0).EmgenIdx, MNUserData.instance.GetArenaAI(0).EmgenLv);
            this.StartAI();
        }
        else
        {
            // Against a human, the enemy base comes from the opponent's base index and level
            // stored in user data.
            this.EnemyBaseSetting(MNUserData.instance._enemyUserBaseIdx, MNUserData.instance._enemyUserBaseLv);

        }



        if (MNUserData.instance._eArenaMode == eArenaMode.AI || MNUserData.instance._eArenaMode == eArenaMode.Click)
        {
            MNNetwork.instance.Protocol_arena_enter_Req(null, MNUserData.instance.pvpScore, MNUserData.instance._enemyScore);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        this.StarGame();
        CvsBattle.instance.SetNickName();
        // This is the only place _costUpdate is set. Outside PvP, UpdateCost therefore returns
        // immediately and the player's cost never moves.
        this._costUpdate = true;
    }

    /// <summary>
    /// Setup order matters here. MapSetting needs the option data, and _maxCost and _costMaxTime
    /// must exist before Start adds the starting cost.
    /// </summary>
    private void Awake()
    {
        _burningAleart = false;
        UISetDragHold.instance.SetDragThreshold(0.15f);
        instance = this;
        this._costUpdate = false;
        AddListener();
        this._burningTime = float.Parse(MNSpecData.instance.GetOption(eOptionType.BurningTime).option_value);
        MapSetting();
        MNSpecData.instance.SetArenaSpecOption();
        this._maxCost = (int)MNSpecData.instance._specArenaCostCnt;
        // Full-gauge time is seconds per point times the point count. For example, 3 s per point
        // and 10 points give 30 s.
        this._costMaxTime = MNSpecData.instance._specArenaCostTime * this._maxCost;

        // AITest leaves the player's base to StartPvp, which builds it from AI 1.
        if (MNUserData.instance._eArenaMode != eArenaMode.AITest)
            this.MyBaseSetting(MNUserData.instance.GetUserDeckData().general_idx);

        MNUserData.instance._battleEnd = false;
    }

    /// <summary>
    /// Halts every running loop. ResetDataAI returns both AI decks and recreates the AI arrays,
    /// DOTween.KillAll(true) completes and kills all tweens, and both Unity and MEC coroutines are
    /// stopped, including the named UpdateTime, UpdateLogic and UpdateLogic2.
    /// </summary>
    public void StopUpdate()
    {
        this.ResetDataAI();
        DOTween.KillAll(true);
        this.StopAllCoroutines();
        Timing.KillCoroutines();
        DOTween.Kill("SummonAI");
        DOTween.Kill("UseHeroSkillAI");
        Timing.KillCoroutines("UpdateTime");

        this.StopCoroutine("UpdateLogic");
        this.StopCoroutine("UpdateLogic2");
    }

    /// <summary>
    /// Gives the player the configured starting cost. Example: 3 s per point with a start value of
    /// 4 gives 12 s, so the slider shows 0.4 and the text "4".
    /// </summary>
    private void Start()
    {
        this._costCurTime += (this._costMaxTime / this._maxCost) * MNSpecData.instance._specArenaCoastStart;
        CvsBattle.instance._costSldier.value = this._costCurTime / this._costMaxTime;
        CvsBattle.instance._txtCost.text = ((int)((this._costCurTime / this._costMaxTime) * this._maxCost)).ToString();

        // Unit run numbers start far apart. GiveUserUnitRno counts up from -10,000,000 and
        // GiveEnemyUnitRno counts down from 10,000,000, both in steps of 1000, so the first values
        // are -9,999,000 and 9,999,000.
        this.userUnitRno = -10000000;
        this.enemyUnitRno = 10000000;
        CvsBattle.instance._btnGameSpeed.gameObject.SetActive(false);
        // The cost gauge is shown only in PvP, matching the fact that cost only regenerates there.
        CvsBattle.instance._goCostGauge.SetActive(MNUserData.instance.InGameType == eInGameType.PvP);
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            CvsBattle.instance._btnZoom.transform.localPosition = new Vector3(CvsBattle.instance._btnZoom.transform.localPosition.x,
            240f, 0f);

            // Click mode does not call StartPvp from here. It only disconnects when _playerOut is
            // already set. Mode None starts nothing.
            if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            {
                if (MNPhoton.instance._playerOut)
                {
                    MNPhoton.instance.DisConnect();
                }
            }
            else if (MNUserData.instance._eArenaMode != eArenaMode.None)
            {
                this.StartPvp();
            }
        }
        else
        {
            CvsBattle.instance._btnZoom.transform.localPosition = new Vector3(CvsBattle.instance._btnZoom.transform.localPosition.x,
            276f, 0f);
            CvsBattle.instance._goPvpInfo.SetActive(false);
            CvsBattle.instance._goNetCheckIcon.SetActive(false);
            // Stage modes start immediately without the arena handshake.
            this.StarGame();
        }
    }

    /// <summary>
    /// Pre-decrements by 1000 and returns the new value, so each call yields a fresh number.
    /// </summary>
    public int GiveEnemyUnitRno()
    {
        return this.enemyUnitRno = this.enemyUnitRno - 1000;
    }
    public int GiveUserUnitRno()
    {
        return this.userUnitRno = this.userUnitRno + 1000;
    }

    /// <summary>
    /// Schedules the opening on one DOTween sequence. A fresh game gets one draw every 0.3 s per
    /// deck slot, followed by a final OnDrawCard call; 0.1 s later the UpdateTime coroutine and the
    /// AI opening draws start. With 4 slots, draws happen at 0, 0.3, 0.6 and 0.9 s, the final call
    /// at 1.2 s and the timer at 1.3 s.
    /// </summary>
    public void StartGame2(bool gameContinue = false)
    {
        Sequence seenceStart = DOTween.Sequence();
        float delay = 0f;
        int drawCardCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.DrawCardCnt).option_value);

        float myDrawDelay = 0.3f * drawCardCnt + 0.35f;
        if (gameContinue == false)
        {
            for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
            {
                // Copies the loop index so each callback reads its own slot instead of the loop's
                // final value.
                int idx = i;
                seenceStart.InsertCallback(delay, () =>
                {
                    if (MNUserData.instance._eArenaMode != eArenaMode.AITest)
                        CvsBattle.instance.OnDrawCard(true, true, false, MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[idx]).eCard);

                });
                delay += 0.3f;
            }
        }

        seenceStart.InsertCallback(delay, () =>
        {
            if (MNUserData.instance._eArenaMode != eArenaMode.AITest)
                CvsBattle.instance.OnDrawCard(false, true, false, eCard.None);
        });

        seenceStart.InsertCallback(delay + 0.1f, () =>
        {
            // The "UpdateTime" tag lets StopUpdate kill this coroutine by name.
            Timing.RunCoroutine(this.UpdateTime(), "UpdateTime");
            this.StartDrawAI();
        });


        // The touch lock is shown only in AITest, where both sides are driven by AI.
        if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
        {
            CvsBattle.instance._goTouchLock.SetActive(true);
        }
        else
        {
            CvsBattle.instance._goTouchLock.SetActive(false);
        }
    }

    /// <summary>
    /// Resets rage and burning state, then sets both bases moving. StartGame2 runs only if
    /// CvsBattle.StartGame returns true. Both base characters must already exist.
    /// </summary>
    public void StarGame(bool gameContinue = false)
    {
        if (gameContinue == false)
        {
            if (MNUserData.instance.InGameType != eInGameType.PvP)
            {
                // A nonzero first-spawn delay in the stage data makes EnemySpwanCheck use
                // FspnDelay for the first enemy.
                this._firstCheck = MNUserData.instance.GetStageData().FspnDelay != 0 ? true : false;
            }

            this.DataClear();

        }

        this._rageMode = false;
        this._rageModeCurTime = 0f;
        this._rageModeLifeCurTime = 0f;
        this._burningCurTime = 0f;
        instance._myBaseChar._stop = false;
        instance._enemyBaseChar._stop = false;
        instance._myBaseChar._myState = eState.Move;
        instance._enemyBaseChar._myState = eState.Move;

        if (CvsBattle.instance.StartGame(gameContinue))
        {
            this.StartGame2(gameContinue);
        }
    }

    /// <summary>
    /// Advances the player's draw cooldown and draws a card when it completes. The cooldown image
    /// fill runs from 1 down to 0: with a 5 s draw delay and 2 s accumulated, the fill is 0.6.
    /// </summary>
    private void UpdateMyDrawCard()
    {
        if (CvsBattle.instance._imgCoolTime == null)
            return;

        // Runs while the hand has room, or while the hand is full but the cooldown image has not
        // yet emptied.
        if ((this._myCardList.Count == MAX_CARD_COUNT &&
           CvsBattle.instance._imgCoolTime.fillAmount != 0f) ||
           this._myCardList.Count < MAX_CARD_COUNT)
        {
            if (CvsBattle.instance._imgCoolTime == null)
                return;

            float plusTime = Time.deltaTime;

            if (this._burningCurTime >= this._burningTime)
            {
                // Draws come twice as fast during burning.
                plusTime *= 2f;
            }

            this._myDrawDelay += plusTime;
            CvsBattle.instance._imgCoolTime.fillAmount = 1f - this._myDrawDelay / Util.GetDrawDelay(MNUserData.instance.GetUserDeckData().slotList.Count);

            if (this._myDrawDelay >= Util.GetDrawDelay(MNUserData.instance.GetUserDeckData().slotList.Count))
            {
                CvsBattle.instance._imgCoolTime.fillAmount = 0f;
                this._myDrawDelay = 0f;
                CvsBattle.instance.OnDrawCard();
            }
        }
        else
        {
            // Parking the delay at 99 means the next frame with room in the hand meets any draw
            // delay below 99 s at once, so a draw follows immediately.
            this._myDrawDelay = 99f;
        }
    }

    /// <summary>
    /// Cycles rage mode for stages. While off, _rageModeCurTime counts up to rmCoolT and then
    /// switches rage on. While on, _rageModeLifeCurTime counts up to rmTime and then switches it
    /// off. Example: with rmCoolT 20, rmTime 10 and repeat on, rage runs from 20–30 s and again
    /// from 50–60 s.
    /// </summary>
    private void UpdateRageMode()
    {
        // Burning ends rage mode and freezes its counters for the rest of the match.
        if (this._burningCurTime >= this._burningTime)
        {
            this._rageMode = false;
            return;
        }

        if (this._rageMode)
        {
            this._rageModeLifeCurTime += Time.deltaTime;

            if (MNUserData.instance.GetStageData().rmTime <= this._rageModeLifeCurTime)
            {
                if (MNUserData.instance.GetStageData().rmRefeat == false)
                {
                    // Without repeat, the cooldown counter stays at -1, which blocks the "else if"
                    // branch from ever re-arming rage.
                    this._rageModeCurTime = -1f;
                }
                else
                {
                    this._rageModeCurTime = 0f;
                }


                this._rageModeLifeCurTime = 0f;
                this._rageMode = false;
            }
        }
        else if (this._rageMode == false && this._rageModeCurTime != -1f)
        {
            this._rageModeCurTime += Time.deltaTime;

            if (this._rageModeCurTime >= MNUserData.instance.GetStageData().rmCoolT)
            {
                this._rageModeCurTime = -1f;
                this._rageMode = true;
            }
        }
    }

    /// <summary>
    /// MEC coroutine that runs once per frame from StartGame2 until it is killed. The order within
    /// a frame is: player timers, AI timers, clock, burning timer, time display, then the stage
    /// spawn logic.
    /// </summary>
    private IEnumerator<float> UpdateTime()
    {
        // Local flag, so the timeout resolves at most once per run of this coroutine.
        bool pvpTimeOutDone = false;
        while (true)
        {
            if (MNUserData.instance._eArenaMode != eArenaMode.AITest)
            {
                this.UpdateCost();
                this.UpdateHeroSkillCool();
                this.UpdateMyDrawCard();
            }

            if (MNUserData.instance._battleEnd == false)
            {
                this.UpdateCostAI();
                this.UpdateDrawCardAI();
            }

            if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            {
                // Click matches take the clock from the Photon synced time minus the recorded
                // ready time, so both clients show the same elapsed time.
                this._curTime = (float)(MNPhoton.instance._syncTime - MNPhoton.instance._readyTimeTemp);
            }
            else
            {
                this._curTime += Time.deltaTime;
            }

            if (this._burningCurTime < this._burningTime)
            {
                // The burning timer stops growing once it reaches _burningTime. From then on,
                // every ">= _burningTime" test in this class holds.
                this._burningCurTime += Time.deltaTime;

            }

            if (MNUserData.instance.InGameType != eInGameType.PvP)
            {
                if (this.onCallBackTimeUiUpdate != null)
                    this.onCallBackTimeUiUpdate((int)(MNUserData.instance.GetStageData().starGetTime - Math.Truncate(this._curTime)));
            }
            else
            {
                // Example: with _pvpTime 180 and 119.7 s elapsed, Math.Truncate gives 119 and 61 s
                // remain.
                int pvpTime = _pvpTime - (int)Math.Truncate(this._curTime);

                if (pvpTime != -1)
                {
                    if (this.onCallBackTimeUiUpdate != null)
                        this.onCallBackTimeUiUpdate(pvpTime);

                    // The burning warning appears once, at 60 s left. _burningAleart is reset only
                    // in Awake.
                    if ((pvpTime == 60) && !_burningAleart)
                    {
                        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_067"));
                        _burningAleart = true;
                    }

                    // The timeout is resolved once, on the first frame in which the truncated
                    // remaining time is exactly 0.
                    if (pvpTime == 0 && !pvpTimeOutDone)
                    {
                        PvpTimeOut();
                        pvpTimeOutDone = true;
                        pvpTime = -1;
                        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_066"));
                    }
                    else if (pvpTime <= 5)
                    {
                        // The pulse tween starts only when the shown number changes, so it runs
                        // once per second in the last 5 s instead of every frame.
                        if (CvsBattle.instance._txtTimeOutCount.text != pvpTime.ToString())
                        {
                            Sequence seq = DOTween.Sequence();
                            seq.Append(CvsBattle.instance._txtTimeOutCount.transform.DOScale(1.2f, 0.3f));
                            seq.Append(CvsBattle.instance._txtTimeOutCount.transform.DOScale(1f, 0.3f));
                            CvsBattle.instance._txtTimeOutCount.text = pvpTime.ToString();
                        }
                    }
                    else
                    {
                        // Above 5 s the countdown label is cleared.
                        CvsBattle.instance._txtTimeOutCount.text = string.Empty;
                    }
                }
            }

            if (MNUserData.instance.InGameType != eInGameType.PvP)
            {
                this.UpdateRageMode();
                this.EnemyWaveCheck1();
                this.EnemyWaveCheck2();
                this.EnemySpwanCheck();


                float plusTime = Time.deltaTime;

                if (this._burningCurTime >= this._burningTime)
                {
                    plusTime *= 2f;
                }

                // The ready delay advances only after EnemySpwanCheck has armed it, meaning it is
                // no longer -1. Burning doubles its rate.
                if (this._enemyReadyDelay != -1)
                {
                    this._enemyReadyDelay += plusTime;
                }
            }

            // The burning label is shown for as long as burning is active.
            CvsBattle.instance._goTextBurningTime.SetActive(this._burningCurTime >= this._burningTime);

            yield return Timing.DeltaTime;
        }
    }

    /// <summary>
    /// Fires the first HP wave once the enemy base's HP ratio falls below wavePeriod. Example:
    /// wavePeriod 0.7 and a 1000 HP base at 690 gives 0.69, so the wave fires.
    /// </summary>
    public void EnemyWaveCheck1()
    {

        // _enemyWaveIdx is shared with EnemyWaveCheck2. Whichever check fires first moves it to 1,
        // which disables this one.
        if (this._enemyWaveIdx >= 1)
            return;

        float percentHp = (float)this._enemyBaseChar._myStats.hp / (float)this._enemyBaseChar._beforeHp;

        if (MNUserData.instance.GetStageData().wavePeriod > percentHp)
        {


            CvsBattle.instance.OnWaveAleart();
            print("1.HP 웨이브 발동 " + this._enemyWaveIdx);
            int idx = 1;
            int starLv = 1;
            int starIdx = 0;
            Sequence wSeq = DOTween.Sequence();
            // waveStarLv, waveEnemyList and wave1Lv are read in parallel by starIdx. The number of
            // spawns is limited by both waveEnemyCnt and the length of waveStarLv: a count of 5
            // with 3 star entries schedules 3 spawns.
            for (int i = 0; i < MNUserData.instance.GetStageData().waveEnemyCnt; i++)
            {
                if (MNUserData.instance.GetStageData().waveStarLv.Count <= starIdx)
                {
                    break;
                }

                starLv = MNUserData.instance.GetStageData().waveStarLv[starIdx];
                // A new CardData is built each iteration so each delayed callback keeps its own
                // card.
                CardData _cardData = new CardData();
                int carduserHeroNo = MNUserData.instance.GetStageData().waveEnemyList[starIdx];
                int levels = MNUserData.instance.GetStageData().wave1Lv[starIdx];
                _cardData._eCard = MNSpecData.instance.GetCardData(carduserHeroNo).eCard;
                _cardData._star = starLv;
                _cardData._lv = levels;

                starIdx++;
                if (starIdx > MNUserData.instance.GetStageData().waveStarLv.Count)
                    starIdx = 0;

                // Spawns are one second apart starting at 1 s, at 1, 2, 3 s and so on.
                wSeq.InsertCallback(idx * 1f, () =>
                {
                    CreateEnemy(_cardData, true);

                });
                idx++;
            }

            this._enemyWaveIdx++;
        }
    }

    /// <summary>
    /// Second HP wave, keyed on wavePeriod2 and its own parallel lists. It can fire while
    /// _enemyWaveIdx is 0 or 1, so each of the two checks fires at most once.
    /// </summary>
    public void EnemyWaveCheck2()
    {
        if (this._enemyWaveIdx >= 2)
            return;

        float percentHp = (float)this._enemyBaseChar._myStats.hp / (float)this._enemyBaseChar._beforeHp;

        if (MNUserData.instance.GetStageData().wavePeriod2 > percentHp)
        {
            CvsBattle.instance.OnWaveAleart();
            print("2.HP 웨이브 발동 " + this._enemyWaveIdx);
            int idx = 1;
            int starLv = 1;
            int starIdx = 0;
            // A single random offset is drawn per wave and added to every spawn's delay.
            float randomTime = UnityEngine.Random.Range(MNSpecData.instance._waveTimeMin, MNSpecData.instance._waveTimeMax);

            Sequence wSeq = DOTween.Sequence();
            for (int i = 0; i < MNUserData.instance.GetStageData().waveEnemyCnt2; i++)
            {
                if (MNUserData.instance.GetStageData().waveStarLv2.Count <= starIdx)
                {
                    break;
                }

                starLv = MNUserData.instance.GetStageData().waveStarLv2[starIdx];
                CardData _cardData = new CardData();
                int carduserHeroNo = MNUserData.instance.GetStageData().waveEnemyList2[starIdx];
                int levels = MNUserData.instance.GetStageData().wave2Lv[starIdx];
                _cardData._lv = levels;
                _cardData._eCard = MNSpecData.instance.GetCardData(carduserHeroNo).eCard;
                _cardData._star = starLv;

                starIdx++;
                if (starIdx > MNUserData.instance.GetStageData().waveStarLv2.Count)
                    starIdx = 0;

                wSeq.InsertCallback(idx * 1f + randomTime, () =>
                {
                    CreateEnemy(_cardData, true);

                });
                idx++;
            }

            this._enemyWaveIdx++;
        }
    }

    /// <summary>
    /// Called every frame in stage modes. It picks the level and star for the next enemy, arms a
    /// spawn delay if none is armed, and spawns once the accumulated ready delay reaches it.
    /// </summary>
    public void EnemySpwanCheck()
    {
        // enemyLv is indexed by the same cycling counter as enemyList, so it needs an entry for
        // every enemyList position.
        int enemyLv = MNUserData.instance.GetStageData().enemyLv[this._enemySummonCnt];
        int starLv = 1;


        if (this._enemySummonAllCnt != 0)
        {

            // The first entry of enemyStarOrder that divides the total summon count picks the
            // star. Example: orders [5,3] with stars [3,2] give star 3 on summon 10, star 2 on
            // summon 9 and star 1 on summon 7. The very first summon is star 1.
            for (int idx = 0; idx < MNUserData.instance.GetStageData().enemyStarOrder.Count; idx++)
            {
                if (this._enemySummonAllCnt % MNUserData.instance.GetStageData().enemyStarOrder[idx] == 0)
                {
                    starLv = MNUserData.instance.GetStageData().enemyStarLv[idx];
                    break;
                }
            }


        }



        // The first spawn uses FspnDelay. After that, a random delay between the two
        // enemySpawnDelay bounds is drawn once and kept until that enemy spawns.
        if (this._firstCheck)
        {
            this._enemySpawnRandDelay = MNUserData.instance.GetStageData().FspnDelay;
        }
        else if (this._enemySpawnRandDelay == -1)
        {
            this._enemySpawnRandDelay = UnityEngine.Random.Range(MNUserData.instance.GetStageData().enemySpawnDelay[0], MNUserData.instance.GetStageData().enemySpawnDelay[1]);
        }

        // Rage mode, when burning is not active, overrides the delay with rmSDelay on every frame.
        if (this._rageMode && this._burningCurTime < this._burningTime)
        {
            this._enemySpawnRandDelay = MNUserData.instance.GetStageData().rmSDelay;
        }

        if (this._enemyReadyDelay == -1)
        {
            this._enemyReadyDelay = 0f;
        }

        // On spawn, both delays go back to -1 so the next frame draws a new delay and restarts the
        // ready timer.
        if (this._enemyReadyDelay >= this._enemySpawnRandDelay)
        {
            this._firstCheck = false;
            this._enemySpawnRandDelay = -1;
            this._enemyReadyDelay = -1;
            this._enemySummonAllCnt++;

            // CreateStageEnemy reads _enemySummonCnt to choose the card, so the counter is
            // advanced only after this call.
            this.CreateStageEnemy(starLv, enemyLv);

            this._enemySummonCnt++;
            if (MNUserData.instance.GetStageData().enemyList.Count <= this._enemySummonCnt)
            {
                this._enemySummonCnt = 0;
            }
        }
    }

    /// <summary>
    /// Builds stage CardData, either from selectCard or from enemyList at the current summon
    /// counter, and takes the unit type from the card spec before creating the enemy.
    /// </summary>
    public void CreateStageEnemy(int starLv, int lv, eCard selectCard = eCard.None, int rNo = -1, double time = -9999d, Vector3 pos = default)
    {
        CardData cardData = new CardData();

        if (selectCard != eCard.None)
        {
            cardData._eCard = selectCard;
        }
        else
        {
            int userHeroNo = MNUserData.instance.GetStageData().enemyList[this._enemySummonCnt];
            cardData._eCard = MNSpecData.instance.GetCardData(userHeroNo).eCard;
        }

        CardBasic cardBasic = MNSpecData.instance.GetCardData(cardData._eCard);
        cardData._type = cardBasic.type;
        cardData._star = starLv;
        cardData._lv = lv;
        CreateEnemy(cardData, false, rNo, time, pos);
    }

    /// <summary>
    /// Schedules the card's summonCount instances 0.35 s apart; magic cards always get one. A time
    /// of -9999 means no network time was given. Otherwise GetDistanceTime's result decides the
    /// placement: a value of zero or below spawns at once with the x position shifted by moveSpeed
    /// times that value, for example speed 2 and -0.5 gives -1. A positive value delays the spawn
    /// by that many seconds.
    /// </summary>
    private void CreateEnemy(CardData cardData, bool wave = false, int rNo = -1, double time = -9999d, Vector3 pos = default, int aiIdx = 0)
    {     
        // Creation is skipped once either base is gone or dead, or while the result screen is
        // showing.
        if (instance == null || instance._myBaseChar == null || instance._myBaseChar._myStats.hp <= 0 || instance._enemyBaseChar == null || instance._enemyBaseChar._myStats.hp <= 0)
            return;
        
        if (CvsResult.instance != null && CvsResult.instance.gameObject.activeSelf)
            return;
        
        CardBasic cardBasic2 = MNSpecData.instance.GetCardData(cardData._eCard);
        int summonCnt = cardBasic2.summonCount;

        if (cardBasic2.type == eUnitType.Magic)
        {
            summonCnt = 1;
        }

        double distancTime = time;
        var time2 = time;
        for (int i = 0; i < summonCnt; i++)
        {
            int idx = i;

            Sequence cSeq = DOTween.Sequence();

            cSeq.InsertCallback(idx * 0.35f, () =>
            {
                if (distancTime != -9999d)
                {
                    distancTime = MNPhoton.instance.GetDistanceTime(distancTime);

                    if (distancTime <= 0)
                    {
                        float xyz = 0;
                        xyz = MNSpecData.instance.GetCardData(cardData._eCard).moveSpeed * (float)distancTime;
                        this.CreateEnemy2(idx, cardData, wave, rNo, time2, xyz, pos, aiIdx);
                    }
                    else
                    {
                        Sequence cSeq2 = DOTween.Sequence();
                        {
                            cSeq2.InsertCallback((float)distancTime, () =>
                            {
                                this.CreateEnemy2(idx, cardData, wave, rNo, time2, 0f, pos, aiIdx);
                            });
                        }
                    }
                }
                else
                    this.CreateEnemy2(idx, cardData, wave, rNo, time2, 0f, pos, aiIdx);

            });

            if (rNo != -1) // 포톤 생성 , 1회만 생성
                return;
        }
    }

    /// <summary>
    /// Places one pooled unit and initialises it. Team, run number, star and level are set before
    /// Init, which runs last.
    /// </summary>
    private void CreateEnemy2(int idx, CardData cardData, bool wave = false, int rNo = -1, double time = -9999d, float timeAddPosX = 0, Vector3 pos = default, int aiIdx = 0)
    {
        float y = 0;

        // The pool key is the eCard name, which must match the pooled prefab.
        GameObject go = MNObjectPool.Instance.PopFromPool(cardData._eCard.ToString(), null);

        Transform trans = go.transform;

        CharCharacter character = trans.GetComponent<CharCharacter>();

        CardBasic cardBasic = MNSpecData.instance.GetCardData(cardData._eCard);

        character._myStats.star = cardData._star;

        y = Util.GetUnitPosY(character);

        if (cardData._type == eUnitType.Magic)
        {
            character.GetComponent<CharSkill>().SetPhotonTime(time);
        }

        if (character._spineMesh != null)
        {
            if (character.GetCardData().summonPos == eSummonPos.Flying)
            {
                character._spineMesh.sortingLayerName = "FlyUnit";
                y -= GlobalNew.FLY_UNIT_POS_Y;
            }
            else
            {
                character._spineMesh.sortingLayerName = "Unit";
            }

            // The sorting order is y times 100, for example y 1.23 gives 123. The unit is placed
            // at -y, so units lower on screen draw on top. Flying units subtract FLY_UNIT_POS_Y
            // first, which also raises them.
            character._spineMesh.sortingOrder = (int)(y * 100);
        }

        character._stop = false;
        character.SetTeamType(aiIdx == 0 ? eTeamType.Enemy : eTeamType.My);
        // A network-supplied rNo is offset by 1000 per instance index. Otherwise a new enemy-range
        // number is issued, whatever aiIdx is.
        character._rNo = (rNo != -1 ? rNo + (idx * 1000) : this.GiveEnemyUnitRno());
        character._myStats.lv = cardData._lv;

        float x;
        if (aiIdx == 0)
            x = instance._enemySpawnPos.position.x;
        else
            x = instance._mySpawnPos.position.x;

        // Placement is chosen in priority order: AI modes with a nonzero summon range use Util's
        // AI position; an explicit pos is used next, except for magic with zero summon range,
        // which goes to the spawn x; then waves use the wave anchor; everything else uses the
        // side's spawn point.
        if ((MNUserData.instance._eArenaMode == eArenaMode.AITest || MNUserData.instance._eArenaMode == eArenaMode.AI) &&
            cardBasic.GetSummonRange(character._teamType) != 0)
        {
            trans.position = new Vector3(Util.GetAiUnitPosX(character._teamType, cardBasic.GetSummonRange(character._teamType)), -y, -3);
        }
        else if (pos != Vector3.zero)
        {
            if (cardBasic.summonRange == 0 && cardBasic.type == eUnitType.Magic)
            {
                trans.position = new Vector3(x, -y, -3);
            }
            else
            {
                trans.position = pos;
            }
        }
        else if (wave)
        {
            trans.position = new Vector3(instance._enemySpawnPos2.position.x + timeAddPosX + idx * 0.7f, -y, -3);

        }
        else
        {
            // Extra instances spread 0.7 apart, to the right for the enemy side and to the left
            // for the player side. Example: spawn x 8 and idx 2 on the enemy side gives x 9.4.
            trans.position = new Vector3(x + timeAddPosX + idx * (aiIdx == 0 ? 0.7f : -0.7f), -y, -3);
        }


        character.Init();
    }
    
    /// <summary>
    /// Returns both AI decks and creates fresh two-slot arrays for both AIs. Each AI starts with
    /// the same cost as the player does in Start.
    /// </summary>
    private void ResetDataAI()
    {
        MNUserData.instance.GetArenaAI(0).PushDeckCardData();
        MNUserData.instance.GetArenaAI(1).PushDeckCardData();

        this._drawCoolTimeAI = new float[2];
        this._aiDraowDelay = new float[2];
        this._aiTotalPlayTime = new float[2];
        this._aiCostCurTime = new float[2];
        this._aiHeroSkillPoint = new int[2];
        this._aiWildPoint = new int[2];

        this._aiCostCurTime[0] = 0;
        this._aiCostCurTime[0] += (this._costMaxTime / this._maxCost) * MNSpecData.instance._specArenaCoastStart;

        this._aiCostCurTime[1] = 0;
        this._aiCostCurTime[1] += (this._costMaxTime / this._maxCost) * MNSpecData.instance._specArenaCoastStart;

        // Only AITest runs two AIs. In AI mode, only index 0 gets cost and draw updates.
        this._aiCnt = MNUserData.instance._eArenaMode == eArenaMode.AITest ? 2 : 1;

        this._summonList = new List<CardData>[] { new List<CardData>(), new List<CardData>() };
        this._aiDeckList = new List<CardData>[] { new List<CardData>(), new List<CardData>() };
    }

    /// <summary>
    /// Creates the AI state, fills both AIs' labels and starts the decision coroutines by string
    /// name, so StopUpdate can stop them by the same name.
    /// </summary>
    private void StartAI()
    {
        this.ResetDataAI();

        this.RefreshHeroSkillPointAI(0);
        this.RefreshWildPointAI(0);

        this.RefreshHeroSkillPointAI(1);
        this.RefreshWildPointAI(1);

        this.StartCoroutine("UpdateLogic");

        if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
        {
            this.StartCoroutine("UpdateLogic2");
        }
    }

    /// <summary>
    /// Opening hand for the AIs. Each player deck slot gives one draw and merge for both AI
    /// indexes, including index 1 in AI mode.
    /// </summary>
    public void StartDrawAI()
    {
        if (MNUserData.instance.InGameType != eInGameType.PvP)
            return;

        if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            return;

        for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
        {
            this.AutoMergeAI(this.DrawCardAI(false, 0), 0);//뽑고 머지
            this.AutoMergeAI(this.DrawCardAI(false, 1), 1);//뽑고 머지
        }
    }

    /// <summary>
    /// Adds a random deck card to an AI hand. It returns null only when the hand already holds more
    /// than MAX_CARD_COUNT cards.
    /// </summary>
    public CardData DrawCardAI(bool wildCard = false, int aiIdx = -1)
    {
        if (this._aiDeckList[aiIdx].Count > MAX_CARD_COUNT)
            return null;

        CardData cardData = MNUserData.instance.GetArenaAI(aiIdx).GetRandomCardData();

        // A wild card reuses the random card object, overwritten as a star-1 WildCard, and is put
        // at the front of the hand.
        if (wildCard)
        {
            cardData._type = eUnitType.None;
            cardData._eCard = eCard.WildCard;
            cardData._wildCard = true;
            cardData._star = 1;
            this._aiDeckList[aiIdx].Insert(0, cardData);
        }
        else
        { 
            this._aiDeckList[aiIdx].Add(cardData);
        }

        CvsBattle.instance.RefreshCardUiAI(aiIdx);
        return cardData;
    }

    /// <summary>
    /// AI draw timer, working like UpdateMyDrawCard but with one slot per AI. _drawCoolTimeAI holds
    /// progress from 0 to 1, and burning doubles it.
    /// </summary>
    private void UpdateDrawCardAI()
    {



        if (MNUserData.instance.InGameType != eInGameType.PvP)
            return;

        if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            return;

        for (int i = 0; i < this._aiCnt; i++)
        {

            this._aiTotalPlayTime[i] += Time.deltaTime;

            if (this._aiDeckList[i].Count <= MAX_CARD_COUNT && this._drawCoolTimeAI[i] < 1f)
            {
                float plusTime = Time.deltaTime;

                if (this._burningCurTime >= this._burningTime)
                {
                    plusTime *= 2f;
                }

                this._aiDraowDelay[i] += plusTime;

                this._drawCoolTimeAI[i] = this._aiDraowDelay[i] / Util.GetDrawDelay(MNUserData.instance.GetArenaAI(i).GetDeckCount());

                if (this._aiDraowDelay[i] >= Util.GetDrawDelay(MNUserData.instance.GetArenaAI(i).GetDeckCount()))
                {
                    this.AutoMergeAI(this.DrawCardAI(false, i), i);//뽑고 머지
                    this._drawCoolTimeAI[i] = 0;
                    this._aiDraowDelay[i] = 0;
                }
            }
            else
            {
                // Parked at 99 so the AI draws as soon as its hand has room again, as the player's
                // timer does.
                this._aiDraowDelay[i] = 99f;
            }
        }
    }

    /// <summary>
    /// Merges a new card into the AI hand. First, a wild card upgrades a star-2 card to 3. Then the
    /// first same-card, same-star partner, or a wild partner, absorbs the new card and gains a
    /// star. The merge recurses while the result is below 3. Example: Knight★1 drawn into
    /// [Knight★1] removes the new card, turns the old one into ★2, then looks for another Knight★2.
    /// </summary>
    public void AutoMergeAI(CardData cardData, int aiIdx)
    {
        if (cardData == null || cardData._star == 3)
        {
            return;
        }

        CardData card;
        CardData wildCard = null;

        card = this._aiDeckList[aiIdx].Find((item) => { return item._star == 2 && item._wildCard == false; });
        wildCard = this._aiDeckList[aiIdx].Find((item) => { return item._wildCard == true; });

        if (card != null && wildCard != null)
        {
            this._aiDeckList[aiIdx].Remove(wildCard);
            card._star++;
        }

        for (int i = 0; i < this._aiDeckList[aiIdx].Count; i++)
        {
            CardData compareCard = this._aiDeckList[aiIdx][i];

            if (compareCard._star == 3)
                continue;

            if (cardData == compareCard)
                continue;

            // A wild partner is skipped when the new card is also wild. For a new card that is not
            // star 2, it is skipped on a 50% roll, since Random.Range(0, 2) yields 0 or 1.
            if (compareCard._wildCard)
            {
                if (cardData._wildCard)
                    continue;

                if (cardData._star != 2)
                {
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        continue;
                    }
                }
            }

            if ((compareCard._eCard == cardData._eCard && compareCard._star == cardData._star) ||
               (cardData._wildCard || compareCard._wildCard))
            {
                this._aiDeckList[aiIdx].Remove(cardData);

                // A wild partner takes on the new card's identity and type before its star rises.
                if (compareCard._wildCard)
                {
                    compareCard._eCard = cardData._eCard;
                    compareCard._wildCard = false;
                    compareCard._type = cardData._type;
                }

                compareCard._star++;
                CvsBattle.instance.RefreshCardUiAI(aiIdx);

                if (compareCard._star != 3)
                {
                    this.AutoMergeAI(compareCard, aiIdx);
                }

                return;
            }
        }
    }
    /// <summary>
    /// Scores a team's average unit advance from 0 to 100. Each Unit's x is shifted by the absolute
    /// x of my base and divided by the distance between the bases. Example: bases at -10 and 10
    /// make a unit at x 5 score 75, and for the Enemy team that is flipped to 25.
    /// </summary>
    private float GetValueA(eTeamType teamType) // 유닛 위치 
    {
        List<CharCharacter> list = MNBattle.instance.GetUnitList(teamType);

        // A list holding only the base scores 0.
        if (list.Count == 1)
            return 0;

        int cnt = 0;
        float length = Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x) + Mathf.Abs(MNBattle.instance._enemyBaseChar._transform.position.x);
        float myBaseX = Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x);
        float result = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._myStats.type == eUnitType.Unit)
            {
                cnt++;
                result += ((list[i]._transform.position.x + myBaseX) / length) * 100f;
            }
        }

        float value = result / cnt;

        if (teamType == eTeamType.Enemy)
        {
            value = 100f - value;
        }

        return value;
    }

    /// <summary>
    /// The base HP ratio scaled to 0–200, so 750 of 1000 HP gives 150.
    /// </summary>
    private float GetValueB(eTeamType teamType) // 기지 HP 
    {

        return 200f * ((float)MNBattle.instance.GetBaseChar(teamType)._myStats.hp / (float)MNBattle.instance.GetBaseChar(teamType)._beforeHp);
    }

    /// <summary>
    /// Sums AttackPowerCalculation over the team's Unit-type members, so bases and other types add
    /// nothing.
    /// </summary>
    private float GetUnitsValue(eTeamType teamType) // 유닛 액티브 공격력
    {
        List<CharCharacter> list = MNBattle.instance.GetUnitList(teamType);
        float result = 0;
        for (int i = 0; i < list.Count; i++)
        {

            if (list[i]._myStats.type == eUnitType.Unit)
            {
                result += this.AttackPowerCalculation(list[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Finds a team's most advanced Unit: the largest x for My and the smallest x for Enemy. It
    /// returns null when the team has no Unit.
    /// </summary>
    private CharCharacter GetForwardUnit(eTeamType teamType)
    {
        List<CharCharacter> list = MNBattle.instance.GetUnitList(teamType);
        CharCharacter character = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._myStats.type == eUnitType.Unit)
            {
                if (character == null)
                    character = list[i];

                if (teamType == eTeamType.My)
                {
                    if (character._transform.position.x < list[i]._transform.position.x)
                    {
                        character = list[i];
                    }
                }

                if (teamType == eTeamType.Enemy)
                {
                    if (character._transform.position.x > list[i]._transform.position.x)
                    {
                        character = list[i];
                    }
                }
            }

        }
        return character;
    }

    /// <summary>
    /// For either AI index, the "enemy" terms describe the side that AI spawns onto and the "my"
    /// terms the side it opposes, so the result is the AI's own score minus its opponent's. Each
    /// score is unit power plus 1.5 times GetValueA plus GetValueB. Example: 30 + 75 + 150 = 255
    /// against 20 + 60 + 200 = 280 gives -25.
    /// </summary>
    private float DangerValue(int aiIdx)
    {
        float myUnitCount = 1.5f;
        float myUnitRange = myUnitCount * GetValueA(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy);

        float enemyUnitCount = 1.5f;
        float enemyUnitRange = enemyUnitCount * GetValueA(aiIdx == 1 ? eTeamType.My : eTeamType.Enemy);
        float enemyBasePercent = GetValueB(aiIdx == 1 ? eTeamType.My : eTeamType.Enemy);

        float myBasePercent = GetValueB(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy);


        float enemyUnitAttack = GetUnitsValue(aiIdx == 1 ? eTeamType.My : eTeamType.Enemy) + enemyUnitRange + enemyBasePercent;
        float myUnitAttack = GetUnitsValue(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy) + myUnitRange + myBasePercent;

        print((enemyUnitAttack - myUnitAttack) + "          aiidx = " + aiIdx);
        return enemyUnitAttack - myUnitAttack;

    }

    /// <summary>
    /// Multiplies table factors for rank, level and star by the HP ratio. Values of 0 or below fall
    /// back to the first entry, and the tables cover levels 1–15, ranks 1–4 and stars 1–3. Example:
    /// rank 2, level 3 and star 2 at full HP give 12.4 × 1.2 × 2.5 = 37.2.
    /// </summary>
    private float AttackPowerCalculation(CharCharacter character)
    {
        float[] rankPower = new float[] { 10, 12.4f, 16.2f, 19.8f };
        float[] starPower = new float[] { 1, 2.5f, 5.6f };
        float[] levelPower = new float[] { 1, 1.1f, 1.2f, 1.31f, 1.44f, 1.57f, 1.73f, 1.89f, 2.08f, 2.28f, 2.52f, 2.74f, 3.02f, 3.31f, 3.63f };

        float levelPerAtt = levelPower[(character._myStats.lv > 0 ? character._myStats.lv - 1 : 0)];
        float rankPerAtt = rankPower[(character._myStats.rank > 0 ? character._myStats.rank - 1 : 0)];
        float starPerAtt = starPower[(character._myStats.star > 0 ? character._myStats.star - 1 : 0)];
        float hpPercentPerAtt = (float)character._myStats.hp / (float)character._beforeHp;

        return rankPerAtt * levelPerAtt * starPerAtt * hpPercentPerAtt;
    }

    /// <summary>
    /// Adds at most one card of the requested kind to the AI's summon queue. The card stays in the
    /// hand until SummonAI spends it.
    /// </summary>
    private void AddSummonAI(eAISummonType summonType, int aiIdx)
    {
        switch (summonType)
        {
            case eAISummonType.Normal:
                {
                    // Looks at the opposing team's front Unit. If one exists, the first non-wild
                    // star-3 Unit is preferred, then the first star-2 one.
                    CharCharacter character = this.GetForwardUnit(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy);

                    CardData card = null;

                    if (character != null)
                    {
                        int star = character._myStats.star;


                        for (int i = 3; i > 1; i--)
                        {

                            CardData suitCard = this._aiDeckList[aiIdx].Find((item) =>
                            {
                                return item._star == i && item._wildCard == false && item._type == eUnitType.Unit;
                            });

                            if (suitCard != null)
                            {

                                card = suitCard;
                                break;
                            }
                        }

                    }

                    if (card == null)
                    {
                        if (this._aiDeckList[aiIdx].Count == 0)
                            break;

                        // With no such pick, up to five random hand slots are tried for a non-wild
                        // Unit of star 2 or more. If all five miss, nothing is queued.
                        for (int i = 0; i < 5; i++)
                        {
                            int random = UnityEngine.Random.Range(0, this._aiDeckList[aiIdx].Count);
                            if (this._aiDeckList[aiIdx][random]._wildCard == false && this._aiDeckList[aiIdx][random]._type == eUnitType.Unit && this._aiDeckList[aiIdx][random]._star >= 2)
                            {
                                this._summonList[aiIdx].Add(this._aiDeckList[aiIdx][random]);
                                return;
                            }
                        }

                        return;
                    }

                    if (card != null)
                    {
                        this._summonList[aiIdx].Add(card);
                    }

                }

                break;
            case eAISummonType.Magic:
                {
                    // The target star for magic rises to 3 when the opposing list has more than 5
                    // entries. Otherwise it is the first non-wild magic card, unless one at the
                    // target star is found.
                    int star = 2;
                    if (this.GetEnemyUnitListAI(aiIdx).Count > 5)
                    {
                        star = 3;
                    }


                    CardData card = null;

                    for (int j = 0; j < this._aiDeckList[aiIdx].Count; j++)
                    {
                        if (this._aiDeckList[aiIdx][j]._wildCard == false && this._aiDeckList[aiIdx][j]._type == eUnitType.Magic)
                        {


                            if (card == null)
                            {
                                card = this._aiDeckList[aiIdx][j];
                            }

                            if (this._aiDeckList[aiIdx][j]._star == star)
                            {
                                card = this._aiDeckList[aiIdx][j];
                                break;
                            }
                        }
                    }


                    if (card != null)
                    {
                        this._summonList[aiIdx].Add(card);
                    }

                }

                break;

            case eAISummonType.FlyAttackUnit:

                for (int i = 0; i < this._aiDeckList[aiIdx].Count; i++)
                {
                    // A card is skipped here only when it is both not a Unit and star 1. The first
                    // card whose spec can target flying or all positions is queued.
                    if (this._aiDeckList[aiIdx][i]._type != eUnitType.Unit && this._aiDeckList[aiIdx][i]._star == 1)
                        continue;

                    CardBasic cardBasic = MNSpecData.instance.GetCardData(this._aiDeckList[aiIdx][i]._eCard);

                    if (cardBasic.targetPos == eSummonPos.All || cardBasic.targetPos == eSummonPos.Flying)
                    {
                        this._summonList[aiIdx].Add(this._aiDeckList[aiIdx][i]);
                        return;
                    }
                }

                break;

            case eAISummonType.MeleeTank:

                for (int i = 0; i < this._aiDeckList[aiIdx].Count; i++)
                {
                    if (this._aiDeckList[aiIdx][i]._type != eUnitType.Unit)
                        continue;

                    CardBasic cardBasic = MNSpecData.instance.GetCardData(this._aiDeckList[aiIdx][i]._eCard);

                    if (cardBasic.trait == eUnitTrait.Tanker || cardBasic.trait == eUnitTrait.Melee)
                    {
                        this._summonList[aiIdx].Add(this._aiDeckList[aiIdx][i]);
                        return;
                    }
                }

                break;

            case eAISummonType.Star3Unit:
                {
                    CardData card = this._aiDeckList[aiIdx].Find((item) =>
                    {
                        return item._star == 3 && item._wildCard == false && item._type == eUnitType.Unit;
                    });

                    if (card != null)
                    {
                        this._summonList[aiIdx].Add(card);
                        return;
                    }
                }
                break;

        }
    }

    /// <summary>
    /// Tries to spend the head of the queue. It is removed only when SummonAI succeeds, so an
    /// unaffordable card blocks the queue until cost refills.
    /// </summary>
    private void UpdateSummonAI(int aiIdx)
    {

        if (MNUserData.instance._battleEnd)
        {
            return;
        }

        if (this._summonList[aiIdx].Count == 0)
            return;

        if (this.SummonAI(this._summonList[aiIdx][0], aiIdx))
        {
            this._summonList[aiIdx].RemoveAt(0);
        }
    }

    /// <summary>
    /// Rolls an integer from 0 to 99, so percent 30 passes on 30 of the 100 values. Percent 100 or
    /// more always passes and 0 or less never does.
    /// </summary>
    public bool RandomCheck(float percent)
    {
        int value = UnityEngine.Random.Range(0, 100);

        if (value < percent)
            return true;

        return false;
    }

    /// <summary>
    /// Counts Unit-type entries on the side this AI fights against.
    /// </summary>
    private int GetUnitCount(int aiIdx)
    {
        int unitCnt = 0;
        for (int i = 0; i < instance.GetEnemyUnitListAI(aiIdx).Count; i++)
        {

            if (instance.GetEnemyUnitListAI(aiIdx)[i]._myStats.type == eUnitType.Unit)
            {
                unitCnt++;
            }
        }
        return unitCnt;
    }

    /// <summary>
    /// Decision step, skipped while the queue holds a card. If the opponent has a Unit on the
    /// field, the threat logic decides. Otherwise a Normal summon is rolled only when cost is full
    /// (CostMaxCURate) or the hand is full (CardMaxCURate).
    /// </summary>
    private void ControllerLogic(int aiIdx)
    {
        if (this._summonList[aiIdx].Count != 0)
            return;


        if (GetUnitCount(aiIdx) >= 1)
        {
            this.DangerLogic(aiIdx);
            return;
        }
        {
            // Whole cost points from stored time. For example, 29.9 of 30 s with 10 points gives
            // 9, which is not full.
            int cost = (int)((this._aiCostCurTime[aiIdx] / this._costMaxTime) * this._maxCost);

            if ((cost >= this._maxCost) && RandomCheck(MNUserData.instance.GetArenaAI(aiIdx).CostMaxCURate))
            {
                this.AddSummonAI(eAISummonType.Normal, aiIdx);
                return;
            }
            else if ((this._aiDeckList[aiIdx].Count >= MAX_CARD_COUNT) && RandomCheck(MNUserData.instance.GetArenaAI(aiIdx).CardMaxCURate))
            {
                this.AddSummonAI(eAISummonType.Normal, aiIdx);
                return;
            }
        }
    }

    /// <summary>
    /// True if the hand has a non-wild magic card whose IptTgt reaches flying units, or a Unit
    /// whose targetPos does.
    /// </summary>
    private bool FlyUnitAttackCardCheck(int aiIdx)
    {
        for (int i = 0; i < this._aiDeckList[aiIdx].Count; i++)
        {
            if (this._aiDeckList[aiIdx][i]._wildCard)
                continue;
            CardBasic cardBasic = MNSpecData.instance.GetCardData(this._aiDeckList[aiIdx][i]._eCard);
            if (cardBasic.type == eUnitType.Magic)
            {
                if (cardBasic.IptTgt == eSummonPos.Flying || cardBasic.IptTgt == eSummonPos.All)
                {
                    return true;
                }
            }

            if (cardBasic.type == eUnitType.Unit)
            {
                if (cardBasic.targetPos == eSummonPos.Flying || cardBasic.targetPos == eSummonPos.All)
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Magic-only version of FlyUnitAttackCardCheck.
    /// </summary>
    private bool FlyUnitAttackMagicCheck(int aiIdx)
    {
        for (int i = 0; i < this._aiDeckList[aiIdx].Count; i++)
        {
            if (this._aiDeckList[aiIdx][i]._wildCard)
                continue;

            CardBasic cardBasic = MNSpecData.instance.GetCardData(this._aiDeckList[aiIdx][i]._eCard);
            if (cardBasic.type == eUnitType.Magic)
            {
                if (cardBasic.IptTgt == eSummonPos.Flying || cardBasic.IptTgt == eSummonPos.All)
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Checks the AI's own field, base included, for any Melee or Tanker trait.
    /// </summary>
    private bool MyTankerMeleeUnitCheck(int aiIdx)
    {
        List<CharCharacter> characterList = MNBattle.instance.GetMyUnitListAI(aiIdx);

        for (int i = 0; i < characterList.Count; i++)
        {

            if (characterList[i]._myStats.trait == eUnitTrait.Melee || characterList[i]._myStats.trait == eUnitTrait.Tanker)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the AI's hand for a Unit card whose spec trait is Melee or Tanker.
    /// </summary>
    private bool MyDeckTankerMeleeUnitCheck(int aiIdx)
    {
        for (int i = 0; i < instance._aiDeckList[aiIdx].Count; i++)
        {
            if (this._aiDeckList[aiIdx][i]._type != eUnitType.Unit)
                continue;

            CardBasic cardBasic = MNSpecData.instance.GetCardData(this._aiDeckList[aiIdx][i]._eCard);

            if (cardBasic.trait == eUnitTrait.Melee || cardBasic.trait == eUnitTrait.Tanker)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reply to a flying front unit. Anti-air magic comes first; then an anti-air Unit if a melee
    /// or tank is already fielded; then a melee or tank queued ahead of the anti-air Unit if only
    /// the hand has one. If the hand cannot hit air at all, it falls back to a Normal summon.
    /// dangerMode switches each roll to the Dan* rates.
    /// </summary>
    private void FlyUnitLogic(bool dangerMode, int aiIdx)
    {
        if (this.FlyUnitAttackCardCheck(aiIdx))
        {
            if (this.FlyUnitAttackMagicCheck(aiIdx))
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanMCURate : MNUserData.instance.GetArenaAI(aiIdx).MCURate;

                if (this.RandomCheck(percent))
                {
                    this.AddSummonAI(eAISummonType.Magic, aiIdx);
                }

            }
            else if (this.MyTankerMeleeUnitCheck(aiIdx))
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;

                if (this.RandomCheck(percent))
                {
                    this.AddSummonAI(eAISummonType.FlyAttackUnit, aiIdx);
                }
            }
            else if (this.MyDeckTankerMeleeUnitCheck(aiIdx))
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;

                if (this.RandomCheck(percent))
                {
                    this.AddSummonAI(eAISummonType.MeleeTank, aiIdx);
                    this.AddSummonAI(eAISummonType.FlyAttackUnit, aiIdx);
                }
            }
            else
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;

                if (this.RandomCheck(percent))
                {
                    this.AddSummonAI(eAISummonType.FlyAttackUnit, aiIdx);
                }
            }

        }
        else
        {
            float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;

            if (this.RandomCheck(percent))
            {
                this.AddSummonAI(eAISummonType.Normal, aiIdx);
            }

        }
    }
    /// <summary>
    /// ControllerLogic calls this only after GetUnitCount found a Unit on the opposing list, so
    /// GetForwardUnit returns a unit here.
    /// </summary>
    private void DangerLogic(int aiIdx)
    {
        bool dangerMode = false;

        bool flyUnitMode = this.GetForwardUnit(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy)._myStats.summonPos == eSummonPos.Flying;

        float val = this.DangerValue(aiIdx);


        // Danger applies when the score difference is below DanP × 100. With DanP 0.2, a value of
        // -25 is under the threshold of 20.
        if ((val >= MNUserData.instance.GetArenaAI(aiIdx).DanP * 100f))
        {
            dangerMode = false;
        }
        else
        {
            dangerMode = true;
        }

        CardData magicCardData = this._aiDeckList[aiIdx].Find((item) => { return item._type == eUnitType.Magic; });


        // The magic branch runs when the hand holds magic, Util confirms a target in its summon
        // range, and no magic is already queued.
        if (magicCardData != null && Util.GetMagicTargetCheck(aiIdx == 0 ? eTeamType.Enemy : eTeamType.My, MNSpecData.instance.GetCardData(magicCardData._eCard).GetSummonRange((aiIdx == 0 ? eTeamType.Enemy : eTeamType.My)))
                && !this._summonList[aiIdx].Exists((item) => { return item._type == eUnitType.Magic; }))
        {
            if (flyUnitMode)
            {
                this.FlyUnitLogic(dangerMode, aiIdx);
            }
            else
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanMCURate : MNUserData.instance.GetArenaAI(aiIdx).MCURate;
                if (this.RandomCheck(percent))
                {
                    this.AddSummonAI(eAISummonType.Magic, aiIdx);
                }
            }
        }
        else
        {
            // Otherwise a counter card chosen by Util for the opposing front unit is queued on a
            // successful roll. With none, the flying or normal fallback applies.
            CardData card = Util.GetCounterCard(this._aiDeckList[aiIdx], this.GetForwardUnit(aiIdx == 0 ? eTeamType.My : eTeamType.Enemy));
            if (card != null)
            {
                float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;
                if (this.RandomCheck(percent))
                {
                    this._summonList[aiIdx].Add(card);
                }
            }
            else
            {
                if (flyUnitMode)
                {
                    this.FlyUnitLogic(dangerMode, aiIdx);
                }
                else
                {

                    float percent = dangerMode ? MNUserData.instance.GetArenaAI(aiIdx).DanCURate : MNUserData.instance.GetArenaAI(aiIdx).CURate;
                    if (this.RandomCheck(percent))
                    { 
                        this.AddSummonAI(eAISummonType.Normal, aiIdx);
                    }

                }
            }
        }
    }

    /// <summary>
    /// AI 0's decision loop. It waits a random time between CostOverDealy and DecDelay seconds in
    /// scaled time, and acts only while the battle is running.
    /// </summary>
    private IEnumerator UpdateLogic()
    {
        while (true)
        {
            if (MNUserData.instance._battleEnd == false)
            {
                this.ControllerLogic(0);
                this.UpdateSummonAI(0);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(MNUserData.instance.GetArenaAI(0).CostOverDealy, MNUserData.instance.GetArenaAI(0).DecDelay));
        }
    }

    /// <summary>
    /// AI 1's loop, started only in AITest.
    /// </summary>
    private IEnumerator UpdateLogic2()
    {
        while (true)
        {
            if (MNUserData.instance._battleEnd == false)
            {
                this.ControllerLogic(1);
                this.UpdateSummonAI(1);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(MNUserData.instance.GetArenaAI(1).CostOverDealy, MNUserData.instance.GetArenaAI(1).DecDelay));
        }

    }

    /// <summary>
    /// A card costs one point per star. With 3 s per point a star-2 card needs 6 s of stored AI
    /// cost. On success the unit spawns for this AI's side, the card leaves the hand, and UseCostAI
    /// deducts the cost and awards wild points.
    /// </summary>
    public bool SummonAI(CardData cardData, int aiIdx)
    {
        float value = (this._costMaxTime / this._maxCost) * cardData._star;

        if (value <= this._aiCostCurTime[aiIdx])
        {
            this.CreateEnemy(cardData, false, -1, -9999d, default, aiIdx);
            this._aiDeckList[aiIdx].Remove(cardData);
            this.UseCostAI(cardData._star, aiIdx);
            CvsBattle.instance.RefreshCardUiAI(aiIdx);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Per-AI cost refill, working like UpdateCost. AI 0 drives the AI gauge, while AI 1 writes to
    /// the player's gauge, which UpdateTime leaves to the AI in AITest.
    /// </summary>
    public void UpdateCostAI()
    {
        if (MNUserData.instance.InGameType != eInGameType.PvP)
            return;

        if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            return;

        if (!this._costUpdate)
            return;

        for (int i = 0; i < this._aiCnt; i++)
        {
            if (this._burningCurTime >= this._burningTime)
            {
                this._aiCostCurTime[i] += Time.deltaTime * 2;
            }
            else
            {
                this._aiCostCurTime[i] += Time.deltaTime;
            }

            if (this._costMaxTime <= this._aiCostCurTime[i])
            {
                this._aiCostCurTime[i] = this._costMaxTime;
            }

            if (i == 0)
            {
                CvsBattle.instance._aiCostSlider.value = this._aiCostCurTime[i] / this._costMaxTime;
                CvsBattle.instance._txtAiCost.text = ((int)((this._aiCostCurTime[i] / this._costMaxTime) * this._maxCost)).ToString();
            }
            else
            {
                CvsBattle.instance._costSldier.value = this._aiCostCurTime[i] / this._costMaxTime;
                CvsBattle.instance._txtCost.text = ((int)((this._aiCostCurTime[i] / this._costMaxTime) * this._maxCost)).ToString();
            }
        }
    }

    /// <summary>
    /// Deducts the same star-based cost as SummonAI and credits the spent points as wild points.
    /// </summary>
    public bool UseCostAI(int cost, int aiIdx)
    {
        float value = (this._costMaxTime / this._maxCost) * cost;

        if (value <= this._aiCostCurTime[aiIdx])
        {
            this._aiCostCurTime[aiIdx] -= value;
            this.UpdateCostAI();
            this.WildPointUpAI(cost, aiIdx);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// At WILD_MAX_POINT, with room in the hand, the counter resets to 0 and any surplus is
    /// dropped. The first star-2 card becomes star 3, or a wild card is drawn if there is none.
    /// While the hand is full, points keep accumulating.
    /// </summary>
    public void WildPointUpAI(int point, int aiIdx)
    {
        this._aiWildPoint[aiIdx] += point;

        if (CvsBattle.instance.WILD_MAX_POINT <= this._aiWildPoint[aiIdx] && this._aiDeckList[aiIdx].Count < MAX_CARD_COUNT)
        {
            this._aiWildPoint[aiIdx] = 0;
            CardData card = this._aiDeckList[aiIdx].Find((item) => { return item._star == 2; });
            if (card != null)
            {
                card._star = 3;
                CvsBattle.instance.RefreshCardUiAI(aiIdx);
            }
            else
            {
                this.DrawCardAI(true, aiIdx);
            }
        }

        this.RefreshWildPointAI(aiIdx);
    }

    /// <summary>
    /// Writes the wild counter to AI 0's or AI 1's label.
    /// </summary>
    public void RefreshWildPointAI(int aiIdx)
    {
        if (aiIdx == 0)
            CvsBattle.instance._txtAiWild.text = "Wild:" + this._aiWildPoint[aiIdx] + "/" + CvsBattle.instance.WILD_MAX_POINT;
        else
            CvsBattle.instance._txtAiWild2.text = "Wild:" + this._aiWildPoint[aiIdx] + "/" + CvsBattle.instance.WILD_MAX_POINT;
    }

    /// <summary>
    /// Fires the base's hero skill once enough points are stored: AI 0 uses _aiHeroSkillCool and AI
    /// 1 uses _heroSkillCool. AI 1 is ignored in AI mode.
    /// </summary>
    public void UseHeroSkillAI(int aiIdx)
    {
        if (MNUserData.instance._eArenaMode == eArenaMode.AI && aiIdx == 1)
            return;

        int pointCnt = aiIdx == 0 ? MNSpecData.instance._aiHeroSkillCool : MNSpecData.instance._heroSkillCool;

        if (this._aiHeroSkillPoint[aiIdx] >= pointCnt)
        {
            bool result = aiIdx == 0 ? instance._enemyBaseChar.OnHeroSkill() : instance._myBaseChar.OnHeroSkill();

            if (result)
            {
                this._aiHeroSkillPoint[aiIdx] = 0;
                this.RefreshHeroSkillPointAI(aiIdx);
            }
            else
            {
                // If the skill cannot fire, points are kept and it retries every second through a
                // tween tagged "UseHeroSkillAI", which StopUpdate kills by id.
                DOTween.Sequence().InsertCallback(1f, () =>
                {
                    this.UseHeroSkillAI(aiIdx);
                }).SetId("UseHeroSkillAI");

            }

        }
    }

    /// <summary>
    /// Adds skill points in arena AI modes, tries to fire the skill, then refreshes the label.
    /// </summary>
    public void HeroSkillPointUpAI(int point, int aiIdx)
    {
        if (MNUserData.instance.InGameType != eInGameType.PvP)
            return;

        if (MNUserData.instance._eArenaMode == eArenaMode.Click)
            return;

        this._aiHeroSkillPoint[aiIdx] += point;
        this.UseHeroSkillAI(aiIdx);
        this.RefreshHeroSkillPointAI(aiIdx);
    }

    /// <summary>
    /// Shows the stored points against the same threshold that UseHeroSkillAI uses for that index.
    /// </summary>
    public void RefreshHeroSkillPointAI(int aiIdx)
    {
        int cool = aiIdx == 0 ? MNSpecData.instance._aiHeroSkillCool : MNSpecData.instance._heroSkillCool;


        if (aiIdx == 1)
        {
            CvsBattle.instance._txtAiSkill2.text = "Skill:" + this._aiHeroSkillPoint[aiIdx] + "/" + cool;
        }
        else
        {
            CvsBattle.instance._txtAiSkill.text = "Skill:" + this._aiHeroSkillPoint[aiIdx] + "/" + cool;
        }
    }
}
