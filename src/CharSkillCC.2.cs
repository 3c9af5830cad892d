/*
 * Applies, stacks and expires crowd-control effects and haste buffs on the CharCharacter of the
 * same GameObject. AddCC is the entry point. It rejects effects on protected or dead characters
 * and relays them over Photon in real-time arena mode. It handles move-lock, black-hole and pig
 * effects directly, and otherwise refreshes a running effect of the same type or passes the data
 * to RunCC. RunCC keeps each effect in a per-type slot field, applies its stat change and starts a
 * MEC coroutine tagged with the effect name, _rNo and team type; the coroutine counts the slot's
 * data down and undoes the change on expiry, while ExitCC tears every effect down at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MovementEffects;
using Photon.Pun;
using Spine.Unity;

public partial class CharSkillCC : MonoBehaviour
{
    #region Unity_Am

    /// <summary>
    /// Caches the sibling CharCharacter, which every other method here dereferences.
    /// </summary>
    void Awake()
    {
        _ccProtect = false;
        _charCharacter = GetComponent<CharCharacter>();
    }
    #endregion

    #region Func

    #region CC

    /// <summary>
    /// Overwrites the slot for the type without undoing an earlier effect's stat change, so it
    /// relies on AddCC calling it only when that slot is empty or, for stun, just cleared by
    /// OffStun.
    /// </summary>
    public void RunCC(CCData ccData)
    {
        if (ccData._type == eCCType.Dot)
        {
            _dotData = ccData;
            ccData._isPlaying = true;
            // The tag joins effect name, _rNo and team, so two characters sharing an _rNo on
            // different teams get separate timers that ExitCC and the expiry code can kill
            // individually.
            Timing.RunCoroutine(Dot(), "Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.Bleeding)
        {
            _bleedingData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Bleeding(), "Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.Slow)
        {
            _slowData = ccData;
            // The slow is subtracted here and added back on expiry, when AddCC swaps in a stronger
            // slow, or in ExitCC, which keeps _moveSpeedPer balanced.
            _charCharacter._myStatsPer._moveSpeedPer -= _slowData._value;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Slow(), "Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.SlowAttack)
        {
            _slowAttackData = ccData;
            _charCharacter._myStatsPer._attackSpeed -= _slowAttackData._value;
            ccData._isPlaying = true;
            Timing.RunCoroutine(SlowAttack(), "SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.Haste)
        {
            _hasteData = ccData;
            // Haste uses _value2 for attack speed and _value for move speed; Haste(), AddCC and
            // ExitCC reverse the same pairing.
            _charCharacter._myStatsPer._attackSpeed += _hasteData._value2;
            _charCharacter._myStatsPer._moveSpeedPer += _hasteData._value;
            ccData._isPlaying = true;

            // One pooled FX serves the whole haste; OffHaste returns it and nulls the field so the
            // next haste pops a fresh one.
            if (_fxHaste == null)
            {
                _fxHaste = MNObjectPool.Instance.PopFromPool("FX_Haste");

                if (_charCharacter._centerPos != null)
                {
                    _fxHaste.GetComponent<ParticleScaleEdit>().Init(_charCharacter._centerPos.localScale.x);
                    _fxHaste.transform.localScale = _charCharacter._centerPos.localScale;
                    _fxHaste.transform.SetParent(_charCharacter._centerPos);
                }
                else
                {
                    _fxHaste.transform.SetParent(_charCharacter._transform);
                }

                _fxHaste.transform.position = _charCharacter._transform.position;
            }

            Timing.RunCoroutine(Haste(), "Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.KnockBack)
        {
            ccData._curTime = 0;
            _charCharacter._knockBack = true;
            _charCharacter.SetAnimation(eState.Stun, true);
            // Target lies _value units against _direction along x, e.g. x 10, _value 3, _direction
            // 1 gives endPos.x 7, while _direction -1 gives 13.
            _endPos = new Vector3(_charCharacter._transform.position.x + -(ccData._value * _charCharacter._direction), _charCharacter._transform.position.y, _charCharacter._transform.position.z);
            _knockBackData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(KnockBack(), "KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        }
        else if (ccData._type == eCCType.Stun)
        {
            ccData._curTime = 0;
            _charCharacter._stun = true;
            _charCharacter.SetAnimation(eState.Stun, true);
            _stunData = ccData;
            ccData._isPlaying = true;
            Timing.RunCoroutine(Stun(), "Stun" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());

            // Stun FX spawns only when the character has a _centerPos; the stun flag, animation
            // and timer apply regardless.
            if (_charCharacter._centerPos != null)
            {
                if (_stunData._stunType == eStunType.Lightning)
                {
                    _fxStun = MNObjectPool.Instance.PopFromPool("FX_Stun");
                    _fxStun.transform.position = _charCharacter._centerPos.position;
                    _fxStun.transform.localScale = _charCharacter._centerPos.localScale;

                    if (_charCharacter._centerPos != null)
                    {
                        _fxStun.transform.SetParent(_charCharacter._centerPos);
                    }
                    else
                    {
                        _fxStun.transform.SetParent(_charCharacter._transform);
                    }
                }
                else if (_stunData._stunType == eStunType.Star)
                {
                    _fxStun = MNObjectPool.Instance.PopFromPool("FX_StunStar");
                    _fxStun.transform.SetParent(_charCharacter._transform);

                    if (_charCharacter._centerPos != null)
                    {
                        _fxStun.transform.localScale = _charCharacter._centerPos.localScale;
                    }
                    else
                    {
                        _fxStun.transform.localScale = new Vector2(1, 1);
                    }

                    // Offset by _hpBarPosY while still under _transform, then moved under
                    // _centerPos; SetParent keeps the world position by default, so the offset
                    // survives the reparent.
                    _fxStun.transform.localPosition = new Vector2(0, _charCharacter._hpBarPosY);
                    _fxStun.transform.SetParent(_charCharacter._centerPos);
                }			
            }
        }
    }

    #region Coroutine

    /// <summary>
    /// Adds frame time until the duration is reached and keeps _stun true every frame meanwhile;
    /// OffStun nulls _stunData, which ends the loop and kills this tag.
    /// </summary>
    IEnumerator<float> Stun()
    {
        while (_stunData != null)
        {
            _stunData._curTime += Time.deltaTime;
            _charCharacter._stun = true;
            if (_stunData._curTime >= _stunData._time)
            {
                OffStun();
            }
            yield return Timing.WaitForOneFrame;
        }
    }
    
    /// <summary>
    /// Moves the character along an arc by slerping offsets from a pivot 5 units below the midpoint
    /// of the current position and _endPos, so the path bulges upward; the pivot is recomputed from
    /// the moved position every frame.
    /// </summary>
    IEnumerator<float> KnockBack()
    {
        while (true)
        {
            _charCharacter._knockBack = true;
            _knockBackData._curTime += Time.deltaTime;

            Vector3 center = (_charCharacter._transform.position + _endPos) * 0.5f;
            center -= new Vector3(0, 5, 0);
            Vector3 start = _charCharacter._transform.position - center;
            Vector3 end = _endPos - center;
            float fracComplete = _knockBackData._curTime / _knockBackData._time;
            Vector3 changePos = Vector3.Slerp(start, end, fracComplete) + center;
            _charCharacter._transform.position = changePos;

            // Ends at 20% of _time, e.g. with _time 1 after 0.2 seconds at fracComplete 0.2, then
            // clears the slot, kills its own tag and returns to the Move animation unless dead or
            // still stunned.
            if (_knockBackData._curTime >= _knockBackData._time * 0.2f)
            {
                _charCharacter._knockBack = false;
                _knockBackData = null;
                Timing.KillCoroutines("KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                if (_charCharacter._myState != eState.Death && !_charCharacter._stun)
                {
                    _charCharacter.SetAnimation(eState.Move, true);
                }
            }
            yield return Timing.DeltaTime;
        }
    }

    /// <summary>
    /// _time is counted down on the CCData itself, so when AddCC swaps in a stronger slow this same
    /// loop counts down the new duration.
    /// </summary>
    IEnumerator<float> Slow()
    {
        while (true)
        {
            _slowData._time -= Time.deltaTime;
            // Tints blue only from plain white; once the skeleton is any other color the tint is
            // not reapplied.
            if (_charCharacter._myAnimation.skeleton.GetColor() == Color.white)
            {
                _charCharacter.SetSpineColor(new Color(0f, 0.47058824f, 1f, 1f));
            }

            // On expiry the color goes back to white, the slow is added back to _moveSpeedPer, the
            // slot is cleared and animation timeScale is reset before leaving the loop.
            if (_slowData._time <= 0)
            {
                _charCharacter.SetSpineColor(Color.white);
                _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
                _slowData = null;
                Timing.KillCoroutines("Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                _charCharacter._myAnimation.timeScale = 1;
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Same countdown as Slow, restoring _attackSpeed on expiry and with no color tint.
    /// </summary>
    IEnumerator<float> SlowAttack()
    {
        while (true)
        {
            _slowAttackData._time -= Time.deltaTime;
            if (_slowAttackData._time <= 0)
            {
                _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
                _slowAttackData = null;
                Timing.KillCoroutines("SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                _charCharacter._myAnimation.timeScale = 1;
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// _time counts the duration down while _time2 counts up to pulse DOHasteColor once per second;
    /// at 60 fps the pulse fires about every 60 frames.
    /// </summary>
    IEnumerator<float> Haste()
    {
        while (true)
        {
            _hasteData._time -= Time.deltaTime;
            _hasteData._time2 += Time.deltaTime;

            if (_hasteData._time2 >= 1)
            {
                _hasteData._time2 = 0;
                _charCharacter.DOHasteColor();
            }

            // Reverses both bonuses with the same _value2/_value pairing RunCC applied, then
            // returns the FX to the pool.
            if (_hasteData._time <= 0)
            {
                _charCharacter.SetSpineColor(Color.white);
                _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
                _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;
                OffHaste();
                _hasteData = null;
                Timing.KillCoroutines("Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
                _charCharacter._myAnimation.timeScale = 1;
                break;
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Ticks once a second and reads _dotData fresh on each tick, so AddCC replacing the data
    /// restarts the countdown inside this same coroutine.
    /// </summary>
    IEnumerator<float> Dot()
    {
        while (true)
        {
            // An int modulo 1 is always 0, so BeHit runs on every tick.
            if ((int)_dotData._time % 1 == 0)
            {
                _charCharacter.BeHit(null, _dotData);
            }

            if (_dotData == null)
            {
                Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else if (_dotData._time <= 0)
            {
                _dotData = null;
                Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                _dotData._time -= 1;
            }
            yield return Timing.WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Same one-second tick and countdown as Dot, with a blood effect on each hit.
    /// </summary>
    IEnumerator<float> Bleeding()
    {
        while (true)
        {
            if ((int)_bleedingData._time % 1 == 0)
            {
                _charCharacter.BeHit(null, _bleedingData);
                // Blood FX shows only while alive, placed 2.3 units up under _centerPos with its
                // first child scaled to the character.
                if (_charCharacter._myState != eState.Death)
                {
                    GameObject fxBlood = MNObjectPool.Instance.PopFromPool("FX_Blood");
                    fxBlood.transform.SetParent(_charCharacter._centerPos);
                    fxBlood.transform.localPosition = new Vector3(0, 2.3f, 0);
                    fxBlood.transform.GetChild(0).localScale = _charCharacter._centerPos.localScale;
                }
            }

            if (_bleedingData == null)
            {
                Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else if (_bleedingData._time <= 0)
            {
                _bleedingData = null;
                Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
            }
            else
            {
                _bleedingData._time -= 1;
            }
            yield return Timing.WaitForSeconds(1);
        }
    }

    #endregion

    /// <summary>
    /// With photonEvent false, a non-master client in real-time mode ignores the call; true lets it
    /// apply the CC locally without relaying it.
    /// </summary>
    public void AddCC(CCData ccData, bool photonEvent = false)
    {
        bool init = false;

        // Protection blocks every type except Haste, while death blocks all types including Haste.
        if (_charCharacter != null && _ccProtect == true)
        {
            if (ccData._type != eCCType.Haste)
            {
                init = true;
            }
        }

        if (_charCharacter != null && _charCharacter._protected == true)
        {
            if (ccData._type != eCCType.Haste)
            {
                init = true;
            }
        }
        if (_charCharacter._myState == eState.Death)
        {
            init = true;
        }

        if (init)
        {
            // A rejected CC also removes the character from the battle's pig list.
            if (MNBattle.instance._pigList.Contains(_charCharacter))
            {
                MNBattle.instance._pigList.Remove(_charCharacter);
            }
            return;
        }

        if (MNUserData.instance._eArenaMode == eArenaMode.RealTime)
        {
            if (!MNPhoton.instance.IsMaster() && photonEvent == false)
            {
                return;
            }
            else
            {
                // Dot and Bleeding are never relayed; the master sends the other types once, with
                // the team swapped between My and Enemy and a BlackHole target's x negated, and
                // sends nothing for a team of None.
                if (ccData._type != eCCType.Dot && ccData._type != eCCType.Bleeding)
                {
                    if (MNPhoton.instance.IsMaster())
                    {
                        eTeamType eTemp = eTeamType.None;
                        if (_charCharacter._teamTypeTemp == eTeamType.My)
                        {
                            eTemp = eTeamType.Enemy;
                        }
                        else if (_charCharacter._teamTypeTemp == eTeamType.Enemy)
                        {
                            eTemp = eTeamType.My;
                        }

                        if (eTemp != eTeamType.None)
                        {
                            Vector3 vec3Temp = ccData._vec3Value;
                            if (ccData._type == eCCType.BlackHole)
                            {
                                vec3Temp = new Vector3(-ccData._vec3Value.x, ccData._vec3Value.y, ccData._vec3Value.z);
                            }
                            // The payload is positional (rNo, ccNo, time, time2, type, stunType,
                            // value, value2, PhotonNetwork.Time, team, vector), so the receiver
                            // has to read it in this order.
                            object[] obj = { _charCharacter._rNo, ccData._ccNo, ccData._time, ccData._time2, (int)ccData._type, (int)ccData._stunType, (float)ccData._value, (float)ccData._value2 ,PhotonNetwork.Time, (int)eTemp, vec3Temp};
                            MNPhoton.instance.Send_HitCC(obj);
                        }
                    }
                }
            }
        }
        
        // MoveLock and BlackHole adjust a counter, and the cast truncates, e.g. 1.9 adds 1; while
        // _moveLock is above 0, AddCC starts no new effect below.
        if (ccData._type == eCCType.MoveLock)
        {
            _charCharacter._moveLock += (int)ccData._value;
            return;
        }
        else if (ccData._type == eCCType.BlackHole)
        {
            _charCharacter._moveLock += (int)ccData._value;
            if (ccData._type == eCCType.BlackHole && ccData._value > 0)
            {
                // Pulls the character toward _vec3Value over _time seconds with a DOTween move,
                // only when the value is positive.
                _charCharacter._transform.DOMove(ccData._vec3Value, ccData._time);
            }
            return;
        }
        else if (ccData._type == eCCType.Pig)
        {
            GameObject obj = MNObjectPool.Instance.PopFromPool("CCPig");
            // The pig effect is handed to a pooled CCPig with the duration and the truncated
            // value.
            obj.GetComponent<CCPig>().HitPig(_charCharacter, ccData._time, (int)ccData._value);
            _charCharacter.BeHitCC(ccData);
            return;
        }
        else
        {
            // isCC true means an effect of this type is already running; its coroutine keeps going
            // and reads the replaced data, so no second coroutine starts.
            bool isCC = false;
            if (_slowData != null && ccData._type == eCCType.Slow)
            {
                // Only an equal or stronger slow replaces the active one: with 0.2 active and 0.3
                // arriving, 0.2 is added back and 0.3 subtracted, while an arriving 0.1 is
                // dropped.
                if (_slowData._value <= ccData._value)
                {
                    _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
                    ccData._isPlaying = true;
                    _slowData = ccData;
                    _charCharacter._myStatsPer._moveSpeedPer -= ccData._value;
                }

                isCC = true;
            }

            if (_slowAttackData != null && ccData._type == eCCType.SlowAttack)
            {
                if (_slowAttackData._value <= ccData._value)
                {
                    _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
                    ccData._isPlaying = true;
                    _slowAttackData = ccData;
                    _charCharacter._myStatsPer._attackSpeed -= ccData._value;
                }

                isCC = true;
            }
            if (_hasteData != null && ccData._type == eCCType.Haste)
            {
                // Haste strength is compared on _value (move speed) alone, but both bonuses are
                // swapped together.
                if (_hasteData._value <= ccData._value)
                {
                    _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
                    _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;
                    ccData._isPlaying = true;
                    _hasteData = ccData;
                    _charCharacter._myStatsPer._attackSpeed += ccData._value2;
                    _charCharacter._myStatsPer._moveSpeedPer += ccData._value;
                }

                isCC = true;
            }

            // Dot and Bleeding are replaced unconditionally, which restarts their tick count.
            if (_dotData != null && ccData._type == eCCType.Dot)
            {
                ccData._isPlaying = true;
                _dotData = ccData;
                isCC = true;
            }

            if (_bleedingData != null && ccData._type == eCCType.Bleeding)
            {
                ccData._isPlaying = true;
                _bleedingData = ccData;
                isCC = true;
            }

            // An active stun is ended here and isCC stays false, so the new stun restarts from
            // zero with fresh FX through RunCC.
            if (_stunData != null && ccData._type == eCCType.Stun)
            {
                OffStun();
                isCC = false;
            }

            // Refreshes above still apply during a move lock, but no new effect starts.
            if (_charCharacter._moveLock > 0)
            {
                return;
            }

            // A knockback arriving while one is active is ignored.
            if (_knockBackData != null && ccData._type == eCCType.KnockBack)
            {
                return;
            }

            if (isCC == false)
            {
                _charCharacter.BeHitCC(ccData);
                RunCC(ccData);
            }
        }
    }

    /// <summary>
    /// Kills every tagged timer (OffStun kills Stun), then reverses stat changes only for slots
    /// marked playing; these reversals have to run before the slots are nulled at the end.
    /// </summary>
    public void ExitCC()
    {
        Timing.KillCoroutines("Slow" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("Dot" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("KnockBack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("Bleeding" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("SlowAttack" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        Timing.KillCoroutines("Haste" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
        _charCharacter._moveLock = 0;
        OffStun();

        if (_knockBackData != null)
        {
            // OffStun has just cleared _stun, so here only death prevents the switch to the Move
            // animation.
            if (_charCharacter._myState != eState.Death && !_charCharacter._stun)
            {
                _charCharacter.SetAnimation(eState.Move, true);
            }
        }

        if (_charCharacter != null)
        {
            _charCharacter._knockBack = false;
        }
        if (_slowData != null)
        {
            if (_slowData._isPlaying == true)
            {
                _charCharacter._myStatsPer._moveSpeedPer += _slowData._value;
            }
        }

        if (_slowAttackData != null)
        {
            if (_slowAttackData._isPlaying == true)
            {
                _charCharacter._myStatsPer._attackSpeed += _slowAttackData._value;
            }
        }

        if (_hasteData != null)
        {
            if (_hasteData._isPlaying == true)
            {
                _charCharacter._myStatsPer._attackSpeed -= _hasteData._value2;
                _charCharacter._myStatsPer._moveSpeedPer -= _hasteData._value;
            }
        }
        OffHaste();

        if (_charCharacter._myAnimation != null)
        {
            _charCharacter._myAnimation.timeScale = 1;
        }

        _charCharacter.SetSpineColor(Color.white);
        _stunData = null;
        _dotData = null;
        _knockBackData = null;
        _slowData = null;
        _bleedingData = null;
        _slowAttackData = null;
        _hasteData = null;
    }

    /// <summary>
    /// Does nothing when no haste FX is out.
    /// </summary>
    void OffHaste()
    {
        if (_fxHaste != null)
        {
            MNObjectPool.Instance.PushToPool("FX_Haste", _fxHaste);
            _fxHaste = null;
        }
    }

    /// <summary>
    /// Also callable with no stun active, in which case it only clears _stun and kills the Stun
    /// tag; the FX goes back to the pool key matching the stun type it was popped under.
    /// </summary>
    void OffStun()
    {
        if (_stunData != null)
        {
            if (_fxStun != null)
            {
                if (_stunData._stunType == eStunType.Lightning)
                {
                    MNObjectPool.Instance.PushToPool("FX_Stun", _fxStun);
                }
                else if (_stunData._stunType == eStunType.Star)
                {
                    MNObjectPool.Instance.PushToPool("FX_StunStar", _fxStun);
                }
            }
        }

        if (_charCharacter != null)
        {
            _charCharacter._stun = false;
        }

        if (_stunData != null)
        {
            // Skipped during a knockback, whose own ending sets the Move animation.
            if (_charCharacter._myState != eState.Death && !_charCharacter._knockBack)
            {
                _charCharacter.SetAnimation(eState.Move, true);
            }
        }

        _stunData = null;
        _fxStun = null;
        Timing.KillCoroutines("Stun" + _charCharacter._rNo + _charCharacter._teamTypeTemp.ToString());
    }
    #endregion

    #endregion
}
