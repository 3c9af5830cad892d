/*
 * Pooled arrow projectile that flies in an arc from its start target to its end target, strikes on
 * arrival and then returns itself to the object pool. Init resets facing, rotation, visuals, the
 * arrival flag and stat-derived values, so it has to run before each flight. MoveProjectile
 * advances the arc each frame until the arrow is within 0.5 units of the end target. At that point
 * Attack deals either bomb splash hits or a normal arrow hit, depending on _bBombArrow.
 * CriticalTest adds a stat-based bonus once the unit's star level reaches 2.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class CharTrollArcherArrow : CharCharacter
{
    [Header("------------CC기 스킬 데이터------------")]
    public CCData _ccCopyData;

    /// <summary>
    /// Working copy filled from _ccCopyData on each Init, so the inspector asset itself is not
    /// modified.
    /// </summary>
    private CCData _ccData = new CCData();
    /// <summary>
    /// Set on arrival; it stops further movement until Init clears it again.
    /// </summary>
    private bool _endAni;

    public GameObject _arrowSprite;
    public SkeletonAnimation _arrow;

    [Header("-----------아쳐 화살 발사체 데이터------------")]
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300;
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    private int _additiveCriticalMergeLv = 2;
    private int _additiveBombDamageMergeLevel = 3;
    private float _additiveCriticalPercent = 100;

    public bool _bBombArrow = false;
    /// <summary>
    /// Radius passed to HitTest for each bomb candidate.
    /// </summary>
    private float _bombRange = 3;
    /// <summary>
    /// Replaced by the unit's attack stat in Init.
    /// </summary>
    private float _bombDamage = 120;
    /// <summary>
    /// Maximum number of units one bomb can hit.
    /// </summary>
    private int _bombTargetCount = 4;

    //--------------------------
    // MARK: - init
    //--------------------------

    public override void Init()
    {
        base.Init();
        _isRangeAttacker = true;
        _ccData.CopyData(_ccCopyData);

        if (_teamType == eTeamType.Enemy) _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y); //적팀은 반대로
        else _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);

        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);

        _arrowSprite.SetActive(true);
        _arrow.gameObject.SetActive(false);
        _endAni = false;
        var myStats = _myStats;
        // Critical bonus is a base value plus a per-level amount scaled by ability level, for
        // example 20 + 5 × 4 = 40.
        _additiveCriticalPercent = myStats.Mg2AyV + (myStats.LvAy1V * myStats.UserAbilLv1);
        _bombDamage = myStats.attack;
    }

    public override void MoveProjectile()
    {
        MoveProjectileArrow();
    }

    //--------------------------
    // MARK: - 공격 로직
    //--------------------------

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        var damage = 0;
        if (_bBombArrow)
        {
            damage += BombAttack();
            // Cleared even when the bomb hits nothing, so the pooled arrow's next shot is a
            // normal one.
            _bBombArrow = false;
        }
        else
        {
            damage += MNUnitBehaviour.instance.AttackArrow(this);
        }
        return damage;
    }

    public override bool CriticalTest()
    {
        if(_myStats.star >= _additiveCriticalMergeLv)
        {
            // With criticalRate 10 and a bonus of 40, a roll below 50 crits. A sum of 100 or more
            // crits on every roll.
            float value = _myStats.criticalRate + _additiveCriticalPercent;
            return Random.Range(0.0f, 100.0f) < value;
        }
        return base.CriticalTest();
    }

    //--------------------------
    // MARK: - 화살 움직임
    //--------------------------

    private void MoveProjectileArrow()
    {
        if (_endAni)
            return;

        if (_startTarget == null)
            return;

        if (_endTarget == null)
            return;

        _curTime += Time.deltaTime;

        // The arc's pivot is the midpoint lowered by _gravityValue. Slerping the offsets from that
        // pivot bends the path around it.
        Vector3 centerPos = (_startTarget.position + _endTarget.position) * 0.5f;
        centerPos -= new Vector3(0, _gravityValue, 0);

        Vector3 riseRelCenter = _startTarget.position - centerPos;
        Vector3 setRelCenter = _endTarget.position - centerPos;

        // This is the flight duration in seconds: for example, a distance of 5 at move speed 0.2
        // gives a 1-second flight. Vector3.Slerp clamps the fraction, so the arrow rests at the
        // target once the time runs out.
        float dis = Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed();

        float fracComplete = _curTime / dis;
        Vector3 arrowPos = Vector3.Slerp(riseRelCenter, setRelCenter, fracComplete) + centerPos;

        Quaternion arrowRot;
        if (_curTime > 0.01f) { // 0.01초 뒤부터 회전
            //게임 시간 속도에선 정확하지 않아 계산 못해줘서 1이되면 100퍼 회전각도가 틀어줌
            var scaleValue = Time.timeScale == 0 ? 1 : Time.timeScale;
            // Tilt follows the vertical step this frame, scaled by _rotateValue and divided by
            // timeScale, with the sign flipped for the enemy side because its sprite is mirrored.
            var rot = -((arrowPos.y - _transform.position.y) * (_rotateValue / scaleValue)); 
            if (_teamType != eTeamType.Enemy)
                rot = (arrowPos.y - _transform.position.y) * (_rotateValue / scaleValue);

            // When the new angle differs from the rotation's z component by more than 20, it is
            // damped to 75%.
            if (Mathf.Abs(_transform.rotation.z - rot) > 20)
            {
                rot *= 0.75f;
            }

            arrowRot = Quaternion.Euler(0, 0, rot);
        }
        else arrowRot = Quaternion.Euler(0, 0, 10);

        _transform.SetPositionAndRotation(arrowPos, arrowRot);

        // Arrival triggers the hit once. The sprite is then swapped for the Spine hit animation.
        if (Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)) < 0.5f)
        {
            Attack();
            _endAni = true;
            _arrowSprite.SetActive(false);
            _arrow.gameObject.SetActive(true);
            _arrow.state.SetAnimation(0, "Damgae", false);
            // After 0.51 s the hit visual is hidden and the object returns to the pool under
            // _name.
            DOTween.Sequence().InsertCallback(0.51f, () =>
            {
                _arrow.gameObject.SetActive(false);
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
        }
    }

    //--------------------------
    // MARK: - Bomb Attack
    //--------------------------
    private int BombAttack()
    {
        // This counts units hit rather than damage dealt, and the cap is checked against it.
        int damage = 0;

        eTeamType enemyTeamType = eTeamType.Enemy;
        List<CharCharacter> enemyList = null;
        if (_teamType == eTeamType.My)
        {
            enemyList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            enemyList = MNBattle.instance._myList;
            enemyTeamType = eTeamType.My;
        }

        Vector3? endPos = null;

        for (int i = 0; i < enemyList.Count; i++)
        {
            if (damage >= _bombTargetCount)
                break;

            // Only ground units inside _bombRange are hit, each with a fresh Attack-type CCData
            // worth _bombDamage.
            if (enemyList[i]._myStats.type == eUnitType.Unit && 
                enemyList[i]._myStats.summonPos == eSummonPos.Ground &&
                HitTest(enemyList[i], _bombRange, true, enemyTeamType))
            {
                endPos = enemyList[i]._centerPos != null ? enemyList[i]._centerPos.position : enemyList[i].transform.position;
                CCData ccData = new CCData();
                ccData._type = eCCType.Attack;
                ccData._value = _bombDamage;
                var dead = enemyList[i].BeHit(this, ccData);
                // When BeHit reports a death, the index steps back so the same slot is checked
                // again.
                if (dead) i--;
                damage++;
            }
        }
        // The effect and sound play at the last unit hit, and only if at least one unit was hit.
        if (endPos.HasValue)
        {
            MGSound.instance.playEff("tws_sfx_orc_archer_explo", 1.0f);
            var effectObject = MNObjectPool.Instance.PopFromPool("FX_TrollArcher_airburst_001");
            effectObject.transform.position = endPos.Value;
        }
        return damage;
    }
    public bool CalcProbablity(float probability)
    {
        // Returns true when a roll in [0, 100] is at most probability. For example, 30 succeeds
        // about 30% of the time.
        float rate = Random.Range(0.0f, 100.0f);
        return rate <= probability;
    }
}
