/*
 * Shared combat behaviour for battle units, buildings, strongpoints and projectiles, driven each
 * physics step by FixedUpdate. Init places a pooled unit into MNBattle's team lists and
 * immunities, and StartFSM puts it into Move. From there the state in _myState selects Move,
 * Delay, DelayAfter or Attack handlers, with Spine animation events calling Attack, Shoot and
 * Skill. Damage goes through BeHit, HitDamage and DeathCheck. A normal unit's death removes it
 * from the lists and returns it to the object pool; a strongpoint's death starts GameEnd, which
 * freezes both teams and opens the result or continue screen.
 */
#pragma warning disable 0219

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System;
using DG.Tweening;
using MovementEffects;

//[ 캐릭터 공용 상태 ]
public class CharCharacter : CharEntity
{
    /// <summary>
    /// Scale of the skill-start effect, indexed by (int)_eUnitSize; the size enum must stay within
    /// these 11 entries. For example, size index 2 gives a scale of 1.3.
    /// </summary>
    protected static readonly float[] skillEffectScale = { 0.85f, 1f, 1.3f, 1.7f, 2.2f, 2.6f, 4f, 0.9f, 1.2f, 0.9f, 1.15f };
    /// <summary>
    /// Vertical offset added above the center point for the skill-start effect, indexed by size
    /// like skillEffectScale. Index 2 lifts the effect by 0.6; the last entry adds no offset.
    /// </summary>
    protected static readonly float[] skillEffPosCalibration = { 0.3f, 0.4f, 0.6f, 0.6f, 0.8f, 1.5f, 1f, 0.2f, 0.1f, 0.2f, 0f };

    /// <summary>
    /// Crowd-control handler. Init adds it to units, objects and strongpoints when missing, so
    /// projectiles and magic usually have none, and code that applies CC checks it for null first.
    /// </summary>
    [HideInInspector] public CharSkillCC _ccSkill;
    [HideInInspector] public OpponentUnitData _oppUnitData;

    /// <summary>
    /// Pooled haste-loop effect owned by SetDashEffect; while it is non-null a second call with
    /// true spawns nothing.
    /// </summary>
    private GameObject _dashEffObj;

    /// <summary>
    /// Seconds accumulated in Delay or DelayAfter. Delay resets it to zero; DelayAfter seeds it
    /// with the attack animation's duration.
    /// </summary>
    [HideInInspector] public float _delayTime;

    public bool _stop;  //게임힐_이후_스톱_또는_어떠한스킬에의해서_스톱
    public bool _gameEnd;   //캐릭터 게임힐_승리_모션_이동
    /// <summary>
    /// Queue of animation states played one after another by PlaySeqAnimation; the head is the clip
    /// now playing.
    /// </summary>
    private List<eState> _aniSeqList = new List<eState>();

    /// <summary>
    /// World position recorded by StartFSM at the moment the state machine starts.
    /// </summary>
    [HideInInspector] public Vector3 _initPos;

    [HideInInspector] public bool _getSoul; //재소환 되어도 한번만 소울이펙트 나오게

    public override void Start()
    {
        // The base class runs first, so its setup is in place before the Spine callbacks below can
        // fire.
        base.Start();

        // Spine events are hooked only while the skeleton object is active; a unit that starts
        // inactive gets no Attack_Start or Skill_Start dispatch.
        if (_myAnimation != null && _myAnimation.gameObject.activeSelf)
            _myAnimation.state.Event += Event;  //이벤트 발생시 함수 호출. 예-공격

        if (_myAnimation != null && _myAnimation.gameObject.activeSelf)
            _myAnimation.state.Complete += EndSpine;    //에니메이션 끝났을때(스파인) 실행 / false 로 넘겼을때 Move될때 까지 계속 실행

        // Draws the initial hp on the tower slider or the unit's hp bar.
        UpdateHp();
    }

    [HideInInspector] public GameObject _goFxProtected;
    [HideInInspector] public GameObject _goBless;
    public GameObject _goFxDeath;   //전쟁터의 둥지 데스

    public GameObject _goBaseSpine;   //전쟁터의 둥지 // 사용하는 카드는 CharCardCNC
    public GameObject _goBaseDeathSpine;   //전쟁터의 둥지 // 사용하는 카드는 CharCardCNC

    public GameObject _goFxProvoke; //도발 FX

    public bool _stun;
    public bool _knockBack;
    public bool _protected;
    /// <summary>
    /// Protection is ended by RemoveProtected; BeHit refuses all damage while _protected is true.
    /// </summary>
    [HideInInspector] public float _protectedTime;
    [HideInInspector] public float _protectedCurTime;
    [HideInInspector] public float _dotHealTimer;
    /// <summary>
    /// Amount restored per second by UpdateGet_dotheal, derived from max hp in Init; only the
    /// player's castle uses it.
    /// </summary>
    [HideInInspector] public float _dotHealdamage;

    private void OnDisable()
    {
        // A pooled projectile that gets disabled must leave MNBattle's projectile list, or it
        // would keep being iterated after it is gone.
        if (_myStats.type == eUnitType.Projectile)
        {
            if (MNBattle.instance != null)
                MNBattle.instance._projectileList.Remove(this);
        }
    }

    public void SetSpineColor(Color color)
    {
        // A unit under the pig effect always stays white, whatever color is asked for, so tint
        // tweens that end in SetSpineColor cannot leave it colored.
        if(_ccPig != null) //돼지는 흰색으로 고정
        {
            if (_myAnimation != null && _myAnimation.skeleton != null)
                _myAnimation.skeleton.SetColor(Color.white);
        }
        else
        {
            if (_myAnimation != null && _myAnimation.skeleton != null)
                _myAnimation.skeleton.SetColor(color);
        }
    }

    public Color? GetSpineColor()
    {
        // Returns null when there is no animation, so callers can tell a missing skeleton from a
        // real color.
        if (_myAnimation != null)
            return _myAnimation.skeleton.GetColor();

        return null;
    }

    public override void Init()
    {
        // Clears any tint left over from the object's previous life in the pool before anything
        // else runs.
        SetSpineColor(Color.white);

        // DataReset must run before base.Init so the cleared flags are in place when base
        // initialization runs.
        DataReset();    //설정값 초기화.

        base.Init();

        // Only plain units get the summon sound and effect; bosses, objects and strongpoints
        // appear without them.
        if (_myStats.type == eUnitType.Unit)    //보스 유닛은 소환 연출 없다.
        {
            // The 0.05 s delay puts the effect after the unit's transform and scale are set. Sound
            // and effect names are built from the star count, so star 3 plays the suffix 03 and
            // pops "FX_Summon03".
            DOTween.Sequence().InsertCallback(0.05f, delegate
            {
                MGSound.instance.playEff("tws_sfx_ingame_card_summon_0" + _myStats.star, 1f, false);
                Transform trans = MNObjectPool.Instance.PopFromPool("FX_Summon0" + _myStats.star, null).transform;
                trans.SetParent(MNObjectPool.Instance.transform);

                // The summon effect takes the size of the unit's center point so large units get a
                // larger burst.
                if (_centerPos != null)
                    trans.localScale = _centerPos.localScale;
                else
                    trans.localScale = new Vector3(1, 1, 1);

                trans.position = _transform.position;
            });
        }

        if(_myStats.type == eUnitType.Unit || _myStats.type == eUnitType.Object || _myStats.type == eUnitType.Strongpoint)
        {
            // A unit that is already stopped (for example after the battle ends) is not added to
            // the battle lists.
            if (!_stop)
            {
                //새로 소환된 카드가 리스트에 추가된다.            
                if (_teamType == eTeamType.My && MNBattle.instance._myList.Count == 0)
                {
                    MNBattle.instance._myList.Add(this);
                }
                else if ((_teamType == eTeamType.Enemy) && (MNBattle.instance._enemyList.Count == 0))
                {
                    MNBattle.instance._enemyList.Add(this);
                }
                else if (_teamType == eTeamType.My && MNBattle.instance._myList.Count != 0 && !MNBattle.instance._myList.Contains(this))
                {
                    MNBattle.instance._myList.Insert(MNBattle.instance._myList.Count - 1, this); //역할은 MNBaseChar 도 같이 소환 되면서 기지의 자리를 지키고 유닛 소환은 앞줄에 된다.
                }
                else if ((_teamType == eTeamType.Enemy) && (MNBattle.instance._enemyList.Count != 0) && !MNBattle.instance._enemyList.Contains(this))
                {
                    MNBattle.instance._enemyList.Insert(MNBattle.instance._enemyList.Count - 1, this);
                }

                if (_ccSkill == null)
                {
                    // Created lazily once; pooled units keep the component across reuse, and
                    // InitCC below resets it.
                    _ccSkill = gameObject.AddComponent<CharSkillCC>();
                }
            }
        }

        if(_myStats.type == eUnitType.Projectile)
        {
            // Projectiles are tracked separately from the team lists and are always unstopped,
            // because Init does not run them through StartFSM's team setup.
            MNBattle.instance._projectileList.Add(this);
            _stop = false;
        }

        if (_myAnimation != null && _myAnimation.skeleton != null && _myStats.type != eUnitType.Magic)
        {
            // Drops leftover tracks from a previous use of this pooled skeleton. Magic cards are
            // skipped.
            _myAnimation.ClearState();//청소_스테이트주소

            SetSpineColor(Color.white);
        }

        // Precomputes the per-second heal from max hp; FixedUpdate uses it only for the player's
        // castle.
        _dotHealdamage = StatsAttribute.Dot_Tower_Hp_Up(_myStats.hp);
        // StartFSM sets the state to Move, so a new unit starts walking at once.
        StartFSM();

        if (_ccSkill != null)
        {
            _ccSkill.InitCC();

            // Every non-strongpoint is immune to BurningBuilding; strongpoints instead get the
            // long immunity list.
            if (_myStats.type != eUnitType.Strongpoint)
                _ccSkill.AddImmuneType(eCCType.BurningBuilding);
            else
                AddStrongPointImmune();

            // Buildings cannot be moved, transformed or stunned, so every CC that would move or
            // disable them is blocked.
            if(_myStats.type == eUnitType.Object)//건물이외에도 몇몇 카드한테 면역 적용
            {
                _ccSkill.AddImmuneType(eCCType.Stun);
                _ccSkill.AddImmuneType(eCCType.KnockBack);
                _ccSkill.AddImmuneType(eCCType.Pig);
                _ccSkill.AddImmuneType(eCCType.BlackHole);
                _ccSkill.AddImmuneType(eCCType.AirBorne);
                _ccSkill.AddImmuneType(eCCType.OneProtect);
                _ccSkill.AddImmuneType(eCCType.Seduction);
            }
        }
    }

