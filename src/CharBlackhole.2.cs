/*
 * Runs a pulsing area skill against the opposing team for a limited time. UpdateFSM drives
 * everything once the skill starts: it calls AttackDamage about once per second, prunes _hitList
 * through HitEnemyCheck every frame, and calls PushObj2 once _totalTime reaches IptTime. Units in
 * _hitList receive a BlackHole CC with value 1 on their first pulse, and PopBlackHole later sends
 * each of them a matching value -1 CC. Init must run before use, because it clears the list left
 * over from the previous pooled use.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// --------------------------------------------------
public class CharBlackhole : CharSkill {
	
	/// --------------------------------------------------
	public CharBlackhole () {
		_hitList = new List<CharCharacter> ();
	}
	
	/// --------------------------------------------------
	public void	AttackDamage () {
		// Counts units in range this pulse, including ones whose BeHit returned true, so it caps
		// damage separately from the _hitList size.
		int attackCnt = 0;
		eTeamType enumType = eTeamType.Enemy;
		List<CharCharacter> listChar = null;
		// Picks the opposing list and the team passed to HitTest; a team other than My or Enemy
		// leaves listChar null.
		if(_teamType == eTeamType.My) {
			listChar = MNBattle.instance._enemyList;
		} else if(_teamType == eTeamType.Enemy) {
			listChar = MNBattle.instance._myList;
			enumType = eTeamType.My;
		}
		
		for(int attack=0; attack < listChar.Count; attack++){		
			// At most TgtCnt units are damaged per pulse.
			if(attackCnt >= _myStats.TgtCnt)continue;
			if(listChar[attack]._myStats.type != eUnitType.Unit)continue;
			
			// Ground units are always eligible, while flying units are eligible only when IptTgt
			// is All or Flying.
			if((listChar[attack]._myStats.summonPos == eSummonPos.Ground) || (listChar[attack]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying))) {
				if(HitTest(listChar[attack], _myStats.IptZone, true, enumType)){
					// A true result steps the index back, so the element now at this index is
					// examined next.
					if(listChar[attack].BeHit(this)){attack--;}
					else{
						// A unit joins _hitList at most once, and the list never grows past
						// TgtCnt, so later pulses damage it without adding another pull.
						if(!_hitList.Contains(listChar[attack]) && _hitList.Count < _myStats.TgtCnt) {
							_hitList.Add(listChar[attack]);
							if(listChar[attack]._ccSkill != null) {
								CCData ccData = new CCData();
								ccData._type = eCCType.BlackHole;
								ccData._value = 1;
								// The pull CC carries the hole's current world position, value 1
								// and a one-second duration.
								ccData._vec3Value = new Vector3(_tsHole.position.x, _tsHole.position.y, _tsHole.position.z);
								ccData._time = 1f;
								listChar[attack]._ccSkill.AddCC(ccData);
							}
						}
					}
					
					attackCnt++;
				}		
			}
			
		}	
	}

    /// --------------------------------------------------
    public void HitEnemyCheck () {
		// Drops held units that have left the zone, died or been deactivated, and steps i back
		// after RemoveAt so the element shifted into slot i is not skipped.
		for (int i = 0; i < _hitList.Count; i++) {
			int idx = i;
			bool releaseBlackhole = false;
			if(!HitTest(_hitList[i], _myStats.IptZone, true)) {
				releaseBlackhole = true;
			} else if(_hitList[i]._myState == eState.Death) {
				releaseBlackhole = true;
			} else if(_hitList[i].gameObject.activeSelf == false) {
				releaseBlackhole = true;
			}
			
			if(releaseBlackhole) {
				_hitList.RemoveAt (i);
				i -= 1;
			}
		}
    }

	/// --------------------------------------------------
	public void	OnSkill () {
		// Swaps the idle magic-circle object for the playing particle system before the skill
		// logic starts.
		_psMagicCircle.gameObject.SetActive(true);
		_goMagicCircle.SetActive(false);
		_psMagicCircle.Play ();
		
		StartCharSkill ();
    }
	
    /// --------------------------------------------------
	public override void OnCharSkill () {
        MGSound.instance.playEff("tws_sfx_magic_blackhole", 1f, false);
		_totalTime = 0;
		// Starting at 1 makes the first UpdateFSM frame fire a pulse at once, for example at about
		// 0, 1 and 2 seconds when IptTime is 3.
		_skillCurTime = 1;
		_updateSkill = true;

		_goParticle.SetActive(true);
	}
	
	/// --------------------------------------------------
	public override void UpdateFSM () {
		if(_updateSkill == false) return;
		_skillCurTime += Time.deltaTime;
		_totalTime += Time.deltaTime;
		
		if(1 <= _skillCurTime){
			AttackDamage();
			_skillCurTime = 0;
		}

		// PushObj2 runs before HitEnemyCheck in the same frame, so the final prune happens after
		// the held units have already been sent their release.
		if(_totalTime >= _myStats.IptTime) {
			_updateSkill = false;
			PushObj2();
		}
		
		HitEnemyCheck();
	}
	
	/// --------------------------------------------------
	public override void Init () {
		base.Init ();
		_hitList.Clear();
		_updateSkill = false;
		_goParticle.SetActive(false);
		_psMagicCircle.gameObject.SetActive(false);		
		// OnSkill comes last so the visuals it enables are not hidden again by the resets above.
		OnSkill();
	}
	
	/// --------------------------------------------------
	void OnEnable() {
		_updateSkill = false;
		// Shows the idle circle whenever the object is activated, and OnSkill hides it again.
		_goMagicCircle.SetActive(true);
		_goParticle.SetActive(false);
	}

	/// --------------------------------------------------
	void OnDisable() {
		_updateSkill = false;
		_goParticle.SetActive(false);
		_psMagicCircle.gameObject.SetActive(false);
	}
    
    /// --------------------------------------------------
	public void	PushObj2 () {
		_updateSkill = false;
        // Releases every held unit before the object goes back to the pool.
        PopBlackHole();
        _goParticle.SetActive(false);
		_psMagicCircle.gameObject.SetActive(false);
		MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }
	
	/// --------------------------------------------------
	public void PopBlackHole() {
		for(int i=0; i < _hitList.Count; i++) {
			// The closure keeps its own copy, unit, because i equals Count and the list may be
			// cleared by the time the 0.25 s tween completes.
			int idx = i;
			CharCharacter unit = _hitList[i];
			// Each unit is tweened back to its starting height over 0.25 seconds, and only then is
			// it given the value -1 BlackHole CC.
			_hitList[i]._transform.DOMoveY(_hitList[i]._initPos.y, 0.25f).OnComplete(delegate(){
				if(unit._ccSkill != null) {
					CCData ccData = new CCData();
					ccData._type = eCCType.BlackHole;
					ccData._value = -1;
					unit._ccSkill.AddCC(ccData);
				}
			});
			
		}
	}
}
