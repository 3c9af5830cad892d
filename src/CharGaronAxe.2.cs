/*
 * Runs a projectile that slides horizontally toward the opposing base and is pooled once it passes
 * 6 units beyond that base's x. Each frame, UpdateFSM moves it and then calls AttackDamage. That
 * call strikes opposing units in range that were not already hit, until _hitCharList reaches
 * TgtCnt. Init stores the starting attack and a minimum, and every successful hit recomputes
 * _myStats.attack from those two values, so later targets take less damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharGaronAxe : CharCharacter {
	/// --------------------------------------------------
	public CharGaronAxe (){
		_hitCharList = new List<CharCharacter>();
	}
	
    /// --------------------------------------------------
    public void	AttackDamage () {
		// Returns early once the per-throw target cap is reached.
		if(_hitCharList.Count >= _myStats.TgtCnt) return;
		
		int hitCnt = 0;
		eTeamType enumType = eTeamType.Enemy;
        List<CharCharacter> listChar = null;
        if(_teamType == eTeamType.My) {
            listChar = MNBattle.instance._enemyList;
        } else if(_teamType == eTeamType.Enemy) {
            listChar = MNBattle.instance._myList;
            enumType = eTeamType.My;
        }
		for(int attack=0; attack < listChar.Count; attack++){		
			if(_hitCharList.Count >= _myStats.TgtCnt)break;	
			if(_hitCharList.Contains(listChar[attack]))continue;
			
				if((listChar[attack]._myStats.summonPos == eSummonPos.Ground) || (listChar[attack]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying))) {
					// The hit zone is widened by 1.5 beyond IptZone.
					if(HitTest(listChar[attack], (_myStats.IptZone + 1.5f), true, enumType)){
						if(listChar[attack]._ccSkill != null) {
							CCData ccData = new CCData();
							ccData._type = eCCType.KnockBack;
							// The knockback lasts half the summon range, in the units of that
							// value. The CC, the sound and the shake are all applied before BeHit.
							ccData._time = _garonData.summonRange * .5f;
							ccData._value = _garonData.summonRange;
							listChar[attack]._ccSkill.AddCC(ccData);
						}
						
						MGSound.instance.playEff("tws_sfx_orc_captain_skill_03", 1);
						StartCoroutine(Util.NewEarthQuake());
						// A true result steps the index back and does not record the unit, so the
						// element now at this index is checked next.
						if(listChar[attack].BeHit(this)){attack--;}
						else{
							_hitCharList.Add(listChar[attack]);
							// Damage falls linearly with hit count. For example, with a starting
							// attack of 100 and SkPer2 of 20, it is 80 after one hit and 60 after
							// two.
							_myStats.attack = (int)(_beforDamage * (1 - (_garonData.SkPer2 * 0.01f) * _hitCharList.Count));
							// With SkPer4 of 30 the floor is 30, so a formula result of 0 after
							// five hits becomes 30.
							if (_minDamage > _myStats.attack) _myStats.attack = _minDamage;
						}
						hitCnt++;						
					}		
				}
			
		}	
    }
	
	/// --------------------------------------------------
	void MoveTornado() {
		_transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
		
		CharCharacter tgtChar = MNBattle.instance._enemyBaseChar;
		// The end point is 6 units past the opposing base, measured in that team's direction of
		// travel.
		float tgtPosX = tgtChar._transform.position.x + 6;
		if(_teamType == eTeamType.Enemy) {
			tgtChar = MNBattle.instance._myBaseChar;
			tgtPosX = tgtChar._transform.position.x - 6;
		}
		
		if(_teamType == eTeamType.Enemy) {
			if(_transform.position.x <= tgtPosX) {
				PushObj();
				return;
			} 
		} else {
			if(_transform.position.x >= tgtPosX) {
				PushObj();
				return;
			} 
		}
		
		// Only runs on frames when the projectile was not pooled.
		AttackDamage();
	}
	
    /// --------------------------------------------------
    public override void UpdateFSM () {
        MoveTornado();
    }
	
    /// --------------------------------------------------
	public override void Init () {
		_hitCharList.Clear ();
		// Card data must be loaded before use further down.
		_garonData = MNSpecData.instance.GetCardData(eCard.Garon);
		
		base.Init ();
		// Set after base.Init so the type reset there does not override it.
		_myStats.type = eUnitType.Magic;
        // Starts a looping sound that PushObj fades out.
        MGSound.instance.PlaySingleEff("tws_sfx_orc_captain_skill_02", 1f, true);
		_minDamage = (int)(_myStats.attack * (_garonData.SkPer4 * .01f));
		_beforDamage = _myStats.attack;
        if (_teamType == eTeamType.My)
        {
			_transform.localScale = new Vector3(1, 1, 1);
        } else {
			_transform.localScale = new Vector3(-1, 1, 1);
        }        
	}

    /// --------------------------------------------------
    public void PushObj(){
		MGSound.instance.FadeOutSingleEff();
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
}
