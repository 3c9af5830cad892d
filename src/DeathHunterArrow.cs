/*
 * Moves an arrow projectile along a curved arc from _startTarget to _endTarget, turns it along its
 * path, and applies hits through MNUnitBehaviour.AttackArrow. Init resets the state for each
 * pooled use: facing by team, rotation, the looping flight animation, and, from star 3, the fire
 * effect and intoxication damage. MoveProjectile is called each frame and leads to
 * MoveProjectileArrow. After a hit or arrival, the arrow plays its hit animation and a DOTween
 * callback pools it 0.5 s later.
 */
using Spine.Unity;
using UnityEngine;
using DG.Tweening;

public class DeathHunterArrow : CharCharacter
{
    [Header("------------CC기 스킬 데이터------------")]
    public CCData _ccCopyData = null;
    /// <summary>
    /// Set once the arrow has landed; it stops further movement and attacks until the next Init.
    /// </summary>
    private bool _endAni = false;

    public SkeletonAnimation _arrow;
    [SerializeField] private GameObject _intoxicationFire;
    private float       _intoxicationArrowDamage;

    [Header("-----------아쳐 화살 발사체 데이터------------")]

    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300f;
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    /// <summary>
    /// Working copy refreshed from _ccCopyData on every Init.
    /// </summary>
    private CCData _ccData = new CCData();
    private int _addIntoxicationMergeLevel = 3;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;

        _ccData.CopyData(_ccCopyData);

        if(_teamType == eTeamType.Enemy)
        {
            // A negative x scale mirrors the arrow for the enemy team; Abs keeps a reused arrow
            // from flipping back.
            _transform.localScale = new Vector2( Mathf.Abs(this._transform.localScale.x) * -1, _transform.localScale.y);
        }
        else
        {
            _transform.localScale = new Vector2( Mathf.Abs(this._transform.localScale.x), _transform.localScale.y);
        }

        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);

        _endAni = false;
        _arrow.state.SetAnimation(0, "Attack", true);
        _intoxicationFire.SetActive(_myStats.star >= _addIntoxicationMergeLevel);
        _intoxicationArrowDamage = GetIntoxicationArrowDamage();
    }

    public override void MoveProjectile()  // 투사체가 Update에서 실행되는 함수
    {
        MoveProjectileArrow();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // From star 3 each hit adds intoxication lasting IptTime, with the damage worked out at
        // Init and SkPer4 as a percent, e.g. 50 becomes 0.5.
        if(_myStats.star >= _addIntoxicationMergeLevel)
        {
            CCData ccData2      = new CCData();
            ccData2._type       = eCCType.Intoxication;
            ccData2._time       = _myStats.IptTime;
            ccData2._value      = _intoxicationArrowDamage;
            ccData2._value2     = _myStats.SkPer4 * 0.01f;
            return MNUnitBehaviour.instance.AttackArrow(this, ccData2);
        }
        else
        {
            return MNUnitBehaviour.instance.AttackArrow(this);
        }
    }

    /************************** 베지어 곡선을 이용한 움직임 시작 *************************/
    private void MoveProjectileArrow()
    {
        if (_endAni || _startTarget == null || _endTarget == null)
        {
            return;
        }

        _curTime += Time.deltaTime;

        // 베지어 곡선 : 직선 경로를 곡선 이동 시키기 위해 중간 기준점을 잡음
        Vector3 zeroPoint = (_startTarget.position + _endTarget.position) * 0.5f;
        // The Slerp pivot is the midpoint moved down by _gravityValue, which bends the path into
        // an arc.
        zeroPoint -= new Vector3(0f, _gravityValue, 0f);

        Vector3 moveVec1 = _startTarget.position - zeroPoint;
        Vector3 moveVec2 = _endTarget.position - zeroPoint;

        // Progress is elapsed time over distance × GetMoveSpeed, e.g. distance 4 and speed 0.25
        // reach t = 1 after 1 s. Slerp clamps t, so the arrow stays at the end point after that.
        float t = (_curTime) / (Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());

        // 현재 상대적 위치
        Vector3 tempPos = Vector3.Slerp(moveVec1, moveVec2, t) + zeroPoint;

        // 날아가는 방향으로 회전시키는 부분
        Quaternion tar = Quaternion.identity;
        if (_curTime > 0.01f)
        {
            // A timeScale of 0 is read as 1 so the division below cannot be by zero.
            float timeScale = (Time.timeScale == 0 ? 1 : Time.timeScale);
            // The tilt follows this frame's vertical change times _rotateValue, with the sign
            // flipped for the mirrored enemy arrow.
            float angle = -((tempPos.y - _transform.position.y) * (_rotateValue / timeScale));
            if (_teamType != eTeamType.Enemy)
            {
                angle = (tempPos.y - _transform.position.y) * (_rotateValue / timeScale);
            }

            if (Mathf.Abs(_transform.rotation.z - angle) > 20)
            {
                // When the check passes, the tilt is cut to 75%, e.g. 40 becomes 30.
                angle = angle * 0.75f;
            }


            tar = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            // For the first 0.01 s a fixed 10-degree tilt is used, because there is no previous
            // frame to compare against.
            tar = Quaternion.Euler(0, 0, 10);
        }

        // 위치 최종 지정
        _transform.SetPositionAndRotation(tempPos, tar);

        // A hit here sets _endAni, so the proximity check below is skipped in the same frame.
        if (Attack() != 0)
        {
            // A hit is tried on every frame of flight, and any nonzero hit count ends the flight.
            _endAni = true;
            _arrow.state.SetAnimation(0, "Damgae", false);

            // Pooling waits 0.5 s so the hit animation can play.
            var seq = DOTween.Sequence();
            seq.InsertCallback(0.5f, () =>
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
        }

        // 상대 가까워졌을때 정지
        if (!_endAni && 0.5f > Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)))
        {
            // Within 0.5 units of the target the arrow attacks once more, ignoring the result, and
            // ends.
            Attack();
            _endAni = true;
            _arrow.state.SetAnimation(0, "Damgae", false);

            var seq = DOTween.Sequence();
            seq.InsertCallback(0.5f, () =>
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
        }
    }

    private float GetIntoxicationArrowDamage()
    {
        // Same percent-of-attack formula as the bog explosion, computed from this arrow's own
        // stats.
        return _myStats.attack * ((_myStats.Mg3AyV) + _myStats.LvAy2V * _myStats.UserAbilLv2) * 0.01f;
    }

}
