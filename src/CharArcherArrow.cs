/*
 * Flies an arrow along a circular arc from _startTarget to _endTarget, tilting it to follow its
 * path, and tries MNUnitBehaviour.AttackArrow every frame. When that returns nonzero, or the arrow
 * gets within 0.5 units of the target, it shows the Spine hit animation, sets _endAni to freeze
 * further updates, and returns itself to the pool about half a second later. Init resets these
 * flags and the visuals for each pooled reuse.
 */
using Spine.Unity;
using DG.Tweening;
using UnityEngine;

//아쳐 화살 발사체
public class CharArcherArrow : CharCharacter
{
    [Header("------------CC기 스킬 데이터------------")]
    public CCData _ccCopyData = null;
    private CCData _ccData = new CCData();

    [Header("-----------아쳐 화살 발사체 데이터------------")]
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300f;
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    bool _endAni = false;
    
    public SkeletonAnimation _arrow;
    public GameObject _arrowSprite;
    public override void Init()
    {
        base.Init();
        _isRangeAttacker = true;
        _stop = false;
        _ccData.CopyData(_ccCopyData);
        _myState = eState.Move;
        // Mathf.Abs makes the flip depend only on the team, so a pooled arrow mirrored in a past
        // flight still faces the right way.
        if (_teamType == eTeamType.Enemy)
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        else
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);
        if (_arrow != null)
            _arrow.gameObject.SetActive(false);
        _arrowSprite.SetActive(true);
        _endAni = false;
    }

    public override void MoveProjectile()
    {
        MoveProjectileArrow();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        return MNUnitBehaviour.instance.AttackArrow(this);
    }

    void MoveProjectileArrow ()
    {
        if (true == _endAni)
            return;
        if (_startTarget == null || _endTarget == null)
        {
            return;
        }
            
        _curTime += Time.deltaTime;
        // Example: start (0,0), end (4,0) and gravity 1.5 give a centre of (2,-1.5) and offsets of
        // length 2.5, so at f = 0.5 the arrow is at (2,1). Gravity 3 drops the peak to about 0.61.
        var cen = (_startTarget.position + _endTarget.position) * 0.5f;
        cen -= new Vector3(0, _gravityValue, 0);
        var startRelCenter = _startTarget.position - cen;
        var EndRelCenter = _endTarget.position - cen;
        // GetMoveSpeed acts as seconds per unit: a 4-unit shot at 0.25 reaches f = 1 after one
        // second, and Slerp clamps there.
        var f = _curTime / (Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());
        var pos = Vector3.Slerp(startRelCenter, EndRelCenter, f) + cen;

        Quaternion rotation;
        if (_curTime > 0.01f)
        {
            // Zero is replaced by 1 to avoid dividing by zero while paused. A 0.01 rise times 300
            // gives 3 degrees, negated for mirrored enemies.
            var timeScale = Time.timeScale == 0 ? 1 : Time.timeScale;
            var rotateVal = -((pos.y - _transform.position.y) * (_rotateValue / timeScale));
            if (_teamType != eTeamType.Enemy)
                rotateVal = ((pos.y - _transform.position.y) * (_rotateValue / timeScale));
            if (Mathf.Abs(_transform.rotation.z - rotateVal) > 20)
            {
                rotateVal *= 0.75f;
            }
            rotation = Quaternion.Euler(0, 0, rotateVal);
        }
        else
        {
            // During the first 0.01 seconds there is no earlier step to measure, so a fixed
            // 10-degree tilt is used.
            rotation = Quaternion.Euler(0, 0, 10);
        }
        _transform.SetPositionAndRotation(pos, rotation);
        if (Attack() != 0 )
        {
			_endAni = true;
            _arrowSprite.SetActive(false);
            if (_arrow != null)
            {
                _arrow.gameObject.SetActive(true);
                _arrow.state.SetAnimation(0, "Damgae", false);
            }
            DOTween.Sequence().InsertCallback(0.5f, () =>
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
            return;
        }
        if (0.5f > Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)))
        {
            Attack();
            _endAni = true;
            _arrowSprite.SetActive(false);
            if (_arrow != null)
            {
                _arrow.gameObject.SetActive(true);
                _arrow.state.SetAnimation(0, "Damgae", false);
            }
            DOTween.Sequence().InsertCallback(0.51f, () =>
            {
                if (_arrow != null)
                    _arrow.gameObject.SetActive(false);
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
        }
    }
}
