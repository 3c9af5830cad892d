/*
 * Paladin whose skill raises the defence multiplier of nearby allies and shows a blessing effect
 * on them. Init gives the paladin its own multiplier and aura; each frame, while buff is set,
 * UpdateFSM blesses allies that came into range and then unblesses those that left. Blessed allies
 * are tracked in _blessCharList, which Death empties so every effect goes back to the pool and
 * every multiplier returns to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CharPaladin : CharCharacter
{
    public CharPaladin()
    {
        this._blessCharList = new List<CharCharacter>();
    }

    public override void Init()
    {
        this.buff = true;
        base.Init();

        this._blessCharList.Clear();
        // Multiplier grows by SkPer1 percent per star: SkPer1 10 at 3 stars gives 1 + 10 * 0.01 *
        // 3 = 1.3.
        this._myStatsPer._defencePer = 1f + this._myStats.SkPer1 * 0.01f * this._myStats.star;
        this._goBless = MNObjectPool.Instance.PopFromPool("FX_Paladin_skill", (string)null);
        // Parented to the root to zero its local position, then moved under _centerPos; SetParent
        // keeps world position by default, so the effect stays at the root's origin while
        // following _centerPos.
        this._goBless.transform.SetParent(this._transform);
        this._goBless.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this._goBless.transform.SetParent(this._centerPos);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        GameObject gameObject1 = MNObjectPool.Instance.PopFromPool("FX_Paladin_damage", (string)null);

        Transform transform = gameObject1.transform;
        transform.localScale = (Vector3)new Vector2(1f, 1f);
        // Damage effect is placed 3 units ahead in the facing direction, since _direction is
        // multiplied in as a sign.
        transform.position = (Vector3)new Vector2(this._transform.position.x + (float)this._direction * 3f, this._transform.position.y);
        // Short screen shake on every swing.
        this.StartCoroutine(Util.NewEarthQuake(0.2f, 0.0f, 0.5f));
        MGSound.instance.playEff("tws_sfx_human_paladin_attack", 1f, false);
        return base.Attack(ccData, addDamage, "FX_Blunt_Damage", null, 0.0f);
    }

    /// <summary>
    /// Blesses same-team units, other than this paladin, within IptZone. An ally already showing an
    /// active _goBless is skipped, which keeps one ally from being added again each frame; flyers
    /// qualify only when IptTgt is All or Flying.
    /// </summary>
    public void OnSkillBless()
    {
        List<CharCharacter> list = (List<CharCharacter>)null;
        if (this._teamType == eTeamType.My)
        {
            list = MNBattle.instance._myList;
        }
        else if (this._teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._enemyList;
        }

        for (int index = 0; index < list.Count; ++index)
        {
            if (!((UnityEngine.Object)list[index] == this) && list[index]._myStats.type == eUnitType.Unit && ((UnityEngine.Object)list[index]._goBless == null || !list[index]._goBless.activeSelf) && this.HitTest(list[index], this._myStats.IptZone, true, eTeamType.None, false) && (list[index]._myStats.summonPos == eSummonPos.Ground || list[index]._myStats.summonPos == eSummonPos.Flying && (this._myStats.IptTgt == eSummonPos.All || this._myStats.IptTgt == eSummonPos.Flying)))
            {
                this._blessCharList.Add(list[index]);
                // Same formula as the paladin's own multiplier in Init, so allies get an equal
                // boost.
                list[index]._myStatsPer._defencePer = 1f + this._myStats.SkPer1 * 0.01f * this._myStats.star;
                this.OnBlessEffect(list[index]);
            }
        }
    }

    private void OnBlessEffect(CharCharacter target)
    {
        // Same reparenting as in Init, but scaled to the target's _centerPos x scale so the effect
        // matches the unit's size.
        target._goBless = MNObjectPool.Instance.PopFromPool("FX_Paladin_skill2", (string)null);
        target._goBless.transform.SetParent(target._transform);
        target._goBless.transform.localScale = new Vector3(target._centerPos.localScale.x, target._centerPos.localScale.x, target._centerPos.localScale.x);
        target._goBless.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        target._goBless.transform.SetParent(target._centerPos);
    }

    /// <summary>
    /// Removes allies that left IptZone: returns their effect to the pool and resets their
    /// multiplier to 1.
    /// </summary>
    private void OffSkillBless()
    {
        for (int index = 0; index < this._blessCharList.Count; ++index)
        {
            if (!this.HitTest(this._blessCharList[index], this._myStats.IptZone, true, eTeamType.None, false) && (UnityEngine.Object)this._blessCharList[index]._goBless != (UnityEngine.Object)null)
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", this._blessCharList[index]._goBless, (string)null);
                this._blessCharList[index]._goBless = (GameObject)null;
                this._blessCharList[index]._myStatsPer._defencePer = 1f;
                this._blessCharList.RemoveAt(index);
                // Stepping back keeps the next ally from being skipped after RemoveAt.
                --index;
            }
        }
    }

    public override void Death()
    {
        if ((UnityEngine.Object)this._goBless != (UnityEngine.Object)null)
        {
            MNObjectPool.Instance.PushToPool("FX_Paladin_skill", this._goBless, (string)null);
        }
        // Cleared first so UpdateFSM stops blessing once death starts.
        this.buff = false;
        for (int index = 0; index < this._blessCharList.Count; ++index)
        {
            if ((UnityEngine.Object)this._blessCharList[index]._goBless != (UnityEngine.Object)null)
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", this._blessCharList[index]._goBless, (string)null);
                this._blessCharList[index]._goBless = (GameObject)null;
                this._blessCharList[index]._myStatsPer._defencePer = 1f;
                this._blessCharList.RemoveAt(index);
                --index;
            }
        }
        base.Death();
    }

    /// <summary>
    /// Bless runs before release each frame, so an ally on the edge of range is added and checked
    /// in the same frame.
    /// </summary>
    public override void UpdateFSM()
    {
        if (!this.buff)
            return;
        this.OnSkillBless();
        this.OffSkillBless();
    }
}
