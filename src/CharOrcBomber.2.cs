/*
 * An orc unit that explodes after it dies. Death takes it out of its team's list once, guarded by
 * _deathCnt, and plays the Death animation. When that animation ends, EndSpine switches to
 * Death_02_Boom at a speed set by IptTime. When Attack runs in that state, it scales up the unit's
 * stats and sprite before hitting opponents. DelayAfter then hides the object and finishes the
 * death through the base class. Init undoes the sprite changes the explosion made.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class CharOrcBomber : CharCharacter
{
    public override void Init()
    {
        base.Init();
        // These three values are the ones the explosion branch of Attack changes, so resetting
        // them here returns an exploded character to normal scale, speed and x offset.
        _myAnimation.transform.localScale = new Vector2(1, 1);
        _myAnimation.timeScale = 1; 
        _myAnimation.transform.localPosition = new Vector2(0, _myAnimation.transform.localPosition.y);
        // A zero count reopens the one-time guard in Death.
        _deathCnt = 0;
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_attack");

        string hitEffect = "FX_Blunt_Damage";

        // Explosion branch: the sprite moves 2 units toward the enemy side, +2 for team My and -2
        // otherwise.
        if (_myState == eState.Death_02_Boom)
        {
            if (_teamType == eTeamType.My)
            {
                _myAnimation.transform.localPosition = new Vector2(2, _myAnimation.transform.localPosition.y);
            }
            else
            {
                _myAnimation.transform.localPosition = new Vector2(-2, _myAnimation.transform.localPosition.y);
            }
            // The multiplier is written back into _myStats and truncated, e.g. attack 100 with
            // SkPer1 1.5 becomes 150; range and target limit come from the card data.
            _myStats.attack         = (int)(_myStats.attack * GetCardData().SkPer1);
            _myStats.attackRange    = GetCardData().IptZone;
            _myStats.attackMaxCount = GetCardData().TgtCnt;
            _myAnimation.transform.localScale = new Vector2(2, 2);
            _myAnimation.timeScale = 1;
            // A sorting order of 9999 draws the blast above other sprites, and the empty hit
            // effect drops the blunt effect from each hit.
            _spineMesh.sortingOrder = 9999;
            hitEffect = string.Empty;

            MGSound.instance.playEff("tws_sfx_orc_bomber_explosion");
        }

        // Targets hit by ProvokAttack count toward attackMaxCount before the list is scanned.
        int hitCount = ProvokAttack();
        List<CharCharacter> list = null;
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
            if (hitCount >= _myStats.attackMaxCount)
            {
                break;
            }

            if (HitTest(list[i]))
            {
                // Ground units are always valid targets; flying ones only when IptTgt is All or
                // Flying.
                if (list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
                {
                    if (list[i].BeHit(this, ccData, addDamage, hitEffect))
                    {
                        // A true result from BeHit is treated as the target having left the list,
                        // so stepping i back keeps the next unit from being skipped.
                        i--;
                    }
                    hitCount++;
                }
            }
        }

        return hitCount;
    }

    public override void Death()
    {
        // Under the _ccPig effect, the normal base death runs instead of the explosion.
        if (_ccPig != null)
        {
            base.Death();
            return;
        }

        if(_ccSkill != null)
        {
            _ccSkill.ExitCC();
        }

        // Later calls return here, so the list removal and death animation happen once.
        if (_deathCnt != 0)
            return;
        _deathCnt += 1;

        if (_teamType == eTeamType.Enemy)
        {
            // Leaving the team list stops others from targeting it while the death and boom
            // animations still play.
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (_teamType == eTeamType.My)
        {
            MNBattle.instance._myList.Remove(this);
        }

        SetAnimation(eState.Death);
    }

    public override void EndSpine(TrackEntry trackEntry)
    {
        // Only the end of the Death animation starts the explosion. Other tracks are ignored, and
        // base.EndSpine is not called.
        if(trackEntry.Animation.Name == eState.Death.ToString())
        {
            if(_goFxProvoke != null)
            {
                MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke); 
            }

            float speed = 1.2f;
            // Speed is 1.2 divided by IptTime, e.g. IptTime 0.6 gives a timeScale of 2.
            _myAnimation.timeScale = speed / GetCardData().IptTime;

            SetAnimation(eState.Death_02_Boom);
        }
    }

    public override void DelayAfter()
    {
        if (_myState == eState.Death_02_Boom)
        {
            _gameObject.SetActive(false);
            // The object is hidden before base.Death completes the removal.
            base.Death();
        }
        else
        {
            base.DelayAfter();
        }
    }
}
