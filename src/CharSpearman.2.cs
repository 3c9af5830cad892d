/*
 * Spearman whose attack reaches IptZone further and shows a spear hit effect.
 */
using UnityEngine;

public class CharSpearman : CharCharacter
{
    public CharSpearman()
    {
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        MGSound.instance.playEff("tws_sfx_human_spear_attack", 1f, false);
        return base.Attack(ccData, addDamage, "FX_Spearman_Damage", null, this._myStats.IptZone);
    }
}
