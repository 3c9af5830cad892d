// Stand-in for DOTween's UI and sprite modules (DG.Tweening.DOTweenModuleUI,
// DOTweenModuleSprite): the DO* tweens on UI components and SpriteRenderer that the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>Tweens the fill amount (clamped to 0..1).</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1f) endValue = 1f;
            else if (endValue < 0f) endValue = 0f;
            return ShortcutExtensions.FloatTween(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration, false);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.FloatTween(target, () => target.value, x => target.value = x, endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Vector2Tween(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.FloatTween(target, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration, snapping);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.AlphaTween(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
