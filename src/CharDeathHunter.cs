/*
 * Implements a ranged unit that fires one arrow at the first valid enemy and extra arrows at
 * enemies clustered near it. EnemyCheck decides whether to stop and attack: it honors a provoking
 * target first and skips flying enemies that are too close. Shoot routes to MultiShoot, which
 * picks the primary target and then spends up to _multiCnt - 1 more arrows on other enemies within
 * _multiRange of it on x. CreateArrow builds each pooled projectile. Init loads both values from
 * card data and, from star 2, lengthens attack and detect range.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CharDeathHunter : CharCharacter {

    public float _multiRange;
    /// <summary>
    /// Total arrows per shot, including the one at the primary target.
    /// </summary>
    public int _multiCnt;

    public override void Init() {

        base.Init();

        _multiRange = GetCardData().IptZone;
        _multiCnt = GetCardData().TgtCnt;

        // From star 2, both ranges grow by the same bonus. For example, Mg2AyV 1 plus LvAy1V 0.2 ×
        // UserAbilLv1 3 adds 1.6 to each.
        if (_myStats.star >= _addAttackRangeMergeLevel)
        {
            _myStats.attackRange += GetAddtiveAttackRange();
            _myStats.detectRange += GetAddtiveAttackRange();
        }
    }

    public override bool EnemyCheck() {
        MoveDrectionCheck();

        // A provoking target overrides the list scan. The result depends on that target alone, so
        // an out-of-range provoker gives false even when other enemies are in range.
        if (_provTarget != null) {

            // The condition groups as Ground OR (Flying AND this unit targets All or Flying), on
            // top of the range and team checks.
            if (HitTest(_provTarget, 0, false, eTeamType.None, false, true) &&
                (_provTarget._myStats.summonPos == eSummonPos.Ground ||
                    _provTarget._myStats.summonPos == eSummonPos.Flying &&
                    (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))
                    && _provTarget._teamType != eTeamType.None) {
                return true;
            }
        } else {
            bool check = false;
            List<CharCharacter> enemyList = null;

            if (_teamType == eTeamType.My) {
                enemyList = MNBattle.instance._enemyList;
            } else if (_teamType == eTeamType.Enemy) {
                enemyList = MNBattle.instance._myList;
            }

            for (int i = 0; i < enemyList.Count; i++) {

                // The last argument passes IsMoving(), so the detection-range test applies only
                // while the unit is moving.
                if (HitTest(enemyList[i], 0, false, eTeamType.None, false, IsMoving())) {

                    if (enemyList[i]._myStats.summonPos == eSummonPos.Ground ||
                        enemyList[i]._myStats.summonPos == eSummonPos.Flying &&
                            (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)) {

                        if (enemyList[i]._teamType != eTeamType.None) {

                            var enemyX = enemyList[i]._centerPos != null ? enemyList[i]._centerPos.position.x : enemyList[i]._transform.position.x;

                            // Flying enemies that are too close are skipped. For the My team, a
                            // flyer whose x is below own x + 2 is ignored: with own x at 5, a
                            // flyer at 6.5 is skipped and one at 7.5 is engaged. The Enemy team
                            // mirrors this with own x - 2.
                            if (enemyList[i]._myStats.summonPos == eSummonPos.Flying &&
                                ((_teamType == eTeamType.My && enemyX < _transform.position.x + 2) ||
                                    (_teamType == eTeamType.Enemy && enemyX > _transform.position.x - 2))) {
                                continue;
                            }

                            check = true;
                            break;
                        }
                    }
                }
            }
            return check;
        }
        return false;
    }

    public override void SetAttack() {
        base.SetAttack();

        MGSound.instance.playEff("tws_sfx_undead_hunter_attack");
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0, "DeathHunterArrow");
        return 0;
    }

    public override void Shoot() {
        MultiShoot();
    }

    private int _addAttackRangeMergeLevel = 2;

    private void MultiShoot() {

        CharCharacter provTarget = null;
        List<CharCharacter> enemyList = null;

        if (_teamType == eTeamType.My) {
            enemyList = MNBattle.instance._enemyList;
        } else if (_teamType == eTeamType.Enemy) {
            enemyList = MNBattle.instance._myList;
        }

        // First pass: the first enemy in range that this unit can target gets an arrow and becomes
        // the primary target, and the loop stops there.
        for (int i = 0; i < enemyList.Count; i++) {
            if (HitTest(enemyList[i])) {
                if (enemyList[i]._myStats.summonPos == eSummonPos.Ground ||
                    enemyList[i]._myStats.summonPos == eSummonPos.Flying &&
                        (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)) {

                    if (enemyList[i]._teamType != eTeamType.None) {
                        CreateArrow(enemyList[i]);

                        if (provTarget == null) {
                            provTarget = enemyList[i];
                        }
                        break;
                    }
                }
            }
        }

        // Second pass: extra arrows go to other enemies that have a team and lie within
        // _multiRange of the primary target on x, with no range or flying check. _multiCnt 3
        // allows 2 extras; _multiCnt 1 allows none.
        if (provTarget != null) {
            var shootCnt = 0;
            for (int i = 0; i < enemyList.Count; i++) {
                if (_multiCnt - 1 <= shootCnt) {
                    break;
                }
                if (enemyList[i]._teamType != eTeamType.None &&
                    enemyList[i] != provTarget &&
                    Mathf.Abs(enemyList[i]._transform.position.x - provTarget._transform.position.x) <= _multiRange) {
                    CreateArrow(enemyList[i]);
                    shootCnt++;
                }
            }
        }

    }

    private void CreateArrow(CharCharacter targetTemp) {
        var go = MNObjectPool.Instance.PopFromPool("DeathHunterArrow");
        go.transform.position = _attackPos.position;

        // The shooter's stats are copied first. The variant stats, target, endpoints and attack
        // are then overridden, and Init runs last so it sees all of them.
        var entity = go.GetComponent<CharEntity>();
        Util.CharacterDataToProjectileData(this, entity);

        // 변이
        entity._myStats.Mg3AyV = _myStats.Mg3AyV;
        entity._myStats.IptTime = _myStats.IptTime;
        entity._myStats.SkPer4 = _myStats.SkPer4;

        entity._csCharTarget = targetTemp;
        entity.SetTeamType(_teamType);
        if (targetTemp._centerPos != null) {
            entity._endTarget = targetTemp._centerPos;
        } else {
            entity._endTarget = targetTemp._transform;
        }
        entity._startTarget = _attackPos;
        // Resetting _curTime restarts the flight for a projectile reused from the pool.
        entity._curTime = 0;
        entity.GetCardData().attack = _myStats.attack;
        entity.Init();
    }

    private float GetAddtiveAttackRange() {
        return _myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1;
    }
}
