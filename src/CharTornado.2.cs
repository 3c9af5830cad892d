/*
 * Implements a tornado skill that slides horizontally each frame, knocking back and damaging
 * opposing characters until it passes the opposing base, then returns itself to the object pool.
 * Init clears the hit list and places the tornado at its team's spawn point, OnCharSkill sets
 * scale and knockback from the star level and starts movement, and UpdateFSM drives MoveTornado,
 * which calls AttackDamage. _hitCharList carries the characters already hit during one launch so
 * they are not struck again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class CharTornado : CharSkill
{
	public CharTornado()
	{
		_hitCharList = new global::System.Collections.Generic.List<CharCharacter>();
		return;
	}

	public void AttackDamage()
	{
		// Stops once the number of characters hit reaches the skill's target count.
		if (this._hitCharList.Count >= this._myStats.TgtCnt)
		{
			return;
		}

		int num = 0;
		// The team passed to HitTest is the side being struck, so it flips to My when the tornado
		// belongs to the enemy.
		eTeamType eTeamType = eTeamType.Enemy;
		List<CharCharacter> list = null;
		if (this._teamType == eTeamType.My)
		{
			list = MNBattle.instance._enemyList;
		}
		else if (this._teamType == eTeamType.Enemy)
		{
			list = MNBattle.instance._myList;
			eTeamType = eTeamType.My;
		}

		int i = 0;
		while (i < list.Count)
		{
			if (this._hitCharList.Count >= this._myStats.TgtCnt)
			{
				break;
			}

			if (!this._hitCharList.Contains(list[i]))
			{
				// Ground units are always eligible, but flying units are eligible only when IptTgt
				// is All or Flying.
				if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.IptTgt == eSummonPos.All || this._myStats.IptTgt == eSummonPos.Flying)))
				{
					if (this.HitTest(list[i], this._myStats.IptZone, true, eTeamType, false))
					{
						if (list[i]._ccSkill != null)
						{
							CCData cCData = new CCData();
							cCData._type = eCCType.KnockBack;
							// The knockback lasts three quarters of its strength: a value of 4
							// gives a time of 3.
							cCData._time = this._knockBackVal * 0.75f;
							cCData._value = this._knockBackVal;
							list[i]._ccSkill.AddCC(cCData, false);
						}

						if (list[i].BeHit(this, null, 0, string.Empty))
						{
							// Cancels the i++ below so the same index is examined again, and this
							// character is not recorded in _hitCharList.
							i--;
						}
						else
						{
							this._hitCharList.Add(list[i]);
						}

						num++;
					}
				}
			}

			i++;
		}

		return;
	}

	private void MoveTornado()
	{
		if (!this._updateMove)
		{
			return;
		}

		this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * (float)this._direction * Time.deltaTime, this._transform.position.y, this._transform.position.z);
		CharCharacter charCharacter = MNBattle.instance._enemyBaseChar;
		// The stop point lies 6 units beyond the opposing base: past it in +x for My, and below it
		// in -x for Enemy.
		float num = charCharacter._transform.position.x + 6f;
		if (this._teamType == eTeamType.Enemy)
		{
			charCharacter = MNBattle.instance._myBaseChar;
			num = charCharacter._transform.position.x - 6f;
		}

		if (this._teamType == eTeamType.Enemy)
		{
			if (this._transform.position.x <= num)
			{
				this.PushObj2();
				return;
			}
		}
		else if (this._transform.position.x >= num)
		{
			this.PushObj2();
			return;
		}

		// Damage is applied only while the tornado is still short of the stop point.
		this.AttackDamage();
		return;
	}

	public override void UpdateFSM()
	{
		this.MoveTornado();
		return;
	}

	public override void OnCharSkill()
	{
		MGSound.instance.playEff("tws_sfx_magic_tornado", 1f, false);
		this._fxTornado.SetActive(true);
		// Only star levels 1 to 3 are handled; any other value leaves the scale and knockback from
		// earlier use.
		if (this._myStats.star == 1)
		{
			this._fxTornado.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			this._knockBackVal = this._myStats.SkPer1;
		}
		else if (this._myStats.star == 2)
		{
			this._fxTornado.transform.localScale = new Vector3(1f, 0.8f, 0.8f);
			this._knockBackVal = this._myStats.SkPer2;
		}
		else if (this._myStats.star == 3)
		{
			this._fxTornado.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			this._knockBackVal = this._myStats.SkPer3;
		}

		this._updateMove = true;
		return;
	}

	public override void Init()
	{
		// The list is cleared because a pooled instance keeps the hits from its previous launch.
		this._hitCharList.Clear();
		base.Init();
		base.StartCharSkill();
		if (this._teamType == eTeamType.My)
		{
			this._transform.position = MNBattle.instance._mySpawnPos.position;
		}

		if (this._teamType == eTeamType.Enemy)
		{
			this._transform.position = MNBattle.instance._enemySpawnPos.position;
		}

		return;
	}

	private void OnEnable()
	{
		// Movement stays off after reactivation until OnCharSkill runs.
		this._updateMove = false;
		this._fxTornado.SetActive(false);
		return;
	}

	public void PushObj2()
	{
		this._updateMove = false;
		this._fxTornado.SetActive(false);
		MNObjectPool.Instance.PushToPool(base._name, this._gameObject, null);
		return;
	}
}
