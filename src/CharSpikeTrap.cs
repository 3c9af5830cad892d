/*
 * Runs a spike trap that strikes units of the side opposite _teamTypeTemp that come within reach.
 * Init takes the trap out of its side's list and makes it teamless. UpdateFSM counts time and,
 * from Idle or Delay, starts the Attack2 clip once the attack interval has passed and EnemyCheck
 * finds someone. Damage is tied to Spine events: Attack_Start calls Attack, AniEnd_Attack restarts
 * the cooldown, and completion of Attack2 returns the trap to Idle. Both damage entry points
 * return false.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using System;
using Spine.Unity;

public class CharSpikeTrap : CharCharacter
{
    [SerializeField]
    private SkeletonAnimation _spikeAni;

    private float _origianlAtkSpeed;
    #region override

    public override void Init()
    {
        base.Init();

        if (_teamTypeTemp == eTeamType.Enemy)
        {
            // Removing the trap from its side's list and setting team None hides it from that
            // list, while _teamTypeTemp still picks which list it strikes.
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (_teamTypeTemp == eTeamType.My)
        {
            MNBattle.instance._myList.Remove(this);
        }

        _teamType = eTeamType.None;

        _stop = true;

        // Length of the Attack2 clip, used by SetAttack to speed the clip up when it is longer
        // than the attack interval.
        _aniAttackDuration = _spikeAni.skeleton.Data.FindAnimation(eState.Attack2.ToString()).Duration;
        // The attack interval is read once here and reused by UpdateFSM and SetAttack.
        _origianlAtkSpeed = GetAttackSpeed();

        _spikeAni.state.SetAnimation(0, "Idle", false);
        SetAnimation(eState.Idle);

        _hpBar.ShowHpBar(false);
    }

    public override void Start()
    {
        _spikeAni.state.Event += SpikeEvent;
        _spikeAni.state.Complete += SpikeEndSpine;
    }

    void SpikeEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // Damage lands on the clip's Attack_Start event, not when the clip begins.
        if (e.Data.Name.Equals("Attack_Start"))
        {
            Attack();
        }
        else if (e.Data.Name.Equals("AniEnd_Attack"))
        {
            Delay();
        }
    }

    public override void Delay()
    {
        // Restarts the cooldown from zero, so the next strike waits a full interval counted from
        // the AniEnd_Attack event.
        _delayTime = 0;
        SetAnimation(eState.Delay);
    }



    void SpikeEndSpine(Spine.TrackEntry trackEntry)
    {
        // When Attack2 finishes, the trap returns to Idle, where UpdateFSM can start the next
        // strike.
        if (trackEntry.Animation.Name == "Attack2")
        {
            _spikeAni.state.SetAnimation(0, "Idle", false);
            SetAnimation(eState.Idle);
        }
    }

    public override void UpdateFSM()
    {
        _delayTime += Time.deltaTime;

        // _delayTime grows in every state, but a strike starts only from Idle or Delay, so a
        // running Attack2 is not restarted.
        if (_myState == eState.Idle || _myState == eState.Delay)
        {
            if (_delayTime > _origianlAtkSpeed && EnemyCheck() == true)
            {
                SetAttack();
            }
        }
    }

    public override bool EnemyCheck()
    {
        List<CharCharacter> myList = null;

        if (_teamTypeTemp == eTeamType.My)
        {
            myList = MNBattle.instance._enemyList;
        }
        else if (_teamTypeTemp == eTeamType.Enemy)
        {
            myList = MNBattle.instance._myList;
        }

        for (int i = 0; i < myList.Count; i++)
        {
            if (myList[i]._myStats.summonPos == eSummonPos.Ground
                || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
            {
                if (HitTest(myList[i], 1.7f, true, eTeamType.None, false, false) == true)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void SetAttack()
    {
        _spikeAni.state.SetAnimation(0, "Attack2", false);
        SetAnimation(eState.Attack2);

        // With a 2-second clip and a 1-second interval, timeScale becomes 2, so the clip finishes
        // in 1 second. A 0.8-second clip, or one with no length, plays at normal speed.
        if (_aniAttackDuration != 0 && _aniAttackDuration > _origianlAtkSpeed)
        {
            _spikeAni.timeScale = _aniAttackDuration / _origianlAtkSpeed;
        }
        else
        {
            _spikeAni.timeScale = 1;
        }

    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        int attackCount = 0;//일정 횟수만 가하기 위해서

        List<CharCharacter> myList = null;

        if (_teamTypeTemp == eTeamType.My)
        {
            myList = MNBattle.instance._enemyList;
        }
        else if (_teamTypeTemp == eTeamType.Enemy)
        {
            myList = MNBattle.instance._myList;
        }

        for (int i = 0; i < myList.Count; i++)
        {
            // attackMaxCount caps hits per strike. With a cap of 2 and three units in reach, the
            // first two in list order are hit; a cap of 0 hits nobody.
            if (attackCount >= _myStats.attackMaxCount)
            {
                break;
            }

            if (HitTest(myList[i], 1.7f, true, eTeamType.None, false, false) == true)
            {
                if (myList[i]._myStats.summonPos == eSummonPos.Ground
                    || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    // Units whose team is None are skipped and do not count toward the cap.
                    if (myList[i]._teamType != eTeamType.None)
                    {
                        myList[i].BeHit(this);
                        attackCount++;
                    }
                }
            }
        }

        // The sound plays even when nothing was hit.
        MGSound.instance.playEff("tws_sfx_ingame_trap", 1, false, -1);

        return attackCount;
    }

    /// <summary>
    /// The trap ignores all incoming damage and always reports no hit.
    /// </summary>
    public override bool HitDamage(int damage, bool critical, Color txtColor = default(Color), bool photonEvent = false)
    {
        return false;
    }

    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        return false;
    }
    #endregion //override
}
