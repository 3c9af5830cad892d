/*
 * Rogue that rushes toward enemies: while walking it speeds up to SkPer1 whenever an enemy is
 * within IptZone. The normal speed from card data comes back once none is in range or when it
 * starts attacking.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharRogue : CharCharacter
{
    public CharRogue()
    {
    }

    public override void Init()
    {
        // Cleared before base init so a reused rogue starts at normal speed.
        this._isRush = false;
        base.Init();
    }

    public override void Move()
    {
        this.SetAnimation(eState.Move2, true);
        // Both checks run in one Move call, so rush can start and stop in the same frame.
        if (!this._isRush && this.EnemyRushCheck())
        {
            this._isRush = true;
            this._myStats.moveSpeed = this._myStats.SkPer1;
        }
        if (this._isRush && !this.EnemyRushCheck())
        {
            this.OffRush();
        }
        base.Move();
    }

    /// <summary>
    /// Guarded by _isRush, so calling it twice or outside a rush does not touch moveSpeed.
    /// </summary>
    private void OffRush()
    {
        if (!this._isRush)
        {
            return;
        }
        this._isRush = false;
        // Restores the speed from the Rogue card data, not a saved value.
        this._myStats.moveSpeed = MNSpecData.instance.GetCardData(eCard.Rogue).moveSpeed;
    }

    public override void SetAttack()
    {
        this.OffRush();
        base.SetAttack();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        MGSound.instance.playEff("tws_sfx_human_rogue_attack", 1f, false);
        // Passed arguments are dropped; the base attack always gets defaults.
        return base.Attack(null, 0, string.Empty, null, 0f);
    }

    /// <summary>
    /// Returns true at the first opposing unit within IptZone that the rogue may target: ground
    /// units always, flyers only when targetPos is All or Flying, never units with team None.
    /// </summary>
    public bool EnemyRushCheck()
    {
        bool result = false;
        List<CharCharacter> list = null;
        if (this._teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (this._teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (this.HitTest(list[i], this._myStats.IptZone, false, eTeamType.None, false))
            {
                if ((list[i]._myStats.summonPos == eSummonPos.Ground || list[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && list[i]._teamType != eTeamType.None)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
}
