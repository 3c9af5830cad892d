/*
 * Runs an orc catapult that fires pooled stone projectiles. From star 2, Init adds a move-speed
 * bonus; from star 3, a fire-stone particle plays while waiting, stops at each throw and resumes
 * in DelayAfter. EnemyCheck picks targets only when targetPos is Object, storing the first Object
 * or Strongpoint in range in _csCharTarget; Attack hands that target to the projectile and then
 * clears it. Facing follows the provoking unit if there is one, otherwise the opposing base.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 오크 투석기
/// </summary>
public class CharCatapuIt : CharCharacter
{
	[Header ("------------패시브 스킬 발동시 화살 개수------------")]
	public int _arrowCnt;
	[Header ("------------패시브 스킬 발동시 화살 텀 딜레이------------")]
	public float _arrowDelay;

	private int _speedUpMergeLevel = 2;
	private int _fireStoneLevel = 3;
	[SerializeField] private ParticleSystem _fireStoneEff;
	public override void Init()
	{
		base.Init();
		this._isRangeAttacker = true;
		// The bonus is Mg2AyV + LvAy1V × UserAbilLv1 added to moveSpeed: 0.5 + 0.1 × 3 gives +0.8.
		if(this._myStats.star >= this._speedUpMergeLevel) this._myStats.moveSpeed += this.GetAdditiveSpeed();

		if(this._myStats.star >= this._fireStoneLevel)
		{
			this._fireStoneEff.Play();
		}
		else
		{
			this._fireStoneEff.Stop();
		}
		

	}

	public override void SetAttack()
	{
		base.SetAttack();
		MGSound.instance.playEff("tws_sfx_orc_catapult_attack_01");
    }

	public override int Attack( CCData ccData = null, int addDamage = 0, 
		string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0 )
	{
		if(this._myStats.star >= this._fireStoneLevel)
		{
			this._fireStoneEff.Stop();
		}
		GameObject go = MNObjectPool.Instance.PopFromPool("CatapultStone");
		go.transform.position = this._attackPos.position;
		go.SetActive(true);
		CharEntity cs = go.GetComponent<CharEntity>();

		// The projectile gets this unit's data, team, target and launch point, and its attack is
		// set before cs.Init runs.
		Util.CharacterDataToProjectileData( this, cs );
		cs.SetTeamType (this._teamType);
		cs._csCharTarget = this._csCharTarget;
		cs._startTarget = this._attackPos;
		cs._curTime = 0;
        cs.GetCardData().attack  = _myStats.attack;
		cs.Init();

		// The target is cleared so the next throw needs a new EnemyCheck hit; the projectile keeps
		// its own reference.
		this._csCharTarget = null;

		return 0;
	}

	public override bool EnemyCheck()
	{
		this.MoveDrectionCheck();
		if (this._myStats.targetPos == eSummonPos.Object)
		{
			List<CharCharacter> target = null;
			if (this._teamType == eTeamType.My)
				target = MNBattle.instance._enemyList;
			else if (this._teamType == eTeamType.Enemy)
				target = MNBattle.instance._myList;

			for (int i = 0; i < target.Count; i++)
			{
				if (target[i]._myStats.type == eUnitType.Object || target[i]._myStats.type == eUnitType.Strongpoint)
				{
					if (this.HitTest(target[i], 0, false, eTeamType.None, false, this.IsMoving()))
					{
						this._csCharTarget = target[i];
						return true;
					}
				}
			}
		}
		// Any other targetPos finds nothing here.
		return false;
	}

	public override void UpdateDelay()
	{
		this._delayTime += Time.deltaTime;
		// The attack begins once the accumulated time reaches attackReady.
		if ( this._myStats.attackReady <= this._delayTime )
		{
			this.SetAttack();
		}
	}
	public override void DelayAfter()
	{
		base.DelayAfter();
		if(this._myStats.star >= this._fireStoneLevel)
		{
			this._fireStoneEff.Play();
		}
		
	}

	public override void MoveDrectionCheck()
	{
		// A unit with no team keeps its current facing.
		if (this._teamType == eTeamType.None) return;

		if (this._provTarget != null)
		{
			if (this._provTarget._transform.position.x < this._transform.position.x) this.SetDirection(-1);
			else this.SetDirection(1);
		}
		else
		{
			Vector3 tragetPos = Vector3.zero;
			if (this._teamType == eTeamType.Enemy)
			{
				tragetPos = MNBattle.instance._myBaseChar._transform.position;
			}
			else if (this._teamType == eTeamType.My)
			{
				tragetPos = MNBattle.instance._enemyBaseChar._transform.position;
			}

			if (tragetPos.x < this._transform.position.x) this.SetDirection(-1);
			else this.SetDirection(1);
		}
	}

	private float GetAdditiveSpeed()
	{
		return this._myStats.Mg2AyV + (this._myStats.LvAy1V * this._myStats.UserAbilLv1);
	}
}
