/*
 * Turns a projectile arrow to face its team, then passes each frame's arc movement and the hit
 * check to MNUnitBehaviour.instance with this arrow's gravity and rotation values.
 */
using UnityEngine;

public class CharOrcWatchtowerArrow: CharCharacter
{
    [Header("-----------아쳐 화살 발사체 데이터------------")]
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300;

    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    public override void Init()
    {
        base.Init();

        if (_teamType == eTeamType.Enemy)
        {
            // Enemy arrows get a negative x scale so they face the other way. All other arrows get
            // a positive one.
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x)*-1, _transform.localScale.y);
        }
        else
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        }
    }

    public override void MoveProjectile()
    {
        // The curve and tilt are computed from _gravityValue and _rotateValue.
        MNUnitBehaviour.instance.MoveProjectileArrow(this, _gravityValue, _rotateValue, true, true);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange =0f)
    {
        return MNUnitBehaviour.instance.AttackArrow(this);
    }
}
