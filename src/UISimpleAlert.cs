/*
 * Shows a short floating message. Init sets the background width, resets the position and opacity,
 * and then moves the message upward while fading it out. When the fade ends, the message is
 * destroyed or just hidden, depending on _destroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISimpleAlert : MonoBehaviour
{
    public Text             _txtDesc;
    public RectTransform    _rtBg;

    /// <summary>
    /// When false, the object is only deactivated, so Init can show the same instance again.
    /// </summary>
    public bool             _destroy = true;

    public void SetSize(float sizeX = 1180f)
    {
        if (_rtBg != null)
        {
            _rtBg.sizeDelta = new Vector2(sizeX, _rtBg.sizeDelta.y);
        }
    }

    public void Init(float sizeX = 1180f)
    {
        SetSize(sizeX);

        gameObject.SetActive(true);

        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1f;
        transform.localPosition = new Vector2(0f, 120f);

        float moveDuration = 2.85f;
        float fadeDelay = 1f;

        // SetUpdate(true) makes the tweens use unscaled time, so they still play while
        // Time.timeScale is 0.
        transform.DOLocalMoveY(200f, moveDuration).SetUpdate(true);

        // The fade starts after 1s and lasts 3.65s, ending at 4.65s, well after the move finishes
        // at 2.85s.
        DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0f, moveDuration + 0.8f)
            .SetDelay(fadeDelay)
            .OnComplete(() =>
            {
                if (_destroy)
                {
                    Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            })
            .SetUpdate(true);
    }
}
