/*
 * A rogue that gains attack speed from two stars and dashes at exactly three stars. On each Move
 * tick at three stars, it switches to a faster run while an opposing unit is within IptZone. It
 * returns to the card's base move speed when none remains or when it starts attacking.
 */
using UnityEngine;

public class CharRogue : CharCharacter
{
    private bool _isRush = false;

    /// <summary>
    /// Star thresholds for the attack-speed bonus and the dash.
    /// </summary>
    private int mergeLvAtkSpeedUp = 2;
    private int mergeLvDash = 3;
    private int dashSpeedValue = 5;
    public override void Init()
    {
        // Cleared before base.Init so a reused rogue starts out walking.
        _isRush = false;
        base.Init();
        if (_myStats.star >= mergeLvAtkSpeedUp)
        {
            // Added on top of whatever base.Init has set.
            _myStatsPer._attackSpeed += _myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1;
        }
    }

    /*달리기*/
    public override void Move()
    {
        // EnemyRushCheck is false unless the rogue is at exactly three stars, so this never
        // triggers otherwise.
        if (!_isRush && EnemyRushCheck())
        {
            SetAnimation(eState.Move2, true);
            _isRush = true;
            // The bonus is added once per rush.
            _myStats.moveSpeed += _myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2;
            SkillEffect(0.25f);
            SetDashEffect(true);
        }

        if (_isRush && !EnemyRushCheck())
        {
            OffRush();
        }

        base.Move();
    }

    void OffRush()
    {
        if (_isRush)
        {
            _isRush = false;
            var defaultStat = MNSpecData.instance.GetCardData(eCard.Rogue);
            // Restores the card's base speed instead of subtracting the bonus, so any other move
            // speed change is also dropped.
            _myStats.moveSpeed = defaultStat.moveSpeed;
            SetAnimation(eState.Move, true);
            SetDashEffect(false);
        }
    }

    public override void SetAttack()
    {
        // Ends the rush before attacking, so the attack never runs at dash speed.
        OffRush();
        base.SetAttack();
    }

    public override int Attack(CCData ccData = null,
                               int addDamage = 0,
                               string hitEffectName = "",
                               CCData[] ccDataList = null,
                               float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_human_rogue_attack", 1.0f);
        return base.Attack();
    }

    public bool EnemyRushCheck()
    {
        bool returnBool = false;

        System.Collections.Generic.List<CharCharacter> targets = null;

        if (_teamType == eTeamType.My)
            targets = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            targets = MNBattle.instance._myList;

        // Exactly three stars. Any other star count never dashes.
        if (_myStats.star == mergeLvDash)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                // There is no hp or unit-type filter here, so any opposing entry in range can
                // trigger the dash.
                if (HitTest(targets[i], _myStats.IptZone))
                {
                    if (targets[i]._myStats.summonPos == eSummonPos.Ground ||
                        (targets[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (targets[i]._teamType != eTeamType.None)
                        {
                            returnBool = true;
                            break;
                        }
                    }
                }
            }
        }

        return returnBool;
    }
}
