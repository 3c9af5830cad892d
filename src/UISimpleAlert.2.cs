/*
 * Animates a transient alert. It starts at y = 120, drifts up to y = 200 over 3.35 seconds, fades
 * out after a one-second delay, and then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UISimpleAlert : MonoBehaviour
{
    private void Start()
    {
        Init();
    }

    private void Init()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        transform.localPosition = new Vector2(0, 120);

        float time = 1.35f * Time.timeScale;
        float duration = 0.5f * Time.timeScale;
        float delay = 0.8f * Time.timeScale;

        time = 3.35f;
        delay = 1;

        // SetUpdate(true) runs both tweens on unscaled time, so the alert still animates and
        // disappears while Time.timeScale is 0.
        transform.DOLocalMoveY(200, time).SetUpdate(true);
        DOTween.To(() => cg.alpha, x => cg.alpha = x, 0, time + 0.8f).SetDelay(delay).OnComplete(() => Destroy(this.gameObject)).SetUpdate(true);
    }
}
