/*
 * Drives a ranged sniper through an aim-then-fire cycle. SetAttack picks a front or upward aim
 * from whether the target is flying, schedules a cartridge effect and plays the matching start
 * animation. EndSpine then shows the red laser and crosshair and switches to the loop animation.
 * UpdateFSM adds up aiming time each frame until it reaches _aimingTime and then plays the end
 * animation. Attack resolves the shot through HitTarget, which can apply a fatal headshot at
 * higher star levels. The AimDirection stored in _shotDirection indexes the paired position
 * arrays, so index 0 must be the front point and index 1 the upward one.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharSniper : CharCharacter
{
    /// <summary>
    /// Indexed by AimDirection: element 0 is the front aim and element 1 the upward aim. The muzzle
    /// and breechblock arrays follow the same order.
    /// </summary>
    [SerializeField] GameObject[] _redDotPos;
    [SerializeField] GameObject[] _muzzlekPos;
    [SerializeField] GameObject[] _breechblockPos;
    [SerializeField] SpriteRenderer _redLaser;
    [SerializeField] CrossHair _crossHair;
    
    float _aimingTime;      // 조준에 걸리는 시간
    /// <summary>
    /// Seconds spent in the current aiming loop. It is reset to zero when a start animation ends
    /// and compared against _aimingTime.
    /// </summary>
    float _aimingTick;      // 조준.

    /// <summary>
    /// Percent chance of a headshot, checked against a random integer from 0 to 100. It stays 0
    /// below three stars.
    /// </summary>
    int _headShotProb = 0;

    AimDirection _shotDirection;
    private enum AimDirection
    {
        ToFront,
        ToUp,
    }
    /// <summary>
    /// Extra laser offset used above one star, indexed like the red dot positions.
    /// </summary>
    Vector3[] _redotAddPos = { new Vector3(0.4f, 0, 0), new Vector3(0.4f, 0.2f, 0) };

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;

        _aniAttackDuration = 0;
        _shotDirection = AimDirection.ToFront;

        ShowRedDot (false);
        ShowCrossHair(false);

        // Above one star the aim time is shortened by the upgrade values. For example, attack
        // speed 3, Mg2AyV 0.5 and LvAy1V 0.1 at level 2 give 3 - 0.7 = 2.3 seconds. A result of
        // zero or less makes the aim finish on the first loop frame.
        if ( 1 < _myStats.star)
        {
            _aimingTime = GetAttackSpeed() - (_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1 ));
        }
        else
        {
            _aimingTime = GetAttackSpeed();
        }

        if (2 < _myStats.star)
        {
            // If these stats hold fractions, the casts truncate each one before the multiply. For
            // example, Mg3AyV 10.7 and LvAy2V 2.5 at level 3 give 10 + 2 * 3 = 16 percent.
            _headShotProb = (int)_myStats.Mg3AyV + (int)_myStats.LvAy2V * _myStats.UserAbilLv2;
        }
        else
        {
            _headShotProb = 0;
        }

    }

    public override void SetAttack()
    {
        if (null == _myAnimation)
        {
            return;
        }

       
        // A target gets the front aim whenever its summon position is anything other than Flying.
        if (_enemyCheckTarget != null && _enemyCheckTarget._myStats.summonPos != eSummonPos.Flying)
        {
            _shotDirection = AimDirection.ToFront;
            // After 0.6 seconds the aim sound plays and a pooled cartridge effect appears at the
            // front breechblock. The sequence runs on its own, separate from the animation.
            Sequence E_Shot = DOTween.Sequence();
            E_Shot.AppendInterval(0.6f);
            E_Shot.AppendCallback(delegate ()
            {
                // 탄창 이펙트.
                MGSound.instance.playEff("tws_sfx_human_sniper_aim");
                GameObject newCartridge = MNObjectPool.Instance.PopFromPool("FX_Sniper_cartridge_001");
                newCartridge.transform.position = _breechblockPos[0].transform.position;
            });
            SetAnimation(eState.Attack_start);
        }
        else if (_enemyCheckTarget != null)
        {
            // Flying targets use the upward aim, the second breechblock and the Attack2
            // animations.
            _shotDirection = AimDirection.ToUp;
            Sequence E_Shot = DOTween.Sequence();
            E_Shot.AppendInterval(0.6f);
            E_Shot.AppendCallback(delegate ()
            {
                // 탄창 이펙트.
                MGSound.instance.playEff("tws_sfx_human_sniper_aim");
                GameObject newCartridge = MNObjectPool.Instance.PopFromPool("FX_Sniper_cartridge_001");
                newCartridge.transform.position = _breechblockPos[1].transform.position;
            });
            SetAnimation(eState.Attack2_start);
        }
        else
        {
            // With no target the sniper drops to Delay and skips the time-scale adjustment below.
            _shotDirection = AimDirection.ToFront;
            SetAnimation(eState.Delay);
            return;
        }

        // When the attack animation is longer than the attack interval, it is sped up to fit. For
        // example, a 2 second animation with attack speed 1 plays at time scale 2. In every other
        // case it plays at normal speed.
        if( _aniAttackDuration != 0 && _aniAttackDuration > GetAttackSpeed())
        {
            float needRate = _aniAttackDuration / GetAttackSpeed();
            _myAnimation.timeScale = needRate;
        }
        else
        {
            _myAnimation.timeScale = 1;
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // Firing ends the aim, so the laser and crosshair are hidden before any hit is resolved.
        ShowRedDot(false);
        ShowCrossHair(false);

        int hitCount = 0;
        // A living current target takes the single shot, with the sniper's own hit effect. Only
        // when that target is gone does the loop below sweep the opposing team's list, using the
        // caller's hit effect.
        if (_enemyCheckTarget != null && !_enemyCheckTarget._isDeath)
        {
            hitCount += HitTarget(_enemyCheckTarget, ccData, addDamage, "FX_Sniper_Attack", ccDataList, addAttackRange);
        }
        else
        {
            List<CharCharacter> enemyList = null;
            if (_teamType == eTeamType.My)
                enemyList = MNBattle.instance._enemyList;
            else if (_teamType == eTeamType.Enemy)
                enemyList = MNBattle.instance._myList;

            for (int i = 0; i < enemyList.Count; i++)
            {
                // The sweep stops once attackMaxCount hits are made. After the first hit, the
                // provoking target is skipped.
                if (hitCount >= _myStats.attackMaxCount)
                    break;

                if (1 <= hitCount && _provTarget == enemyList[i])
                {
                    continue;
                }

                // Each candidate becomes the current target before its hit, so the headshot check
                // in HitTarget reads that candidate's unit type.
                _enemyCheckTarget = enemyList[i];

                hitCount += HitTarget(enemyList[i], ccData, addDamage, hitEffectName, ccDataList, addAttackRange);
            }
        }

        // The fire sound plays only when at least one target was hit.
        if (0 < hitCount)
        {
            MGSound.instance.playEff("tws_sfx_human_sniper_fire");
        }

        return hitCount;
    }
    
    private int HitTarget(CharCharacter target, CCData ccData, int addDamage, string hitEffectName, CCData[] ccDataList, float addAttackRange)
    {
        // Range is the normal attack range plus addAttackRange. A miss returns 0 and spawns
        // nothing.
        if (HitTest(target, GetAttackRange() + addAttackRange) == true)
        {
            // Fire Effect Test
            GameObject newBullet = MNObjectPool.Instance.PopFromPool("FX_Sniper_shot");
            // The muzzle flash appears at the point that matches the aim chosen in SetAttack.
            newBullet.transform.position = _muzzlekPos[(int)_shotDirection].transform.position;

            // Crowd-control effects are applied before damage. If they kill the target, the shot
            // still counts as a hit but no damage follows.
            if (target._ccSkill != null)
            {
                if (null != ccDataList)
                {
                    for (int i = 0; i < ccDataList.Length; ++i)
                    {
                        target._ccSkill.AddCC(ccDataList[i]);
                    }
                }

                if (ccData != null)
                {
                    target._ccSkill.AddCC(ccData);
                }
                if (target._isDeath)
                {
                    return 1;
                }
            }

            if (2 < _myStats.star && null != _enemyCheckTarget && _enemyCheckTarget._myStats.type == eUnitType.Unit)
            {
                // With integer arguments Random.Range excludes the upper bound, so rand runs from
                // 0 to 100. With _headShotProb 30, the 31 values 0 through 30 give a headshot.
                int rand = Random.Range(0, 101);
                if (rand <= _headShotProb)
                {
                    GameObject newHeadShotFx = MNObjectPool.Instance.PopFromPool("FX_Sniper_headshot");
                    newHeadShotFx.transform.position = _crossHair.transform.position;

                    target.OnHitEffect(_eCard, CriticalEffectName(), hitEffectName, true);
                    // A headshot shows the critical effect and deals a flat 9999999 damage instead
                    // of the normal hit.
                    target.HitDamage(9999999);
                }
                else
                {
                    target.BeHit(this, ccData, addDamage, hitEffectName);
                }
            }
            else
            {
                target.BeHit(this, ccData, addDamage, hitEffectName);
            }

            return 1;
        }

        return 0;
    }


    public override void EndSpine(Spine.TrackEntry trackEntry)
    {
        // When a start animation finishes on a living sniper, the aim timer resets. The laser and
        // crosshair appear for that direction and the loop animation begins.
        if (_myState != eState.Death && trackEntry.Animation.Name.Equals(AnimationName.Attack_start))
        {
            _aimingTick = 0;

            ShowRedDot(true, AimDirection.ToFront);
            ShowCrossHair(true, _aimingTime);

            SetAnimation(eState.Attack_loop);
        }
        else if (_myState != eState.Death && trackEntry.Animation.Name.Equals(AnimationName.Attack2_start))
        {
            _aimingTick = 0;

            ShowRedDot(true, AimDirection.ToUp);
            ShowCrossHair(true, _aimingTime);

            SetAnimation(eState.Attack2_loop);
        }
        else if (_myState != eState.Attack_loop && _myState != eState.Attack2_loop)
        {
            // Any other finished animation, while the sniper is outside the aim loops, hides the
            // aim visuals.
            ShowRedDot(false);
            ShowCrossHair(false);
        }
    }

    public override void UpdateFSM()
    {
        base.UpdateFSM();


        if (_myState == eState.Attack_loop || _myState== eState.Attack2_loop )
        {
            // The aim ends if the target is lost, dies or leaves range. ReTargeting switches to
            // Move, and the SetAnimation override then hides the laser and crosshair.
            if (null == _enemyCheckTarget || _enemyCheckTarget._isDeath || !HitTest(_enemyCheckTarget))
            {
                    ReTargeting();
                return;
            }

            // Aiming time builds up only while the target stays valid. Once it reaches
            // _aimingTime, the end animation for that direction plays.
            _aimingTick += Time.deltaTime;

            if (_myState == eState.Attack_loop)
            {
                TrackingRedot();
                TrackingCrossHair();

                if (_aimingTick >= _aimingTime)
                {
                    SetAnimation(eState.Attack_end);
                }
            }
            else if (_myState == eState.Attack2_loop)
            {
                TrackingRedot(AimDirection.ToUp);
                TrackingCrossHair();

                if (_aimingTick >= _aimingTime)
                {
                    SetAnimation(eState.Attack2_end);
                }
            }
        }
    }

    public override void UpdateDelayAfter()
    {
        MoveDrectionCheck();

        // A found enemy restarts the attack cycle. Otherwise a strongpoint with zero move speed
        // and an animation idles, and everything else moves.
        if (EnemyCheck() == true)
        {
            SetAttack();
            return;
        }

        if (0 == _myStats.moveSpeed && eUnitType.Strongpoint == _myStats.type && null != _myAnimation )
        {
            SetAnimation(eState.Idle);
        }
        else
        {
            SetAnimation(eState.Move);
        }
    }

    /// <summary>
    /// Runs a one-dimensional overlap test along x, or along y when checkY is set. A myAttackRange
    /// of 0 means the detect or attack range is used, and a target team of None means the target's
    /// own team is used. A team other than My or Enemy, without checkY, returns false.
    /// </summary>
    public override bool HitTest(CharCharacter target, float myAttackRange = 0, bool backAttack = false, eTeamType targetTeam = eTeamType.None, bool checkY = false, bool detectRange = false)
    {
        if (_transform == null)
            return false;

        if (target == null)
            return false;

        bool isHit = false;

        if (myAttackRange == 0)
        {
            if (detectRange)
            {
                myAttackRange = GetDetectRange();
            }
            else
            {
                myAttackRange = GetAttackRange();
            }
        }

        if (targetTeam == eTeamType.None)
        {
            targetTeam = target._teamType;
        }

        // Toward the Enemy team, the attack span runs forward from the sniper, and the target
        // spans its position plus or minus hitRange. The alarm test also needs the target's far
        // edge to sit at least IptZone ahead. For example, with the sniper at 0, range 10 and
        // IptZone 2, a target at 5 with hitRange 1 spans 4 to 6; since 0 <= 6, 10 >= 4 and 2 <= 6,
        // it is a hit. The same target at 0.5 spans -0.5 to 1.5 and fails the 2 <= 1.5 test.
        if (checkY || targetTeam == eTeamType.Enemy)
        {
            float mePos = (checkY ? _transform.position.y : _transform.position.x);
            if (_centerPos != null)
            {
                mePos = (checkY ? _centerPos.position.y : _centerPos.position.x);
            }

            float myAttackRangeStart = mePos - (backAttack ? myAttackRange : 0);
            float myAttackRangeEnd = mePos + myAttackRange;

            float meAlarmRange = mePos + (_myStats.IptZone);

            float targetPos = (checkY ? target._transform.position.y : target._transform.position.x);
            if (target._centerPos != null)
            {
                targetPos = (checkY ? target._centerPos.position.y : target._centerPos.position.x);
            }

            float targetHitRangeStart = targetPos - target._myStats.hitRange;
            float targetHitRangeEnd = targetPos + target._myStats.hitRange;

            isHit = (myAttackRangeStart <= targetHitRangeEnd && myAttackRangeEnd >= targetHitRangeStart && meAlarmRange <= targetHitRangeEnd);
        }
        else if (targetTeam == eTeamType.My)
        {
            // This mirrors the branch above for the My team. The range extends toward lower
            // positions, and the alarm edge sits IptZone behind the sniper.
            float mePos = (checkY ? _transform.position.y : _transform.position.x);
            if (_centerPos != null)
            {
                mePos = (checkY ? _centerPos.position.y : _centerPos.position.x);
            }

            float myAttackRangeStart = mePos + (backAttack ? myAttackRange : 0);
            float myAttackRangeEnd = mePos - myAttackRange;

            float meAlarmRange = mePos - (_myStats.IptZone);

            float targetPos = (checkY ? target._transform.position.y : target._transform.position.x);
            if (target._centerPos != null)
            {
                targetPos = (checkY ? target._centerPos.position.y : target._centerPos.position.x);
            }

            float targetHitRangeStart = targetPos - target._myStats.hitRange;
            float targetHitRangeEnd = targetPos + target._myStats.hitRange;

            isHit = (myAttackRangeStart >= targetHitRangeStart && myAttackRangeEnd <= targetHitRangeEnd && meAlarmRange >= targetHitRangeStart);
        }

        return isHit;
    }

    public override void BeHitCC(CCData ccData)
    {
        base.BeHitCC(ccData);

        // Being turned into a pig cancels any aim in progress.
        if (ccData._type == eCCType.Pig)
        {
            ShowRedDot(false);
            ShowCrossHair(false);
        }
    }

    public override void SetAnimation(eState state, bool? loop = null)
    {
        base.SetAnimation(state, loop);

        // Every switch to Move hides the aim visuals, which is how retargeting and walking away
        // clear them.
        if (eState.Move == state)
        {
            ShowRedDot(false);
            ShowCrossHair(false);
        }
    }

    public override string  CriticalEffectName()
    {
        return("FX_Sniper_Critical_Attack");
    }

    private void ShowRedDot( bool show, AimDirection direction = AimDirection.ToFront )
    {
        // With no target, or with show false, the laser is hidden. Showing it needs a target
        // because tracking reads that target's center position.
        if ( null == _enemyCheckTarget || false == show)
        {
            _redLaser.gameObject.SetActive(false);
            return;
        }

        _redLaser.gameObject.SetActive(true);
        TrackingRedot(direction);
        TrackingCrossHair();
    }

    private bool ReTargeting()
    {
        SetAnimation(eState.Move);
        return false;
    }

    private void TrackingRedot(AimDirection direction = AimDirection.ToFront)
    {
        _redLaser.transform.position = _redDotPos[(int)direction].transform.position;
        if (1 < _myStats.star)
        {
            // Above one star, the laser origin shifts by the offset for the same direction.
            _redLaser.transform.position = _redLaser.transform.position + _redotAddPos[(int)direction];
        }

        // The vector from the target's center to the laser origin loses its z value when stored as
        // a Vector2. LookRotation of that vector, turned a further 90 degrees about y, orients the
        // sprite. The sprite's width is set to the full 3D distance.
        Vector2 _dir = _redLaser.transform.position - _enemyCheckTarget._centerPos.position;

        _redLaser.transform.rotation = Quaternion.LookRotation(_dir) * Quaternion.Euler(new Vector3(0, 90, 0));
        float distance = Vector3.Distance(_redLaser.transform.position, _enemyCheckTarget._centerPos.position);
        Vector2 size = _redLaser.size;
        size.x = distance;
        _redLaser.size = size;
    }

    private void ShowCrossHair(bool show, float aimTime = 0)
    {
        // Hiding, or having no target, cancels the crosshair. Otherwise the crosshair is given the
        // current target and aimTime.
        if(!show || null == _enemyCheckTarget)
        {
            _crossHair.Cancle();
            return;
        }

        _crossHair.Aim(_enemyCheckTarget, aimTime);
    }

    private void TrackingCrossHair()
    {
        _crossHair.Tracking();
    }
}
