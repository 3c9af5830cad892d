/*
 * Ice-storm spell effect. Init picks the shard count and timing from the star level, swaps the
 * idle circle for the cast particles and starts the skill. The OnCharSkill override then queues
 * one damage pass per shard on a DOTween sequence and returns the object to the pool at 3.5 s.
 * Each pass walks the opposing team's list. It hits up to TgtCnt characters inside IptZone, adds a
 * movement slow and an attack slow, and applies damage.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharBlizzard : CharSkill
{
    public CharBlizzard ()
	{
	}
	
	public void AttackDamage()
	{
		// i counts only characters actually hit, so the TgtCnt cap limits hits per pass, not
		// entries examined.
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
			
			// Ground units are always eligible; flying units only when IptTgt is All or Flying.
			if(_charList[count]._myStats.summonPos == eSummonPos.Ground || 
			   (_charList[count]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
			{			
				if(HitTest(_charList[count], _myStats.IptZone, true, _ActType))
				{
					CCData cc1 = new CCData();
					cc1._type = eCCType.Slow;
					cc1._time = _myStats.IptTime;
					// Slow strength scales with attack: attack 20 and SkPer1 50 give 20 * 50 *
					// 0.01 = 10.
					cc1._value = _myStats.attack * _myStats.SkPer1 * 0.01f;	//감속 %
					
					CCData cc2 = new CCData();
					cc2._type = eCCType.SlowAttack;
					cc2._time = _myStats.IptTime;
					cc2._value = _myStats.attack * _myStats.SkPer2 * 0.01f;	//감속 %
					if(_charList[count]._ccSkill != null)
					{
						_charList[count]._ccSkill.AddCC(cc1, false);	
						_charList[count]._ccSkill.AddCC(cc2, false);	
					}

					// When BeHit returns true the index steps back so the same slot is read again,
					// which keeps the loop from skipping an entry if the hit character left the
					// list.
					if(_charList[count].BeHit(this) == true)
						count--;
					
					i++;
				}
			}
		}
	}
	
	public override void OnCharSkill ()
	{
		MGSound.instance.playEff("tws_sfx_magic_blizzard_01");
		_goBlizzard.SetActive(true);
		
		Sequence tw = DOTween.Sequence();
		
		// For star 2 the seven passes fire at 0.18, 0.43, ... up to 0.18 + 6 * 0.25 = 1.68 s, well
		// before pooling at 3.5 s.
		for(int i=0;i<_iceCount;++i)
		{
			// idx is a per-iteration copy so each callback keeps its own value.
			int idx = i;
			tw.InsertCallback(_startDelay + idx * _iceDelay, ()=>{
				MGSound.instance.playEff("tws_sfx_magic_blizzard_02");
				AttackDamage();
			});
		}	
			
		tw.InsertCallback(3.5f, ()=>{PushObj();});
		
		_stop = true;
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
		
		_goBlizzard.SetActive(false);
		
		_myStats.hitRange = 0.0f;
		
		_psMagicCircle.gameObject.SetActive(false);
		// EmissionModule and MinMaxCurve are value copies, so the edited curve must be assigned
		// back to rateOverTime to take effect. A star outside 1 to 3 leaves the rate, count and
		// delays unchanged.
		ParticleSystem.EmissionModule em = _psMain.emission;
		ParticleSystem.MinMaxCurve mm = em.rateOverTime;
		if(_myStats.star ==1)
		{

			mm.constant = 4;
			em.rateOverTime = mm;
			_iceCount = 5;
			_iceDelay = 0.3f;
			_startDelay = 0.25f;
		}
		else if(_myStats.star ==2)
		{

			mm.constant = 7;
			em.rateOverTime = mm;
			_iceCount = 7;
			_iceDelay = 0.25f;
			_startDelay = 0.18f;
		}
		else if(_myStats.star ==3)
		{

			mm.constant = 10;
			em.rateOverTime = mm;
			_iceCount = 9;
			_iceDelay = 0.2f;
			_startDelay = 0.1f;
		}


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

	/// <summary>
	/// Hides the storm and cast particles before pooling so a reused object starts with none of
	/// them showing.
	/// </summary>
	public void PushObj()
	{
		_goBlizzard.SetActive(false);
		_psMagicCircle.gameObject.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
