/*
 * Runs a two-step "press to confirm" level-up button. StartConfirmMode swaps the upgrade text for
 * the confirm text, pops its scale and starts a coroutine that pulses the _lighter image. While
 * the button is in confirm mode, Update watches for presses. A press outside the button's rect
 * leaves confirm mode through StopConfirmMode, which restores the texts, finishes the tweens and
 * calls the cancel callback. Callers confirm by calling StopConfirmMode(true) themselves, which
 * calls _onConfirm instead.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ButtonLevelup : ButtonBase
{
    // 열려 있는 상태 유지 조건(실제로 닫힌 상태)
    // 1) 다른 곳을 터치하는 상황이 발생
    // 2) 업그레이드 버튼을 누름
    //
    // 1번에 의해 닫히는 상황에서 업글 버튼이 실행되서는 안됨
    // 즉, 다른 곳을 터치하는 상황이 업그레이드 버튼을 터치한 상황이다.
    // 이 경우엔 confirm mode 를 닫기만 하고 업글하면 안됨

    [SerializeField] Text _confirmText;
    [SerializeField] Text _upgradeText;
    [SerializeField] Image _lighter;

    /// <summary>
    /// Shared tween id, so that StopConfirmMode can kill every tween the sequence started in one
    /// call.
    /// </summary>
    static public readonly string ID_CONFIRM_MODE = "confirm mode";
    /// <summary>
    /// The twinkle coroutine loops only while this is true, so clearing it also ends the pulse.
    /// </summary>
    public bool _bIsConfirmMode { get; private set; } = false;

    RectTransform _rtSelf;

    public System.Action _onConfirmCancel;
    public System.Action _onConfirm;

    public override void Awake()
    {
        base.Awake();

        _rtSelf = gameObject.GetComponent<RectTransform>();
        _lighter.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (_bIsConfirmMode)
        {
            // Reacts in any frame with an active touch or a new left-click, not only on release.
            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            {
                if (_bIsConfirmMode == true
                    && RectTransformUtility.RectangleContainsScreenPoint(_rtSelf, Camera.main.ScreenToWorldPoint(Input.mousePosition)) == false)
                {
                    StopConfirmMode();
                }
            }
        }
    }

    public override void OnClick()
    {
        Debug.Log("ButtonLevelup");
    }

    public void StartConfirmMode()
    {
        _bIsConfirmMode = true;
        _upgradeText.gameObject.SetActive(false);
        _confirmText.gameObject.SetActive(true);

        var sequence = DOTween.Sequence();
        sequence.SetId(ID_CONFIRM_MODE);

        // The scale snaps up to 3.5x in 0.1 s, then eases back to normal over 1 s.
        sequence.Append(_confirmText.transform.DOScale(Vector3.one * 3.5f, 0.1f));
        sequence.Append(_confirmText.transform.DOScale(Vector3.one, 1));

        Timing.RunCoroutine(ButtonTwinkle());
    }

    public void StopConfirmMode(bool isConfirmed = false)
    {
        _bIsConfirmMode = false;
        _upgradeText.gameObject.SetActive(true);
        _confirmText.gameObject.SetActive(false);
        // Passing true completes the killed tweens, so the confirm text is left at its final scale
        // rather than mid-pop.
        DOTween.Kill(ID_CONFIRM_MODE, true);

        // Exactly one callback fires: cancel when not confirmed, confirm when confirmed, and
        // neither if it is null.
        if (isConfirmed == false && _onConfirmCancel != null)
            _onConfirmCancel();
        else if (isConfirmed == true && _onConfirm != null)
            _onConfirm();
    }

    IEnumerator<float> ButtonTwinkle()
    {
        _lighter.gameObject.SetActive(true);

        // One full sweep of alpha from 0 to 1, or back, takes this many seconds.
        float period = 1f;
        bool isUpTwinkle = true;
        var originalColor = _lighter.color;
        var newColor = originalColor;
        float value = 0;

        newColor.a = value = 0;
        _lighter.color = newColor;

        while (_bIsConfirmMode == true)
        {
            // The direction flips at the ends. Starting from 0, the flag turns false and alpha
            // rises about 1 per second, then falls once it reaches 1.
            if (value >= 1)
            {
                isUpTwinkle = true;
            }
            else if (value <= 0)
            {
                isUpTwinkle = false;
            }

            if (isUpTwinkle == true)
            {
                value -= Time.deltaTime / period;
            }
            else
            {
                value += Time.deltaTime / period;
            }

            // The clamp stops alpha overshooting 0 or 1 when a large frame delta lands past an
            // end.
            value = Mathf.Clamp(value, 0, 1);
            newColor.a = value;
            _lighter.color = newColor;

            yield return Timing.WaitForOneFrame;
        }

        // Runs on the first frame after confirm mode ends, restoring the colour that was saved
        // before alpha was changed.
        _lighter.color = originalColor;
        _lighter.gameObject.SetActive(false);
    }
}
