/*
 * Heal spell for the caster's own side. After the cast particles play, OnCharSkill heals once and
 * returns the object to the pool. Each pass restores up to TgtCnt allies inside IptZone,
 * considering only entries whose type is Unit.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharHeal : CharSkill
{
    public CharHeal ()
	{
	}
	
	public void AttackDamage()
	{
		int i = 0;
		eTeamType _ActType = eTeamType.My;
		
		List<CharCharacter> _charList = null;
		if(_teamType == eTeamType.My)
		{
			_charList = MNBattle.instance._myList;
		}
		else if(_teamType == eTeamType.Enemy)
		{
			_charList = MNBattle.instance._enemyList;
			_ActType = eTeamType.Enemy;
		}
		
		for(int count = 0; count < _charList.Count; count++)
		{
			if(i >= _myStats.TgtCnt)
				break;

			// Non-Unit entries are skipped before any hit is counted, so they never use a TgtCnt
			// slot.
			if(_charList[count]._myStats.type != eUnitType.Unit)
				continue;
			
			if(_charList[count]._myStats.summonPos == eSummonPos.Ground || 
			   (_charList[count]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
			{			
				if(HitTest(_charList[count], _myStats.IptZone, true, _ActType))
				{
					// Attack acts as a percent of _beforeHp. Attack 30 on a _beforeHp of 500 heals
					// (int)(500 * 0.3) = 150, and fractions truncate.
					float healValue = _myStats.attack * 0.01f;
					_charList[count].BeHeal(null, (int)(_charList[count]._beforeHp * healValue));
					i++;
				}
			}
		}
	}
	
	public override void OnCharSkill ()
	{
		MGSound.instance.playEff("tws_sfx_magic_heal");
		
		AttackDamage();
		
		PushObj ();
	}

	
	public void SkillCheck()
	{
		_psMagicCircle.gameObject.SetActive(true);
		
		_goMagicCircle.SetActive(false);
		
		_psMagicCircle.Play();
		StartCharSkill();
	}
	
	public override void Init ()
	{
		base.Init();
		
		_myStats.hitRange = 0.0f;
		
		_psMagicCircle.gameObject.SetActive(false);
		
		SkillCheck();
	}

	void OnEnable()
	{
		_goMagicCircle.SetActive(true);
	}
	void OnDisable()
	{
		_psMagicCircle.gameObject.SetActive(false);
	}

	public void PushObj()
	{
		_psMagicCircle.gameObject.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
