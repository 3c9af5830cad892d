/*
 * Runs a pooled poison bog that, for a limited lifetime, damages and slows opposing units inside a
 * circle, and at high star level detonates once when it ends. StartSkill loads the card data and
 * resets every timer and flag, so it has to run before UpdateFSM drives the object. While the bog
 * is active, UpdateFSM runs a damage tick and a slow check about every 0.95 s. _slowCharList
 * records which units this bog has slowed, so the slow can be lifted when they leave range or the
 * bog ends. EndSkill either returns the object to the pool at once or starts Exposion, and
 * EndExplision returns it after EXPLOSION_MAX_TIME.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharWarlockPoison : CharCharacter
{
    [SerializeField]    private ParticleSystem  _effectPoisonRoot;
    [SerializeField]    private ParticleSystem  _effectExplosionRoot;
    /// <summary>
    /// ResizeRange gives both the bog and the explosion transforms the same scale, so the visuals
    /// match the hit radius.
    /// </summary>
    [SerializeField]    private Transform[] _bogElements;
    [SerializeField]    private Transform[] _explosionElements;

    private readonly float  DEFAULT_EFFECT_SIZE = 2.0f;

    private readonly float  DEFAULT_BUBBLE_SIZE = 1.5f;

    /// <summary>
    /// Seconds the explosion effect stays up before the object is pooled; UpdateFSM checks it only
    /// after the bog has ended.
    /// </summary>
    private readonly float  EXPLOSION_MAX_TIME = 1.0f;
    private readonly float  DEFAULT_EXPLOSION_CIRCLE_SIZE = 1.6f;
    private readonly float  DEFAULT_EXPLOSION_CENTER_SPURT_SIZE = 1.6f;
    private readonly float  DEFAULT_EXPLOSION_SIDE_SPURT_SIZE = 0.4f;


    /// <summary>
    /// Units this bog has slowed. CheckSlow adds entries, ReleasedTargetsCC removes single entries,
    /// and EndSkill lifts the slows and then clears the list.
    /// </summary>
    private List<CharCharacter> _slowCharList = new List<CharCharacter>();

    /// <summary>
    /// Collects frame time; once it reaches 0.95 s it is set back to 0 and one damage and slow tick
    /// runs. Leftover time is dropped, so ticks are at least 0.95 s apart.
    /// </summary>
    private float   _attackCoolTime;
    /// <summary>
    /// Seconds since StartSkill, compared against IptTime to end the bog.
    /// </summary>
    private float   _lifTime;

    private CardBasic   _warLockData;

    /// <summary>
    /// True while the bog is active; once EndSkill clears it, UpdateFSM only advances the explosion
    /// timer.
    /// </summary>
    private bool    _fsmUpdate;

    private float   _explosionEndingDamage;
    /// <summary>
    /// Radius shared by damage, slow and explosion checks; it starts at IptZone and may be widened
    /// in ResizeRange.
    /// </summary>
    private float   _attackRange;

    private bool    _doingExplosion;
    private float   _explodingTime;

    /// <summary>
    /// Star thresholds: 2 or more widens the range, 3 or more adds the ending explosion.
    /// </summary>
    private int    _extendedRangeMergeLevel = 2;
    private int    _explosionEndingMergeLevel = 3;

    //-------------- FUNCTION  ------------------//
    public override void Init()
    {
        base.Init();
        _slowCharList.Clear();
    }

    /// <summary>
    /// A null argument falls back to the default Warlock card from MNSpecData. Every field is reset
    /// here because the object is reused from the pool.
    /// </summary>
    public void StartSkill(CardBasic warlockData)
    {
        if(warlockData == null)
        {
            _warLockData = MNSpecData.instance.GetCardData(eCard.Warlock);
        }
        else
        {
            _warLockData = warlockData;
        }

        _slowCharList.Clear();
        _stop = true;
        _attackCoolTime = 0;
        _lifTime = 0;
        _fsmUpdate = true;
        // With Ground as the target position, the summon filters accept only ground units, because
        // the flying branch needs All or Flying.
        _myStats.targetPos = eSummonPos.Ground;
        _attackRange = _warLockData.IptZone;

        _doingExplosion = false;
        _explodingTime = 0;

        _explosionEndingDamage = GetExposionDamage();

        // Must run after _attackRange is set back to IptZone, because ResizeRange adds to it; this
        // keeps reuse from stacking extensions.
        ResizeRange();
    }

    private void ResizeRange()
    {
        if(_warLockData.star >= _extendedRangeMergeLevel)
        {
            _attackRange += GetExtendedRange();
        }

        _effectPoisonRoot.gameObject.SetActive(true);
        _effectExplosionRoot.gameObject.SetActive(false);

        // Visual scale follows the radius, e.g. range 3 gives 3 × 0.11 × 2 + 0.1 = 0.76 on every
        // axis.
        float   finalSize = (_attackRange * 0.11f) * 2.0f + 0.1f;
        Vector3 finalVec = new Vector3(finalSize, finalSize, finalSize);
        for(int i = 0; i < _bogElements.Length; i++)
        {
            _bogElements[i].localScale = finalVec;
        }

        for(int i = 0; i < _explosionElements.Length; i++)
        {
            _explosionElements[i].localScale = finalVec;
        }
    }

    public override void UpdateFSM()
    {
        if(_fsmUpdate)
        {
            _attackCoolTime += Time.deltaTime;
            if(_attackCoolTime >= 0.95f)
            {
                _attackCoolTime = 0;
                Attack();
                CheckSlow();
            }

            // Lifetime is checked before it is increased. EndSkill clears _fsmUpdate, so this
            // branch ends the skill only once.
            if(_warLockData.IptTime < _lifTime)
            {
                EndSkill();
            }

            _lifTime += Time.deltaTime;
        }
        else
        {
            if(_doingExplosion)
            {
                // The timer is increased after the check, so the explosion ends on the first frame
                // after more than 1.0 s has passed.
                if(EXPLOSION_MAX_TIME < _explodingTime)
                {
                    EndExplision();
                }
                _explodingTime += Time.deltaTime;
            }
        }

    }

    /// <summary>
    /// Runs in two passes. The first pass slows each eligible in-range unit that has a _ccSkill and
    /// is not yet tracked. The second pass lifts the slow from tracked units that have left range,
    /// but only when the unit's current slow came from this bog, so a slow from another source is
    /// kept. The second loop leaves the entries in the list.
    /// </summary>
    private void CheckSlow()
    {
        List<CharCharacter> list = null;
        // Picks the opposing team's list according to this object's team.
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        for (int i = 0; i < list.Count; i++)
        {   
            if (_slowCharList.Contains(list[i]) == false && HitTest(list[i], _attackRange, true) == true && list[i]._ccSkill != null)
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    _slowCharList.Add(list[i]);
                    CCData ccData = new CCData();
                    ccData._type = eCCType.Slow;
                    ccData._time = 3.0f;
                    // SkPer2 is a percent, e.g. 30 gives a 0.3 slow value lasting 3 s.
                    ccData._value = _warLockData.SkPer2 * 0.01f;
                    ccData._sender = this;
                    list[i]._ccSkill.AddCC(ccData);
                }
            }
        }

        for (int i = 0; i < _slowCharList.Count; i++)
        {
            if (HitTest(_slowCharList[i], _attackRange, true) == false && _slowCharList[i]._ccSkill._slowData != null && _slowCharList[i]._ccSkill._slowData._sender == this)
            {
                _slowCharList[i]._ccSkill.RemoveCC(eCCType.Slow);
            }
        }
    }

    /// <summary>
    /// Called when a CC on a target ends; dropping the slowed target lets the next CheckSlow slow
    /// it again if it is still in range.
    /// </summary>
    public override void ReleasedTargetsCC(CharCharacter target, eCCType type)
    {
        if(type == eCCType.Slow)
        {
            _slowCharList.Remove(target);
        }
    }

    /// <summary>
    /// Sending this object back to the pool goes through EndSkill, so slows are lifted and the
    /// explosion can still run.
    /// </summary>
    public override void PushObject()
    {
        EndSkill();
    }

    public void EndSkill()
    {
        _fsmUpdate = false;

        // Lifts the slow on every tracked unit without the sender check used in CheckSlow.
        for (int i = 0; i < _slowCharList.Count; i++)
        {
            _slowCharList[i]._ccSkill.RemoveCC(eCCType.Slow);
        }
        _slowCharList.Clear();    

        // 폭발
        if (_warLockData.star >= _explosionEndingMergeLevel) 
        {
            Exposion();
        }
        else
        {
            MNObjectPool.Instance.PushToPool("WarlockPoison", gameObject);
        }
    }

    /// <summary>
    /// Hits once with an Intoxication CC carrying the damage computed at start. It uses the same
    /// radius and summon filter as Attack, skips non-Unit types, and is capped at TgtCnt targets.
    /// </summary>
    private void Exposion()
    {
        _doingExplosion = true;
        _explodingTime = 0;

        _effectPoisonRoot.gameObject.SetActive(false);
        _effectExplosionRoot.gameObject.SetActive(true);

        CCData ccData   = new CCData();
        ccData._value   = _explosionEndingDamage;
        ccData._type    = eCCType.Intoxication;

        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        int attackedTargetCount = 0;    // 얘가 최대 타겟 수 이하여야함
        for (int i = 0; i < list.Count; i++)
        {
            // The cap is an exact match, e.g. TgtCnt 3 stops after the third hit. A TgtCnt of 0
            // breaks before the first unit is checked.
            if(attackedTargetCount == _warLockData.TgtCnt)
            {
                break;
            }

            if (list[i]._myStats.type != eUnitType.Unit)
            {
                continue;
            }

            if (HitTest(list[i], _attackRange, true) == true)
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (list[i].BeHit(this, ccData, 0, ""))
                    {
                        // When BeHit returns true the target is treated as gone from the list, so
                        // the index steps back and the next unit is not skipped.
                        i--;
                    }
                    attackedTargetCount++;
                }
            }
        }
    }

    private void EndExplision()
    {
        _doingExplosion = false;
        _effectExplosionRoot.gameObject.SetActive(false);
        MNObjectPool.Instance.PushToPool("WarlockPoison", gameObject);
    }


    /// <summary>
    /// Called by each 0.95 s tick; returns how many targets were hit, capped at TgtCnt.
    /// </summary>
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        int attackedTargetCount = 0;    // 얘가 최대 타겟 수 이하여야함
        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if(attackedTargetCount == _warLockData.TgtCnt)
            {
                break;
            }

            if (HitTest(list[i], _attackRange, true) == true)
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (list[i].BeHit(this))
                    {
                        i--;
                    }
                    attackedTargetCount++;
                }
            }
        }

        return attackedTargetCount;
    }

    private float GetExtendedRange()
    {
        // Extra radius is Mg2AyV + LvAy1V × UserAbilLv1, e.g. 1 + 0.2 × 5 = 2.0.
        return _warLockData.Mg2AyV + _warLockData.LvAy1V * _warLockData.UserAbilLv1;
    }

    private float GetExposionDamage()
    {
        // The bracketed sum is a percent of attack, e.g. attack 100, Mg3AyV 20, LvAy2V 2 and
        // UserAbilLv2 5 give 100 × 30 × 0.01 = 30.
        return _warLockData.attack * ((_warLockData.Mg3AyV) + _warLockData.LvAy2V * _warLockData.UserAbilLv2) * 0.01f;
    }


}
