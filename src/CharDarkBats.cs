/*
 * Runs a bat unit that locks onto one opposing unit. EnemyCheck keeps the current _chaseTarget
 * while it is in range; otherwise it takes the first matching opponent in range and locks on only
 * if it is a Unit. Attack hits the locked target alone, or, with no usable target, clears the lock
 * and hits up to attackMaxCount opponents. SetAttack adds a lunge tween toward the target and
 * back, and from star 3 Init configures an Immolation component that burns until Death turns it
 * off.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharDarkBats : CharCharacter
{
	/// <summary>
	/// Cleared on Init, when its hp drops to zero, and when it is out of range at attack time.
	/// </summary>
	public CharCharacter _chaseTarget;
	Vector3 initPos;

	[SerializeField] Immolation _immolation;
	private int _immolationMergeLevel = 3;
	private float _immoloationDelay = 1f;
	private eSummonPos _immolationTargetType = eSummonPos.All;
	public override void Init()
	{
		// The lock is cleared before base.Init so no target carries over from an earlier use.
		this._chaseTarget = null;
		base.Init(); 

		

        if (this._myStats.star >= this._immolationMergeLevel)
        {
            // Burn damage is a percentage of attack, floored: attack 200, Mg3AyV 30, LvAy2V 2 and
            // UserAbilLv2 5 give 200 × 40 × 0.01 = 80.
            this._immolation._burnDamage = this.GetImmolationDamage();
            this._immolation._burnRange = this._myStats.SkPer1;
            this._immolation._burnDelay = this._myStats.SkPer2;
            this._immolation._burnAttackPos = this._immolationTargetType;
            // SkPer3 is floored, so 2.9 allows 2 targets.
            this._immolation._targetMaxCount = Mathf.FloorToInt(this._myStats.SkPer3);
            this._immolation._owner = this;
            this._immolation.BurnOn = true;
        }
        else
        {
            this._immolation.BurnOn = false;
        }

		// The ability bonus LvAy1V × UserAbilLv1 is added to the current moveSpeed.
		this._myStats.moveSpeed = this._myStats.moveSpeed + this._myStats.LvAy1V * this._myStats.UserAbilLv1;

    }

    public override void UpdateFSM()
    {
        this.MoveDrectionCheck();
        base.UpdateFSM();
    }

    public override void MoveDrectionCheck()
    {
        if (this._chaseTarget != null)
        {
            // A dead target is dropped here, before facing is chosen.
            if (this._chaseTarget._myStats.hp <= 0) this._chaseTarget = null;
        }

        if (this._chaseTarget != null)
        {
            if (this._chaseTarget._transform.position.x < this._transform.position.x) this.SetDirection(-1);
            else this.SetDirection(1);
        }
        else
        {
            // With no target, enemy bats face left and all others face right.
            if (this._teamType == eTeamType.Enemy)
            {
                this.SetDirection(-1);
            }
            else
            {
                this.SetDirection(1);
            }            
        }
    }

	public override void Death()
	{
        this._immolation.BurnOn = false;
		// The bat drops to y -2.6 over 0.3 s as it dies.
		this._transform.DOMoveY(-2.6f, 0.3f);
		base.Death();
	}

    public override void SetAttack()
    {
        if (this._chaseTarget != null && this._chaseTarget._centerPos != null)
        {
            // The start position is saved on each attack so the lunge returns there: 0.25 s out to
            // the target centre, then 0.2 s back.
            this.initPos = this._transform.position;
            this._transform.DOMove(this._chaseTarget._centerPos.position, 0.25f)
                .OnComplete(() =>
                {
                    this._transform.DOMove(this.initPos, 0.2f);
                });
        }
        else if(this._enemyCheckTarget && this._enemyCheckTarget._centerPos != null)
        {
            this.initPos = this._transform.position;
            this._transform.DOMove(this._enemyCheckTarget._centerPos.position, 0.25f)
                .OnComplete(() =>
                {
                    this._transform.DOMove(this.initPos, 0.2f);
                });
        }
        // base.SetAttack runs whether or not a lunge was started.
        base.SetAttack();
    }

    public override bool EnemyCheck()
    {
        // A locked target that is still in range wins without a scan.
        if (this._chaseTarget != null && this.HitTest(this._chaseTarget, 0, true, eTeamType.None, false, this.IsMoving())) return true;

        bool isFind = false;
        List<CharCharacter> target = null;
        if (this._teamType == eTeamType.My)     target = MNBattle.instance._enemyList;
        else if (this._teamType == eTeamType.Enemy) target = MNBattle.instance._myList;

        for (int i = 0; i < target.Count; i++)
        {
            if (target[i]._myStats.type != eUnitType.Object)
            {
                if (this.HitTest(target[i], 0, true, eTeamType.None, false, this.IsMoving()))
                {
                    // && binds tighter than ||: ground targets always qualify, and flying ones
                    // qualify only when targetPos is All or Flying.
                    if (target[i]._myStats.summonPos == eSummonPos.Ground || target[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying))
                    {
                        if (target[i]._teamType != eTeamType.None)
                        {
                            isFind = true;
                            // The scan stops at the first valid opponent. Non-Unit types count as
                            // found but are never locked.
                            if (target[i]._myStats.type != eUnitType.Unit)
                            {
                                break;
                            }
                            else
                            {
                                this._chaseTarget = target[i];
                                break;
                            }
                        }
                    }
                }
            }
        }
        return isFind;
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        if (this._chaseTarget != null && this.HitTest(this._chaseTarget, 0, true))
        {
            MGSound.instance.playEff("tws_sfx_undead_bat_attack");
            // The locked target takes a single hit, and the method returns 0.
            this._chaseTarget.BeHit(this, ccData, addDamage, "");
        }
        else
        {
            this._chaseTarget = null;

            int cntAttack = 0;
            List<CharCharacter> target = null;
            if (this._teamType == eTeamType.My)
                target = MNBattle.instance._enemyList;
            else if (this._teamType == eTeamType.Enemy)
                target = MNBattle.instance._myList;
            for (int i = 0; i < target.Count; i++)
            {
                if (target[i]._myStats.type != eUnitType.Object)
                {
                    if (cntAttack >= this._myStats.attackMaxCount)
                    {
                        break;
                    }
                    else if (this.HitTest(target[i], 0, true))
                    {
                        if (target[i]._myStats.summonPos == eSummonPos.Ground || target[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying))
                        {
                            if (target[i]._teamType != eTeamType.None)
                            {
                                // A true result from BeHit is treated as removal from the list, so
                                // i steps back to check the unit that moved into slot i.
                                if (target[i].BeHit(this, ccData, addDamage, "")) i--;
                                cntAttack++;
                            }
                        }
                    }
                }
            }
            return cntAttack;
        }

        return 0;
    }

	private int GetImmolationDamage()
	{
		float attack = this._myStats.attack;
		return Mathf.FloorToInt( attack * (this._myStats.Mg3AyV + (this._myStats.LvAy2V * this._myStats.UserAbilLv2)) * 0.01f );
	}
}
