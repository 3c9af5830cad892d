/*
 * Plays the guard attack sound and runs the base attack with the "FX_SwordDamage" effect, passing
 * ccData and addDamage but not ccDataList or addAttackRange.
 */
using UnityEngine;

public class CharGuard : CharCharacter
{
    public CharGuard()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        MGSound.instance.playEff("tws_sfx_human_guard_attack");
        return base.Attack(ccData, addDamage, "FX_SwordDamage", null, 0.0f);
    }
}
