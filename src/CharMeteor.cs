/*
 * Drops one meteor, or three from two stars up, from a start point to an end point and damages the
 * enemy side where each lands. Init sets the damage share and the facing, then calls SkillCheck,
 * which resets and hides the fire and explosion objects before starting the skill. OnCharSkill
 * staggers the meteors with DOTween. Each landing runs AttackDamage with its own index, and the
 * last landing schedules PushObj2, which hides everything and returns the object to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharMeteor : CharSkill
{
    public string _fxName;
    public Transform _startPos11;
    public Transform _endPos11;
    public GameObject[] _goFireList;
    public GameObject[] _goBoomList;

    private float _smallMeteorDamagePer;

    public void AttackDamage(int index)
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

        // Counting stops at TgtCnt hits. A true BeHit result steps i back so the next pass rereads
        // this index, matching a list that has dropped that character.
        for (int i = 0; i < chars.Count; i++)
        {
            if (cnt >= _myStats.TgtCnt)
                break;
            // Ground targets are always eligible, and flying ones only when IptTgt is All or
            // Flying.
            if (chars[i]._myStats.summonPos == eSummonPos.Ground ||
                (chars[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(chars[i], 0f, true, tgtTeam))
                {
                    // Meteor 0 hits with no CCData. Meteors 1 and 2 deal attack times
                    // _smallMeteorDamagePer, which Init sets only from two stars up, the only case
                    // with more than one meteor.
                    if (index != 0)
                    {
                        CCData ccdata = new CCData();
                        ccdata._type = eCCType.Attack;
                        ccdata._value = _myStats.attack * _smallMeteorDamagePer;
                        if (chars[i].BeHit(this, ccdata, 0, ""))
                            i--;
                    }
                    else
                    {
                        if (chars[i].BeHit(this, null, 0, ""))
                            i--;
                    }
                    cnt++;
                }
            }
        }
    }

    public override void OnCharSkill()
    {
        base.OnCharSkill();

        // _goFireList and _goBoomList must hold at least this many entries.
        int cnt = (_myStats.star == 1) ? 1 : 3;

        for (int k = 0; k < cnt; k++)
        {
            // idx copies k because a for-loop variable is shared by every delegate, so without the
            // copy each callback would see the final value.
            int idx = k;

            TweenCallback post2 = delegate
            {
                MGSound.instance.playEff("tws_sfx_magic_meteor_02");
                _goFireList[idx].SetActive(false);
                _goBoomList[idx].SetActive(true);
                StartCoroutine(Util.NewEarthQuake(0.5f, 0f, 1f));
                AttackDamage(idx);

                if (idx == cnt - 1)
                {
                    DOTween.Sequence().InsertCallback(1.3f, PushObj2);
                }
            };

            TweenCallback pre2 = delegate
            {
                MGSound.instance.playEff("tws_sfx_magic_meteor_01");
                _goFireList[idx].SetActive(true);
                Tweener t = _goFireList[idx].transform.DOMove(_endPos11.position, 0.38f + idx * 0.1f).SetEase<Tweener>(Ease.Linear);
                DOTween.Sequence().Append(t).OnComplete(post2);
            };

            // Meteor idx launches at idx*0.1s and flies for 0.38+idx*0.1s, so meteor 2 starts at
            // 0.2s and lands at 0.78s. The pool return follows 1.3s later, at about 2.08s.
            DOTween.Sequence().InsertCallback(idx * 0.1f, pre2);
        }
    }

    public void ActShoot()
    {
        StartCharSkill();
    }

    public void SkillCheck()
    {
        FireResetPos();
        OffObj();
        ActShoot();
    }

    public override void Init()
    {
        if (_myAnimation != null)
        {
            _myAnimation.gameObject.SetActive(false);//원래 애니메이션 끄기
        }
        
        base.Init();

        if (_myStats.star >= 2)
        {
            // Turns a percentage into a factor: Mg2AyV 40, LvAy1V 2 and UserAbilLv1 5 give (40 +
            // 10) * 0.01 = 0.5.
            _smallMeteorDamagePer = (_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1)) * 0.01f;
        }
        if (_myStats.star >= 3)
        {
            _myStats.criticalDamage += _myStats.Mg3AyV;
        }
        _myStats.criticalRate += _myStats.LvAy2V * _myStats.UserAbilLv2;

        // Enemy-side casts are turned 180 degrees about Y.
        if (_teamType == eTeamType.My)
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        else
            transform.localRotation = Quaternion.Euler(0, 180, 0);

        SkillCheck();
    }

    private void FireResetPos()
    {
        for (int i = 0; i < _goFireList.Length; i++)
            _goFireList[i].transform.position = _startPos11.position;
    }

    private void OffObj()
    {
        for (int i = 0; i < _goBoomList.Length; i++)
            _goBoomList[i].SetActive(false);
        for (int i = 0; i < _goFireList.Length; i++)
            _goFireList[i].SetActive(false);
    }

    public void PushObj2()
    {
        OffObj();
        MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
    }
}
