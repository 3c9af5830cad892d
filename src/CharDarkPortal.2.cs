/*
 * A character whose attack slows both the movement and the attack speed of what it hits, and whose
 * hero skill summons a CharVayneZeolite a fixed distance in front of it. SkillAI decides whether
 * OnHeroSkill may go ahead: player-driven sides always pass, while AI-driven sides also need at
 * least one cost point and no enemy unit near the spawn point. OnHeroSkill then takes the zeolite
 * from the object pool, adds it to its team's unit list and passes it a lifetime, health and
 * level. _zeoliteSummonCnt gives each summon its own _rNo. HeroEndSpine returns the hero animation
 * to Idle after the skill's Attack animation.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CharDarkPortal : CharCharacter
{
	public CharDarkPortal()
	{
		_zeolitePosX = 8.5f;
	}

	public override void Init()
	{
		// Both values are reset before base.Init, so a reused instance starts with no zeolite and
		// a fresh count for _rNo.
		_goVayneZeolite = null;
		_zeoliteSummonCnt = 0;
		base.Init();
		_heroCard = MNSpecData.instance.GetCardData(eCard.Vayne);

	}

	private bool SkillAI()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.AI && _teamType == eTeamType.Enemy ||
		    MNUserData.instance._eArenaMode == eArenaMode.AITest)
		{
		}
		else
		{
			// Sides not driven by the AI always pass, so the player alone decides when to use the
			// skill.
			return true;
		}

		int teamIdx = -1;
		if (MNUserData.instance._eArenaMode == eArenaMode.AI && _teamType == eTeamType.Enemy)
		{
			teamIdx = 0;
		}
		else if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
		{
			if (_teamType == eTeamType.Enemy)
			{
				teamIdx = 0;
			}
			else
			{
				teamIdx = 1;
			}
		}

		if (teamIdx == -1)
		{
			return false;
		}

		if (MNUserData.instance._eArenaMode == eArenaMode.AI && _teamType == eTeamType.Enemy ||
		    MNUserData.instance._eArenaMode == eArenaMode.AITest)
		{
			// Turns the AI cost timer into whole cost points, e.g. 3 s of a 6 s max time with a
			// max cost of 10 gives 5.
			var curAiCost = (int)(MNBattle.instance._aiCostCurTime[teamIdx] / MNBattle.instance._costMaxTime *
			                      MNBattle.instance._maxCost);
			if (_teamType == eTeamType.My)
			{
				curAiCost = (int)(MNBattle.instance._costCurTime / MNBattle.instance._costMaxTime *
				                      MNBattle.instance._maxCost);
			}

			var secureTerr = 8f;
			var secureCost = 1;
			// The same spawn point OnHeroSkill uses, e.g. x 10 facing +1 gives 18.5.
			var posX = _transform.position.x + _zeolitePosX * _direction;
			List<CharCharacter> enemyList =
				_teamType == eTeamType.My ? MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
			if (curAiCost >= secureCost)
			{
				bool flag = true;
				for (var i = 0; i < enemyList.Count; i++)
				{
					if (enemyList[i]._myStats.type != eUnitType.Unit)
					{
						continue;
					}

					// Team 0 is blocked if any enemy unit is closer than secureTerr to the spawn
					// point, e.g. posX 18.5 and an enemy at 12 differ by 6.5, so the skill waits.
					if (teamIdx == 0)
					{
						if(Math.Abs(posX - enemyList[i]._transform.position.x) < secureTerr)
						{
							flag = false;
							break;
						}
					}
					else if (teamIdx == 1)
					{
						if(Math.Abs(posX + enemyList[i]._transform.position.x) > secureTerr)
						{
							flag = false;
							break;
						}
					}
				}

				if (flag)
				{
					return true;
				}
			}
		}
		else
		{
			return true;
		}

		return false;
	}

	private int _zeoliteSummonCnt;
	public override bool OnHeroSkill()
	{
		if (SkillAI() == false)
		{
			return false;
		}

		var teamList = MNBattle.instance._myList;
		if (_teamType == eTeamType.Enemy)
		{
			teamList = MNBattle.instance._enemyList;
		}

		// Only one zeolite per team may exist at a time; a second use fails while one is in the
		// team list.
		var exist = teamList.Exists(x => x._eCard == eCard.VayneZeolite);
		if (exist)
		{
			return false;
		}

		_zeoliteSummonCnt++;

		MGSound.instance.playEff("tws_sfx_undead_captain_skill");

		_goVayneZeolite = MNObjectPool.Instance.PopFromPool("VayneZeolite");
		var tr = _goVayneZeolite.transform;

		var vayneZeolite = _goVayneZeolite.GetComponent<CharVayneZeolite>();
		tr.position = new Vector2(_transform.position.x + _zeolitePosX * _direction,
			_transform.position.y);
		vayneZeolite.SetTeamType(_teamType);

		if (_teamType == eTeamType.My)
		{
			MNBattle.instance._myList.Add(tr.GetComponent<CharCharacter>());
		}
		else
		{
			MNBattle.instance._enemyList.Add(tr.GetComponent<CharCharacter>());
		}

		vayneZeolite.OnSummon(_heroCard.IptTime);
		// The zeolite's health is the portal's current hp scaled by SkPer1. _beforeHp is then set
		// to match, because the zeolite drains a share of _beforeHp every second.
		vayneZeolite._myStats.hp = (int)(_myStats.hp * _heroCard.SkPer1);
		vayneZeolite._beforeHp = vayneZeolite._myStats.hp;
		vayneZeolite._myStats.lv = _myStats.lv;

		MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText((int)eTextID.Vayne_Skill_Alert));
		_heroAni.state.SetAnimation(0, eState.Attack.ToString(), true);

		// Each summon gets a step of 50 in _rNo. The zeolite adds its own offsets to that number
		// for the skeletons it makes.
		vayneZeolite._rNo = _rNo + _zeoliteSummonCnt * 50;

		return true;
	}

	public override void Start()
	{
		base.Start();
		_stop = false;

		// HeroEndSpine is hooked up once here and runs whenever a hero track finishes.
		_heroAni.state.Complete += HeroEndSpine;
	}

	void HeroEndSpine(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.Animation.Name == eState.Attack.ToString())
		{
			// Attack is set to loop, so the first time it completes, this switches it to a looping
			// Idle.
			_heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
		}
	}

	public override void SetAttack()
	{
		_goFxAttack.SetActive(true);

		var sequence = DOTween.Sequence();
		// The attack effect is hidden 1.6 s later, unless the battle has ended by then.
		sequence.InsertCallback(1.6f, () =>
		{
			if (MNUserData.instance._battleEnd)
				return;

			if (_goFxAttack != null)
			{
				_goFxAttack.SetActive(false);
			}
		});

		var cc1 = new CCData();
		cc1._type = eCCType.Slow;
		// Skill values are percentages, e.g. SkPer1 30 becomes a 0.3 slow lasting IptTime.
		cc1._value = _myStats.SkPer1 * 0.01f;
		cc1._time = _myStats.IptTime;

		var cc2 = new CCData();
		cc2._type = eCCType.SlowAttack;
		cc2._value = _myStats.SkPer2 * 0.01f;
		cc2._time = _myStats.IptTime;
		Attack(null, 0, "FX_DarkPortal_Damage", new CCData[] { cc1, cc2 }, 0f);

		DelayAfter();

		MGSound.instance.playEff("tws_sfx_undead_tower_attack");
	}

	public override void UpdateHp()
	{
		base.UpdateHp();

		// The branches are checked from the lowest threshold up, and the ones above do not switch
		// lower tiers off, so smoke builds up as hp falls. With _beforeHp 1000, hp 500 turns on
		// smoke 0, hp 300 adds smoke 1 and hp 40 adds smoke 2. Only hp above 600 clears them all.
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
