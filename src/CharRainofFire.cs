/*
 * Rains fire in timed waves that damage enemy-side targets within IptZone. From three stars it
 * also leaves an eruption under each ground unit that survives a hit. Init resets state, centres
 * the effect, picks the wave count, spacing and particle rate by star, mirrors the effect for the
 * enemy side, then starts the skill. OnCharSkill schedules the waves. UpdateFSM hides the
 * particles after _lifeParticleTime and returns the object to the pool after _lifeTime.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharRainofFire : CharSkill
{
    /// <summary>
    /// Lists the targets already given an eruption this cast. Init clears it, so each unit gets at
    /// most one eruption per cast.
    /// </summary>
    public List<CharCharacter> _targetEruptionList = new List<CharCharacter>();
    public GameObject _goParticle;
    public ParticleSystem _psMain;
    public float _lifeTime;
    public float _lifeParticleTime;
    private float _lifeCurTime;

    public int _fireCount;
    public float _fireDelay;

    public void Test(CharCharacter target)
    {
        if (target._myStats.summonPos == eSummonPos.Flying)
            return;

        if (target._myStats.type != eUnitType.Unit)
            return;

        if (_targetEruptionList.Contains(target))
            return;

        GameObject go = MNObjectPool.Instance.PopFromPool("DragonEruption");
        Transform t = go.transform;
        CharDragonEruption dragonEruption = go.GetComponent<CharDragonEruption>();

        t.localScale = new Vector3(1f, 1f, 1f);
        t.position = target._transform.position;
        // Reassigning through a Vector2 sets local z to 0 while keeping the x and y taken from the
        // target.
        t.localPosition = new Vector2(t.localPosition.x, t.localPosition.y);
 
        dragonEruption.SetTeamType(_teamTypeTemp);
        dragonEruption.SetSize(_myStats.SkPer1);
        dragonEruption.Init();
        // IptTime and attack are written after dragonEruption.Init, so they replace whatever that
        // call left.
        dragonEruption._myStats.IptTime = _myStats.IptTime;

        // With attack 200, Mg3AyV 30, LvAy2V 2 and UserAbilLv2 5, the eruption gets (int)(200 *
        // 0.4) = 80.
        dragonEruption._myStats.attack = (int)(_myStats.attack * ((_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2)) * 0.01f));
        print("dragonEruption._myStats.attack = " + dragonEruption._myStats.attack);

        _targetEruptionList.Add(target);
    }

    public void AttackDamage()
    {
        int cnt = 0;
        eTeamType tgtTeam = eTeamType.Enemy;
        List<CharCharacter> chars = null;
        if (_teamType == eTeamType.My)
        {
            chars = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            chars = MNBattle.instance._myList;
            tgtTeam = eTeamType.My;
        }

        for (int i = 0; i < chars.Count; i++)
        {
            if (cnt >= _myStats.TgtCnt)
                break;
            if (chars[i]._myStats.summonPos == eSummonPos.Ground ||
                (chars[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(chars[i], _myStats.IptZone, true, tgtTeam))
                {
                    if (chars[i].BeHit(this, null, 0, ""))
                        i--;
                    else
                    {
                        // Only targets that survive the hit can get an eruption.
                        if (_myStats.star >= 3)
                            Test(chars[i]);
                    }
                    cnt++;
                }
            }
        }
    }

    public override void UpdateFSM()
    {
        _lifeCurTime += Time.deltaTime;
        if (_lifeCurTime >= _lifeParticleTime)
            _goParticle.SetActive(false);
        if (_lifeCurTime >= _lifeTime)
        {
            PushObj2();
        }
    }

    public override void OnCharSkill()
    {
        base.OnCharSkill();
        _goParticle.SetActive(true);
        MGSound.instance.playEff("tws_sfx_magic_rainfire_01");
        for (int i = 0; i < _fireCount; i++)
        {
            // idx starts at 1, so the first wave comes one delay after the cast rather than at
            // once. For example, 8 waves at 0.2s land from 0.2s through 1.6s.
            int idx = i + 1;
            DG.Tweening.DOTween.Sequence().InsertCallback(idx * _fireDelay, () =>
            {
                AttackDamage();
                MGSound.instance.playEff("tws_sfx_magic_rainfire_02");
            });
        }
    }

    public override void Init()
    {
        base.Init();

        _targetEruptionList.Clear();
        _lifeCurTime = 0f;
        _transform.position = new Vector2(0f, _transform.position.y);

        ParticleSystem.EmissionModule em = _psMain.emission;
        ParticleSystem.MinMaxCurve curve = em.rateOverTime;

        if (_myStats.star == 1)
        {
            curve.constant = 17f;
            em.rateOverTime = curve;

            _fireCount = (int)_myStats.SkPer2;
            _fireDelay = 0.3f;
        }
        else if (_myStats.star >= 2)
        {
            curve.constant = 25f;
            em.rateOverTime = curve;

            // Both parts are truncated separately: SkPer2 5, Mg2AyV 2, LvAy1V 0.5 and UserAbilLv1
            // 3 give 5 + (int)3.5 = 8 waves.
            _fireCount = (int)_myStats.SkPer2 + (int)(_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1));
            _fireDelay = 0.2f;
        }

        // The particle start rotation takes the opposite sign for the enemy side, matching the
        // 180-degree turn.
        if (_teamType == eTeamType.My)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            ParticleSystem.MainModule main = _psMain.main;
            main.startRotation = -0.48171088f;
        }
        else
        {
            transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            ParticleSystem.MainModule main = _psMain.main;
            main.startRotation = 0.48171088f;
        }
        StartCharSkill();
    }

    private void OnDisable()
    {
        _goParticle.SetActive(false);
    }

    public void PushObj2()
    {
        _goParticle.SetActive(false);
        MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
    }
}
