// Stand-in for the frame-loop scheduling behind UniRx's timers (UniRx runs them on its
// MainThreadDispatcher): pending actions that come due after a number of frames or an amount of
// scaled game time, checked on Engine.OnFrame. No threads, no wall clock.
// The frame in which an action is scheduled does not count, so an action scheduled in frame N
// for 2 frames runs in frame N+2, and one for 1 s runs when game time has grown by 1 s.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal static class FrameTimer
    {
        sealed class Item : IDisposable
        {
            public int framesLeft;
            public float secondsLeft;
            public bool byTime;
            public int startFrame;
            public Action action;
            public bool cancelled;
            public void Dispose() => cancelled = true;
        }

        static readonly List<Item> items = new List<Item>();

        public static IDisposable AfterFrames(int frames, Action action) =>
            Add(new Item { framesLeft = frames, action = action });

        public static IDisposable AfterSeconds(double seconds, Action action) =>
            Add(new Item { secondsLeft = (float)seconds, byTime = true, action = action });

        static Item Add(Item item)
        {
            item.startFrame = Time.frameCount;
            items.Add(item);
            // Removing first keeps exactly one hook.
            Engine.OnFrame -= Tick;
            Engine.OnFrame += Tick;
            return item;
        }

        static void Tick()
        {
            foreach (var item in items.ToArray())
            {
                if (item.cancelled) { items.Remove(item); continue; }
                if (item.startFrame == Time.frameCount) continue;
                bool due = item.byTime
                    ? (item.secondsLeft -= Time.deltaTime) <= 1e-4f   // float steps may fall a hair short
                    : --item.framesLeft <= 0;
                if (!due) continue;
                items.Remove(item);
                item.action();
            }
            if (items.Count == 0) Engine.OnFrame -= Tick;
        }
    }
}
