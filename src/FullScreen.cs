/*
 * Base for full-screen canvases that, when _bFadeOut is set and a CanvasGroup exists, fade in and
 * out by tweening its alpha with DOTween. It also offers virtual hooks for screen-stack navigation
 * that only log by default.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FullScreen : CanvasR
{
    public bool _bFadeOut = false;
    /// <summary>
    /// Fade-in uses the full 0.3 s; fade-out uses 0.3 − 0.15 = 0.15 s.
    /// </summary>
    float _fadeTime = 0.3f;

    CanvasGroup _canvasGroup = null;

    public override void Awake()
    {
        base.Awake();

        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public override void SetActive(bool active)
    {
        OnChildCanvasActive(active);

        if (!gameObject.activeSelf && _isCanvasEnable)
            gameObject.SetActive(true);

         if (!active && _bFadeOut && _canvasGroup != null)
        {
            // Killing with completion finishes any running fade at once, so an interrupted fade-in
            // still ends with raycasts on; the id is unique per instance.
            DOTween.Kill(string.Concat(GetInstanceID(), "UIEFF"), true);

            _canvasGroup.blocksRaycasts = false;
            // SetUpdate(true) makes the tween ignore Time.timeScale. Raycasts stay off while
            // fading, and alpha returns to 1 after the base hides the canvas, so a later show
            // without fading is visible.
            DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 0, _fadeTime - 0.15f)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    _canvasGroup.blocksRaycasts = true;
                    base.SetActive(active);

                    _canvasGroup.alpha = 1;
                }).SetId(string.Concat(GetInstanceID(), "UIEFF"));
        }
        else if(active && _bFadeOut && _canvasGroup != null)
        {
            DOTween.Kill(string.Concat(GetInstanceID(), "UIEFF"), true);

            // Shown first and set to alpha 0 so the fade starts from transparent.
            base.SetActive(active);

            _canvasGroup.alpha = 0 ;
            DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 1, _fadeTime)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    _canvasGroup.blocksRaycasts = true;
                }).SetId(string.Concat(GetInstanceID() , "UIEFF"));
        }
        else
            base.SetActive(active);
    }
    /// <summary>
    /// Lets subclasses refuse to close; the base always allows it.
    /// </summary>
    public virtual bool IsAbleToClose(System.Action onNetworkCommEnd = null)
    {
        return true;
    }

    public virtual void OnStackScreen()
    {
        Debug.Log("OnStackScreen : " + _eCanvasType);
    }

    public virtual void OnPopScreen()
    {
        Debug.Log("OnPopScreen : " + _eCanvasType);
    }

    public virtual void OnDownScreen()
    {
        Debug.Log("OnDownScreen : " + _eCanvasType);
    }

    public virtual void OnUpScreen()
    {
        Debug.Log("OnUpScreen : " + _eCanvasType);
    }
}
