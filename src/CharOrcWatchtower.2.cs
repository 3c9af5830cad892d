/*
 * A character that shoots arrows at its targets and, as a hero skill, throws an axe from its own
 * team's base. OnHeroSkill shows an alert and plays the hero Attack animation. The axe is created
 * only when that animation sends its "Attack_Start" event, which HeroEventSpine passes to
 * OnHeroSkillAxe. For normal attacks, SetAttack starts the fire animation and the arrows.
 * FireEndSpine then starts DelayAfter and goes back to Idle when that animation finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CharOrcWatchtower : CharCharacter
{
	public CharOrcWatchtower()
	{
		// The list is created once here, so Init can clear it each time the unit is reused.
		_buffUnitList = new List<CharCharacter>();
		
	}
	
	public override void Init()
	{
		base.Init();

		_buffUnitList.Clear();
		_heroCard = MNSpecData.instance.GetCardData(eCard.Garon);
		_buffTime = 0;
	}

	private bool SkillAI()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.AI && _teamType == eTeamType.Enemy ||
		    MNUserData.instance._eArenaMode == eArenaMode.AITest)
		{
			// Every path returns true, so the enemy count check does not change the result and
			// OnHeroSkill always goes ahead.
			var list = _teamType == eTeamType.My ? MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
			if (list.Count > 4)
			{
				return true;
			}
		}

		return true;
	}

	public override bool OnHeroSkill()
	{
		if(SkillAI() == false)
		{
			return false;
		}

		MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText((int)eTextID.Garon_Skill_Alert));
		_heroAni.state.SetAnimation(0, eState.Attack.ToString(), true);
		
		MGSound.instance.PlaySingleEff("tws_sfx_orc_captain_skill");
		
		return true;
	}

	public override void Start()
	{
		base.Start();

		_stop = false;

		// Start hooks all three Spine callbacks, so they are in place before any attack or skill
		// animation plays.
		_fireAni.state.Complete += FireEndSpine;
		_heroAni.state.Complete += HeroEndSpine;

		_heroAni.state.Event += HeroEventSpine;
	}

	private void HeroEventSpine(Spine.TrackEntry trackEntry, Spine.Event e)
	{
		if (e.Data.Name.Equals("Attack_Start") == true)
		{
			OnHeroSkillAxe();
		}
	}
	
	public void OnHeroSkillAxe()
	{
		var go = MNObjectPool.Instance.PopFromPool("GaronAxe");
		var charGaronAxe = go.GetComponent<CharGaronAxe>();

		// The axe starts at the base of its own team, not at this tower, with a fixed offset of -3
		// in x and +3.5 in y.
		go.transform.position = _teamType == eTeamType.My
			? MNBattle.instance._myBaseChar._transform.position
			: MNBattle.instance._enemyBaseChar._transform.position;

		go.transform.position =
			new Vector2(go.transform.position.x - 3, go.transform.position.y + 3.5f);
		go.SetActive(true);

		var summon = go.GetComponent<CharEntity>();
		// The axe deals the tower's attack scaled by SkPer1. Its moveSpeed is taken from the
		// card's IptTime.
		summon._myStats.attack = (int)(_myStats.attack * _heroCard.SkPer1);
		summon._myStats.IptZone = _heroCard.IptZone;
		summon._myStats.IptTgt = _heroCard.IptTgt;
		summon._myStats.TgtCnt = _heroCard.TgtCnt;
		summon._myStats.star = 1;
		summon._myStats.moveSpeed = _heroCard.IptTime;
		summon.SetTeamType(_teamType);
		summon._myStats.criticalRate = _heroCard.criticalRate;
		summon._myStats.criticalDamage = _heroCard.criticalDamage;
		// Init runs last, after the stats and team are set.
		summon.Init();
	}

	void HeroEndSpine(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.Animation.Name == eState.Attack.ToString())
		{
			_heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
		}
	}

	void FireEndSpine(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.Animation.Name == eState.Attack.ToString())
		{
			// The fire animation plays once without looping, so its end marks the end of an attack
			// and starts the delay before the next one.
			DelayAfter();
			_fireAni.state.SetAnimation(0, eState.Idle.ToString(), true);
		}
	}

	public override void SetAttack()
	{
		SetAnimation(eState.Attack, true);
		_fireAni.state.SetAnimation(0, eState.Attack.ToString(), false);

		MNUnitBehaviour.instance.ShootArcher(this, 2, 0.15f, "OrcWatchtowerArrow");
		
		MGSound.instance.playEff("tws_sfx_orc_tower_attack");
	}

	public override void UpdateHp()
	{
		base.UpdateHp();

		// The smoke tiers work as in the other towers: thresholds are checked from the lowest up,
		// and lower tiers stay lit as hp drops further.
		if (_myStats.hp <= _beforeHp * 0.05f)
		{
			_goSmokeParticleList[2].SetActive(true);
		}
		else if (_myStats.hp <= _beforeHp * 0.4f)
		{
			_goSmokeParticleList[1].SetActive(true);
		}
		else if (_myStats.hp <= _beforeHp * 0.6f)
		{
			_goSmokeParticleList[0].SetActive(true);
		}
		else
		{
			for (var i = 0; i < _goSmokeParticleList.Length; i++)
			{
				_goSmokeParticleList[i].SetActive(false);
			}
		}
	}
}
