/*
 * Draws a skill cooldown gauge for a unit. StartCoolTime starts a MEC coroutine that rescales the
 * bar each frame from the elapsed time, and it hides the bar when the time runs out or the owner
 * dies. Init must run first to bind the owner and the base width scale. Each bar tags its
 * coroutine with its instance id, so a restart or ForceStop kills only its own timer.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class CoolTimeBar : MonoBehaviour
{
    [SerializeField] private Transform _gaugeBar;
    [SerializeField] private Transform _gaugeBG;
    private float _scaleX = 1.0f;
    private SpriteRenderer srGaugeBar;
    private CharEntity _owner;
    private float _pastTime;
    private float _maxCoolTime;
    private bool _inverseTime;
    private Func<bool> _onSkillUseCallback;
    private string _timerTag = string.Empty;
    private float _originalWidth = 1.2f;

    void Awake()
    {
        if (null != MNColor.instance)
        {
            srGaugeBar = _gaugeBar.GetComponent<SpriteRenderer>();

            var srBG = _gaugeBG.GetComponent<SpriteRenderer>();
            if (null != srBG)
            {
                _originalWidth = srBG.size.x;
            }
        }

        _timerTag = "UpdateTime_" + GetInstanceID();
    }

    public void Init(CharEntity owner, float scaleX, UnityEngine.Vector3 position)
    {
        _owner = owner;
        _pastTime = 0;
        _scaleX = scaleX;
    
        _gaugeBar.localScale = new Vector2(_scaleX, _gaugeBar.localScale.y);
        _gaugeBG.localScale = new Vector2(_scaleX, _gaugeBG.localScale.y);

        _onSkillUseCallback = null;
        
        Show(false);
    }

    public void StartCoolTime(float maxCoolTime, bool inverse = false, Func<bool> OnUseSkill = null)
    {
        // A zero duration is ignored, which also keeps the later division by _maxCoolTime from
        // dividing by zero.
        if (0 == maxCoolTime) return;

        _maxCoolTime = maxCoolTime;

        _pastTime = 0;
        _inverseTime = inverse;

        // A null callback keeps the one set before; only Init clears it.
        if (null != OnUseSkill) _onSkillUseCallback = OnUseSkill;

        Show(true);

        if (_owner != null && _owner._myStats.type != eUnitType.Strongpoint && _owner != null && _owner._hpBar != null)
            _owner._hpBar.ShowHpBar(true);
        
        // Any running timer for this bar is killed first, so a restart counts from zero instead of
        // running two loops.
        Timing.KillCoroutines(_timerTag);
        Timing.RunCoroutine(RunningCoolTime(), _timerTag);
    }

    public void ForceStop()
    {
        Timing.KillCoroutines(_timerTag);
        gameObject.SetActive(false);
    }

    IEnumerator<float> RunningCoolTime()
    {
        while (null != _owner && _pastTime <= _maxCoolTime && !_owner._isDeath)
        {
            if (null != _gaugeBar)
            {
                // Example: with a max of 4s and 1s passed, the bar is 0.75 of _scaleX, or 0.25
                // when inverse.
                float propotion = _inverseTime ? _pastTime / _maxCoolTime : 1.0f - (_pastTime / _maxCoolTime);
                _gaugeBar.localScale = new Vector2(_scaleX * propotion, _gaugeBar.localScale.y);
            }

            _pastTime += UnityEngine.Time.deltaTime;
            yield return Timing.DeltaTime;
        }

        bool isHold = false;

        // If the owner is alive and the skill-use callback returns false, hiding waits one more
        // frame.
        if (_owner != null && !_owner._isDeath && _onSkillUseCallback != null && !_onSkillUseCallback())
        {
            if (!isHold) isHold = true;
            yield return Timing.DeltaTime;
        }

        Show(false);
    }

    public bool IsActive()
    {
        return _gaugeBar.gameObject.activeSelf;
    }

    public void Show(bool show)
    {
        // The HP bar is only ever shown here, never hidden, and it is skipped for Strongpoint
        // units.
        if (_owner != null & show && _owner != null && _owner._myStats.type != eUnitType.Strongpoint && _owner._hpBar != null)
            _owner._hpBar.ShowHpBar(show);

        if (null == _gaugeBar || null == _gaugeBar.gameObject) return;
        _gaugeBar.gameObject.SetActive(show);
        _gaugeBG.gameObject.SetActive(show);
    }

    public void ForceReady(bool toReady = true)
    {
        // Setting the elapsed time to the max makes the running loop finish within its next
        // frames; false restarts the count from zero.
        if (toReady) _pastTime = _maxCoolTime;
        else _pastTime = 0f;
    }

    public float GetCurPastTime()
    {
        return _pastTime;
    }
}
