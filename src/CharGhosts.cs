/*
 * Implements a self-destructing flyer. Each frame Move looks for an enemy within rush distance
 * SkPer2. On finding one, it switches to rush speed and tweens onto the target's centre, then
 * climbs back toward its starting height while moving forward. When an attack starts, Attack stops
 * that tween and AttackDeath deals splash damage around the unit, adds poison from star 3, sets HP
 * to 0 and dies.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CharGhosts : CharCharacter {

    /// <summary>
    /// _isRush means rush speed is active. _isAttack means the dive tween is running, during which
    /// Move only checks for an attack.
    /// </summary>
    private bool _isRush = false;
    private bool _isAttack = false;

    public float _initPosY = 0;

    //스플래쉬 어택 반경
    private float _splashAttackRange = 0;

    //일정 확률로 중독 상태이상시키기 (데미지)
    private float _intoxicationDamage = 10;
    //일정 확률로 중독 상태이상시키기 (슬로우 퍼센트)
    private float _intoxicationSlow = 1;
    //일정 확률로 중독 상태이상시키기 (상태이상 지속시간) 
    private float _intoxicationTime = 3;

    //스플래시 공격 범위 확장 레벨
    private int _expansionSplashRangeMergeLevel = 2;
    //자폭 공격력 증가 레벨
    private int _intoxicationAttackMergeLevel = 3;

    public override void Init() {
        _isRush = false;
        _isAttack = false;

        base.Init();

        _initPosY = _transform.position.y;

        // The splash radius is the card's IptZone, plus the GetSplashAttackRange bonus from star
        // 2.
        if (_myStats.star >= _expansionSplashRangeMergeLevel)
        {
            _splashAttackRange = GetCardData().IptZone + GetSplashAttackRange();
        }
        else
        {
            _splashAttackRange = GetCardData().IptZone;
        }

        if (_myStats.star >= _intoxicationAttackMergeLevel)
        {
            _intoxicationTime = GetCardData().IptTime;
            _intoxicationSlow = GetCardData().SkPer4 * 0.01f;
            _intoxicationDamage = GetIntoxicationDamage();
        }
    }

    public void MoveStop() {
        DOTween.Kill("GHOST_ATTACK_" + _rNo);
    }

    public override void Move() {
        // While the dive tween runs, normal movement is skipped.
        if (_isAttack) {
            if (EnemyCheck()) {
                SetAttack();
            }
            return;
        }

        if (!_isRush) {
            var rushEnemyCheck = EnemyRushCheck();
            if (rushEnemyCheck) {
                _isRush = true;
                // Rush speed replaces moveSpeed outright; OffRush restores it from this unit's
                // own card data.
                _myStats.moveSpeed = _myStats.SkPer3; // SkPer3 : 돌진 이속 배율, 돼지

                if (null != _enemyCheckTarget) {
                    _isAttack = true;
                    // The dive reaches the centre of the target found by EnemyRushCheck over one
                    // second. The tween id includes _rNo so MoveStop and Attack kill only this
                    // unit's dive.
                    _transform.DOMove(_enemyCheckTarget._centerPos.position, 1).SetId("GHOST_ATTACK_" + _rNo).OnComplete(() => {
                        _isAttack = false;
                    });
                }
            }
        }
        if (_isRush && !EnemyRushCheck()) {
            OffRush();
        }

        _myAnimation.timeScale = 1;

        // Below the recorded height, the unit also climbs at its move speed per second. The last
        // step can overshoot _initPosY slightly.
        if (_transform.position.y < _initPosY) {
            _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y + (GetMoveSpeed() * 1f * Time.deltaTime), _transform.position.z);
        } else {
            _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
        }

        if (EnemyCheck()) {
            Delay();
        }
    }

    private void OffRush() {
        if (_isRush) {
            _isRush = false;
            _myStats.moveSpeed = GetCardData().moveSpeed;
        }
    }

    public override void SetAttack() {
        OffRush();
        base.SetAttack();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
        // Attacking is suicide: the dive stops, the Death clip plays and AttackDeath deals the
        // damage.
        DOTween.Kill("GHOST_ATTACK_" + _rNo);
        SetAnimation(eState.Death);
        AttackDeath();
        MGSound.instance.playEff("tws_sfx_undead_ass_attack");
        return 0;
    }

    public bool EnemyRushCheck() {
        bool check = false;
        List<CharCharacter> enemyList = null;

        if (_teamType == eTeamType.My) {
            enemyList = MNBattle.instance._enemyList;
        } else if (_teamType == eTeamType.Enemy) {
            enemyList = MNBattle.instance._myList;
        }

        for (int i = 0; i < enemyList.Count; i++) {
            // This calls base.HitTest directly, so the backAttack flag forced by the override
            // below does not apply to rush detection. Object-type enemies never trigger a rush.
            if (enemyList[i]._myStats.type != eUnitType.Object && base.HitTest(enemyList[i], _myStats.SkPer2)) {  // SkPer2 : 돌진 감지 거리, 돼지

                if (enemyList[i]._myStats.summonPos == eSummonPos.Ground ||
                    enemyList[i]._myStats.summonPos == eSummonPos.Flying &&
                        (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)) {

                    if (enemyList[i]._teamType != eTeamType.None) {
                        _enemyCheckTarget = enemyList[i];
                        check = true;
                        break;
                    }
                }
            }
        }
        return check;
    }

    public void AttackDeath() {
        _hpBar.ShowHpBar(false);
        _hpBar.ShowGrade(false);

        var go = MNObjectPool.Instance.PopFromPool("FX_Poison");
        go.transform.position = _centerPos.position;

        // Effect scale is half the splash radius, so a radius of 4 gives a scale of 2.
        go.transform.localScale = new Vector3(_splashAttackRange * 0.5f, _splashAttackRange * 0.5f, _splashAttackRange * 0.5f);

        var attack = _myStats.attack;
        _myStats.attackRange = _splashAttackRange;
        _myStats.attackMaxCount = GetCardData().TgtCnt;
        // Splash damage is attack × SkPer1, floored: 40 × 1.5 = 60.
        _myStats.attack = Mathf.FloorToInt(_myStats.attack * GetCardData().SkPer1);

        //중독 상태이상 부여
        if (_myStats.star >= _intoxicationAttackMergeLevel)
        {
            CCData ccData = new CCData();
            ccData._type = eCCType.Intoxication;
            ccData._time = _intoxicationTime;
            // Poison uses the saved, unmultiplied attack: 0.25 × 40 = 10.
            ccData._value = _intoxicationDamage * attack;
            ccData._value2 = _intoxicationSlow;

            base.Attack(null, 0, "", new CCData[] { ccData }); //중독 부를때
        }
        else
        {
            base.Attack(); 
        }

        _myStats.hp = 0;
        base.Death();
    }

    public override bool HitTest(CharCharacter target, float myAttackRange = 0, bool backAttack = false, eTeamType targetTeam = eTeamType.None, bool checkY = false, bool detectRange = false) {
        // Forces backAttack to true for every HitTest that goes through this virtual method,
        // including calls made from CharCharacter.
        return base.HitTest(target, myAttackRange, true, targetTeam, checkY, detectRange);
    }

    private float GetSplashAttackRange() {
        return _myStats.Mg2AyV + _myStats.UserAbilLv1 * _myStats.LvAy1V;
    }

    private float GetIntoxicationDamage() {
        // Converts a percentage to a fraction: Mg3AyV 20 plus UserAbilLv2 2 × LvAy2V 2.5 gives 25,
        // which becomes 0.25.
        return (_myStats.Mg3AyV + _myStats.UserAbilLv2 * _myStats.LvAy2V) * 0.01f;
    }

}
