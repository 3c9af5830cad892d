/*
 * Runs a projectile that flies straight at its target and, after each hit, may jump to another
 * opposing unit within the GriffinRider card's IptZone. Attack damages the current target, then
 * picks the first opposing unit not yet in _chainTargetList and within that range. It retargets
 * there with reduced damage and triple speed, or returns itself to the pool if no unit is found or
 * the limit is reached.
 */
using System.Collections.Generic;
using UnityEngine;

/// --------------------------------------------------
public class CharGriffinHammer : CharCharacter {
	
	/// --------------------------------------------------
	public CharGriffinHammer () {
		_rotateValue = 300f;
		_gravityValue = 1.5f;
        _chainTargetList = new List<CharCharacter>();
	}

    /// --------------------------------------------------
	public override void Init () {
		base.Init ();
        
        // Clears the tripled speed left over from a previous chain before the object is reused.
        _myStats.moveSpeed = _baseMoveSpeed;
        _chainTargetList.Clear();
        _heroCard = MNSpecData.instance.GetCardData(eCard.GriffinRider);
		if(_teamType == eTeamType.Enemy) {
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
		} else {
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
		}
        
        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);
	}
	
    /// --------------------------------------------------
    public override void MoveProjectile () {
        MNUnitBehaviour.instance.MoveProjectileStraight(this, _rotateValue, false, false);
    }
	
	/// --------------------------------------------------
	public override int Attack (CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0) {
		if(HitTest(_csCharTarget)){
            MGSound.instance.playEff ("tws_sfx_human_griffon_attack", 1f, false);
			_csCharTarget.BeHit(this, null, 0, "FX_GriffinRider_Damage");
            // Each hop adds two entries: the target struck here and the next target chosen below.
            // With TgtCnt 3, units A, B and C are struck, the count reaches 5, and the hammer is
            // pooled.
            _chainTargetList.Add(_csCharTarget);
            if(_chainTargetList.Count <= _heroCard.TgtCnt){
                List<CharCharacter> listTargetChar = null;
                if(_teamType == eTeamType.My) {
                    listTargetChar = MNBattle.instance._enemyList;
                } else if(_teamType == eTeamType.Enemy) {
                    listTargetChar = MNBattle.instance._myList;
                }
                CharCharacter nextTarget = null;
                for(int i=0; i<listTargetChar.Count; i++) {
                    // Units whose team is None are never chosen.
                    if(listTargetChar[i]._teamType == eTeamType.None)continue;
                    if(!_chainTargetList.Contains(listTargetChar[i]) && HitTest(listTargetChar[i], _heroCard.IptZone, true)) {
                        nextTarget = listTargetChar[i];
                        break;
                    }
                }
                if(nextTarget != null) {
                    _csCharTarget = nextTarget;
                    _chainTargetList.Add(nextTarget);
                    _curTime = 0;
                    // The divisor grows with the list length. With attack 100 and SkPer2 10, the
                    // first hop gives 100/1.2 = 83 and the second gives 83/1.4 = 59.
                    _myStats.attack = (int)(_myStats.attack / (1 + _chainTargetList.Count * (_heroCard.SkPer2 *.01f)));
                    _myStats.moveSpeed = _baseMoveSpeed * 3;
                    _endTarget = nextTarget._centerPos;
                    _startTarget = _transform;
                    // Returning 1 signals that the hammer is still in flight toward the new
                    // target.
                    return 1;
                }
                MNObjectPool.Instance.PushToPool("GriffinHammer", _gameObject);
            }else{
                MNObjectPool.Instance.PushToPool("GriffinHammer", _gameObject);
            }
		}		
		
		// Also reached when HitTest fails, and in that case the hammer is not pooled.
		return 0;
	}
}
