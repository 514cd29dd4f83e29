// Stand-in for the Unity engine's Input: state that the host or a test sets (through Engine's
// MouseDown, MouseMove, MouseUp, KeyDown, KeyUp and Tilt) and that takes effect at the next
// frame. As on a phone, the mouse and the first touch are one: a held mouse is touch 0.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Host calls only fill the pending fields. BeginFrame then saves the current frame as the
    /// previous one and copies the pending values in. Down, Up and the touch phases all come from
    /// comparing those two snapshots.
    /// </summary>
    public enum KeyCode { Space = 32, A = 97, D = 100, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        internal TouchPhase _Phase;
        internal Vector2 _Position;

        public TouchPhase phase { get { return _Phase; } }
        public Vector2 position { get { return _Position; } }
    }

    public static class Input
    {
        static Vector2 _PendingMouse, _Mouse, _PreviousMouse;
        static bool _PendingHeld, _Held, _WasHeld;
        static readonly HashSet<KeyCode> _PendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _PreviousKeys = new HashSet<KeyCode>();
        static Vector3 _PendingAcceleration, _Acceleration;

        static Input()
        {
            Clear();
            Engine.Resetting += Clear;
        }

        static void Clear()
        {
            _PendingMouse = _Mouse = _PreviousMouse = Vector2.zero;
            _PendingHeld = _Held = _WasHeld = false;
            _PendingKeys.Clear();
            _Keys.Clear();
            _PreviousKeys.Clear();
            // A phone lying flat, screen up.
            _PendingAcceleration = _Acceleration = new Vector3(0f, 0f, -1f);
            multiTouchEnabled = true;
        }

        internal static void SetMouse(Vector2 position, bool held) { _PendingMouse = position; _PendingHeld = held; }

        /// <summary>Moves the mouse for the next frame, held or not as it will be then.</summary>
        internal static void MoveMouse(Vector2 position) { _PendingMouse = position; }

        internal static void ReleaseMouse() { _PendingHeld = false; }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held) _PendingKeys.Add(key); else _PendingKeys.Remove(key);
        }

        internal static void SetAcceleration(Vector3 value) { _PendingAcceleration = value; }

        internal static void BeginFrame()
        {
            _WasHeld = _Held;
            _PreviousMouse = _Mouse;
            _Held = _PendingHeld;
            _Mouse = _PendingMouse;
            _PreviousKeys.Clear();
            _PreviousKeys.UnionWith(_Keys);
            _Keys.Clear();
            _Keys.UnionWith(_PendingKeys);
            _Acceleration = _PendingAcceleration;
        }

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get { return new Vector3(_Mouse.x, _Mouse.y, 0f); } }
        public static Vector3 acceleration { get { return _Acceleration; } }

        /// <summary>
        /// Only button 0 ever reads as held, and touchCount never exceeds 1; Unity also reports the
        /// right and middle buttons and several touches.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _Held && !_WasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !_Held && _WasHeld; }

        public static bool GetKey(KeyCode key) { return _Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _Keys.Contains(key) && !_PreviousKeys.Contains(key); }

        public static int touchCount { get { return _Held || _WasHeld ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            Touch t = new Touch();
            t._Position = _Mouse;
            if (!_Held) t._Phase = TouchPhase.Ended;
            else if (!_WasHeld) t._Phase = TouchPhase.Began;
            else t._Phase = _Mouse == _PreviousMouse ? TouchPhase.Stationary : TouchPhase.Moved;
            return t;
        }
    }
}
