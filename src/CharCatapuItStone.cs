/*
 * Fires a pooled catapult stone on a curved path from its launch point to a landing point under
 * its target, hits the target at most once on the way, and returns the stone to the object pool
 * when it arrives. Init checks the target and fixes the landing point. MoveStone, reached through
 * MoveProjectile, runs once per call and uses Time.deltaTime to move the stone along the arc, turn
 * it, test for the hit and carry the detached fire FX along. From star level 3 the stone also
 * shows the fire FX, adds a burning damage-over-time effect on hit, and leaves a timed hit-loop FX
 * where it lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MovementEffects;

public class CharCatapuItStone : CharCharacter {

    [Header("-----------아쳐 화살 발사체 데이터------------")]
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300.0f; // 발사체 회전값
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f; // 발사체 중력값
    /// <summary>
    /// Star threshold shared by the fire FX, the burning damage-over-time effect and the hit-loop
    /// FX; each of these is compared with &gt;=.
    /// </summary>
    private int _fireDotDamageMergeLevel = 3;

    /// <summary>
    /// Set in Init to the target's x at a fixed y of -2.9, so the stone lands at that height
    /// whatever the target's own height.
    /// </summary>
    public Vector3 _targetPos;

    private int _attackCnt;

    public SpriteRenderer _sprStone;
    public Sprite[] _sprStoneList;

    /// <summary>
    /// Set once the hit lands, so the rest of the flight cannot damage the target again; Init
    /// clears it when the pooled stone is reused.
    /// </summary>
    public bool _isBroken;
    [SerializeField]
    private GameObject _fxFireDamage;
    [SerializeField]
    private ParticleSystem _fxStoneFire;

    private Animator _anim;

    private int _fireDotDamage;

    public override void Start()
    {
        base.Start();

        // 캐터펄트 타겟 FX는 타겟 영웅의 하위 등록을 방지하기 위해 오브젝트풀의 하위로 설정
        if (_fxStoneFire.transform.parent == transform)
        {
            // Once detached, the FX no longer follows the stone, so Init and MoveStone copy the
            // stone's position onto it.
            _fxStoneFire.transform.SetParent(MNObjectPool.Instance.transform);
        }
    }

    public override void Init()
    {
        base.Init();

        // Enemy stones get a negative x scale so the sprite faces the other way; Mathf.Abs keeps
        // this correct however the reused object was flipped before.
        if (_teamType == eTeamType.Enemy)
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        }
        else
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        }

        // 단계별 스킨뿌림
        _sprStone.sprite = _sprStoneList[_myStats.star - 1];

        _attackCnt = 0;
        _isBroken = false;

        // Computed once per throw from the stats as they stand after base.Init.
        _fireDotDamage = GetFireDotDamage();

        // Without a live target the stone goes straight back to the pool and stops its FX;
        // otherwise the landing point is taken from the target's x at this moment, and later
        // movement by the target does not change it.
        if (_csCharTarget == null || _csCharTarget._transform == null || _csCharTarget.gameObject.activeSelf == false)
        {
            MNObjectPool.Instance.PushToPool(_name, gameObject);
            _fxStoneFire.Stop();
            return;
        }
        else
            _targetPos = new Vector2(_csCharTarget._transform.position.x, -2.9f);

        // 우박 FX는 레벨별로 FX만 활성화
        if (_myStats.star >= _fireDotDamageMergeLevel)
        {
            _fxStoneFire.transform.position = _transform.position;
            _fxStoneFire.Play();
        }
        else
            _fxStoneFire.Stop();
    }

    /// <summary>
    /// MEC coroutine that returns a pooled object after a delay; started with Timing.RunCoroutine
    /// rather than StartCoroutine.
    /// </summary>
    IEnumerator<float> DelayedPushToPool(string objectName, GameObject go, float sec)
    {
        yield return Timing.WaitForSeconds(sec);
        MNObjectPool.Instance.PushToPool(objectName, go);
    }

    /// <summary>  커스텀 포물선 Stone 공격 </summary>
    void MoveStone()
    {
        // The flight continues until the stone is within 0.1 units of the landing point. Then the
        // else branch pools it.
        if (0.1f <= Math.Abs(Vector2.Distance(_transform.position, _targetPos)))
        {
            _curTime += Time.deltaTime;

            // Slerping the offsets around a centre pushed down by _gravityValue bows the path
            // upward. A larger value moves the centre further and flattens the arc.
            var center = (_startTarget.position + _targetPos) * 0.5f;
            // 포물선을 만들기 위해 중앙을 살짝 아래로.
            center -= new Vector3(0f, _gravityValue, 0f);

            var startRelCenter = _startTarget.position - center;
            var targetRelCenter = _targetPos - center;

            // The flight time is distance times GetMoveSpeed. For example, 10 units at speed 0.1
            // gives rate = _curTime / 1, so the stone arrives after about one second.
            var rate = _curTime / (Vector2.Distance(_startTarget.position, _targetPos) * GetMoveSpeed());

            // Vector3.Slerp clamps rate to 1, so once time runs out the stone sits exactly on
            // _targetPos and the next call takes the arrival branch.
            var arrowPos = Vector3.Slerp(startRelCenter, targetRelCenter, rate) + center;

            Quaternion arrowAngle;

            if (_curTime > 0.01f)
            {
                // 타임스케일 보정
                float timeScale = (Time.timeScale == 0f) ? 1f : Time.timeScale;
                // The angle follows this frame's vertical step. Rising tilts one way and falling
                // the other, and dividing by timeScale keeps the tilt the same when the game is
                // sped up.
                float z = (arrowPos.y - _transform.position.y) * (_rotateValue / timeScale) * -1;

                // 적 화살은 회전값이 반대로 설정되므로 회전값 방향 보정
                if (_teamType != eTeamType.Enemy)
                {
                    z = (arrowPos.y - _transform.position.y) * (_rotateValue / timeScale);
                }

                // 시간에 따른 회전값 차 20도 이상일 경우 이상한 각도 발사되는 것 보정
                if (Math.Abs(_transform.rotation.z - z) > 20)
                {
                    z *= 0.75f;
                }
                arrowAngle = Quaternion.Euler(0.0f, 0.0f, z);
            }
            else
            {
                // 처음 스톤 발사시 회전 잠깐 고정
                arrowAngle = Quaternion.Euler(0.0f, 0.0f, 10);
            }
            _transform.SetPositionAndRotation(arrowPos, arrowAngle);

            // 역할둘 (데미지)
            eTeamType teamType;
            // Works out the opposing team for HitTest: My hits Enemy, Enemy hits My, and any other
            // team defaults to Enemy.
            switch (_teamType)
            {
                case eTeamType.My:
                    {
                        var _ = MNBattle.instance._enemyList;
                        teamType = eTeamType.Enemy;
                        break;
                    }
                case eTeamType.Enemy:
                    {
                        var _ = MNBattle.instance._myList;
                        teamType = eTeamType.My;
                        break;
                    }
                default:
                    {
                        teamType = eTeamType.Enemy;
                        break;
                    }
            }
            if (!_isBroken && HitTest(_csCharTarget, 0.0f, true, teamType))
            {
                // 411 적용( 데미지 도트 )
                if (_myStats.star >= _fireDotDamageMergeLevel && _csCharTarget._ccSkill != null)
                {
                    // Burning lasts IptTime with the per-tick value from GetFireDotDamage. It is
                    // only added when the target has a CC component.
                    CCData ccData = new CCData();
                    ccData._type = eCCType.BurningBuilding;
                    ccData._time = _myStats.IptTime;
                    ccData._value = _fireDotDamage;
                    _csCharTarget._ccSkill.AddCC(ccData, false);
                }

                _csCharTarget.BeHit(this);

                MGSound.instance.playEff("tws_sfx_orc_catapult_attack_02");

                _isBroken = true;
            }

            // FX 처리
            if (_fxStoneFire != null)
            {
                if (_myStats.star >= _fireDotDamageMergeLevel)
                {
                    _fxStoneFire.transform.position = _transform.position;
                }
            }
        }
        else
        {
            // On arrival the stone is pooled, its fire FX stopped, and impact FX spawned at its
            // last position.
            MNObjectPool.Instance.PushToPool(_name, gameObject);

            // 돌 타격 이펙트
            var fxObj = MNObjectPool.Instance.PopFromPool($"FX_Catapult0{_myStats.star}");
            // The impact FX is picked by star level, for example star 2 pops FX_Catapult02.
            fxObj.transform.position = _transform.position;

            _fxStoneFire.Stop();

            // 3레벨 이상일 경우 410 효과 
            if (_myStats.star >= _fireDotDamageMergeLevel)
            {
                var fx410 = MNObjectPool.Instance.PopFromPool($"FX_Catapult03_hit_loop");
                fx410.transform.position = _transform.position;                
                // The hit-loop FX stays one second longer than the burning effect lasts and is
                // then returned to the pool.
                Timing.RunCoroutine(DelayedPushToPool($"FX_Catapult03_hit_loop", fx410, _myStats.IptTime + 1));
            }
        }        
    }

    public override void MoveProjectile()
    {
        MoveStone();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // Damage is dealt in MoveStone, so Attack only passes the stone to the shared arrow attack
        // routine.
        return MNUnitBehaviour.instance.AttackArrow(this);
    }

    /// <summary>
    /// Value is a percentage of attack, truncated to int. For example, attack 200, Mg3AyV 10,
    /// LvAy2V 2 and UserAbilLv2 5 give 200 * 20 * 0.01 = 40.
    /// </summary>
    int GetFireDotDamage()
    {
        // 원천무기 406 적용 Mg3AyV + LvAy2V * Skill2Lv (단위 1%)
        return (int)((_myStats.attack * (_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2)) * 0.01f);
    }
}
