/*
 * Applies, stacks, ticks and removes crowd-control effects and buffs on the CharCharacter on the
 * same GameObject. AddCC is the entry point. It drops effects the unit is immune to or shielded
 * from, and handles move-lock, black-hole and pig effects on the spot. Otherwise it merges a new
 * effect into a running one of the same kind, or passes it to RunCC, which stores it in a per-kind
 * CCData slot, changes stats or visuals, and starts a MEC coroutine or DOTween tween that later
 * undoes the change and clears the slot. Coroutines and tweens are tagged with the kind name plus
 * the character's _rNo and _teamTypeTemp, and ExitCC, ExitBuff and the Off methods use these tags
 * to stop them. InitCC records the team a seduction returns to and clears leftover state through
 * ExitCC.
 */
using DG.Tweening;
using MovementEffects;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharSkillCC : MonoBehaviour
{
    /// <summary>
    /// When true, AddCC refuses every effect except Haste, just as it does for the character's own
    /// _protected flag. Awake and InitCC reset it to false.
    /// </summary>
    public bool _ccProtect = false;

    /// <summary>
    /// Looping effect objects taken from MNObjectPool while their effect runs. OffStun, OffHaste
    /// and OffSeDuction give them back and null these fields.
    /// </summary>
    private GameObject _fxStun;
    private GameObject _fxHaste;
    private GameObject _fxSeduction;

    /// <summary>
    /// Each slot below holds the running CCData of one kind, or null when that kind is not active.
    /// Coroutines read their slot on every pass rather than a copy. So AddCC can swap in new data
    /// to refresh or strengthen a running effect without starting a second coroutine, and clearing
    /// a slot stops the loops that test it.
    /// </summary>
    [HideInInspector]
    public CCData _knockBackData;
    [HideInInspector]
    public CCData _stunData;
    [HideInInspector]
    public CCData _slowData;
    [HideInInspector]
    public CCData _dotData;
    [HideInInspector]
    public CCData _bleedingData;
    [HideInInspector]
    public CCData _intoxicationData;
    [HideInInspector]
    public CCData _burningBuildingData;
    [HideInInspector]
    public CCData _slowAttackData;
    [HideInInspector]
    public CCData _hasteData;
    [HideInInspector]
    public CCData _AirBorneData;
    [HideInInspector]
    public CCData _dotHealData;
    /// <summary>
    /// Set by RunCC for a OneProtect shield and cleared by OffOneProtect. Unlike the slots around
    /// it, it shows in the Inspector.
    /// </summary>
    public CCData _oneProtect;
    [HideInInspector]
    public CCData _seductionData;

    /// <summary>
    /// Found with GetComponent in Awake. Every method here reads and writes state on this
    /// character.
    /// </summary>
    public CharCharacter _charCharacter;
    /// <summary>
    /// Landing point of the current knockback. RunCC works it out and KnockBack reads it once when
    /// it starts.
    /// </summary>
    public Vector3 _endPos;
    /// <summary>
    /// Shield effect object for OneProtect. Two seconds after the shield ends it is returned to the
    /// pool or destroyed.
    /// </summary>
    public GameObject _goFxProtected;
    /// <summary>
    /// Effect kinds that AddCC ignores outright. AddImmuneType keeps it free of duplicates and
    /// InitCC empties it.
    /// </summary>
    private List<eCCType> _immuneType = new List<eCCType>();

    /// <summary>
    /// Team recorded in InitCC. A seduction flips the unit to the other side of this team and then
    /// returns it here.
    /// </summary>
    private eTeamType _originalTeam;
    /// <summary>
    /// Move-speed amount taken by the current poison, kept so that the same amount is given back
    /// even if the poison data is swapped.
    /// </summary>
    private float _intoxicationDebuff;
    /// <summary>
    /// Attack and HP added by the current seduction, kept so that exactly these amounts are taken
    /// off when it ends or is cut short.
    /// </summary>
    private int _seductionBuffAttack;
    private int _seductionBuffHp;

    /// <summary>
    /// Clears every effect slot but does not undo stats, stop coroutines or release senders. Awake
    /// calls it before any effect has run.
    /// </summary>
    private void ResetData()
    {
        _knockBackData = null;
        _stunData = null;
        _slowData = null;
        _dotData = null;
        _bleedingData = null;
        _intoxicationData = null;
        _burningBuildingData = null;
        _slowAttackData = null;
        _hasteData = null;
        _AirBorneData = null;
        _dotHealData = null;
        _oneProtect = null;
        _seductionData = null;
    }

    /// <summary>
    /// Resets the protect flag and links to the character before InitCC or AddCC use it.
    /// </summary>
    void Awake()
    {
        _ccProtect = false;
        _charCharacter = GetComponent<CharCharacter>();

        ResetData();
    }

    /// <summary>
    /// Prepares the component for a fresh life of the unit. It clears immunities and the protect
    /// flag, and records the team a seduction returns to. It then runs ExitCC to stop every
    /// coroutine and tween and release every sender.
    /// </summary>
    public void InitCC()
    {
        _immuneType.Clear();

        _ccProtect = false;

        _originalTeam = _charCharacter._teamType;
        // CharEntity.Init has just reset _myStatsPer, so a haste or poison left from before the
        // unit was pooled has nothing to give back.
        _hasteData = null;
        _intoxicationDebuff = 0f;
        // Uses the default buffExit, so haste, heal-over-time and the shield are cleared as well.
        ExitCC();
    }



    /// <summary>
    /// Starts an effect that AddCC has accepted and not merged. It stores the effect in its slot,
    /// marks it playing, applies any stat change up front, and starts the coroutine or tween that
    /// will end it. Each CCData has one type, so only one of these separate ifs runs. When reached
    /// through AddCC, no effect of the same kind is still running, except a stun or shield that
    /// AddCC has just turned off.
    /// </summary>
    public void RunCC(CCData ccData)
    {
        // Both tweens are killed without completing. This drops the old shield's pending expiry
        // and its delayed clean-up. That clean-up reads _goFxProtected when it fires, so if it
        // stayed alive it would pool or destroy the shield object created just below. Any old
        // object is then destroyed at once.
        if (ccData._type == eCCType.OneProtect)
        {
            // 시간이 아직 남아있으면 무효화 시킨다.
            DOTween.Kill("OneProtect" + GetInstanceID(), false);
            DOTween.Kill("OneProtectDestroyEff" + GetInstanceID(), false);
            if (_goFxProtected != null) GameObject.Destroy(_goFxProtected);

            // Shield object is named from _effName and placed at the animation's position under
            // _centerPos.
            _goFxProtected = MNObjectPool.Instance.PopFromPool("FX_" + ccData._effName + "_Shield_Loop");
            _goFxProtected.transform.SetParent(_charCharacter._centerPos);
            if (_charCharacter._myAnimation != null) _goFxProtected.transform.position = _charCharacter._myAnimation.transform.position;

            // 해골드래곤은 좀 더 위에 나오도록 셋팅
            if (_charCharacter._myStats.eCard == eCard.BoneDragon)
            {
                _goFxProtected.transform.localPosition = new Vector2(_goFxProtected.transform.localPosition.x, _goFxProtected.transform.localPosition.y + 1.5f);
            }

            // Scales the particles by unit size: 1.2 for Large, 1.0 for Middle, 0.7 for Small. Any
            // other size keeps the prefab's scale.
            ParticleScaleEdit particleScaleEdit = _goFxProtected.GetComponent<ParticleScaleEdit>();
            if (particleScaleEdit != null)
            {
                if (_charCharacter._eUnitSize == eMapSize.Large) particleScaleEdit.Init(1.2f);
                if (_charCharacter._eUnitSize == eMapSize.Middle) particleScaleEdit.Init(1.0f);
                if (_charCharacter._eUnitSize == eMapSize.Small) particleScaleEdit.Init(0.7f);
            }

            // Shows the loop part and hides the hit part. OffOneProtect swaps them when the shield
            // breaks or runs out.
            FXHealShield fxHealShield = _goFxProtected.GetComponent<FXHealShield>();
            fxHealShield._goLoop.SetActive(true);
            fxHealShield._goDamage.SetActive(false);

            _oneProtect = ccData;
            ccData._isPlaying = true;
            // After _time seconds the shield ends on its own. The tween id lets a new shield or
            // OffOneProtect cancel this call.
            DOTween.Sequence().InsertCallback(_oneProtect._time, () =>
            {
                OffOneProtect();
            }).SetId("OneProtect" + GetInstanceID());
        }

        // Over-time effects (heal, damage, bleeding, poison, burning) only store their data and
        // start a coroutine. Each tick happens inside that coroutine.
        if (ccData._type == eCCType.DotHeal)
        {
            _dotHealData = ccData;
            ccData._isPlaying = true;
            // The tag joins the kind name, _rNo and _teamTypeTemp, so each unit's effect of each
            // kind has its own name for KillCoroutines.
            Timing.RunCoroutine(DotHeal(), "DotHeal" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        if (ccData._type == eCCType.Dot)
        {
            _dotData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Dot(), "Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        if (ccData._type == eCCType.Bleeding)
        {
            _bleedingData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Bleeding(), "Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        if (ccData._type == eCCType.Intoxication)
        {
            _intoxicationData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Intoxicate(), "Intoxication" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        // Slow takes _value off the move-speed multiplier now, and Slow() adds the same _value
        // back when it ends. Example: _moveSpeedPer 1.0 with _value 0.3 gives 0.7 until the slow
        // ends.
        if (ccData._type == eCCType.Slow)
        {
            _slowData = ccData;
            _charCharacter._myStatsPer._moveSpeedPer -= _slowData._value;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Slow(), "Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        // Same pattern for attack speed. _value is subtracted here and restored by SlowAttack().
        if (ccData._type == eCCType.SlowAttack)
        {
            _slowAttackData = ccData;
            _charCharacter._myStatsPer._attackSpeed -= _slowAttackData._value;
            ccData._isPlaying = true;
            Timing.RunCoroutine(SlowAttack(), "SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }

        // Haste adds _value2 to attack speed and _value to move speed. Haste() or ExitBuff later
        // subtract the same amounts.
        if (ccData._type == eCCType.Haste)
        {
            _hasteData = ccData;

            _charCharacter._myStatsPer._attackSpeed += _hasteData._value2;
            _charCharacter._myStatsPer._moveSpeedPer += _hasteData._value;
            ccData._isPlaying = true;

            // The looping haste effect is created only once. It is sized from _centerPos's x
            // scale, mirrored for enemies, and stays until OffHaste pools it.
            if (_fxHaste == null)
            {
                _fxHaste = MNObjectPool.Instance.PopFromPool("FX_Haste_Loop");
                _fxHaste.GetComponent<ParticleScaleEdit>().Init(_charCharacter._centerPos != null ? _charCharacter._centerPos.localScale.x : 1f);
                if (_charCharacter._teamTypeTemp == eTeamType.Enemy) _fxHaste.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                else _fxHaste.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                if (_charCharacter._centerPos != null) _fxHaste.transform.SetParent(_charCharacter._centerPos);
                else _fxHaste.transform.SetParent(_charCharacter.transform);
                _fxHaste.transform.position = _charCharacter.transform.position;
            }
            Timing.RunCoroutine(Haste(), "Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }

        // Knockback pushes the unit along x by _value against _direction, then clamps so it never
        // ends behind its own spawn point. Example: x 4, _value 1.5 and _direction 1 give 2.5. For
        // a My unit whose spawn is at x 3, Max makes the end 3.
        if (ccData._type == eCCType.KnockBack)
        {
            ccData._curTime = 0;
            _charCharacter._knockBack = true;
            _charCharacter.SetAnimation(eState.Stun);
            _endPos = new Vector3(_charCharacter.transform.position.x - (ccData._value * _charCharacter._direction), _charCharacter.transform.position.y, _charCharacter.transform.position.z);

            if (_charCharacter._teamType == eTeamType.My)
                _endPos.x = Mathf.Max(_endPos.x, MNBattle.instance._mySpawnPos.position.x);

            if (_charCharacter._teamType == eTeamType.Enemy)
                _endPos.x = Mathf.Min(_endPos.x, MNBattle.instance._enemySpawnPos.position.x);

            _knockBackData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(KnockBack(), "KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        // Airborne blocks the unit with the same _knockBack flag as a knockback and plays the stun
        // animation. AirBorne() ends it.
        if (ccData._type == eCCType.AirBorne)
        {
            ccData._curTime = 0;
            _charCharacter._knockBack = true;
            _charCharacter.SetAnimation(eState.Stun);
            _AirBorneData = ccData;
            ccData._isPlaying = true;
            AirBorne();
        }
        // Stun sets the _stun flag, plays the stun animation and starts Stun(). The effect shown
        // depends on _stunType and is created only when _centerPos exists.
        if (ccData._type == eCCType.Stun)
        {
            ccData._curTime = 0;
            _charCharacter._stun = true;
            _charCharacter.SetAnimation(eState.Stun);

            _stunData = ccData;
            ccData._isPlaying = true;

            Timing.RunCoroutine(Stun(), "Stun" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

            if (_charCharacter._centerPos != null)
            {
                // Freezing also needs _myAnimation because the ice is parented to it. Without it
                // no effect is made, and OffStun then has nothing to pool.
                if (_stunData._stunType == eStunType.Freezing)
                {
                    if (_charCharacter._myAnimation != null)
                    {
                        MGSound.instance.playEff("tws_sfx_magic_blizzard_03", 1.0f);
                        _fxStun = MNObjectPool.Instance.PopFromPool("FX_Freezing");
                        _fxStun.transform.SetParent(_charCharacter._myAnimation.transform);
                        _fxStun.transform.localPosition = new Vector3(0f, 0f, 0f);

                        if (_charCharacter._eUnitSize == eMapSize.Small) _fxStun.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                        else if (_charCharacter._eUnitSize == eMapSize.Middle) _fxStun.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        else if (_charCharacter._eUnitSize == eMapSize.Large) _fxStun.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    }
                }
                else if (_stunData._stunType == eStunType.Lightning)
                {
                    // Lightning places its effect at _centerPos and copies its scale.
                    _fxStun = MNObjectPool.Instance.PopFromPool("FX_Stun");
                    _fxStun.transform.position = _charCharacter._centerPos.position;
                    _fxStun.transform.localScale = _charCharacter._centerPos.localScale;

                    if (_charCharacter._centerPos != null) _fxStun.transform.SetParent(_charCharacter._centerPos);
                    else _fxStun.transform.SetParent(_charCharacter.transform);
                }
                else if (_stunData._stunType == eStunType.Star)
                {
                    // Star sets the scale and a local height of _hpBarPosY while parented to the
                    // unit's root. It then reparents to _centerPos, and SetParent keeps the world
                    // position.
                    _fxStun = MNObjectPool.Instance.PopFromPool("FX_StunStar");
                    _fxStun.transform.SetParent(_charCharacter.transform);

                    if (_charCharacter._centerPos != null) _fxStun.transform.localScale = _charCharacter._centerPos.localScale;
                    else _fxStun.transform.localScale = new Vector2(1, 1);

                    _fxStun.transform.localPosition = new Vector2(0, _charCharacter._hpBarPosY);
                    _fxStun.transform.SetParent(_charCharacter._centerPos);
                }
            }
        }
        // Burning-building damage starts BurningBuilding(), which ticks once a second.
        if (ccData._type == eCCType.BurningBuilding)
        {
            _burningBuildingData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(BurningBuilding(), "BurningBuilding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        // Seduction does all its work in Seduction(), including the buffs and the team swap.
        if (ccData._type == eCCType.Seduction)
        {
            _seductionData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Seduction(), "Seduction" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
    }

    /// <summary>
    /// Runs every frame while _stunData is set. It counts _curTime up, sets _stun again each frame,
    /// and tints freezing stuns blue. When _curTime reaches _time, it shows the shatter effect for
    /// freezing, releases the sender and calls OffStun, which kills this coroutine and clears
    /// _stunData.
    /// </summary>
    IEnumerator<float> Stun()
    {
        while (_stunData != null)
        {
            _stunData._curTime += Time.deltaTime;
            _charCharacter._stun = true;

            //빙결 스택일때 파랗게 변하기
            if (_stunData._stunType == eStunType.Freezing)
            {
                // Tints only while the skeleton is plain white, so a tint that is already set is
                // not rewritten each frame.
                if (_charCharacter._myAnimation != null && _charCharacter._myAnimation.skeleton.GetColor() == Color.white)
                {
                    _charCharacter.SetSpineColor(new Color(0f, 120 / 255f, 1, 1));
                }
            }

            // 시간이 지나면
            if (_stunData._curTime >= _stunData._time)
            {
                //빙결 스턴이면 깨질 때 이펙트 하나 띄우고
                if (_stunData._stunType == eStunType.Freezing)
                {
                    GameObject goFX = MNObjectPool.Instance.PopFromPool("FX_Freezing_Damege");
                    goFX.transform.SetParent(_charCharacter.transform);
                    goFX.transform.localPosition = new Vector3(0f, 0f, 0f);
                    if (_charCharacter._eUnitSize == eMapSize.Small) goFX.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    else if (_charCharacter._eUnitSize == eMapSize.Middle) goFX.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    else if (_charCharacter._eUnitSize == eMapSize.Large) goFX.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                    _charCharacter.SetSpineColor(Color.white);
                }

                if (_stunData != null && null != _stunData._sender)
                    _stunData._sender.ReleasedTargetsCC(_charCharacter, _stunData._type);

                OffStun();
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Ends an airborne after _time seconds. If the black-hole DOMove tween for this unit is
    /// running, no jump is made and only a timed callback runs. Otherwise DOJump hops the unit in
    /// place to height _value, once, over _time. Both paths release the sender, clear _knockBack
    /// and the slot, and return to Move unless the unit is dead or stunned.
    /// </summary>
    private void AirBorne()
    {
        //현재 블랙홀 상태라면 
        if (DOTween.IsTweening("BlackHole" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString()))
        {
            Sequence mySequence = DOTween.Sequence();
            mySequence.InsertCallback(_AirBorneData._time, () =>
            {
                // 에어본 풀기
                if (_AirBorneData != null && null != _AirBorneData._sender)
                    _AirBorneData._sender.ReleasedTargetsCC(_charCharacter, _AirBorneData._type);
                _charCharacter._knockBack = false;
                _AirBorneData = null;

                if (_charCharacter._myState != eState.Death && !_charCharacter._stun)
                {
                    _charCharacter.SetAnimation(eState.Move);
                }
            });
        }
        else
        {
            // The id lets ExitCC kill the jump without completing it. ExitCC then clears
            // _knockBack and the slot itself.
            _charCharacter.transform.DOJump(_charCharacter.transform.position, _AirBorneData._value, 1, _AirBorneData._time).SetEase(Ease.Linear).OnComplete(() =>
            {
                // 에어본 풀기
                if (_AirBorneData != null && null != _AirBorneData._sender)
                    _AirBorneData._sender.ReleasedTargetsCC(_charCharacter, _AirBorneData._type);

                _charCharacter._knockBack = false;
                _AirBorneData = null;

                if (_charCharacter._myState != eState.Death && !_charCharacter._stun)
                {
                    _charCharacter.SetAnimation(eState.Move);
                }
            }).SetId("AirBorne" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
    }

    /// <summary>
    /// Moves the unit along an arc from its position to _endPos. The arc's center is the midpoint
    /// lowered by distance³ × 0.008. Slerping between the two offsets from that center bends the
    /// path upward. Duration is 0.35 + distance × 0.009 seconds and overwrites the CCData's _time.
    /// Example: distance 2 lowers the center by 0.064 and lasts 0.368 seconds.
    /// </summary>
    IEnumerator<float> KnockBack()
    {
        Vector3 center = (_charCharacter.transform.position + _endPos) * 0.5F;
        float distance = Math.Abs(_charCharacter.transform.position.x - _endPos.x);
        center -= new Vector3(0, (float)Math.Pow(distance, 3.0f) * 0.008f, 0);

        Vector3 start = _charCharacter.transform.position - center;
        Vector3 end = _endPos - center;

        _knockBackData._time = 0.35f + distance * 0.009f;

        while (true)
        {
            _charCharacter._knockBack = true;
            _knockBackData._curTime += Time.deltaTime;
            // frac passes 1 on the last frame, but Vector3.Slerp clamps it, so the unit lands
            // exactly on _endPos.
            float frac = _knockBackData._curTime / _knockBackData._time;
            Vector3 rP = Vector3.Slerp(start, end, frac);
            rP += center;
            _charCharacter.transform.position = rP;

            // On landing it releases the sender, clears the flag and slot, then kills this
            // coroutine by its tag. The loop is endless, so killing it is what stops it.
            if (_knockBackData._curTime >= _knockBackData._time)
            {
                if (_knockBackData != null && null != _knockBackData._sender)
                    _knockBackData._sender.ReleasedTargetsCC(_charCharacter, _knockBackData._type);

                _charCharacter._knockBack = false;
                _knockBackData = null;
                Timing.KillCoroutines("KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

                if (_charCharacter._myState != eState.Death && !_charCharacter._stun)
                {
                    _charCharacter.SetAnimation(eState.Move);
                }
            }
            yield return Timing.DeltaTime;
        }
    }

    /// <summary>
    /// Counts _time down each frame and keeps the slow tint while _slowData is set. It reads the
    /// field on each pass, so a stronger slow swapped in by AddCC, or _time zeroed by RemoveCC,
    /// takes effect here. At zero it releases the sender, restores white, gives back _value and
    /// resets the animation time scale.
    /// </summary>
    IEnumerator<float> Slow()
    {
        while (_slowData != null)
        {
            _slowData._time -= Time.deltaTime;
            if (_charCharacter._myAnimation != null && _charCharacter._myAnimation.skeleton.GetColor() == Color.white)
            {
                _charCharacter.SetSpineColor(MNColor.instance.GetColor(ColorType.Slow));
            }

            if (_slowData._time <= 0)
            {
                if (_slowData != null && null != _slowData._sender)
                    _slowData._sender.ReleasedTargetsCC(_charCharacter, _slowData._type);

                _charCharacter.SetSpineColor(Color.white);
                // Gives back the _value of the data now in the slot. AddCC swapped the stat when
                // it swapped the data, so this matches what is currently subtracted.
                _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
                _slowData = null;
                Timing.KillCoroutines("Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

                if (_charCharacter._myAnimation != null)
                {
                    _charCharacter._myAnimation.timeScale = 1.0f;
                }
            }
            else
            {
                yield return Timing.WaitForOneFrame;
            }
        }
    }

    /// <summary>
    /// Same countdown as Slow() but for attack speed and with no tint. After restoring _value the
    /// loop stops with yield break.
    /// </summary>
    IEnumerator<float> SlowAttack()
    {
        while (true)
        {
            _slowAttackData._time -= Time.deltaTime;
            if (_slowAttackData._time <= 0)
            {
                if (_slowAttackData != null && null != _slowAttackData._sender)
                    _slowAttackData._sender.ReleasedTargetsCC(_charCharacter, _slowAttackData._type);

                _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
                _slowAttackData = null;
                Timing.KillCoroutines("SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

                if (_charCharacter._myAnimation != null)
                {
                    _charCharacter._myAnimation.timeScale = 1.0f;
                }

                yield break;
            }
            else yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Counts _time down for the haste length, and _time2 up as a one-second clock that calls
    /// DOHasteColor each second. At zero it restores white, takes off both speed bonuses of the
    /// current data and calls OffHaste. OffHaste pools the effect, kills this coroutine's tag and
    /// clears _hasteData.
    /// </summary>
    IEnumerator<float> Haste()
    {
        while (_hasteData != null)
        {
            _hasteData._time -= Time.deltaTime;
            _hasteData._time2 += Time.deltaTime;
            // The clock resets to 0 rather than subtracting 1, so any fraction past one second is
            // dropped.
            if (_hasteData._time2 >= 1F)
            {
                _hasteData._time2 = 0;
                _charCharacter.DOHasteColor();
            }
            if (_hasteData._time <= 0F)
            {
                _charCharacter.SetSpineColor(Color.white);

                _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
                _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;

                if (_charCharacter._myAnimation != null)
                {
                    _charCharacter._myAnimation.timeScale = 1.0f;
                }
                OffHaste();

                yield break;
            }
            else yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Heals _value every _time2 seconds, with the first heal one interval after the start. Each
    /// heal subtracts _time2 from _time, until _time is no longer above zero. Example: _time 2.5
    /// and _time2 1 heal at 1, 2 and 3 seconds (2.5 → 1.5 → 0.5 → -0.5) and stop at 4. No sender is
    /// released here.
    /// </summary>
    IEnumerator<float> DotHeal()
    {
        yield return Timing.WaitForSeconds(_dotHealData._time2);
        while (_dotHealData != null)
        {
            if (_dotHealData == null)
            {
                Timing.KillCoroutines("DotHeal" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                _dotHealData = null;
                yield break;
            }

            if (_dotHealData._time <= 0)
            {
                _dotHealData = null;
                Timing.KillCoroutines("DotHeal" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                yield break;
            }
            _dotHealData._time -= _dotHealData._time2;
            _charCharacter.BeHeal(null, (int)_dotHealData._value);
            yield return Timing.WaitForSeconds(_dotHealData._time2);
        }
    }

    /// <summary>
    /// Deals a hit from _dotData once a second, and lowers _time by one after each hit. The hit
    /// comes before the check, so an integer _time of n gives n + 1 hits. Example: _time 3 hits at
    /// 0, 1, 2 and 3 seconds; at the fourth hit _time is 0, so the sender is released and the slot
    /// cleared. Any integer mod 1 is 0, so the guard before BeHit passes on every pass.
    /// </summary>
    IEnumerator<float> Dot()
    {
        while (_dotData != null)
        {
            if (((int)_dotData._time) % 1 == 0)
            {
                _charCharacter.BeHit(null, _dotData);
            }

            // Checked again after BeHit in case the slot was cleared during the hit.
            if (_dotData == null)
            {
                Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                yield break;
            }

            if (_dotData._time <= 0)
            {
                if (_dotData != null && null != _dotData._sender)
                    _dotData._sender.ReleasedTargetsCC(_charCharacter, _dotData._type);

                _dotData = null;
                Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                // When AddCC swaps a new Dot into the slot, the count continues from the new
                // data's _time.
                _dotData._time--;
            }
            yield return Timing.WaitForSeconds(1F);
        }
    }

    /// <summary>
    /// Same once-a-second count as Dot(). While the unit is alive it also shows a blood effect
    /// above _centerPos, scaled to the center's scale.
    /// </summary>
    IEnumerator<float> Bleeding()
    {
        while (_bleedingData != null)
        {
            if (_bleedingData != null)
            {
                if (((int)_bleedingData._time) % 1 == 0)
                {
                    _charCharacter.BeHit(null, _bleedingData);
                    // 피 던지기
                    if (_charCharacter._myState != eState.Death)
                    {
                        GameObject fx_blood = MNObjectPool.Instance.PopFromPool("FX_Blood");
                        fx_blood.transform.SetParent(_charCharacter._centerPos);
                        fx_blood.transform.localPosition = new Vector3(0f, 2.3f, 0f);
                        fx_blood.transform.GetChild(0).localScale = _charCharacter._centerPos.localScale;
                    }
                }
                // 아래는 공통
            }

            if (_bleedingData == null)
            {
                Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                yield break;
            }

            if (_bleedingData._time <= 0)
            {
                if (_bleedingData != null && null != _bleedingData._sender)
                    _bleedingData._sender.ReleasedTargetsCC(_charCharacter, _bleedingData._type);

                _bleedingData = null;
                Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                _bleedingData._time--;
            }
            yield return Timing.WaitForSeconds(1F);
        }
    }

    /// <summary>
    /// Poison ticks like Dot() and shows a poison effect. On its first pass it also tints the unit
    /// and slows it by _value2.
    /// </summary>
    IEnumerator<float> Intoxicate()
    {
        // The slow is applied once, on the first pass, and the amount is kept in
        // _intoxicationDebuff. A later AddCC that swaps in new data with a different _value2 still
        // restores the amount first taken.
        bool upSpeed = false;

        while (_intoxicationData != null)
        {
            if (!upSpeed)
            {
                _charCharacter.SetSpineColor(MNColor.instance.GetColor(ColorType.Intoxication));
                _charCharacter._myStatsPer._moveSpeedPer -= _intoxicationData._value2;
                _intoxicationDebuff = _intoxicationData._value2;
                upSpeed = true;
            }

            if (_intoxicationData != null)
            {
                if (((int)_intoxicationData._time) % 1 == 0)
                {
                    _charCharacter.BeHit(null, _intoxicationData);
                    if (_charCharacter._myState != eState.Death)
                    {
                        GameObject fx_cc_poison = MNObjectPool.Instance.PopFromPool("FX_Poison");
                        fx_cc_poison.transform.SetParent(_charCharacter._centerPos);
                        fx_cc_poison.transform.localPosition = new Vector3(0f, 2.3f, 0f);
                        fx_cc_poison.transform.GetChild(0).localScale = _charCharacter._centerPos.localScale;
                    }
                }
                // 아래는 공통
            }

            // If the slot was cleared elsewhere, the slow is still given back. The tint is dropped
            // only while the color is still the poison color, so another tint is left alone.
            if (_intoxicationData == null)
            {
                _charCharacter._myStatsPer._moveSpeedPer += _intoxicationDebuff;
                _intoxicationDebuff = 0f;
                if (_charCharacter.GetSpineColor() == MNColor.instance.GetColor(ColorType.Intoxication))
                {
                    _charCharacter.SetSpineColor(Color.white);
                }
                Timing.KillCoroutines("Intoxication" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                yield break;
            }

            if (_intoxicationData._time <= 0)
            {
                if (_intoxicationData != null && null != _intoxicationData._sender)
                    _intoxicationData._sender.ReleasedTargetsCC(_charCharacter, _intoxicationData._type);

                _charCharacter._myStatsPer._moveSpeedPer += _intoxicationDebuff;
                _intoxicationDebuff = 0f;

                _intoxicationData = null;
                if (_charCharacter.GetSpineColor() == MNColor.instance.GetColor(ColorType.Intoxication))
                {
                    _charCharacter.SetSpineColor(Color.white);
                }
                Timing.KillCoroutines("Intoxication" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                _intoxicationData._time--;
            }
            yield return Timing.WaitForSeconds(1F);
        }
    }

    /// <summary>
    /// Burning building ticks like Dot(). Once a second it shows a fire effect at the unit's
    /// position and deals a hit from the data.
    /// </summary>
    IEnumerator<float> BurningBuilding()
    {
        while (_burningBuildingData != null)
        {
            if (_burningBuildingData != null && ((int)_burningBuildingData._time) % 1 == 0)
            {
                GameObject goFX = MNObjectPool.Instance.PopFromPool("FX_BurningBuilding");
                goFX.transform.position = _charCharacter.transform.position;

                _charCharacter.BeHit(null, _burningBuildingData);
            }

            if (_burningBuildingData == null)
            {
                Timing.KillCoroutines("BurningBuilding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                yield break;
            }

            if (_burningBuildingData._time <= 0)
            {
                if (_burningBuildingData != null && null != _burningBuildingData._sender)
                    _burningBuildingData._sender.ReleasedTargetsCC(_charCharacter, _burningBuildingData._type);

                _burningBuildingData = null;
                Timing.KillCoroutines("BurningBuilding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                _burningBuildingData._time--;
            }
            yield return Timing.WaitForSeconds(1F);
        }
    }

    /// <summary>
    /// Turns the unit against its original side for up to _time. Attack grows by attack × _value
    /// and HP by _beforeHp × _value2, both truncated to int and kept in fields for undoing.
    /// Example: attack 100 with _value 0.5 adds 50; _beforeHp 400 with _value2 0.25 adds 100 to
    /// both hp and _beforeHp. The wait ends early when the sender dies or its _ccPig is set.
    /// </summary>
    IEnumerator<float> Seduction()
    {
        _fxSeduction = MNObjectPool.Instance.PopFromPool("FX_Succubus_skill_Damage_Loop");
        _fxSeduction.transform.SetParent(this.transform);
        _fxSeduction.transform.localPosition = new Vector3(0, _charCharacter._hpBarPosY + 0.8f, 0);
        _fxSeduction.transform.localScale = Vector3.one;

        _seductionBuffAttack = 0;
        _seductionBuffHp = 0;

        if (_seductionData._value > 0)
        {
            _seductionBuffAttack = (int)(_charCharacter._myStats.attack * _seductionData._value);
            _charCharacter._myStats.attack += _seductionBuffAttack;
        }

        if (_seductionData._value2 > 0)
        {
            _seductionBuffHp = (int)(_charCharacter._beforeHp * _seductionData._value2);
            _charCharacter._myStats.hp += _seductionBuffHp;
            _charCharacter._beforeHp += _seductionBuffHp;
            _charCharacter.UpdateHp();
        }

        //원래 팀이 먼 적팀이면 아군을 유혹
        ChangeTeam(_originalTeam == eTeamType.My ? eTeamType.Enemy : eTeamType.My);
        _charCharacter.SetAnimation(eState.Move);

        float pastTime = 0;
        bool bLoop = true;
        // pastTime adds Timing.DeltaTime on each pass. The checks run in order, so running out of
        // time is tested before the sender checks.
        while (bLoop)
        {
            pastTime += Timing.DeltaTime;
            if (pastTime > _seductionData._time) bLoop = false;
            else if (null != _seductionData._sender && eState.Death == _seductionData._sender._myState) bLoop = false;
            else if (null != _seductionData._sender && null != _seductionData._sender._ccPig) bLoop = false;
            yield return (Timing.DeltaTime);
        }

        if (_seductionData._value > 0)
        {
            _charCharacter._myStats.attack -= _seductionBuffAttack;
        }

        // DeathCheck follows the HP cut, so the lowered value is checked at once.
        if (_seductionData._value2 > 0)
        {
            _charCharacter._myStats.hp -= _seductionBuffHp;
            _charCharacter._beforeHp -= _seductionBuffHp;
            _charCharacter.DeathCheck();
        }

        ChangeTeam(_originalTeam);
        if (_charCharacter._myState != eState.Death)
        {
            _charCharacter.SetAnimation(eState.Move);
        }

        // OffSeDuction releases the sender and pools the loop effect before the one-shot end
        // effect is shown.
        OffSeDuction();

        GameObject goFX = MNObjectPool.Instance.PopFromPool("FX_Succubus_skill_Damage");
        goFX.transform.SetParent(this.transform);
        goFX.transform.localPosition = new Vector3(0, _charCharacter._hpBarPosY + 0.5F, 0);
        goFX.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Entry point for every effect. It checks immunity first. It then refuses the effect if the
    /// unit is shielded by _ccProtect or _protected (Haste still passes) or is dead; on refusal the
    /// unit is also dropped from MNBattle's _pigList. MoveLock, BlackHole and Pig are handled here
    /// and never reach RunCC. Other kinds either merge into a running effect of the same kind
    /// (bAddSkip) or go through BeHitCC and RunCC. photonEvent is not read here.
    /// </summary>
    public void AddCC(CCData ccData, bool photonEvent = false)
    {
        if (IsImmuneType(ccData._type)) return;

        bool bDeny = false;
        if (_charCharacter != null && _ccProtect && ccData._type != eCCType.Haste)
        {
            bDeny = true;
        }
        if (_charCharacter != null && _charCharacter._protected && ccData._type != eCCType.Haste)
        {
            bDeny = true;
        }

        if (_charCharacter._myState == eState.Death)
        {
            bDeny = true;
        }

        if (bDeny)
        {
            if (MNBattle.instance._pigList.Contains(_charCharacter)) MNBattle.instance._pigList.Remove(_charCharacter);
            return;
        }

        bool bAddSkip = false;

        // Move lock is a counter. Each lock adds (int)_value, and a tween takes the same amount
        // off after _time. A _time of 0 leaves the lock until ExitCC sets the counter to 0.
        // Example: two locks of 1 give 2, and the counter returns to 0 only when both have
        // expired.
        if (ccData._type == eCCType.MoveLock)
        {
            _charCharacter._moveLock += (int)ccData._value;
            if (_charCharacter != null && ccData._effectType == eCCEffectType.TornadoMoveLock)
            {
                GameObject goFxTorndao = MNObjectPool.Instance.PopFromPool("FX_Tornado_hit");
                goFxTorndao.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                if (_charCharacter._centerPos != null) goFxTorndao.transform.SetParent(_charCharacter._centerPos);
                else goFxTorndao.transform.SetParent(_charCharacter.transform);
                goFxTorndao.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }

            if (ccData._time != 0)
            {
                DOTween.Sequence().InsertCallback(ccData._time, () =>
                {
                    _charCharacter._moveLock -= (int)ccData._value;
                });
            }
            return;
        }
        else if (ccData._type == eCCType.BlackHole)
        {
            _charCharacter._moveLock += (int)ccData._value;
            if (ccData._value > 0)
            {
                // 현재 경직 돌고 있다면
                if (DOTween.IsTweening("BlackHole" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString()))
                {
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.InsertCallback(ccData._time, () =>
                    {
                        _charCharacter._moveLock -= (int)ccData._value;
                    });
                }
                else
                {
                    _charCharacter.transform.DOMove(ccData._vec3Value, ccData._time).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        _charCharacter._moveLock -= (int)ccData._value;
                    }).SetId("BlackHole" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                }
            }
            return;
        }
        else if (ccData._type == eCCType.Pig)
        {
            GameObject goPig = MNObjectPool.Instance.PopFromPool("CCPig");
            CCPig ccPig = goPig.GetComponent<CCPig>();
            ccPig.HitPig(_charCharacter, ccData._time, ccData._value);
            _charCharacter.BeHitCC(ccData);
            return;
        }

        // Merge rules for a kind that is already running. A new shield turns the old one off
        // first. A new airborne, or a second seduction, is dropped. DotHeal, Slow, SlowAttack and
        // Haste replace the running data only when at least as strong (for DotHeal, lasting at
        // least as long). Dot, Bleeding, Intoxication and BurningBuilding always replace it, which
        // resets the remaining ticks.
        if (eCCType.OneProtect == ccData._type && _oneProtect != null)
        {
            OffOneProtect();
        }
        else if (eCCType.AirBorne == ccData._type && _AirBorneData != null)
        {
            bAddSkip = true;
        }
        else if (eCCType.DotHeal == ccData._type && _dotHealData != null)
        {
            if (_dotHealData._time <= ccData._time)
            {
                // The running DotHeal() loop then ticks the new data's _time and _value.
                ccData._isPlaying = true;
                _dotHealData = ccData;
            }
            bAddSkip = true;
        }
        else if (eCCType.Slow == ccData._type && _slowData != null)
        {
            // Example: with a 0.2 slow running, a new 0.3 slow gives +0.2 then -0.3, so only the
            // stronger slow is applied. A new 0.1 slow is dropped, and the 0.2 keeps its own
            // timer.
            if (_slowData._value <= ccData._value)
            {
                if (null != _slowData._sender)
                    _slowData._sender.ReleasedTargetsCC(_charCharacter, eCCType.Slow);
                _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
                _charCharacter._myStatsPer._moveSpeedPer -= ccData._value;
                ccData._isPlaying = true;
                _slowData = ccData;
            }
            bAddSkip = true;
        }
        else if (eCCType.SlowAttack == ccData._type && _slowAttackData != null)
        {
            if (_slowAttackData._value <= ccData._value)
            {
                _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
                ccData._isPlaying = true;
                _slowAttackData = ccData;
                _charCharacter._myStatsPer._attackSpeed -= ccData._value;
            }
            bAddSkip = true;
        }
        else if (eCCType.Haste == ccData._type && _hasteData != null)
        {
            // Haste compares only _value, the move-speed part. When the new one wins, both old
            // bonuses come off and both new ones are added.
            if (_hasteData._value <= ccData._value)
            {
                _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
                _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;
                ccData._isPlaying = true;
                _hasteData = ccData;
                _charCharacter._myStatsPer._attackSpeed += ccData._value2;
                _charCharacter._myStatsPer._moveSpeedPer += ccData._value;
            }
            bAddSkip = true;
        }
        else if (eCCType.Dot == ccData._type && _dotData != null)
        {
            ccData._isPlaying = true;
            _dotData = ccData;
            bAddSkip = true;
        }
        else if (eCCType.Bleeding == ccData._type && _bleedingData != null)
        {
            ccData._isPlaying = true;
            _bleedingData = ccData;
            bAddSkip = true;
        }
        else if (eCCType.Intoxication == ccData._type && _intoxicationData != null)
        {
            ccData._isPlaying = true;
            _intoxicationData = ccData;
            bAddSkip = true;
        }
        else if (eCCType.BurningBuilding == ccData._type && _burningBuildingData != null)
        {
            ccData._isPlaying = true;
            _burningBuildingData = ccData;
            bAddSkip = true;
        }
        else if (eCCType.Stun == ccData._type && _stunData != null)
        {
            // OffStun clears the old stun and its effect, so RunCC starts the new one from zero
            // with its own effect.
            OffStun();
            bAddSkip = false;
        }
        else if (eCCType.Seduction == ccData._type)
        {
            if (_seductionData == null)
            {
                ccData._isPlaying = true;
                bAddSkip = false;
            }
            else
            {
                ccData._isPlaying = false;
                bAddSkip = true;
            }
        }

        // A new knockback is dropped while the unit is move-locked or a knockback is already
        // running. Other effects still go through.
        if (eCCType.KnockBack == ccData._type && (_charCharacter._moveLock > 0 || _knockBackData != null))
        {
            return;
        }

        // Only kinds that were not merged or dropped reach here. BeHitCC runs before RunCC.
        if (false == bAddSkip)
        {
            _charCharacter.BeHitCC(ccData);
            RunCC(ccData);
        }
    }

    /// <summary>
    /// Ends a running slow early by zeroing its _time. Slow() sees this on its next frame and
    /// restores speed. Other kinds are ignored.
    /// </summary>
    public void RemoveCC(eCCType type)
    {
        if (type == eCCType.Slow && _slowData != null)
        {
            _slowData._time = 0;
        }
    }

    /// <summary>
    /// Ends the positive effects. It kills the haste and heal coroutines, takes the haste bonuses
    /// off if a haste is stored, pools the haste effect and drops the shield.
    /// </summary>
    public void ExitBuff()
    {
        Timing.KillCoroutines("Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("DotHeal" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

        _dotHealData = null;
        if (_hasteData != null)
        {
            _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
            _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;
        }
        _hasteData = null;

        OffHaste();
        OffOneProtect();
    }

    /// <summary>
    /// Stops every effect at once; with buffExit false, haste, heal-over-time and the shield stay.
    /// Coroutines and tweens are killed by tag first, so none later runs its own ending and
    /// restores a stat a second time. Then stats are restored, each stored effect's sender is
    /// released, and a seduction is undone. The slots are emptied last because those steps read
    /// them.
    /// </summary>
    public void ExitCC(bool buffExit = true)
    {
        if (buffExit)
            ExitBuff();

        Timing.KillCoroutines("Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());   //KnockBack()
        Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());    //Bleeding()
        Timing.KillCoroutines("SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());  //SlowAttack()
        Timing.KillCoroutines("Intoxication" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString()); //Intoxicate()
        Timing.KillCoroutines("BurningBuilding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString()); //BurningBuilding()
        Timing.KillCoroutines("Seduction" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString()); //Seduction()

        DOTween.Kill("BlackHole" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString(), false);
        DOTween.Kill("AirBorne" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString(), false);

        // Move is set here only for a knockback, read before its slot is cleared. Stuns get their
        // Move from OffStun.
        if (_knockBackData != null && _charCharacter._myState != eState.Death && !_charCharacter._stun)
        {
            _charCharacter.SetAnimation(eState.Move);
        }

        if (_charCharacter != null)
        {
            // Clears move locks from every source at once.
            _charCharacter._moveLock = 0;
            _charCharacter._knockBack = false;
            _charCharacter._reservedSeduction = false;
            _charCharacter.SetSpineColor(Color.white);

            // Slow and attack slow are given back only if _isPlaying, that is, when RunCC or AddCC
            // applied their stat change.
            if (_slowData != null)
            {
                if (_slowData._isPlaying)
                    _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
            }

            if (_slowAttackData != null)
            {
                if (_slowAttackData._isPlaying)
                    _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
            }

            // Adds nothing when no poison has taken speed, because the field is 0 then.
            _charCharacter._myStatsPer._moveSpeedPer += _intoxicationDebuff;
            _intoxicationDebuff = 0f;

            if (_charCharacter._myAnimation != null)
            {
                _charCharacter._myAnimation.timeScale = 1.0f;
            }
        }

        // Each stored effect's sender is told that this unit is free of it, whatever point the
        // effect had reached.
        if (_stunData != null)
        {
            if (null != _stunData._sender)
                _stunData._sender.ReleasedTargetsCC(_charCharacter, _stunData._type);
        }
        if (_dotData != null)
        {
            if (null != _dotData._sender)
                _dotData._sender.ReleasedTargetsCC(_charCharacter, _dotData._type);
        }
        if (_knockBackData != null)
        {
            if (null != _knockBackData._sender)
                _knockBackData._sender.ReleasedTargetsCC(_charCharacter, _knockBackData._type);
        }
        if (_slowData != null)
        {
            if (null != _slowData._sender)
                _slowData._sender.ReleasedTargetsCC(_charCharacter, _slowData._type);
        }
        if (_bleedingData != null)
        {
            if (null != _bleedingData._sender)
                _bleedingData._sender.ReleasedTargetsCC(_charCharacter, _bleedingData._type);
        }
        if (_intoxicationData != null)
        {
            if (null != _intoxicationData._sender)
                _intoxicationData._sender.ReleasedTargetsCC(_charCharacter, _intoxicationData._type);
        }
        if (_burningBuildingData != null)
        {
            if (null != _burningBuildingData._sender)
                _burningBuildingData._sender.ReleasedTargetsCC(_charCharacter, _burningBuildingData._type);
        }
        if (_slowAttackData != null)
        {
            if (null != _slowAttackData._sender)
                _slowAttackData._sender.ReleasedTargetsCC(_charCharacter, _slowAttackData._type);
        }
        if (_AirBorneData != null)
        {
            if (null != _AirBorneData._sender)
                _AirBorneData._sender.ReleasedTargetsCC(_charCharacter, _AirBorneData._type);
        }
        if (_seductionData != null)
        {
            if (null != _seductionData._sender)
                _seductionData._sender.ReleasedTargetsCC(_charCharacter, _seductionData._type);
            // A seduction cut short gives back its buffs and its unit, as its own end does. Units
            // stopped at the battle's end are pooled from the team lists, which stay as they are.
            if (_charCharacter._teamType != _originalTeam && !_charCharacter._stop)
            {
                _charCharacter._myStats.attack -= _seductionBuffAttack;
                _charCharacter._myStats.hp -= _seductionBuffHp;
                _charCharacter._beforeHp -= _seductionBuffHp;
                ChangeTeam(_originalTeam);
            }
        }

        // OffStun pools the stun effect and clears _stun. OffSeDuction pools the seduction loop
        // effect and clears _reservedSeduction.
        OffStun();
        OffSeDuction();

        _stunData = null;
        _dotData = null;
        _knockBackData = null;
        _slowData = null;
        _bleedingData = null;
        _intoxicationData = null;
        _burningBuildingData = null;
        _slowAttackData = null;
        _AirBorneData = null;
        _seductionData = null;
    }

    /// <summary>
    /// Adds a kind to the immunity list once. AddCC then ignores that kind, but an effect of that
    /// kind that is already running is not ended.
    /// </summary>
    public void AddImmuneType(eCCType ccType)
    {
        if (IsImmuneType(ccType)) return;

        _immuneType.Add(ccType);
    }

    public void RemoveImmuneType(eCCType ccType)
    {
        if (!IsImmuneType(ccType)) return;

        _immuneType.Remove(ccType);
    }

    /// <summary>
    /// Linear scan of the immunity list.
    /// </summary>
    public bool IsImmuneType(eCCType ccType)
    {
        for (int i = 0; i < _immuneType.Count; i++)
        {
            if (_immuneType[i] == ccType) return true;
        }

        return false;
    }

    /// <summary>
    /// Breaks the shield: the loop effect is swapped for the hit effect. Two seconds later both are
    /// hidden, and the object goes back to the pool, or is destroyed when no pool name was found
    /// (no FXHealShield or no stored shield data). A block sound plays when the shield came from a
    /// unit-type sender, and a shield-break sound otherwise. Finally it releases the sender, clears
    /// the slot and cancels the expiry tween.
    /// </summary>
    public void OffOneProtect()
    {
        if (_charCharacter == null) return;

        if (_goFxProtected != null)
        {
            string fxName = string.Empty;
            FXHealShield fxHealShield = _goFxProtected.GetComponent<FXHealShield>();
            if (fxHealShield != null && _oneProtect != null)
            {
                fxHealShield._goLoop.SetActive(false);
                fxHealShield._goDamage.SetActive(true);

                fxName = "FX_" + _oneProtect._effName + "_Shield_Loop";
            }

            // Tagged by instance id, so RunCC can cancel it before a new shield replaces
            // _goFxProtected.
            DOTween.Sequence().InsertCallback(2.0f, () =>
            {
                if (fxHealShield != null)
                {
                    fxHealShield._goLoop.SetActive(false);
                    fxHealShield._goDamage.SetActive(false);
                }

                if (_goFxProtected != null)
                {
                    if (string.IsNullOrEmpty(fxName)) GameObject.Destroy(_goFxProtected);
                    else MNObjectPool.Instance.PushToPool(fxName, _goFxProtected);

                    _goFxProtected = null;
                }

            }).SetId("OneProtectDestroyEff" + GetInstanceID());

            if (_oneProtect != null && _oneProtect._sender != null && _oneProtect._sender._myStats.type == eUnitType.Unit)
            {
                MGSound.instance.playEff("tws_sfx_human_guard_block", 1.0f);
            }
            else
            {
                MGSound.instance.playEff("tws_sfx_magic_shield_break", 1.0f);
            }
        }

        if (_oneProtect != null && _oneProtect._sender != null)
        {
            _oneProtect._sender.ReleasedTargetsCC(_charCharacter, _oneProtect._type);
        }
        _oneProtect = null;
        DOTween.Kill("OneProtect" + GetInstanceID(), false);
    }

    /// <summary>
    /// Pools the haste effect and clears the haste state. Stats are not touched, so callers take
    /// the bonuses off first. Nothing happens unless the effect object exists.
    /// </summary>
    void OffHaste()
    {
        if (_fxHaste != null)
        {
            Timing.KillCoroutines("Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            MNObjectPool.Instance.PushToPool("FX_Haste_Loop", _fxHaste);
            _fxHaste = null;
            _hasteData = null;
        }
    }

    /// <summary>
    /// Kills the Stun coroutine and pools the stun effect under the name that matches _stunType. It
    /// clears _stun and returns to Move unless the unit is dead or still knocked back. It is called
    /// from Stun() itself, from AddCC before a new stun, and from ExitCC.
    /// </summary>
    void OffStun()
    {
        Timing.KillCoroutines("Stun" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

        if (_stunData != null && _fxStun != null)
        {
            if (_stunData._stunType == eStunType.Lightning)
            {
                MNObjectPool.Instance.PushToPool("FX_Stun", _fxStun);
            }
            else if (_stunData._stunType == eStunType.Star)
            {
                MNObjectPool.Instance.PushToPool("FX_StunStar", _fxStun);
            }
            else if (_stunData._stunType == eStunType.Freezing)
            {
                MNObjectPool.Instance.PushToPool("FX_Freezing", _fxStun);
            }
        }

        if (_charCharacter != null)
        {
            _charCharacter._stun = false;
        }

        if (_stunData != null && _charCharacter._myState != eState.Death && !_charCharacter._knockBack)
        {
            _charCharacter.SetAnimation(eState.Move);
        }

        _stunData = null;
        _fxStun = null;
    }

    /// <summary>
    /// Releases the seduction sender, clears _reservedSeduction and the slot, and returns the loop
    /// effect through its PushObject.
    /// </summary>
    void OffSeDuction()
    {
        if (_seductionData != null && null != _seductionData._sender)
            _seductionData._sender.ReleasedTargetsCC(_charCharacter, _seductionData._type);

        _charCharacter._reservedSeduction = false;
        _seductionData = null;
        if (null != _fxSeduction)
            _fxSeduction.GetComponent<PushObject>().PushObj();

        _fxSeduction = null;
    }

    /// <summary>
    /// Moves the unit between MNBattle's _myList and _enemyList. A living unit gets the Delay
    /// animation and the new _teamType; a dead unit is only removed from the list it leaves.
    /// _teamTypeTemp is not changed, so coroutine tags built from it still match after a swap.
    /// </summary>
    void ChangeTeam(eTeamType toBeTeamType)
    {
        if (_charCharacter._myState != eState.Death)
        {
            _charCharacter.SetAnimation(eState.Delay);
            _charCharacter._teamType = toBeTeamType;
        }

        if (toBeTeamType == eTeamType.My)
        {
            MNBattle.instance._enemyList.Remove(_charCharacter);
            if (_charCharacter._myState != eState.Death) MNBattle.instance._myList.Add(_charCharacter);
        }
        else if (toBeTeamType == eTeamType.Enemy)
        {
            MNBattle.instance._myList.Remove(_charCharacter);
            if (_charCharacter._myState != eState.Death) MNBattle.instance._enemyList.Add(_charCharacter);
        }
    }
}
