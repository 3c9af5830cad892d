/*
 * Drives a caster that, while it has an enemy in view, keeps its attack loop running and drops a
 * pooled poison field under that enemy. Attack spawns the field. UpdateFSM moves to the closing
 * animation once the field has gone inactive. Death, a pool push and knockback or stun hits all
 * end the active field through EndSkill.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class CharVoodooist : CharCharacter {

    //--- Public Methods ---

    //	Init
    //--------------------------------------------------
    public override void Init() {
        base.Init();
    }

    public override void EndSpine(TrackEntry trackEntry) {
    }
    
    //    스킬 종료
    //-------------------------------------------------------
    private void EndSkill() {
        // Only a field that is still active is told to end; a field already back in the pool is
        // left alone.
        if (_goPoison != null && _goPoison.activeSelf) {
            _goPoison.GetComponent<CharVoodooistPoison>().EndSkill();
        }
    }

    
    //	Tween Start Pos 가기전
    //--------------------------------------------------
    public override void PushObject()
    {
        EndSkill();
    }

    //	Death
    //--------------------------------------------------
    public override void Death()
    {
        EndSkill();
        base.Death();
    }

    //	CC
    //--------------------------------------------------
    public override void BeHitCC(CCData ccData)
    {
        // Other crowd-control types leave the field running.
        if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun)
        {
            EndSkill();
        }   
    }

    
    public override void SetAttack() {
        MGSound.instance.playEff("tws_sfx_orc_voodoo_attack_01");
        SetAnimation(eState.Attack2_start);

        // This only speeds the animation up. An animation of 1.2 s against an attack speed of 0.8
        // s gives timeScale 1.5, so the cast fits the interval; a slower attack plays at normal
        // speed.
        if (_aniAttackDuration != 0.0f && _aniAttackDuration > GetAttackSpeed()) {
            _myAnimation.timeScale = _aniAttackDuration / GetAttackSpeed();
        }
        else {
            _myAnimation.timeScale = 1.0f;
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f) {
        // Each call keeps the loop pose and spawns a new field at the current target; with no
        // target the closing animation plays. It returns 0 because the damage comes from the
        // field.
        if (_enemyCheckTarget != null) {
            SetAnimation(eState.Attack2_loop);
            OnPoisonSkill(_enemyCheckTarget._transform);
        }
        else {
            SetAnimation(eState.Attack2_end);
        }
        return 0;
    }

    //	U P D A T E   
    //--------------------------------------------------
    public override void UpdateFSM() {
        // Leaves the loop once the field is inactive, which happens when the field ends itself and
        // returns to the pool.
        if (_goPoison != null && _goPoison.activeSelf == false && _myState == eState.Attack2_loop) {
            SetAnimation(eState.Attack2_end, false);
        }
    }

    public void OnPoisonSkill(Transform targetPos) {
        _goPoison = MNObjectPool.Instance.PopFromPool("VoodooistPoison");
        _goPoison.transform.position = _enemyCheckTarget._transform.position;
        // Keeps the target's x and puts the field at a fixed height of -2.9.
        _goPoison.transform.position = new Vector2(_goPoison.transform.position.x, -2.9f);

        CharVoodooistPoison cs = _goPoison.GetComponent<CharVoodooistPoison>();
        cs._myStats.CopyData(_myStats);
        // All stats are copied first, then attack is scaled by SkPer1: attack 100 with SkPer1 0.4
        // gives the field 40.
        cs._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
        cs.SetTeamType(_teamType);
        cs.StartSkill();

    }

}
