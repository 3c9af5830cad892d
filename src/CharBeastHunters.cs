/*
 * A ranged unit that throws two axes per attack. From merge level 2, each SetAttack may roll a
 * fast burst. A successful roll doubles animation speed. DelayAfter then repeats short delays
 * until two attack cycles finish, and only after that hands control back to the base delay. Move
 * cancels any burst in progress. The burst flag and counter are shared between SetAttack,
 * DelayAfter and Move.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharBeastHunters : CharCharacter
{
    private int _fastAttackMergeLevel = 2;
    /// <summary>
    /// Init replaces this value with a percentage built from the merge and ability stats.
    /// </summary>
    private float _fastAttackProbability = 1000f;
    private bool _doingFastAttack = false;

    private int _fastAttackCount = 0;
    /// <summary>
    /// Number of DelayAfter calls a burst lasts before normal timing resumes.
    /// </summary>
    private int _faxAttackCountMax = 2;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        // Read as a percentage in SetAttack. For example, a value of 20 gives a 20% chance per
        // attack.
        _fastAttackProbability = _myStats.Mg2AyV + ( _myStats.LvAy1V * _myStats.UserAbilLv1 );
    }

    public override void SetAttack()
    {
        base.SetAttack();

        // A new roll only happens when no burst is running; during a burst each later attack keeps
        // the doubled speed instead.
        if( _myStats.star >= _fastAttackMergeLevel && _doingFastAttack == false )
        {
            // The float Range returns a value from 0 to 100, so a probability of 100 or more
            // always triggers.
            if( UnityEngine.Random.Range( 0f, 100f ) < _fastAttackProbability )
            {
                _doingFastAttack = true;
                _myAnimation.timeScale = 2f;
                SkillEffect( 0.25f );
            }
        }
        else
        {
            if( _doingFastAttack == true )
            {
                 _myAnimation.timeScale = 2f;
            }
        }
    }

    /// <summary>
    /// During a burst, the first call only restarts the after-delay state and the second ends the
    /// burst. For example, the count goes to 1, a repeat follows, then it reaches 2 and the burst
    /// resets.
    /// </summary>
    public override void DelayAfter()
    {
        if( _doingFastAttack == true )
        {
            _fastAttackCount++;
            if( _fastAttackCount >= _faxAttackCountMax )
            {
                // Speed, flag and counter are all reset before base.DelayAfter so the next
                // SetAttack can roll again.
                _myAnimation.timeScale = 1f;

                _doingFastAttack = false;
                _fastAttackCount = 0;
                base.DelayAfter();
            }
            else
            {
                // Sets the delay timer and replays the after-delay animation without calling the
                // base version.
                _delayTime = 10;
                SetAnimation( eState.DelayAfter );
            }
        }
        else
        {
            base.DelayAfter();
        }
    }

    public override int Attack( CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0 )
    {
        MGSound.instance.playEff( "tws_sfx_orc_hunter_attack" );
        // Two axes per attack, 0.1 seconds apart.
        MNUnitBehaviour.instance.ShootArcher( this, 2, 0.1f, "BeastHuntersAxe" );

        return 0;
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        // Same target rules as the archer's check: a provoking target is used alone, and flying
        // enemies within 2 units ahead or behind are skipped.
        if( _provTarget != null )
        {
            if( HitTest( _provTarget, 0, false, eTeamType.None, false, true ) )
            {
                if( _provTarget._myStats.summonPos == eSummonPos.Ground || _provTarget._myStats.summonPos == eSummonPos.Flying && ( _myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying ) )
                {
                    if( _provTarget._teamType != eTeamType.None )
                        return true;
                }
            }
        }
        else
        {
            bool result = false;
            // The list stays null unless the team is My or Enemy.
            List<CharCharacter> lstEnemy = null;

            if( _teamType == eTeamType.My )
            {
                lstEnemy = MNBattle.instance._enemyList;
            }
            else if( _teamType == eTeamType.Enemy )
            {
                lstEnemy = MNBattle.instance._myList;
            }

            for( int i = 0; i < lstEnemy.Count; ++i )
            {
                if( HitTest( lstEnemy[i], 0, false, eTeamType.None, false, IsMoving() ) )
                {
                    if( lstEnemy[i]._myStats.summonPos == eSummonPos.Ground || lstEnemy[i]._myStats.summonPos == eSummonPos.Flying && ( _myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying ) )
                    {
                        if( lstEnemy[i]._teamType != eTeamType.None )
                        {
                            float targetcharpos = lstEnemy[i]._centerPos != null ? lstEnemy[i]._centerPos.position.x : lstEnemy[i]._transform.position.x;

                            if( lstEnemy[i]._myStats.summonPos == eSummonPos.Flying && (
                                ( _teamType == eTeamType.My && targetcharpos < this._transform.position.x + 2.0f ) || ( _teamType == eTeamType.Enemy && targetcharpos > this._transform.position.x - 2.0f ) ) )
                            {
                            }
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        // Reached only when a provoking target fails the checks.
        return false;
    }

    public override void Move()
    {
        // Moving ends the burst so the next attack rolls fresh. The animation speed itself is not
        // changed here.
        if( _doingFastAttack == true )
        {
            _doingFastAttack = false;
            _fastAttackCount = 0;
        }

        base.Move();
    }
}
