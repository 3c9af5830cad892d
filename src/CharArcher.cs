/*
 * A ranged unit that picks targets within reach and fires pooled arrows. EnemyCheck decides
 * whether an attack may start: it uses the provoking target if one is set, otherwise it scans the
 * opposing team's list. Attack then fires one arrow through the shared unit behaviour. At merge
 * level 3 a roll can instead trigger MultiShoot, which aims at the first valid target and then at
 * nearby enemies. CreateArrow copies this unit's combat stats onto each pooled arrow.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharArcher : CharCharacter
{
    [Header( "------------패시브 스킬 발동시 화살 개수------------" )]
    public int       _arrowCnt;
    [Header( "------------패시브 스킬 발동시 화살 텀 딜레이------------" )]
    public float     _arrowDelay;

    /// <summary>
    /// Horizontal radius around the first multishot target; other enemies inside it also get an
    /// arrow. Init overwrites the Inspector value with IptZone.
    /// </summary>
    public float     _multiRange;



    /// <summary>
    /// The star level where the attack speed bonus starts; it applies at this level and above.
    /// </summary>
    int mergeLvAtkSpeedUp = 2;
    /// <summary>
    /// Multishot is only rolled when star equals this value exactly.
    /// </summary>
    int mergeLvMultishot = 3;


    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        _multiRange = _myStats.IptZone;

        if( _myStats.star >= mergeLvAtkSpeedUp )
        {
            // The bonus is the merge value plus a per-level amount times the user's ability level,
            // added once for each Init call.
            _myStatsPer._attackSpeed += _myStats.Mg2AyV + ( _myStats.LvAy1V * _myStats.UserAbilLv1 );
        }
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        if( _provTarget != null )
        {
            if( HitTest( _provTarget, 0, false, eTeamType.None, false, true ) )
            {
                // && binds tighter than ||, so Ground targets always qualify, while Flying targets
                // qualify only when targetPos is All or Flying.
                if( _provTarget._myStats.summonPos == eSummonPos.Ground || _provTarget._myStats.summonPos == eSummonPos.Flying && ( _myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying ) )
                {
                    // A target whose team is None is never accepted.
                    if( _provTarget._teamType != eTeamType.None )
                        return true;
                }
            }
        }
        else
        {
            bool result = false;
            // The list stays null unless the team is My or Enemy.
            List<CharCharacter> nmyList = null;

            if( _teamType == eTeamType.My )
            {
                nmyList = MNBattle.instance._enemyList;
            }
            else if( _teamType == eTeamType.Enemy )
            {
                nmyList = MNBattle.instance._myList;
            }

            for( int i = 0; i < nmyList.Count; ++i )
            {
                if( HitTest( nmyList[i], 0, false, eTeamType.None, false, IsMoving() ) )
                {
                    if( nmyList[i]._myStats.summonPos == eSummonPos.Ground || nmyList[i]._myStats.summonPos == eSummonPos.Flying && ( _myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying ) )
                    {
                        if( nmyList[i]._teamType != eTeamType.None )
                        {
                            float targetcharpos = nmyList[i]._centerPos != null ? nmyList[i]._centerPos.position.x : nmyList[i]._transform.position.x;

                            // Flying enemies within 2 units ahead of the archer, or anywhere
                            // behind it, are skipped. For example, for the My team at x=5, a flyer
                            // at x=6.5 is ignored and one at x=7.5 is accepted.
                            if( nmyList[i]._myStats.summonPos == eSummonPos.Flying && (
                                ( _teamType == eTeamType.My && targetcharpos < this._transform.position.x + 2.0f ) || ( _teamType == eTeamType.Enemy && targetcharpos > this._transform.position.x - 2.0f ) ) )
                            {
                            }
                            else
                            {
                                result = true;
                                // One acceptable enemy is enough, so the scan stops at the first
                                // match.
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        // Reached only when a provoking target is set but fails the checks; scanning other enemies
        // is skipped in that case.
        return false;
    }

    public override int Attack( CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0 )
    {
        MGSound.instance.playEff( "tws_sfx_human_archer_attack" );

        if( _myStats.star == mergeLvMultishot )
        {
            bool result = false;

            // The percentage is scaled to a range of 1000. For example, Mg3AyV 10 plus LvAy2V 1 at
            // level 5 gives 15 × 10 = 150, a 15% chance.
            int probability = (int)( ( ( _myStats.Mg3AyV + ( _myStats.LvAy2V * _myStats.UserAbilLv2 ) ) * 10 ) );

            // The integer Range excludes its upper bound, so rolls run from 1 to 1000.
            if( UnityEngine.Random.Range( 1, 1001 ) <= probability )
            {
                result = true;
            }

            if( result == true )
            {
                SkillEffect( 0.25f );

                MultiShoot();
            }
            else
            {
                MNUnitBehaviour.instance.ShootArcher( this, 1, _arrowDelay, "ArcherArrow2" );
            }
        }
        else
        {
            MNUnitBehaviour.instance.ShootArcher( this, 1, _arrowDelay, "ArcherArrow2" );
        }

        return 0;
    }

    /// <summary>
    /// Shoots the first enemy that passes the full target check, then up to TgtCnt extra enemies
    /// whose x lies within _multiRange of that enemy.
    /// </summary>
    void MultiShoot()
    {
        CharCharacter closeTarget = null;

        List<CharCharacter> nmyList = null;

        if( _teamType == eTeamType.My )
        {
            nmyList = MNBattle.instance._enemyList;
        }
        else if( _teamType == eTeamType.Enemy )
        {
            nmyList = MNBattle.instance._myList;
        }

        for( int i = 0; i < nmyList.Count; ++i )
        {
            if( HitTest( nmyList[i], 0, false ) )
            {
                if( nmyList[i]._myStats.summonPos == eSummonPos.Ground || nmyList[i]._myStats.summonPos == eSummonPos.Flying && ( _myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying ) )
                {
                    if( nmyList[i]._teamType != eTeamType.None )
                    {
                        // The arrow is created before the break, so the closest-in-list valid
                        // target always gets its arrow.
                        CreateArrow( nmyList[i] );

                        if( closeTarget == null )
                        {
                            closeTarget = nmyList[i];
                            break;
                        }
                    }
                }
            }
        }

        if( closeTarget != null )
        {
            int count = 0;
            // This second pass does not call HitTest or check summonPos; it only filters by team,
            // identity and horizontal distance.
            for( int i = 0; i < nmyList.Count; ++i )
            {
                // Checked before each candidate, so at most TgtCnt extra arrows are fired; a
                // TgtCnt of 0 or less fires none.
                if( _myStats.TgtCnt <= count )
                {
                    break;
                }

                if( nmyList[i]._teamType != eTeamType.None )
                {
                    if( nmyList[i] != closeTarget )
                    {
                        if( Mathf.Abs( nmyList[i]._transform.position.x - closeTarget._transform.position.x ) <= _multiRange )
                        {
                            CreateArrow( nmyList[i] );
                            count++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Configures a pooled ArcherArrow2 so it hits once with this unit's attack and critical stats
    /// and flies from _attackPos to the target.
    /// </summary>
    void CreateArrow( CharCharacter targetTemp )
    {
        GameObject goArrow = MNObjectPool.Instance.PopFromPool( "ArcherArrow2", null );
        goArrow.transform.position = _attackPos.position;

        CharEntity charEntityRanged = goArrow.GetComponent<CharEntity>();

        charEntityRanged._myStats.attack = _myStats.attack;
        charEntityRanged._myStats.attackMaxCount = 1;
        charEntityRanged._myStats.criticalRate = _myStats.criticalRate;
        charEntityRanged._myStats.criticalDamage = _myStats.criticalDamage;
        charEntityRanged._csCharTarget = targetTemp;
        charEntityRanged.SetTeamType( _teamType );
        // Targets without a center point are aimed at their root transform instead.
        if( targetTemp._centerPos != null )
        {
            charEntityRanged._endTarget = targetTemp._centerPos;
        }
        else
        {
            charEntityRanged._endTarget = targetTemp._transform;
        }
        charEntityRanged._startTarget = _attackPos;
        charEntityRanged._curTime = 0.0f;
        charEntityRanged.GetCardData().attack = _myStats.attack;
        // Init comes last so the arrow starts from the stats, targets and reset timer set above.
        charEntityRanged.Init();
    }
}
