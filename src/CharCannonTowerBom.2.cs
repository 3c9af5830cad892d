/*
 * Moves a cannon shell along an arc from a start transform to an end transform. Once it lands
 * within 0.5 units of the end, it deals area damage and returns itself to the pool. Each frame
 * MoveProjectile calls MoveBom, which advances elapsed time, places the shell on a spherical
 * interpolation around a point below the midpoint, and tilts it by its vertical step. On landing,
 * Attack runs AttackBom, which hits the first valid opposing unit and then splashes others up to
 * attackMaxCount, giving each a knockback. A boom effect is spawned only when something was hit.
 */
using System;
using UnityEngine;

public class CharCannonTowerBom : global::CharCharacter
{
	public CharCannonTowerBom()
	{
		// Degrees of tilt per unit of vertical movement per frame, divided by the time scale in
		// MoveBom.
		_rotateValue = 300f;
		// Amount subtracted from the midpoint's y to get the centre that the arc is slerped
		// around.
		_gravityValue = 1.5f;
	}

	public override void Init()
	{
		base.Init();
		// Enemy shells are mirrored with a negative x scale and all others are forced positive, so
		// a pooled object reused by the other team is reset either way.
		if (_teamType == global::eTeamType.Enemy)
		{
			_transform.localScale = new global::UnityEngine.Vector2(global::UnityEngine.Mathf.Abs(_transform.localScale.x) * -1f, _transform.localScale.y);
			return;
		}
		_transform.localScale = new global::UnityEngine.Vector2(global::UnityEngine.Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
	}

	private void MoveBom()
	{
		_curTime += global::UnityEngine.Time.deltaTime;
		global::UnityEngine.Vector3 vector = (_startTarget.position + _endTarget.position) * 0.5f;
		vector -= new global::UnityEngine.Vector3(0f, _gravityValue, 0f);
		global::UnityEngine.Vector3 vector2 = _startTarget.position - vector;
		global::UnityEngine.Vector3 vector3 = _endTarget.position - vector;
		// Progress is elapsed time divided by distance times GetMoveSpeed, so a larger speed value
		// makes the flight slower; for example, distance 4 and speed 0.5 give a 2 second flight,
		// and after 1 s the fraction is 0.5.
		float num = _curTime / (global::UnityEngine.Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());
		// Slerp works on the offsets from the centre, so the centre is added back to give a world
		// position on the arc.
		global::UnityEngine.Vector3 position = global::UnityEngine.Vector3.Slerp(vector2, vector3, num) + vector;
		global::UnityEngine.Quaternion rotation;
		// For the first 0.01 s a fixed 10-degree tilt is used instead of one derived from the
		// vertical step.
		if (_curTime > 0.01f)
		{
			// A zero time scale is treated as 1 so the division cannot be by zero.
			float num2 = (global::UnityEngine.Time.timeScale != 0f) ? global::UnityEngine.Time.timeScale : 1f;
			// Enemy shells negate the angle to match their mirrored x scale.
			float num3 = -((position.y - _transform.position.y) * (_rotateValue / num2));
			if (_teamType != global::eTeamType.Enemy)
			{
				num3 = (position.y - _transform.position.y) * (_rotateValue / num2);
			}
			if (global::System.Math.Abs(_transform.rotation.z - num3) > 20f)
			{
				num3 *= 0.75f;
			}
			rotation = global::UnityEngine.Quaternion.Euler(0f, 0f, num3);
		}
		else
		{
			rotation = global::UnityEngine.Quaternion.Euler(0f, 0f, 10f);
		}
		_transform.SetPositionAndRotation(position, rotation);
		// Landing is a 2D distance under 0.5 to the end; Attack runs with defaults and the shell
		// goes back to the pool under _name whether or not anything was hit.
		if (0.5f > global::System.Math.Abs(global::UnityEngine.Vector2.Distance(_transform.position, _endTarget.position)))
		{
			Attack(null, 0, string.Empty, null, 0f);
			global::MNObjectPool.Instance.PushToPool(_name, base.gameObject, null);
		}
	}

	public override void MoveProjectile()
	{
		MoveBom();
	}

	public override int Attack(global::CCData ccData = null, int addDamage = 0, string hitEffectName = "", global::CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		int num = AttackBom();
		if (num != 0)
		{
			// The effect is placed at _centerPos when it is set, otherwise at the shell's own
			// position.
			global::UnityEngine.GameObject gameObject = global::MNObjectPool.Instance.PopFromPool("Boom_Effect", null);
			if (_centerPos != null)
			{
				gameObject.transform.position = _centerPos.position;
			}
			else
			{
				gameObject.transform.position = base.transform.position;
			}
			gameObject.GetComponent<global::SpinePlay>().Init();
		}
		return num;
	}

	private int AttackBom()
	{
		global::CharCharacter charCharacter = null;
		int num = 0;
		global::System.Collections.Generic.List<global::CharCharacter> list = null;
		if (_teamType == global::eTeamType.My)
		{
			list = global::MNBattle.instance._enemyList;
		}
		else if (_teamType == global::eTeamType.Enemy)
		{
			list = global::MNBattle.instance._myList;
		}
		// First pass: a unit qualifies if it passes HitTest at range 0, is on the ground or is a
		// flier this shell may target, and is not team None; only the first such unit is hit
		// before the loop breaks.
		for (int i = 0; i < list.Count; i++)
		{
			if (HitTest(list[i], 0f, true, global::eTeamType.None, false) && (list[i]._myStats.summonPos == global::eSummonPos.Ground || (list[i]._myStats.summonPos == global::eSummonPos.Flying && (_myStats.targetPos == global::eSummonPos.All || _myStats.targetPos == global::eSummonPos.Flying))) && list[i]._teamType != global::eTeamType.None)
			{
				if (list[i]._ccSkill != null)
				{
					global::CCData ccData = new global::CCData
					{
						// Knockback time and value both come from the CannonTower card's SkPer1;
						// units without a _ccSkill still take damage but get no knockback.
						_type = global::eCCType.KnockBack,
						_time = global::MNSpecData.instance.GetCardData(global::eCard.CannonTower).SkPer1,
						_value = global::MNSpecData.instance.GetCardData(global::eCard.CannonTower).SkPer1
					};
					list[i]._ccSkill.AddCC(ccData, false);
				}
				num++;
				if (list[i].BeHit(this, null, 0, string.Empty))
				{
					i--;
				}
				else
				{
					charCharacter = list[i];
				}
				break;
			}
		}
		// The splash runs once a first target was hit; a dead one has already left the list, so
		// only a surviving one is kept as the target to skip.
		if (num > 0)
		{
			for (int j = 0; j < list.Count; j++)
			{
				// The count includes the first hit, so with attackMaxCount 3 at most two splash
				// targets follow.
				if (num >= _myStats.attackMaxCount)
				{
					break;
				}
				if (!(charCharacter == list[j]) && HitTest(list[j], 0f, true, global::eTeamType.None, false) && (list[j]._myStats.summonPos == global::eSummonPos.Ground || (list[j]._myStats.summonPos == global::eSummonPos.Flying && (_myStats.targetPos == global::eSummonPos.All || _myStats.targetPos == global::eSummonPos.Flying))) && list[j]._teamType != global::eTeamType.None)
				{
					if (list[j]._ccSkill != null)
					{
						global::CCData ccData2 = new global::CCData
						{
							_type = global::eCCType.KnockBack,
							_time = global::MNSpecData.instance.GetCardData(global::eCard.CannonTower).SkPer1,
							_value = global::MNSpecData.instance.GetCardData(global::eCard.CannonTower).SkPer1
						};
						list[j]._ccSkill.AddCC(ccData2, false);
					}
					// When BeHit returns true the index steps back, so the unit shifted into slot
					// j is still checked.
					if (list[j].BeHit(this, null, 0, string.Empty))
					{
						j--;
					}
					num++;
				}
			}
		}
		return num;
	}
}
