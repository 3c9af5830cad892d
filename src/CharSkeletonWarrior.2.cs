/*
 * Skeleton warrior with a sword hit effect and its own attack sound.
 */
using UnityEngine;


public class CharSkeletonWarrior : CharCharacter
{
    public CharSkeletonWarrior()
    {
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        base.Attack(ccData, addDamage, "FX_SwordDamage", null, 0f);
        MGSound.instance.playEff("tws_sfx_undead_skeleton_attack", 1f, false);
        // Base result is discarded; this override always returns 0.
        return 0;
    }
}
