/*
 * Fire rain spell. Init centres the effect horizontally, sets the particle rate, hit count and hit
 * spacing from the star level, and starts the skill. OnCharSkill schedules the damage passes on
 * DOTween. UpdateFSM runs its own lifetime clock, hiding the particles after _lifeParticleTime and
 * pooling after _lifeTime. Each pass hits up to TgtCnt opposing characters inside IptZone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharRainofFire : CharSkill
{
    public CharRainofFire ()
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
					// Stepping back after a true BeHit rereads the same slot so no entry is
					// skipped if the list shrank.
					if(_charList[count].BeHit(this) == true)
						count--;
					
					i++;
				}
			}
		}
	}
	
	public override void UpdateFSM ()
	{
		// The clock is zeroed in Init, not in OnCharSkill, so both limits count from spawn.
		_lifeCurTime += Time.deltaTime;
		if(_lifeCurTime >= _lifeParticleTime)
			_goParticle.SetActive(false);
		
		if(_lifeCurTime >= _lifeTime)
			PushObj2();
	}
	
	public override void OnCharSkill ()
	{
		
		_goParticle.SetActive(true);
		
		MGSound.instance.playEff("tws_sfx_magic_rainfire_01");
		
		for(int i=0;i<_fireCount;++i)
		{
			// idx starts at 1, so the first hit lands one delay after the cast. Star 1 hits at
			// 0.3, 0.6 ... 1.5 s; star 3 at 0.15 ... 1.35 s.
			int idx = i+1;
			Sequence tw = DOTween.Sequence();
			tw.InsertCallback(idx*_fireDelay, ()=>{AttackDamage();MGSound.instance.playEff("tws_sfx_magic_rainfire_02");});
		}
	}
	
	public override void Init ()
	{
		base.Init();
		
		_lifeCurTime = 0;
		// Only x is reset to 0; the spawn y is kept.
		_transform.position = new Vector2(0, _transform.position.y);
		
		// The curve is a copy and must be assigned back to take effect. A star outside 1 to 3
		// keeps the previous rate, count and delay.
		ParticleSystem.EmissionModule em = _psMain.emission;
		ParticleSystem.MinMaxCurve mm = em.rateOverTime;
		if(_myStats.star ==1)
		{
			mm.constant = 17;
			em.rateOverTime = mm;
			_fireCount = 5;
			_fireDelay = 0.3f;
		}
		else if(_myStats.star ==2)
		{
			mm.constant = 25;
			em.rateOverTime = mm;
			_fireCount = 7;
			_fireDelay = 0.2f; 
		}
		else if(_myStats.star ==3)
		{
			mm.constant = 34;
			em.rateOverTime = mm;
			_fireCount = 9;
			_fireDelay = 0.15f;
		}
		
		StartCharSkill();
	}
	
	void OnDisable()
	{
		_goParticle.SetActive(false);
	}

	public void PushObj2()
	{
		_goParticle.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
