/*
 * Drives a bone dragon unit with two damage sources. Attack starts a coroutine that waits 0.3 s,
 * then deals five timed ticks through AttackDragon, and at star 3 spawns a pooled eruption on the
 * third tick. From star 2, a periodic burn in UpdateAroundBurn hits nearby opposing units through
 * AttackBurn, and the burning visuals are switched on shortly after Init. Death stops the stored
 * coroutine handle and hides those visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using DG.Tweening;

public class CharBoneDragon : CharCharacter
{
	[SerializeField]
	GameObject[] _goBurningObjects;

	public float _attackDelay; 				
	public float _burnDelay;				
	public float _burnTime;
	public float _burnRange;
	public int _burnTgtCnt;
	public eSummonPos _burnAttackPos;

    public GameObject fxFire;
    public Transform _dragonEruptionPos;
	Coroutine _fireAttackRoutine;


    public override void Init()
	{
		base.Init();

		this._isRangeAttacker = true;

		this.fxFire.SetActive( false );

		// The burn timer restarts from zero on each Init, so the first burn comes a full
		// _burnDelay later.
		this._burnTime = 0;
		this._attackDelay = this.GetAttackSpeed();

		for ( int i = 0; i < this._goBurningObjects.Length; i++ )
		{
			this._goBurningObjects[ i ].SetActive( false );
		}
		// The burning objects are forced off above and turned back on 0.1 s later, only when star
		// is 2 or more, which is the same level at which UpdateAroundBurn starts burning.
		DOTween.Sequence().InsertCallback( 0.1f, delegate()
		{
			for ( int j = 0; j < this._goBurningObjects.Length; j++ )
			{
				this._goBurningObjects[j].SetActive( this._myStats.star >= 2 );
			}
		} );

		MGSound.instance.playEff("tws_sfx_undead_dragon_attack_02");
	}

	void AttackBurn()
	{
		int cnt = 0;
		eTeamType atkTeam = eTeamType.Enemy;
		List<CharCharacter> target = null;
		if (this._teamType == eTeamType.My)
			target = MNBattle.instance._enemyList;
		else if (this._teamType == eTeamType.Enemy)
		{
			target = MNBattle.instance._myList;
			atkTeam = eTeamType.My;
		}

		for (int i = 0; i < target.Count; i++)
		{
			// The cap is _myStats.TgtCnt: once that many units have been burned the scan stops,
			// and a TgtCnt of 0 burns nothing.
			if( cnt >= this._myStats.TgtCnt ) { break; }
			
            if (target[i]._myStats.type == eUnitType.Unit)
			{
				// && binds tighter than ||, so ground units always qualify and flying units
				// qualify only when _burnAttackPos is All or Flying.
				if (target[i]._myStats.summonPos == eSummonPos.Ground || target[i]._myStats.summonPos == eSummonPos.Flying && (this._burnAttackPos == eSummonPos.All || this._burnAttackPos == eSummonPos.Flying))
				{
					if (this.HitTest(target[i], this._burnRange, true, atkTeam, false, false))
					{
						CCData ccData = new CCData
                        {
							_type = eCCType.Attack,
							_value = this._myStats.attack * ( ( this._myStats.Mg2AyV + this._myStats.LvAy1V * this._myStats.UserAbilLv1 ) * 0.01f )
                        };
						// A true result from BeHit is treated as the target leaving the list, so i
						// steps back and the unit that shifts into slot i is still checked.
						if (target[i].BeHit(this, ccData, 0, "FX_Immolation_002")) i--;
						cnt++;
					}
				}
			}
		}
	}

	public override void Death()
	{
        base.Death();

		// Stops the five-tick fire coroutine so no ticks land after death.
		if ( this._fireAttackRoutine != null ) { base.StopCoroutine( this._fireAttackRoutine ); this._fireAttackRoutine = null; }

		for ( int i = 0; i < this._goBurningObjects.Length; i++ )
		{
			this._goBurningObjects[i].SetActive( false );
		}
	}

	/// <summary>
	/// Overrides without calling base, so each call only advances the burn timer.
	/// </summary>
	public override void UpdateFSM()
	{
		this.UpdateAroundBurn();
	}

	public void UpdateAroundBurn()
	{
		if (this._myState == eState.Death)
		{
			return;
		}
		if ( this._myStats.star >= 2 )
		{
			// Example: with _burnDelay 1 and 0.4 s frames, the timer reaches 1.2 on the third
			// frame and fires once; the reset drops the 0.2 overshoot.
			this._burnTime += Time.deltaTime;

			if (this._burnDelay <= this._burnTime)
			{
				this._burnTime = 0;
				AttackBurn();
			}
		}
	}

	public override void DelayAfter()
	{
		base.StopCoroutine( this.FireAttack() );
		base.DelayAfter();
	}

    public override void SetAttack()
    {
		base.SetAttack();
    }


	void CreateDragonEruption()
    {
		// The eruption exists only at star 3.
		if( this._myStats.star != 3 ) { return; }

		GameObject go = MNObjectPool.Instance.PopFromPool( "DragonEruption" );
		Transform trans = go.transform; 
		CharDragonEruption skill = go.GetComponent< CharDragonEruption >();

		trans.localScale = new Vector3( 1, 1, 1 );
		trans.position = this._transform.position;
		trans.localPosition = this._dragonEruptionPos.position;

		skill.SetTeamType( this._teamTypeTemp );
		// The size is IptZone, plus 2 when this dragon is a Strongpoint.
		skill.SetSize( this._myStats.IptZone + ( this._myStats.type == eUnitType.Strongpoint ? 2 : 0 ) );
		skill.Init();
		// Attack is written after skill.Init, so the eruption deals attack × (Mg3AyV + LvAy2V ×
		// UserAbilLv2) percent, truncated to int.
		skill._myStats.attack = ( int )( this._myStats.attack * ( ( this._myStats.Mg3AyV + this._myStats.LvAy2V * this._myStats.UserAbilLv2 ) * 0.01f ) );
	}

	/// <summary>
	/// 몬스터 공격, 미사일이 떨어질때 다시 호출
	/// </summary>
	public int AttackDragon( CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0 )
	{
		// Counting starts from ProvokAttack's return value, so hits made there use up
		// attackMaxCount.
		int cntAttack = this.ProvokAttack();

		// When the target type is Object, only the first Object or Strongpoint in range is hit,
		// and then the loop breaks. ccData, addDamage and the hit effect are not passed in this
		// branch.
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
					if (this.HitTest(target[i], this.GetAttackRange() + addAttackRange, false))
					{
						target[i].BeHit(this);

						if ( target[ i ]._ccSkill != null && ccDataList != null )
						{
							for ( int c = 0; c < ccDataList.Length; c++ )
							{
								target[ i ]._ccSkill.AddCC( ccDataList[ c ] );
							}
						}

						break;
					}
				}
			}
			return cntAttack;
		}

		List<CharCharacter> target2 = null;
		if (this._teamType == eTeamType.My)
			target2 = MNBattle.instance._enemyList;
		else if (this._teamType == eTeamType.Enemy)
			target2 = MNBattle.instance._myList;

		for (int i = 0; i < target2.Count; i++)
		{
			if (this._myStats.attackMaxCount <= cntAttack) break;
			// After at least one hit, the provoking target is skipped so it is not hit twice in
			// one call.
			if (cntAttack >= 1 && target2[i] == this._provTarget) continue;
			// A single-target flying dragon ignores Object units.
			if (this._myStats.summonPos == eSummonPos.Flying && target2[i]._myStats.type == eUnitType.Object && this._myStats.attackMaxCount == 1) continue;
			
			if (this.HitTest(target2[i], this.GetAttackRange() + addAttackRange, false))
			{
				// This is the same ground/flying rule as in AttackBurn, keyed on targetPos
				// instead.
				if (!(target2[i]._myStats.summonPos == eSummonPos.Ground || target2[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying))) continue;

				if ( target2[ i ]._ccSkill != null )
				{
					int tempCount = target2.Count;
					if ( ccDataList != null )
					{
						for ( int c = 0; c < ccDataList.Length; c++ )
						{
							target2[ i ]._ccSkill.AddCC( ccDataList[ c ] );
						}
					}

					if ( ccData != null )
						target2[ i ]._ccSkill.AddCC( ccData );

					// If applying CC shrank the list, i is rewound by the amount of the shrink and
					// this unit is not hit. For example, 5 units becoming 4 sets i back by one,
					// and the loop's increment returns to the same slot.
					if ( tempCount != target2.Count )
					{
						int tempVal = tempCount - target2.Count;
						i -= tempVal;
						continue;
					}
				}

				if (target2[i].BeHit(this, ccData, addDamage, hitEffectName)) i--;
				cntAttack++;
			}
		}
		return cntAttack;
	}

	private IEnumerator FireAttack()
	{
		yield return new WaitForSecondsRealtime(0.3f); // 화염탑에서 미사일인 날라가는 시간

        // There are five ticks 0.2 s apart, each dealing attack / 5 truncated: attack 103 gives 20
        // per tick, 100 in total. The real-time waits are not stretched by Time.timeScale.
        for ( int i = 0; i < 5; i++ )
		{
			// i + 1 == 3 is the third tick.
			if ( i + 1 == 3 ) { this.CreateDragonEruption(); }
			
			CCData ccData = new CCData();
			ccData._type = eCCType.Attack;
			ccData._value = (int)(this._myStats.attack / 5f);
			this.AttackDragon( ccData );
			yield return new WaitForSecondsRealtime(0.2f);
		}
    }

	public override int Attack( CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0 )
	{
		// Turning fxFire off and on again restarts the effect if it is still active. It then
		// sweeps from -60° to -30° over 2 s.
		this.fxFire.SetActive( false );
		fxFire.SetActive( true );
		fxFire.transform.localRotation = Quaternion.Euler(0,0,-60);
		fxFire.transform.DOLocalRotateQuaternion(Quaternion.Euler(0,0,-30),2);

		// The handle is kept so Death can stop it.
		this._fireAttackRoutine = base.StartCoroutine( this.FireAttack() );
		MGSound.instance.playEff("tws_sfx_undead_dragon_attack_01");
		// Returns 0 because all damage is dealt later by the coroutine.
		return 0;
	}
}
