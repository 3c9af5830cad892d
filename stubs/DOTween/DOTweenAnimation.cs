// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening.DOTweenAnimation): a tween
// set up in the inspector fields below, created when the component wakes (played at once if
// autoPlay), and restarted by DORestart.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Only some of DOTween Pro's animation types are listed, so PunchScale and ShakeScale have
    /// other numbers here than in the library, which has more types before them.
    /// </summary>
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Rotate,
        LocalRotate,
        Scale,
        Color,
        Fade,
        PunchScale,
        ShakeScale
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        /// <summary>What is animated; empty means this object's transform (or its Graphic/CanvasGroup for Color/Fade).</summary>
        public Component target;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public string id = "";
        public bool isRelative;
        public bool isFrom;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        /// <summary>Punch/shake vibrato.</summary>
        public int optionalInt0 = 10;
        /// <summary>Punch elasticity, shake randomness.</summary>
        public float optionalFloat0 = 1f;
        /// <summary>Shake fade-out.</summary>
        public bool optionalBool0 = true;

        public Tween tween;
        bool tweenCreated;

        void Awake()
        {
            CreateTween();
        }

        void Start()
        {
            if (!tweenCreated) CreateTween();
        }

        public void CreateTween()
        {
            tweenCreated = true;
            Transform tr = target != null ? target.transform : transform;
            Tweener t = null;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: t = tr.DOMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: t = tr.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Rotate: t = tr.DORotate(endValueV3, duration); break;
                case DOTweenAnimationType.LocalRotate: t = tr.DOLocalRotate(endValueV3, duration); break;
                case DOTweenAnimationType.Scale: t = tr.DOScale(endValueV3, duration); break;
                case DOTweenAnimationType.PunchScale: t = tr.DOPunchScale(endValueV3, duration, optionalInt0, optionalFloat0); break;
                case DOTweenAnimationType.ShakeScale: t = tr.DOShakeScale(duration, endValueFloat, optionalInt0, optionalFloat0, optionalBool0); break;
                // Color and Fade only look for a Graphic or CanvasGroup in this stub, so a
                // SpriteRenderer or Renderer target gets no tween. DOTween Pro animates those too.
                case DOTweenAnimationType.Color:
                {
                    Graphic g = target as Graphic ?? GetComponent<Graphic>();
                    if (g != null) t = ShortcutExtensions.ColorTween(g, () => g.color, c => g.color = c, endValueColor, duration);
                    break;
                }
                case DOTweenAnimationType.Fade:
                {
                    CanvasGroup cg = target as CanvasGroup ?? GetComponent<CanvasGroup>();
                    Graphic g = target as Graphic ?? GetComponent<Graphic>();
                    if (cg != null) t = ShortcutExtensions.FloatTween(cg, () => cg.alpha, a => cg.alpha = a, endValueFloat, duration, false);
                    else if (g != null) t = ShortcutExtensions.AlphaTween(g, () => g.color, c => g.color = c, endValueFloat, duration);
                    break;
                }
            }
            if (t == null) return;
            if (isFrom) t.From(isRelative);
            else t.SetRelative(isRelative);
            t.SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill).SetEase(easeType)
                .SetUpdate(isIndependentUpdate).OnKill(() => tween = null);
            if (!string.IsNullOrEmpty(id)) t.SetId(id);
            tween = t;
            if (autoPlay) t.Play();
            else t.Pause();
        }

        /// <summary>Plays again from the start.</summary>
        public void DORestart(bool fromHere = false)
        {
            // fromHere is ignored in this stub. DOTween Pro uses it to re-read a relative tween's
            // start from where the target is now.
            if (tween == null) return;
            tween.Restart();
        }

    }
}
