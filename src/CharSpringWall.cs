/*
 * Turns the wooden wall into a spring that knocks back nearby enemies on a loop. When the cooldown
 * bar calls EnemyCheck and an enemy is found, the Attack_Start animation plays. Its Spine event
 * fires the knockback attack. When that clip completes, Attack_End plays slowed down while a new
 * 4-second cooldown runs, and the wall then returns to Idle.
 */
using MovementEffects;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharSpringWall : CharWoodenWall
{
    [SerializeField]
    private SkeletonAnimation _springAni = null;
    private float _coolTimeSpring;
    private CCData _cc;
    public override void Init()
    {
        base.Init();
        // The CC is built only once per instance and kept across pooled reuse, so a later change
        // to SkPer1 does not reach an existing wall.
        if(_cc == null)
        {
            _cc = new CCData();
            _cc._type = eCCType.KnockBack;
            _cc._value = _myStats.SkPer1;
            if (_cc._value == 0.0f)
                _cc._value = 3.0f;
            // A SkPer1 of 0 falls back to 3, giving a knockback value of 3 lasting 1.5 seconds.
            _cc._time = _cc._value * 0.5f;
        }
        this._coolTimeSpring = 4.0f;
        CreateCoolTimeBar();
        if (this._coolTimeBar != null)
        {
            this._coolTimeBar.StartCoolTime(this._coolTimeSpring,true, EnemyCheck);
            // ForceReady is called right after the cooldown starts, so the first check does not
            // wait the full 4 seconds.
            this._coolTimeBar.ForceReady(true);
        }
    }
    public override void Start()
    {
        // base.Start is not called, so this sets its own destroy effect name in place of the
        // wooden one.
        _springAni.state.Complete += SpringEndSpine;
        _springAni.state.Event += SpringEvent;
        _destroyFxName = "FX_Spring_Destroy";
    }
    private void SpringEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if(e.Data.Name.Equals("Attack_Start"))
        {
            MGSound.instance.playEff("tws_sfx_ingame_springwall", 1, false, -1);
            Attack(_cc);
        }
    }
    private void SpringEndSpine(Spine.TrackEntry trackEntry)
    {
        if(trackEntry.Animation.Name == "Attack_Start")
        {
            this._springAni.state.SetAnimation(0, "Attack_End", false);
            // 0.333 / 4 ≈ 0.083 speed, so a 0.333-second clip would stretch over the whole
            // 4-second cooldown.
            this._springAni.timeScale = (0.333f / this._coolTimeSpring);
            if(null != this._coolTimeBar)
            {
                this._coolTimeBar.StartCoolTime(this._coolTimeSpring,true, EnemyCheck);
            }
        }
        if(trackEntry.Animation.Name == "Attack_End")
        {
            this._springAni.timeScale = 1.0f;
            this._springAni.state.SetAnimation(0, "Idle", false);
            this.SetAnimation(eState.Idle);
        }
    }
    public override bool EnemyCheck()
    {
        if(base.EnemyCheck())
        {
            this._springAni.timeScale = 1.0f;
            SetAttack();
            return true;
        }
        else
        {
            return false;
        }
    }
    public override void SetAttack()
    {
        this.SetAnimation(eState.Attack);
        this._springAni.state.SetAnimation(0, "Attack_Start", false);
    }
    public override void DelayAfterSkill()
    {
        
    }
    /// <summary>
    /// Tints the sprite and jitters _body within a 0.3-unit sphere for vibeCnt frames. It then
    /// restores the position and colour captured at the start.
    /// </summary>
    IEnumerator <float> Viberate(int vibeCnt)
    {
        Vector3 originalPos = this._body.position;
        var originalColor = _baseSprite.color;
        _baseSprite.color = new Color(1.0f, 0.4862745f, 0.57254905f, 1.0f);
        for (int i = 0; i < vibeCnt; ++i)
        {
            this._body.position = originalPos + (UnityEngine.Random.insideUnitSphere * 0.3f);
            yield return Timing.WaitForOneFrame;
        }
        this._body.position = originalPos;
        _baseSprite.color = originalColor;
    }
}
