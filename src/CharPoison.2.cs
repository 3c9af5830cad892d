/*
 * Poison cloud spell. Init scales attack by SkPer1 and starts the cast, and OnCharSkill arms a
 * one-second tick. UpdateFSM runs a damage pass each second until IptTime passes, then pools the
 * object without any shrink. Each pass hits up to TgtCnt opposing characters inside IptZone and
 * gives each of them a one-second slow.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharPoison : CharSkill
{
    public CharPoison ()
	{
	}
	
	public void AttackDamage()
	{
		int i = 0;
		eTeamType _ActType = eTeamType.Enemy;
		
		List<CharCharacter> _charList = null;
		if(_teamType == eTeamType.My)
		{
			_charList = MNBattle.instance._enemyList;
		}
		else if(_teamType == eTeamType.Enemy)
		{
			_charList = MNBattle.instance._myList;
			_ActType = eTeamType.My;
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
					CCData cc = new CCData();
					cc._type = eCCType.Slow;
					// The slow lasts one second, matching the tick interval, so each pass adds a
					// fresh slow as the previous one runs out.
					cc._time = 1;
					// This uses the attack already scaled in Init: attack 100, SkPer1 0.5 and
					// SkPer2 20 give 50 * 20 * 0.01 = 10.
					cc._value = _myStats.attack * _myStats.SkPer2 * 0.01f;	//감속 %
					if(_charList[count]._ccSkill != null)
						_charList[count]._ccSkill.AddCC(cc, false);	
					
					// After a true BeHit the index steps back so the same slot is read again and
					// no entry is skipped if the list shrank.
					if(_charList[count].BeHit(this) == true)
						count--;
					
					i++;
				}
			}
		}
	}
	
	public override void OnCharSkill ()
	{
		MGSound.instance.playEff("tws_sfx_magic_poison");
		// Starting at 1 makes the first UpdateFSM tick deal damage immediately.
		_poisonCurTime = 1;
		_totalTime = 0;
		_updatePoison = true;
		
		_goPoison.SetActive(true);
	}
	
	public void OnSkill()
	{	
		_psMagicCircle.gameObject.SetActive(true);
		
		_goMagicCircle.SetActive(false);
		
		_psMagicCircle.Play();
		
		StartCharSkill();
	}
	
	public override void UpdateFSM ()
	{
		if(_updatePoison == false)
			return;
		
		_poisonCurTime += Time.deltaTime;
		_totalTime += Time.deltaTime;
		if(_poisonCurTime >= 1.0f)
		{
			AttackDamage();
			_poisonCurTime = 0;
		}
		
		// Damage runs before this check, so the frame that reaches IptTime can still land a last
		// pass.
		if(_totalTime >= _myStats.IptTime)
		{
			_updatePoison = false;
			PushObj2 ();
		}
	}
	
	public override void Init ()
	{
		base.Init();
		
		_goPoison.SetActive(false);
		
		_psMagicCircle.gameObject.SetActive(false);
		
		_myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
		
		OnSkill();
	}
	void OnEnable()
	{
		_updatePoison = false;
		_goMagicCircle.SetActive(true);
		
		_goPoison.SetActive(false);
	}
	
	void OnDisable()
	{
		_updatePoison = false;
		_goPoison.SetActive(false);
		
		_psMagicCircle.gameObject.SetActive(false);
	}

	public void PushObj2()
	{
		_updatePoison = false;
		_goPoison.SetActive(false);
		
		_psMagicCircle.gameObject.SetActive(false);
		
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
