/*
 * Lets the beast hunter pick a target the same way as the archer and throw its attack through
 * ShootArcher. EnemyCheck updates facing, then checks either the provoked target alone or the
 * first reachable, allowed opponent. Attack plays a sound, delegates the throw and returns 0.
 */
using UnityEngine;
using JsonFx.Json;

public class CharBeastHunters : CharCharacter
{
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_orc_hunter_attack", 1.0f, false);
        // Passes a count of 2 and a 0.1 second delay to ShootArcher; damage is not applied in this
        // method.
        MNUnitBehaviour.instance.ShootArcher(this, 2, 0.1f, "BeastHuntersAxe");
        return 0;
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // A provoked target overrides the scan, and if it fails any check the method ends with
        // false.
        if (_provTarget != null)
        {
            if (HitTest(_provTarget, 0, false))
            {
                // Ground targets always pass this filter; flyers pass only if targetPos is All or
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

            // The opposing list is chosen by team: enemies for the User side, the player's units
            // for the Enemy side.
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

                            // The x is taken from the center anchor if it exists, otherwise from
                            // the root transform.
                            if (tempList[i]._centerPos != null)
                            {
                                udiTargetPosX = tempList[i]._centerPos.position.x;
                            }
                            else
                            {
                                udiTargetPosX = tempList[i]._transform.position.x;
                            }

                            // Only flyers get the 2-unit skip. A User hunter at x=0 ignores a
                            // flyer at 1.8 but takes a flyer at 2.0, or a ground unit at 1.8.
                            if (tempList[i]._myStats.summonPos == eSummonPos.Flying)
                            {
                                if (_teamType == eTeamType.User)
                                {
                                    if (udiTargetPosX < _transform.position.x + 2)
                                    {
                                        continue;
                                    }
                                }

                                // The Enemy side faces -x, so its skip window mirrors the User one.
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
}
