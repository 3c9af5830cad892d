/*
 * Runs a lava field that damages opposing units once per second for IptTime seconds. Init adds
 * star bonuses to critical rate and damage, scales attack by SkPer1 and hands off to
 * StartCharSkill. OnCharSkill then arms the timer and grows the object in from 0.2 scale.
 * UpdateFSM calls AttackDamage each second, and PushObj2 shrinks the object and returns it to the
 * pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//화산폭발
public class CharEruption : CharSkill
{
    public GameObject _goPoison;

    private bool _updatePoison; //스킬사용여부

    private float _poisonCurTime; //1초마다 카운팅

    private float _totalTime; //총 스킬시간 카운팅

    /// <summary>
    /// Hits up to TgtCnt opposing units inside IptZone with no unit-type filter; flying units are
    /// hit only when IptTgt is All or Flying. Only the My and Enemy teams select a list.
    /// </summary>
    public void AttackDamage() //유닛의 공격력만큼 체력을 감소시킨다.
    {
        int iCount = 0; //카운트를 센다.
        eTeamType attackTeam = eTeamType.Enemy;
        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            //내팀이면,
            list = MNBattle.instance._enemyList; //유닛 리스트를 가져온다.
        }
        else if (_teamType == eTeamType.Enemy)
        {
            //적팀이면,
            list = MNBattle.instance._myList;
            attackTeam = eTeamType.My;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (iCount >= _myStats.TgtCnt)
            {
                //타겟 개체 수 만큼 이라면,
                break; //그만 감소시킨다.
            }
            
            if (list[i]._myStats.summonPos == eSummonPos.Ground ||
                (list[i]._myStats.summonPos == eSummonPos.Flying &&
                 (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(list[i], _myStats.IptZone, true, attackTeam, false))
                {
                    if (list[i].BeHit(this))
                    {
                        i--; //반복횟수 -1 해준다.
                    }

                    iCount++;
                }
            }
        }
    }


    //--------------------------------------------------------
    public override void OnCharSkill()
    {
        base.OnCharSkill();
        MGSound.instance.playEff("tws_sfx_magic_blaze", 1, false, -1f);
        //이펙트 나오기 사작한다.
        _poisonCurTime = 1;
        _totalTime = 0;
        _updatePoison = true;
        _goPoison.SetActive(true);

        _transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        _transform.DOScale(1f, 0.13f);
    }

    public void OnSkill()
    {
        StartCharSkill();
    }

    //--------------------------------------------------------
    public override void UpdateFSM()
    {
        if (!_updatePoison)
        {
            return;
        }

        _poisonCurTime += Time.deltaTime; //시간을 더한다.
        _totalTime += Time.deltaTime;

        if (_poisonCurTime >= 1f) //1초가 되었다.
        {
            //초기화시킨다.
            AttackDamage(); //유닛의 공격력만큼 체력을 감소시킨다.
            _poisonCurTime = 0f; //초기화시킨다.
        }

        // This end check follows the tick, so a tick can still land on the final frame.
        if (_totalTime >= _myStats.IptTime)
        {
            _updatePoison = false;
            PushObj2();
        }
    }

    public override void Init()
    {
        base.Init();
        if (_myStats.star >= 2)
        {
            _myStats.criticalRate += (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1);
        }

        if (_myStats.star >= 3)
        {
            _myStats.criticalDamage += (_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2);
        }

        _goPoison.SetActive(false);
        // The cast truncates: attack 55 with SkPer1 0.3 gives 16.5, stored as 16.
        _myStats.attack = (int) (_myStats.attack * _myStats.SkPer1);
        OnSkill();
    }


    public override void OnEnable()
    {
        base.OnEnable();
        _updatePoison = false;
        _goPoison.SetActive(false);
    }

    private void OnDisable()
    {
        _updatePoison = false;
        _goPoison.SetActive(false);
    }

    public void PushObj2()
    {
        _updatePoison = false;

        // Scale is restored to 1 in the callback before pooling; OnCharSkill sets it back to 0.2
        // and grows it again on the next use.
        _transform.DOScale(0.2f, 0.13f)
            .OnComplete(() =>
            {
                _transform.localScale = new Vector3(1f, 1, 1);
                _goPoison.SetActive(false);
                MNObjectPool.Instance.PushToPool(_name, _gameObject);
            });
    }
}
