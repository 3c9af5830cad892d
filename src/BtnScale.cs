using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Press feedback of a button: it shrinks a little while pressed and springs back on release.
/// It plays only while the component is enabled and _aniScale is on (folded mode buttons turn it
/// off, disabled buttons switch the component off).
/// </summary>
public class BtnScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool _aniScale = true;
    public float _pressScale = 0.9f;
    public float _time = 0.1f;

    private Transform _transform;
    private Vector3 _originalScale = Vector3.one;

    void Awake()
    {
        _transform = transform;
        _originalScale = _transform.localScale;
    }

    void OnDisable()
    {
        // A button switched off while pressed must not stay shrunk.
        DOTween.Kill(this);
        if (_transform != null)
            _transform.localScale = _originalScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!enabled || !_aniScale)
            return;

        DOTween.Kill(this);
        // SetUpdate(true): the feedback also plays while the game is paused.
        _transform.DOScale(_originalScale * _pressScale, _time).SetUpdate(true).SetId(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Springs back even when _aniScale went off during the press.
        if (!enabled)
            return;

        DOTween.Kill(this);
        _transform.DOScale(_originalScale, _time).SetEase(Ease.OutBack).SetUpdate(true).SetId(this);
    }
}
