/*
 * Strikes opposing units with lightning, dealing damage and a stun at once. Init hides every bolt
 * animation, derives extra targets and stun time from star, then hands off to StartCharSkill.
 * OnCharSkill calls AttackDamage immediately, then plays one bolt animation per star 0.22 s apart,
 * each with a screen shake. It returns the object to the pool after 2 s.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

//번개
public class CharLighting : CharSkill
{
    public string _fxName;
    
    public Transform _startPos11;
    public Transform _endPos11;

    public float _plusTarget;

    public float _plusTime;

    public GameObject _fire11;

    public GameObject _boom11;
    public SkeletonAnimation[] _spineList;
    
    public void AttackDamage() //유닛의 공격력만큼 체력을 감소시킨다.
    {
        int iCount = 0; //카운트를 센다.
        eTeamType attackTeam = eTeamType.Enemy;
        MGSound.instance.playEff("tws_sfx_magic_lightning");

        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            //내팀이면,
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            //적팀이면,
            list = MNBattle.instance._myList;
            attackTeam = eTeamType.My;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // _plusTarget is a float, so the limit can be fractional: TgtCnt 3 with _plusTarget
            // 1.5 stops once iCount reaches 5, hitting five targets.
            if (iCount >= _myStats.TgtCnt + _plusTarget)
            {
                //최대 타격수보다 작을때까지.
                break; //그만 감소시킨다.
            }
            
            if (list[i]._myStats.summonPos == eSummonPos.Ground ||
                (list[i]._myStats.summonPos == eSummonPos.Flying &&
                 (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(list[i], _myStats.IptZone, true, attackTeam, false))
                {
                    //스턴
                    CCData ccData = new CCData();
                    // The stun is queued before BeHit, and its time and value are both IptTime +
                    // _plusTime.
                    ccData._type = eCCType.Stun;
                    ccData._stunType = eStunType.Lightning;
                    ccData._time = _myStats.IptTime + _plusTime;
                    ccData._value = _myStats.IptTime + _plusTime;
                    if (list[i]._ccSkill != null)
                    {
                        list[i]._ccSkill.AddCC(ccData);
                    }

                    if (list[i].BeHit(this))
                    {
                        i--;
                    }

                    iCount++;
                }
            }
        }
    }


    //-------------------------------------------------


    public override void OnCharSkill()
    {
        base.OnCharSkill();

        AttackDamage();
        _stop = true;

        // _spineList needs at least as many entries as the star level. delay is a per-iteration
        // copy, so each callback shows its own bolt, at 0, 0.22 and 0.44 s for star 3.
        for (int i = 0; i < _myStats.star; i++)
        {
            int delay = i;
            DOTween.Sequence().InsertCallback(delay * 0.22f, () =>
            {
                _spineList[delay].gameObject.SetActive(true);
                _spineList[delay].state.SetAnimation(0, _fxName, false);
                StartCoroutine(Util.NewEarthQuake(0.15f, 0, 1));
            });
        }
        
        DOTween.Sequence().InsertCallback(2, () => { PushObj2(); });
    }

    public void SkillCheck()
    {
        StartCharSkill();
    }

    private void ActiveSpineList(bool active)
    {
        for (int i = 0; i < _spineList.Length; i++)
        {
            _spineList[i].gameObject.SetActive(active);
        }
    }
    
    public override void Init()
    {
        // Bolts are hidden before base.Init so a reused object starts with none showing; PushObj2
        // hides them again on the way out.
        ActiveSpineList(false);
        
        base.Init();
        if (_myStats.star >= 2)
        {
            _plusTarget = _myStats.Mg2AyV;
        }
        else
        {
            _plusTarget = 0f;
        }

        if (_myStats.star >= 3)
        {
            // Example: Mg3AyV 1, LvAy2V 0.2 and UserAbilLv2 5 give 2 extra stun seconds.
            _plusTime = _myStats.Mg3AyV + ((_myStats.LvAy2V * _myStats.UserAbilLv2));
        }
        else
        {
            _plusTime = 0f;
        }
        SkillCheck();
    }

    public void PushObj2()
    {
        ActiveSpineList(false);
        
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
