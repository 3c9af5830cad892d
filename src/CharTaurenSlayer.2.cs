/*
 * Tauren that opens with a charge. After the MoveStart animation it runs at base speed plus a
 * bonus until it reaches a target, and the charge hit strikes up to a set number of targets with
 * extra damage and knockback. Knockback or stun, or the charge hit itself, zeroes the bonus, after
 * which it walks and attacks normally with a ground-slam effect.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharTaurenSlayer : CharCharacter
{
	public CharTaurenSlayer()
	{
		// Placeholders only; Init replaces both from card data.
		this._firstAttackCnt = 2;
		this._firstDamagePer = 1.5f;
	}

	public override void Init()
	{
		base.Init();
		this._firstAttackCnt = this.GetCardData().TgtCnt;
		this._moveStartDelay = 0f;
		// SkPer1 is the charge bonus added to move speed; zero means no charge.
		this._moveSpeedValue = this.GetCardData().SkPer1;
		this._firstDamagePer = this.GetCardData().SkPer2;
		Spine.Animation animation = this._myAnimation.skeleton.Data.FindAnimation("MoveStart");
		if (animation != null)
		{
			this._myAnimation.timeScale = 1f;
			// Charge starts 0.2 seconds before MoveStart ends; if the animation is missing, the
			// delay keeps its previous value.
			this._moveStartMaxDelay = animation.Duration - 0.2f;
		}
		this.SetAnimation(eState.MoveStart, true);
	}

	public override void BeHitCC(CCData ccData)
	{
		// Only these two CC types end the charge; other CC is ignored by this override.
		if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun)
		{
			this.ResetSpeed();
		}
	}

	public void ResetSpeed()
	{
		this._moveSpeedValue = 0f;
	}

	public override void Move()
	{
		// Time accumulates from Init, where _moveStartDelay is reset to 0.
		this._moveStartDelay += Time.deltaTime;
		if (this._moveStartMaxDelay <= this._moveStartDelay)
		{
			if (this._moveSpeedValue != 0f)
			{
				this.SetAnimation(eState.Run, true);
			}
			else
			{
				this.SetAnimation(eState.Move, true);
			}
			this._myAnimation.timeScale = 1f;
			// With base speed 2, bonus 3, direction 1 and a frame of 0.02 s, x moves by (2 + 3) *
			// 1 * 0.02 = 0.1.
			this._transform.position = new Vector3(this._transform.position.x + (this.GetMoveSpeed() + this._moveSpeedValue) * (float)this._direction * Time.deltaTime, this._transform.position.y, this._transform.position.z);
			if (this._moveSpeedValue != 0f)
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
				for (int i = 0; i < list.Count; i++)
				{
					// Range 0 means the charge ends only on contact, switching to the one-shot
					// MoveEnd that Attack handles.
					if (this.HitTest(list[i], 0f, false, eTeamType.None, false))
					{
						if ((list[i]._myStats.summonPos == eSummonPos.Ground || list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && list[i]._teamType != eTeamType.None)
						{
							this.SetAnimation(eState.MoveEnd, false);
							break;
						}
					}
				}
			}
			else if (base.EnemyCheck())
			{
				base.Delay();
			}
		}
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		// MoveEnd marks the charge hit; any other state is a normal slam.
		if (this._myState == eState.MoveEnd)
		{
			int num = 0;
			CCData ccskill = new CCData();
			if (this._moveSpeedValue != 0f)
			{
				ccskill._type = eCCType.KnockBack;
				ccskill._time = this.GetCardData().SkPer3;
				ccskill._value = this.GetCardData().SkPer3;
				// Extra damage is the attack times (SkPer2 - 1): attack 100 with 1.5 adds 50.
				num = (int)((float)this._myStats.attack * (this._firstDamagePer - 1f));
			}
			// Zeroed so later moves walk instead of charging.
			this._moveSpeedValue = 0f;
			MGSound.instance.playEff("tws_sfx_orc_tauren_attack_01", 1f, false);
			// Targets already counted by ProvokAttack are counted toward _firstAttackCnt first.
			int provokCount = this.ProvokAttack();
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
				if (provokCount >= this._firstAttackCnt)
				{
					break;
				}
				if (this.HitTest(list[i], 0f, false, eTeamType.None, false))
				{
					if ((list[i]._myStats.summonPos == eSummonPos.Ground || list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && list[i]._teamType != eTeamType.None)
					{
						// When the bonus was already zero, _time stays 0 and no knockback is
						// added.
						if (ccskill._time != 0f && list[i]._ccSkill != null)
						{
							list[i]._ccSkill.AddCC(ccskill, false);
						}
						if (list[i].BeHit(this, ccData, addDamage + num, "FX_Take_Damage"))
						{
							// When BeHit returns true the index steps back, so if the hit unit
							// leaves the list the next one is not skipped.
							i--;
						}
						provokCount++;
					}
				}
			}
		}
		else
		{
			GameObject gameObject = MNObjectPool.Instance.PopFromPool("FX_TaurenGround", null);
			Transform transform = gameObject.transform;
			// Slam effect is placed 5.5 units ahead in the facing direction.
			transform.position = new Vector2(this._transform.position.x + (float)this._direction * 5.5f, this._transform.position.y);
			gameObject.GetComponent<SpinePlay>().Init();
			base.Attack(ccData, addDamage, "FX_Blunt_Damage", null, 0f);
			MGSound.instance.playEff("tws_sfx_orc_tauren_attack_02", 1f, false);
		}
		return 0;
	}
}
