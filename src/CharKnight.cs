/*
 * Runs a knight that charges. After a wind-up it dashes at extra speed and strikes the first
 * targets it reaches, then falls back to normal walking and melee. Init arms the charge by loading
 * the dash bonus (_moveSpeedValue) and the target cap from card data. Move counts down the
 * wind-up, moves the unit and watches for contact. Contact starts the MoveAttack2 animation, which
 * calls MoveAttack2 and then Attack. Attack spends the charge by zeroing _moveSpeedValue. Move
 * arms it again once no valid enemy is left in the range widened by IptZone, and crowd-control
 * hits cancel it through BeHitCC.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;


public class CharKnight : CharCharacter
{
    public float _moveSpeedValue;
    private float _moveStartMaxDelay;
    private float _moveStartDelay;
    private bool _bAniMation = false;
    private float _additiveCriticalDamageRatio;
    private int _normalAtkCount = 0;

    [Range(1, 6)] public int _firstAttackCnt = 2;
    [Range(1, 5)] public float _firstDamagePer = 1.5f;

    private int _mergeLvCritical = 2;
    private int _mergeLvKnockBack = 3;

    private int _dashAtkMaxCount = 2;
    private GameObject _fxCsk;

    public override void Init()
    {
        base.Init();

        // Card data sets the most targets one charge can hit (TgtCnt) and the extra dash speed
        // (SkPer1) that is added to the normal move speed.
        _firstAttackCnt = GetCardData().TgtCnt;
        _moveStartDelay = 0;
        _moveSpeedValue = GetCardData().SkPer1;

        _firstDamagePer = GetCardData().SkPer2;
        _normalAtkCount = 0;
        Spine.Animation ani = ((SkeletonRenderer)_myAnimation).skeleton.Data.FindAnimation(eState.MoveStart.ToString());
        if (ani != null)
        {
            _myAnimation.timeScale = 1;
            // The wind-up ends 0.2 s before the MoveStart clip finishes, so a 1.0 s clip gives 0.8
            // s. If the clip is not found, the value from the last Init is kept, or 0 the first
            // time, which means there is no wait.
            _moveStartMaxDelay = ani.Duration - 0.2f;
        }
        SetAnimation(eState.MoveStart);
        MGSound.instance.playEff("tws_sfx_human_knight_attack_01");

        // Init sends back to the pool any charge-strike effect still held from an earlier life.
        // After that SetChargeStrikeEff can pop a fresh one.
        if(_fxCsk != null)
        {
            MNObjectPool.Instance.PushToPool("FX_Knight_chargestrike", _fxCsk, null);
            _fxCsk = null;
        }
    }

    /// <summary>
    /// Only knockback, stun and seduction react here, and all they do is zero the dash bonus, so
    /// the knight stops charging and Move falls back to normal walking.
    /// </summary>
    public override void BeHitCC(CCData ccData)
    {
        if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun || ccData._type == eCCType.Seduction)
        {
            ResetSpeed();
        }
    }

    public void ResetSpeed()
    {
        _moveSpeedValue = 0;
    }

    /// <summary>
    /// Reached from the MoveAttack2 animation. It doubles the playback speed for the hit, and Move
    /// puts the speed back to 1 on its next frame.
    /// </summary>
    public override void MoveAttack2()
    {
        if (_myAnimation != null)
        {
            _myAnimation.timeScale = 2;
        }

        Attack();
    }

    public override void EndSpine(Spine.TrackEntry trackEntry)
    {
        if (_myState != eState.Death
            )            
        {
            // When the charge-hit clip ends, the knight goes to Delay. Other clips are left alone,
            // and nothing changes while the knight is dead.
            if (trackEntry.Animation.Name == eState.MoveAttack2.ToString()
            )            
            {
                SetAnimation(eState.Delay);
            }
        }
    }


    public override void Move()
    {
        // The timer runs up every frame. Until it reaches _moveStartMaxDelay the whole method does
        // nothing, so the knight stays in place during its wind-up.
        _moveStartDelay += Time.deltaTime;

        if (_moveStartMaxDelay <= _moveStartDelay)
        {
            if (_myStats.moveSpeed != 0)
            {
                if (_myState != eState.MoveAttack2)
                {
                    // The animation follows the bonus: Move when it is zero, MoveAttack while
                    // dashing. The charge sound is skipped when coming from MoveStart, because
                    // Init or a recharge already played it.
                    if (_moveSpeedValue == 0)
                    {
                        SetAnimation(eState.Move);
                    }
                    else if ((_moveSpeedValue != 0) && (_myState != eState.MoveAttack))
                    {
                        if (_myState != eState.MoveStart)
                        {
                            MGSound.instance.playEff("tws_sfx_human_knight_attack_01");
                        }
                        SetAnimation(eState.MoveAttack);
                    }
                }
                _myAnimation.timeScale = 1;
                // Horizontal step = (base speed + dash bonus) × direction × frame time. With speed
                // 2, bonus 3, direction 1 and 0.02 s, the knight moves 0.1 units. The step is also
                // taken during MoveAttack2.
                _transform.position = new Vector3(_transform.position.x + (GetMoveSpeed() + _moveSpeedValue) * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
            }

            // While dashing, contact with the first valid target switches to MoveAttack2 without
            // looping, and the early return skips base.Move. A valid target is a ground unit, or a
            // flying one if this unit can target flyers, and its team is not None.
            if (_moveSpeedValue != 0 && _myStats.moveSpeed != 0)
            {
                SetDashEffect(true);

                var myList = _teamType == eTeamType.My ? MNBattle.instance._enemyList : MNBattle.instance._myList;
                for (int i = 0; i < myList.Count; i++)
                {
                    if (HitTest(myList[i]))
                    {
                        if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (myList[i]._teamType != eTeamType.None)
                            {
                                MGSound.instance.playEff("tws_sfx_human_knight_attack_02");
                                SetAnimation(eState.MoveAttack2, false);
                                break;
                            }
                        }
                    }
                }
                return;
            }
            else
            {
                // When not dashing, the normal move and targeting of the base class run instead.
                base.Move();

                SetDashEffect(false);
                var myList = _teamType == eTeamType.My ? MNBattle.instance._enemyList : MNBattle.instance._myList;

                bool bCheck = false;
                for (int i = 0; i < myList.Count; i++)
                {
                    // This check uses the range widened by IptZone, so the charge is only armed
                    // again once nothing valid is within that larger zone.
                    if (HitTest(myList[i], _myStats.IptZone))
                    {
                        if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (myList[i]._teamType != eTeamType.None)
                            {
                                bCheck = true;
                            }
                        }
                    }

                }

                // No enemy nearby: restart the wind-up, restore the dash bonus from SkPer1 and
                // play MoveStart, so the next contact is a charge again. Units with zero move
                // speed never arm again.
                if (bCheck == false)
                {
                    if (_myStats.moveSpeed != 0)
                    {
                        _moveStartDelay = 0;
                        _moveSpeedValue = GetCardData().SkPer1;
                        SetAnimation(eState.MoveStart);
                        MGSound.instance.playEff("tws_sfx_human_knight_attack_01");
                    }
                }
            }
        }
    }

    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_human_knight_attack_02");
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // Once the charge has been spent, a later call from the MoveAttack2 clip does nothing, so
        // one charge deals its damage only once.
        if (_myState == eState.MoveAttack2 && _moveSpeedValue == 0) return 0;

        if (_moveSpeedValue != 0)
        {
            CCData _ccKnockBackData = new CCData();
            // Knockback is given only at exactly star 3, not above. It lasts 2 and its strength is
            // SkPer3 + Mg3AyV + LvAy2V × UserAbilLv2. At other stars _time stays 0, so the AddCC
            // step below is skipped.
            if ((_myStats.star == _mergeLvKnockBack) && _moveSpeedValue != 0)
            {
                _ccKnockBackData._type = eCCType.KnockBack;
                _ccKnockBackData._time = 2;
                _ccKnockBackData._value = GetCardData().SkPer3 + (_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2));
            }

            // Hits already dealt through ProvokAttack count toward the _firstAttackCnt cap. If
            // that returns 2 and the cap is 2, no other unit is hit.
            var attackCnt = ProvokAttack();

            var myList = _teamType == eTeamType.My ? MNBattle.instance._enemyList : MNBattle.instance._myList;
            for (int i = 0; i < myList.Count; i++)
            {
                if (attackCnt >= _firstAttackCnt) break;

                if (HitTest(myList[i]
                ))
                {
                    if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (myList[i]._teamType != eTeamType.None)
                        {
                            if (_ccKnockBackData._time != 0 && myList[i]._ccSkill != null)
                            {
                                myList[i]._ccSkill.AddCC(_ccKnockBackData);
                            }

                            // When BeHit returns true the index steps back, so the same slot is
                            // read again. This keeps the next unit from being skipped when the hit
                            // one has left the list.
                            if (myList[i].BeHit(this, ccData, addDamage, "FX_Take_Damage"))
                            {
                                i--;
                            }
                            attackCnt++;
                        }
                    }
                }
            }


            SetChargeStrikeEff();

            // Zeroing the bonus ends the charge. Move will then walk normally until no enemy is
            // near, and then arm the charge again.
            ResetSpeed();
        }
        else
        {
            // Without a charge, the knight does a plain base attack with its own hit effect.
            base.Attack(ccData, addDamage, "FX_Knight_Damage");
        }

        SetDashEffect(false);
        return 0;
    }

    public override bool CriticalTest()
    {
        // From star 2, a hit made during the charge uses its own crit roll: a value in 0–99 below
        // Mg2AyV. Mg2AyV = 30 gives about a 30% chance. Other hits use the base crit test.
        if (_myStats.star >= _mergeLvCritical)
        {
            if (_myState == eState.MoveAttack2)
            {
                return (Random.Range(0f, 99f) < _myStats.Mg2AyV);
            }
        }
        return base.CriticalTest();
    }

    public override int CalculateDamage(bool bCritical, CharEntity target, int additiveDamage)
    {
        int _damage = additiveDamage;
        if (!bCritical)
        {
            return base.CalculateDamage(bCritical, target, additiveDamage);
        }

        // Critical damage = additive + attack × (criticalDamage + LvAy1V × UserAbilLv1) / 100 ± up
        // to 5% of attack, then divided by the target's _defencePer. Attack 100, 150 + 20 and
        // defencePer 1.25 give 170 → 136 before the random part.
        _additiveCriticalDamageRatio = _myStats.LvAy1V * _myStats.UserAbilLv1;

        float _criticalDamageRatio = (_myStats.criticalDamage + _additiveCriticalDamageRatio) * 0.01f;
        _damage += (int)((_myStats.attack * _criticalDamageRatio) + (_myStats.attack * Random.Range(-0.05f, 0.05f)));
        return (int)(_damage / target._myStatsPer._defencePer);
    }

    private void SetChargeStrikeEff()
    {
        // Only one effect is held at a time. A later charge while _fxCsk is still set adds no new
        // effect.
        if (_fxCsk == null)
        {
            _fxCsk = MNObjectPool.Instance.PopFromPool("FX_Knight_chargestrike");
            // The scale comes from _centerPos, or from the unit transform when it is not assigned.
            _fxCsk.GetComponent<ParticleScaleEdit>().Init(_centerPos != null ? _centerPos.localScale.x : _transform.localScale.x);
            // Enemy-side knights mirror the effect on x so it faces the way they move.
            if (_teamType == eTeamType.Enemy)
            {
                _fxCsk.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                _fxCsk.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            if (_centerPos != null)
            {
                _fxCsk.transform.SetParent(_centerPos);
            }
            else
            {
                _fxCsk.transform.SetParent(_transform);
            }

            // The effect is placed 5 units ahead in the facing direction and 1.7 up, after
            // parenting so the world position is kept. It stays attached until the next Init
            // returns it to the pool.
            _fxCsk.transform.position = new Vector2(_transform.position.x + (5f * _direction), _transform.position.y +1.7f);
        }
    }
}
