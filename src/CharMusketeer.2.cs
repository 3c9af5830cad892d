/*
 * Implements a ranged unit whose Attack first lets ProvokAttack take hits. It then either strikes
 * the opposing base or hits list foes until attackMaxCount hits in total, and returns that hit
 * count with provoke hits included.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharMusketeer : CharCharacter
{
    public CharMusketeer()
    {
    }

    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_human_musketeer_attack");
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // num starts at the provoke hit count and caps any further hits.
        var num = this.ProvokAttack();

        if (this._myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter targetEntity = (CharCharacter) null;
            if (this._teamType == eTeamType.My)
                targetEntity = MNBattle.instance._enemyBaseChar;
            else if (this._teamType == eTeamType.Enemy)
                targetEntity = MNBattle.instance._myBaseChar;
                
            // Throws if team is neither My nor Enemy, as targetEntity stays null.
            targetEntity.BeHit((CharEntity) this, null, 0, "FX_MusketDamage");
        }
        else
        {
            List<CharCharacter> charCharacterList = null;
            if (this._teamType == eTeamType.My)
                charCharacterList = MNBattle.instance._enemyList;
            else if (this._teamType == eTeamType.Enemy)
                charCharacterList = MNBattle.instance._myList;
            for (var i = 0; i < charCharacterList.Count; ++i)
            {
                // For example, attackMaxCount 3 with one provoke hit leaves two list hits.
                if (num >= this._myStats.attackMaxCount)
                    break;
                // Reach is the attack range plus IptZone, and Flying foes count only when
                // targetPos is All or Flying.
                if (this.HitTest((CharEntity) charCharacterList[i], this.GetAttackRange() + this._myStats.IptZone, false, eTeamType.None, false) && (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && charCharacterList[i]._teamType != eTeamType.None)
                {
                    // A true BeHit result re-reads slot i, and the hit still counts.
                    if (charCharacterList[i].BeHit((CharEntity) this, ccData, addDamage, "FX_MusketDamage"))
                        --i;
                    ++num;
                }
            }
        }
        // The base hit is not counted, so that path returns only the provoke count.
        return num;
    }
}
