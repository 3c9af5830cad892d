/*
 * Drops a timed blizzard on opposing units. Init sets particle density and the slow and freeze
 * values by star, mirrors the effect for the enemy side, then hands off to StartCharSkill.
 * OnCharSkill schedules four strikes on a DOTween sequence, each calling AttackDamage, and returns
 * the object to the pool at 3.5 s. Star 1 only deals damage, star 2 adds a movement and attack
 * slow, and star 3 also rolls a freeze stun.
 */
using DG.Tweening;
using UnityEngine;

//블리자드
public class CharBlizzard : CharSkill
{
    public GameObject _goBlizzard;
    public ParticleSystem _psMain;

    private int _iceCount;

    private float _iceDelay;

    private float _startDelay;

    public float _freezingPer; //동결확률
    public float _slowTime;

    /// <summary>
    /// Hits up to TgtCnt opposing targets in IptZone, taken from GetOpponentUnitData. CC effects
    /// are added before BeHit, so a target the hit kills still had them added.
    /// </summary>
    public void AttackDamage() //유닛의 공격력만큼 체력을 감소시킨다.
    {
        int iCount = 0; //카운트를 센다.
        _oppUnitData = MNBattle.instance.GetOpponentUnitData(_teamType);

        for (int i = 0; i < _oppUnitData._targets.Count; i++)
        {
            //최대 타격수를 넘기면, 그만 타격.
            if (iCount >= _myStats.TgtCnt)
            {
                break;
            }
            
            if (_oppUnitData._targets[i]._myStats.summonPos == eSummonPos.Ground ||
                (_oppUnitData._targets[i]._myStats.summonPos == eSummonPos.Flying &&
                 (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(_oppUnitData._targets[i], _myStats.IptZone, true, _oppUnitData._eTargetTeam, false))
                {
                    if (_oppUnitData._targets[i]._ccSkill != null)
                    {
                        if (_myStats.star != 1)
                        {
                            // Random.Range(0, 100) yields 0 to 99 and the test uses <=, so a
                            // _freezingPer of 10 freezes on 11 of 100 rolls.
                            if (_myStats.star >= 3 && Random.Range(0, 100) <= _freezingPer)
                            {
                                CCData ccData = new CCData();
                                ccData._type = eCCType.Stun;
                                ccData._time = _myStats.IptTime;
                                ccData._stunType = eStunType.Freezing;
                                _oppUnitData._targets[i]._ccSkill.AddCC(ccData);
                            }

                            if (_myStats.star >= 2)
                            {
                                CCData ccData = new CCData();
                                ccData._type = eCCType.Slow;
                                ccData._time = _slowTime;
                                //속도를 줄인다.
                                ccData._value = ((_myStats.attack * _myStats.SkPer1) + _myStats.SkPer3) * 0.01f;
                                print("블리자드 이속 감소량: " + ccData._value);

                                CCData ccData2 = new CCData();
                                ccData2._type = eCCType.SlowAttack;
                                ccData2._time = _myStats.IptTime;
                                ccData2._value = ((_myStats.attack * _myStats.SkPer2) + _myStats.SkPer4) * 0.01f;
                                print("블리자드 공속 감소량: " + ccData2._value);
                                _oppUnitData._targets[i]._ccSkill.AddCC(ccData);
                                _oppUnitData._targets[i]._ccSkill.AddCC(ccData2);
                            }
                        }
                    }

                    // Unlike the black hole, a true BeHit still counts toward TgtCnt after i is
                    // stepped back.
                    if (_oppUnitData._targets[i].BeHit(this))
                    {
                        //리포인터 예외상황
                        i--;
                    }

                    iCount++;
                }
            }
            
        }
    }

    //----------------------------------------------------------------
    public override void OnCharSkill()
    {
        base.OnCharSkill();
        
        MGSound.instance.playEff("tws_sfx_magic_blizzard_01");
        
        _goBlizzard.SetActive(true);
        
        Sequence seq = DOTween.Sequence();
        
        for (int i = 0; i < _iceCount; i++)
        {
            int tempCount = i;
            
            // With _startDelay 0.25 and _iceDelay 0.3, the four strikes land at 0.25, 0.55, 0.85
            // and 1.15 s. tempCount is a per-iteration copy captured by each callback.
            seq.InsertCallback(_startDelay + (tempCount * _iceDelay), () =>
            {
                MGSound.instance.playEff("tws_sfx_magic_blizzard_02");

                AttackDamage();
            });
        }


        // Pooling is scheduled on the same sequence at 3.5 s, after the last strike at 1.15 s.
        seq.InsertCallback(3.5f, () => { PushObj2(); });

        _stop = true;
    }

    public void SkillCheck()
    {
        StartCharSkill();
    }

    //------------------------------------------------------------
    public override void Init()
    {
        base.Init();
        _goBlizzard.SetActive(false);

        _myStats.hitRange = 0f;

        _freezingPer = 0f;
        _slowTime = 0;

        // Particle modules and MinMaxCurve are structs in Unity, so the edited rate has to be
        // assigned back to emission to take effect.
        var emission = _psMain.emission;
        var rate = emission.rateOverTime;

        _iceCount = 4;
        _iceDelay = 0.3f;
        _startDelay = 0.25f;
        
        if (_myStats.star == 1)
        {
            rate.constant = 4;
            emission.rateOverTime = rate;          
            
        }

        if (_myStats.star == 2)
        {
            rate.constant = 7;
            emission.rateOverTime = rate;  
            
            // _slowTime extends IptTime by LvAy1V per UserAbilLv1: IptTime 3, LvAy1V 0.5 and level
            // 2 give 4 s.
            _slowTime = _myStats.IptTime + _myStats.LvAy1V * _myStats.UserAbilLv1;
        }

        if (_myStats.star == 3)
        {
            rate.constant = 12;
            emission.rateOverTime = rate;
            _freezingPer = _myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2;
            _slowTime = _myStats.IptTime + _myStats.LvAy1V * _myStats.UserAbilLv1;
        }

        // The enemy-side blizzard is turned 180 degrees around Y, and the particle start rotation
        // is negated to match the mirrored direction.
        if (_teamType == eTeamType.My)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);

            var main = _psMain.main;
            main.startRotation = -0.48171088f;
            
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            var main = _psMain.main;
            
            main.startRotation = 0.48171088f;
        }

        SkillCheck();
    }

    //-----------------------------------------------------------
    public void PushObj2()
    {
        _goBlizzard.SetActive(false);
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