    /// <summary>
    /// Immunities for a strongpoint: it ignores movement, speed, damage-over-time and control
    /// effects. _ccSkill must be non-null when this is called.
    /// </summary>
    public void AddStrongPointImmune()
    {
        _ccSkill.AddImmuneType(eCCType.Slow);
        _ccSkill.AddImmuneType(eCCType.Stun);
        _ccSkill.AddImmuneType(eCCType.KnockBack);
        _ccSkill.AddImmuneType(eCCType.Bleeding);
        _ccSkill.AddImmuneType(eCCType.SlowAttack);
        _ccSkill.AddImmuneType(eCCType.Haste);
        _ccSkill.AddImmuneType(eCCType.Pig);
        _ccSkill.AddImmuneType(eCCType.MoveLock);
        _ccSkill.AddImmuneType(eCCType.BlackHole);
        _ccSkill.AddImmuneType(eCCType.Intoxication);
        _ccSkill.AddImmuneType(eCCType.AirBorne);
        _ccSkill.AddImmuneType(eCCType.DotHeal);
        _ccSkill.AddImmuneType(eCCType.OneProtect);
        _ccSkill.AddImmuneType(eCCType.Seduction);
    }

    /// <summary>
    /// Starts a queued animation sequence. The list is stored by reference, and PlaySeqAnimation
    /// removes its head as each clip ends, so the caller's list shrinks too. The first clip's Spine
    /// duration becomes the time until the next clip starts.
    /// </summary>
    public void SeqSetAnimation(List<eState> stateList)
    {
        _aniSeqList = stateList;

        if (_aniSeqList.Count != 0)
        {
            // Clip lookup uses the enum name, so each eState in the list must match a Spine
            // animation name for its duration to be read.
            var anim = _myAnimation.skeleton.Data.FindAnimation(_aniSeqList[0].ToString());
            if (anim != null)
                _aniSeqMaxDelay = anim.Duration;
        }

        SetAnimation(_aniSeqList[0]);
    }

    [HideInInspector] private float _aniSeqDelay;
    [HideInInspector] private float _aniSeqMaxDelay;
    /// <summary>
    /// Runs once per FixedUpdate while _aniSeqMaxDelay is non-zero. It adds the frame time, and
    /// when the current clip's duration is reached it drops the head and plays the next clip. With
    /// an empty queue it sets the max delay to zero, which stops UpdateSeqAnimation from calling it
    /// again.
    /// </summary>
    public void PlaySeqAnimation()
    {
        _aniSeqDelay += Time.deltaTime;

        if (_aniSeqDelay >= _aniSeqMaxDelay)
        {
            _aniSeqDelay = 0f;

            _aniSeqList.RemoveAt(0);

            if (_aniSeqList.Count != 0)
            {
                var anim = _myAnimation.skeleton.Data.FindAnimation(_aniSeqList[0].ToString());
                // When a clip is not found, the previous duration is kept as the wait for this
                // one.
                if (anim != null)
                    _aniSeqMaxDelay = anim.Duration;

                SetAnimation(_aniSeqList[0]);
            }
            else
            {
                _aniSeqMaxDelay = 0f;
            }
        }
    }

    /// <summary>
    /// Central state and animation switch. With no loop given, the loop flag comes from
    /// IsLoopRequiredAnimation. _myState changes even when there is no active skeleton, so state
    /// logic keeps running without visuals.
    /// </summary>
    public virtual void SetAnimation(eState state, bool? loop = null)
    {
        if (!loop.HasValue) loop = IsLoopRequiredAnimation(state);

        // Stops a looping clip that is already playing from being restarted every frame. Callers
        // that need to force a restart first set _myState to another value, as StartFSM and
        // GameEnd do.
        if (_myState == state && loop == true) return;  //행동이 같고, loop가 true면 애니메이션 재생하지 않는다.
        _myState = state;

        if (_myAnimation == null) return;
        if (_myAnimation == null || !_myAnimation.gameObject.activeSelf) return;

        string aniName = _myState.ToString();

        // Delay and DelayAfter have no clips of their own, so they show the Idle animation.
        if (_myState == eState.Delay || _myState == eState.DelayAfter) //DelayAfter같은 가상의 상태는 Idle로 대체
            aniName = eState.Idle.ToString();

        // Clearing track 0 before DelayAfter cuts off the end of the attack clip instead of mixing
        // out of it.
        if (_myState == eState.DelayAfter)
            _myAnimation.state.ClearTracks();

        //loop 로 끝나는 Animation은 루프로 돈다.
        _myAnimation.state.SetAnimation(0, aniName, _myState != eState.Death && loop.Value);
    }

