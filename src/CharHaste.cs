/*
 * Grants a haste buff to allied units around the caster in one shot. Init works out the buff
 * duration and extra target count from star and ability levels, then hands off to StartCharSkill.
 * OnCharSkill spawns the FX_Haste effect, applies the buff through AttackDamage and immediately
 * returns the object to the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//헤이스트
public class CharHaste : CharSkill
{
    public int _plusTargetCnt;
    public float _hasteDuration;

    public void AttackDamage()
    {
        GameObject go = MNObjectPool.Instance.PopFromPool("FX_Haste");

        go.transform.localScale = new Vector3(1f, 1f, 1f);

        go.transform.position = _transform.position;

        go.gameObject.SetActive(true);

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

        // Buffs up to TgtCnt + _plusTargetCnt units on the caster's own side that are of type Unit
        // and inside IptZone. A unit without a CC component still counts toward the limit.
        for (int i = 0; i < list.Count; i++)
        {
            if (iCount >= _myStats.TgtCnt + _plusTargetCnt)
            {
                break;
            }

            if (list[i]._myStats.type != eUnitType.Unit)
            {
                continue;
            }
            
            if (list[i]._myStats.summonPos == eSummonPos.Ground ||
                (list[i]._myStats.summonPos == eSummonPos.Flying &&
                 (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(list[i], _myStats.IptZone, true, attackTeam, false))
                {
                    CCData ccData = new CCData();

                    ccData._type = eCCType.Haste;
                    ccData._time = _hasteDuration;
                    // Example: attack 10 and SkPer1 20 give 2 for the movement value, plus LvAy1V
                    // * UserAbilLv1. The attack-speed value uses SkPer2 with no level term.
                    ccData._value = (_myStats.attack * _myStats.SkPer1) * 0.01f + (_myStats.LvAy1V * _myStats.UserAbilLv1);
                    ccData._value2 = (_myStats.attack * _myStats.SkPer2) * 0.01f;

                    print("헤이스트 이속 :" + ccData._value);
                    print("헤이스트 공속 :" + ccData._value2);
                    print("헤이스트 지속시간 :" + ccData._time);


                    if (list[i]._ccSkill != null)
                    {
                        list[i]._ccSkill.AddCC(ccData);
                    }

                    iCount++;
                }
            }
        } // 다음 적
    }

    //--------------------------------------------------
    public override void OnCharSkill()
    {
        base.OnCharSkill();

        MGSound.instance.playEff("tws_sfx_magic_haste_02");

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

        // Example: lv 3, SkPer3 0.5 and IptTime 4 give 5.5 s. At star 3 with Mg3AyV 2.7, LvAy2V
        // 0.5 and UserAbilLv2 2 this becomes 5.5 + 2 + 1 = 8.5, since only Mg3AyV is truncated.
        _hasteDuration = _myStats.lv * _myStats.SkPer3 + _myStats.IptTime;
        
        if (_myStats.star >= 2)
        {
            _plusTargetCnt = (int) _myStats.Mg2AyV;
        }
        else
        {
            _plusTargetCnt = 0;
        }

        if (_myStats.star >= 3)
        {
            _hasteDuration += (int) _myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2;
        }
        else
        {
            _hasteDuration += _myStats.LvAy2V * _myStats.UserAbilLv2;
        }
        
        _myStats.hitRange = 0f;
        SkillCheck();
    }

    //----------------------------------------------------
    public void PushObj2()
    {
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
