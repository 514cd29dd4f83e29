// Stand-in for the Unity engine's player loop. Not part of Unity: the one static entry that the
// host and the tests use to reset the world, run frames or seconds, give input and deliver the
// pointer events that the event system would send. Each frame runs in the engine's order: scene
// loads, Start, fixed steps (FixedUpdate, then the physics of Physics2D.cs with its contact
// messages), OnMouse messages, Update, tweens, coroutines, LateUpdate, end of frame
// (WaitForEndOfFrame, then destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The frame step: 1/60 s of unscaled time.</summary>
        public const float FrameStep = 1f / 60f;

        /// <summary>The name of scene 0, the one loaded before any other.</summary>
        public const string FirstSceneName = "Base";

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Behaviour> _Behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _Coroutines = new List<Coroutine>();
        static readonly List<Object> _DestroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> _Methods = new Dictionary<string, MethodInfo>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData ActiveSceneData;
        internal static readonly List<Action> PendingSceneWork = new List<Action>();

        /// <summary>Raised after Update each frame; the tween replacement moves its values here.</summary>
        internal static event Action TweenTick;
        /// <summary>Raised after LateUpdate; audio and animation state holders count their time here.</summary>
        internal static event Action LateTick;
        /// <summary>Raised by Reset, so each stand-in clears its static state.</summary>
        internal static event Action Resetting;

        /// <summary>Lines the game logged (Debug.Log and its kin), newest last.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Exceptions thrown by the game's messages and coroutines.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>When true (the default after Reset) an exception in a message stops the frame and reaches the caller.</summary>
        public static bool RethrowErrors = true;
        /// <summary>When true, each log line is also written to the console (the host sets it).</summary>
        public static bool LogToConsole;

        static string _DataPath = Path.Combine(Path.GetTempPath(), "game-data");
        static float _FixedAccumulator;

        /// <summary>Where Application.persistentDataPath points.</summary>
        public static string DataPath
        {
            get { return _DataPath; }
            set { _DataPath = value; Directory.CreateDirectory(value); }
        }

        public static int FrameCount { get; private set; }

        /// <summary>
        /// Destroys every object, unloads every scene and starts again with scene 0 loaded and
        /// active, time at zero and every stand-in's state cleared.
        /// </summary>
        public static void Reset()
        {
            // An OnDestroy may make objects anew (a singleton fetched after its own went): they
            // are destroyed in a next pass; what still stands after a few passes goes unwoken.
            for (int pass = 0; pass < 4 && Objects.Any(g => g.Alive); pass++)
            {
                foreach (GameObject go in Objects.ToList())
                {
                    if (go.Alive && (go.transform.parent == null || !go.transform.parent.gameObject.Alive)) DestroyNow(go);
                }
            }
            foreach (GameObject go in Objects.Where(g => g.Alive))
            {
                foreach (Component c in go._Components) c._Destroyed = true;
                go._Destroyed = true;
            }
            Objects.Clear();
            _Behaviours.Clear();
            _Coroutines.Clear();
            _DestroyQueue.Clear();
            PendingSceneWork.Clear();
            Scenes.Clear();
            Logs.Clear();
            Errors.Clear();
            RethrowErrors = true;
            FrameCount = 0;
            _FixedAccumulator = 0f;
            _MousePressed = null;
            _HeldDragEnd = null;
            Time.Reset();
            Fetch.KeepRequestsHere();
            if (Resetting != null) Resetting();
            ActiveSceneData = new SceneData(FirstSceneName, 0) { Loaded = true };
            Scenes.Add(ActiveSceneData);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Seconds(float seconds)
        {
            Frames((int)Math.Ceiling(seconds / FrameStep - 1e-4));
        }

        /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameStep);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            Input.BeginFrame();

            List<Action> work = PendingSceneWork.ToList();
            PendingSceneWork.Clear();
            foreach (Action a in work) a();

            foreach (Behaviour b in _Behaviours.ToList())
            {
                if (b.Alive && !b._Started && b._Awoken && b._Enabled && b.gameObject.activeInHierarchy)
                {
                    b._Started = true;
                    object r = Invoke(b, "Start");
                    if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r);
                }
            }

            _FixedAccumulator += Time.deltaTime;
            while (_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                _FixedAccumulator -= Time.fixedDeltaTime;
                Time.FixedStep(true);
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.FixedStep(false);
            }
            MouseEvents();
            Broadcast("Update");
            if (TweenTick != null) TweenTick();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            if (LateTick != null) LateTick();
            RunCoroutines(true);
            foreach (Object o in _DestroyQueue.ToList()) DestroyNow(o);
            _DestroyQueue.Clear();
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in _Behaviours.ToList())
            {
                if (b.Alive && b._Started && b._Enabled && b.gameObject.activeInHierarchy) Invoke(b, message);
            }
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            _Methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on one component, as the engine does; null where it has no such method.</summary>
        internal static object Invoke(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null && args.Length == 1) m = FindMethod(c.GetType(), name, 0);
            if (m == null) return null;
            object[] actual = m.GetParameters().Length == 0 ? null : args;
            try
            {
                return m.Invoke(c, actual);
            }
            catch (TargetInvocationException e)
            {
                Fault(e.InnerException);
                return null;
            }
        }

        internal static void Fault(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
            if (RethrowErrors) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (Component c in go._Components.ToList())
            {
                if (c.Alive && c is MonoBehaviour) Invoke(c, name, value);
            }
        }

        /// <summary>
        /// Delivers a message to every script of the object, as the engine sends OnTriggerEnter2D,
        /// OnCollisionEnter2D, OnMouseDown, an AnimationEvent's method and the like.
        /// </summary>
        internal static void Send(GameObject target, string message, object argument = null)
        {
            foreach (Component c in target._Components.ToList())
            {
                if (c.Alive && c is MonoBehaviour)
                {
                    if (argument == null) Invoke(c, message);
                    else Invoke(c, message, argument);
                }
            }
        }

        /// <summary>Sends a message to every live script of the world (OnApplicationPause, OnApplicationQuit …).</summary>
        public static void SendToAll(string message, object argument = null)
        {
            foreach (Behaviour b in _Behaviours.ToList())
            {
                if (b.Alive && b._Awoken && b.gameObject.activeInHierarchy)
                {
                    if (argument == null) Invoke(b, message); else Invoke(b, message, argument);
                }
            }
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in req.Types)
                {
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
                }
            }
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) UpgradeTransform(go);
                return go.transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._GameObject = go;
            go._Components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null) _Behaviours.Add(b);
            Placeholders.Fill(c);
            if (b != null && go.activeInHierarchy) Wake(b);
            return c;
        }

        static void UpgradeTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = new RectTransform();
            rt._GameObject = go;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt._Parent = old._Parent;
            if (old._Parent != null) old._Parent._Children[old._Parent._Children.IndexOf(old)] = rt;
            foreach (Transform child in old._Children)
            {
                child._Parent = rt;
                rt._Children.Add(child);
            }
            go._Components[0] = rt;
        }

        static void Wake(Behaviour b)
        {
            if (!b.Alive || !b.gameObject.activeInHierarchy) return;
            if (!b._Awoken)
            {
                b._Awoken = true;
                Invoke(b, "Awake");
            }
            if (b.Alive && b._Enabled && b.gameObject.activeInHierarchy) Invoke(b, "OnEnable");
        }

        /// <summary>The object and its descendants that are active by their own flags.</summary>
        internal static List<GameObject> InHierarchy(GameObject root, bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root, includeInactive, list);
            return list;
        }

        static void Collect(GameObject go, bool includeInactive, List<GameObject> list)
        {
            if (!includeInactive && !go._ActiveSelf) return;
            list.Add(go);
            foreach (Transform c in go.transform._Children.ToList()) Collect(c.gameObject, includeInactive, list);
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in InHierarchy(go, false))
            {
                foreach (Component c in g._Components.ToList())
                {
                    if (c is Behaviour) Wake((Behaviour)c);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in InHierarchy(go, false))
            {
                foreach (Component c in g._Components.ToList())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || !b.Alive) continue;
                    if (b._Awoken && b._Enabled) Invoke(b, "OnDisable");
                    if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_DestroyQueue.Contains(obj)) _DestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj.Alive) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> all = InHierarchy(go, true);
                bool active = go.activeInHierarchy;
                if (active) Deactivate(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._Components.ToList())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b._Awoken && b.Alive) Invoke(b, "OnDestroy");
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._Components) c._Destroyed = true;
                    g._Destroyed = true;
                    Objects.Remove(g);
                }
                if (go.transform._Parent != null) go.transform._Parent._Children.Remove(go.transform);
                _Behaviours.RemoveAll(b => !b.Alive);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                Behaviour b = comp as Behaviour;
                if (b != null && b._Awoken && comp.gameObject.activeInHierarchy)
                {
                    if (b._Enabled) Invoke(b, "OnDisable");
                    Invoke(b, "OnDestroy");
                }
                comp._Destroyed = true;
                comp.gameObject._Components.Remove(comp);
                _Behaviours.Remove(b);
                return;
            }
            obj._Destroyed = true;
        }

        internal static IEnumerable<Component> FindComponents(Type type, bool includeInactive)
        {
            foreach (GameObject go in Objects.ToList())
            {
                if (!go.Alive || !(includeInactive ? go.scene.Data != null : go.activeInHierarchy)) continue;
                foreach (Component c in go._Components.ToList())
                {
                    if (c.Alive && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        /// <summary>Instantiate: copies the object's hierarchy with its serialized fields, into the active scene.</summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (sourceRoot == null) return Placeholders.CopyAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(sourceRoot, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) Placeholders.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            Transform t = copy.transform;
            if (parent != null)
            {
                t._Parent = parent;
                parent._Children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                t.position = sourceRoot.transform.position;
            }
            if (copy.activeInHierarchy) Activate(copy);
            if (original is GameObject) return copy;
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name + (source.transform.parent == null ? "(Clone)" : ""), ActiveSceneData);
            copy._ActiveSelf = source._ActiveSelf;
            copy.tag = source.tag;
            map[source] = copy;
            if (source.transform is RectTransform) UpgradeTransform(copy);
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            foreach (Component c in source._Components)
            {
                if (c is Transform || !c.Alive) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._GameObject = copy;
                copy._Components.Add(n);
                if (n is Behaviour)
                {
                    ((Behaviour)n)._Enabled = ((Behaviour)c)._Enabled;
                    _Behaviours.Add((Behaviour)n);
                }
                map[c] = n;
            }
            foreach (Transform child in st._Children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform._Parent = ct;
                ct._Children.Add(cc.transform);
            }
            return copy;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { _Owner = owner };
            co._Stack.Push(routine);
            _Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _Coroutines)
            {
                if (ReferenceEquals(co._Owner, owner)) co._Stopped = true;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co._Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co._WaitUntil - 1e-5f;
            if (w is Coroutine) return ((Coroutine)w).Finished;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _Coroutines.ToList())
            {
                if (co.Finished || !co._Owner.gameObject.activeInHierarchy) continue;
                if (Ready(co, endOfFrame)) Step(co);
            }
            _Coroutines.RemoveAll(c => c.Finished);
        }

        static void Step(Coroutine co)
        {
            while (!co.Finished)
            {
                IEnumerator top = co._Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co._Done = true;
                    Fault(e);
                    return;
                }
                if (co.Finished) return;
                if (!more)
                {
                    co._Stack.Pop();
                    if (co._Stack.Count == 0) { co._Done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co._Stack.Push((IEnumerator)current);
                    continue;
                }
                co._Wait = current;
                if (current is WaitForSeconds) co._WaitUntil = Time.time + ((WaitForSeconds)current)._Seconds;
                return;
            }
        }

        // ---------------------------------------------------------------- input

        static GameObject _MousePressed;

        /// <summary>
        /// OnMouseDown to the object whose collider is under a new press (through the main camera,
        /// the nearest first), OnMouseDrag to it each frame the press is held, OnMouseUp as it lifts.
        /// </summary>
        static void MouseEvents()
        {
            if (Input.GetMouseButtonDown(0) && Camera.main != null)
            {
                Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Collider2D hit = Physics2D.OverlapPointAll(world).OrderBy(c => c.transform.position.z).FirstOrDefault();
                _MousePressed = hit == null ? null : hit.gameObject;
                if (_MousePressed != null) Send(_MousePressed, "OnMouseDown");
            }
            else if (_MousePressed != null && _MousePressed.Alive && Input.GetMouseButton(0))
            {
                Send(_MousePressed, "OnMouseDrag");
            }
            if (_MousePressed != null && Input.GetMouseButtonUp(0))
            {
                if (_MousePressed.Alive) Send(_MousePressed, "OnMouseUp");
                _MousePressed = null;
            }
        }

        /// <summary>Puts the mouse (and the first touch) down at a screen position for the next frame.</summary>
        public static void MouseDown(Vector2 screenPosition) { Input.SetMouse(screenPosition, true); }

        /// <summary>Moves the mouse (and a held touch) for the next frame.</summary>
        public static void MouseMove(Vector2 screenPosition) { Input.MoveMouse(screenPosition); }

        /// <summary>The end of a drag whose finger is held (Drag with hold), given when it lifts.</summary>
        static Action _HeldDragEnd;

        /// <summary>Lifts the mouse (and the touch) for the next frame, and the finger of a held drag at once.</summary>
        public static void MouseUp()
        {
            Input.ReleaseMouse();
            Action end = _HeldDragEnd;
            _HeldDragEnd = null;
            if (end != null) end();
        }

        /// <summary>Holds a key from the next frame until KeyUp.</summary>
        public static void KeyDown(KeyCode key) { Input.SetKey(key, true); }

        public static void KeyUp(KeyCode key) { Input.SetKey(key, false); }

        /// <summary>The accelerometer's reading from the next frame on.</summary>
        public static void Tilt(Vector3 acceleration) { Input.SetAcceleration(acceleration); }

        /// <summary>The world point of the screen position through the main camera.</summary>
        public static Vector2 ScreenOf(Vector3 worldPosition)
        {
            return Camera.main.WorldToScreenPoint(worldPosition);
        }

        // ---------------------------------------------------------------- event system

        static PointerEventData Pointer(Vector2 screenPosition, GameObject target)
        {
            PointerEventData data = new PointerEventData();
            data.position = screenPosition;
            data.pressPosition = screenPosition;
            data.pointerDrag = target;
            data.pressEventCamera = Camera.main;
            RaycastResult hit = new RaycastResult();
            hit.worldPosition = Camera.main != null ? Camera.main.ScreenToWorldPoint(screenPosition) : (Vector3)screenPosition;
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            return data;
        }

        /// <summary>
        /// Delivers one pointer event to the first object from the target up its parents that
        /// handles it, as the EventSystem does; false where none does.
        /// </summary>
        static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                GameObject g = t.gameObject;
                if (!g.activeInHierarchy) return false;
                List<T> handlers = g._Components.Where(c => c.Alive && (!(c is Behaviour) || ((Behaviour)c)._Enabled)).OfType<T>().ToList();
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Fault(e); }
                }
                return true;
            }
            return false;
        }

        public static void PointerDown(GameObject target, Vector2 screenPosition)
        {
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(Pointer(screenPosition, target)));
        }

        public static void PointerUp(GameObject target, Vector2 screenPosition)
        {
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(Pointer(screenPosition, target)));
        }

        public static void PointerEnter(GameObject target, Vector2 screenPosition)
        {
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(Pointer(screenPosition, target)));
        }

        /// <summary>A tap: down, up and click on the same object.</summary>
        public static void Click(GameObject target, Vector2 screenPosition = default(Vector2))
        {
            PointerDown(target, screenPosition);
            PointerUp(target, screenPosition);
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(Pointer(screenPosition, target)));
        }

        /// <summary>
        /// A drag from one screen point to another in steps, one frame apart, with an enter and a
        /// drop on the object under the end point where one is named. With hold, the finger stays
        /// down at the end point: the drop, end and up come with the next MouseUp.
        /// </summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5, GameObject dropOn = null, bool hold = false)
        {
            PointerDown(target, from);
            Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(Pointer(from, target)));
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = from + (to - from) * ((float)i / steps);
                PointerEventData d = Pointer(p, target);
                d.pressPosition = from;
                d.delta = p - last;
                last = p;
                Execute<IDragHandler>(target, h => h.OnDrag(d));
                Frame();
            }
            // The gesture's last events still carry the press position, as every event of it does.
            PointerEventData end = Pointer(to, target);
            end.pressPosition = from;
            // The pointer arrives over the object it is dropped on, which hears it enter with the drag.
            if (dropOn != null) Execute<IPointerEnterHandler>(dropOn, h => h.OnPointerEnter(end));
            Action lift = () =>
            {
                if (dropOn != null) Execute<IDropHandler>(dropOn, h => h.OnDrop(end));
                Execute<IEndDragHandler>(target, h => h.OnEndDrag(end));
                Execute<IPointerUpHandler>(target, h => h.OnPointerUp(end));
            };
            if (hold) _HeldDragEnd = lift; else lift();
        }
    }
}
