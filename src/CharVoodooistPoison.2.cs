/*
 * Runs a timed poison field that, once started, locks enemies inside its zone in place and damages
 * them on a fixed beat. StartSkill resets the per-use state and plays the opening animation. The
 * Spine complete callback then switches to the loop and, after the closing animation, calls
 * EndSkill. Each UpdateFSM refreshes the locks, attacks about every 0.95 s and starts the closing
 * animation shortly before the card-data lifetime. EndSkill releases every lock it added and
 * returns the object to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

using Spine;
using Spine.Unity;

public class CharVoodooistPoison : CharCharacter {

    public CharVoodooistPoison() {
        // The list is created once per instance and reused across pool cycles; StartSkill clears
        // it.
        _slowCharList = new List<CharCharacter>();
    }

    //--- Public Methods ---
    public override void Start() {
        base.Start();
        _fxAni.state.Complete += FxEndSpine;
    }

    public void FxEndSpine(TrackEntry trackEntry) {
        // Ignores callbacks that arrive while the object sits inactive in the pool.
        if (this.gameObject.activeSelf == false) {
            return;
        }

        if(trackEntry.Animation.Name == "Attack_end") {
            EndSkill();
        }else if (trackEntry.Animation.Name == "Attack_start") {
            _fxAni.state.SetAnimation(0, "Attack_loop", true);
        }
    }

    public void StartSkill() {
        // Card data is fetched on the first start and cached for later uses.
        if (_voodooistData == null) {
            _voodooistData = MNSpecData.instance.GetCardData(eCard.Voodooist);
        }

        // Every flag is reset here because a pooled object keeps its values from the previous use.
        _slowCharList.Clear();
        _stop = true;
        _attackCoolTime = 0f;
        _lifTime = 0f;
        _endSKill = false;
        _endSkillCheck = false;
        _fsmUpdate = true;
        _fxAni.state.SetAnimation(0, "Attack_start", false);
    }

    //	Tween Start Pos 가기전
    //--------------------------------------------------
    public override void PushObject() {
        EndSkill();
    }

    public override void UpdateFSM() {
        if (_fsmUpdate) {
            CheckSlow();

            _attackCoolTime += Time.deltaTime;
            if (_attackCoolTime >= 0.95f) {
                _attackCoolTime = 0f;
                Attack();
            }

            // The closing animation starts 20/60 s before the lifetime ends: with IptTime 5 it
            // begins once _lifTime reaches about 4.67 s. _endSKill keeps it from being restarted
            // every frame.
            if (_lifTime >= ( _voodooistData.IptTime - ( 20f / 60f ) ) && _endSKill == false) {
                _endSKill = true;
                _fxAni.state.SetAnimation(0, "Attack_end", false);
            }

            _lifTime += Time.deltaTime;
        }
    }

    
    void CheckSlow() {
        List<CharCharacter> targetList = null;

        if (_teamType == eTeamType.My) {
            targetList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy) {
            targetList = MNBattle.instance._myList;
        }

        for (int i = 0; i < targetList.Count; i++) {
            // Targets already locked are skipped, so each one gets only one MoveLock +1.
            if (_slowCharList.Contains(targetList[i])) {
                continue;
                
            }

            // Caps the number of locked targets at TgtCnt.
            if (_slowCharList.Count >= _voodooistData.TgtCnt) {
                break;
            }

            if (HitTest(targetList[i], _voodooistData.IptZone, true)) {
                // Ground units always qualify; flying units qualify only if this field's targetPos
                // is All or Flying.
                if (targetList[i]._myStats.summonPos == eSummonPos.Ground || (targetList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) {
                    _slowCharList.Add(targetList[i]);

                    if (targetList[i]._ccSkill != null) {
                        CCData ccData = new CCData();
                        ccData._type = eCCType.MoveLock;
                        ccData._value = 1f;
                        targetList[i]._ccSkill.AddCC(ccData);
                    }
                }
            }
        }

        for (int i = 0; i < _slowCharList.Count; i++) {
            // Targets that have left the zone get a MoveLock -1 to match the +1 they got on entry,
            // and are dropped. i is stepped back so the entry that slides into slot i is checked
            // too.
            if (HitTest(_slowCharList[i], _voodooistData.IptZone, true) == false) {
                if (_slowCharList[i]._ccSkill != null) {
                    CCData ccData = new CCData();
                    ccData._type = eCCType.MoveLock;
                    ccData._value = -1f;
                    _slowCharList[i]._ccSkill.AddCC(ccData);
                }

                _slowCharList.RemoveAt(i);
                i--;
            }
        }
    }
    
    public void EndSkill() {
        // Guards against a second call, such as a pool push after the closing animation already
        // ended the skill, which would otherwise release locks and push to the pool twice.
        if (_endSkillCheck) {
            return;
        }
        _endSkillCheck = true;
        _fsmUpdate = false;

        // i--, i++ leaves i at 0, so each pass releases and removes the first entry until the list
        // is empty.
        for (int i = 0; i < _slowCharList.Count; i--, i++) {
            if (_slowCharList[i]._ccSkill != null) {
                CCData ccData = new CCData();
                ccData._type = eCCType.MoveLock;
                ccData._value = -1f;
                _slowCharList[i]._ccSkill.AddCC(ccData);
            }
            _slowCharList.RemoveAt(i);            
        }

        MNObjectPool.Instance.PushToPool("VoodooistPoison", this.gameObject);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f) {
        List<CharCharacter> targetList = null;

        if (_teamType == eTeamType.My) {
            targetList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy) {
            targetList = MNBattle.instance._myList;
        }

        MGSound.instance.playEff("tws_sfx_orc_voodoo_attack_02");


        int hitCount = 0;
        for (int i = 0; i < targetList.Count; i++) {
            // Hits at most TgtCnt targets per beat, using the same zone and flying rule as the
            // lock pass.
            if (hitCount == _voodooistData.TgtCnt) {
                break;
            }

            if (HitTest(targetList[i], _voodooistData.IptZone, true)) {
                if (targetList[i]._myStats.summonPos == eSummonPos.Ground || (targetList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))) {
                    // When BeHit returns true, the next pass reads the same index again; the hit
                    // still counts toward the cap.
                    if (targetList[i].BeHit(this)) {
                        i--;
                    }

                    hitCount++;
                }
            }
        }

        return hitCount;
    }
}
