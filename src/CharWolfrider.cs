/*
 * Runs a melee rider that dashes once toward a nearby enemy after its merge level unlocks the
 * dash. Init clears the stun list, loads the card values and calls StatAtMergeLv, which enables
 * the dash only at levels 2 and 3. Each Move first runs DashCheck, which sets the dashing flag
 * when an enemy is in dash-check range. Dash then raises the move speed to SkPer2 before base.Move
 * uses it, and it adds up the distance covered. OffDash restores the card's move speed once the
 * distance is used up, when an attack starts, or when a knockback or stun lands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharWolfrider : CharCharacter
{
	public override void Init()
	{
		base.Init();
		this._stunEnemyList.Clear();
		// This replaces the 1.5 default of _attackPer with the card's SkPer1.
		this._attackPer = this.GetCardData().SkPer1;
		this._stunCnt = this.GetCardData().TgtCnt;
		this.StatAtMergeLv(this._myStats.star);
		this.SetDashEffect(false);
	}

	public override void Move()
	{
		// The check runs before Dash, so a dash starts in the same frame the enemy is found.
		this.DashCheck();
		if (this._isDashing)
		{
			this.Dash();
		}
		base.Move();
	}

	public override void SetAttack()
	{
		base.SetAttack();
		// Starting an attack ends any dash and brings back the normal move speed.
		this.OffDash();
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		// Swinging clears the remaining stun count.
		this._stunCnt = 0;
		MGSound.instance.playEff("tws_sfx_orc_rider_attack_02", 1f, false, -1f);
		return base.Attack(ccData, addDamage, hitEffectName, null, 0f);
	}

	public override void BeHitCC(CCData ccData)
	{
		// Other crowd-control types leave the dash running.
		if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun)
		{
			this.OffDash();
		}
	}

	private void StunEnemy()
	{
		if (this._stunEnemyList.Count == 0 && this._stunCnt != 0)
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
			if (0 < this._stunCnt)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (0 >= this._stunCnt)
					{
						break;
					}
					if (base.HitTest(list[i], this.GetAttackRange() * 0.6f, false, eTeamType.None, false, false) && list[i]._myStats.type == eUnitType.Unit && list[i]._ccSkill != null && !this._stunEnemyList.Contains(list[i]))
					{
						CCData ccdata = new CCData();
						ccdata._type = eCCType.KnockBack;
						ccdata._time = 1.5f;
						ccdata._value = 1.5f;
						list[i]._ccSkill.AddCC(ccdata, false);
						ccdata = new CCData();
						ccdata._type = eCCType.Stun;
						ccdata._stunType = eStunType.Star;
						ccdata._time = GetCardData().IptTime;
						list[i]._ccSkill.AddCC(ccdata, false);
						if (list[i].BeHit(this, null, (int)((float)this._myStats.attack * (this._myStats.SkPer1 - 1f)), "FX_Take_Damage"))
						{
							this._stunCnt--;
							i--;
						}
						else
						{
							this._stunCnt--;
							this._stunEnemyList.Add(list[i]);
						}
						MGSound.instance.playEff("tws_sfx_orc_rider_attack_01", 1f, false, -1f);
					}
				}
			}
		}
	}

	private void Dash()
	{
		this._myStats.moveSpeed = this._myStats.SkPer2;
		this.SetDashEffect(true);
		// Distance grows by speed times frame time on either side, so speed 5 and 0.02 s add 0.1.
		this._dashedDistance += this.GetMoveSpeed() * Time.deltaTime;
		if (this._dashedDistance >= this._dashableDistance)
		{
			this.OffDash();
		}
		// Clearing this on the first dash frame makes DashCheck return early from then on. The
		// dash goes on only through _isDashing, so each Init allows one dash.
		this._isDashAvailable = false;
	}

	private void OffDash()
	{
		if (this._isDashing)
		{
			// The speed comes back from the spec table, not from a saved value, so any other
			// change made to moveSpeed is lost here.
			this._myStats.moveSpeed = MNSpecData.instance.GetCardData(eCard.Wolfrider).moveSpeed;
			this.SetDashEffect(false);
			this._isDashing = false;
		}
	}

	private void SetDashEffActive(bool active)
	{
		if (active && !this._dashEffect.isPlaying)
		{
			this._dashEffect.Play();
			return;
		}
		if (!active)
		{
			this._dashEffect.Stop();
		}
	}

	private void DashCheck()
	{
		if (!this._isDashAvailable)
		{
			return;
		}
		List<CharCharacter> list = null;
		if (this._teamType == eTeamType.My)
		{
			list = MNBattle.instance._enemyList;
		}
		else if (this._teamType == eTeamType.Enemy)
		{
			list = MNBattle.instance._myList;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (base.HitTest(list[i], this._dashCheckDistance, false, eTeamType.None, false, false) && (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying))) && list[i]._teamType != eTeamType.None)
			{
				this._isDashing = true;
				base.SkillEffect(0.25f, null);
				MGSound.instance.playEff("tws_sfx_orc_rider_dash", 1f, false, -1f);
				return;
			}
		}
	}

	/// <summary>
	/// Levels other than 2 and 3 leave the dash off. For example, Mg2AyV 3, LvAy1V 1 and
	/// UserAbilLv1 2 give a dashable distance of 5.
	/// </summary>
	public void StatAtMergeLv(int lv)
	{
		this._dashedDistance = 0f;
		this._isDashAvailable = false;
		this._isDashing = false;
		if (lv == 2)
		{
			this._isDashAvailable = true;
			this._dashableDistance = this._myStats.Mg2AyV + (float)this._myStats.LvAy1V * this._myStats.UserAbilLv1;
			this._dashCheckDistance = this._myStats.SkPer3;
			return;
		}
		if (lv != 3)
		{
			return;
		}
		// Only level 3 adds the critical bonuses, and it does so on top of the current stats.
		this._myStats.criticalRate += this._myStats.Mg3AyV;
		this._myStats.criticalDamage += this._myStats.LvAy2V * this._myStats.UserAbilLv2;
		this._isDashAvailable = true;
		this._dashableDistance = this._myStats.Mg2AyV + (float)this._myStats.LvAy1V * this._myStats.UserAbilLv1;
		this._dashCheckDistance = this._myStats.SkPer3;
	}

	public int _stunCnt;

	[SerializeField]
	private ParticleSystem _dashEffect;

	public float _attackPer = 1.5f;

	/// <summary>
	/// This is only reset in StatAtMergeLv, so it counts from the last Init.
	/// </summary>
	private float _dashedDistance;

	private float _dashableDistance;

	private float _dashCheckDistance;

	private bool _isDashAvailable;

	private bool _isDashing;

	public List<CharCharacter> _stunEnemyList = new List<CharCharacter>();
}
