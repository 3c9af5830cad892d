/*
 * A warrior unit that taunts nearby opposing units once it reaches merge level 2, which
 * StatAtMergeLv turns on from Init. After the cool-time bar finishes, OnReadyUseProvoke sets the
 * ready flag. Each UpdateFSM tick then calls ProvokEnemyCheck until a qualifying enemy is in
 * range, and that call starts the skill animation and effect. Skill claims up to _provokeTgtCnt
 * enemies by pointing their _provTarget at this warrior, and DelayAfterSkill restarts the
 * cooldown. On every tick while not waiting to fire, ProvokDistanceCheck releases claimed enemies
 * that have left range.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CharOrcWarrior : CharCharacter
{
    #region 멤버 변수

    /// <summary>
    /// Gates all of UpdateFSM. It stays false at merge level 1, becomes true only in StatAtMergeLv
    /// case 2, and Death clears it again.
    /// </summary>
    private bool _updateFSM = false;
    /// <summary>
    /// Enemies this warrior has claimed. Every entry has _provTarget set to this warrior, so
    /// removing an entry must also clear that field.
    /// </summary>
    private List<CharCharacter> _provTargetList = new List<CharCharacter>();
    private float _probabilityProvoke;
    private float _coolTimeProvoke;
    /// <summary>
    /// Cap on how many enemies one Provok call may claim, taken from base TgtCnt plus the merge
    /// bonuses.
    /// </summary>
    private int _provokeTgtCnt;
    /// <summary>
    /// Set only by OnReadyUseProvoke, which runs through the cool-time bar callback. Without a bar
    /// it never becomes true and the provoke never fires.
    /// </summary>
    private bool _readyToUseProvoke = false;

    #endregion 멤버 변수

    #region CharCharacter오버라이드

    public override void Init()
    {
        base.Init();
        // A reused warrior holds no targets from an earlier life.
        _provTargetList.Clear();
        // Merge setup runs after base.Init, so it reads the stats that Init has just prepared.
        StatAtMergeLv(_myStats.star);
    }

    public override int Attack(CCData ccData = null,
                       int addDamage = 0,
                       string hitEffectName = "",
                       CCData[] ccDataList = null,
                       float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_attack", 1.0f);
        return base.Attack(ccData, addDamage, hitEffectName);
    }

    public override void UpdateFSM()
    {
        if (!_updateFSM) return;
        if (_readyToUseProvoke)
        {
            // Stays true while no qualifying enemy is in range, so the check repeats on the next
            // tick. It turns false on the tick the skill starts.
            _readyToUseProvoke = !ProvokEnemyCheck();
        }
        // Runs on the same tick the skill starts as well as on every waiting tick.
        if (!_readyToUseProvoke)
        {
            ProvokDistanceCheck();
        }
    }

    public override void Death()
    {
        // Cleared before base.Death so no further provoke or range checks run for a dead warrior.
        _updateFSM = false;
        base.Death();
    }

    public override void Skill()
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_provoke_01");

        GameObject go = MNObjectPool.Instance.PopFromPool("FX_OrcWarrior_provocation_001");
        // The effect is parented to the warrior at its local origin, so it follows the unit.
        go.transform.SetParent(_transform);
        go.transform.localScale = Vector3.one * 1.0f;
        go.transform.localPosition = Vector3.zero;

        Provok();
    }

    public override void DelayAfterSkill()
    {
        if (_coolTimeBar != null)
        {
            // Restarts the cooldown after every use, and its callback re-arms _readyToUseProvoke.
            _coolTimeBar.StartCoolTime(_coolTimeProvoke, true, OnReadyUseProvoke);
        }
        base.DelayAfterSkill();
    }
    #endregion CharCharacter오버라이드

    #region 기본src
    /*소환시 유도*/

    private void Provok()
    {
        // A warrior on team None gets no list and claims nothing.
        List<CharCharacter> targets = null;

        if (_teamType == eTeamType.My)
            targets = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            targets = MNBattle.instance._myList;

        if (targets == null)
            return;

        int targetCnt = 0;

        for (int i = 0; i < targets.Count; i++)
        {
            // Skips enemies this warrior already holds and enemies another unit already provokes,
            // so each enemy has at most one provoker.
            if (!_provTargetList.Contains(targets[i]))
            {
                if (targets[i]._provTarget != null)
                    continue;
                if (targets[i]._myStats.hp <= 0)
                    continue;
                // The cap is checked only after the hp and provoker filters. For example, with a
                // cap of 2 the loop breaks at the first living, unprovoked enemy it meets after
                // two claims.
                if (targetCnt >= _provokeTgtCnt)
                    break;
                // Range is the card's IptZone plus this unit's hitRange.
                if (HitTest(targets[i], GetCardData().IptZone + _myStats.hitRange))
                {
                    if (targets[i]._myStats.type != eUnitType.Unit)
                        continue;
                    if (targets[i]._myStats.targetPos == eSummonPos.Object)
                        continue;
                    // Ground units always qualify. Flying units qualify only when this warrior's
                    // targetPos is All or Flying.
                    if (targets[i]._myStats.summonPos == eSummonPos.Ground ||
                    (targets[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (targets[i]._teamType != eTeamType.None)
                        {
                            _provTargetList.Add(targets[i]);
                            targets[i]._provTarget = this;
                            targetCnt++;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Releases claimed enemies that are out of range. The i-- makes the next pass read the element
    /// that shifted into the freed slot.
    /// </summary>
    private void ProvokDistanceCheck()
    {
        for (int i = 0; i < _provTargetList.Count; ++i)
        {
            if (!HitTest(_provTargetList[i], GetCardData().IptZone + _myStats.hitRange))
            {
                _provTargetList[i]._provTarget = null;
                _provTargetList.RemoveAt(i);
                i--;
            }
        }
    }

    private bool OnReadyUseProvoke()
    {
        _readyToUseProvoke = true; return false;
    }

    /// <summary>
    /// Uses the same filters as Provok but ignores existing claims and provokers and has no count
    /// cap. The skill can therefore start even when every enemy in range is already provoked, and
    /// then Provok claims none.
    /// </summary>
    bool ProvokEnemyCheck()
    {
        List<CharCharacter> targets = null;

        if (_teamType == eTeamType.My)
            targets = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            targets = MNBattle.instance._myList;

        if (targets == null)
            return false;

        for (int i = 0; i < targets.Count; ++i)
        {
            if (targets[i]._myStats.hp <= 0)
                continue;

            if (HitTest(targets[i], GetCardData().IptZone + _myStats.hitRange))
            {
                if (targets[i]._myStats.type != eUnitType.Unit)
                    continue;
                if (targets[i]._myStats.targetPos == eSummonPos.Object)
                    continue;
                if (targets[i]._myStats.summonPos == eSummonPos.Ground ||
                (targets[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                {
                    if (targets[i]._teamType != eTeamType.None)
                    {
                        SetAnimation(eState.Skill);
                        SkillEffect(0.25f, null);
                        // Stops at the first match, which tells UpdateFSM to stop waiting.
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void StatAtMergeLv(int lv)
    {
        // Reset first so that level 1 leaves the FSM off.
        _updateFSM = false;

        _provokeTgtCnt = _myStats.TgtCnt;

        switch (lv)
        {
            #region 1성 머지
            // Level 1 has no provoke, so the bar is hidden.
            case 1: if (_coolTimeBar != null) _coolTimeBar.Show(false); break;
            #endregion

            #region 2성 머지
            case 2:
                #region 변수 지정
                _updateFSM = true;
                _probabilityProvoke = _myStats.SkPer1;
                // Both float fields are truncated before use. For example, TgtCnt 1, Mg2AyV 1.9,
                // LvAy1V 1.5 and UserAbilLv1 2 give 1 + 1 + 1*2 = 4.
                _provokeTgtCnt += (int)_myStats.Mg2AyV + (int)_myStats.LvAy1V * _myStats.UserAbilLv1;
                _coolTimeProvoke = _myStats.IptTime;
                #endregion

                #region 쿨타임바 생성
                CreateCoolTimeBar();
                if (_coolTimeBar != null)
                {
                    // Starts the first cooldown at merge, so the first provoke waits IptTime.
                    _coolTimeBar.StartCoolTime(_coolTimeProvoke, true, OnReadyUseProvoke);
                }
                #endregion
                break; 
            #endregion

            #region 3성 머지
            case 3:
                #region 추가 수치 적용
                // The sum is truncated after the multiply. For example, Mg3AyV 50 + LvAy2V 2.5 * 3
                // = 57.5 adds 57 hp.
                _myStats.hp += (int)(_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2);

                // Both hp baselines and the bar are moved to the raised hp so it reads as full
                // health.
                _originalBeforeHp = _myStats.hp;
                _beforeHp = _myStats.hp;
                _hpBar.RefreshHp(true);
                #endregion

                // Level 3 then also runs the whole level 2 setup.
                goto case 2;
            #endregion
        }
    }

    public bool CalcProbablity(float probability)
    {
        // probability is a percentage. Unity's float Random.Range includes both ends, so 100
        // always passes and 0 passes only on an exact 0 roll.
        return Random.Range(0.0f, 100.0f) <= probability;
    }
    #endregion 기본src
}
