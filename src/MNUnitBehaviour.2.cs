/*
 * Drives ranged attacks for battle units. ShootArcher picks one target and schedules pooled
 * projectiles, the MoveProjectile methods fly those projectiles each frame toward their end point,
 * and AttackArrow applies hits from a unit to its target or to opposing units. Candidate targets
 * come from MNBattle.instance, from the list opposite the attacker's team. A projectile keeps its
 * flight state on its own CharCharacter fields: ShootArcher sets _startTarget, _endTarget and
 * _curTime, and the movement methods advance them. Awake publishes this component as the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class MNUnitBehaviour : MonoBehaviour
{
	/// <summary>
	/// Overwrites the static instance on every Awake, so the component that woke most recently is
	/// the one reached through it.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Finds the nearest opposing unit on the x axis that the shooter can hit and that lies ahead
	/// of it, then queues arrowCnt projectile launches spaced arrowDelay seconds apart.
	/// </summary>
	public void ShootArcher(CharCharacter charCharacter, int arrowCnt = 1, float arrowDelay = 0.1f, string projectileName = "")
	{
		// A count of zero or less still fires one projectile.
		int num = arrowCnt;
		if (num <= 0)
		{
			num = 1;
		}
		List<CharCharacter> list = null;
		if (charCharacter._teamType == eTeamType.Mine)
		{
			list = MNBattle.instance._enemyList;
		}
		else if (charCharacter._teamType == eTeamType.Enemy)
		{
			list = MNBattle.instance._myList;
		}
		// The starting best distance of 1000 means a unit more than 1000 units away on x is never
		// picked.
		float num2 = 1000f;
		CharCharacter targetTemp = null;
		for (int i = 0; i < list.Count; i++)
		{
			float num3;
			// Distance is measured from the unit's center point when it has one, otherwise from
			// its transform.
			if (!(list[i]._centerPos != null))
			{
				num3 = list[i]._transform.position.x;
			}
			else
			{
				Vector3 position = list[i]._centerPos.position;
				num3 = position.x;
			}
			float num4 = num3;
			// A candidate must pass HitTest, be on the ground or be flying while the shooter
			// targets All or Flying, have a team, and lie ahead: not left of the shooter for Mine,
			// not right of it for Enemy. The strict greater-than keeps the first unit found when
			// two are equally close.
			if (charCharacter.HitTest(list[i]) && (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying))) && list[i]._teamType != eTeamType.None && ((charCharacter._teamType != eTeamType.Mine || !(num4 < charCharacter._transform.position.x)) && (charCharacter._teamType != eTeamType.Enemy || !(num4 > charCharacter._transform.position.x)) && num2 > Math.Abs(charCharacter._transform.position.x - num4)))
			{
				num2 = Math.Abs(charCharacter._transform.position.x - num4);
				targetTemp = list[i];
			}
		}
		// A provoked target replaces the nearest one, even when no candidate qualified.
		if (charCharacter._provTarget != null)
		{
			targetTemp = charCharacter._provTarget;
		}
		if (!(targetTemp != null))
		{
			return;
		}
		int j = 0;
		while (j < num)
		{
			// With arrowCnt 3 and arrowDelay 0.1, launches happen at 0, 0.1 and 0.2 seconds.
			float delay = (float)j * arrowDelay;
			Sequence s = DOTween.Sequence();
			s.InsertCallback(delay, delegate
			{
				// The callback reads charCharacter and targetTemp when it runs, so each delayed
				// launch uses the shooter's stats and attack point as they are at that moment.
				GameObject gameObject = MNObjectPool.Instance.PopFromPool(projectileName);
				gameObject.transform.position = charCharacter._attackPos.position;
				gameObject.SetActive(value: true);
				CharEntity component = gameObject.GetComponent<CharEntity>();
				component._myStats.attack = charCharacter._myStats.attack;
				component._myStats.attackMaxCount = charCharacter._myStats.attackMaxCount;
				component._myStats.criticalRate = charCharacter._myStats.criticalRate;
				component._myStats.criticalDamage = charCharacter._myStats.criticalDamage;
				component._myStats.star = charCharacter._myStats.star;
				component._myStats.targetPos = charCharacter._myStats.targetPos;
				component._csCharTarget = targetTemp;
				component.SetTeamType(charCharacter._teamType);
				if (targetTemp._centerPos != null)
				{
					component._endTarget = targetTemp._centerPos;
				}
				else
				{
					component._endTarget = targetTemp._transform;
				}
				component._startTarget = charCharacter._attackPos;
				// Resetting _curTime restarts the flight clock that the movement methods divide by
				// distance to get progress.
				component._curTime = 0f;
				component.GetCardData().attack = charCharacter._myStats.attack;
				component.Init();
			});
			j++;
		}
	}

	/// <summary>
	/// Returns the number of hits dealt. A living current target is struck alone when
	/// attackMaxCount is 1; otherwise opposing units are scanned in list order and hit until
	/// attackMaxCount hits are counted.
	/// </summary>
	public int AttackArrow(CharCharacter charCharacter, CCData ccData = null, string effectName = "")
	{
		int num = 0;
		if (charCharacter._csCharTarget != null && charCharacter._csCharTarget._myState != eState.Death && charCharacter._myStats.attackMaxCount == 1)
		{
			if (charCharacter.HitTest(charCharacter._csCharTarget) && (charCharacter._csCharTarget._myStats.summonPos == eSummonPos.Ground || (charCharacter._csCharTarget._myStats.summonPos == eSummonPos.Flying && (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying))))
			{
				// Crowd control is applied before the hit, and only when the target has a CC
				// component and ccData was passed.
				if (charCharacter._csCharTarget._ccSkill != null && ccData != null)
				{
					charCharacter._csCharTarget._ccSkill.AddCC(ccData);
				}
				charCharacter._csCharTarget.BeHit(charCharacter, null, 0, effectName);
				num++;
			}
		}
		else
		{
			List<CharCharacter> list = null;
			if (charCharacter._teamType == eTeamType.Mine)
			{
				list = MNBattle.instance._enemyList;
			}
			else if (charCharacter._teamType == eTeamType.Enemy)
			{
				list = MNBattle.instance._myList;
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (num >= charCharacter._myStats.attackMaxCount)
				{
					break;
				}
				if (!charCharacter.HitTest(list[i]) || ((list[i]._myStats.summonPos != eSummonPos.Ground && (list[i]._myStats.summonPos != eSummonPos.Flying || (charCharacter._myStats.targetPos != eSummonPos.All && charCharacter._myStats.targetPos != eSummonPos.Flying))) || list[i]._teamType == eTeamType.None))
				{
					continue;
				}
				if (list[i]._ccSkill != null && ccData != null)
				{
					list[i]._ccSkill.AddCC(ccData);
				}
				// When BeHit returns true the index steps back so the same slot is checked again;
				// num still counts the hit, so the attackMaxCount cap still ends the loop.
				if (list[i].BeHit(charCharacter, null, 0, effectName))
				{
					i--;
				}
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Moves a projectile along an arc, tilts it along its travel, then hits and returns it to the
	/// pool.
	/// </summary>
	public void MoveProjectileArrow(CharCharacter charCharacter, float gravityValue, float rotateValue, bool destroyObj = true, bool moveAttack = true)
	{
		charCharacter._curTime += Time.deltaTime;
		// The arc center sits gravityValue below the midpoint of start and end, and slerping the
		// two offsets around it bows the path above the straight line between them.
		Vector3 vector = (charCharacter._startTarget.position + charCharacter._endTarget.position) * 0.5f;
		vector -= new Vector3(0f, gravityValue, 0f);
		Vector3 vector2 = charCharacter._startTarget.position - vector;
		Vector3 vector3 = charCharacter._endTarget.position - vector;
		// GetMoveSpeed acts as seconds per unit of distance: at distance 5 and move speed 0.2 the
		// flight lasts 1 second, so at _curTime 0.5 t is 0.5. Slerp clamps t to 1, so the
		// projectile rests at the end point after that.
		float t = charCharacter._curTime / (Vector2.Distance(charCharacter._startTarget.position, charCharacter._endTarget.position) * charCharacter.GetMoveSpeed());
		Vector3 vector4 = Vector3.Slerp(vector2, vector3, t) + vector;
		Quaternion rotation;
		// For the first 0.01 seconds a fixed 10 degree tilt is used.
		if (charCharacter._curTime > 0.01f)
		{
			// A paused time scale of 0 is treated as 1 so the division stays finite. The tilt is
			// this frame's vertical step scaled by rotateValue over the time scale, negated for
			// Enemy.
			float num = ((Time.timeScale != 0f) ? Time.timeScale : 1f);
			float z = 0f - (vector4.y - charCharacter._transform.position.y) * (rotateValue / num);
			if (charCharacter._teamType != eTeamType.Enemy)
			{
				z = (vector4.y - charCharacter._transform.position.y) * (rotateValue / num);
			}
			// A tilt that differs from the current rotation's z component by more than 20 is cut
			// to 75%.
			if (Math.Abs(charCharacter._transform.rotation.z - z) > 20f)
			{
				z *= 0.75f;
			}
			rotation = Quaternion.Euler(0f, 0f, z);
		}
		else
		{
			rotation = Quaternion.Euler(0f, 0f, 10f);
		}
		charCharacter._transform.SetPositionAndRotation(vector4, rotation);
		// A projectile that lands a hit during flight is pooled at once when destroyObj is set;
		// Attack is only called here when moveAttack is true.
		if (moveAttack && charCharacter.Attack() != 0 && destroyObj)
		{
			MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
			return;
		}
		// Within 0.5 units of the end point Attack is tried once more, and the projectile goes
		// back to the pool in either branch, whatever destroyObj holds.
		if (0.5f > Math.Abs(Vector2.Distance(charCharacter._transform.position, charCharacter._endTarget.position)))
		{
			if (charCharacter.Attack() != 0 && destroyObj)
			{
				MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
			}
			else
			{
				MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
			}
		}
	}

	/// <summary>
	/// Same flow as MoveProjectileArrow on a straight line, with a clamped Lerp in place of the
	/// arc.
	/// </summary>
	public void MoveProjectileStraight(CharCharacter charCharacter, float rotateValue, bool destroyObj = true, bool moveAttack = true)
	{
		charCharacter._curTime += Time.deltaTime;
		Vector3 position = charCharacter._startTarget.position;
		Vector3 position2 = charCharacter._endTarget.position;
		float t = charCharacter._curTime / (Vector2.Distance(position, position2) * charCharacter.GetMoveSpeed());
		Vector3 position3 = Vector3.Lerp(position, position2, t);
		Quaternion rotation;
		if (charCharacter._curTime > 0.01f)
		{
			float num = ((Time.timeScale != 0f) ? Time.timeScale : 1f);
			float z = 0f - (position3.y - charCharacter._transform.position.y) * (rotateValue / num);
			if (charCharacter._teamType != eTeamType.Enemy)
			{
				z = (position3.y - charCharacter._transform.position.y) * (rotateValue / num);
			}
			if (Math.Abs(charCharacter._transform.rotation.z - z) > 20f)
			{
				z *= 0.75f;
			}
			rotation = Quaternion.Euler(0f, 0f, z);
		}
		else
		{
			rotation = Quaternion.Euler(0f, 0f, 10f);
		}
		charCharacter._transform.SetPositionAndRotation(position3, rotation);
		if (moveAttack && charCharacter.Attack() != 0 && destroyObj)
		{
			MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
			return;
		}
		// Within 0.5 units of the end point Attack is tried once more. Unlike the arc version, the
		// projectile is pooled only when destroyObj is set; otherwise it stays active at its end
		// point.
		if (!(0.5f > Math.Abs(Vector2.Distance(charCharacter._transform.position, charCharacter._endTarget.position))))
		{
			return;
		}
		if (charCharacter.Attack() != 0 && destroyObj)
		{
			MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
		}
		else if (destroyObj)
		{
			MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
		}
	}
}
