/*
 * Drives a ranged caster with two attacks. Against a ground unit, when none of its poison fields
 * is active, it casts a pooled poison field under the target. Otherwise it fires a pooled
 * projectile at the nearest enemy in front of it. SetAttack picks the animation state, and Attack
 * reads that state to choose which spawn to run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Spine;
using Spine.Unity;

public class CharWarlock : CharCharacter {

    //--- Public Methods ---

    //	Init
    //--------------------------------------------------
    public override void Init() {
        base.Init();
    }

    //        공격 애니
    public override void SetAttack() {
        // Attack2 is chosen when the target is a ground unit and either no field was ever spawned
        // or the last one has gone back to the pool.
        if (_skill == null && _enemyCheckTarget != null &&
            _enemyCheckTarget._myStats.summonPos == eSummonPos.Ground && _enemyCheckTarget._myStats.type == eUnitType.Unit) {
            SetAnimation(eState.Attack2);

        }
        else if (_skill != null && _skill.activeSelf == false && _enemyCheckTarget != null && _enemyCheckTarget._myStats.summonPos == eSummonPos.Ground && _enemyCheckTarget._myStats.type == eUnitType.Unit) {
            SetAnimation(eState.Attack2);
        }
        else {
            SetAnimation(eState.Attack);
            MGSound.instance.playEff("tws_sfx_undead_warlock_attack_02");

        }
        // This speeds the animation up only when its length exceeds the attack interval: 1.0 s
        // against 0.5 s gives timeScale 2.
        if (_aniAttackDuration != 0.0f && _aniAttackDuration > GetAttackSpeed()) {
            _myAnimation.timeScale = _aniAttackDuration / GetAttackSpeed();
        }
        else {
            _myAnimation.timeScale = 1.0f;
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f) {
        if (_enemyCheckTarget != null) {
            // The state set by SetAttack selects the branch. A target that is no longer a ground
            // unit during Attack2 triggers neither spawn.
            if (_myState == eState.Attack2 && _enemyCheckTarget._myStats.summonPos == eSummonPos.Ground) {
                OnPoisonSkill(_enemyCheckTarget._transform);
            }
            else if (_myState == eState.Attack) {
                OnAttack(_enemyCheckTarget._transform);
            }
        }
        return 0;
    }
        
    //	Skill
    public void OnPoisonSkill(Transform targetPos) {
        MGSound.instance.playEff("tws_sfx_undead_warlock_attack_01");

        _skill = MNObjectPool.Instance.PopFromPool("WarlockPoison");
        _skill.transform.position = _enemyCheckTarget._transform.position;
        // Keeps the target's x at a fixed height of -2.8. Only attack, scaled by SkPer1, is passed
        // to the field.
        _skill.transform.position = new Vector2(_skill.transform.position.x, -2.8f);
        CharWarlockPoison cs = _skill.GetComponent<CharWarlockPoison>();
        cs._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
        cs.SetTeamType(_teamType);
        cs.StartSkill();

    }

    public void OnAttack(Transform targetPos) {
        List<CharCharacter> targetList = null;

        if (_teamType == eTeamType.My) {
            targetList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy) {
            targetList = MNBattle.instance._myList;
        }

        // Starts at 1000 so the first qualifying target replaces it; targets farther away than
        // that are never picked.
        float dis = 1000f;
        CharCharacter target = null;
        for (int i = 0; i < targetList.Count; i++) {
            float targetPosX;
            // Uses the center point when there is one, otherwise the root transform.
            if (targetList[i]._centerPos != null) {
                targetPosX = targetList[i]._centerPos.position.x;
            }
            else {
                targetPosX = targetList[i]._transform.position.x;
            }

            if (HitTest( targetList[i] )) {
                if (targetList[i]._myStats.summonPos == eSummonPos.Ground || (targetList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) {                
                    if (targetList[i]._teamType != eTeamType.None) {
                        // Only targets ahead count: for team My that means x at or beyond the
                        // caster, for Enemy at or behind it. A caster at 0 on team My with targets
                        // at -1, 2 and 3.5 picks 2.
                        if (_teamType == eTeamType.My && targetPosX < _transform.position.x) {
                            continue;
                        }
                        if (_teamType == eTeamType.Enemy && targetPosX > _transform.position.x) {
                            continue;
                        }
                      
                        if (dis > Math.Abs(_transform.position.x - targetPosX)) {                        
                            dis = Math.Abs(_transform.position.x - targetPosX);
                            target = targetList[i];
                        }
                    }
                }
            }
        }

        // A set _provTarget overrides the nearest target.
        if (_provTarget != null) {
            target = _provTarget;
        }

        if (target == null) {
            return;
        }

        GameObject go = MNObjectPool.Instance.PopFromPool("WarlockFire");
        go.transform.position = _enemyCheckTarget._transform.position;
        CharWarlockFire cs = go.GetComponent<CharWarlockFire>();
        cs._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
        cs.transform.position = _attackPos.position;

        // The projectile gets the SkPer1-scaled attack plus the caster's hit count, critical, star
        // and targeting values. It starts at _attackPos and heads for the chosen target's center.
        cs._myStats.attackMaxCount = _myStats.attackMaxCount;
        cs._myStats.criticalRate = _myStats.criticalRate;
        cs._myStats.criticalDamage = _myStats.criticalDamage;
        cs._myStats.star = _myStats.star;
        cs._myStats.targetPos = _myStats.targetPos;

        cs._endTarget = target._centerPos;
        cs._csCharTarget = target;
        cs.SetTeamType(_teamType);
        cs._nec = false;
        cs._startTarget = _attackPos;
        cs._curTime = 0f;
        // The card data's attack is set to the unscaled caster attack before Init runs.
        cs.GetCardData().attack = _myStats.attack;
        cs.Init();

    }
}
