/*
 * Drives a rider that, while moving, knocks back and stuns enemy units it runs into, then fights
 * with normal attacks. Init loads the stun count and skill multiplier from the card data. Move
 * spends that count on units within 60% of attack range. The first Attack sets the count to 0, so
 * no further stuns happen.
 */
using System.Collections.Generic;
using UnityEngine;

using Spine;
using Spine.Unity;

public class CharWolfrider : CharCharacter {
    public CharWolfrider() {
        _attackPer = 1.5f;
        _stunEnemyList = new List<CharCharacter>();
    }

    //--- Public Methods ---

    public override void Init() {
        base.Init();
        _stunEnemyList.Clear();
        _attackPer = GetCardData().SkPer1;
        _stunCnt = GetCardData().TgtCnt;
    }

    public override void Move() {
        // The scan runs only until the first unit is stunned. After that the list is non-empty and
        // Move goes straight to normal movement until Init clears it.
        if (_stunEnemyList.Count == 0 && _stunCnt != 0) {
            List<CharCharacter> targetList = null;

            if (_teamType == eTeamType.My) {
                targetList = MNBattle.instance._enemyList;
            }
            else if (_teamType == eTeamType.Enemy) {
                targetList = MNBattle.instance._myList;
            }

            if (_stunCnt > 0) {
                for (int i = 0; i < targetList.Count; i++) {
                    if (_stunCnt <= 0) {
                        break;
                    }

                    if (HitTest(targetList[i], GetAttackRange()*0.6f)) {
                        // Only units are stunned; other types are skipped.
                        if (targetList[i]._myStats.type != eUnitType.Unit) {
                            continue;
                        }

                        if (targetList[i]._ccSkill != null && !_stunEnemyList.Contains(targetList[i])) {
                            CCData ccData = new CCData();
                            ccData._type = eCCType.KnockBack;
                            ccData._time = 1.5f;
                            ccData._value = 1.5f;
                            targetList[i]._ccSkill.AddCC(ccData);

                            ccData = new CCData();
                            ccData._type = eCCType.Stun;
                            ccData._stunType = eStunType.Star;
                            ccData._time = GetCardData().IptTime;
                            targetList[i]._ccSkill.AddCC(ccData);

                            // The extra damage is attack times (SkPer1 - 1), so attack 100 with
                            // SkPer1 1.5 adds 50. When BeHit returns true the index is read again
                            // and the hit uses no stun charge.
                            if (targetList[i].BeHit(this, null, (int)( _myStats.attack * ( _myStats.SkPer1 - 1f ) ) , "FX_Take_Damage")) {
                                i--;
                            }
                            else {
                                _stunCnt--;
                                _stunEnemyList.Add(targetList[i]);
                            }
                            MGSound.instance.playEff("tws_sfx_orc_rider_attack_01");

                        }

                    }
                }
            }
        }

        base.Move();
    }


    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange= 0f) {
        // Ends the charge, so the rider stuns no more units after its first normal attack.
        _stunCnt = 0;

        MGSound.instance.playEff("tws_sfx_orc_rider_attack_02");
        return base.Attack(ccData, addDamage, "FX_Blunt_Damage");
    }
}    
