// Stand-in for DG.Tweening (the DOTween package), written for this project's callers: tweens that
// advance with the frames (EngineLoop.Ticking), set the real values (Image colour, CanvasGroup alpha,
// Transform rotation), with delays, loops (Restart, Yoyo, Incremental; -1 loops forever), OnComplete,
// Play / Pause / Kill, and sequences of appended tweens (a sequence plays its tweens once). A tween
// plays as soon as it is made, takes its start value when its delay is over, and is killed when it
// completes or when its target is destroyed. Every tween moves linearly (there are no eases).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1,
        Incremental = 2
    }

    public enum RotateMode
    {
        Fast = 0,
        FastBeyond360 = 1,
        WorldAxisAdd = 2,
        LocalAxisAdd = 3
    }

    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween tween)
        {
            playing.Add(tween);
            // Subscribing again after removing keeps one subscription, also after EngineLoop.Reset.
            EngineLoop.Ticking -= Tick;
            EngineLoop.Ticking += Tick;
        }

        internal static void Remove(Tween tween)
        {
            playing.Remove(tween);
        }

        private static void Tick(float deltaTime)
        {
            foreach (Tween tween in playing.ToList())
            {
                if (tween.killed || !playing.Contains(tween))
                {
                    continue;
                }
                if (tween.TargetDestroyed())
                {
                    tween.killed = true;
                    playing.Remove(tween);
                    continue;
                }
                if (tween.isPlaying && tween.Advance(deltaTime))
                {
                    tween.killed = true;
                    playing.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal Object target;
        internal bool isPlaying = true;
        internal bool killed;
        private bool started;
        private float elapsed;

        protected Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>Delay plus every loop (infinite loops count once).</summary>
        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        internal virtual bool TargetDestroyed()
        {
            return !ReferenceEquals(target, null) && target == null;
        }

        /// <summary>Moves the tween on by deltaTime; true when it has completed.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            return GotoElapsed(elapsed);
        }

        /// <summary>Puts the tween at a time counted from its creation (delay included); true when completed.</summary>
        internal bool GotoElapsed(float time)
        {
            if (time < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float t = time - delay;
            int loop;
            float part;
            bool complete = false;
            if (duration <= 0f)
            {
                loop = Math.Max(loops, 1) - 1;
                part = 1f;
                complete = true;
            }
            else if (loops != -1 && t >= duration * loops)
            {
                loop = loops - 1;
                part = 1f;
                complete = true;
            }
            else
            {
                loop = (int)(t / duration);
                part = (t - loop * duration) / duration;
            }
            float position;
            if (loopType == LoopType.Incremental)
            {
                position = loop + part;
            }
            else if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                position = 1f - part;
            }
            else
            {
                position = part;
            }
            Apply(position);
            return complete;
        }

        /// <summary>Takes the start values.</summary>
        internal abstract void Startup();

        /// <summary>Sets the values at a position: 0 is the start, 1 the end, 1 + x an incremental loop.</summary>
        internal abstract void Apply(float position);

        internal void Complete()
        {
            if (killed)
            {
                return;
            }
            GotoElapsed(loops == -1 ? FullDuration : Math.Max(FullDuration, elapsed));
            killed = true;
            DOTween.Remove(this);
            onComplete?.Invoke();
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup()
        {
            startup();
        }

        internal override void Apply(float position)
        {
            apply(position);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float start)> children = new List<(Tween, float)>();

        internal Sequence()
        {
        }

        /// <summary>Adds a tween at the end of the sequence; the sequence plays it from then on.</summary>
        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            children.Add((tween, duration));
            duration += tween.FullDuration;
            return this;
        }

        internal override bool TargetDestroyed()
        {
            return children.Any(c => c.tween.TargetDestroyed());
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float position)
        {
            float time = position * duration;
            foreach ((Tween tween, float start) in children)
            {
                if (tween.killed || time < start)
                {
                    continue;
                }
                if (tween.GotoElapsed(time - start))
                {
                    tween.killed = true;
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    /// <summary>The tween makers on engine objects.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color start = default(Color);
            return new Tweener(target, duration, () => start = target.color, p => target.color = new Color(
                start.r + (endValue.r - start.r) * p,
                start.g + (endValue.g - start.g) * p,
                start.b + (endValue.b - start.b) * p,
                start.a + (endValue.a - start.a) * p));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.alpha, p => target.alpha = start + (endValue - start) * p);
        }

        /// <summary>Turns the local rotation by byValue over the duration, adding to other rotations.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float applied = 0f;
            return new Tweener(target, duration, () => applied = 0f, p =>
            {
                target.localRotation = target.localRotation * Quaternion.Euler(byValue * (p - applied));
                applied = p;
            });
        }
    }

    /// <summary>The settings of a tween, set before it starts.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>The controls of a running tween.</summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.isPlaying = false;
            return t;
        }

        /// <summary>Stops the tween; with complete it first jumps to its end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
            {
                t.Complete();
                return;
            }
            t.killed = true;
            DOTween.Remove(t);
        }
    }
}
