/*
 * Drives a charging melee unit: after a short start-up delay it runs forward at a speed bonus,
 * stops on first contact with a hostile, then hits in a forward area. Init loads the charge bonus
 * and, by star level, extra HP and an extra critical damage ratio. Move consumes the charge until
 * contact or crowd control zeroes it, and the next Attack in the MoveEnd state spends the charge.
 * A charge that lands at star 2 or higher switches CriticalTest to a separate roll for that one
 * attack, and CalculateDamage then adds the extra critical ratio.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharTaurenSlayer : CharCharacter
{
	public float _moveSpeedValue;

	private float _moveStartMaxDelay;

	private float _moveStartDelay;

	private bool _definitiveCritical;

	private float _additiveCriticalDamageRatio;

	private int _definitiveCriticalMergeLevel = 2;

	private int _additiveMaxHPMergeLevel = 3;

	public override void Init()
	{
		base.Init();
		// Extra HP is added to the current HP, and _beforeHp is synced so the HP bar does not read
		// it as damage or healing.
		if (_myStats.star >= _additiveMaxHPMergeLevel)
		{
			_myStats.hp += GetAdditiveMaxHP();
			_beforeHp = _myStats.hp;
			_hpBar.RefreshHp(true);
		}
		_moveStartDelay = 0f;
		// The charge bonus is added on top of normal move speed; it stays non-zero until contact,
		// crowd control or the charge attack clears it.
		_moveSpeedValue = GetCardData().SkPer1;
		Spine.Animation animation = ((Spine.Unity.SkeletonRenderer)_myAnimation).skeleton.Data.FindAnimation("MoveStart");
		if (animation != null)
		{
			_myAnimation.timeScale = 1f;
			// Move holds the unit still until this much time has passed; if there is no MoveStart
			// animation the delay stays at its earlier value.
			_moveStartMaxDelay = animation.Duration - 0.2f;
		}
		SetAnimation(eState.MoveStart);
		_additiveCriticalDamageRatio = GetAdditiveCriticalPercent();
	}

	public override void BeHitCC(CCData ccData)
	{
		// Only knockback and stun cancel the charge; other crowd control types leave the bonus and
		// dash effect running.
		if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun)
		{
			ResetSpeed();
			SetDashEffect(false);
		}
	}

	public void ResetSpeed()
	{
		_moveSpeedValue = 0f;
	}

	public override void Move()
	{
		// The delay counter is reset only in Init, so the wait happens once per spawn.
		_moveStartDelay += Time.deltaTime;
		if (_moveStartMaxDelay > _moveStartDelay)
		{
			return;
		}
		// While charging the animation runs at double speed. Example: GetMoveSpeed 2, bonus 3,
		// direction 1 and a 0.02 s frame move the unit 0.1 units.
		if (_myStats.moveSpeed != 0f)
		{
			if (_moveSpeedValue != 0f)
			{
				_myAnimation.timeScale = 2f;
				SetAnimation(eState.Run);
				SetDashEffect(true);
			}
			else
			{
				_myAnimation.timeScale = 1f;
				SetAnimation(eState.Move);
			}
			_transform.position = new Vector3(_transform.position.x + (GetMoveSpeed() + _moveSpeedValue) * (float)_direction * Time.deltaTime, _transform.position.y, _transform.position.z);
		}
		// Once the charge is gone, or the unit cannot move, normal enemy detection takes over and
		// Delay runs when a target is found.
		if (!(_moveSpeedValue != 0f) || !(_myStats.moveSpeed != 0f))
		{
			if (EnemyCheck())
			{
				Delay();
			}
			return;
		}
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
			// Skip anything out of reach, a flying unit this unit cannot target, any other
			// position that is not Ground, or a unit with no team.
			if (!HitTest(charCharacter[i], 0f, false, eTeamType.None, false, true) || (charCharacter[i]._myStats.summonPos != eSummonPos.Ground && (charCharacter[i]._myStats.summonPos != eSummonPos.Flying || (_myStats.targetPos != eSummonPos.All && _myStats.targetPos != eSummonPos.Flying)))|| charCharacter[i]._teamType == eTeamType.None)
			{
				continue;
			}
			// The first valid contact ends the charge: the MoveEnd state is what makes the next
			// Attack take the charge branch.
			SetAnimation(eState.MoveEnd, false);
			Transform fxTransform = MNObjectPool.Instance.PopFromPool("FX_TaurenSlayer_KnockBack").transform;
			fxTransform.SetParent(_transform);
			fxTransform.localScale = Vector3.one;
			// The effect's x scale is flipped by direction so the effect faces the way the unit is
			// moving.
			fxTransform.localScale = new Vector3(fxTransform.localScale.x * (float)_direction, fxTransform.localScale.y, fxTransform.localScale.z);
			fxTransform.localPosition = Vector3.zero;
			SetDashEffect(false);
			break;
		}
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		if (_myState == eState.MoveEnd)
		{
			// The guaranteed-critical mode needs both the star level and a charge still carrying
			// speed.
			if (_myStats.star >= _definitiveCriticalMergeLevel && _moveSpeedValue != 0f)
			{
				_definitiveCritical = true;
			}
			_moveSpeedValue = 0f;
			MGSound.instance.playEff("tws_sfx_orc_tauren_attack_01", 1f);
			// ProvokAttack returns how many hits are already used, so the loop stops at
			// attackMaxCount counting them.
			int num = ProvokAttack();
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
				if (num >= _myStats.attackMaxCount)
				{
					break;
				}
				if (HitTest(charCharacter[i], 0f, false, eTeamType.None, false, false) && (charCharacter[i]._myStats.summonPos == eSummonPos.Ground || (charCharacter[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) && charCharacter[i]._teamType != eTeamType.None)
				{
					// When BeHit returns true the index steps back one, so the element that then
					// sits at i is tested again.
					if (charCharacter[i].BeHit(this, ccData, addDamage, "FX_Take_Damage"))
					{
						i--;
					}
					num++;
				}
			}
		}
		else
		{
			Transform fxTransform = MNObjectPool.Instance.PopFromPool("FX_TaurenGround").transform;
			fxTransform.localScale = new Vector2(base._transform.localScale.x, base._transform.localScale.y);
			// Ground effect sits 5.5 units ahead, scaled by size. Example: x 10, direction -1,
			// scale 1 gives x 4.5.
			fxTransform.position = new Vector2(base._transform.position.x + (float)_direction * 5.5f * base._transform.localScale.x, base._transform.position.y);
			base.Attack(ccData, addDamage, hitEffectName);
			MGSound.instance.playEff("tws_sfx_orc_tauren_attack_02", 1f);
		}
		// Cleared after either branch, so the special critical roll applies only to the attack
		// that set it.
		_definitiveCritical = false;
		return 0;
	}

	public override bool CriticalTest()
	{
		if (_definitiveCritical)
		{
			// Random.Range(0f, 99f) gives a float from 0 to 99; the hit is critical when it is
			// below Mg2AyV.
			return Random.Range(0f, 99f) < _myStats.Mg2AyV;
		}
		return base.CriticalTest();
	}

	public override int CalculateDamage(bool bCritical, CharEntity target, int additiveDamage)
	{
		int damage = additiveDamage;
		if (!bCritical)
		{
			damage += (int)(_myStats.attack + _myStats.attack * Random.Range(-0.05f, 0.05f));
		}
		else
		{
			float criticalRatio = _myStats.criticalDamage * 0.01f;
			// Example: attack 100, criticalDamage 150 and extra ratio 0.2 give 100 × 1.7 = 170;
			// with _defencePer 1.25 the result is 136.
			damage += (int)((float)_myStats.attack * (criticalRatio + _additiveCriticalDamageRatio));
		}
		return (int)((float)damage / target._myStatsPer._defencePer);
	}

	private float GetAdditiveCriticalPercent()
	{
		// Example: UserAbilLv1 4 and LvAy1V 5 give 4 × 5 × 0.01 = 0.2 extra critical ratio.
		return (float)_myStats.UserAbilLv1 * _myStats.LvAy1V * 0.01f;
	}

	private int GetAdditiveMaxHP()
	{
		// Example: Mg3AyV 50, UserAbilLv2 3 and LvAy2V 10.5 give 81.5, floored to 81 HP.
		return Mathf.FloorToInt(_myStats.Mg3AyV + (float)_myStats.UserAbilLv2 * _myStats.LvAy2V);
	}
}
