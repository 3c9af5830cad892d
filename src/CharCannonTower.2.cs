/*
 * A cannon tower character that fires shells, runs a hero skill that protects its own team's units
 * for a limited time, and shows smoke as it loses health. Start subscribes to completion events on
 * two Spine skeletons so that each finished attack animation goes back to its idle loop.
 * OnHeroSkill first checks SkillAI, then protects up to TgtCnt units and starts a timer. UpdateFSM
 * advances that timer every frame through UpdateProtected, which removes the protection when the
 * time runs out.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public partial class CharCannonTower : CharCharacter
{
	public CharCannonTower () : base ()
	{}

	public override void Init()
	{
		base.Init();
	}

	public override void Start()
	{
		base.Start();

		// Start must run before OnHeroSkill, because the skill reads TgtCnt, IptTime and SkPer1
		// from this card.
		this._heroCard = MNSpecData.instance.GetCardData(eCard.Randolf);

		this._stop = false;

		// Both handlers compare the finished animation's name with eState.Attack.ToString(), so
		// the Spine animation names must match the enum names.
		_fireAni.state.Complete += FireEndSpine;
		_heroAni.state.Complete += HeroEndSpine;
	}

	private void HeroEndSpine(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.Animation.Name == eState.Attack.ToString())
		{
			_heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
		}
	}

	private void FireEndSpine(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.Animation.Name == eState.Attack.ToString())
		{
			// Runs once for each finished, non-looping fire attack, before the fire skeleton goes
			// back to looping idle.
			DelayAfter();
			_fireAni.state.SetAnimation(0, eState.Idle.ToString(), true);
		}
	}

	public override void SetAttack()
	{
		this.SetAnimation(eState.Attack, true);
		_fireAni.state.SetAnimation(0, eState.Attack.ToString(), false);

		// The shell is spawned as the animation starts, not when it completes.
		MNUnitBehaviour.instance.ShootArcher(this, 1, 0, "CannonTowerBom");

		MGSound.instance.playEff("tws_sfx_human_tower_attack", 1);
	}

	/// <summary>
	/// Outside the two AI modes this always returns true. In those modes it returns false when the
	/// team has 4 or fewer characters. It returns true when the engagement check passes. Otherwise
	/// it returns true only if at least 3 teammates stand within 8 units on x of the opposing base.
	/// </summary>
	private bool SkillAI()
	{
		if ((MNUserData.instance._eArenaMode == eArenaMode.AI 
			&& this._teamType == eTeamType.Enemy)
			|| (MNUserData.instance._eArenaMode == eArenaMode.AITest))
		{
			List<CharCharacter> teamList = MNBattle.instance.GetUnitList(this._teamType);
			List<CharCharacter> oppList = this._teamType == eTeamType.My 
				? MNBattle.instance.GetUnitList(eTeamType.Enemy) 
				: MNBattle.instance.GetUnitList(eTeamType.My);

			if (teamList.Count > 4)
			{
				if (oppList.Count > 3)
				{
					// Both counters count down. The check passes once 2 opposing Unit-type
					// characters and 3 teammates of any type are neither moving nor dead.
					int oppitunity = 3;
					int unitCnt = 2;

					for (int i = 0; i < oppList.Count; ++i)
					{
						if (oppList[i]._myStats.type != eUnitType.Unit)
							continue;
						
						if (oppList [i]._myState != eState.Move && oppList [i]._myState != eState.Death)
							unitCnt--;

						if (unitCnt <= 0)
							break;
					}

					for (int i = 0; i < teamList.Count; ++i)
					{
						if (teamList [i]._myState != eState.Move && teamList [i]._myState != eState.Death)
							oppitunity--;

						if (oppitunity <= 0)
							break;
					}

					if ((oppitunity <= 0) && (unitCnt <= 0))
					{
						return true;
					}
				}

				// Reached when the opponent has 3 or fewer characters, and also when the
				// engagement check fails.
				CharCharacter baseChar = this._teamType == eTeamType.My 
					? MNBattle.instance.GetBaseChar(eTeamType.Enemy) 
					: MNBattle.instance.GetBaseChar(eTeamType.My);

				int cnt = 3;

				for (int i = 0; i < teamList.Count; ++i)
				{
					// Example: a teammate at x=12 and the base at x=5 gives a distance of 7, which
					// is within 8 and counts.
					float distance = Mathf.Abs(teamList[i]._transform.position.x - baseChar._transform.position.x);
					if (distance <= 8)
					{
						cnt--;
					}
					if ( cnt <= 0 )
					{
						break;
					}
				}

				if ( cnt <= 0 )
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	public override bool OnHeroSkill()
	{
		if (!SkillAI())
			return false;		

		_heroAni.state.SetAnimation(0, eState.Attack.ToString(), false);
	
		MGSound.instance.playEff("tws_sfx_human_captain_skill", 1);
		MNRes.instance.ShowSimpleAlert (MNSpecData.instance.GetText (389));
		List<CharCharacter> charList = null;
		// For the My team the skill indicator is also shown; UpdateProtected hides it again when
		// the protection expires.
		if (this._teamType == eTeamType.My)
		{
			charList = MNBattle.instance._myList;
			CvsBattle.instance._goPlayHeroSkill.SetActive(true);
		}			
		else if (this._teamType == eTeamType.Enemy)
		{
			charList = MNBattle.instance._enemyList;
		}

		int cntUnit = 0;
		// Protects the first TgtCnt Unit-type entries in list order and skips non-unit entries.
		for (int i = 0; i < charList.Count; ++i)
		{
			if( charList[i]._myStats.type != eUnitType.Unit )
			{
				continue;
			}
			if (cntUnit >= this._heroCard.TgtCnt)
			{
				break;
			}
			charList[i].BeProtected();
			cntUnit++;
		}

		// Example: IptTime 5, level 3 and SkPer1 1.5 give 5 + 2 * 1.5 = 8 seconds.
		this._protectedTime = this._heroCard.IptTime + (this._myStats.lv - 1)  * this._heroCard.SkPer1;
		this._protectedCurTime = 0;

		return true;
	}

	public override void UpdateHp()
	{
		base.UpdateHp ();
		// Checked from the worst level down, so only the deepest matching smoke object is switched
		// on. Example: hp 30 of 100 fails the 5 check but passes the 40 check, so index 1 is set
		// active. Lower levels turned on earlier stay on, because only the else branch clears
		// them.
		if ( this._myStats.hp <= this._beforeHp * 0.05f )
		{
			this._goSmokeParticleList[2].SetActive(true);
		}
		else if ( this._myStats.hp <= this._beforeHp * 0.4f )
		{
			this._goSmokeParticleList[1].SetActive(true);
		}
		else if ( this._myStats.hp <= this._beforeHp * 0.6f )
		{
			this._goSmokeParticleList[0].SetActive(true);
		}
		else
		{
			for (int i = 0; i < this._goSmokeParticleList.Length; ++i)
			{
				this._goSmokeParticleList[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Replaces the base update entirely; only the protection timer runs here.
	/// </summary>
	public override void UpdateFSM()
	{
		this.UpdateProtected();
	}

	public void UpdateProtected()
	{
		// A time of zero means no skill is active.
		if (this._protectedTime != 0)
		{
			this._protectedCurTime += Time.deltaTime;
			if (this._protectedCurTime >= this._protectedTime)
			{
				this._protectedCurTime = 0;
				this._protectedTime = 0;
				this.RemoveAllProtected();
				CvsBattle.instance._goPlayHeroSkill.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears protection from every Unit-type member of the team, including units the skill did not
	/// pick.
	/// </summary>
	private void RemoveAllProtected()
	{
		List<CharCharacter> charList = null;
		if (this._teamType == eTeamType.My)
		{
			charList = MNBattle.instance._myList;
		}			
		else if (this._teamType == eTeamType.Enemy)
		{
			charList = MNBattle.instance._enemyList;
		}
		for (int i = 0; i < charList.Count; ++i)
		{
			if( charList[i]._myStats.type != eUnitType.Unit )
			{
				continue;
			}
			charList[i].RemoveProtected();
		}
	}
}
