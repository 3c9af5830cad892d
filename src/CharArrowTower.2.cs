/*
 * Gives the arrow tower a range check by plain x distance and fires its projectile through the
 * shared ShootArcher call.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class CharArrowTower : CharCharacter
{
    public override void Shoot()
    {
        // Fires a single projectile with no delay.
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0.0f, "ArrowTowerBom");
    }

    public override bool EnemyCheck()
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
            // There is no HitTest, provoked target or near-range skip here. Any qualifying
            // opponent whose x gap is strictly inside detectRange counts: with a range of 6, a gap
            // of 5.9 is accepted but a gap of 6 is not.
            if (_myStats.detectRange > Math.Abs(_transform.position.x - tempList[i]._transform.position.x))
            {
                if (tempList[i]._myStats.summonPos == eSummonPos.Ground || (tempList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (tempList[i]._teamType != eTeamType.None)
                    {
                        isCheck = true;
                        break;
                    }
                }
            }
        }

        return isCheck;
    }
}
