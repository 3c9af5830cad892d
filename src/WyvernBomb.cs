/*
 * Drops a bomb straight down by FLY_UNIT_POS_Y over IptTime, then explodes once on ground units
 * near it. Init sets the start and end points, a radius of half IptZone, a target cap, and a
 * critical-rate bonus. MoveProjectile moves the bomb each frame. When the fall completes, Attack
 * marks it exploded, plays the sound and effect, schedules its return to the pool after 0.5 s, and
 * applies damage through Bomb.
 */
using UnityEngine;
using DG.Tweening;

public class WyvernBomb : CharCharacter
{
    private int _addtiveTargetMergeLevel = 2;

    private float _pastTime;
    private Vector3 _finalPosition;
    private Vector3 _startPosition;
    /// <summary>
    /// Stops movement and a second explosion once Attack has run.
    /// </summary>
    private bool _exploded;

    private float _bombArea;
    private int _maximumTarget;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;

        _startPosition = transform.position;
        _finalPosition = transform.position;
        // The landing point is straight below the start, lower by FLY_UNIT_POS_Y.
        _finalPosition.y -= GlobalNew.FLY_UNIT_POS_Y;

        _pastTime = 0;
        _exploded = false;

        // Half of IptZone, e.g. 3 gives a radius of 1.5.
        _bombArea = _myStats.IptZone *0.5f;
        // From star 2, Mg2AyV is cut to an int and added, e.g. TgtCnt 2 and Mg2AyV 1.9 give a cap
        // of 3.
        _maximumTarget = _myStats.TgtCnt + GetAdditiveTargetCount();
        // Adds LvAy1V × UserAbilLv1, e.g. 0.5 × 4 = 2.
        _myStats.criticalRate += GetAdditiveCriticalRate();
    }

    public override void MoveProjectile()  
    {
        if(_exploded)
            return;

        _pastTime += Time.deltaTime;
        // Rate goes from 0 to 1 over IptTime; Lerp clamps it, so the bomb stays on the landing
        // point.
        float rate = _pastTime / _myStats.IptTime;

        Vector3 move = Vector3.Lerp(_startPosition, _finalPosition, rate);
        gameObject.transform.position = move;

        // Attack sets _exploded, so the next frame returns early and this runs once.
        if (1.0f <= rate)
        {
            Attack();
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        _exploded = true;
        PlayExplosionFX();
        ReservePushObject();
        Bomb();

        return 0;
    }
    
    private void PlayExplosionFX()
    {
        MGSound.instance.playEff("tws_sfx_orc_bomber_explosion");
        GameObject effectNode = MNObjectPool.Instance.PopFromPool("FX_Fire_Explosion", null);

        // Falls back to the bomb's own position when there is no center transform.
        if (_centerPos != null)
        {
            effectNode.transform.position = _centerPos.position;
        }
        else
        {
            effectNode.transform.position = gameObject.transform.position;
        }
    }

    private void ReservePushObject()
    {
        var seq = DOTween.Sequence();
        seq.InsertCallback(0.5f, () =>
        {
            MNObjectPool.Instance.PushToPool(_name, gameObject);
        });
    }

    /// <summary>
    /// Skips repeated requests for the same state; any state change plays the looping "Attack"
    /// animation.
    /// </summary>
    public override void SetAnimation(eState state, bool? loop = null)     //상속받는 캐릭터 마다 Attack Animation이 다르므로
    {
        if (_myState == state)
        {
            return;
        }

        _myState = state;

        _myAnimation.state.SetAnimation(0, "Attack", true);
    }

    private void Bomb()
    {
        int attackedTargetCount = 0;
        System.Collections.Generic.List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Stops at the cap; only ground units are hit, and a true result from BeHit steps the
            // index back so no unit is skipped.
            if(attackedTargetCount >= _maximumTarget)
            {
                break;
            }

            if (HitTest(list[i], _bombArea, true) == true)
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground)
                {
                    if (list[i].BeHit(this))
                    {
                        i--;
                    }
                    attackedTargetCount++;
                }
            }
        }
    }

    private int GetAdditiveTargetCount()
    {
        if(_myStats.star < _addtiveTargetMergeLevel)
        {
            return 0;
        }

        return (int)_myStats.Mg2AyV;
    }

    private float GetAdditiveCriticalRate()
    {
        return _myStats.LvAy1V * _myStats.UserAbilLv1;
    }

}
