/*
 * Moves a thrown stone along a curved path from _startTarget to a ground point under its target,
 * turning it as it goes. On each MoveProjectile call it either lands, returning itself to the pool
 * and spawning a star-based impact effect, or takes one step along the arc. During a step it
 * damages at most one new opposing unit. Its total hits are capped by the Catapult card's
 * attackMaxCount, and _beHitTargetList keeps any unit from being hit twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// --------------------------------------------------
public class CharCatapuItStone : CharCharacter {
	
	/// --------------------------------------------------
	public CharCatapuItStone () {
		_rotateValue = 300f;
		_gravityValue = 1.5f;
		_beHitTargetList = new List<CharCharacter>();
	}
	
	/// --------------------------------------------------
	public override void	Init () {
		base.Init();
		if (_teamType == eTeamType.Enemy) {
			// Enemy stones mirror horizontally by forcing a negative x scale, and the other teams
			// get a positive one.
			_transform.localScale =  new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
		} else {
			_transform.localScale =  new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
		}
		
		// Star 1 selects sprite index 0, so star must be at least 1.
		_sprStone.sprite = _sprStoneList[_myStats.star - 1];
		_attackCnt = 0;
		_beHitTargetList.Clear ();
		
		// Without a live, active target the stone goes straight back to the pool, and _targetPos
		// keeps its previous value.
		if(_csCharTarget == null || _csCharTarget._transform == null || _csCharTarget.gameObject.activeSelf == false){
			MNObjectPool.Instance.PushToPool(_name, gameObject);
		} else {
			// The landing point takes the target's x at launch and a fixed ground height of -2.9.
			_targetPos = new Vector2(_csCharTarget._transform.position.x, -2.9f);
		}
	}
	
	/// --------------------------------------------------
	void	MoveStone () {
		// Arrival means being within 0.1 units of the landing point, and the stone's position is
		// still valid for placing the effect after the push.
		if(0.1f > Math.Abs(Vector2.Distance(_transform.position, _targetPos))) {
			MNObjectPool.Instance.PushToPool(_name, gameObject);
			
			// For example, star 2 pops "FX_Catapult02".
			GameObject goHitEffect = MNObjectPool.Instance.PopFromPool("FX_Catapult0"+_myStats.star);
			Transform tsHitEffect = goHitEffect.transform;
			tsHitEffect.position = _transform.position;
		} else {
			
			_curTime += Time.deltaTime;
			Vector3		centerTarget = (_startTarget.position + _targetPos) * 0.5f;
			// Lowering the midpoint by _gravityValue gives Slerp an off-line centre, so the path
			// bends. For example, a start at (0,0) and a target at (10,-2.9) put the centre at
			// (5,-2.95).
			centerTarget -= new Vector3(0, _gravityValue, 0);
			
			Vector3		startRelCenter = _startTarget.position - centerTarget;
			Vector3		endRelCenter = _targetPos - centerTarget;
			
			// GetMoveSpeed acts as seconds per unit of distance here, so a distance of 10 with
			// speed 0.1 lands after 1 second. Vector3.Slerp clamps the fraction at 1.
			float		fracComplete = _curTime / (Vector2.Distance(_startTarget.position, _targetPos) * GetMoveSpeed());
			Vector3		centerPos = Vector3.Slerp (startRelCenter, endRelCenter, fracComplete) + centerTarget;
			
			Quaternion rotation;
			if(_curTime > 0.01f) {
				// Dividing by timeScale keeps the tilt independent of game speed, and the fallback
				// of 1 avoids a division by zero while the game is paused.
				float time = (Time.timeScale != 0) ? Time.timeScale : 1;
				float moveDegree = -((centerPos.y - _transform.position.y) * (_rotateValue / time));
				if(_teamType != eTeamType.Enemy) moveDegree = ((centerPos.y - _transform.position.y) * (_rotateValue / time));
				// Large tilt changes are damped to 75%.
				if(Math.Abs(_transform.rotation.z - moveDegree) > 20) moveDegree = moveDegree * 0.75f;
				
				rotation = Quaternion.Euler(0, 0, moveDegree);
			} else {
				// For the first 0.01 s the per-frame height change is not yet meaningful, so a
				// fixed 10-degree tilt is used.
				rotation = Quaternion.Euler(0, 0, 10);
			}
			
			_transform.SetPositionAndRotation(centerPos, rotation);
			
			eTeamType enumType = eTeamType.Enemy;
			List<CharCharacter> listCharTarget = null;
			if(_teamType == eTeamType.My) {
				listCharTarget = MNBattle.instance._enemyList;
			} else if(_teamType == eTeamType.Enemy) {
				enumType = eTeamType.My;
				listCharTarget = MNBattle.instance._myList;
			}
			
			for(int i=0; i<listCharTarget.Count; i++){
				if(_attackCnt >= MNSpecData.instance.GetCardData(eCard.Catapult).attackMaxCount) return;
				
				if(_beHitTargetList.Contains(listCharTarget[i]) == false) {
					if(HitTest(listCharTarget[i], 0, true, enumType)) {
						if((listCharTarget[i]._myStats.summonPos == eSummonPos.Ground) || (listCharTarget[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) {
							_beHitTargetList.Add(listCharTarget[i]);
							if(listCharTarget[i].BeHit(this)) i--;
							_attackCnt++;							
							MGSound.instance.playEff("tws_sfx_orc_catapult_attack_02", 1);
							// The break limits the stone to one new unit per frame.
							break;
						}
					}
				}
			}
		}
	}
	
    /// --------------------------------------------------
    public override void MoveProjectile () {
        MoveStone();
    }
	
	/// --------------------------------------------------
	public override int Attack (CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
		// Damage is delegated to the shared arrow attack.
		return MNUnitBehaviour.instance.AttackArrow(this);
	}

    /// --------------------------------------------------
}
