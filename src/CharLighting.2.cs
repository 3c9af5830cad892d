/*
 * Lightning spell. OnCharSkill deals its single damage pass at once. It then shows one Spine bolt
 * per star level, 0.22 s apart with a camera shake each, and pools the object after 2 s. The pass
 * plays the thunder sound, then stuns and hits up to attackMaxCount opposing characters inside
 * IptZone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharLighting : CharSkill
{
    public CharLighting ()
	{
	}
	
	public void AttackDamage()
	{
		int i = 0;
		eTeamType _ActType = eTeamType.Enemy;

		MGSound.instance.playEff("tws_sfx_magic_lightning");
		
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
			// This spell caps hits with attackMaxCount instead of TgtCnt.
			if(i >= _myStats.attackMaxCount)
				break;
			
			if(_charList[count]._myStats.summonPos == eSummonPos.Ground || 
			   (_charList[count]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
			{	
				if(HitTest(_charList[count], _myStats.IptZone, true, _ActType))
				{	
					//스턴
					CCData cc = new CCData();
					cc._type = eCCType.Stun;
					cc._stunType = eStunType.Lightning;
					cc._time = _myStats.IptTime;
					// Stun duration and value are both IptTime.
					cc._value = _myStats.IptTime;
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
		AttackDamage();
		
		_stop = true;

		// For star 3 the bolts appear at 0, 0.22 and 0.44 s, so _spineList needs at least star
		// entries. Damage has already landed before any bolt shows.
		for(int i=0;i<_myStats.star;++i)
        {
            // delay is copied per iteration so each callback indexes its own bolt.
            int delay = i;
            Sequence tw = DOTween.Sequence();
            tw.InsertCallback(delay*0.22f,()=>{
                _spineList[delay].gameObject.SetActive(true);
                _spineList[delay].state.SetAnimation(0, _fxName, false);
                StartCoroutine(Util.NewEarthQuake(0.15f,0f,1f));
            });
        }
		Sequence tw2 = DOTween.Sequence();
		tw2.InsertCallback(2, 
				()=>{PushObj2 ();});
		
	}
	
	public void SkillCheck()
	{
		_psMagicCircle.gameObject.SetActive(true);
		
		_goMagicCircle.SetActive(false);
		
		_psMagicCircle.Play();
		
		StartCharSkill();
	}
	
	private void ActiveSpineList(bool active)
	{
		for(int i=0;i<_spineList.Length;++i)
        {
            _spineList[i].gameObject.SetActive(active);
        }
	}
	
	public override void Init ()
	{
        // Bolts are hidden before base.Init so a reused object starts with none visible; PushObj2
        // hides them again on the way back to the pool.
        ActiveSpineList(false);
        
		base.Init();
		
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
        
        ActiveSpineList(false);
        
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
	}
}
