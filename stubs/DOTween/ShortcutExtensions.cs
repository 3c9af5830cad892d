// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions): the DO* tweens on
// Transform and Material that the game calls, each targeting its component, plus the value
// tweens they and DOTween.To are built from.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Value tweens

        /// <summary>A tween from the value read at start to endValue (or by it, if relative).</summary>
        internal static Tweener ValueTween<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> scale)
        {
            Tweener t = new Tweener(duration) { target = target };
            T start = default(T);
            T change = default(T);
            t.startup = tw =>
            {
                T current = getter();
                T other = tw.isRelative ? add(current, endValue) : endValue;
                if (tw.isFrom)
                {
                    start = other;
                    change = sub(current, other);
                }
                else
                {
                    start = current;
                    change = sub(other, current);
                }
            };
            t.apply = (eased, inc) => setter(add(start, scale(change, inc + eased)));
            return DOTween.AddTweener(t);
        }

        internal static Tweener FloatTween(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping)
        {
            return ValueTween<float>(target, () => getter(), v => setter(snapping ? (float)Math.Round(v) : v), endValue, duration,
                (a, b) => a + b, (a, b) => a - b, (a, k) => a * k);
        }

        internal static Tweener Vector2Tween(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration, bool snapping)
        {
            return ValueTween<Vector2>(target, getter,
                v => setter(snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v), endValue, duration,
                (a, b) => a + b, (a, b) => a - b, (a, k) => a * k);
        }

        internal static Tweener Vector3Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            return ValueTween<Vector3>(target, getter, v => setter(snapping ? Snap(v) : v), endValue, duration,
                (a, b) => a + b, (a, b) => a - b, (a, k) => a * k);
        }

        internal static Tweener ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return ValueTween<Color>(target, () => getter(), v => setter(v), endValue, duration,
                (a, b) => a + b, (a, b) => a - b, (a, k) => a * k);
        }

        /// <summary>Tweens the alpha of a colour, leaving its other channels as they are each frame.</summary>
        internal static Tweener AlphaTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return FloatTween(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, false);
        }

        // Tweens one axis (0 x, 1 y) of a Vector3 property, leaving the others as they are each frame.
        static Tweener AxisTween(Transform target, Func<Vector3> getter, Action<Vector3> setter, int axis, float endValue, float duration, bool snapping)
        {
            return FloatTween(target, () => axis == 0 ? getter().x : getter().y, a =>
            {
                Vector3 v = getter();
                if (axis == 0) v.x = a;
                else v.y = a;
                setter(v);
            }, endValue, duration, snapping);
        }

        static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }

        // Keys equally spaced over the tween; the value between two keys is interpolated.
        static Vector3 KeyOffset(Vector3[] keys, float f)
        {
            if (f <= 0f) return keys[0];
            if (f >= 1f) return keys[keys.Length - 1];
            float s = f * (keys.Length - 1);
            int i = (int)Math.Floor(s);
            return Vector3.Lerp(keys[i], keys[i + 1], s - i);
        }

        #endregion

        #region Transform: move

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.position, v => target.position = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        /// <summary>Jumps numJumps times (each jumpPower high) while moving to endValue.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // This stub returns a Tweener, while DOTween's DOJump returns a Sequence. Each jump
            // here is one parabola over the eased fraction, peaking at jumpPower halfway through
            // it.
            if (numJumps < 1) numJumps = 1;
            Tweener t = new Tweener(duration) { target = target };
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            t.startup = tw =>
            {
                start = target.position;
                change = (tw.isRelative ? start + endValue : endValue) - start;
            };
            t.apply = (eased, inc) =>
            {
                Vector3 p = start + change * (inc + eased);
                float k = eased * numJumps;
                float frac = eased >= 1f || eased <= 0f ? 0f : k - (float)Math.Floor(k);
                p.y += jumpPower * 4f * frac * (1f - frac);
                target.position = snapping ? Snap(p) : p;
            };
            return DOTween.AddTweener(t);
        }

        #endregion

        #region Transform: path

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return PathTween(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return PathTween(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        // Moves at constant speed along the path that starts at the current position and runs
        // through the waypoints (straight lines, or a Catmull-Rom curve).
        static Tweener PathTween(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3[] path, float duration,
            PathType pathType, int resolution)
        {
            Tweener t = new Tweener(duration) { target = target };
            TweenPath tp = null;
            t.startup = tw =>
            {
                Vector3 start = getter();
                Vector3[] wps = new Vector3[path.Length + 1];
                wps[0] = start;
                for (int i = 0; i < path.Length; i++) wps[i + 1] = tw.isRelative ? start + path[i] : path[i];
                tp = new TweenPath(wps, pathType, resolution);
            };
            t.apply = (eased, inc) =>
            {
                Vector3 p = tp.Evaluate(eased);
                if (inc != 0) p += (tp.End - tp.Start) * inc;
                setter(p);
            };
            return DOTween.AddTweener(t);
        }

        #endregion

        #region Transform: rotate and scale

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTween(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTween(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
        }

        // Fast takes the shortest way on each axis; FastBeyond360 goes all the way to the given
        // angles (360 = one full turn); the AxisAdd modes and relative tweens add the angles.
        static Tweener RotateTween(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Tweener t = new Tweener(duration) { target = target };
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            t.startup = tw =>
            {
                start = getter();
                // Both AxisAdd modes just add to the Euler angles in this stub. DOTween rotates
                // about the world or local axes instead, which gives a different result once more
                // than one axis turns.
                if (tw.isRelative || mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
                    change = endValue;
                else if (mode == RotateMode.FastBeyond360)
                    change = endValue - start;
                else
                    change = new Vector3(Shortest(endValue.x - start.x), Shortest(endValue.y - start.y), Shortest(endValue.z - start.z));
            };
            t.apply = (eased, inc) => setter(start + change * (inc + eased));
            return DOTween.AddTweener(t);
        }

        static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta <= -180f) delta += 360f;
            return delta;
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Tweener t = new Tweener(duration) { target = target };
            Quaternion start = Quaternion.identity;
            t.startup = tw => start = target.localRotation;
            t.apply = (eased, inc) => target.localRotation = Quaternion.Slerp(start, endValue, eased);
            return DOTween.AddTweener(t);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration, false);
        }

        /// <summary>Pushes the scale by punch and lets it spring back, vibrato times, to where it was.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            if (vibrato < 1) vibrato = 1;
            if (elasticity > 1f) elasticity = 1f;
            else if (elasticity < 0f) elasticity = 0f;
            Vector3[] keys = new Vector3[vibrato + 2];
            keys[0] = Vector3.zero;
            keys[1] = punch;
            for (int i = 1; i < vibrato; i++)
            {
                float decay = 1f - (float)i / vibrato;
                keys[i + 1] = punch * (i % 2 == 1 ? -elasticity * decay : decay);
            }
            keys[keys.Length - 1] = Vector3.zero;
            return OffsetTween(target, keys, duration);
        }

        /// <summary>Shakes the scale randomly by up to strength, about vibrato times a second, ending where it was.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            int shakes = (int)Math.Round(vibrato * duration);
            if (shakes < 2) shakes = 2;
            Vector3[] keys = new Vector3[shakes + 1];
            keys[0] = Vector3.zero;
            Vector3 dir = RandomDirection();
            float spread = Mathf.Clamp(randomness, 0f, 180f) / 90f;
            for (int i = 1; i < shakes; i++)
            {
                float magnitude = fadeOut ? strength * (1f - (float)(i - 1) / shakes) : strength;
                dir = (-dir + RandomDirection() * spread).normalized;
                if (dir == Vector3.zero) dir = RandomDirection();
                keys[i] = dir * magnitude;
            }
            keys[shakes] = Vector3.zero;
            return OffsetTween(target, keys, duration);
        }

        static Vector3 RandomDirection()
        {
            Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            return v == Vector3.zero ? Vector3.one.normalized : v.normalized;
        }

        // The scale read at start plus an offset that moves through the keys.
        static Tweener OffsetTween(Transform target, Vector3[] keys, float duration)
        {
            Tweener t = new Tweener(duration) { target = target };
            Vector3 start = Vector3.zero;
            t.startup = tw => start = target.localScale;
            t.apply = (eased, inc) => target.localScale = start + KeyOffset(keys, eased);
            return DOTween.AddTweener(t);
        }

        #endregion

        #region Material

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        #endregion

        /// <summary>Kills the tweens that target this component.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
