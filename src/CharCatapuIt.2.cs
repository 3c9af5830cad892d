/*
 * Runs a catapult that locks a target during EnemyCheck and launches a pooled stone at it in
 * Attack. EnemyCheck stores the chosen unit in _csCharTarget, and Attack copies it into the stone
 * and then clears it, so each launch needs a fresh EnemyCheck. UpdateDelay replaces the base timer
 * and calls SetAttack once attackReady is reached, and AttackIng is left empty.
 */
using System;
using UnityEngine;

public class CharCatapuIt : CharCharacter
{
    public override void SetAttack()
    {
        base.SetAttack();
        // The launch sound plays when the attack starts, after base.SetAttack.
        MGSound.instance.playEff("tws_sfx_orc_catapult_attack_01", 1.0f, false);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        GameObject entityObj = MNObjectPool.Instance.PopFromPool("CatapultStone");
        entityObj.transform.position = _attackPos.position;
        // The stone is activated explicitly before its stats are set.
        entityObj.SetActive(true);
        CharEntity entity = entityObj.GetComponent<CharEntity>();
        entity._myStats.attack = _myStats.attack;
        entity._myStats.attackMaxCount = _myStats.attackMaxCount;
        entity._myStats.targetPos = _myStats.targetPos;
        entity._myStats.criticalRate = _myStats.criticalRate;
        entity._myStats.criticalDamage = _myStats.criticalDamage;
        entity._csCharTarget = _csCharTarget;
        entity.SetTeamType(_teamType);
        // The star level is passed on along with the damage and critical stats.
        entity._myStats.star = _myStats.star;
        entity._startTarget = _attackPos;
        entity._curTime = 0;
        entity.GetCardData().attack = _myStats.attack;
        entity.Init();

        // Cleared after the hand-off, so the next attack needs a new target from EnemyCheck.
        _csCharTarget = null;

        return 0;
    }

    public override bool EnemyCheck()
    {
        // With targetPos Object, only the opposing base is considered and units are ignored
        // entirely.
        if (_myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter targetObject = null;

            if (_teamType == eTeamType.User)
            {
                targetObject = MNBattle.instance._enemyBaseChar;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                targetObject = MNBattle.instance._myBaseChar;
            }

            // The base becomes the target only if HitTest passes; otherwise the method returns
            // false.
            if (HitTest(targetObject, 0, false))
            {
                _csCharTarget = targetObject;
                return true;
            }
        }
        else
        {
            MoveDrectionCheck();

            if (_provTarget != null)
            {
                if (HitTest(_provTarget, 0, false))
                {
                    if (_provTarget._myStats.summonPos == eSummonPos.Ground || (_provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (_provTarget._teamType != eTeamType.None)
                        {
                            // The provoked target is stored for Attack as well as reported.
                            _csCharTarget = _provTarget;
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

                // The first opponent that passes HitTest, the layer filter and the team check is
                // stored; there is no near-range skip here.
                for (int i = 0; i < tempList.Count; i++)
                {
                    if (HitTest(tempList[i], 0, false))
                    {
                        if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (tempList[i]._teamType != eTeamType.None)
                            {
                                isCheck = true;
                                _csCharTarget = tempList[i];
                                break;
                            }
                        }
                    }
                }

                return isCheck;
            }
        }

        return false;
    }

    public override void AttackIng()
    {
        
    }

    public override void UpdateDelay()
    {
        _delayTime += Time.deltaTime;

        // Nothing here resets _delayTime, and base.UpdateDelay is not called. With attackReady 2,
        // SetAttack first runs on the frame where the summed delta reaches 2.
        if (_myStats.attackReady <= _delayTime)
        {
            SetAttack();
        }
    }
}
