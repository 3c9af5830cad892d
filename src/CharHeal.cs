/*
 * Heals allied units around the caster in one shot. From star 2 it adds a DotHeal effect, and at
 * star 3 also a OneProtect effect. Init sets the extra target count and hands off to
 * StartCharSkill, and OnCharSkill runs AttackDamage once and returns the object to the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//힐
public class CharHeal : CharSkill
{
    public int _pluseTarget;

    public void AttackDamage() //유닛의 체력을 회복시킨다.
    {
        int iCount = 0; //카운트를 센다.
        eTeamType attackTeam = eTeamType.My;
        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            //내팀이면,
            list = MNBattle.instance._myList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            //적팀이면,
            list = MNBattle.instance._enemyList;
            attackTeam = eTeamType.Enemy;
        }

        // Heals up to TgtCnt + _pluseTarget own-side units of type Unit or Object by the caster's
        // attack. The count rises right after each heal, whether or not any CC follows.
        for (int i = 0; i < list.Count; i++)
        {
            if (iCount >= _myStats.TgtCnt + _pluseTarget)
            {
                break;
            }

            if (list[i]._myStats.type != eUnitType.Unit && list[i]._myStats.type != eUnitType.Object)
            {
                continue;
            }
            
            if (list[i]._myStats.summonPos == eSummonPos.Ground ||
                (list[i]._myStats.summonPos == eSummonPos.Flying && 
                 (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(list[i], _myStats.IptZone, true, attackTeam, false))
                {
                    list[i].BeHeal(null, _myStats.attack, "FX_Heal");

                    iCount++;

                    if (_myStats.star >= 2)
                    {
                        if (list[i]._ccSkill != null)
                        {
                            CCData ccData = new CCData();
                            ccData._type = eCCType.DotHeal;
                            // Example: attack 200, Mg2AyV 10, LvAy1V 1 and UserAbilLv1 5 give 200
                            // * 0.15 = 30, truncated to int. The effect runs for IptTime, with
                            // _time2 taken from SkPer1.
                            ccData._value = (int) (_myStats.attack * ((_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1) * 0.01f));
                            ccData._time = _myStats.IptTime;
                            ccData._time2 = _myStats.SkPer1;
                            list[i]._ccSkill.AddCC(ccData);

                            if (_myStats.star >= 3)
                            {
                                CCData ccData2 = new CCData();
                                ccData2._type = eCCType.OneProtect;
                                ccData2._effName = _name;
                                ccData2._value = _myStats.Mg3AyV;
                                ccData2._time = _myStats.SkPer2;
                                list[i]._ccSkill.AddCC(ccData2);
                            }
                        }
                    }
                }
            }
        } // 다음 적
    }

    public override void OnCharSkill()
    {
        base.OnCharSkill();

        MGSound.instance.playEff("tws_sfx_magic_heal");

        AttackDamage();
        PushObj2();
    }

    public void SkillCheck()
    {
        StartCharSkill();
    }

    public override void Init()
    {
        base.Init();

        // Extra targets come from the second ability level at every star and are truncated: LvAy2V
        // 0.5 with level 3 gives 1.
        _pluseTarget = (int) (_myStats.LvAy2V * _myStats.UserAbilLv2);
        _myStats.hitRange = 0f;
        SkillCheck();
    }

    public void PushObj2()
    {
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
