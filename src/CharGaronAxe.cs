/*
 * Runs a pooled tornado that moves horizontally toward the opposing side and pushes back every
 * eligible enemy it passes, up to the target limit in TgtCnt. Init caches the card data, the
 * starting attack and a floor value. The per-frame movement then either pools the tornado beyond
 * the far spawn point or calls AttackDamage. Each recorded hit lowers the tornado's attack for
 * later enemies, computed from the starting value and never below the floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharGaronAxe : CharCharacter
{
    /// <summary>
    /// Characters already hit during this pass. They are skipped in later frames, and the list's
    /// size is checked against TgtCnt.
    /// </summary>
    public List<CharCharacter> _hitCharList = new List<CharCharacter>();
    [NonSerialized]
    public float _additiveNockbackDist = 0f; // 081 추가 넉백 값

    private CardBasic _garonData;
    /// <summary>
    /// Lowest attack the tornado can fall to: SkPer4 percent of the starting attack.
    /// </summary>
    private int _minDamage;
    /// <summary>
    /// Attack as it was right after Init; every reduction is computed from this value, not from the
    /// current one.
    /// </summary>
    private int _beforDamage;

    /// <summary>
    /// Called each frame while the tornado travels. It scans the whole opposing list and stops as
    /// soon as TgtCnt characters are recorded.
    /// </summary>
    public void AttackDamage()
    {
        // 최대 타겟 수 도달시 종료
        if (_hitCharList.Count >= _myStats.TgtCnt)
            return;

        int hitCount = 0;
        eTeamType enemyTeamType = eTeamType.Enemy;
        List<CharCharacter> enemyList = null;
        if (this._teamType == eTeamType.My)
        {
            enemyList = MNBattle.instance._enemyList;
        }
        else if (this._teamType == eTeamType.Enemy)
        {
            enemyList = MNBattle.instance._myList;
            enemyTeamType = eTeamType.My;
        }

        // 전체 적이 히트 판정범위 내에 있는지 계산 (성까지)
        for (int i = 0; i < enemyList.Count; i++)
        {
            // 최대 타겟 수 도달시 종료
            if (_hitCharList.Count >= _myStats.TgtCnt)
                break;

            if (!_hitCharList.Contains(enemyList[i]))
            {
                // Ground units are always eligible. Flying units are eligible only when IptTgt is
                // All or Flying.
                if (enemyList[i]._myStats.summonPos == eSummonPos.Ground
                    || (enemyList[i]._myStats.summonPos == eSummonPos.Flying &&
                    (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
                    
                {
                    // 아이템 원천무기 085 적용 - 공격 범위 확장 기존 사거리에서 1.5f씩 추가 (자리값 2개 표기 되어서 / 10 )
                    if (HitTest(enemyList[i], _myStats.IptZone + 1.50f, true, enemyTeamType))
                    {
                        // 아이템 원천무기 081 적용 - 가론 넉백값 변동 기존 넉백 값에서 (소환시간 * 0.5) 추가 된다.
                        if (enemyList[i]._ccSkill != null)
                        {
                            // Knockback lasts half the card's summonRange and pushes by
                            // summonRange plus the extra distance stored in _additiveNockbackDist.
                            var ccData = new CCData();
                            ccData._type = eCCType.KnockBack;
                            ccData._time = (_garonData.summonRange * 0.5f);
                            ccData._value = _garonData.summonRange + _additiveNockbackDist;
                            enemyList[i]._ccSkill.AddCC(ccData, false);
                        }

                        MGSound.instance.playEff("tws_sfx_orc_captain_skill_03");

                        // 지진 효과
                        StartCoroutine(Util.NewEarthQuake(0.2f, 0f, 0.7f));
                        // 피격
                        if (enemyList[i].BeHit(this))
                            i--;
                        else
                        {
                            // When BeHit returns true, the character is not recorded and i steps
                            // back so the entry at that index is checked again. Only recorded
                            // characters count toward TgtCnt and the reduction.
                            _hitCharList.Add(enemyList[i]);

                            // 데미지 403 적용 ( 히트한 적의 수 만큼 넉백할 때마다 데미지 감소됨 ) Skill2Per * 100 단위로 넣어서 ** * 0.01f(자리수 제거)
                            _myStats.attack = (int)(_beforDamage * (1f - (_garonData.SkPer2 * 0.01f) * _hitCharList.Count));

                            // For example, starting attack 1000 with SkPer2 10 gives 900, 800, 700
                            // after 1, 2, 3 recorded hits. With SkPer4 20 it never drops below
                            // 200.
                            if (_minDamage > _myStats.attack)
                                _myStats.attack = _minDamage;
                        }
                        hitCount += 1;
                    }
                }
            }
        }
    }

    private void MoveTornado()
    {
        // Moves along x only, by speed times _direction times deltaTime.
        _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
        // The tornado stops 6 units beyond the opposing spawn point: +6 past the enemy spawn for
        // My, -6 past our spawn for Enemy.
        var unitMovePos = MNBattle.instance._enemySpawnPos.position.x + 6;
        if (this._teamType == eTeamType.Enemy)
        {
            unitMovePos = MNBattle.instance._mySpawnPos.position.x - 6;
        }

        if (this._teamType == eTeamType.Enemy)
        {
            if (_transform.position.x <= unitMovePos)
            {
                PushObj2();
                return;
            }
        }
        else
        {
            if (_transform.position.x >= unitMovePos)
            {
                PushObj2();
                return;
            }
        }
        // Reached only while still inside the bounds, so the frame that pools the tornado deals no
        // damage.
        AttackDamage();
    }

    public override void UpdateFSM()
    {
        MoveTornado();
    }

    public override void Init()
    {
        // Cleared before base.Init so a reused tornado can hit the same characters again.
        _hitCharList.Clear();

        _garonData = MNSpecData.instance.GetCardData(eCard.Garon);

        base.Init();

        // Damage type is set after base.Init, so this value is the one that applies.
        _myStats.type = eUnitType.Magic;


        // 회오리바람 발사 사운드
        MGSound.instance.PlaySingleEff("tws_sfx_orc_captain_skill_02",volume:1f, true);

        // Both values use the attack set by base.Init and must be taken before AttackDamage
        // changes _myStats.attack.
        _minDamage = (int)(_myStats.attack * (_garonData.SkPer4 * 0.01f));
        _beforDamage = _myStats.attack;

        if (this._teamType == eTeamType.My)
        {
            _transform.localScale = new Vector3(1, 1, 1);            
        }
        else
        {
            _transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public void PushObj2()
    {
        // 사운드 정지
        MGSound.instance.FadeOutSingleEff();
        // Fades out the looping launch sound started in Init, then returns the tornado to the
        // pool.
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
