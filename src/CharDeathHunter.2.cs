/*
 * Runs the death hunter, which finds a target like the archer and, when it shoots, fires a spread
 * of pooled arrows. Init reads the extra-arrow radius and the arrow count from card data. Attack
 * hands the shot to ShootArcher, while Shoot runs MultiShoot, which aims one arrow at the first
 * valid opponent and more at others near it, each built by CreateArrow.
 */
using UnityEngine;

public class CharDeathHunter : CharCharacter
{
    /// <summary>
    /// Horizontal distance around the first target within which extra arrows are aimed, read from
    /// IptZone.
    /// </summary>
    float _multiRange;
    /// <summary>
    /// Total arrows per shot, including the first, read from TgtCnt.
    /// </summary>
    float _multiCnt;

    public override void Init()
    {
        base.Init();
        _multiRange = GetCardData().IptZone;
        _multiCnt = GetCardData().TgtCnt;
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // Only the provoked target is checked while one is set; if it fails, the result is false.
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

            // The side to scan follows this unit's team.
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

                            // Uses the center anchor's x when available, otherwise the root
                            // transform's x.
                            if (tempList[i]._centerPos != null)
                            {
                                udiTargetPosX = tempList[i]._centerPos.position.x;
                            }
                            else
                            {
                                udiTargetPosX = tempList[i]._transform.position.x;
                            }

                            // For flying targets, skip those less than 2 units ahead (or behind):
                            // below x+2 on the User side, above x-2 on the Enemy side.
                            if (tempList[i]._myStats.summonPos == eSummonPos.Flying)
                            {
                                if (_teamType == eTeamType.User)
                                {
                                    if (udiTargetPosX < _transform.position.x + 2)
                                    {
                                        continue;
                                    }
                                }

                                if (_teamType == eTeamType.Enemy)
                                {
                                    if (udiTargetPosX > _transform.position.x - 2)
                                    {
                                        continue;
                                    }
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

    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_undead_hunter_attack", 1.0f, false);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // Fires one arrow with no delay; nothing is damaged in this method.
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0.0f, "DeathHunterArrow");
        return 0;
    }

    public override void Shoot()
    {
        MultiShoot();
    }

    void MultiShoot()
    {
        CharCharacter firstTarget = null;

        System.Collections.Generic.List<CharCharacter> tempList = null;

        if (_teamType == eTeamType.User)
        {
            tempList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            tempList = MNBattle.instance._myList;
        }

        // In the first pass, the first opponent that passes HitTest, the layer filter and the team
        // check gets an arrow, and then the loop stops. Unlike EnemyCheck, no near-range skip
        // applies here.
        for (int i = 0; i < tempList.Count; i++)
        {
            if (HitTest(tempList[i], 0, false))
            {
                if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (tempList[i]._teamType != eTeamType.None)
                    {
                        CreateArrow(tempList[i]);

                        // firstTarget is still null at this point, so it always becomes the
                        // current entry.
                        if(firstTarget == null)
                        {
                            firstTarget = tempList[i];
                        }

                        break;
                    }
                }
            }
        }

        // With no first target, no further arrows fire.
        if(firstTarget != null)
        {
            int cnt = 0;
            for (int i = 0; i < tempList.Count; i++)
            {
                // Caps the extra arrows at _multiCnt - 1. With _multiCnt 3, at most two more
                // arrows fire; with 1 or less, the loop ends at once.
                if(_multiCnt - 1 <= cnt)
                {
                    break;
                }

                if(tempList[i]._teamType == eTeamType.None)
                {
                    continue;
                }

                if (tempList[i] == firstTarget)
                {
                    continue;
                }

                // Extra targets need only a team, must not be the first target, and must have a
                // root x within _multiRange of the first target's root x; HitTest and the layer
                // filter are not applied. With a range of 1.5 and the first target at 10, a unit
                // at 11 qualifies and one at 8.4 does not.
                if(Mathf.Abs(tempList[i]._transform.position.x - firstTarget._transform.position.x) <= _multiRange)
                {
                    CreateArrow(tempList[i]);
                    cnt++;
                }                
            }
        }
    }

    void CreateArrow(CharCharacter targetTemp)
    {
        GameObject entityObj = MNObjectPool.Instance.PopFromPool("DeathHunterArrow");
        entityObj.transform.position = _attackPos.position;
        CharEntity entity = entityObj.GetComponent<CharEntity>();
        entity._myStats.attack = _myStats.attack;
        // Each arrow's attackMaxCount is 1, whatever this unit's own value is.
        entity._myStats.attackMaxCount = 1;
        entity._myStats.criticalRate = _myStats.criticalRate;
        entity._myStats.criticalDamage = _myStats.criticalDamage;
        // Each arrow is bound to its own target and aimed at the center anchor when there is one.
        entity._csCharTarget = targetTemp;
        entity.SetTeamType(_teamType);
        if (targetTemp._centerPos != null)
        {
            entity._endTarget = targetTemp._centerPos;
        }
        else
        {
            entity._endTarget = targetTemp._transform;
        }
        entity._startTarget = _attackPos;
        entity._curTime = 0;
        entity.GetCardData().attack = _myStats.attack;
        // Init runs after all fields are set.
        entity.Init();
    }
}
