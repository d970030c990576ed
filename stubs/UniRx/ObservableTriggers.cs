// Stand-in for UniRx.Triggers' OnDestroyAsObservable and its ObservableDestroyTrigger: a hidden
// component added to the GameObject whose OnDestroy message fires the stream once, then completes.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            var go = component.gameObject;
            var trigger = go.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = go.AddComponent<ObservableDestroyTrigger>();
            return trigger.OnDestroyAsObservable();
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        Subject<Unit> onDestroy;

        public IObservable<Unit> OnDestroyAsObservable() => onDestroy ??= new Subject<Unit>();

        void OnDestroy()
        {
            if (onDestroy == null) return;
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }
    }
}
