// Stand-in for DOTween's Ease enum and its curves: a plain formula per ease (p in 0..1 -> eased).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease has many more members, such as InSine, OutSine and InOutQuad; only these
    /// exist here, and Evaluate treats Linear and any unlisted value as linear.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad, OutQuad,
        InCubic, OutCubic,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo,
        InBack, OutBack,
        OutElastic,
        OutBounce,
    }

    internal static class Easing
    {
        const float Back = 1.70158f;

        public static float Evaluate(Ease ease, float p)
        {
            float q = 1f - p;
            switch (ease)
            {
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return 1f - q * q;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1f - q * q * q;
                case Ease.InQuint: return p * p * p * p * p;
                case Ease.OutQuint: return 1f - q * q * q * q * q;
                case Ease.InOutQuint:
                    return p < 0.5f ? 16f * p * p * p * p * p : 1f - 16f * q * q * q * q * q;
                case Ease.InExpo: return p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1));
                case Ease.OutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
                case Ease.InBack: return p * p * ((Back + 1f) * p - Back);
                case Ease.OutBack: return 1f - q * q * ((Back + 1f) * q - Back);
                case Ease.OutElastic:
                    if (p <= 0f || p >= 1f) return p;
                    return (float)(Math.Pow(2, -10 * p) * Math.Sin((p - 0.075) * (2 * Math.PI) / 0.3) + 1);
                case Ease.OutBounce: return Bounce(p);
                default: return p;
            }
        }

        static float Bounce(float p)
        {
            if (p < 1f / 2.75f) return 7.5625f * p * p;
            if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
            if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
            p -= 2.625f / 2.75f;
            return 7.5625f * p * p + 0.984375f;
        }
    }
}
