/*
 * Drives a ranged caster that picks between two attacks on each swing and spawns pooled objects to
 * deliver them. SetAttack chooses the poison animation (Attack2) when the checked target is a
 * ground unit and no poison object is active, and otherwise the plain Attack. Attack then reads
 * that chosen state: Attack2 drops a poison pool at the target through OnPoisonSkill, and Attack
 * fires a projectile through OnAttack. The _skill field links the two steps, because a poison that
 * is still active sends SetAttack back to the plain attack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharWarlock : CharCharacter
{
	public override void Init()
	{
		base.Init();
		this._isRangeAttacker = true;
	}

	public override void SetAttack()
	{
		// Poison is chosen only while no poison exists yet; the next branch covers a pooled poison
		// that has since gone inactive.
		if (this._skill == null && this._enemyCheckTarget != null && this._enemyCheckTarget._myStats.summonPos == eSummonPos.Ground && this._enemyCheckTarget._myStats.type == eUnitType.Unit)
		{
			this.SetAnimation(eState.Attack2, null);
		}
		else if (this._skill != null && !this._skill.activeSelf && this._enemyCheckTarget != null && this._enemyCheckTarget._myStats.summonPos == eSummonPos.Ground && this._enemyCheckTarget._myStats.type == eUnitType.Unit)
		{
			this.SetAnimation(eState.Attack2, null);
		}
		else
		{
			this.SetAnimation(eState.Attack, null);
			MGSound.instance.playEff("tws_sfx_undead_warlock_attack_02", 1f, false, -1f);
		}
		// The animation speeds up so it fits inside the attack interval. For example, a 1.2 s clip
		// with a 0.8 s attack speed gives a time scale of 1.5. A zero duration, or a clip already
		// short enough, plays at normal speed.
		if (this._aniAttackDuration != 0f && this._aniAttackDuration > this.GetAttackSpeed())
		{
			this._myAnimation.timeScale = this._aniAttackDuration / this.GetAttackSpeed();
		}
		else
		{
			this._myAnimation.timeScale = 1f;
		}
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		// No damage is dealt here and the method always returns 0. The spawned poison or
		// projectile carries the damage.
		if (this._enemyCheckTarget != null)
		{
			MGSound.instance.playEff("tws_sfx_undead_warlock_attack_01", 1f, false, -1f);
			// The target is checked for ground again because it may have changed since SetAttack.
			// If it is no longer on the ground in the Attack2 state, nothing fires.
			if (this._myState == eState.Attack2 && this._enemyCheckTarget._myStats.summonPos == eSummonPos.Ground)
			{
				this.OnPoisonSkill(this._enemyCheckTarget._transform);
			}
			else if (this._myState == eState.Attack)
			{
				this.OnAttack(this._enemyCheckTarget._transform);
			}
		}
		return 0;
	}

	public void OnPoisonSkill(Transform targetPos)
	{
		// The poison uses its own attack, which is this unit's attack times SkPer1 and then
		// truncated (100 × 1.5 gives 150).
		base.SkillEffect(0.25f, null);
		this._skill = MNObjectPool.Instance.PopFromPool("WarlockPoison", null);
		Transform skillTransform = this._skill.transform;
		skillTransform.SetParent(MNObjectPool.Instance.transform);
		skillTransform.position = this._enemyCheckTarget._transform.position;
		// The target's x is kept but y is pinned to a fixed height, so the pool sits at one level
		// whatever the target's own height.
		skillTransform.position = new Vector2(skillTransform.position.x, -2.8f);
		CharWarlockPoison component = this._skill.GetComponent<CharWarlockPoison>();
		component._myStats.attack = (int)((float)this._myStats.attack * this._myStats.SkPer1);
		component.SetTeamType(this._teamType);
		component.StartSkill(this._myStats);
	}

	/// <summary>
	/// The projectile target is the closest opposing unit by horizontal distance that passes
	/// HitTest with no extra range. A flying unit counts only when targetPos allows All or Flying.
	/// The unit must also not be behind this one: My units look at x at or above their own, Enemy
	/// units at x at or below.
	/// </summary>
	public void OnAttack(Transform targetPos)
	{
		List<CharCharacter> list = null;
		if (this._teamType == eTeamType.My)
		{
			list = MNBattle.instance._enemyList;
		}
		else if (this._teamType == eTeamType.Enemy)
		{
			list = MNBattle.instance._myList;
		}
		// This starting value caps the search, so any unit 1000 or more away on x is never picked.
		float dis = 1000f;
		CharCharacter charCharacter = null;
		for (int i = 0; i < list.Count; i++)
		{
			float targetPosX = (list[i]._centerPos != null) ? list[i]._centerPos.position.x : list[i]._transform.position.x;
			if (base.HitTest(list[i], 0f, false, eTeamType.None, false, false) && (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying))) && list[i]._teamType != eTeamType.None && ((this._teamType != eTeamType.My || targetPosX >= this._transform.position.x) && (this._teamType != eTeamType.Enemy || targetPosX <= this._transform.position.x)) && dis > (float)Math.Abs((double)(this._transform.position.x - targetPosX)))
			{
				dis = (float)Math.Abs((double)(this._transform.position.x - targetPosX));
				charCharacter = list[i];
			}
		}
		// A set _provTarget replaces the nearest unit even when the scan found nothing.
		if (this._provTarget != null)
		{
			charCharacter = this._provTarget;
		}
		if (charCharacter == null)
		{
			return;
		}
		GameObject go = MNObjectPool.Instance.PopFromPool("WarlockFire", null);
		go.transform.position = this._enemyCheckTarget._transform.position;
		CharWarlockFire component = go.GetComponent<CharWarlockFire>();
		// The projectile's stats are copied one by one from this unit, with attack scaled by
		// SkPer1. The card data attack below keeps the unscaled value.
		component._myStats.attack = (int)((float)this._myStats.attack * this._myStats.SkPer1);
		component.transform.position = this._attackPos.position;
		component._myStats.attackMaxCount = this._myStats.attackMaxCount;
		component._myStats.criticalRate = this._myStats.criticalRate;
		component._myStats.criticalDamage = this._myStats.criticalDamage;
		component._myStats.star = this._myStats.star;
		component._myStats.targetPos = this._myStats.targetPos;
		component._endTarget = charCharacter._centerPos;
		component._csCharTarget = charCharacter;
		component.SetTeamType(this._teamType);
		component._nec = false;
		component._startTarget = this._attackPos;
		// The timer is reset before Init because pooled objects come back with their old state.
		component._curTime = 0f;
		component.GetCardData().attack = this._myStats.attack;
		component.Init();
	}

	/// <summary>
	/// Holds the last poison object taken from the pool and stays null until the first poison
	/// attack.
	/// </summary>
	private GameObject _skill;
}
