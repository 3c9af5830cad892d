/*
 * Runs a repeating seduction skill next to a basic attack that can add bleeding. While the skill
 * is ready and the succubus is not a pig, UpdateFSM fills the cooldown; once it is full,
 * TrySeduceEnemy reserves the first eligible, unreserved enemy in reach and plays a ground or air
 * skill animation. Skill then plays a moving effect, and DoSeduceEnemy applies Seduction to up to
 * TgtCnt eligible enemies, clears the reservation and stops the cooldown. When a seduction ends,
 * ReleasedTargetsCC runs the cooldown bar, and its completion calls UsedSkill to make the skill
 * ready again. The _reservedSeduction flag on each target is shared by every caster.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharSuccubus : CharCharacter
{
    private float _seductionCoolTime = 10;          // 쿨타임
    private float _seductionCoolTimeMax = 10;       // 쿨타임 맥스값
    /// <summary>
    /// Minimum star levels: two turns on bleeding for attacks, and three turns on the stat bonuses
    /// carried by the seduction effect.
    /// </summary>
    int _bleedSkillMergeLevel = 2;
    int _addtiveAbilityMergeLevel = 3;
    CharCharacter _seducedTarget;
    float _bleedDamage;
    float _seducedEnemyAdditiveHpRatio;
    float _seducedEnemyAdditiveAttackRatio;
    [SerializeField] Transform _skillStartPos;
    [SerializeField] Transform _skillEndPos;

    /// <summary>
    /// Holds the one enemy reserved between TrySeduceEnemy and DoSeduceEnemy. It is cleared on
    /// cast, on death, or on being turned into a pig.
    /// </summary>
    CharCharacter _reservedSeductionTargets;
    private bool _readyToUseSeduction = true;        // 사용 가능한상태인가.

    public override void Init()
    {
        base.Init();

        // The succubus cannot be seduced herself.
        _ccSkill.AddImmuneType(eCCType.Seduction);
        CreateCoolTimeBar();

        //Seduction
        _readyToUseSeduction = true;
        // The cooldown shrinks with ability level. For example, SkPer1 12 and LvAy1V 0.5 at level
        // 4 give 10 seconds. Starting the cooldown full lets the first cast happen at once.
        _seductionCoolTimeMax = _myStats.SkPer1 - (_myStats.LvAy1V * _myStats.UserAbilLv1);
        _seductionCoolTime = _seductionCoolTimeMax;
        // Bleed damage is a percent of attack. For example, attack 200 with Mg2AyV 15 gives 30.
        _bleedDamage = _myStats.attack * _myStats.Mg2AyV * 0.01f;
        if ( _addtiveAbilityMergeLevel <= _myStats.star)
        {
            _seducedEnemyAdditiveAttackRatio = _myStats.Mg3AyV * 0.01f;
            // The HP ratio gains the level bonus, but the attack ratio does not. For example,
            // Mg3AyV 20 and LvAy2V 5 at level 2 give 0.2 for attack and 0.3 for HP.
            _seducedEnemyAdditiveHpRatio = (_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2)) * 0.01f;
        }
        else
        {
            _seducedEnemyAdditiveAttackRatio = 0;
            _seducedEnemyAdditiveHpRatio = 0;
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_undead_succubus_attack");

        if(  _bleedSkillMergeLevel <= _myStats.star )
        {
            CCData data = new CCData();
            data._type = eCCType.Bleeding;
            data._time = _myStats.SkPer2;
            data._value = _bleedDamage;

            if(null == ccDataList)
            {
                // The bleed entry is added to a new array, so the caller's array is left as it
                // was.
                ccDataList = new CCData[] { data };
            }
            else
            {
                List<CCData> tempList = new List<CCData>();
                tempList.AddRange(ccDataList);
                tempList.Add(data);
                ccDataList = tempList.ToArray();
            }

            return base.Attack(ccData, addDamage, hitEffectName, ccDataList, addAttackRange);
        }

        return base.Attack(ccData, addDamage, hitEffectName, ccDataList, addAttackRange);
    }

    private void TrySeduceEnemy()
    {
        List<CharCharacter> enemyList = null;
        if (_teamType == eTeamType.My)
        {
            enemyList = MNBattle.instance.GetUnitList(eTeamType.Enemy);
        }
        else if (_teamType == eTeamType.Enemy)
        {
            enemyList = MNBattle.instance.GetUnitList(eTeamType.My);
        }
        
        // Only the first eligible, unreserved enemy in reach is reserved. Reach is IptZone while
        // moving and IptZone + 1.5 when not.
        for(int i = 0; i < enemyList.Count; ++i)
        {
            if(IsAbleToSeduceTarget(enemyList[i]))
            {
                if(enemyList[i]._reservedSeduction == true)
                {
                    continue;
                }

                // 유혹 준비 
                if (HitTest(enemyList[i], (IsMoving()? _myStats.IptZone :  _myStats.IptZone + 1.5f )) == true)
                {
                    _reservedSeductionTargets = enemyList[i];
                    _reservedSeductionTargets._reservedSeduction = true;

                    // Ground summons get Skill01; any other summon position gets Skill02.
                    if (eSummonPos.Ground == enemyList[i]._myStats.summonPos)
                    {
                        SetAnimation(eState.Skill01);
                    }
                    else
                    {
                        SetAnimation(eState.Skill02);
                    }

                    SkillEffect(0.25f);

                    return; 
                }
            }
        }
    }

    private void DoSeduceEnemy()
    {
        List<CharCharacter> enemyList = null;
        if (_teamType == eTeamType.My)
        {
            enemyList = MNBattle.instance.GetUnitList(eTeamType.Enemy);
        }
        else if (_teamType == eTeamType.Enemy)
        {
            enemyList = MNBattle.instance.GetUnitList(eTeamType.My);
        }

        int seducedTargetCount = 0; // 유혹성공감소나올때까지돔.

        for (int i = 0; i < enemyList.Count; ++i)
        {
            if (seducedTargetCount >= _myStats.TgtCnt)
                break;

            // 유혹할수있는 대상인가
            if (IsAbleToSeduceTarget(enemyList[i]))
            {
                // There is no reservation check here, so the reserved target and others in reach
                // can all be seduced, up to TgtCnt. Each success sets the cooldown to zero.
                if (HitTest(enemyList[i], (IsMoving() ? _myStats.IptZone : _myStats.IptZone + 1.5f)) == true)
                {
                    // 유혹 시전 
                    _seductionCoolTime = 0;

                    CCData ccData = new CCData();
                    ccData._type = eCCType.Seduction;
                    ccData._time = _myStats.IptTime;
                    ccData._value = _seducedEnemyAdditiveAttackRatio;
                    ccData._value2 = _seducedEnemyAdditiveHpRatio;
                    ccData._sender = this;

                    enemyList[i]._ccSkill.AddCC(ccData);
                    seducedTargetCount++;
                }
            }
        }

        // If nobody was seduced, readiness stays on and the cooldown stays full, so TrySeduceEnemy
        // can try again on a later update.
        if (0 < seducedTargetCount)
        {
            MGSound.instance.playEff("tws_sfx_undead_succubus_casting");
            _readyToUseSeduction = false;
        }

        // The reservation is released so other casters may target that unit again.
        if (null != _reservedSeductionTargets)
        {
            _reservedSeductionTargets._reservedSeduction = false;
        }
        _reservedSeductionTargets = null;
    }

    private bool IsAbleToSeductionSkill()
    {
        // 스킬을 사용하는중에는 할수없도록.
        if (eState.Skill01 == _myState || eState.Skill02 == _myState)
            return false;

        // Returns true once the cooldown has reached its maximum, as long as no skill animation is
        // playing.
        return (_seductionCoolTimeMax <= _seductionCoolTime);
    }

    private bool UsedSkill()
    {
        // Called when the cooldown bar finishes. It restores readiness with a full cooldown.
        _readyToUseSeduction = true;
        _seductionCoolTime = _seductionCoolTimeMax;
        return false;
    }

    private bool IsAbleToSeduceTarget(CharCharacter target)
    {
        // Only plain units that are not already seduced and are not pigs qualify.
        if (eUnitType.Unit != target._myStats.type || target._ccSkill._seductionData != null || null != target._ccPig)
        {
            return false;
        }
        return true;
    }

    public override void Skill()
    {
        GameObject startFx = MNObjectPool.Instance.PopFromPool("FX_Succubus_skill_start");
        startFx.transform.SetParent(_transform);
        startFx.transform.position = _skillStartPos.position;
        PushObject pushObj = startFx.GetComponent<PushObject>();

        // The start effect, parented to the succubus, slides to the end point over 0.4 seconds and
        // is returned to the pool when it arrives.
        startFx.transform.DOMove(_skillEndPos.position, 0.4f).OnComplete(()=> {

            pushObj.PushObj();

        });

        // 유혹하는 부분 
        DoSeduceEnemy();
    }

    public override void UpdateFSM()
    {
        // The cooldown fills only while the skill is ready, so it stays frozen from a successful
        // cast until UsedSkill runs.
        if(null == _ccPig && eState.Death != _myState && _readyToUseSeduction )
        {
            _seductionCoolTime += Time.deltaTime;

            if(IsAbleToSeductionSkill())
            {
                TrySeduceEnemy();
            }
        }
    }

    // 죽을 때 유혹 리스트에서도 빼주자 
    public override void Death()
    {
        base.Death();
        if (null != _reservedSeductionTargets)
        {
            _reservedSeductionTargets._reservedSeduction = false;
            _reservedSeductionTargets = null;
        }
    }

    public override void BeHitCC(CCData ccData)
    {
        base.BeHitCC(ccData);

        // 돼지돼나 
        if (ccData._type == eCCType.Pig)
        {
            if (null != _reservedSeductionTargets)
            {
                _reservedSeductionTargets._reservedSeduction = false;
                _reservedSeductionTargets = null;
            }
        }
    }

    public override void ReleasedTargetsCC(CharCharacter target, eCCType type)
    {
        if (eCCType.Seduction == type)
        {
            // Each released seduction zeroes the cooldown and starts the bar for the full
            // duration. Readiness comes back only through UsedSkill.
            _seductionCoolTime = 0;
            if( null != _coolTimeBar)
            {
                _coolTimeBar.StartCoolTime(_seductionCoolTimeMax, true, UsedSkill);
            }
        }
    }
}
