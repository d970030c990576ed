// Stand-in for DOTween's Tween, Tweener, Sequence and TweenCallback, plus the frame-loop runner
// that advances tweens (DOTween's own update loop). Tweens advance on Engine.OnFrame by
// Time.deltaTime (DelayedCall with ignoreTimeScale by the unscaled frame step), starting with the
// frame after the one they were made in, so a 0.6 s tween ends exactly 0.6 s of game time later.
// The start value is taken when the tween starts (after its delay); at the end the exact end
// value is set, then OnComplete runs. A tween whose target Object is destroyed is dropped silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;          // DOTween's default ease
        internal bool relative, started, killed, unscaled;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;          // null for a virtual tween (no target to lose)
        internal bool hasTarget;
        internal int startFrame;
        // Called once when the tween starts; returns the setter for eased progress k (k == 1: end).
        internal Func<Action<float>> begin;
        Action<float> apply;

        internal Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            hasTarget = target != null;
            this.duration = duration;
            startFrame = Time.frameCount;
            TweenRunner.Add(this);
        }

        // Advances by dt; returns false when the tween is over (finished or dropped).
        internal bool Advance(float dt)
        {
            if (hasTarget && target == null) return false;
            elapsed += dt;
            if (elapsed < delay - 1e-4f) return true;
            if (!started)
            {
                started = true;
                apply = begin?.Invoke();
            }
            if (elapsed >= delay + duration - 1e-4f)   // float steps may fall a hair short
            {
                Finish();
                return false;
            }
            apply?.Invoke(Easing.Evaluate(ease, (elapsed - delay) / duration));
            return true;
        }

        void Finish()
        {
            killed = true;
            apply?.Invoke(1f);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration) : base(target, duration) { }
    }

    public class Sequence : Tween
    {
        internal Sequence(UnityEngine.Object target, float duration) : base(target, duration) { ease = Ease.Linear; }
    }

    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static void Add(Tween t)
        {
            tweens.Add(t);
            // Removing first keeps exactly one hook.
            Engine.OnFrame -= Tick;
            Engine.OnFrame += Tick;
        }

        static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) { tweens.Remove(t); continue; }
                if (t.startFrame == Time.frameCount) continue;
                if (!t.Advance(t.unscaled ? Engine.FrameStep : Time.deltaTime)) tweens.Remove(t);
            }
            if (tweens.Count == 0) Engine.OnFrame -= Tick;
        }

        // Stops every tween on target where it is; returns how many.
        public static int Kill(UnityEngine.Object target)
        {
            var found = tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));
            foreach (var t in found) t.killed = true;
            return found.Count;
        }
    }
}
