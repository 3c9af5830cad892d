/*
 * Moves a fireball in a straight line toward a fixed end position, damaging units it touches on
 * the way and exploding when it gets within 0.5 units. Each frame, MoveProjectile advances the
 * fireball, switches it to the blast on arrival, then hits units from the opposing team's list.
 * _beHitTargetList, cleared in Init, keeps the same fireball from hitting a unit twice, and after
 * the blast frame _endCheck stops all further updates.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CharBoneDragonFire : CharCharacter
{
	public CharBoneDragonFire()
	{
		_beHitTargetList = new List<CharCharacter>();
	}

	public override void Init()
	{
		base.Init();
		if (_teamType == eTeamType.Enemy)
		{
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1f, _transform.localScale.y);
			// The ±35 degree tilt angles the fireball along its flight, and the blast resets it to
			// zero.
			_spine.transform.rotation = Quaternion.Euler(0f, 0f, -35f);
		}
		else
		{
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
			_spine.transform.rotation = Quaternion.Euler(0f, 0f, 35f);
		}
		_endCheck = false;
		_beHitTargetList.Clear();
		_spine.state.SetAnimation(0, "Effect_FireBalll", true);
		_spine.transform.localScale = new Vector2(1f, 1f);
	}

	public override void MoveProjectile()
	{
		if (_endCheck)
		{
			return;
		}
		_curTime += Time.deltaTime;
		// The start is reread from _startTarget each frame, so a moving source shifts the line. t
		// reaches 1 after distance times GetMoveSpeed.
		Vector3 position = _startTarget.position;
		float t = _curTime / (Vector2.Distance(_startTarget.position, _endPos) * GetMoveSpeed());
		Vector3 position2 = Vector3.Lerp(position, _endPos, t);
		_transform.position = position2;
		if (0.5f > Math.Abs(Vector2.Distance(_transform.position, _endPos)))
		{
			_endCheck = true;
			Sequence sequence = DOTween.Sequence();
			TweenSettingsExtensions.InsertCallback(sequence, 0.6f, (TweenCallback) (() => { MNObjectPool.Instance.PushToPool(_name, base.gameObject, null); }));
			_spine.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			_spine.state.SetAnimation(0, "Effect_Boom", false);
			_spine.transform.localScale = new Vector2(1.6f, 1.6f);
			// The blast hits across the card's zone, while in flight the range stays at 1.
			_myStats.attackRange = MNSpecData.instance.GetCardData(eCard.BoneDragon).IptZone;
			StartCoroutine(Util.NewEarthQuake(0.2f, 0f, 0.5f));
		}
		else
		{
			_myStats.attackRange = 1f;
		}
		eTeamType targetSide = eTeamType.Enemy;
		List<CharCharacter> list = null;
		if (_teamType == eTeamType.My)
		{
			list = MNBattle.instance._enemyList;
		}
		else if (_teamType == eTeamType.Enemy)
		{
			targetSide = eTeamType.My;
			list = MNBattle.instance._myList;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (_beHitTargetList.Contains(list[i]))
			{
				continue;
			}
			if (!HitTest(list[i], 0f, false, targetSide, false))
			{
				continue;
			}
			// Ground units always qualify, and flying units qualify only when the fireball targets
			// All or Flying. Any other position is skipped.
			if (list[i]._myStats.summonPos != eSummonPos.Ground)
			{
				if (list[i]._myStats.summonPos == eSummonPos.Flying)
				{
					if (_myStats.targetPos != eSummonPos.All)
					{
						if (_myStats.targetPos != eSummonPos.Flying)
						{
							continue;
						}
					}
				}
				else
				{
					continue;
				}
			}
			_beHitTargetList.Add(list[i]);
			if (list[i].BeHit(this, null, 0, string.Empty))
			{
				// When BeHit returns true, stepping i back makes the loop test index i again.
				i--;
			}
			// In flight only one unit is hit per frame; on arrival every unit in range is hit.
			if (!_endCheck)
			{
				break;
			}
		}
	}
}
