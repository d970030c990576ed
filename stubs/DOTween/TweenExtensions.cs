// Stand-in for DOTween's TweenSettingsExtensions (SetEase, SetDelay, SetRelative, OnComplete),
// TweenExtensions (Kill) and DOVirtual (DelayedCall).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is.
        public static void Kill(this Tween t) => t.killed = true;
    }

    public static class DOVirtual
    {
        // Calls callback after delay seconds (unscaled time when ignoreTimeScale).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener(null, delay) { unscaled = ignoreTimeScale };
            t.onComplete = callback;
            return t;
        }
    }
}
