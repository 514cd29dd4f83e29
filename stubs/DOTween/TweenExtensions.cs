// Stand-in for DOTween (DG.Tweening): a small working replacement. This file holds the tween
// controls (Play, Rewind, WaitForCompletion) and settings (SetEase, SetDelay, SetLoops,
// SetSpeedBased, SetUpdate, From, OnComplete, and Append and Join for sequences).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t._Active && !t._Complete) t._Playing = true;
            return t;
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t._Active) t.Rewind(includeDelay);
        }

        /// <summary>A coroutine yielding this waits while the tween is alive and not complete.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween _Tween;
            public TweenWait(Tween t) { _Tween = t; }
            public override bool keepWaiting { get { return _Tween._Active && !_Tween._Complete; } }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, false);
            return s;
        }

        /// <summary>Starts the tween where the last appended or joined one starts.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, true);
            return s;
        }

        /// <summary>The value jumps to the given one now and tweens back to the current one.</summary>
        public static Tweener From(this Tweener t)
        {
            t.Capture(true);
            return t;
        }

        /// <summary>Fires once when the tween completes, not when it is killed.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._OnComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t._Delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._Ease = ease;
            return t;
        }

        /// <summary>-1 loops without end.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t._Loops = loops < 0 ? -1 : System.Math.Max(1, loops);
            t._LoopType = loopType;
            return t;
        }

        /// <summary>The duration is then a speed, in units per second, turned into a duration at start.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween
        {
            t._SpeedBased = isSpeedBased;
            return t;
        }

        /// <summary>True runs the tween on unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._Unscaled = isIndependentUpdate;
            return t;
        }
    }
}
