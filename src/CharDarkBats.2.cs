/*
 * Drives the dark bats, which lock onto a unit, face it and dash to it when attacking. EnemyCheck
 * and Attack both prefer the stored _chaseTarget and otherwise scan the opposing list.
 * MoveDrectionCheck runs on every FSM update to drop a dead target and turn toward a live one, and
 * SetAttack plays a short out-and-back tween before the base attack.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using DG.Tweening;

public class CharDarkBats : CharCharacter
{
    /// <summary>
    /// Holds the position saved before a dash, so the return tween goes back to it.
    /// </summary>
    Vector3 initPos;

    public override void Init()
    {
        // Cleared before base.Init so a previous target is not kept.
        _chaseTarget = null;
        base.Init();
    }

    public override void UpdateFSM()
    {
        MoveDrectionCheck();
        base.UpdateFSM();
    }

    public override void MoveDrectionCheck()
    {
        if (_chaseTarget != null)
        {
            // A target whose hp is at or below 0 is dropped before facing is decided.
            if(_chaseTarget._myStats.hp <= 0)
            {
                _chaseTarget = null;
            }
        }

        if (_chaseTarget != null)
        {
            if (_chaseTarget._transform.position.x < _transform.position.x)
            {
                SetDirection(-1);
            }
            else
            {
                SetDirection(1);
            }
        }
        else if(_teamType == eTeamType.Enemy)
        {
            // Without a target, Enemy-side bats face -1 and all others face 1.
            SetDirection(-1);
        }
        else
        {
            SetDirection(1);
        }
    }

    public override void Death()
    {
        // Drops the bats to y -2.60 over 0.3 seconds while base.Death runs.
        _transform.DOMoveY(-2.60f, 0.3f);
        base.Death();
    }

    public override void SetAttack()
    {
        if (_chaseTarget != null && _chaseTarget._centerPos != null)
        {
            initPos = _transform.position;
            // Dashes to the target's center in 0.25 seconds, then back to initPos in 0.2 seconds.
            _transform.DOMove(_chaseTarget._centerPos.position, 0.25f).OnComplete(delegate ()
            {
                _transform.DOMove(initPos, 0.2f);
            });
        }
        else if (_enemyCheckTarget)
        {
            // This falls back to _enemyCheckTarget; if it has no center anchor, no dash is played.
            if (_enemyCheckTarget._centerPos != null)
            {
                initPos = _transform.position;
                _transform.DOMove(_enemyCheckTarget._centerPos.position, 0.25f).OnComplete(delegate ()
                {
                    _transform.DOMove(initPos, 0.2f);
                });
            }
        }

        base.SetAttack();
    }

    public override bool EnemyCheck()
    {
        // Every HitTest call in this class passes true as the third argument.
        if (_chaseTarget != null && HitTest(_chaseTarget, 0, true))
        {
            return true;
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
                if (HitTest(tempList[i], 0, true))
                {
                    if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (tempList[i]._teamType != eTeamType.None)
                        {
                            isCheck = true;

                            // Any qualifying opponent makes the check succeed, but only those of
                            // type Unit become the chase target.
                            if (tempList[i]._myStats.type == eUnitType.Unit)
                            {
                                _chaseTarget = tempList[i];
                            }

                            break;
                        }
                    }
                }
            }

            return isCheck;
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // A chase target still in reach takes the single hit, and the method returns 0 rather than
        // a count.
        if (_chaseTarget != null && HitTest(_chaseTarget, 0, true))
        {
            MGSound.instance.playEff("tws_sfx_undead_bat_attack", 1.0f, false);
            _chaseTarget.BeHit(this, ccData, addDamage);
        }
        else
        {
            // Otherwise the target is released and up to attackMaxCount opponents are hit, in list
            // order.
            _chaseTarget = null;

            int cnt = 0;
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
                if (cnt >= _myStats.attackMaxCount)
                {
                    break;
                }

                if (HitTest(tempList[i], 0, true))
                {
                    if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (tempList[i]._teamType != eTeamType.None)
                        {
                            // When BeHit returns true, i is stepped back so the same index is read
                            // again on the next pass.
                            if (tempList[i].BeHit(this, ccData, addDamage))
                            {
                                i--;
                            }

                            // Each hit counts regardless of what BeHit returned. With
                            // attackMaxCount 2 and three qualifying opponents, the first two are
                            // hit and 2 is returned.
                            cnt++;
                        }
                    }
                }
            }

            return cnt;
        }

        return 0;
    }
}
