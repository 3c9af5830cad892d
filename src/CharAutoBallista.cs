/*
 * Runs a stationary turret that fires arrows at enemies from a fixed spot, driven frame by frame
 * from FixedUpdate. In a moving state, a found enemy starts the Delay countdown. UpdateDelay waits
 * out attackReady and then calls SetAttack, or goes back to Move when nothing is in reach.
 * SetAttack tilts the top part toward flying targets and plays a firing clip on a separate
 * skeleton. The completion of that clip, caught by FireEndSpine, leads into DelayAfter. Awake
 * records the top part's rest rotation, and Init restores it on each reuse.
 */
using MovementEffects;
using Spine.Unity;
using UnityEngine;


/// <summary>
/// 자동 포탑 스크립트 
/// 일정 사거리로 범위가 정해지고 적이 들어오면 자동으로 공격한다. 
/// </summary>


public class CharAutoBallista : CharObstacle
{
    #region override 

    [SerializeField]
    private SkeletonAnimation _fireAni;

    [SerializeField]
    private Transform _body;

    [SerializeField]
    private Transform _topTransform;


    /// <summary>
    /// Rest rotation of the top part, captured in Awake before anything turns it; Init and
    /// SetAttack put it back for non-flying targets.
    /// </summary>
    Quaternion _originalAngle;

    public override void Init()
    {
        base.Init();

        // A _direction of 1 leaves the body unrotated; any other value spins it 180 degrees about
        // Y to mirror it, which SetAttack compensates for when aiming.
        if (_direction == 1)
        {
            _body.rotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            _body.rotation = Quaternion.Euler(0, 180, 0);
        }

        _topTransform.localRotation = _originalAngle;

        // Registers seven crowd-control types as immune for this turret.
        _ccSkill.AddImmuneType(eCCType.Stun);
        _ccSkill.AddImmuneType(eCCType.KnockBack);
        _ccSkill.AddImmuneType(eCCType.Pig);
        _ccSkill.AddImmuneType(eCCType.BlackHole);
        _ccSkill.AddImmuneType(eCCType.AirBorne);
        _ccSkill.AddImmuneType(eCCType.OneProtect);
        _ccSkill.AddImmuneType(eCCType.Seduction);
    }

    public override void Awake()
    {
        base.Awake();
        // Clearing _stop lets FixedUpdate run its state switch; while it is true no state is
        // advanced.
        _stop = false;

        _originalAngle = _topTransform.localRotation;

        _destroyFxName = "FX_AutoBallista_Destroy";
    }

    public override void Start()
    {
        base.Start();

        // FireEndSpine is subscribed here and removed again in OnDestroy.
        _fireAni.AnimationState.Complete += FireEndSpine;
    }

    #endregion //override 

    #region implemented

    private void OnDestroy()
    {
        _fireAni.AnimationState.Complete -= FireEndSpine;
    }

    public override bool EnemyCheck()
    {
        return base.EnemyCheck();
    }

    public override void UpdateDelay()
    {
        // With attackReady 1.5, the turret acts on the first Delay frame where the summed frame
        // time reaches 1.5 seconds: it fires if an enemy is found, otherwise it returns to Move,
        // where FixedUpdate keeps polling EnemyCheck.
        _delayTime += Time.deltaTime;

        if (_myStats.attackReady <= _delayTime)
        {

            if (EnemyCheck())
            {
                SetAttack();
            }
            else
            {
                SetAnimation(eState.Move);
            }
        }
    }

    // 방향 수정 해서 공격 방향을 돌릴 수 있게 만들자    
    public override void SetAttack()
    {
        if (_enemyCheckTarget._myStats.summonPos == eSummonPos.Flying)
        {
            Vector3 sub = _enemyCheckTarget._centerPos.position - _body.position;

            // Mirrors the offset into the body's local frame. With _direction -1 and a target at
            // (-3, 3) from the body, x becomes 3, and Atan2 gives 45 degrees, the same tilt as a
            // target at (3, 3) when facing right.
            sub.x *= _direction;

            Quaternion rot = Quaternion.AngleAxis(Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg, Vector3.forward);

            _topTransform.localRotation = rot;
        }
        else
        {

            // Ground targets use the rest angle, so only flying targets tilt the top part.
            _topTransform.localRotation = _originalAngle;

        }

        SetAnimation(eState.Attack);

        // The firing clip plays once on its own skeleton, and its completion reaches FireEndSpine.
        _fireAni.AnimationState.SetAnimation(0, eState.Attack.ToString(), false);

        MNUnitBehaviour.instance.ShootArcher(this, 1, 0, "OrcWatchtowerArrow");

        MGSound.instance.playEff("tws_sfx_orc_tower_attack", 1, false, -1);
    }

    void FireEndSpine(Spine.TrackEntry trackEntry)
    {
        // Only completion of the Attack clip moves on to DelayAfter and loops Idle on the fire
        // skeleton; other clips finishing are ignored.
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            DelayAfter();
            _fireAni.AnimationState.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }

    void FixedUpdate()
    {
        if (_gameObject != null && _gameObject.activeSelf == false)
        {
            return;
        }

        if (MNBattle.instance == null)
        {
            // With no battle instance, the turret drops its target and returns itself through
            // PushObject.
            _enemyCheckTarget = null;

            this.PushObject();
            return;
        }

        if (_gameObject != null && _gameObject.activeSelf)
        {
            // Stun, knockback and pig each freeze the state machine for the frame they are active.
            if (_stun == true) //  스턴의 경우검사
            {
                return;
            }

            if (_knockBack == true) //  넉백 판정이라면
            {
                return;
            }

            if (_ccPig != null) //  돼지 판정이라면
            {
                return;
            }

            if (_stop == false)
            {
                switch (_myState)
                {
                    // These states are left as they are; this switch does nothing for them.
                    case eState.Death:
                    case eState.AttackAdd:
                    case eState.MoveEnd:
                    case eState.Death_02_Boom:
                    case eState.Death_01_loop:
                        break;
                    case eState.Idle:
                        UpdateIdle();
                        break;
                    case eState.Move:
                    case eState.MoveStart:
                    case eState.Run:
                    case eState.MoveAttack:
                    case eState.Move2:
                        
                        // In any moving state, a found enemy starts the Delay countdown; this
                        // switch never calls a move method for the turret.
                        if (EnemyCheck())
                        {
                            Delay();
                        }
                        break;
                    case eState.Delay:
                        UpdateDelay();
                        break;
                    case eState.DelayAfter:
                        UpdateDelayAfter();
                        break;
                    case eState.Attack:
                        AttackIng();
                        break;
                    case eState.Heal:
                    case eState.Attack2:
                    case eState.start:
                        break;
                    case eState.Stun:
                        Stun();
                        break;
                    case eState.MoveAttack2:
                        MoveAttack2();
                        break;

                }

                
            }

        }
    }

    #endregion // implemented
}
