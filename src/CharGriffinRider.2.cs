/*
 * Implements a flying unit that targets a provoking unit when one is set, and otherwise engages
 * only foes at least two units ahead of it. It attacks by launching a "GriffinHammer" projectile
 * through MNUnitBehaviour.ShootArcher. EnemyCheck decides when to engage, and Attack deals no
 * direct damage itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharGriffinRider : CharCharacter
{
    public CharGriffinRider()
    {
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // A set provoke target replaces the list scan: only that unit is tested, and false is
        // returned if it fails any check.
        if ((Object)_provTarget != (Object)null)
        {
            if (HitTest((CharEntity)_provTarget, 0.0f, false, eTeamType.None, false))
            {
                if (_provTarget._myStats.summonPos == eSummonPos.Ground || _provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))
                {
                    if (_provTarget._teamType != eTeamType.None)
                        return true;
                }
            }
        }
        else
        {
            var flag = false;
            List<CharCharacter> charCharacterList = (List<CharCharacter>) null;

            if (this._teamType == eTeamType.My)
                charCharacterList = MNBattle.instance._enemyList;
            else if (this._teamType == eTeamType.Enemy)
                charCharacterList = MNBattle.instance._myList;
                
            // Null list (team not My or Enemy) throws here.
            for (var i = 0; i < charCharacterList.Count; ++i)
            {
                // Range 0 adds no extra reach to HitTest. The layer rule always allows Ground
                // foes, and allows Flying foes only when targetPos is All or Flying.
                if (HitTest((CharEntity)charCharacterList[i], 0.0f, false, eTeamType.None, false))
                {
                    if (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))
                    {
                        if (charCharacterList[i]._teamType != eTeamType.None)
                        {
                            // The foe's x comes from its center point when it has one, and from
                            // its root transform otherwise.
                            var num = (Object)charCharacterList[i]._centerPos != (Object)null ? charCharacterList[i]._centerPos.position.x : charCharacterList[i]._transform.position.x;
                            if (this._teamType == eTeamType.My)
                            {
                                // A My-side unit faces +x: a foe at x below own x + 2 is skipped;
                                // e.g. self at 10 ignores a foe at 11.5.
                                if ((double)num < (double)this._transform.position.x + 2.0)
                                    continue;
                            }
                            if (this._teamType == eTeamType.Enemy)
                            {
                                // Enemy faces -x: a foe at x above own x - 2 is skipped.
                                if ((double)num > (double)this._transform.position.x - 2.0)
                                    continue;
                            }
                            // The first foe passing every check ends the scan with true. An empty
                            // list, or one where every foe is too close, returns false.
                            flag = true;
                            break;
                        }
                    }
                }
            }
            return flag;
        }
        return false;
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        MGSound.instance.playEff("tws_sfx_human_griffon_attack");
        // No damage is applied here, and the return value of 0 reports no direct hits.
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0.0f, "GriffinHammer");
        return 0;
    }
}
