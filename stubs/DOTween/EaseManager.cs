// Stand-in for DOTween's ease evaluation (DG.Tweening.Core.Easing): the curves that the Ease enum
// names, as the usual Penner equations, plus a plain triangle-wave Flash family.
using System;

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5);
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>Eased fraction (0 at the start, 1 at the end, may overshoot) for time within duration.</summary>
        internal static float Evaluate(Ease ease, float time, float duration, float overshoot, float period)
        {
            if (duration <= 0f) return 1f;
            float t = time / duration;
            if (t <= 0f) t = 0f;
            if (t >= 1f) t = 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : Pow(2f * t - 2f, 3) / 2f + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f + Pow(t - 1f, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(1f - u * u); }
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                        : ((float)Math.Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InElastic: return InElastic(t, overshoot, period);
                case Ease.OutElastic: return 1f - InElastic(1f - t, overshoot, period);
                case Ease.InOutElastic:
                    return t < 0.5f ? InElastic(2f * t, overshoot, period) / 2f
                                    : 1f - InElastic(2f - 2f * t, overshoot, period) / 2f;
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((overshoot + 1f) * u + overshoot) + 1f; }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    return t < 0.5f
                        ? (2f * t) * (2f * t) * ((s + 1f) * 2f * t - s) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f) / 2f;
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.Flash: return Flash(t, overshoot);
                case Ease.InFlash: return Flash(t * t, overshoot);
                case Ease.OutFlash: return Flash(-t * (t - 2f), overshoot);
                case Ease.InOutFlash: return Flash(t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t, overshoot);
                case Ease.INTERNAL_Zero: return 1f;
                // INTERNAL_Custom also lands here and runs as OutQuad. This stub takes no custom
                // ease function or curve, while DOTween evaluates the one set with SetEase.
                default: return -t * (t - 2f); // Unset and anything else: the default OutQuad
            }
        }

        static float Pow(float v, int n) => (float)Math.Pow(v, n);

        // Elastic: overshoot is the amplitude (at least 1), period the oscillation period (0 = 0.3).
        static float InElastic(float t, float amplitude, float period)
        {
            if (t == 0f || t == 1f) return t;
            if (period <= 0f) period = 0.3f;
            float s;
            if (amplitude < 1f) { amplitude = 1f; s = period / 4f; }
            else s = period / TwoPi * (float)Math.Asin(1f / amplitude);
            float u = t - 1f;
            return -(amplitude * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / period));
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        // Flash: a triangle wave between the start and end values, with an odd number of half-steps
        // (about overshoot of them) so that it ends on the end value.
        static float Flash(float t, float overshoot)
        {
            if (t >= 1f) return 1f;
            int steps = (int)Math.Ceiling(overshoot);
            if (steps < 1) steps = 1;
            if (steps % 2 == 0) steps++;
            float s = t * steps;
            int k = (int)Math.Floor(s);
            float frac = s - k;
            return k % 2 == 0 ? frac : 1f - frac;
        }
    }
}
