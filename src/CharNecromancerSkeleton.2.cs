/*
 * Implements a summoned skeleton that plays a start animation, then moves and attacks. On death it
 * explodes for three times its attack, using the Necromancer card's IptZone range and TgtCnt cap.
 * UpdateFSM only watches for health at or below zero and routes into Death.
 */
using DG.Tweening;
using UnityEngine;

public class CharNecromancerSkeleton : CharCharacter
{
    public CharNecromancerSkeleton()
    {
    }

    public override void Init()
    {
        // _updateStart stays false during Init, so UpdateFSM cannot trigger Death mid-setup.
        this._updateStart = false;
        this._stop = false;
        base.Init();
        if (this._necData == null)
            this._necData = MNSpecData.instance.GetCardData(eCard.Necromancer);
        this.SetAnimation(eState.start, false);
        this._goStartEff.SetActive(false);
        if (this._startEffect)
        {
            // Kills any pending hide from an earlier spawn before scheduling a new one.
            DOTween.Kill((object) this);
            this._goStartEff.SetActive(true);
            DOTween.Sequence().InsertCallback(2f, (TweenCallback) (() => this._goStartEff.SetActive(false))).SetId<Sequence>((object) this);
        }
        this._updateStart = true;
        this._myStats.targetPos = eSummonPos.Ground;
    }

    public override void EndSpine(Spine.TrackEntry trackEntry)
    {
        if (!(trackEntry.Animation.Name == "start"))
            return;
        this.SetAnimation(eState.Move, true);
    }

    public override void SetAttack()
    {
        base.SetAttack();
        MGSound.instance.playEff("tws_sfx_undead_skeleton_attack");
    }

    public override void Death()
    {
        // Cleared first so UpdateFSM does not call Death again.
        this._updateStart = false;
        var gameObject = MNObjectPool.Instance.PopFromPool("FX_Poison");
        var transform = gameObject.transform;
        transform.position = this._centerPos.position;
        this.DeathBoom();
        base.Death();
    }

    private void DeathBoom()
    {
        DOTween.Kill((object) this);
        this._myStats.attackRange = this._necData.IptZone;
        this._myStats.attackMaxCount = this._necData.TgtCnt;
        // For example, attack 50 becomes 150 for the burst.
        this._myStats.attack = this._myStats.attack * 3;
        base.Attack(null, 0, string.Empty, null, 0.0f);
    }

    public override void UpdateFSM()
    {
        if (!this._updateStart || this._myStats.hp > 0 || (this._myState == eState.Death || !this._gameObject.activeSelf))
            return;
        this.Death();
    }
}
