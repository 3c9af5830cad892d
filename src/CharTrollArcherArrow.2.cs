/*
 * Flies an arrow along an arc toward a target transform, tilting it to match its rise and fall,
 * until Attack reports a hit or the arrow gets within 0.5 units. Init prepares the pooled object
 * for each reuse, and MoveProjectile advances it once per frame. On ending, the sprite is swapped
 * for a damage animation and the object is pooled after about half a second.
 */
using DG.Tweening;
using UnityEngine;

public class CharTrollArcherArrow : CharCharacter
{
	public CharTrollArcherArrow()
	{
		_rotateValue = 300f;
		_gravityValue = 1.5f;
		// _ccData is created once here, and Init refreshes it from _ccCopyData on every reuse.
		_ccData = new CCData();
	}

	public override void Init()
	{
		base.Init();
		_ccData.CopyData(_ccCopyData);
		if (_teamType == eTeamType.Enemy)
		{
			// A negative x scale mirrors enemy arrows, which is why the tilt sign flips for them
			// below.
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1f, _transform.localScale.y);
		}
		else
		{
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
		}
		_transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		_transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		_arrowSprite.SetActive(true);
		_arrow.gameObject.SetActive(false);
		_endAni = false;
	}

	public override void MoveProjectile()
	{
		MoveProjectileArrow();
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		return MNUnitBehaviour.instance.AttackArrow(this, null, string.Empty);
	}

	private void MoveProjectileArrow()
	{
		if (_endAni)
		{
			return;
		}
		_curTime += Time.deltaTime;
		Vector3 vector = (_startTarget.position + _endTarget.position) * 0.5f;
		// The arc centre sits _gravityValue below the midpoint, so slerping the two offsets traces
		// a curve that rises above the straight line.
		vector -= new Vector3(0f, _gravityValue, 0f);
		Vector3 vector2 = _startTarget.position - vector;
		Vector3 vector3 = _endTarget.position - vector;
		// Dividing elapsed time by distance times GetMoveSpeed gives progress. A distance of 6
		// with speed 0.5 ends after 3 seconds.
		float t = _curTime / (Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());
		Vector3 vector4 = Vector3.Slerp(vector2, vector3, t) + vector;
		Quaternion rot;
		// In the first 0.01 seconds a fixed 10 degree tilt is used instead of one based on
		// movement.
		if (_curTime > 0.01f)
		{
			float num = (Time.timeScale != 0f) ? Time.timeScale : 1f;
			float num2 = -((vector4.y - _transform.position.y) * (_rotateValue / num));
			if (_teamType != eTeamType.Enemy)
			{
				num2 = (vector4.y - _transform.position.y) * (_rotateValue / num);
			}
			// If the current rotation's z component differs from the new angle by more than 20,
			// the angle is cut to 75%, so 40 becomes 30.
			if (Mathf.Abs(_transform.rotation.z - num2) > 20f)
			{
				num2 *= 0.75f;
			}
			rot = Quaternion.Euler(0f, 0f, num2);
		}
		else
		{
			rot = Quaternion.Euler(0f, 0f, 10f);
		}
		_transform.SetPositionAndRotation(vector4, rot);
		// A hit ends the flight at once, and _endAni skips all later frames.
		if (Attack(null, 0, string.Empty, null, 0f) != 0)
		{
			_endAni = true;
			_arrowSprite.SetActive(false);
			_arrow.gameObject.SetActive(true);
			_arrow.state.SetAnimation(0, "Damgae", false);

			var sequence = DOTween.Sequence();
			TweenSettingsExtensions.InsertCallback(sequence, 0.5f, (TweenCallback) (() => { MNObjectPool.Instance.PushToPool(_name, base.gameObject, null); }));
			return;
		}
		// Arrival without an earlier hit still calls Attack once and ends the flight regardless of
		// its result.
		if (0.5f > Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)))
		{
			Attack(null, 0, string.Empty, null, 0f);
			_endAni = true;
			_arrowSprite.SetActive(false);
			_arrow.gameObject.SetActive(true);
			_arrow.state.SetAnimation(0, "Damgae", false);
			var sequence = DOTween.Sequence();
			TweenSettingsExtensions.InsertCallback(sequence, 0.51f, (TweenCallback) (() =>
			{
				_arrow.gameObject.SetActive(false);
				MNObjectPool.Instance.PushToPool(_name, base.gameObject, null);
			}));
		}
	}
}
