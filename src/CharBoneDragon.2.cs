/*
 * Controls the bone dragon, which only engages enemies at least 3 units in front of it and attacks
 * by launching a pooled fire entity at the nearest such target. EnemyCheck updates facing first,
 * then decides whether any target is in that band. Attack repeats the filtering, picks the target
 * with the smallest x distance, and configures the projectile with this unit's stats before
 * calling its Init. Init also seeds the attack delay from the attack speed and plays a sound.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class CharBoneDragon : CharCharacter
{
    public override void Init()
    {
        base.Init();
        // Sets _attackDelay from GetAttackSpeed once base.Init has run.
        _attackDelay = GetAttackSpeed();
        MGSound.instance.playEff("tws_sfx_undead_dragon_attack_02", 1.0f, false);
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // With a provoked target set, only that target is tested, and a failed test yields false.
        if (_provTarget != null)
        {
            if (HitTest(_provTarget, 0, false))
            {
                if (_provTarget._myStats.summonPos == eSummonPos.Ground || (_provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (_provTarget._teamType != eTeamType.None)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            bool isCheck = false;

            System.Collections.Generic.List<CharCharacter> tempList = null;

            if (_teamType == eTeamType.User)
            {
                tempList = MNBattle.instance._enemyList;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                tempList = MNBattle.instance._myList;
            }

            for (int i = 0; i < tempList.Count; i++)
            {
                if (HitTest(tempList[i], 0, false))
                {
                    if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (tempList[i]._teamType != eTeamType.None)
                        {
                            float udiTargetPosX;

                            if (tempList[i]._centerPos != null)
                            {
                                udiTargetPosX = tempList[i]._centerPos.position.x;
                            }
                            else
                            {
                                udiTargetPosX = tempList[i]._transform.position.x;
                            }

                            // Unlike the archer, this 3-unit skip applies to ground and flying
                            // targets alike: a User dragon at x=10 ignores anything whose x is
                            // below 13.
                            if (_teamType == eTeamType.User)
                            {
                                if (udiTargetPosX < _transform.position.x + 3)
                                {
                                    continue;
                                }
                            }

                            // The Enemy side skips x above this unit's x-3, matching Attack.
                            if (_teamType == eTeamType.Enemy)
                            {
                                if (udiTargetPosX > _transform.position.x - 3)
                                {
                                    continue;
                                }
                            }

                            isCheck = true;
                            break;
                        }
                    }
                }
            }

            return isCheck;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 whether or not a projectile is launched.
    /// </summary>
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        System.Collections.Generic.List<CharCharacter> tempList = null;

        if (_teamType == eTeamType.User)
        {
            tempList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            tempList = MNBattle.instance._myList;
        }

        // The start value of 1000 acts as a distance cap, so candidates 1000 or more units away
        // are never chosen.
        float minTargetValue = 1000;
        CharCharacter minTargetChar = null;

        for (int i = 0; i < tempList.Count; i++)
        {
            // The candidate's x is read before the range checks, preferring the center anchor.
            float udiTargetPosX;

            if(tempList[i]._centerPos != null)
            {
                udiTargetPosX = tempList[i]._centerPos.position.x;
            }
            else
            {
                udiTargetPosX = tempList[i]._transform.position.x;
            }

            if (HitTest(tempList[i], 0, false))
            {
                if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (tempList[i]._teamType != eTeamType.None)
                    {
                        if (_teamType == eTeamType.User)
                        {
                            // This is the same 3-unit band as in EnemyCheck, so a target found
                            // there is also eligible here.
                            if (udiTargetPosX < _transform.position.x + 3)
                            {
                                continue;
                            }
                        }

                        if (_teamType == eTeamType.Enemy)
                        {
                            if (udiTargetPosX > _transform.position.x - 3)
                            {
                                continue;
                            }
                        }

                        // Keeps the strictly nearest target by x. With the dragon at 0 and
                        // qualifying targets at 7 and 4, the one at 4 wins with a distance of 4;
                        // on a tie, the earlier list entry stays.
                        if (minTargetValue > Math.Abs(_transform.position.x - udiTargetPosX))
                        {
                            minTargetValue = Math.Abs(_transform.position.x - udiTargetPosX);
                            minTargetChar = tempList[i];
                        }
                    }
                }
            }
        }

        // When nothing qualifies, no fire is launched and no sound plays.
        if (minTargetChar != null)
        {
            GameObject boneObj = MNObjectPool.Instance.PopFromPool("BoneDragonFire");
            boneObj.transform.position = _attackPos.position;
            CharEntity boneDragonEntity = boneObj.GetComponent<CharEntity>();
            // Damage and critical stats are copied so the fire entity carries this dragon's
            // values.
            boneDragonEntity._myStats.attack = _myStats.attack;
            boneDragonEntity._myStats.attackMaxCount = _myStats.attackMaxCount;
            boneDragonEntity._myStats.criticalRate = _myStats.criticalRate;
            boneDragonEntity._myStats.criticalDamage = _myStats.criticalDamage;
            // Team and target layer are copied as well.
            boneDragonEntity.SetTeamType(_teamType);
            boneDragonEntity._myStats.targetPos = _myStats.targetPos;
            boneDragonEntity._startTarget = _attackPos;
            // Resets _curTime on the object taken from the pool.
            boneDragonEntity._curTime = 0;
            boneDragonEntity.GetCardData().attack = _myStats.attack;
            // The landing point uses the target's root transform x, not the center anchor used for
            // the distance, and a fixed y of -2.5.
            boneDragonEntity.GetComponent<CharBoneDragonFire>()._endPos = new Vector2(minTargetChar._transform.position.x, -2.5f);
            // Init is called last, after every field above has been set.
            boneDragonEntity.Init();

            MGSound.instance.playEff("tws_sfx_undead_dragon_attack_01", 1.0f, false);
        }

        return 0;
    }
}
