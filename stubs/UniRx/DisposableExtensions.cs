// Stand-in for UniRx's DisposableExtensions.AddTo: disposes a subscription when the component's
// GameObject is destroyed.
using System;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}
