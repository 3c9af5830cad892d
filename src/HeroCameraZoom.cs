using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// When a base falls, the battle camera closes in on it; ZoomEnd (battle continued, or result
/// shown) puts the camera back where it was. Both tweens ignore Time.timeScale, like the battle
/// zoom buttons.
/// </summary>
public class HeroCameraZoom : MonoBehaviour
{
    public static HeroCameraZoom instance;

    // Share of the camera size kept while zoomed on the base.
    public float _zoomSizeRate = 0.6f;
    public float _zoomTime = 0.5f;

    private Camera _cam;
    private float _originalSize;
    private Vector3 _originalPos;
    private bool _zoomed = false;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Zooms on the base of the given team (the team whose base was destroyed).
    /// </summary>
    public void Zoom(eTeamType teamType)
    {
        CharCharacter baseChar = teamType == eTeamType.Enemy ? MNBattle.instance._enemyBaseChar : MNBattle.instance._myBaseChar;

        _cam = CvsBattle.instance._camInGame;
        DOTween.Kill(this);

        // The camera's own place is kept only on the first zoom, so a second zoom still returns
        // to it.
        if (!_zoomed)
        {
            _originalSize = _cam.orthographicSize;
            _originalPos = _cam.transform.position;
            _zoomed = true;
        }

        DOTween.To(() => _cam.orthographicSize, x => _cam.orthographicSize = x, _originalSize * _zoomSizeRate, _zoomTime)
            .SetUpdate(true).SetId(this);
        _cam.transform.DOMoveX(baseChar._transform.position.x, _zoomTime).SetUpdate(true).SetId(this)
            .OnUpdate(() =>
            {
                if (OrthoParallax.instance != null)
                    OrthoParallax.instance.MapUpdate();
            });
    }

    /// <summary>
    /// Puts the camera back; onEnd runs once it is back (at once when it was not zoomed).
    /// </summary>
    public void ZoomEnd(Action onEnd)
    {
        DOTween.Kill(this);

        if (!_zoomed || _cam == null)
        {
            _zoomed = false;
            if (onEnd != null)
                onEnd();
            return;
        }

        _zoomed = false;
        DOTween.To(() => _cam.orthographicSize, x => _cam.orthographicSize = x, _originalSize, _zoomTime)
            .SetUpdate(true).SetId(this);
        _cam.transform.DOMoveX(_originalPos.x, _zoomTime).SetUpdate(true).SetId(this)
            .OnUpdate(() =>
            {
                if (OrthoParallax.instance != null)
                    OrthoParallax.instance.MapUpdate();
            })
            .OnComplete(() =>
            {
                if (onEnd != null)
                    onEnd();
            });
    }
}
