/*
 * An orc melee unit whose attack shakes the ground. SetAttack adds a sound to the base attack.
 * Attack spawns a pooled effect in front of the unit, starts a screen quake and hits opponents
 * within attack range plus IptZone. It knocks back up to TgtCnt of the targets it hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharOrcChampion : CharCharacter
{
    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_orc_champ_attack");
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        //지진모션_효과
        GameObject tempObj = MNObjectPool.Instance.PopFromPool("FX_OrcChampion_damage");
        Transform tempTransform = tempObj.transform;
        tempTransform.localScale = new Vector2(1, 1);
        // The effect is placed 4.5 units ahead, with _direction setting which side that is.
        tempTransform.position = new Vector2(_transform.position.x + (_direction * 4.5f), _transform.position.y);

        StartCoroutine(Util.NewEarthQuake(0.2f, 0, 0.5f));

        // Targets hit by ProvokAttack count toward attackMaxCount before the scan.
        int hitCount = ProvokAttack();
        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        // Knockbacks are counted apart from hits, so TgtCnt caps knockbacks while attackMaxCount
        // caps damage.
        int tgtCntForCC = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (hitCount >= _myStats.attackMaxCount)
            {
                break;
            }

            // The range is widened by IptZone on top of GetAttackRange.
            if (HitTest(list[i], GetAttackRange() + _myStats.IptZone, false))
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    // Units on team None are neither knocked back nor damaged, and they do not use
                    // up hitCount.
                    if (list[i]._teamType != eTeamType.None)
                    {
                        // Only targets that have a _ccSkill receive knockback, and only the first
                        // TgtCnt of them in list order.
                        if (list[i]._ccSkill != null && _myStats.TgtCnt > tgtCntForCC)
                        {
                            CCData knockback = new CCData();
                            knockback._type = eCCType.KnockBack;
                            // Duration and strength both come from SkPer1, e.g. SkPer1 2 gives
                            // time 1.4 and value 2.
                            knockback._time = _myStats.SkPer1 * 0.7f;
                            knockback._value = _myStats.SkPer1;
                            list[i]._ccSkill.AddCC(knockback);
                            tgtCntForCC++;
                        }

                        if (list[i].BeHit(this, ccData, addDamage, "FX_Blunt_Damage"))
                        {
                            // A true BeHit result is treated as the target leaving the list;
                            // stepping back keeps the next unit from being skipped.
                            i--;
                        }
                        hitCount++;
                    }
                }
            }
        }

        return hitCount;
    }
}
