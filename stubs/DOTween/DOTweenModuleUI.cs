// Stand-in for DOTween's UI module (DOTweenModuleUI): CanvasGroup.DOFade.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ShortcutExtensions.To(target, duration, () => target.alpha, a => target.alpha = a, endValue);
    }
}
