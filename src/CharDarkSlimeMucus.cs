/*
 * Flies a projectile along a circular arc from _startTarget to _endTarget, tilting it to follow
 * the curve. A hit or arrival hides the sprite, shows the optional hit effect and pools the object
 * after about half a second. Init must run before each reuse to reset that state.
 */
using DG.Tweening;
using UnityEngine;

public class CharDarkSlimeMucus: CharCharacter
{
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300;

    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    public GameObject _sprProjectile;

    public GameObject _hitEffect;

    /// <summary>
    /// Once set by a hit or arrival, later MoveProjectile calls return at once until Init clears
    /// it.
    /// </summary>
    private bool _endAni;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        _stop = false;
        _myState = eState.Move;

        if (_teamType == eTeamType.Enemy)
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        }
        else
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        }
        // MoveProjectile tilts the transform, so a reused object's rotation is zeroed here.
        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);

        if (_hitEffect != null)
        {
            _hitEffect.gameObject.SetActive(false);
        }

        _sprProjectile.SetActive(true);
        _endAni = false;
    }

    public override void MoveProjectile()
    {
        if (_endAni || _startTarget == null || _endTarget == null)
        {
            return;
        }
        _curTime += Time.deltaTime;

        // The arc centre is the midpoint lowered by _gravityValue. For example, start (0,0), end
        // (4,0) and gravity 1.5 give centre (2,-1.5) and a peak at (2,1), so a larger value gives
        // a flatter arc.
        Vector3 pos3 = (_startTarget.position + _endTarget.position) * 0.5f;
        pos3 -= new Vector3(0, _gravityValue, 0);
        Vector3 aim1 = _startTarget.position - pos3;
        Vector3 aim2 = _endTarget.position - pos3;

        // GetMoveSpeed scales the flight time: distance 4 and speed 0.5 reach t=1 after 2 seconds,
        // and Slerp clamps t there.
        float t = _curTime / (Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());
        Vector3 addPos = Vector3.Slerp(aim1, aim2, t);
        Vector3 nextPos = addPos + pos3;

        Quaternion nextRotate;
        if (_curTime > .01f)
        {
            // Dividing the tilt by timeScale keeps it independent of game speed, and 0 is treated
            // as 1 to avoid dividing by zero.
            float ts = Time.timeScale == 0 ? 1 : Time.timeScale;
            float rotateValue = -((nextPos.y - _transform.position.y) * (_rotateValue / ts));
            if (_teamType != eTeamType.Enemy)
            {
                rotateValue = (nextPos.y - _transform.position.y) * (_rotateValue / ts);
            }

            if (Mathf.Abs(_transform.rotation.z - rotateValue) > 20)
            {
                rotateValue = rotateValue * 0.75f;
            }
            nextRotate = Quaternion.Euler(0, 0, rotateValue);
        }
        else
        {
            // There is no meaningful previous step yet, so a fixed tilt is used.
            nextRotate = Quaternion.Euler(0, 0, 10);
        }

        _transform.SetPositionAndRotation(nextPos, nextRotate);

        // The hit is checked every frame; a nonzero result ends the flight before the arrival
        // check.
        if (Attack() != 0)
        {
            _endAni = true;
            _sprProjectile.SetActive(false);

            if (_hitEffect != null)
            {
                _hitEffect.gameObject.SetActive(true);
            }

            DOTween.Sequence().InsertCallback(.5f, () =>
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
            return;
        }

        //화살 이펙트 원래 위치까지 왔는지 체크
        if (.5f > Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)))
        {//거리가 0.5 이하면 종료
            // Within 0.5 units of the end, the projectile makes one last attack call whatever its
            // result, then ends.
            Attack();
            _endAni = true;
            _sprProjectile.SetActive(false);
            if (_hitEffect != null)
            {
                _hitEffect.gameObject.SetActive(true);
            }

            DOTween.Sequence().InsertCallback(.51f, () =>
            {
                if (_hitEffect != null)
                {
                    _hitEffect.gameObject.SetActive(false);
                }
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
        }
    }

    public  override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        return MNUnitBehaviour.instance.AttackArrow(this);
    }
}
