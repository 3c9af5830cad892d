/*
 * A support unit that heals a wounded ally in reach and attacks normally when there is none.
 * EnemyCheck scans its own team and stores the first qualifying ally in _healTarget and
 * _healCheck. SetAttack then plays Heal at a speed that fits SkPer2. Attack applies the heal, and
 * DelayAfter after a heal either chains another action or moves on.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharPriest : CharCharacter
{
    public override void Init()
    {
        base.Init();
        // A target left from an earlier life must not be healed.
        _healTarget = null;

        //Heal 애니메이션이 있으면 시간을 찾는다
        if (_myAnimation != null && _myAnimation.skeletonDataAsset != null && _myStats.type != eUnitType.Magic)
        {
            // The duration is read only when a Heal animation exists; otherwise _aniHealDuration
            // is not set here.
            if (_myAnimation.skeleton.Data.FindAnimation("Heal") != null)
            {
                _aniHealDuration = _myAnimation.skeleton.Data.FindAnimation("Heal").Duration;
            }
        }
    }

    public override bool EnemyCheck()
    {
        // Reset on every call so a stale result never triggers a heal.
        _healCheck = false;
        List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._myList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._enemyList;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (HitTest(list[i], _myStats.IptZone))
            {
                // Allies whose hp is not below _beforeHp are skipped as not wounded.
                if (list[i]._myStats.hp >= list[i]._beforeHp)
                {
                    continue;
                }
                if (list[i]._myStats.hp <= 0)
                {
                    continue;
                }
                // Because && binds before ||, a flying ally qualifies by targetPos alone, while a
                // ground ally must also be of type Unit.
                if (list[i]._myStats.type == eUnitType.Unit && list[i]._myStats.summonPos == eSummonPos.Ground || (list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    // The first match in list order wins.
                    _healTarget = list[i];
                    _healCheck = true;
                    break;
                }
            }
        }
        // Fall back to the base enemy check when no wounded ally was found in this check.
        if (!_healCheck)
        {
            return base.EnemyCheck();
        }

        return _healCheck;
    }

    public override void SetAttack()
    {
        EnemyCheck();
        if (_healCheck)
        {
            SetAnimation(eState.Heal, true);
            // timeScale is duration divided by SkPer2, e.g. 1.5 / 0.75 = 2, so the heal plays in
            // 0.75 seconds.
            float speed = _aniHealDuration / _myStats.SkPer2;
            _myAnimation.timeScale = speed;
        }
        else
        {
            base.SetAttack();
        }
    }

    public override void DelayAfter()
    {
        if (_myState == eState.Heal)
        {
            // Normal speed is restored before the next action.
            _myAnimation.timeScale = 1;
            // A fresh check either chains another heal or attack, or sends the unit back to Move.
            if (EnemyCheck())
            {
                SetAttack();
            }
            else
            {
                SetAnimation(eState.Move, true);                
            }
        }
        else
        {
            base.DelayAfter();
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        // If the target died after it was chosen, base.Attack runs with default arguments instead.
        if (_healTarget != null && _healCheck && _healTarget._myStats.hp > 0)
        {
            // The heal amount is attack times SkPer1, truncated, e.g. 40 × 1.5 = 60.
            _healTarget.BeHeal(this, (int)(_myStats.attack * _myStats.SkPer1));
            // Clearing the target forces a new EnemyCheck before the next heal.
            _healTarget = null;
        }
        else
        {
            return base.Attack();
        }
        return 1;
    }

}
