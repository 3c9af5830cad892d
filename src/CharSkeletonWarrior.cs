/*
 * Skeleton warrior that can revive once instead of dying. Init builds two extra Spine animations,
 * "Syncope" and "Resurrection", from part of the "Death" animation and stores their durations.
 * Death rolls a stat-based chance once the merge star level reaches three. A failed roll falls
 * through to the normal death, and a success runs ResurrectSelf. ResurrectSelf takes the unit out
 * of its team list and plays Syncope. A DOTween sequence then restores HP, winds the rise back,
 * puts the unit back in the list and finally switches it to Move.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using UnityEngine;

public class CharSkeletonWarrior : CharCharacter
{
    int _resurrectionMergeLevel = 3;
    Spine.Animation _syncopeAni;
    Spine.Animation _resurrectionAni;

    bool _initSyncopeAnimation = false;

    public override void Init()
    {
        base.Init();
        _resurrectionCount = 0;

        // The null checks on both built animations mean a repeated Init reuses the existing
        // animations instead of adding duplicates to the skeleton data.
        if (_myAnimation != null && _myAnimation.skeleton != null && _myAnimation.skeleton.Data != null && _syncopeAni == null && _resurrectionAni == null)
        {
            Spine.Animation DeathAni = _myAnimation.skeleton.Data.FindAnimation("Death");

            //Syncope 만들기
            if (DeathAni != null)
            {
                _dethTime = DeathAni.Duration;
                ExposedList<Timeline> syncopeTimeline = new ExposedList<Timeline>();
                ExposedList<Timeline> resurrectionTimeline = new ExposedList<Timeline>();

                // Copies the 19 timelines at indices 28 through 46 into both lists, so "Death"
                // must have at least 47 timelines.
                for (int i = 28; i <= 46; i++)
                {
                    syncopeTimeline.Add(DeathAni.Timelines.Items[i]);
                    resurrectionTimeline.Add(DeathAni.Timelines.Items[i]);
                }
                // This only reverses the order in which the timelines are applied; backward
                // playback comes from the TrackTime tween in ResurrectSelf.
                resurrectionTimeline.Reverse();

                // Both built animations take the full Death duration, so _resurrectionTime ends up
                // equal to _dethTime.
                _syncopeAni = new Spine.Animation("Syncope", syncopeTimeline, DeathAni.Duration);
                _resurrectionAni = new Spine.Animation("Resurrection", resurrectionTimeline, DeathAni.Duration);
                _resurrectionTime = _resurrectionAni.Duration;
                _myAnimation.skeleton.Data.Animations.Add(_syncopeAni);
                _myAnimation.skeleton.Data.Animations.Add(_resurrectionAni);
            }

        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        base.Attack(ccData, addDamage, hitEffectName);
        MGSound.instance.playEff("tws_sfx_undead_skeleton_attack",1);
        return 0;
    }

    float _resurrectionProbability;
    int _resurrectionCount;
    int _resurrectionCountMax = 1;
    float _resurrectionHP = 100f;

    float _dethTime;
    float _resurrectionTime;

    public override void Death()
    { 
        // Gives a percentage. For example, with Mg3AyV 10, UserAbilLv2 2 and LvAy2V 5 the result
        // is 10 + 10 * (2 * 5 * 0.01) = 11.
        _resurrectionProbability = GetResurrectionProbability();

        bool bResurrection = false;

        if (_myStats.star >= _resurrectionMergeLevel && _resurrectionCount < _resurrectionCountMax)
        {
            // With a probability of 11, the unit revives whenever the draw lands below 11.
            float randDeath = Random.Range(0f, 100f-1);

            if(randDeath < _resurrectionProbability)
            {
                bResurrection = true;
            }
        }

        if(bResurrection == false)
        {
            base.Death();

            if (_myStats.type == eUnitType.Strongpoint)
            {
                GameEnd(false, false, true);
            }

        }
        else
        {
            // The count goes up before reviving, so with a maximum of one, the next Death before
            // Init resets it always takes the base path.
            _resurrectionCount++;
            ResurrectSelf();
        }
    }

    void RemoveProvoke()
    {
        _provTarget = null;

        if (_goFxProvoke != null) {
            MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke);
        }
        _goFxProvoke = null;
    }

    void ResurrectSelf()
    {
        RemoveProvoke();

        // From here until the first sequence callback, the unit is in neither team list.
        if (_teamType == eTeamType.Enemy)
        {
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (_teamType == eTeamType.My)
        {
            MNBattle.instance._myList.Remove(this);
        }

        if (_myAnimation != null)
        {

            SetAnimation(eState.Death);

            // Clears track 0 so that Syncope replaces whatever the Death state set.
            _myAnimation.state.SetEmptyAnimation(0, 0);
            _myAnimation.state.SetAnimation(0, "Syncope", false);

            Sequence mySequence = DOTween.Sequence();
            // The first callback fires _dethTime + IptTime seconds after the sequence starts.
            mySequence.InsertCallback(_dethTime + _myStats.IptTime, () =>
            {
                if (_myAnimation != null)
                {
                    _myAnimation.state.TimeScale = 0.5f;
                    _myAnimation.state.SetEmptyAnimation(0, 0);
                    // HP becomes floor(_beforeHp * _resurrectionHP / 100); at 100, a _beforeHp of
                    // 250 restores 250.
                    _myStats.hp = Mathf.FloorToInt(_beforeHp * (_resurrectionHP * 0.01f));
                    SetAnimation(eState.Idle);
                    // Spine cannot play backwards: the collapse is held (TimeScale 0) and wound back to
                    // its start by the time the second callback sets Move. Set after Idle, which would
                    // replace it on track 0.
                    TrackEntry rise = _myAnimation.state.SetAnimation(0, "Resurrection", false);
                    rise.TimeScale = 0f;
                    rise.TrackTime = _resurrectionTime;
                    // Tweens TrackTime from _resurrectionTime down to 0 over _resurrectionTime
                    // seconds. The setter writes only while rise is still current on track 0, so a
                    // later animation on that track is never overwritten.
                    DOTween.To(() => rise.TrackTime, x => { if (_myAnimation.state.GetCurrent(0) == rise) rise.TrackTime = x; }, 0f, _resurrectionTime);

                    _hpBar.gameObject.SetActive(true);
                    UpdateHp(true);

                    MNObjectPool.Instance.PopFromPool("FX_UndeadResurrection").transform.position = _transform.position;           
                }

                // The unit is re-added even when _myAnimation is null.
                if (_teamType == eTeamType.Enemy)
                {
                    MNBattle.instance._enemyList.Add(this);
                }
                else if (_teamType == eTeamType.My)
                {
                    MNBattle.instance._myList.Add(this);
                }
            });

            // The second callback fires _resurrectionTime after the first. It returns the state's
            // TimeScale from 0.5 to 1 and ends the revive in Move.
            mySequence.InsertCallback(_dethTime + _myStats.IptTime + _resurrectionTime, () =>
            {
                _myAnimation.state.TimeScale = 1f;

                SetAnimation(eState.Move);
            });
        }
    }

    /// <summary>
    /// Scales Mg3AyV by UserAbilLv2 * LvAy2V percent of itself.
    /// </summary>
    float GetResurrectionProbability()
    {
        //UserAbilLv2의 값을 %로 바로 넣으려면 1%-20%가 하드코딩으로 들어간다...
        return _myStats.Mg3AyV + (_myStats.Mg3AyV * (_myStats.UserAbilLv2 * _myStats.LvAy2V * 0.01f));
    }
}
