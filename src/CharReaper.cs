/*
 * A reaper whose summon, at star _maxHPDamageMergeLevel or more, immediately hits nearby enemy
 * units for a share of each one's tracked hp. Init computes that share, then calls DeathAttack.
 * While DeathAttack runs, _doingDeathAttack forces CriticalTest to return false.
 * CalculateFixDamage turns a fixed damage into the final amount using crits, a castle option for
 * magic units and the target's defence multiplier.
 */
using UnityEngine;

public class CharReaper : CharCharacter
{
    bool _doingDeathAttack = false;
    float _maxHPDamagePercent;
    /// <summary>
    /// The star level at which the summon strike is enabled.
    /// </summary>
    private int _maxHPDamageMergeLevel = 3;

    public override int Attack(CCData ccData = null,
                               int addDamage = 0,
                               string hitEffectName = "",
                               CCData[] ccDataList = null,
                               float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_undead_reaper_attack_02");

        // Extends the base attack's reach by IptZone.
        return base.Attack(ccData, addDamage, hitEffectName, null, _myStats.IptZone);
    }

    public override void Init()
    {
        base.Init();

        MGSound.instance.playEff("tws_sfx_undead_reaper_attack_01");
        Transform footprint = MNObjectPool.Instance.PopFromPool("FX_Reaper").transform;
        footprint.SetParent(_transform);
        footprint.localScale = new Vector3(1f, 1f, 1f);
        footprint.localPosition = new Vector3(0f, 0f, 0f);

        // Must run before DeathAttack, which reads it.
        _maxHPDamagePercent = GetMaxHpDamagePercent();

        DeathAttack();
    }

    /// <summary>
    /// 소환 시점에 주변 적들을 현재 체력 비례 퍼센트만큼 때림.
    /// </summary>
    void DeathAttack()
    {
        if (_myStats.star < _maxHPDamageMergeLevel) return;
        _doingDeathAttack = true;

        System.Collections.Generic.List<CharCharacter> targets = null;

        if (_teamType == eTeamType.My)
            targets = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            targets = MNBattle.instance._myList;
        int targetCnt = 0;

        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i]._myStats.type != eUnitType.Unit) continue;

            // The cap counts only hits actually dealt, against TgtCnt.
            if (targetCnt >= _myStats.TgtCnt) break;

            if (HitTest(targets[i], _myStats.IptZone))
            {
                if (targets[i]._myStats.summonPos == eSummonPos.Ground ||
                    (targets[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                {
                    if (targets[i]._teamType != eTeamType.None)
                    {
                        // 가진 체력을 기반으로 퍼센트 데미지 
                        CCData ccData = new CCData();
                        ccData._type = eCCType.Attack;
                        // For example, _beforeHp 800 with Mg3AyV 10 + LvAy2V 1 * UserAbilLv2 5 =
                        // 15% gives 120 damage.
                        ccData._value = targets[i]._beforeHp * _maxHPDamagePercent;

                        // When BeHit returns true, the index steps back so the same slot is read
                        // again, which avoids skipping an entry if the hit target has left the
                        // list.
                        if (targets[i].BeHit(this, ccData, 0, "FX_Reaper"))
                            i--;

                        targetCnt++;
                    }
                }
            }
        }
        // Cleared after the loop so later attacks can crit again.
        _doingDeathAttack = false;
    }

    /// <summary>
    /// deathAttack중에는 크리티컬 판정 false
    /// </summary>
    public override bool CriticalTest()
    {
        if (_doingDeathAttack) return false;

        return base.CriticalTest();
    }

    public override int CalculateFixDamage(bool bCritical, CharEntity target, int fixDamage)
    {
        float result = fixDamage;

        // criticalDamage is a percentage, so 150 multiplies by 1.5.
        if (bCritical) result *= _myStats.criticalDamage * 0.01f;

        if (_myStats.type == eUnitType.Magic)
        {
            if (target._myStats.type == eUnitType.Strongpoint || target._myStats.type == eUnitType.General)
            {
                // The option value is a percentage, parsed from text, and the result is rounded to
                // two decimals.
                var val = float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f;
                result = (float)System.Math.Round((result * val), 2);
            }
        }

        // For example, fixDamage 100 with a 150 crit gives 150. Divided by defence 1.3 that is
        // 115.38, floored to 115.
        return Mathf.FloorToInt(result / target._myStatsPer._defencePer);
    }

    float GetMaxHpDamagePercent()
    {
        return (_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2) * 0.01f;
    }
}
