// Stand-in for DOTween's ShortcutExtensions (Transform and Material shortcuts and DOKill the game uses) and RotateMode.
// snapping is accepted and ignored (the game always passes false).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { FastBeyond360 }

    public static class ShortcutExtensions
    {
        // A tween from the value get() has at start to end (start + end when SetRelative).
        static Tweener To<T>(UnityEngine.Object target, float duration, Func<T> get, Action<T> set, T end,
            Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            var t = new Tweener(target, duration);
            t.begin = () =>
            {
                T s = get(), e = t.relative ? add(s, end) : end;
                return k => set(k == 1f ? e : lerp(s, e, k));
            };
            return t;
        }

        internal static Tweener To(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float end) =>
            To(target, duration, get, set, end, (a, b) => a + b, (a, b, k) => a + (b - a) * k);

        internal static Tweener To(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            To(target, duration, get, set, end, (a, b) => a + b, (a, b, k) => a + (b - a) * k);

        internal static Tweener To(UnityEngine.Object target, float duration, Func<Color> get, Action<Color> set, Color end) =>
            To(target, duration, get, set, end, (a, b) => a + b, (a, b, k) => a + (b - a) * k);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            To(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue));

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            To(t, duration, () => t.localScale.x, x => { var v = t.localScale; v.x = x; t.localScale = v; }, endValue);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            To(t, duration, () => t.localScale.y, y => { var v = t.localScale; v.y = y; t.localScale = v; }, endValue);

        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) =>
            To(t, duration, () => t.localScale.z, z => { var v = t.localScale; v.z = z; t.localScale = v; }, endValue);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            To(t, duration, () => t.position, v => t.position = v, endValue);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            To(t, duration, () => t.position.x, x => { var v = t.position; v.x = x; t.position = v; }, endValue);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            To(t, duration, () => t.position.y, y => { var v = t.position; v.y = y; t.position = v; }, endValue);

        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) =>
            To(t, duration, () => t.position.z, z => { var v = t.position; v.z = z; t.position = v; }, endValue);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            To(t, duration, () => t.localPosition.x, x => { var v = t.localPosition; v.x = x; t.localPosition = v; }, endValue);

        // Turns localRotation to the Euler angles endValue by the full difference, several whole
        // turns included (FastBeyond360, the one mode the game uses).
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode) =>
            To(t, duration, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue);

        // Moves localPosition to endValue in a straight line while hopping numJumps times, each hop
        // a parabola jumpPower high. Returned as a Sequence, as DOTween does (linear by default).
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var seq = new Sequence(t, duration);
            seq.begin = () =>
            {
                Vector3 s = t.localPosition, e = seq.relative ? s + endValue : endValue;
                return k =>
                {
                    if (k == 1f) { t.localPosition = e; return; }
                    float hop = k * numJumps % 1f;
                    t.localPosition = s + (e - s) * k + new Vector3(0f, jumpPower * 4f * hop * (1f - hop), 0f);
                };
            };
            return seq;
        }

        // Shakes localPosition in x and y around where it started, strength units wide, about
        // vibrato shakes a second, dying out when fadeOut; ends back at the start. The wobble is a
        // fixed pattern, not random, so it draws nothing from the game's Random.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var tw = new Tweener(t, duration) { ease = Ease.Linear };
            tw.begin = () =>
            {
                Vector3 s = t.localPosition;
                return k =>
                {
                    if (k == 1f) { t.localPosition = s; return; }
                    double a = 2 * Math.PI * vibrato * duration * k;
                    float r = strength * (fadeOut ? 1f - k : 1f);
                    t.localPosition = s + new Vector3(r * (float)Math.Sin(a), r * (float)Math.Cos(a * 1.3), 0f);
                };
            };
            return tw;
        }

        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            To(m, duration, () => m.color, c => m.color = c, endValue);

        // Stop the tweens on a component (its shortcuts' target) or a material where they are.
        public static int DOKill(this Component c) => TweenRunner.Kill(c);

        public static int DOKill(this Material m) => TweenRunner.Kill(m);
    }
}
