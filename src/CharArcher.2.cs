/*
 * Decides whether an archer unit has a valid target and, when it attacks, hands the shot to the
 * shared unit behaviour. EnemyCheck first refreshes facing, then either tests only the provoked
 * target or scans the opposing side's list for the first target in reach. Attack plays a sound and
 * calls ShootArcher, so no damage is dealt in this class.
 */
using UnityEngine;
using JsonFx.Json;

public class CharArcher : CharCharacter
{
    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // While a provoked target is set, no other unit is considered. The method returns true
        // only if that target passes HitTest, sits on an allowed layer and has a team, and returns
        // false otherwise.
        if (_provTarget != null)
        {
            if (HitTest(_provTarget, 0, false))
            {
                // Ground targets always qualify; flying ones qualify only when targetPos is All or
                // Flying.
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

            // Units on the User side search the enemy list, and Enemy units search the player's
            // list.
            if(_teamType == eTeamType.User)
            {
                tempList = MNBattle.instance._enemyList;
            }
            else if(_teamType == eTeamType.Enemy)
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

                            // The x used below comes from the center anchor when there is one,
                            // otherwise from the root transform.
                            if (tempList[i]._centerPos != null)
                            {
                                udiTargetPosX = tempList[i]._centerPos.position.x;
                            }
                            else
                            {
                                udiTargetPosX = tempList[i]._transform.position.x;
                            }
                            
                            // Flying targets too close ahead are skipped. With this unit at x=5 on
                            // the User side, a flyer at 6.5 is passed over (6.5 < 7), while a
                            // ground unit at 6.5 is accepted.
                            if (tempList[i]._myStats.summonPos == eSummonPos.Flying)
                            {
                                if (_teamType == eTeamType.User)
                                {
                                    if (udiTargetPosX < _transform.position.x + 2)
                                    {
                                        continue;
                                    }
                                }

                                // The Enemy side faces -x, so its window mirrors the User one.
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

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_human_archer_attack", 1.0f, false);
        // Fires one arrow after _arrowDelay and returns 0 regardless of any hit.
        MNUnitBehaviour.instance.ShootArcher(this, 1, _arrowDelay, "ArcherArrow2");
        return 0;
    }
}
