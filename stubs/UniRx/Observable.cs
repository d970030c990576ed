// Stand-in for UniRx's Observable operators the game uses: TimerFrame, DelayFrame, Delay (scaled
// game time) and Merge (static and extension forms). Timers run on the engine's frame loop (FrameTimer); disposing a
// subscription unsubscribes from the source and cancels what is still pending.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public enum FrameCountType
    {
        Update,
    }

    public static class Observable
    {
        // Emits 0 once, dueTimeFrameCount frames after Subscribe, then completes.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return new AnonymousObservable<long>(o =>
                FrameTimer.AfterFrames(dueTimeFrameCount, () => { o.OnNext(0L); o.OnCompleted(); }));
        }

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return DelayWith(source, a => FrameTimer.AfterFrames(frameCount, a));
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return DelayWith(source, a => FrameTimer.AfterSeconds(dueTime.TotalSeconds, a));
        }

        // Each value (and the completion) is passed on once its own timer comes due; errors at once.
        static IObservable<T> DelayWith<T>(IObservable<T> source, Func<Action, IDisposable> schedule)
        {
            return new AnonymousObservable<T>(o =>
            {
                var pending = new List<IDisposable>();
                IDisposable Later(Action a)
                {
                    IDisposable timer = null;
                    timer = schedule(() => { pending.Remove(timer); a(); });
                    pending.Add(timer);
                    return timer;
                }
                var sub = source.Subscribe(new AnonymousObserver<T>(
                    v => Later(() => o.OnNext(v)),
                    o.OnError,
                    () => Later(o.OnCompleted)));
                return new Disposer(() =>
                {
                    sub.Dispose();
                    foreach (var t in pending.ToArray()) t.Dispose();
                    pending.Clear();
                });
            });
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Merge(all);
        }

        // Passes on the values of all sources; completes when every source has completed.
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return new AnonymousObservable<T>(o =>
            {
                int running = sources.Length;
                var subs = new List<IDisposable>();
                foreach (var s in sources)
                    subs.Add(s.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError,
                        () => { if (--running == 0) o.OnCompleted(); })));
                return new Disposer(() => { foreach (var d in subs) d.Dispose(); });
            });
        }
    }

    // An observable whose Subscribe is a delegate.
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }
}
