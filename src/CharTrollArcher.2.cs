/*
 * Troll archer that fires arrows instead of striking. Its enemy check locks onto the unit that
 * provoked it when there is one; otherwise it looks for a unit in contact range, skipping flyers
 * that are not far enough ahead.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharTrollArcher : CharCharacter
{
    public CharTrollArcher()
    {
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        MGSound.instance.playEff("tws_sfx_orc_archer_attack", 1f, false);
        // Arrow comes from the shared unit behaviour; this override always returns 0.
        MNUnitBehaviour.instance.ShootArcher(this, 1, 0f, "TrollArcherArrow");
        return 0;
    }

    public override bool EnemyCheck()
    {
        // Facing is updated before any range test that depends on it.
        this.MoveDrectionCheck();
        // While provoked, only the provoker can make this check true.
        if (_provTarget != null)
        {
            if (this.HitTest(this._provTarget, 0f, false, eTeamType.None, false))
            {
                if ((this._provTarget._myStats.summonPos == eSummonPos.Ground || this._provTarget._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && this._provTarget._teamType != eTeamType.None)
                {
                    return true;
                }
            }
        }
        else
        {
            bool result = false;
            List<CharCharacter> list = null;
            if (this._teamType == eTeamType.My)
            {
                list = MNBattle.instance._enemyList;
            }
            else if (this._teamType == eTeamType.Enemy)
            {
                list = MNBattle.instance._myList;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (this.HitTest(list[i], 0f, false, eTeamType.None, false))
                {
                    if ((list[i]._myStats.summonPos == eSummonPos.Ground || list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && list[i]._teamType != eTeamType.None)
                    {
                        float x;
                        // Uses _centerPos when set, since it is nearer a flyer's body than the
                        // root.
                        if (list[i]._centerPos != null)
                        {
                            x = list[i]._centerPos.position.x;
                        }
                        else
                        {
                            x = list[i]._transform.position.x;
                        }
                        float num = x;
                        if (list[i]._myStats.summonPos == eSummonPos.Flying)
                        {
                            // For the My team, an archer at x 10 skips a flyer centred at 11
                            // (below 12) and counts one at 12.5.
                            if (this._teamType == eTeamType.My && num < this._transform.position.x + 2f)
                            {
                                continue;
                            }
                            // For the Enemy team, flyers centred beyond the archer's x plus 2 are
                            // skipped.
                            if (this._teamType == eTeamType.Enemy && num > this._transform.position.x + 2f)
                            {
                                continue;
                            }
                        }
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        return false;
    }
}
