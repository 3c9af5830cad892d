/*
 * Runs a flying bomber that keeps moving along its direction and drops bombs on a timer instead of
 * choosing targets. UpdateFSM only advances _dropBombTimer. EnemyCheck reports ready once the
 * timer reaches _dropDelay, unless the wyvern has flown past the opposing base. Attack drops a
 * bomb, resets the timer and, at high enough star level, may start an immediate second drop at
 * double animation speed. Move removes the unit once it leaves the map.
 */
using System;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class CharWyvern : CharCharacter
{
    float _dropDelay;
    float _dropBombTimer;
    float _doubleDropProbability = 0;
    float _doubleDropDelay = 0.3f;

    bool _doubleDroping = false;


    /// <summary>
    /// Star level from which the double-drop chance applies.
    /// </summary>
    int _additiveDropBombMergeLevel = 3;

    public override void Init()
    {
        base.Init();
        _isRangeAttacker = true;
        // Worked example: attackSpeed 3, LvAy2V 0.1 and UserAbilLv2 5 give a drop delay of 3 - 0.5
        // = 2.5 seconds.
        _dropDelay = GetDropSpeed();

        // Starting the timer full lets the first bomb drop on the first EnemyCheck.
        _dropBombTimer = _dropDelay;

        _doubleDropProbability = GetDoubleDropProbability();
        _doubleDroping = false;

        _myAnimation.state.TimeScale = 1;

    }


    

    public override void UpdateFSM()
    {
        _dropBombTimer += Time.deltaTime;
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        DropBomb();

        // The second bomb of a double drop clears the flag and restores normal speed, so a double
        // drop never chains into a third.
        if (true == _doubleDroping)
        {
            _doubleDroping = false;
            _myAnimation.state.TimeScale = 1;

        }
        else if (_myStats.star >= _additiveDropBombMergeLevel && false == _doubleDroping)
        {
            // Comparing Range(0, 100) with the probability treats it as a percentage; a value of
            // 25 succeeds about one time in four.
            if (UnityEngine.Random.Range(0f, 100f) < _doubleDropProbability)
            {
                // Undoing DropBomb's reset fills the timer again, so EnemyCheck passes at once for
                // the second bomb.
                _dropBombTimer = _dropDelay;
                _doubleDroping = true;

                _myAnimation.state.TimeScale = 2;


                SkillEffect(_centerPos.localPosition, 0.25f);
            }

        }

        return 0;
    }

    public override void AttackIng()
    {
        // While attacking, the wyvern keeps flying forward at move speed in its facing direction.
        _transform.position = new Vector3(_transform.position.x + GetMoveSpeed() * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
    }

    public override bool EnemyCheck()
    {
        // With the opposing base at x 10, an enemy-side wyvern at x 7.5 is more than 2 units past
        // it, so it drops no more bombs.
        if (CheckBackOfEnemy())
        {
            return false;
        }

        if (_dropBombTimer >= _dropDelay)
        {
            return true;
        }
        return false;
    }

    public override void DelayAfter()
    {
        SetAnimation(eState.Move);
    }


    public override void Move()
    {
        if (CvsBattle.instance.IsContainedInMap(_transform.position) == false)
        {
            // A wyvern outside the map is reset and returned through PushObj before base.Move
            // runs.
            OutOfBattleground();
        }

        base.Move();
    }

#region implemented method

    void DropBomb()
    {
        _dropBombTimer = 0;

        MNUnitBehaviour.instance.ShootSmartProjectile(this, 1, _myStats.TgtCnt, 0.0f, "WyvernBomb");
    }

    public override void MoveDrectionCheck()
    {
        if (_teamType == eTeamType.None)
        {
            return;
        }

        // Units with no team or with Object as targetPos keep their current direction.
        if (_myStats.targetPos == eSummonPos.Object)
        {
            return;
        }

        if (_teamType == eTeamType.Enemy)
        {
            SetDirection(-1);
        }
        else if (_teamType == eTeamType.My)
        {
            SetDirection(1);
        }
    }

    void OutOfBattleground()
    {

        ResetObj(true);
        PushObj();
    }

#endregion  //implemented method


#region GetStats

    float GetDoubleDropProbability()
    {
        return _myStats.Mg3AyV;
    }

    float GetDropSpeed()
    {
        return _myStats.attackSpeed - _myStats.LvAy2V * _myStats.UserAbilLv2;
    }

    bool CheckBackOfEnemy()
    {
        if (_teamType == eTeamType.Enemy && MNBattle.instance._myBaseChar != null)
        {
            if (_transform.position.x < MNBattle.instance._myBaseChar._transform.position.x - 2.0f)
            {
                return true;
            }
        }
        else if (_teamType == eTeamType.My && MNBattle.instance._enemyBaseChar != null)
        {
            if (_transform.position.x > MNBattle.instance._enemyBaseChar._transform.position.x + 2.0f)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

}