    /// <summary>
    /// States whose clips repeat by default; every other state plays once and then fires EndSpine
    /// through the Complete event.
    /// </summary>
    private bool IsLoopRequiredAnimation(eState state)
    {
        switch (state)
        {
            case eState.Idle:
            case eState.Move:
            case eState.Stun:
            case eState.Delay:
            case eState.DelayAfter:
            case eState.MoveStart:
            case eState.Run:
            case eState.MoveAttack:
            case eState.MoveAttack2:
            case eState.Death_01_loop:
            case eState.Move2:
            case eState.Attack2_loop:
            case eState.Stone_Loop:
            case eState.Revival_Loop:
            case eState.Attack_loop:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Haste flash. R tweens down over 0.35 s while G and B tween down over 0.3 s; when the R tween
    /// finishes, all three channels tween back to 1 over 0.15 s. The whole flash ends at white
    /// whatever the color was before.
    /// </summary>
    public void DOHasteColor()
    {
        if (_myAnimation != null)
        {
            DOTween.To(() => _myAnimation.skeleton.R,
                   x => _myAnimation.skeleton.R = x,
                   0.69803921568f, 0.35f)
               .OnComplete(delegate
               {
                   DOTween.To(() => _myAnimation.skeleton.R,
                       x => _myAnimation.skeleton.R = x,
                       1f, 0.15f);

                   DOTween.To(() => _myAnimation.skeleton.G,
                       x => _myAnimation.skeleton.G = x,
                       1f, 0.15f);

                   DOTween.To(() => _myAnimation.skeleton.B,
                       x => _myAnimation.skeleton.B = x,
                       1f, 0.15f);
               });

            DOTween.To(() => _myAnimation.skeleton.G,
                   x => _myAnimation.skeleton.G = x,
                   0.92156863f, 0.3f)
               .OnComplete(delegate
               {
               });

            DOTween.To(() => _myAnimation.skeleton.B,
                  x => _myAnimation.skeleton.B = x,
                  0.95686274f, 0.3f)
               .OnComplete(delegate
               {
               });
        }
    }

    /// <summary>
    /// Visual reaction to a hit: a tint for pigs, an optional critical effect and the normal hit
    /// effect at the center point. The hit effect's x scale is flipped so it faces away from the
    /// attacker.
    /// </summary>
    public void OnHitEffect(eCard attacker, string cirticalFxName, string effectName = "", bool critical = false)
    {
        // A pig flashes by driving G and B to 0 over 0.2 s. Because SetSpineColor forces pigs to
        // white, each completion snaps it back to white.
        if (_myAnimation != null && _ccPig != null)
        {
            DOTween.To(() => _myAnimation.skeleton.G,
                x => _myAnimation.skeleton.G = x,
                0f, 0.2f)
            .OnComplete(delegate
            {
                SetSpineColor(Color.white);
            });

            DOTween.To(() => _myAnimation.skeleton.B,
                x => _myAnimation.skeleton.B = x,
                0f, 0.2f)
            .OnComplete(delegate
            {
                SetSpineColor(Color.white);
            });
        }
        
        // The critical effect comes from the pool with no parent and is only positioned, so it
        // does not follow the unit after it spawns.
        if (critical) { //크리티컬인경우 
            GameObject go = MNObjectPool.Instance.PopFromPool(cirticalFxName, null);

            if (_centerPos != null)
                go.transform.position = _centerPos.position;
            else
                go.transform.position = transform.position;
        }

        // An empty or null effect name falls back to the default hit effect.
        string name = "FX_Attack";
        if (!string.IsNullOrEmpty(effectName))
            name = effectName;

        GameObject go2 = MNObjectPool.Instance.PopFromPool(name, null);

        if (_centerPos != null)
            go2.transform.position = _centerPos.position;
        else
            go2.transform.position = transform.position;

        // Gargoyle hits face a random side, each with an equal chance, because Random.Range(0, 2)
        // over ints returns 0 or 1.
        if (attacker == eCard.Gargoyle)
        {
            int num = UnityEngine.Random.Range(0, 2);
            if (0 == num)
            {
                go2.transform.localScale = new Vector2(Math.Abs(go2.transform.localScale.x) * -1, go2.transform.localScale.y);
            }
            else
            {
                go2.transform.localScale = new Vector2(Math.Abs(go2.transform.localScale.x), go2.transform.localScale.y);
            }
        }
        else
        {
            // Other hits face by team: on the player's units the effect gets a negative x scale,
            // on enemies a positive one. Math.Abs keeps the result right whatever scale the pooled
            // object had before.
            if (_teamType == eTeamType.My)
            {
                go2.transform.localScale = new Vector2(Math.Abs(go2.transform.localScale.x) * -1, go2.transform.localScale.y);
            }
            else
            {
                go2.transform.localScale = new Vector2(Math.Abs(go2.transform.localScale.x), go2.transform.localScale.y);
            }
        }
    }

    /// <summary>
    /// Per-card hooks for CC being applied or released; they do nothing here and derived classes
    /// fill them in.
    /// </summary>
    public virtual void BeHitCC(CCData ccData) { }

    public virtual void ReleasedTargetsCC(CharCharacter target, eCCType type) { }

    /// <summary>
    /// Returns the shield effect to the pool and clears the flag; safe to call when no shield
    /// exists.
    /// </summary>
    public void RemoveProtected()
    {
        if (_goFxProtected != null)
            MNObjectPool.Instance.PushToPool("FX_Shield_Loop", _goFxProtected, null);

        _goFxProtected = null;
        _protected = false;
    }

    /// <summary>
    /// Applies a shield: ExitCC clears active crowd control, and RemoveProtected runs first so a
    /// second shield never leaks the previous effect object.
    /// </summary>
    public void BeProtected()
    {
        if (_ccSkill != null) _ccSkill.ExitCC();

        RemoveProtected();

        _goFxProtected = MNObjectPool.Instance.PopFromPool("FX_Shield_Loop", null);
        _goFxProtected.transform.SetParent(_centerPos);

        // The shield particles are smaller on a pig (0.5) than on a normal body (0.8), and are
        // placed 0.8 above the center point.
        if (_ccPig != null)
            _goFxProtected.GetComponent<ParticleScaleEdit>().Init(0.5f);
        else
            _goFxProtected.GetComponent<ParticleScaleEdit>().Init(0.8f);

        _goFxProtected.transform.localPosition = new Vector3(0, 0.8f, 0);

        _protected = true;
    }

    /// <summary>
    /// Adds heal to hp and caps it at _beforeHp, which this class uses as max hp: 900 + 500 with a
    /// max of 1200 gives 1200. The heal text shows the full amount passed in, not the capped gain.
    /// </summary>
    public void BeHeal2(int heal, bool photonEvent = false, string healFxName = "FX_Heal")
    {
        _myStats.hp += heal;
        if (_myStats.hp >= _beforeHp)
            _myStats.hp = _beforeHp;

        UpdateHp();
        MGSound.instance.playEff("tws_sfx_human_priest_heal", 0.6f);

        GameObject go;
        go = MNObjectPool.Instance.PopFromPool(healFxName, null);
        // Needs _centerPos, since the effect is parented and scaled from it.
        go.transform.SetParent(_centerPos);

        if (_myAnimation != null)
            go.transform.position = _myAnimation.transform.position;
        else
            go.transform.position = transform.position;

        ParticleScaleEdit pse = go.GetComponent<ParticleScaleEdit>();
        if (pse != null)
        {
            pse.Init(_centerPos.localScale.x);
        }

        go = MNObjectPool.Instance.PopFromPool("TxtDamage", null);
        Transform trans = go.transform;
        trans.SetParent(CvsBattle.instance.transform);
        trans.localScale = new Vector3(1, 1, 1);

        // The floating number is placed by turning the unit's world position into a screen point
        // with the battle camera, and then back into world space with the main camera. This maps
        // it onto the UI canvas, 1.3 units above.
        Vector3 pos = (_centerPos != null) ? _centerPos.position : _transform.position;
        Vector3 tempScreenPos = CvsBattle.instance._camInGame.WorldToScreenPoint(pos);
        trans.position = Camera.main.ScreenToWorldPoint(tempScreenPos);
        trans.position = new Vector2(trans.position.x, trans.position.y + 1.3f);
        go.GetComponent<TxtDamage>().Init(heal, false, new Color(0, 1, 0, 255f / 255f));
    }

    /// <summary>
    /// Ignores dead or inactive units. The healer's attack stat sets the amount, and a non-zero
    /// healValue overrides it, so a heal with no healer and no value heals 0.
    /// </summary>
    public override void BeHeal(CharEntity healer, int healValue = 0, string healFxName = "FX_Heal")
    {
        if (!_gameObject.activeSelf || _myState == eState.Death)
            return;

        int heal = 0;
        if (healer != null)
            heal = healer._myStats.attack;
        if (healValue != 0)
            heal = healValue;

        BeHeal2(heal, false, healFxName);
    }

    /// <summary>
    /// Thorns. Only melee attackers take reflected damage. It is sent back as a Bleeding CC with no
    /// attacker, so BeHit on the attacker uses the value as flat damage shown in red, and it cannot
    /// reflect again because there is no attacker.
    /// </summary>
    public void CalculateReflectDamage(CharEntity enemyEntity, int damage)
    {
        if (null == enemyEntity || enemyEntity._isRangeAttacker)
            return;

        if (_myStatsPer._reflectPer != 0)
        {
            CCData data = new CCData();
            data._type = eCCType.Bleeding;
            data._value = damage * _myStatsPer._reflectPer;

            // The cast assumes the attacker is a CharCharacter; targets without a CC handler, such
            // as projectiles, never take the reflect.
            if (enemyEntity != null && ((CharCharacter)enemyEntity)._ccSkill != null)
                ((CharCharacter)enemyEntity).BeHit(null, data);
        }
    }

    /// <summary>
    /// A hit from enemyEntity: its own damage (CalculateDamage), a fixed amount for an Attack CC
    /// (CalculateFixDamage), or, with no attacker, the CC tick's value as it is. Returns true
    /// when the unit died of it.
    /// </summary>
    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        // Shielded, dead or inactive targets take nothing and return false, so the caller does not
        // treat the hit as a kill.
        if (_protected || _myStats.hp <= 0 || _myState == eState.Death || !gameObject.activeSelf)
            return false;

        // Same-team hits are ignored; hits without an attacker, such as CC ticks and reflects,
        // skip this check.
        if (enemyEntity != null && enemyEntity._teamType == _teamType)
            return false;

        // Projectiles and magic entities cannot be damaged.
        if (_myStats.type == eUnitType.Projectile || _myStats.type == eUnitType.Magic)
            return false;

        bool critical = false;
        int damage;
        Color txtColor = default(Color);

        // With no attacker, ccData must be non-null: its value, truncated to int, is the damage.
        // Dot ticks show pink text and Bleeding red; other types keep the default color.
        if (enemyEntity == null)
        {
            damage = (int)ccData._value;

            if (ccData._type == eCCType.Dot)
                txtColor = new Color(255.0f / 255.0f, 117.0f / 255.0f, 245.0f / 255.0f, 1f);
            else if (ccData._type == eCCType.Bleeding)
                txtColor = new Color(180.0f / 255.0f, 0f, 0f, 1f);
        }
        else
        {
            // The attacker rolls its own critical, and that roll feeds both the damage formula and
            // the critical effect.
            critical = enemyEntity.CriticalTest();

            if (ccData != null && ccData._type == eCCType.Attack)
                damage = enemyEntity.CalculateFixDamage(critical, this, (int)ccData._value + plusAttackDamage);
            else
                damage = enemyEntity.CalculateDamage(critical, this, plusAttackDamage);

            OnHitEffect(enemyEntity._eCard, enemyEntity.CriticalEffectName(), hitEffectName, critical);
            CalculateReflectDamage(enemyEntity, damage);
        }

        // HitDamage subtracts, refreshes the display and runs DeathCheck; its result is what BeHit
        // returns.
        bool result = HitDamage(damage, critical, txtColor);

        // Every enemy whose hp reaches 0 or below adds to the kill quest, including strongpoints,
        // for which DeathCheck returns false.
        if (_myStats.hp <= 0 && _teamType == eTeamType.Enemy)
            GameUtils.IncreaseQuestProgress(eDQType.KillMonster);

        // A unit killed by a magic card counts for MagicMaster, as CharCharacter.2's DeathTarget.
        if (_myStats.hp <= 0 && enemyEntity != null && enemyEntity._myStats.type == eUnitType.Magic)
            GameUtils.IncreaseQuestProgress(eDQType.MagicMaster);

        return result;
    }

    //데미지 처리
    public virtual bool HitDamage(int damage, bool critical = false, Color txtColor = default(Color), bool photonEvent = false)
    {
        // A colored number, such as a Dot or Bleeding tick, is never shown as a critical, even
        // when the flag was passed in.
        if (!default(Color).Equals(txtColor))
            critical = false;

        GameObject go = MNObjectPool.Instance.PopFromPool("TxtDamage", null);
        Transform trans = go.transform;
        trans.SetParent(CvsBattle.instance.transform);
        trans.localScale = Vector3.one;

        Vector3 pos = (_centerPos != null) ? _centerPos.position : _transform.position;
        Vector3 screenPos = CvsBattle.instance._camInGame.WorldToScreenPoint(pos);
        trans.position = Camera.main.ScreenToWorldPoint(screenPos);
        trans.position = new Vector2(trans.position.x, trans.position.y + 1.3f);
        go.GetComponent<TxtDamage>().Init(damage, critical, txtColor);

        // Hp may go negative here; UpdateHp clamps it to 0 only for strongpoints.
        _myStats.hp -= damage;

        //게임 최초 시작 후 튜토리얼 성이 죽지 않도록
        if (TutorialManager.instance != null && MNUserData.instance.tutorial_step == 1 && _myStats.trait == eUnitTrait.Castle && _teamType == eTeamType.My)
        {
            if (_myStats.hp < 1)
                _myStats.hp = 1;
        }

        UpdateHp();

        return DeathCheck();
    }

    // 기지 사망 체크 및 사망 처리 담당
    public bool DeathCheck()
    {
        if (_myStats.hp <= 0)
        {
            if (Util.IsStrongPoint(this) && !_isDeath)
            {
                // Once the battle is marked over, a second base reaching 0 hp does nothing.
                if (MNUserData.instance._battleEnd) return false;

                SetAnimation(eState.Death, false);

                Death();

                BaseEnd(true);
                GameEnd();

                // Set last, so any later hit on a dead base skips this branch and goes to the
                // plain Death path.
                _isDeath = true;

                return false;
            }
            else
            {
                Death();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Swaps the base visuals between alive and destroyed, and drops any provoke target. Bases
    /// without a death effect are left as they are; _goBaseSpine must be set whenever _goFxDeath
    /// is.
    /// </summary>
    public void BaseEnd(bool end)
    {
        _provTarget = null;

        if (_goFxDeath == null) return;

        if (end)
        {
            if(_goBaseDeathSpine != null) _goBaseDeathSpine.SetActive(true);
            _goFxDeath.SetActive(true);
            _goBaseSpine.SetActive(false);
        }
        else
        {
            if (_goBaseDeathSpine != null) _goBaseDeathSpine.SetActive(false);
            _goFxDeath.SetActive(false);
            _goBaseSpine.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the battle for the side this object is on: _teamType is the loser. It stops the battle,
    /// plays the win or loss motions, and after 2.5 s of unscaled time shows the PvP result or the
    /// continue popup. _battleEnd makes every later call return at once.
    /// </summary>
    public void GameEnd(bool timeOut = false, bool draw = false, bool elteEnd = false)
    {
        if (MNUserData.instance._battleEnd) return;

        // These two cards call GameEnd as they die, and that call is ignored unless elteEnd is
        // passed.
        if (!elteEnd)
        {
            if (_myStats.eCard == eCard.SkeletonWarrior) return;
            if (_myStats.eCard == eCard.OrcBomber) return;
        }

        // In map tool test mode the bases are destroyed and both lists cleared, and the editor
        // comes back instead of the result flow.
        if (MNBattle.instance.TEST_MODE && CvsBattleMapTool.instance != null)
        {
            CvsBattleMapTool.instance.CvsSetActive(true);

            Destroy(MNBattle.instance._myBaseChar.gameObject);
            Destroy(MNBattle.instance._enemyBaseChar.gameObject);

#region waitM
            MNBattle.instance.TestModeEnd();

            MNBattle.instance._myList.Clear();
            MNBattle.instance._enemyList.Clear();

            MNMapTool.instance._eTestMode = eTestMode.EditMode;
            #endregion
            return;
        }

        CvsBattle.instance.OffFinishSkill();

        if (TutorialManager.instance != null)
        {
            TutorialManager.instance.EndGuide();
        }

        // Set before anything else so that DeathCheck, the first check here and other battle code
        // stop reacting while the end plays.
        MNUserData.instance._battleEnd = true;  //게임 끝. 연출.. 기다리는 시간동안 캐릭트들을 애니메이션을 방지하기 위해 셋팅한다.
        // The player won when the losing side, this object, is the enemy.
        MNUserData.instance._recentBattleResult = (_teamType == eTeamType.Enemy);
        MNBattle.instance.StopUpdate();
        CvsBattle.instance.GameEndReset();

        // Both the Unity coroutines and the MovementEffects coroutines are stopped, so pauses such
        // as StopForAWhile cannot restart units.
        StopAllCoroutines();
        MovementEffects.Timing.KillCoroutines();

        CvsBattle.instance._goTouchLock.SetActive(true);

        Sequence dotSq = DOTween.Sequence();

        // A base kill zooms on the loser and plays the destruction sound. At 0.6 s the losing side
        // plays Death and the winning side walks on with _gameEnd set.
        if (timeOut == false)
        {
            HeroCameraZoom.instance.Zoom(_teamType);
            MGSound.instance.playEff("tws_sfx_common_tower_destroy", 1f, false);
            dotSq.InsertCallback(0.6f, delegate //기지
            {
                eState myState = eState.Move;    //자기 편 캐릭터
                eState enemyState = eState.Move; //상대편 캐릭터
                if (_teamType == eTeamType.Enemy)
                {   //상대편 모든 유닛들의 애니메이션 상태를 Death로 바꾼다.
                    enemyState = eState.Death;
                }
                else
                {   //나의 모든 유닛들의 애니메이션 상태를 Death로 바꾼다.
                    myState = eState.Death;
                }

                //상대편의 모든 유닛들의 상태를 멈추고, 애니메이션 상태를 바꾼다.
                for (var i = 0; i < MNBattle.instance._enemyList.Count; i++)
                {
                    // Objects are killed outright. Death removes them from the list through
                    // ResetObj, so i is stepped back to visit the unit that moved into this slot.
                    var tmp = i;
                    MNBattle.instance._enemyList[tmp]._stop = true;
                    if (MNBattle.instance._enemyList[tmp]._myStats.type == eUnitType.Unit || MNBattle.instance._enemyList[tmp]._myStats.type == eUnitType.Object)
                    {
                        if (MNBattle.instance._enemyList[tmp]._myStats.type == eUnitType.Object)
                        {
                            int enemyCount = MNBattle.instance._enemyList.Count;
                            MNBattle.instance._enemyList[tmp].Death();
                            if (MNBattle.instance._enemyList.Count < enemyCount)
                                i--;
                        }
                        else
                        {
                            //상대편은 걸어나가게 호출
                            if (enemyState != eState.Death)
                                MNBattle.instance._enemyList[tmp]._gameEnd = true;  //true로 돌리면 그 캐릭트만 걸어나간다.
                            else //졌을 떄는 HP Visible 꺼준다.
                                MNBattle.instance._enemyList[tmp]._hpBar.gameObject.SetActive(false);

                            // Setting _myState to None first makes SetAnimation play even when the
                            // unit was already in Move, since Move loops and would be skipped.
                            MNBattle.instance._enemyList[tmp]._myState = eState.None; //이상태가 없으면 enemyMoveTarget 호출이 안됨. 캐릭트가 class형태일 경우 메모리 위치가 새로 생김
                            MNBattle.instance._enemyList[tmp].SetAnimation(enemyState);// 애니메이션도 뛰는 모션인 Move로 바뀌게 되어있다.

                            MNBattle.instance._enemyList[tmp]._enemyCheckTarget = null; // enemyCheckTarget 잡아준것 풀어줌.
                        }
                    }

                }

                for (var i = 0; i < MNBattle.instance._myList.Count; i++)
                {
                    var tmp = i;
                    MNBattle.instance._myList[tmp]._stop = true;
                    if (MNBattle.instance._myList[tmp]._myStats.type == eUnitType.Unit || MNBattle.instance._myList[tmp]._myStats.type == eUnitType.Object)
                    {
                        if (MNBattle.instance._myList[tmp]._myStats.type == eUnitType.Object)
                        {
                            int myCount = MNBattle.instance._myList.Count;
                            MNBattle.instance._myList[tmp].Death();
                            if (MNBattle.instance._myList.Count < myCount)
                                i--;
                        }
                        else
                        {
                            if (myState != eState.Death) //자기편 캐릭터
                                MNBattle.instance._myList[tmp]._gameEnd = true;
                            else
                                MNBattle.instance._myList[tmp]._hpBar.gameObject.SetActive(false);

                            MNBattle.instance._myList[tmp]._myState = eState.None;
                            MNBattle.instance._myList[tmp].SetAnimation(myState);

                            MNBattle.instance._myList[tmp]._enemyCheckTarget = null;
                        }
                    }

                }
            }).SetUpdate(true);
        }
        else
        {
            for (var i = 0; i < MNBattle.instance._enemyList.Count; i++)
            {
                var tmp = i;
                MNBattle.instance._enemyList[tmp]._stop = true;
                MNBattle.instance._enemyList[tmp]._myState = eState.None;
                MNBattle.instance._enemyList[tmp].SetAnimation(eState.Idle);
                MNBattle.instance._enemyList[tmp]._enemyCheckTarget = null;
            }

            for (var i = 0; i < MNBattle.instance._myList.Count; i++)
            {
                var tmp = i;
                MNBattle.instance._myList[tmp]._stop = true;
                MNBattle.instance._myList[tmp]._myState = eState.None;
                MNBattle.instance._myList[tmp].SetAnimation(eState.Idle);
                MNBattle.instance._myList[tmp]._enemyCheckTarget = null;
            }

            DOTween.To(() => Time.timeScale,
                       x => Time.timeScale = x,
                       0.35f, 0.7f).SetUpdate(true);
        }

        float delay = 2.5f;
        dotSq.InsertCallback(delay, delegate {
            //Time.timeScale 원래대로
            if (timeOut == true)
            {
                // Restores normal speed over about 1.28 s after a timeout.
                DOTween.To(() => Time.timeScale,
                           x => Time.timeScale = x,
                           1f, 1.2750001f).SetUpdate(true);
            }

            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                // A PvP result is sent as 1 to 0 for the winner, together with the current arena
                // score and the pending score change.
                var myScore = 0;
                var enemyScore = 0;
                var score = MNUserData.instance._arenaUserData.score;
                var changeScore = MNUserData.instance._arenaMyScoreTemp;

                if (_teamType == eTeamType.Enemy)
                {
                    myScore = 1;
                    enemyScore = 0;

                    CvsArena.instance._updateStarStoneGauge = true;
                }
                else
                {
                    myScore = 0;
                    enemyScore = 1;
                }

                // The server reply closes the battle and opens the result screen. The queue is
                // sent both inside the callback and right after the request so queued packets go
                // out.
                MNNetwork.instance.Protocol_pve_end_Req(myScore, enemyScore, changeScore, score, delegate {
                    MovementEffects.Timing.KillCoroutines();

                    StopAllCoroutines();

                    MNBattle.instance.End();

                    MNNetwork.instance.SendFirstPacketInProtocolQueue();

                    MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, true, null);
                    CvsResult.instance.Init(_teamType);
                });

                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
            else
            {
                MNUI.instance.OnActiveCanvas(eCanavs.PopupBattleContinue, true, null);
                PopupBattleContinue.instance.Init(_teamType);
            }

        }).SetUpdate(true);
    }

    /// <summary>
    /// Strongpoints draw hp on the tower slider for their team (_teamTypeTemp), and everything else
    /// refreshes its own hp bar. The fraction is current hp over _beforeHp: 300 of 1200 gives 0.25.
    /// </summary>
    public virtual void UpdateHp(bool tween = true) //environment : stone 에서 참조.
    {
        if (Util.IsStrongPoint(this))
        {
            Slider sldHp = null;
            Slider sldFx = null;
            Text txtHp = null;

            if (CvsBattle.instance != null)
            {

                #region waitM

                if (_teamTypeTemp == eTeamType.Enemy)
                {
                    sldHp = CvsBattle.instance._sldEnemyTower;
                    sldFx = CvsBattle.instance._sldEnemyTowerFx;
                    txtHp = CvsBattle.instance._txtEnemyHp;
                }
                else
                {
                    sldHp = CvsBattle.instance._sldMyTower;
                    sldFx = CvsBattle.instance._sldMyTowerFx;
                    txtHp = CvsBattle.instance._txtMyHp;
                }
                #endregion

                // The fraction is taken before hp is clamped, so a negative hp gives a negative
                // value, which is clamped to 0 below.
                float per = (float)_myStats.hp / (float)_beforeHp;

                if (_myStats.hp < 0)
                    _myStats.hp = 0;

                txtHp.text = string.Format("{0}/{1}", _myStats.hp, _beforeHp);

                CvsBattle.instance.RefreshArenaHpPercent(_teamTypeTemp);

                if (per <= 0)
                    per = 0;

                sldHp.value = per;

                // The main slider jumps at once. The effect slider tweens toward the new value
                // over 0.45 s, showing a trailing loss, except at 0, where it snaps.
                if (per <= 0)
                {
                    sldFx.value = per;
                }
                else
                {
                    sldFx.DOValue(per, 0.45f);
                }
            }
        }
        else
        {
            if (_hpBar != null)
                _hpBar.RefreshHp(tween);
        }
    }

    /// <summary>
    /// Heals dotheal once per second while hp is below max. The timer keeps running at full hp, so
    /// the first tick after damage can come almost at once. The amount is truncated to int and the
    /// result capped at _beforeHp.
    /// </summary>
    public virtual void UpdateGet_dotheal(float dotheal)
    {
        _dotHealTimer += Time.deltaTime;

        if (_myStats.hp < _beforeHp)
        {
            if (_dotHealTimer > 1f)
            {
                _myStats.hp += (int)dotheal;
                if (_myStats.hp > _beforeHp)
                    _myStats.hp = _beforeHp;

                _dotHealTimer = 0f;

                UpdateHp();
            }
        }
    }

    /// <summary>
    /// Destroys every child under the center point, such as attached effects, when a pooled unit is
    /// reset.
    /// </summary>
    public void ResetCenterChildObj()
    {
        if (_centerPos != null)
        {
            for (var i = 0; i < _centerPos.childCount; ++i)
            {
                Destroy(_centerPos.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Gives wild points when a unit dies, shared out over the units a card summons. The option
    /// value is divided as an int before conversion: 10 with a summonCount of 3 gives 3. Enemy
    /// kills add the battle's extra soul count first.
    /// </summary>
    protected void GetHeroSkillSoul()
    {
        if (_myStats.summonCount == 0)
            return;

        if (_myStats.type != eUnitType.Unit)
            return;

        if (_getSoul)
            return;

        float pointCount = 0;
        if (_teamTypeTemp == eTeamType.My)
        {
            pointCount = int.Parse(MNSpecData.instance.GetOption(eOptionType.AlGetSoul).option_value) / _myStats.summonCount;
        }
        else
        { //eTeamType.Enemy
            pointCount = (int.Parse(MNSpecData.instance.GetOption(eOptionType.EmGetSoul).option_value) + MNBattle.instance._additiveGettingSoulCount) / _myStats.summonCount;
        }

        SouldMoveToHeroSkill(pointCount);
    }

    private void SouldMoveToHeroSkill(float pointCount)
    {
        // No souls in the first two stages before tutorial step 5, unless test mode is on.
        if (MNBattle.instance._stageData.specStageData.idx <= 2 && MNUserData.instance.tutorial_step < 5 && !MNBattle.instance.TEST_MODE)
            return;
        if (_myStats.summonCount == 0)
            return;

        // PvP adds the points to both teams at once; other modes fly a soul orb to the UI first
        // and add the points when it arrives.
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            CvsBattle.instance.WildPointUp(pointCount, eTeamType.My);
            CvsBattle.instance.WildPointUp(pointCount, eTeamType.Enemy);
        }
        else
        {
            MGSound.instance.playEff("tws_sfx_common_get_soul");

            //자잘한 유닛
            GameObject soul = MNObjectPool.Instance.PopFromPool("FX_SoulorbYellow", null);
            // A card that summons one unit shows a large orb (1.5); multi-unit cards show a
            // smaller one (0.75).
            soul.GetComponent<ParticleScaleEdit>().Init(_myStats.summonCount == 1 ? 1.5f : 0.75f);

            Transform trans = soul.transform;
            trans.SetParent(CvsBattle.instance.transform);
            trans.localScale = new Vector3(1, 1, 1);

            Vector3 pos = (_centerPos != null) ? _centerPos.position : _transform.position;
            Vector3 screenPos = CvsBattle.instance._camInGame.WorldToScreenPoint(pos);
            trans.position = UnityEngine.Camera.main.ScreenToWorldPoint(screenPos);

            soul.GetComponent<TrailReset>().OnClearTrail();

            // A random ease from Linear through InOutQuad, which assumes those enum values are
            // consecutive, so several orbs from one wave do not move in step.
            Ease eTweenType = (Ease)UnityEngine.Random.Range((int)Ease.Linear, (int)Ease.InOutQuad + 1);

            trans.DOLocalPath(Util.GetRandomSoulPos(trans.localPosition, _rNo, true), UnityEngine.Random.Range(0.6f, 1.2f), PathType.CatmullRom, PathMode.TopDown2D, 1, null)
                .SetEase(eTweenType).OnComplete(delegate
                {
                    CvsBattle.instance.WildPointUp(pointCount, eTeamType.My);
                    CvsBattle.instance.WildPointUp(pointCount, eTeamType.Enemy);

                    MNObjectPool.Instance.PushToPool("FX_SoulorbYellow", soul, null);
                    MGSound.instance.playEff("tws_sfx_common_get_soul");

                });
        }
    }

    /// <summary>
    /// Returns this object to the pool under _name, reset to opaque white first. OrcChampion also
    /// turns off its _sg component.
    /// </summary>
    public void PushObj()
    {
        if (_myAnimation != null && _myAnimation.skeleton != null)
        {
            SetSpineColor(new Color(1f, 1f, 1f, 1f));
        }
        if(_myStats.eCard == eCard.OrcChampion)
        {
            ((CharOrcChampion)this)._sg.enabled = false;
        }
        MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
    }

    /// <summary>
    /// Detaches the unit from the battle: it drops provoke, CC, shield, child effects and shadow,
    /// and removes it from the pig list and, unless listRremove is false, from its team list.
    /// Attack and GameEnd rely on this removal when they step back their loop index.
    /// </summary>
    public void ResetObj(bool listRremove = true)
    {
        _provTarget = null;

        if (MNBattle.instance != null)
        {
            if (MNBattle.instance._pigList.Contains(this))
                MNBattle.instance._pigList.Remove(this);
        }

        if (_goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke, null);
            _goFxProvoke = null;
        }

        if (_ccSkill != null) _ccSkill.ExitCC(true);

        RemoveProtected();

        ResetCenterChildObj();

        if (_goShaodw != null) _goShaodw.SetActive(false);

        if (_teamType == eTeamType.Enemy && listRremove)
        {
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (_teamType == eTeamType.My && listRremove)
        {
            MNBattle.instance._myList.Remove(this);
        }
    }

    //캐릭터 사망.
    public override void Death()
    {
        // A pig that has already started its death is not processed a second time.
        if (_ccPig != null && _ccPig._death) return;   //돼지 애니메이션 두번 들어오면 안되서 추가함 

        _isDeath = true;

        // Runs before the death animation, so the unit leaves the team list at once and can no
        // longer be targeted.
        ResetObj();

        if (CvsBattle.instance != null)
        {
            GetHeroSkillSoul();
        }

        // Pigs use their own death handling instead of the animation and pooling below.
        if (_ccPig != null)
        {
            _ccPig.DeathPig();

            return;
        }

        // Without an animation there is nothing to play, so the object goes straight back to the
        // pool.
        if (_myAnimation != null) SetAnimation(eState.Death);
        else
        {
            MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
            return;
        }

        // The wait comes from the Spine "Death" clip; with no such clip it is 0 and the fade
        // begins at once.
        float deathTime = 0f;
        if (_myAnimation != null && _myAnimation.skeleton != null && _myAnimation.skeleton.Data != null)
        {
            var anim = _myAnimation.skeleton.Data.FindAnimation("Death");
            if (anim != null)
                deathTime = anim.Duration;
        }

        Sequence dotSq = DOTween.Sequence();
        dotSq.InsertCallback(deathTime, delegate
        {
            if (_myAnimation != null)
            {
                // After the death clip the unit turns invisible (alpha 0), and a non-looping Move
                // replaces the Death pose so the pooled skeleton is not left on its last frame.
                SetSpineColor(new Color(1f, 1f, 1f, 0f));
                _myAnimation.state.SetAnimation(0, "Move", false);
            }
        });

        dotSq.InsertCallback(deathTime + 0.5f, delegate
        {
            if (_myAnimation != null && _myAnimation.skeleton != null)
            {
                // Color is restored to opaque before pooling so the next summon of this object is
                // visible.
                SetSpineColor(new Color(1f, 1f, 1f, 1f));
            }

            MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
        });
    }

    //==============================================================================================
    // 스킬 관련
    //==============================================================================================
    public virtual void SkillEffect(float stopSecBeforeSkill = 0.25f, Action callback = null)
    {
        Vector3 vPos = new Vector3(0, skillEffPosCalibration[(int)_eUnitSize], 0);

        GameObject effStart = MNObjectPool.Instance.PopFromPool("FX_Skill_Start", null);
        effStart.transform.SetParent(_transform);
        effStart.transform.localScale = Vector3.one * skillEffectScale[(int)_eUnitSize];
        effStart.transform.localPosition = _centerPos.localPosition + vPos;

        if (stopSecBeforeSkill > 0f)
            Timing.RunCoroutine(StopForAWhile(stopSecBeforeSkill, callback));
    }

    /// <summary>
    /// Same as the overload above, but at a given local position with no size-based offset.
    /// </summary>
    public virtual void SkillEffect(Vector3 effectPosition, float stopSecBeforeSkill = 0.25f, Action callback = null)
    {
        GameObject effStart = MNObjectPool.Instance.PopFromPool("FX_Skill_Start", null);
        effStart.transform.SetParent(_transform);
        effStart.transform.localScale = Vector3.one * skillEffectScale[(int)_eUnitSize];
        effStart.transform.localPosition = effectPosition;

        if (stopSecBeforeSkill > 0f)
            Timing.RunCoroutine(StopForAWhile(stopSecBeforeSkill, callback));
    }

    /// <summary>
    /// Holds the unit still: _stop blocks the FSM in FixedUpdate, and the animation's timeScale is
    /// forced to 0 every frame until sec has passed. It then restores the saved timeScale, clears
    /// _stop and calls the callback.
    /// </summary>
    protected IEnumerator<float> StopForAWhile(float sec, Action callback = null)
    {
        _stop = true;

        var temp = _myAnimation.timeScale;

        var collapseSec = 0f;
        while (collapseSec < sec)
        {
            collapseSec += Time.deltaTime;
            _myAnimation.timeScale = 0f;
            yield return Timing.WaitForOneFrame;
        }

        _myAnimation.timeScale = temp;

        _stop = false;

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Turns the haste trail on or off; repeated calls with the same value do nothing. The effect
    /// faces left for enemies, follows the center point when there is one, and is placed at the
    /// unit's position.
    /// </summary>
    public void SetDashEffect(bool bOnOff = false)
    {
        if (bOnOff)
        {
            if (_dashEffObj == null)
            {
                _dashEffObj = MNObjectPool.Instance.PopFromPool("FX_Haste_Loop", null);
                _dashEffObj.GetComponent<ParticleScaleEdit>().Init(_centerPos != null ? _centerPos.localScale.x : 1f);

                if (_teamType == eTeamType.Enemy)
                {
                    _dashEffObj.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    _dashEffObj.transform.localScale = new Vector3(1, 1, 1);
                }

                if (_centerPos != null)
                    _dashEffObj.transform.SetParent(_centerPos);
                else
                    _dashEffObj.transform.SetParent(_transform);

                _dashEffObj.transform.position = _transform.position;
            }
        }
        else
        {
            if (_dashEffObj != null)
            {
                MNObjectPool.Instance.PushToPool("FX_Haste_Loop", _dashEffObj, null);
                _dashEffObj = null;
            }
        }
    }
    //===========================================================================================//
    //== FSM (finite State Machine)==//
    //===========================================================================================//
    public void StartFSM()
    {
        _initPos = _transform.position;

        if (_goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke, null);
        }
        _goFxProvoke = null;

        if (_goBaseSpine != null) _goBaseSpine.SetActive(true);

        if(_goBaseDeathSpine != null) _goBaseDeathSpine.SetActive(false);

        RemoveProtected();

        // Idle is set first so SetAnimation(Move) is not skipped when a reused object was left in
        // Move.
        _myState = eState.Idle;
        SetAnimation(eState.Move);
    }

    /// <summary>
    /// Clears per-life flags and returns the bless effect under the pool key that matches the card,
    /// Paladin's own key or the shared second key.
    /// </summary>
    public void DataReset()
    {
        if (_goBless != null)
        {
            if (_eCard == eCard.Paladin)
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill", _goBless, null);
            else
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", _goBless, null);

            _goBless = null;
        }

        _getSoul = false;
        _knockBack = false;
        _stun = false;
        _protected = false;
        _moveLock = 0;

        _gameEnd = false;
    }

    /// <summary>
    /// Called by Spine when any track's clip completes; derived cards decide what follows.
    /// </summary>
    public virtual void EndSpine(Spine.TrackEntry trackEntry)
    {
    }

    //Spine Events
    protected virtual void Event(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals("Attack_Start"))
        {
            Attack();
        }
        else if (e.Data.Name.Equals("AniEnd_Attack"))
        {
            DelayAfter();
        }
        else if (e.Data.Name.Equals("Attack_Shoot"))
        {
            Shoot();
        }
        else if (e.Data.Name.Equals("Skill_Start"))
        {
            Skill();
        }
        else if (e.Data.Name.Equals("Skill_End"))
        {
            DelayAfterSkill();
        }
    }

    /// <summary>
    /// Enters the pre-attack wait; UpdateDelay fires the attack after attackReady seconds.
    /// </summary>
    public virtual void Delay()
    {
        _delayTime = 0f;
        SetAnimation(eState.Delay);
    }

    //공격하고 있는 시간
    public virtual void DelayAfter()
    {
        if (_myAnimation != null)
        {
            _myAnimation.timeScale = 1;
        }

        if (_aniAttackDuration != 0 && (_aniAttackDuration > GetAttackSpeed()))
        {
            //아직 남아있다면
            if (EnemyCheck())
            {
                SetAttack();
                return;
            }
            else
            {
                SetAnimation(eState.Move);
                return;
            }
        }

        // This works out to _aniAttackDuration, so UpdateDelayAfter waits only the remainder: with
        // an attack speed of 1.5 and a 0.6 s clip, the next attack starts 0.9 s later.
        _delayTime = GetAttackSpeed() - (GetAttackSpeed() - _aniAttackDuration);
        SetAnimation(eState.DelayAfter);
    }

    /// <summary>
    /// Deals one swing. The provoke target is hit first, then the enemy list is scanned. Siege
    /// units (targetPos Object) hit only the first building or strongpoint in range. Others hit up
    /// to attackMaxCount eligible targets, with CC applied before damage. Returns how many targets
    /// were hit.
    /// </summary>
    public virtual int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        //도발_공격
        int attackedCount = ProvokAttack();

        if (_myStats.targetPos == eSummonPos.Object)
        {
            List<CharCharacter> enemyList = null;
            if (_teamType == eTeamType.My)
            {
                enemyList = MNBattle.instance._enemyList;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                enemyList = MNBattle.instance._myList;
            }

            // Siege path. The provoke hit is not counted here, and the loop ends after the first
            // building in range whatever the outcome.
            for (var i = 0; i < enemyList.Count; ++i)
            {
                if (enemyList[i]._myStats.type == eUnitType.Object || enemyList[i]._myStats.type == eUnitType.Strongpoint)
                {
                    if (HitTest(enemyList[i], (GetAttackRange() + addAttackRange)))
                    {
                        if (enemyList[i] == null)
                            break;

                        int listCount = enemyList.Count;

                        // The extra CC is applied only if the building survived and the list did
                        // not shrink; a kill or a removal skips it.
                        if (!enemyList[i].BeHit(this, null, 0, ""))  //디버프가 들어있으니 hit처리 
                        {
                            if (listCount == enemyList.Count)
                            {
                                if (enemyList[i]._ccSkill != null)
                                {
                                    if (null != ccDataList)
                                    {
                                        for (int j = 0; j < ccDataList.Length; j++)
                                        {
                                            if (listCount == enemyList.Count)
                                            {
                                                enemyList[i]._ccSkill.AddCC(ccDataList[j]);
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        }

                        break;
                    }
                }
            }
        }
        else
        {
            List<CharCharacter> enemyList = null;
            if (_teamType == eTeamType.My)
            {
                enemyList = MNBattle.instance._enemyList;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                enemyList = MNBattle.instance._myList;
            }

            for (var i = 0; i < enemyList.Count; ++i)
            {
                // The provoke hit counts toward attackMaxCount, so a single-target unit that hit
                // its provoker stops here.
                if (attackedCount >= _myStats.attackMaxCount)
                {
                    break;//공격할 수 있는 만큼 공격했으면 나가라
                }
                else
                {
                    if (attackedCount >= 1 && (enemyList[i] == _provTarget)) continue; //스킬 여러 명에게 공격들어갈 때, 이미 도발 대상을 때렸는데 다시 때리지 않는다.

                    // A single-target flyer never spends its only hit on a building.
                    if (_myStats.summonPos == eSummonPos.Flying && enemyList[i]._myStats.type == eUnitType.Object && _myStats.attackMaxCount <= 1) continue; //하늘에 있는게 건물이 아니고(예: 유닛) 공격 1회수 인데 건물을 때리면 무조건 맞으니가 넘긴다.

                    if (HitTest(enemyList[i], (GetAttackRange() + addAttackRange)))
                    {
                        // Ground targets can always be hit; flying targets only by units aimed at
                        // All or Flying.
                        if ((enemyList[i]._myStats.summonPos == eSummonPos.Ground) ||
                        (enemyList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (enemyList[i]._teamType != eTeamType.None)
                            {
                                if (enemyList[i]._ccSkill != null)
                                {
                                    int listCount = enemyList.Count;

                                    if(ccDataList != null)
                                    {
                                        for(var iCCData = 0; iCCData < ccDataList.Length; ++iCCData)
                                        {
                                            enemyList[i]._ccSkill.AddCC(ccDataList[iCCData]);
                                        }
                                    }
                                    // CC is applied before damage, so effects such as a shield or
                                    // a killing debuff change the BeHit below.
                                    if (ccData != null) enemyList[i]._ccSkill.AddCC(ccData);

                                    //beHit 함수가 어떤 이유로 인해 호출되지 않았을 때 다음 loop를 돌리지 않는데, beHit 가 불릴때도 update를 해주게끔
                                    if (listCount != enemyList.Count)
                                    {
                                        int tempLoop = listCount - enemyList.Count;

                                        i -= tempLoop; //적이 스킬을 사용했을 상황이 아니면 무조건 몬스터한명에게만 디버프를 멕일때임, 적 스킬을 탄 상황에서 캐릭터가 죽지 않은 경우에는 리스트 하나가 남았으니까 다시 loop를 돌림
                                        continue;
                                    }
                                }

                                //여전하 같으면 물리적인 데미지로 충돌... //아니면 아군 충돌이라 넘어감 (나와 다른팀)
                                if (enemyList[i].BeHit(this, ccData, addDamage, hitEffectName))
                                {
                                    i--;
                                }

                                attackedCount++;

                            }
                        }
                    }
                }
            }
        }
        return attackedCount;
    }

    /// <summary>
    /// Hits the provoke target when it is in attack range and targetable; returns 1 for a hit,
    /// otherwise 0. It sends no CC and no extra damage.
    /// </summary>
    public int ProvokAttack()
    {
        if (_provTarget != null)
        {
            if (HitTest(_provTarget))
            {
                if ((_provTarget._myStats.summonPos == eSummonPos.Ground) ||
                     (_provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (_provTarget._teamType != eTeamType.None)
                    {
                        _provTarget.BeHit(this, null, 0, "");
                        return 1;
                    }
                }
            }
        }

        return 0;
    }

    public virtual void Shoot() { }

    /// <summary>
    /// One walking step: when a target is in range the unit switches to Delay and does not move
    /// this frame. Otherwise it moves along x by speed times direction times frame time.
    /// </summary>
    public virtual void Move()
    {
        if (null != _myAnimation)
        {
            _myAnimation.timeScale = 1f;
        }

        //지금 사거리 안으로 들어 오는지
        if (EnemyCheck())
        {
            Delay();
            return;
        }

        _transform.position = new Vector3(_transform.position.x + (GetMoveSpeed() * _direction * Time.deltaTime),
                                            _transform.position.y,
                                            _transform.position.z);
    }

    public virtual void Stun()
    {

    }

    public virtual void Skill() { }

    /// <summary>
    /// After a skill's end event the animation speed is reset, and the unit attacks again or
    /// resumes walking.
    /// </summary>
    public virtual void DelayAfterSkill()
    {
        if (_myAnimation != null)
        {
            _myAnimation.timeScale = 1f;
        }

        if (EnemyCheck()) { SetAttack(); return; }
        else { SetAnimation(eState.Move); return; }
    }

    public virtual void MoveProjectile() { }
    public virtual void MoveAttack2() { }

    // 공격 범위안에 적이 있는지 검사
    public virtual bool EnemyCheck()
    {
        if (_myStats.targetPos == eSummonPos.Object)
        {
            // Facing is updated first so later range tests see the current direction.
            MoveDrectionCheck();

            List<CharCharacter> enemyList = null;
            if (_teamType == eTeamType.My)
            {
                enemyList = MNBattle.instance._enemyList;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                enemyList = MNBattle.instance._myList;
            }

            for (var i = 0; i < enemyList.Count; ++i)
            {
                if (enemyList[i]._myStats.type == eUnitType.Object || enemyList[i]._myStats.type == eUnitType.Strongpoint)
                {
                    // Siege units always use detect range here, not attack range.
                    if (HitTest(enemyList[i], 0f, false, eTeamType.None, false, true))
                        return true;
                }
            }
        }
        else
        {
            //내 바라보는 방향 체크
            #region waitM

            MoveDrectionCheck();

            if (_provTarget != null && !_provTarget._isDeath)   //도발당함(타겟)
            {
                // Moving units test with detect range and standing ones with attack range
                // (IsMoving is passed as detectRange), so walkers stop a little early.
                if (HitTest(_provTarget, 0f, false, eTeamType.None, false, IsMoving()))
                {
                    if ((_provTarget._myStats.summonPos == eSummonPos.Ground) ||
                         (_provTarget._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (_provTarget._teamType != eTeamType.None)
                        {
                            _enemyCheckTarget = _provTarget;
                            return true;
                        }
                    }
                }
            }
            else
            {
                bool enemyCheckReturn = false;

                List<CharCharacter> enemyList = null;
                if (_teamType == eTeamType.My)
                {
                    enemyList = MNBattle.instance._enemyList;
                }
                else if (_teamType == eTeamType.Enemy)
                {
                    enemyList = MNBattle.instance._myList;
                }

                for (var i = 0; i < enemyList.Count; ++i)
                {
                    // Flyers never stop for buildings, and spike traps never stop anyone.
                    if (_myStats.summonPos == eSummonPos.Flying && enemyList[i]._myStats.type == eUnitType.Object) continue; //하늘에 있으면 건물은 넘긴다.

                    if(enemyList[i]._eCard == eCard.SpikeTrap) continue;

                    if (HitTest(enemyList[i], 0f, false, eTeamType.None, false, IsMoving()))
                    {
                        // Same rule as in Attack: ground targets always count, and flying targets
                        // only for units aimed at All or Flying.
                        if ((enemyList[i]._myStats.summonPos == eSummonPos.Ground) ||
                            (enemyList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (enemyList[i]._teamType != eTeamType.None)
                            {
                                enemyCheckReturn = true;

                                // The first eligible enemy in list order wins, not the nearest.
                                _enemyCheckTarget = enemyList[i];

                                break;
                            }
                        }
                    }
                }

                return enemyCheckReturn;
            }
            #endregion
        }

        return false;
    }

    //적과 나의 거리 체크
    public virtual bool HitTest(CharCharacter target, float myAttackRange = 0f,
                                bool backAttack = false,
                                eTeamType targetTeam = eTeamType.None,
                                bool checkY = false,
                                bool detectRange = false)
    {
        if (_transform == null)
            return false;

        //일정거리내에 있는지 체크
        if (target == null)
            return false;

        bool hit = false;
        // A range of 0 means default: attack range, or detect range when detectRange is set. A
        // real 0-range check cannot be made.
        if (myAttackRange == 0)
        {
            if (detectRange == false)
            {
                myAttackRange = GetAttackRange();
            }
            else
            {
                myAttackRange = GetDetectRange();
            }
        }

        // Without an explicit team, the target's own team chooses the direction; a target with
        // team None matches neither branch and is never hit.
        if (targetTeam == eTeamType.None)
        {
            targetTeam = target._teamType;
        }

        // Enemy targets lie toward +x (right), so the reach extends upward from the attacker's
        // position. The same branch is used for any y check.
        if (checkY || targetTeam == eTeamType.Enemy)
        {

            float position = checkY ? _transform.position.y : _transform.position.x;
            if (_centerPos != null)
                position = checkY ? _centerPos.position.y : _centerPos.position.x;

            float attackPosMin = position - (backAttack ? myAttackRange : 0);
            float attackPosMax = position + myAttackRange;


            float targetPosition = checkY ? target._transform.position.y : target._transform.position.x;
            if (target._centerPos != null)
                targetPosition = checkY ? target._centerPos.position.y : target._centerPos.position.x;
            float targetPosMin = targetPosition - target._myStats.hitRange;
            float targetPosMax = targetPosition + target._myStats.hitRange;

            if (attackPosMin <= targetPosMax &&
                attackPosMax >= targetPosMin)
            {
                hit = true;
            }
            else
            {
                hit = false;
            }
        }
        else if (targetTeam == eTeamType.My)
        {
            float position = checkY ? _transform.position.y : _transform.position.x;
            if (_centerPos != null)
                position = checkY ? _centerPos.position.y : _centerPos.position.x;

            float attackPosMax = position + (backAttack ? myAttackRange : 0);
            float attackPosMin = position - myAttackRange;


            float targetPosition = checkY ? target._transform.position.y : target._transform.position.x;
            if (target._centerPos != null)
                targetPosition = checkY ? target._centerPos.position.y : target._centerPos.position.x;
            float targetPosMin = targetPosition - target._myStats.hitRange;
            float targetPosMax = targetPosition + target._myStats.hitRange;
            if (attackPosMax >= targetPosMin &&
                attackPosMin <= targetPosMax)
            {
                hit = true;
            }
            else
            {
                hit = false;
            }
        }

        // Projectiles also need overlap on y: a second call with checkY and backAttack tests [y -
        // range, y + range] against the target's y span.
        if (_myStats.type == eUnitType.Projectile && hit == true && checkY == false)
        {
            hit = HitTest(target, myAttackRange, true, targetTeam, true);
        }

        return hit;
    }

    //  공격 모션 세팅
    public virtual void SetAttack()
    {
        if (_myAnimation == null)
            return;

        SetAnimation(eState.Attack);

        if (_aniAttackDuration != 0 && (_aniAttackDuration > GetAttackSpeed()))
        {
            _myAnimation.timeScale = (_aniAttackDuration / GetAttackSpeed());
        }
        else
        {
            _myAnimation.timeScale = 1f;
        }
    }

    // 공격 중
    public virtual void AttackIng() { }

    public virtual void UpdateFSM()
    {
    }

    /// <summary>
    /// Advances a queued sequence only while one is running; a max delay of 0 means idle.
    /// </summary>
    private void UpdateSeqAnimation()
    {
        if (_aniSeqMaxDelay != 0f)
            PlaySeqAnimation();
    }

    //이동하고 있는 방향으로 객체 스케일을 변경
    public virtual void MoveDrectionCheck()
    {
        if (_transform == null) return;

        if (_teamType == eTeamType.None) return; //_teamType을 세팅 하기전에 방향 셋팅을 하려 하면 기지쪽으로 몸을 돌림 그래서 넣었음

        if (MNBattle.instance != null && MNBattle.instance._stageData != null)
        {
            if (MNBattle.instance._stageData.specStageData.modeIdx == 4) return;
        }

        if (_provTarget != null)
        {//도발을 건 대상이 있을 때
            if (_provTarget._transform.position.x < _transform.position.x)
                SetDirection(-1);
            else
                SetDirection(1);

            return;
        }

        Vector3 baseCenter = Vector3.zero;

        if (_teamType == eTeamType.Enemy && MNBattle.instance._myBaseChar != null)
        {
            baseCenter = MNBattle.instance._myBaseChar._transform.position;
        }
        else if (_teamType == eTeamType.My && MNBattle.instance._enemyBaseChar != null)
        {
            baseCenter = MNBattle.instance._enemyBaseChar._transform.position;
        }

        if (baseCenter.x < _transform.position.x)
            SetDirection(-1);
        else
            SetDirection(1);
    }

    /// <summary>
    /// Counts up to attackReady, then attacks when a target is still in range. Otherwise it walks
    /// on, except for a strongpoint that cannot move and has an animation, which idles instead.
    /// </summary>
    public virtual void UpdateDelay()
    {
        MoveDrectionCheck();
        _delayTime += Time.deltaTime;

        if (_myStats.attackReady <= _delayTime)
        {
            if (EnemyCheck())
            {
                SetAttack();
            }
            else
            {
                if (_myStats.moveSpeed == 0 && _myStats.type == eUnitType.Strongpoint && _myAnimation != null)
                    SetAnimation(eState.Idle);
                else
                    SetAnimation(eState.Move);
            }
        }
    }

    /// <summary>
    /// Counts up to the attack interval after a swing, with _delayTime already seeded by
    /// DelayAfter; then attacks again or resumes walking or idling by the same rule as UpdateDelay.
    /// </summary>
    public virtual void UpdateDelayAfter()
    {
        MoveDrectionCheck();
        _delayTime += Time.deltaTime;

        if (GetAttackSpeed() <= _delayTime)
        {
            if (EnemyCheck())
            {
                SetAttack();
            }
            else
            {
                if (_myStats.moveSpeed == 0 && _myStats.type == eUnitType.Strongpoint && _myAnimation != null)
                    SetAnimation(eState.Idle);
                else
                    SetAnimation(eState.Move);
            }
        }
    }

    public virtual void UpdateIdle()
    {
    }

    /// <summary>
    /// Clears a provoke target once it is dead, then keeps the provoke marker in step: it spawns
    /// one when there is a target and none exists, and pools it when the target is gone.
    /// </summary>
    private void UpdateProvokeFxCheck()
    {
        if (_provTarget != null)
        {
            if (_provTarget._myStats.hp <= 0 || _provTarget._myState == eState.Death)
            {
                _provTarget = null;
            }
        }

        if (_provTarget != null && _goFxProvoke == null)
        {
            _goFxProvoke = MNObjectPool.Instance.PopFromPool("EffProvoke", null);
            var trans = _goFxProvoke.transform;
            trans.SetParent(base.transform);
            trans.localScale = new Vector3(1, 1, 1);

            var addVal = 0f;

            //왼쪽을 보고 있는 경우 뒤집기
            trans.localScale = new Vector3(-_direction, trans.localScale.y, trans.localScale.z);
            trans.localPosition = new Vector3((_direction == 1 ? addVal : -addVal), _hpBarPosY + 0.5f, 0);
        }
        else if (_provTarget == null && _goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke, null);
            _goFxProvoke = null;
        }
    }

    /// <summary>
    /// Pools this object under _name without the color reset PushObj does.
    /// </summary>
    public virtual void PushObject()
    {
        MNObjectPool.Instance.PushToPool(_name, gameObject, null);
    }

    //게임 끝났을 때 이기는 유닛이 쓰는 함수임
    protected void GameEndMove()
    {
        if (_gameEnd == true && _myAnimation != null)
        {
            _myAnimation.timeScale = 1f;
            _transform.position = new Vector3(_transform.position.x + (GetMoveSpeed() * _direction * Time.fixedDeltaTime),
                                                 _transform.position.y,
                                                 _transform.position.z);
        };
    }

    /// <summary>
    /// States that count as walking; EnemyCheck then tests with detect range instead of attack
    /// range.
    /// </summary>
    protected bool IsMoving() //지금 움직이고 있니?
    {
        switch (_myState)
        {
            case eState.Move:           //걷기
            case eState.MoveStart:      //점프 전 걷기
            case eState.Run:            //뛰기
            case eState.MoveAttack:     //달리면 서 공격 마무리 할 때
            case eState.Move2:          //걸어가서 소환
                return true;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Per-physics-step driver. Inactive objects skip it, and an object left with no battle returns
    /// itself to the pool. Game-end walking, the FSM hook, the provoke marker, animation sequences
    /// and the castle's dot heal run every step. The state dispatch is skipped while stunned,
    /// knocked back, turned into a pig or stopped.
    /// </summary>
    private void FixedUpdate()
    {
        if (_gameObject != null && !_gameObject.activeSelf) return;

        if (MNBattle.instance == null)
        {
            _enemyCheckTarget = null;
            this.PushObject();
            return;
        }

        if (_gameEnd == true && _myStats.type == eUnitType.Unit) //끝나고 오브젝트 요소가 포함되어있니
        {
            GameEndMove();
        }

		UpdateFSM();

        UpdateProvokeFxCheck();

        UpdateSeqAnimation();

        if (_teamType == eTeamType.My)
        {
            // Only the player's castle heals over time, and only when Init derived a non-zero
            // amount.
            if (_myStats.trait == eUnitTrait.Castle) //성일때만 도트힐 수치 업데이트
            {
                if (_dotHealdamage != 0)
                    UpdateGet_dotheal(_dotHealdamage);
            }
        }

        // Rechecked because the steps above can deactivate or pool this object during this step.
        if (_gameObject != null && _gameObject.activeSelf)
        {
            if (_stun)
                return;
            else if (_knockBack)
            {
                return;
            }
            else if (_ccPig != null)
            {
                return;
            }
            else if (_stop == false)
            {
                switch (_myState)
                {
                    case eState.Delay:          //딜레이 시간
                        UpdateDelay();
                        break;

                    case eState.DelayAfter:     //딜레이 끝날 때 - 공격 애니메이션 속도
                        UpdateDelayAfter();
                        break;

                    case eState.Attack:         //공격 행동
                        AttackIng();
                        break;

                    // An idle unit (for example a standing strongpoint) starts the pre-attack wait
                    // once something is in range.
                    case eState.Idle:
                        if (EnemyCheck())
                        {
                            Delay();
                        }
                        break;
                    case eState.Stun: //기절 or 냉동되어있는 상태
                        Stun();
                        break;
                    case eState.MoveAttack2: //이 상태에서 머물러있을 경우 갈길가라.
                        MoveAttack2();
                        break;
                    // States whose clips drive themselves through Spine events or EndSpine; the
                    // FSM does nothing for them.
                    case eState.Death:
                    case eState.AttackAdd:
                    case eState.MoveEnd:
                    case eState.Death_02_Boom:  //캐릭터별 죽었을 때 애니메이션 : 폭발하고 죽나
                    case eState.Death_01_loop:  //캐릭터별 죽었을 때 애니메이션 : 계속 이동하고 있으니까 그만하고 사라지나
                    case eState.Heal:
                    case eState.Attack2:
                    case eState.start:
                        break;
                    case eState.Move:
                    case eState.MoveStart:
                    case eState.Run:
                    case eState.MoveAttack:
                    case eState.Move2:
                        // Movement is chosen by unit type: units and strongpoints walk,
                        // projectiles use their own flight, and buildings never move but start the
                        // attack wait once a target is in range.
                        if (_myStats.type == eUnitType.Unit || _myStats.type == eUnitType.Strongpoint)
                        {
                            Move();
                        }
                        else if (_myStats.type == eUnitType.Projectile)
                        {
                            MoveProjectile();
                        }
                        else if (_myStats.type == eUnitType.Object)
                        {
                            if (EnemyCheck())
                            {
                                Delay();
                            }
                        }
                        break;
                }

            }
        }
    }
}
