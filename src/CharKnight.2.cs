/*
 * Implements a charging knight. After the MoveStart animation it moves with an extra speed bonus,
 * and the first foe it touches triggers a MoveAttack2 strike that knocks back and damages up to
 * TgtCnt units. _moveSpeedValue carries the charge: nonzero means charging, and Attack, a
 * knockback or stun hit, or ResetSpeed sets it to zero. After that, Move falls back to base.Move
 * and Attack to the base attack with "FX_Knight_Damage". MoveAttack2 doubles the animation speed
 * and calls Attack, and EndSpine moves the knight to Delay when that animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharKnight : CharCharacter
{
    /// <summary>
    /// Defaults that Init replaces with card data.
    /// </summary>
    public CharKnight()
    {
        this._firstAttackCnt = 2;
        this._firstDamagePer = 1.5f;
    }

    public override void Init()
    {
        base.Init();
        // TgtCnt caps charge hits, SkPer1 is the added charge speed and SkPer2 the charge damage
        // factor.
        this._firstAttackCnt = this.GetCardData().TgtCnt;
        this._moveStartDelay = 0.0f;
        this._moveSpeedValue = this.GetCardData().SkPer1;
        this._firstDamagePer = this.GetCardData().SkPer2;
        var animation = this._myAnimation.skeleton.Data.FindAnimation("MoveStart");
        if (animation != null)
        {
            this._myAnimation.timeScale = 1f;
            // The wait before moving is the MoveStart length minus 0.2; a 1.0 s clip gives 0.8 s.
            // If the clip is missing, _moveStartMaxDelay keeps its prior value.
            this._moveStartMaxDelay = animation.Duration - 0.2f;
        }
        this.SetAnimation(eState.MoveStart, true);
    }

    public override void BeHitCC(CCData ccData)
    {
        // Only knockback and stun end the charge. Other CC types are ignored here, and the base
        // handler is not called.
        if (ccData._type != eCCType.KnockBack && ccData._type != eCCType.Stun)
            return;
        this.ResetSpeed();
    }

    public void ResetSpeed()
    {
        this._moveSpeedValue = 0.0f;
    }

    public override void MoveAttack2()
    {
        if ((Object)this._myAnimation != (Object)null)
            this._myAnimation.timeScale = 2f;
        this.Attack(null, 0, string.Empty, null, 0.0f);
    }

    public override void EndSpine(Spine.TrackEntry trackEntry)
    {
        if (this._myState == eState.Death)
            return;
            
        if (trackEntry.Animation.Name == eState.MoveAttack2.ToString())
            this.SetAnimation(eState.Delay, true);
    }

    public override void Move()
    {
        this._moveStartDelay += Time.deltaTime;
        // Holds still until the MoveStart wait has passed; the timer keeps adding up across
        // frames.
        if ((double) this._moveStartMaxDelay > (double) this._moveStartDelay)
            return;

        // MoveAttack2 and Delay keep their animation. Otherwise Move plays when not charging, and
        // MoveAttack with its sound starts once when a charge begins, since a running MoveAttack
        // is not restarted.
        if (this._myState != eState.MoveAttack2 && this._myState != eState.Delay)
        {
            if ((double) this._moveSpeedValue == 0.0)
            {
                this.SetAnimation(eState.Move, true);
            }
            else if ((double) this._moveSpeedValue != 0.0 && this._myState != eState.MoveAttack)
            {
                this.SetAnimation(eState.MoveAttack, true);
                MGSound.instance.playEff("tws_sfx_human_knight_attack_01");
            }
        }

        this._myAnimation.timeScale = 1f;
        // Charge speed is added on top of GetMoveSpeed along the facing direction.
        this._transform.position = new Vector3(this._transform.position.x +
            (this.GetMoveSpeed() + _moveSpeedValue) * this._direction * Time.deltaTime,
            this._transform.position.y, this._transform.position.z);

        // While charging, the first foe that passes the hit, layer and team checks switches to the
        // non-looping MoveAttack2, and the scan stops there.
        if ((double) this._moveSpeedValue != 0.0)
        {
            List<CharCharacter> charCharacterList = null;
            if (this._teamType == eTeamType.My)
                charCharacterList = MNBattle.instance._enemyList;
            else if (this._teamType == eTeamType.Enemy)
                charCharacterList = MNBattle.instance._myList;
                
            for (var i = 0; i < charCharacterList.Count; ++i)
            {
                if (this.HitTest((CharEntity) charCharacterList[i], 0.0f, false, eTeamType.None, false))
                {
                    if (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))
                    {
                        if (charCharacterList[i]._teamType != eTeamType.None)
                        {
                            this.SetAnimation(eState.MoveAttack2, false);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            base.Move();
        }
    }

    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_human_knight_attack_02");
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // A MoveAttack2 strike after the charge is spent deals nothing, so the knockback strike
        // lands only once per charge.
        if (this._myState == eState.MoveAttack2 && (double) this._moveSpeedValue == 0.0)
            return 0;
            
        if ((double) this._moveSpeedValue != 0.0)
        {
            var num1 = 0;
            var ccData1 = new CCData();
            if ((double) this._moveSpeedValue != 0.0)
            {
                ccData1._type = eCCType.KnockBack;
                ccData1._time = 2f;
                // Knockback lasts 2 s with SkPer3 as its value.
                ccData1._value = this.GetCardData().SkPer3;
                // Extra damage is attack x (SkPer2 - 1); e.g. 200 with 1.5 gives 100.
                num1 = (int) ((double) this._myStats.attack * ((double) this._firstDamagePer - 1.0));
            }
            // The charge is used up before any target is hit, so later Attack calls take the plain
            // path.
            this._moveSpeedValue = 0.0f;
            
            // Hits from ProvokAttack count toward the TgtCnt cap. For example, TgtCnt 2 with one
            // provoke hit leaves room for one more list target.
            var num2 = this.ProvokAttack();
            List<CharCharacter> charCharacterList = null;
            if (this._teamType == eTeamType.My)
                charCharacterList = MNBattle.instance._enemyList;
            else if (this._teamType == eTeamType.Enemy)
                charCharacterList = MNBattle.instance._myList;
                
            for (var i = 0; i < charCharacterList.Count; ++i)
            {
                if (num2 >= this._firstAttackCnt)
                    break;
                    
                if (this.HitTest((CharEntity) charCharacterList[i], 0.0f, false, eTeamType.None, false))
                {
                    if (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))
                    {
                        if (charCharacterList[i]._teamType != eTeamType.None)
                        {
                            if ((double) ccData1._time != 0.0 && (Object)charCharacterList[i]._ccSkill != (Object)null)
                                charCharacterList[i]._ccSkill.AddCC(ccData1, false);
                            // Each target gets the knockback if it has a CC component, plus
                            // addDamage and the charge bonus. A true BeHit result re-reads slot i,
                            // and the hit still counts.
                            if (charCharacterList[i].BeHit((CharEntity) this, ccData, addDamage + num1, "FX_Take_Damage"))
                                --i;
                            ++num2;
                        }
                    }
                }
            }
        }
        else
        {
            base.Attack(ccData, addDamage, "FX_Knight_Damage", null, 0.0f);
        }
        return 0;
    }
}
