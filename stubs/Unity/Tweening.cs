// Stand-in for the DOTween tweening library (namespace DG.Tweening), for the calls the game's scripts make.
// Nothing is drawn: a tween changes its target's value over its duration on the engine loop
// (Engine.FrameUpdate), linearly, then sets the end value, calls OnComplete and is killed (OnKill).
// Sequences run their parts one after another; SetLoops repeats them (restart).
// A tween whose target object was destroyed is killed without callbacks.
// Zero-duration tweens set their end value at once and complete on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        public object target;

        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal float duration;
        internal int loops = 1;
        internal bool active = true;
        internal bool isComplete;
        internal Sequence sequenceParent;

        private bool started;
        private float position;
        private float elapsed;
        private int completedLoops;

        // Total time of all loops; a negative loop count (infinite) counts as one loop.
        internal float FullDuration
        {
            get { return loops > 0 ? duration * loops : duration; }
        }

        // Reads the start values. False when the target was destroyed.
        internal abstract bool Startup();

        // Puts the target at the given time inside one loop. False when a target was destroyed.
        internal abstract bool ApplyAt(float time);

        // Sequences rewind their parts when a loop restarts.
        internal virtual bool OnLoopRestart()
        {
            return true;
        }

        // Zero-duration tweens: the end value is set as soon as the tween is made.
        internal void StartNow()
        {
            if (!started)
            {
                started = true;
                if (Startup())
                {
                    ApplyAt(0);
                }
            }
        }

        // Moves the tween on by deltaTime. False when a target was destroyed.
        internal bool Advance(float deltaTime)
        {
            if (!active || isComplete)
            {
                return true;
            }
            if (!started)
            {
                started = true;
                if (!Startup())
                {
                    return false;
                }
            }
            elapsed += deltaTime;
            position += deltaTime;
            while (true)
            {
                if (position < duration)
                {
                    return ApplyAt(position);
                }
                if (!ApplyAt(duration))
                {
                    return false;
                }
                completedLoops++;
                if ((loops >= 0 && completedLoops >= loops) || duration <= 0)
                {
                    Finish();
                    return true;
                }
                position -= duration;
                if (!OnLoopRestart())
                {
                    return false;
                }
            }
        }

        // Used by a sequence: brings a part to the given time since the part's start.
        internal bool AdvanceTo(float time)
        {
            return Advance(time - elapsed);
        }

        // Used by a sequence when it restarts a loop: back to the start values read at the first start.
        internal bool Rewind()
        {
            position = 0;
            elapsed = 0;
            completedLoops = 0;
            isComplete = false;
            if (!started)
            {
                return true;
            }
            if (!OnLoopRestart())
            {
                return false;
            }
            return ApplyAt(0);
        }

        private void Finish()
        {
            isComplete = true;
            Call(onComplete);
            if (sequenceParent == null && active)
            {
                Kill();
            }
        }

        // Goes to the end of the last loop, then calls OnComplete.
        internal void CompleteNow()
        {
            if (!active || isComplete)
            {
                return;
            }
            if (!started)
            {
                started = true;
                if (!Startup())
                {
                    KillSilently();
                    return;
                }
            }
            if (!ApplyAt(duration))
            {
                KillSilently();
                return;
            }
            Finish();
        }

        internal void Kill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            TweenManager.Remove(this);
            Call(onKill);
        }

        internal void KillSilently()
        {
            active = false;
            TweenManager.Remove(this);
        }

        // Callback errors are logged and the loop goes on, as the library's safe mode does.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal static bool TargetGone(object target)
        {
            UnityEngine.Object unityObject = target as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value: valueAt(start, t) gives the value at t in [0, 1].
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, float, T> valueAt;
        private T startValue;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, Func<T, float, T> valueAt, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.valueAt = valueAt;
            this.duration = duration;
        }

        internal override bool Startup()
        {
            if (TargetGone(target))
            {
                return false;
            }
            startValue = getter();
            return true;
        }

        internal override bool ApplyAt(float time)
        {
            if (TargetGone(target))
            {
                return false;
            }
            // Time maps to the value linearly, with no easing, unlike DOTween, whose default ease
            // for a tween is OutQuad, so a real tween moves fastest at the start and slows toward
            // its end value.
            float t = duration <= 0 ? 1f : Mathf.Clamp01(time / duration);
            setter(valueAt(startValue, t));
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> parts = new List<Tween>();
        private readonly List<float> starts = new List<float>();

        internal void AddPart(Tween tween)
        {
            if (tween == null || tween.sequenceParent != null)
            {
                return;
            }
            TweenManager.Remove(tween);
            tween.sequenceParent = this;
            starts.Add(duration);
            parts.Add(tween);
            duration += tween.FullDuration;
        }

        internal override bool Startup()
        {
            return true;
        }

        internal override bool ApplyAt(float time)
        {
            bool atEnd = time >= duration;
            for (int i = 0; i < parts.Count; i++)
            {
                Tween part = parts[i];
                if (part.isComplete || (!atEnd && time < starts[i]))
                {
                    continue;
                }
                float local = atEnd ? part.FullDuration : time - starts[i];
                if (!part.AdvanceTo(local))
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool OnLoopRestart()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                if (!parts[i].Rewind())
                {
                    return false;
                }
            }
            return true;
        }
    }

    // Runs the top-level tweens once per frame on the engine loop.
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Update;
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static List<Tween> Running()
        {
            return new List<Tween>(tweens);
        }

        internal static T Start<T>(T tween) where T : Tween
        {
            Add(tween);
            if (tween.duration <= 0)
            {
                tween.StartNow();
            }
            return tween;
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || tween.sequenceParent != null)
                {
                    continue;
                }
                if (Tween.TargetGone(tween.target) || !tween.Advance(deltaTime))
                {
                    tween.KillSilently();
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        // Tweens are never paused here, so a running tween is always playing.
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween tween in TweenManager.Running())
            {
                if (tween.active && !tween.isComplete && ReferenceEquals(tween.target, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in TweenManager.Running())
            {
                if (tween.active && ReferenceEquals(tween.target, targetOrId))
                {
                    KillOne(tween, complete);
                    count++;
                }
            }
            return count;
        }

        private static void KillOne(Tween tween, bool complete)
        {
            if (complete)
            {
                tween.CompleteNow();
            }
            tween.Kill();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }
            return t;
        }

        // A negative count loops for ever. Ignored once the tween is inside a sequence.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.sequenceParent == null)
            {
                t.loops = loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.AddPart(t);
            }
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v,
                (start, t) => LerpVector3(start, endValue, t), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.x,
                x =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(x, p.y, p.z);
                },
                (start, t) => start + (endValue - start) * t, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return Make(target, () => target.localScale, v => target.localScale = v,
                (start, t) => LerpVector3(start, end, t), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Quaternion, float, Quaternion> valueAt;
            switch (mode)
            {
                case RotateMode.LocalAxisAdd:
                    valueAt = (start, t) => start * Quaternion.Euler(endValue * t);
                    break;
                case RotateMode.WorldAxisAdd:
                    valueAt = (start, t) => Quaternion.Euler(endValue * t) * start;
                    break;
                case RotateMode.FastBeyond360:
                    valueAt = (start, t) => Quaternion.Euler(LerpVector3(start.eulerAngles, endValue, t));
                    break;
                default:
                    valueAt = (start, t) =>
                    {
                        Vector3 from = start.eulerAngles;
                        Vector3 change = new Vector3(ShortAngle(endValue.x - from.x), ShortAngle(endValue.y - from.y),
                            ShortAngle(endValue.z - from.z));
                        return Quaternion.Euler(from + change * t);
                    };
                    break;
            }
            return Make(target, () => target.rotation, q => target.rotation = q, valueAt, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        internal static Tweener Make<TValue>(object target, Func<TValue> getter, Action<TValue> setter,
            Func<TValue, float, TValue> valueAt, float duration)
        {
            return TweenManager.Start(new TweenerCore<TValue>(target, getter, setter, valueAt, duration));
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static float ShortAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f)
            {
                degrees -= 360f;
            }
            else if (degrees < -180f)
            {
                degrees += 360f;
            }
            return degrees;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.alpha, a => target.alpha = a,
                (start, t) => start + (endValue - start) * t, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition.x,
                x =>
                {
                    Vector2 p = target.anchoredPosition;
                    target.anchoredPosition = new Vector2(x, p.y);
                },
                (start, t) => start + (endValue - start) * t, duration);
        }
    }
}
