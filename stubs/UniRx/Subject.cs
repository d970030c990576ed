// Stand-in for UniRx's Subject<T>: a hot stream that hands each OnNext to its current subscribers.
// Subscribers are kept in an array that is replaced (never changed in place) on subscribe and
// unsubscribe, so a handler may subscribe, unsubscribe or raise state shifts during OnNext: the
// running notification goes on over the snapshot it started with.
using System;

namespace UniRx
{
    public class Subject<T> : IObservable<T>
    {
        IObserver<T>[] observers = new IObserver<T>[0];
        bool stopped;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers) o.OnNext(value);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var list = observers;
            observers = new IObserver<T>[0];
            foreach (var o in list) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                observer.OnCompleted();
                return new Disposer(null);
            }
            var list = new IObserver<T>[observers.Length + 1];
            observers.CopyTo(list, 0);
            list[observers.Length] = observer;
            observers = list;
            return new Disposer(() => observers = Array.FindAll(observers, o => o != observer));
        }
    }

    // Runs its action once, on the first Dispose.
    internal sealed class Disposer : IDisposable
    {
        Action action;
        public Disposer(Action action) { this.action = action; }
        public void Dispose()
        {
            var a = action;
            action = null;
            a?.Invoke();
        }
    }
}
