/*
 * Lingering area-damage spell. Init scales attack by SkPer1 and starts the cast, and OnCharSkill
 * arms a tick timer. UpdateFSM then deals one damage pass per second until IptTime has elapsed,
 * and finally shrinks and pools the object. Each pass hits up to TgtCnt opposing characters that
 * lie inside IptZone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharEruption : CharSkill
{
    public CharEruption ()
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
					// Stepping the index back after a true BeHit rereads the same slot, so no
					// entry is skipped if the hit character left the list.
					if(_charList[count].BeHit(this) == true)
						count--;
					i++;
				}
			}
		}
	}
	
	public override void OnCharSkill ()
	{
		MGSound.instance.playEff("tws_sfx_magic_blaze");
		// Starting the tick timer at 1 makes the first UpdateFSM call deal damage at once; after
		// that a pass lands each second.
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
		// Damage is checked before duration, so the frame that crosses IptTime can still land a
		// last pass. With IptTime 3, passes fall near 0, 1, 2 and 3 s.
		if(_poisonCurTime >= 1.0f)
		{
			AttackDamage();
			_poisonCurTime = 0;
		}
		
		if(_totalTime >= _myStats.IptTime)
		{
			_updatePoison = false;
			PushObj();
		}
	}
	
	public override void Init ()
	{
		// Scale is reset here and in OnEnable because PushObj shrinks the object to 0.2 before
		// pooling.
		_transform.localScale = new Vector3(1, 1, 1);
		
		base.Init();
		
		_goPoison.SetActive(false);
		
		_psMagicCircle.gameObject.SetActive(false);
		
		// The cast truncates toward zero: attack 100 with SkPer1 0.55 becomes 55.
		_myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
		
		OnSkill();
	}
	void OnEnable()
	{
		_transform.localScale = new Vector3(1, 1, 1);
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
	
	public void PushObj()
	{
		_updatePoison = false;
		// Shrinks to 0.2 over 0.13 s, then restores full scale before pooling so the next use
		// starts at size 1.
		_transform.DOScale(0.2f, 0.13f).OnComplete(()=>
		{
			_transform.localScale = new Vector3(1, 1, 1);
			_goPoison.SetActive(false);
			
			_psMagicCircle.gameObject.SetActive(false);
			
			MNObjectPool.Instance.PushToPool(_name, _gameObject);
		});
	}
}
