/*
 * Watchtower arrow that mirrors itself for the enemy team and hands both flight and hit handling
 * to MNUnitBehaviour's shared arrow routines, passing its rotation and gravity values.
 */
using UnityEngine;

public class CharOrcWatchtowerArrow : global::CharCharacter
{
	public CharOrcWatchtowerArrow()
	{
		_rotateValue = 300f;
		_gravityValue = 1.5f;
	}

	public override void Init()
	{
		base.Init();
		if (_teamType == global::eTeamType.Enemy)
		{
			_transform.localScale = new global::UnityEngine.Vector2(global::UnityEngine.Mathf.Abs(_transform.localScale.x) * -1f, _transform.localScale.y);
			return;
		}
		_transform.localScale = new global::UnityEngine.Vector2(global::UnityEngine.Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
	}

	public override void MoveProjectile()
	{
		global::MNUnitBehaviour.instance.MoveProjectileArrow(this, _gravityValue, _rotateValue, true, true);
	}

	public override int Attack(global::CCData ccData = null, int addDamage = 0, string hitEffectName = "", global::CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		// The hit count comes straight from AttackArrow; the caller's ccData and other arguments
		// are not passed on.
		return global::MNUnitBehaviour.instance.AttackArrow(this, null, string.Empty);
	}
}
