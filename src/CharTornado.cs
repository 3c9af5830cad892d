/*
 * Sends a tornado from its own side's spawn point toward the far spawn, knocking back each
 * enemy-side target once as it passes. At three stars it sometimes also locks their movement, and
 * from two stars it speeds up same-side units behind it and leaves a wind effect at the start.
 * _updateMove gates the per-frame work: Init leaves it at -1, OnCharSkill sets it to 0 to start
 * moving, and reaching the stop point ends the run through PushObj2. Timed DOTween callbacks later
 * remove the speed bonus and reattach the wind.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharTornado : CharSkill
{
    /// <summary>
    /// Targets recorded here are not hit again, and the list's size counts against TgtCnt for the
    /// whole run rather than per frame.
    /// </summary>
    public List<CharCharacter> _hitCharList = new List<CharCharacter>();
    /// <summary>
    /// Init swaps in a new list instead of clearing this one, so a speed removal still pending from
    /// an earlier cast works on its own list.
    /// </summary>
    public List<CharCharacter> _moveSpeedTargetList = new List<CharCharacter>();
    public List<CharCharacter> _moveLockTargetList = new List<CharCharacter>();
    public GameObject _fxTornado;
    public GameObject _fxWind;
    public Transform _fxRoot;
    private float _knockBackVal;

    /// <summary>
    /// -1 means idle after Init and 0 means moving. At 1 MoveTornado runs only the speed check, and
    /// at 2 it skips that check too.
    /// </summary>
    public int _updateMove;

    public ParticleSystem[] _windList;
    public void PopMoveSpeedTarget(List<CharCharacter> targets, float bonus)
    {
        for(int i = 0; i < targets.Count; i ++)
        {
            targets[i]._myStats.moveSpeed -= bonus;
        }
    }
    public void UpdateMoveSpeedTargetCheck()
    {
        if(_updateMove == 2 || _myStats.star == 1)
            return;
        var chars = MNBattle.instance._myList;
        if (_teamTypeTemp == eTeamType.Enemy)
        {
            chars = MNBattle.instance._enemyList;
        }
        for (int i = 0; i < chars.Count; i++)
        {
            if (_moveSpeedTargetList.Contains(chars[i]))
                continue;
            if (chars[i]._myStats.type != eUnitType.Unit)
                continue;
            // A unit counts as behind when it is on the spawn side of the tornado: smaller x for
            // My, larger x for Enemy. Each unit gets Mg2AyV once.
            if (_teamTypeTemp == eTeamType.My && _transform.position.x > chars[i]._transform.position.x)
            {
                _moveSpeedTargetList.Add(chars[i]);
                chars[i]._myStats.moveSpeed += _myStats.Mg2AyV;
            }
            if (_teamTypeTemp == eTeamType.Enemy && _transform.position.x < chars[i]._transform.position.x)
            {
                _moveSpeedTargetList.Add(chars[i]);
                chars[i]._myStats.moveSpeed += _myStats.Mg2AyV;
            }
        }
    }
    public void AttackDamage()
    {
        // Returns at once when TgtCnt targets have already been hit during this run.
        if (_hitCharList.Count >= _myStats.TgtCnt)
            return;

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
            if (_hitCharList.Count >= _myStats.TgtCnt)
                break;
            //공격한 유닛은 리스트에 기록한다.

            //이미 공격한 유닛은 공격하지 않는다.
            if (_hitCharList.Contains(chars[i]))
                continue;

            if (chars[i]._myStats.summonPos == eSummonPos.Ground ||
                (chars[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(chars[i], _myStats.IptZone, true, tgtTeam))
                {
                    if (chars[i]._ccSkill != null)
                    {
                        if (chars[i]._myStats.type == eUnitType.Unit)
                        {
                            CCData kbCcdata = new CCData();
                            kbCcdata._type = eCCType.KnockBack;
                            // The knockback value is SkPer1 plus the level bonus, and its duration
                            // is three quarters of that. SkPer1 2, LvAy1V 0.5 and UserAbilLv1 2
                            // give value 3 and time 2.25.
                            kbCcdata._time = (_myStats.SkPer1 + _myStats.LvAy1V * _myStats.UserAbilLv1) * 0.75f;
                            kbCcdata._value = (_myStats.SkPer1 + _myStats.LvAy1V * _myStats.UserAbilLv1);
                            chars[i]._ccSkill.AddCC(kbCcdata);
                            //만약 3성이라면 _myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2) 의 확률로 플레이어 블럭 불가.
                            if (_myStats.star == 3 && Random.Range(0, 100) <= _myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2))
                            {
                                // Locks are added while the count is at most SkPer2, so with
                                // SkPer2 2 they are added at counts 0, 1 and 2.
                                if (_moveLockTargetList.Count <= _myStats.SkPer2)
                                {
                                    CCData ccdata = new CCData();
                                    ccdata._type = eCCType.MoveLock;
                                    ccdata._time = _myStats.IptTime;
                                    ccdata._effectType = eCCEffectType.TornadoMoveLock;
                                    ccdata._value = 1f;

                                    chars[i]._ccSkill.AddCC(ccdata);

                                    _moveLockTargetList.Add(chars[i]);
                                }
                            }
                        }
                    }
                    // A target is recorded only when BeHit returns false. A true result steps i
                    // back to reread the same index.
                    if (chars[i].BeHit(this, null, 0, ""))
                        i--;
                    else
                        _hitCharList.Add(chars[i]);
                    cnt++;
                }
            }
        }
    }
 
    private void MoveTornado()
    {
        Transform endPos = MNBattle.instance._enemySpawnPos;
        if (endPos == null)
            return;
        if(_updateMove == -1)
        {
            return;
        }
        UpdateMoveSpeedTargetCheck();
        // At 1 the tornado stays in place while the speed bonus keeps updating.
        if (_updateMove == 1)
        {
            return;
        }
 
        _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
        // The stop point lies 6 units beyond the opposite spawn: enemy spawn x + 6 for My, my
        // spawn x - 6 for Enemy.
        float target = endPos.position.x + 6f;
        if (_teamType == eTeamType.Enemy)
        {
            endPos = MNBattle.instance._mySpawnPos;
            target = endPos.position.x - 6f;
        }
        if (_teamType == eTeamType.Enemy)
        {
            //서로 목표 지점에 도달했으면
            if (_transform.position.x <= target)
            {
                _updateMove++;
                _fxTornado.SetActive(false);
                PushObj2();
                return;
            }
        }
        else
        {
            if (_transform.position.x >= target)
            {
                _updateMove++;
                _fxTornado.SetActive(false); 
                PushObj2();
                return;
            }
        }


        // Damage runs only on frames where the stop point has not been reached.
        AttackDamage(); 
    }


    public override void UpdateFSM()
    {
        MoveTornado();
    }

    public override void OnCharSkill()
    {
        base.OnCharSkill();
        MGSound.instance.playEff("tws_sfx_magic_tornado");
        _fxTornado.SetActive(true);
        if (_myStats.star == 1)
        {
            _fxTornado.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            _knockBackVal = _myStats.SkPer1;
        }
        else if (_myStats.star == 2)
        {
            _fxTornado.transform.localScale = new Vector3(1f, 0.8f, 0.8f);
            _knockBackVal = _myStats.SkPer2;
        }
        else if (_myStats.star == 3)
        {
            _fxTornado.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            _knockBackVal = _myStats.SkPer3;
        }

        _updateMove = 0;

        // The list and bonus are copied to locals so the callback at SkPer3 seconds uses this
        // cast's values even after Init replaces the field.
        List<CharCharacter> speedTargets = _moveSpeedTargetList;
        float speedBonus = _myStats.Mg2AyV;
        DOTween.Sequence().InsertCallback(_myStats.SkPer3, () => { PopMoveSpeedTarget(speedTargets, speedBonus); });
        // Tagged with this so the next Init's DOTween.Kill(this) cancels it. The speed callback
        // above carries no tag.
        DG.Tweening.DOTween.Sequence().InsertCallback(_myStats.SkPer3 + 5f, () =>
        {
            _fxWind.transform.SetParent(_fxRoot);

        }).SetId(this);
    }

    public override void Init()
    {
         
        _updateMove = -1;
        _hitCharList.Clear();
        _moveLockTargetList.Clear();
        _moveSpeedTargetList = new List<CharCharacter>();
        base.Init();
        StartCharSkill();
        DOTween.Kill(this);
        _fxWind.transform.SetParent(_fxRoot);
        _fxWind.SetActive(false);
        for (int i = 0; i < _windList.Length; i++)
        {
            ParticleSystem.MainModule main = _windList[i].main;
            main.duration = _myStats.SkPer3 - 1f;
        }
        _fxWind.SetActive((_myStats.star >= 2));
        _fxWind.transform.localPosition = Vector3.zero;
        // SetParent keeps the world position by default, so the wind stays at the start point
        // under the pool's transform while the tornado moves away.
        _fxWind.transform.SetParent(MNObjectPool.Instance.transform);
        _fxWind.transform.localScale = Vector3.one;
        // The effects flip on x with _direction.
        _fxRoot.transform.localScale = new Vector3(_direction, 1f, 1f);


        if (_teamType == eTeamType.My)
        {
            _transform.position = MNBattle.instance._mySpawnPos.position;
        }
        if (_teamType == eTeamType.Enemy)
        {
            _transform.position = MNBattle.instance._enemySpawnPos.position;
        }
 
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _updateMove = 0;
        _fxTornado.SetActive(false);
    }
    /// <summary>
    /// A disable while _updateMove is not 0 returns the object to the pool. PushObj2 resets it to 0
    /// before pooling, so a second disable does not push again.
    /// </summary>
    private void OnDisable()
    {
        if(_updateMove != 0)
        {
            PushObj2();
        }
    }

    public void PushObj2()
    {
        _updateMove = 0;
        _fxTornado.SetActive(false);
        MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
    }
}
