/*
 * Meteor spell. SkillCheck resets the fireballs to _startPos11 and hides every fire and explosion
 * object. OnCharSkill then launches one fireball per star level, 0.1 s apart, toward _endPos11.
 * Each fireball swaps to its explosion animation on arrival. Only the first one shakes the camera,
 * runs the damage pass and schedules pooling. The pass hits up to TgtCnt opposing characters,
 * giving HitTest a zone of 0 instead of IptZone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharMeteor : CharSkill
{
    public CharMeteor ()
	{
	}
	
	public void AttackDamage()
	{
        
		//타겟 숫자만큼만 때린다.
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
				//메테오는 사거리 무시하고 전체 항상 때림
				if(HitTest(_charList[count], 0, true, _ActType))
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
	
	public override void OnCharSkill ()
	{
        for(int i=0;i<_myStats.star;++i)
        {
            int idx = i;
            Sequence tw = DOTween.Sequence();
            // Fireball idx starts at idx * 0.1 s and flies for 0.38 + idx * 0.1 s, so it lands at
            // 0.38 + idx * 0.2 s: 0.38, 0.58 and 0.78 s for star 3.
            tw.InsertCallback(idx*0.1f,()=>{
                MGSound.instance.playEff("tws_sfx_magic_meteor_01");
                
                _goFireList[idx].SetActive(true);
                
                Sequence tw2 = DOTween.Sequence();
                tw2.Append(_goFireList[idx].transform.DOMove(_endPos11.position, 0.38f + idx * 0.1f).SetEase(Ease.Linear)).OnComplete(()=>{
                    MGSound.instance.playEff("tws_sfx_magic_meteor_02");
                    
                    _goFireList[idx].SetActive(false);
                    
                    _goBoomList[idx].SetActive(true);
                    
                    _spineBoomList[idx].state.SetAnimation(0, "Boom", false);
                    
                    // Only the first impact deals damage, so the damage pass runs once whatever
                    // the star level. Pooling follows 1.3 s later, at 1.68 s; for star 3 the last
                    // impact at 0.78 s lands before that.
                    if(idx == 0)
                    {
                        StartCoroutine(Util.NewEarthQuake(0.5f, 0f, 1f));
                        
                        AttackDamage();
                        
                        Sequence tw3 = DOTween.Sequence();
                        tw3.InsertCallback(1.3f, ()=>{PushObj2();});
                    }
                });
            });
        }
	}
	
	public void ActShoot()
	{
		_psMagicCircle.Play();
		
		StartCharSkill();
	}

	public void SkillCheck()
	{
		_psMagicCircle.gameObject.SetActive(true);
		
		_goMagicCircle.SetActive(false);
		
		// The previous cast left the fireballs at _endPos11, so they are moved back before the
		// shot.
		FireResetPos();
		OffObj();
		ActShoot();
	}
	
	public override void Init ()
	{
		// The animation object is hidden when present, leaving only the spell visuals.
		if(_myAnimation != null)
			_myAnimation.gameObject.SetActive(false);
		
		base.Init();
		
		SkillCheck();
	}
	
	private void FireResetPos()
	{
		for(int i=0;i<_goFireList.Length;++i)
		{
			_goFireList[i].transform.position = _startPos11.position;
		}
	}
	
	private void OffObj()
	{
		for(int i=0;i<_goBoomList.Length;++i)
		{
			_goBoomList[i].SetActive(false);
		}
		
		for(int i=0;i<_goFireList.Length;++i)
		{
			_goFireList[i].SetActive(false);
		}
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
		OffObj();
		_psMagicCircle.gameObject.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
