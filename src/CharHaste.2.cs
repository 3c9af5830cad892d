/*
 * Buff spell for the caster's own side. Init clears hitRange, shows the cast particles and starts
 * the skill. OnCharSkill runs one pass and immediately returns the object to the pool. The pass
 * gives up to TgtCnt allies inside IptZone a Haste effect lasting IptTime.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharHaste : CharSkill
{
    public CharHaste ()
	{
	}
	
	public void AttackDamage()
	{
		int i = 0;
		// Unlike the damage spells, the list searched is the caster's own team, so _ActType
		// matches _teamType.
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
			
			if(_charList[count]._myStats.summonPos == eSummonPos.Ground || 
			   (_charList[count]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
			{			
				if(HitTest(_charList[count], _myStats.IptZone, true, _ActType))
				{
					CCData cc1 = new CCData();
					cc1._type = eCCType.Haste;
					cc1._time = _myStats.IptTime;
					cc1._value = _myStats.attack * _myStats.SkPer1 * 0.01f;	//속도상승%
					// Both values scale with attack: attack 10, SkPer1 30 and SkPer2 20 give
					// _value 3 and _value2 2.
					cc1._value2 = _myStats.attack * _myStats.SkPer2 * 0.01f;	//공격속도%
					// A character without _ccSkill gets no effect but still uses up one TgtCnt
					// slot.
					if(_charList[count]._ccSkill != null)
						_charList[count]._ccSkill.AddCC(cc1, false);	
				
					i++;
				}
			}
		}
	}
	
	public override void OnCharSkill ()
	{
		MGSound.instance.playEff("tws_sfx_magic_haste");
		AttackDamage();
		// The object lives only for the cast; the pass runs before pooling.
		PushObj2 ();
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

	public void PushObj2()
	{
		_psMagicCircle.gameObject.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
