using DG.Tweening;
using UnityEngine;

/// <summary>
/// Sits on the box-open animation; its clips call IdleBoxTween(true) when the box waits to be
/// opened, and BoxEffectCommon calls IdleBoxTween(false) when the opening goes on. While idle the
/// box gently swells and shrinks.
/// </summary>
public class BoxOpenAniCallBack : MonoBehaviour
{
    public static BoxOpenAniCallBack instance;

    // The box that swells while idle.
    public Transform _tsBox;
    public float _idleScale = 1.05f;
    public float _idleTime = 0.5f;

    private Vector3 _originalScale = Vector3.one;

    void Awake()
    {
        instance = this;
        if (_tsBox == null)
            _tsBox = transform;
        _originalScale = _tsBox.localScale;
    }

    public void IdleBoxTween(bool play)
    {
        DOTween.Kill(this);
        _tsBox.localScale = _originalScale;

        if (play)
        {
            _tsBox.DOScale(_originalScale * _idleScale, _idleTime)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutSine)
                .SetId(this);
        }
    }
}
