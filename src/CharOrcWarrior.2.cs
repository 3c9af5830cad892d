/*
 * Orc warrior that deals blunt melee hits and provokes nearby enemies. Each frame, while its state
 * machine runs, UpdateFSM first drops provoked targets that have left range, then provokes new
 * ones. A provoked target is tracked in _provTargetList and marked on its side through its
 * _provTarget field. Death stops this per-frame work before the base death runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CharOrcWarrior : CharCharacter
{
    public CharOrcWarrior()
    {
        this._provTargetList = new List<CharCharacter>();
    }

    /// <summary>
    /// Empties the provoked list on every reuse so targets from an earlier life are not carried
    /// over, and turns the provoke loop back on.
    /// </summary>
    public override void Init()
    {
        base.Init();

        this._provTargetList.Clear();
        this._updateFSM = true;

    }

    /// <summary>
    /// Ignores the passed effect, extra range and CC list: it plays the orc attack sound and always
    /// uses the blunt hit effect with no extra range.
    /// </summary>
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_attack", 1f, false);
        return base.Attack(ccData, addDamage, "FX_Blunt_Damage", null, 0.0f);
    }

    /// <summary>
    /// Release runs before acquire, so a target that walked out of range this frame is unmarked
    /// before new targets are counted.
    /// </summary>
    public override void UpdateFSM()
    {
        if (this._updateFSM)
        {
            this.ProvokDistanceCheck();
            this.Provok();
        }
    }

    public override void Death()
    {
        // Cleared first so no further provoke passes run once death starts.
        this._updateFSM = false;
        base.Death();
    }

    /// <summary>
    /// Provokes living opposing ground units, and flying ones only when this warrior's targetPos is
    /// All or Flying, within IptZone plus hitRange that are not already provoked. Units of type
    /// other than Unit, units whose targetPos is Object and units with team None are skipped.
    /// </summary>
    private void Provok()
    {
        List<CharCharacter> list = (List<CharCharacter>)null;
        if (this._teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (this._teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        if (list == null)
            return;

        // Counts only targets added in this pass, so TgtCnt limits how many are added per call,
        // not the size of _provTargetList.
        int num = 0;
        for (int index = 0; index < list.Count; ++index)
        {
            if (!this._provTargetList.Contains(list[index]) && list[index]._myStats.hp > 0 && this.GetCardData().TgtCnt > num && (this.HitTest(list[index], this.GetCardData().IptZone + this._myStats.hitRange, false, eTeamType.None, false) && list[index]._myStats.type == eUnitType.Unit && list[index]._myStats.targetPos != eSummonPos.Object) && (list[index]._myStats.summonPos == eSummonPos.Ground || list[index]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && list[index]._teamType != eTeamType.None)
            {
                this._provTargetList.Add(list[index]);
                // Marks the target so its own logic can see which unit provoked it.
                list[index]._provTarget = this;
                ++num;
            }
        }
    }

    /// <summary>
    /// Uses the same range as Provok, IptZone plus hitRange, so a target is held exactly as long as
    /// it would qualify to be taken.
    /// </summary>
    private void ProvokDistanceCheck()
    {
        for (int index = 0; index < this._provTargetList.Count; ++index)
        {
            if (!this.HitTest(this._provTargetList[index], this.GetCardData().IptZone + this._myStats.hitRange, false, eTeamType.None, false))
            {
                this._provTargetList[index]._provTarget = (CharCharacter)null;
                this._provTargetList.RemoveAt(index);
                // Stepping back keeps the element that shifted into this slot from being skipped.
                --index;
            }
        }
    }
}
