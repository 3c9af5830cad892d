/*
 * Controls a ranged unit that fires normal arrows and, from star 3, sometimes a bomb arrow.
 * SetAttack rolls for the bomb arrow and sets a pending flag, Attack reads that flag to choose the
 * projectile, and CreateBombArrow clears it once a bomb arrow is launched. EnemyCheck keeps
 * targeting to a provoking unit when there is one; otherwise it looks for a reachable target and
 * passes over flying units inside a two-unit band.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharTrollArcher : CharCharacter
{
	private float _probabilityBombArrow;

	private bool _bShotBombArrow;

	private int _bombArrowOpenLevel = 3;

	public override void Init()
	{
		base.Init();
		_isRangeAttacker = true;
		_probabilityBombArrow = 0f;
		_bShotBombArrow = false;
		int star = _myStats.star;
		if (star >= 3)
		{
			// Percent chance. Example: Mg3AyV 10, UserAbilLv2 2 and LvAy2V 2.5 give 15, compared
			// against a roll of 0 to 100.
			_probabilityBombArrow = _myStats.Mg3AyV + (float)_myStats.UserAbilLv2 * _myStats.LvAy2V;
		}
	}

	public override void SetAttack()
	{
		base.SetAttack();
		// A bomb arrow still pending from an earlier attack replays the skill effect without a new
		// roll.
		if (_bShotBombArrow)
		{
			SkillEffect(0.25f, null);
		}
		else if (_myStats.star >= 3 && Random.Range(0f, 100f) <= _probabilityBombArrow)
		{
			_bShotBombArrow = true;
			SkillEffect(0.25f, null);
		}
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		MGSound.instance.playEff("tws_sfx_orc_archer_attack");
		if (_bShotBombArrow)
		{
			// If ShootBombArrow finds no valid target the flag stays set, so the next SetAttack
			// and Attack retry the bomb arrow.
			ShootBombArrow();
		}
		else
		{
			MNUnitBehaviour.instance.ShootArcher(this, 1, 0f, "TrollArcherArrow", 1);
		}
		return 0;
	}

	public override bool EnemyCheck()
	{
		MoveDrectionCheck();
		if (_provTarget != null)
		{
			// With a provoking unit present only that unit is checked; other enemies in range do
			// not count.
			if (HitTest(_provTarget, 0f, false, eTeamType.None, false, true) && (_provTarget._myStats.summonPos == eSummonPos.Ground || (_provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) && _provTarget._teamType != eTeamType.None)
			{
				return true;
			}
		}
		else
		{
			bool result = false;
			List<CharCharacter> charCharacter = null;
			if (_teamType == eTeamType.My)
			{
				charCharacter = MNBattle.instance._enemyList;
			}
			else if (_teamType == eTeamType.Enemy)
			{
				charCharacter = MNBattle.instance._myList;
			}
			for (int i = 0; i < charCharacter.Count; i++)
			{
				if (HitTest(charCharacter[i], 0f, false, eTeamType.None, false, IsMoving()) && (charCharacter[i]._myStats.summonPos == eSummonPos.Ground || (charCharacter[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) && charCharacter[i]._teamType != eTeamType.None)
				{
					// Position is read from _centerPos when the target has one, otherwise from its
					// root transform.
					float num = ((!(charCharacter[i]._centerPos != null)) ? charCharacter[i]._transform.position.x : charCharacter[i]._centerPos.position.x);
					// Ground targets always count. For the My team a flying target counts only if
					// its x is at least own x + 2; for the Enemy team only if its x is at most own
					// x + 2. Example: own x 0, My team, flying at 1.5 is ignored and at 3 is
					// accepted.
					if (charCharacter[i]._myStats.summonPos != eSummonPos.Flying || ((_teamType != eTeamType.My || !(num < _transform.position.x + 2f)) && (_teamType != eTeamType.Enemy || !(num > _transform.position.x + 2f))))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}
		return false;
	}

	private void ShootBombArrow()
	{
		List<CharCharacter> charCharacter = null;
		if (_teamType == eTeamType.My)
		{
			charCharacter = MNBattle.instance._enemyList;
		}
		else if (_teamType == eTeamType.Enemy)
		{
			charCharacter = MNBattle.instance._myList;
		}
		for (int i = 0; i < charCharacter.Count; i++)
		{
			if (HitTest(charCharacter[i]) && (charCharacter[i]._myStats.summonPos == eSummonPos.Ground || (charCharacter[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) && charCharacter[i]._teamType != eTeamType.None)
			{
				// Only the first valid target in list order gets the bomb arrow.
				CreateBombArrow(charCharacter[i]);
				break;
			}
		}
	}

	private void CreateBombArrow(CharCharacter targetTemp)
	{
		// The flag is cleared first so the next attack rolls again.
		_bShotBombArrow = false;
		GameObject arrowObj = MNObjectPool.Instance.PopFromPool("TrollArcherArrow");
		arrowObj.transform.position = _attackPos.position;
		CharTrollArcherArrow component = arrowObj.GetComponent<CharTrollArcherArrow>();
		Util.CharacterDataToProjectileData(this, component);
		component._csCharTarget = targetTemp;
		component._bBombArrow = true;
		component.SetTeamType(_teamType);
		component._endTarget = ((targetTemp._centerPos != null) ? targetTemp._centerPos : targetTemp._transform);
		component._startTarget = _attackPos;
		component._curTime = 0f;
		// The projectile's attack is set from this unit's current attack.
		component.GetCardData().attack = _myStats.attack;
		// Init runs last so the projectile starts with the target, endpoints, team and attack
		// already set.
		component.Init();
	}
}
