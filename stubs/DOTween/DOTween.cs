// Stand-in for DOTween (DG.Tweening): a small working replacement with the members the game calls.
// Tweens really move their values: every live tween advances each frame on Engine.TweenTick by
// Time.deltaTime (or the unscaled step after SetUpdate(true)), with eases, delays, loops, speed
// based durations, sequences (Append, Join), From, Kill by target and OnComplete. A tween whose
// target is a destroyed engine object is killed silently, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Unset stands for the default ease, OutQuad.</summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, OutCubic, OutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast }

    /// <summary>No value is named by the game.</summary>
    public enum LogBehaviour { }

    public static class DOTween
    {
        static readonly List<Tween> _Live = new List<Tween>();

        /// <summary>For shakes; reseeded on reset so runs repeat.</summary>
        internal static System.Random Random = new System.Random(1);

        static DOTween()
        {
            Engine.TweenTick += Tick;
            Engine.Resetting += Clear;
        }

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Float(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Kills the tweens with this target (or this very tween); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in _Live.ToArray())
            {
                if (t._Active && (ReferenceEquals(t._Target, targetOrId) || ReferenceEquals(t, targetOrId)))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in _Live.ToArray())
            {
                if (!t._Active) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        internal static void Add(Tween t) { _Live.Add(t); }

        internal static void Remove(Tween t) { _Live.Remove(t); }

        static void Clear()
        {
            foreach (Tween t in _Live) t._Active = false;
            _Live.Clear();
            Random = new System.Random(1);
        }

        static void Tick()
        {
            float scaled = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in _Live.ToArray())
            {
                if (!t._Active) continue;
                if (t.TargetGone())
                {
                    t.Kill(false);
                    continue;
                }
                if (!t._Playing || t._Complete) continue;
                try
                {
                    t.Goto(t._Position + (t._Unscaled ? unscaled : scaled));
                }
                catch (Exception e)
                {
                    t.Kill(false);
                    Engine.Fault(e);
                }
            }
        }
    }

    /// <summary>A tween or a sequence: its timeline and settings.</summary>
    public abstract class Tween
    {
        /// <summary>Slack for the float sum of frame steps, far below one frame.</summary>
        internal const float Epsilon = 1e-4f;

        internal object _Target;
        internal float _Duration;
        internal float _Delay;
        /// <summary>Time played so far, delay included.</summary>
        internal float _Position;
        internal int _Loops = 1;
        internal LoopType _LoopType;
        internal Ease _Ease = Ease.Unset;
        internal bool _SpeedBased;
        internal bool _Unscaled;
        internal bool _Playing = true;
        internal bool _Active = true;
        internal bool _Complete;
        internal TweenCallback _OnComplete;
        /// <summary>The sequence that plays this tween, if any.</summary>
        internal Sequence _Owner;

        internal Tween(object target, float duration)
        {
            _Target = target;
            _Duration = duration;
            DOTween.Add(this);
        }

        /// <summary>Delay and every loop; an endless tween counts one loop.</summary>
        internal float FullLength { get { return _Delay + _Duration * Math.Max(1, _Loops); } }

        /// <summary>Moves to a time on the tween's own timeline (delay included) and applies it.</summary>
        internal abstract void Goto(float position);

        /// <summary>Jumps to the end and completes.</summary>
        internal abstract void ToEnd();

        internal abstract void Rewind(bool includeDelay);

        internal virtual bool TargetGone()
        {
            UnityEngine.Object o = _Target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        /// <summary>Completes: a tween on its own is then killed (DOTween's autokill), and OnComplete fires.</summary>
        internal void Finish()
        {
            _Complete = true;
            if (_Owner == null)
            {
                _Active = false;
                DOTween.Remove(this);
            }
            if (_OnComplete != null) _OnComplete();
        }

        internal virtual void Kill(bool complete)
        {
            if (complete && _Active && !_Complete) ToEnd();
            _Active = false;
            DOTween.Remove(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                default: return -t * (t - 2f);
            }
        }
    }

    /// <summary>
    /// A tween of one value, held as a Vector3 (a float in x). A plain tween goes from start to end;
    /// a punch or shake adds an offset path to its start, which ends at zero.
    /// </summary>
    public class Tweener : Tween
    {
        readonly Func<Vector3> _Get;
        readonly Action<Vector3> _Set;
        readonly Vector3 _Given;
        readonly Func<float, Vector3> _Path;
        internal bool _Fast;
        internal bool _Snapping;
        bool _Captured;
        bool _SpeedApplied;
        Vector3 _Start;
        Vector3 _End;

        internal Tweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, Func<float, Vector3> path = null)
            : base(target, duration)
        {
            _Get = get;
            _Set = set;
            _Given = endValue;
            _Path = path;
            if (path != null) _Ease = Ease.Linear;
        }

        /// <summary>Reads the start; From swaps it with the given value and jumps there at once.</summary>
        internal void Capture(bool from)
        {
            Vector3 current = _Get();
            _Start = from ? _Given : current;
            _End = _Path != null ? _Start : from ? current : _Given;
            if (_Fast)
            {
                Vector3 d = _End - _Start;
                _End = _Start + new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
            }
            _Captured = true;
            if (from) Apply(0, 0f);
        }

        static float Shortest(float degrees) { return ((degrees % 360f) + 540f) % 360f - 180f; }

        void Startup()
        {
            if (!_Captured) Capture(false);
            if (_SpeedBased && !_SpeedApplied)
            {
                _SpeedApplied = true;
                _Duration = _Duration > 0f ? (_End - _Start).magnitude / _Duration : 0f;
            }
        }

        internal override void Goto(float position)
        {
            _Position = position;
            float local = position - _Delay;
            if (local < -Epsilon) return;
            Startup();
            if (_Duration <= 0f || (_Loops > 0 && local >= _Duration * _Loops - Epsilon))
            {
                ToEnd();
                return;
            }
            local = Math.Max(0f, local);
            int loop = (int)(local / _Duration);
            Apply(loop, local / _Duration - loop);
        }

        internal override void ToEnd()
        {
            Startup();
            Apply(Math.Max(1, _Loops) - 1, 1f);
            Finish();
        }

        internal override void Rewind(bool includeDelay)
        {
            _Playing = false;
            _Complete = false;
            _Position = includeDelay ? 0f : _Delay;
            if (_Captured) Apply(0, 0f);
        }

        void Apply(int loop, float fraction)
        {
            if (_LoopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            float e = Evaluate(_Ease, fraction);
            Vector3 v;
            if (_Path != null) v = _Start + _Path(e);
            else if (_LoopType == LoopType.Incremental) v = _Start + (_End - _Start) * (loop + e);
            else v = fraction >= 1f ? _End : fraction <= 0f ? _Start : _Start + (_End - _Start) * e;
            if (_Snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            _Set(v);
        }
    }

    /// <summary>Plays its tweens on its own timeline: each starts at its place and reads its start then.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> _Children = new List<Tween>();
        readonly List<float> _At = new List<float>();
        float _LastAt;

        internal Sequence() : base(null, 0f) { }

        internal void Add(Tween t, bool join)
        {
            if (t == null || !t._Active || t._Owner != null || t == this) return;
            DOTween.Remove(t);
            t._Owner = this;
            float at = join ? _LastAt : _Duration;
            _Children.Add(t);
            _At.Add(at);
            _LastAt = at;
            _Duration = Math.Max(_Duration, at + t.FullLength);
        }

        internal override void Goto(float position)
        {
            _Position = position;
            float local = position - _Delay;
            if (local < -Epsilon) return;
            for (int i = 0; i < _Children.Count; i++)
            {
                Tween c = _Children[i];
                if (c._Active && !c._Complete && local >= _At[i] - Epsilon) c.Goto(local - _At[i]);
                if (!_Active) return;
            }
            if (local >= _Duration - Epsilon) Finish();
        }

        internal override void ToEnd()
        {
            Goto(_Delay + _Duration + Epsilon);
        }

        internal override void Rewind(bool includeDelay)
        {
            for (int i = _Children.Count - 1; i >= 0; i--) _Children[i].Rewind(true);
            _Playing = false;
            _Complete = false;
            _Position = includeDelay ? 0f : _Delay;
        }

        internal override bool TargetGone()
        {
            foreach (Tween c in _Children)
            {
                if (c.TargetGone()) return true;
            }
            return false;
        }

        internal override void Kill(bool complete)
        {
            base.Kill(complete);
            foreach (Tween c in _Children) c._Active = false;
        }
    }
}
