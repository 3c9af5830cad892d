/*
 * Makes a Button auto-repeat while it is held. Pressing it starts a coroutine that keeps invoking
 * the button's onClick. Leaving the button or completing a click stops the coroutine and resets
 * the counters. Repeats grow denser the longer the press lasts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class BtnTouching : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerClickHandler
{
    // Held down, the button repeats its click after _waitTime seconds, once every _updateTime.
    public float _waitTime = 0.5f;
    public float _updateTime = 0.1f;

    Button _btn;
    float _time = 0;
    int _cnt = 0;

    void Awake()
    {
        _btn = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData pData)
    {
        StartCoroutine("TouchDownIng");
    }

    public void OnPointerExit(PointerEventData pData)
    {
        StopCoroutine("TouchDownIng");

        _time = 0;
        _cnt = 0;
    }

    public void OnPointerClick(PointerEventData pData)
    {
        StopCoroutine("TouchDownIng");

        _time = 0;
        _cnt = 0;
    }

    public IEnumerator TouchDownIng()
    {
        while (true)
        {
            _time += _updateTime;
            if (_time >= _waitTime)
            {
                _cnt++;
                _btn.onClick.Invoke();
                // Every ten repeats add one extra pair of invokes per tick: at _cnt 9 a tick fires
                // once, at 10 three times, at 20 five times.
                int extraRepeats = _cnt / 10;
                for (int i = 0; i < extraRepeats; i++)
                {
                    _btn.onClick.Invoke();
                    _btn.onClick.Invoke();
                }
            }
            yield return new WaitForSeconds(_updateTime);
        }
    }
}
