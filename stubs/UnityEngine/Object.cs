// Stand-in for the Unity engine's object model: Object (a destroyed object compares equal to
// null), GameObject with its components, active state, tag and scene, Component, Behaviour and
// MonoBehaviour with coroutines. Messages go out through Engine (Engine.cs) in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int _NextId;

        internal readonly int _Id = ++_NextId;
        internal bool _Destroyed;
        string _Name;

        /// <summary>A component's name is its object's, as in the engine.</summary>
        public string name
        {
            get { Component c = this as Component; return c != null && c._GameObject != null ? c._GameObject.name : _Name ?? string.Empty; }
            set { Component c = this as Component; if (c != null && c._GameObject != null) c._GameObject.name = value; else _Name = value; }
        }

        internal bool Alive { get { return !_Destroyed; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && IsNull(this)); }
        public override int GetHashCode() { return _Id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Takes effect at the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) Engine.DestroyNow(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindComponents(type, false).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.FindComponents(typeof(T), false).OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindComponents(typeof(T), false).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, null, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Engine.Clone(original, parent, null, null, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, position, rotation, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, position, rotation, true);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _ActiveSelf = true;
        internal Scene _Scene;
        string _Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        internal GameObject(string name) : this(name, Engine.ActiveSceneData) { }

        /// <summary>An object made with no scene is an asset (a prefab): it gets no messages.</summary>
        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            _Scene = new Scene(scene);
            _Components.Add(new Transform());
            _Components[0]._GameObject = this;
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        internal Scene scene { get { return transform.parent != null ? transform.parent.gameObject.scene : _Scene; } }

        /// <summary>
        /// Any string is taken as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get { return _Tag; } set { _Tag = value; } }
        public bool CompareTag(string tag) { return _Tag == tag; }

        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_Destroyed || !_ActiveSelf) return false;
                Transform p = transform.parent;
                return p == null ? scene.Data != null && scene.Data.Loaded : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_Destroyed || _ActiveSelf == value) return;
            bool was = activeInHierarchy;
            _ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        internal Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in _Components)
                if (!c._Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return Engine.InHierarchy(this, includeInactive).SelectMany(g => g._Components).Where(c => !c._Destroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Engine.InHierarchy(this, false).SelectMany(g => g._Components).Where(c => !c._Destroyed).OfType<T>().ToArray();
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject._Components.Where(x => !x._Destroyed).OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // The name is only matched whole against each object, so a path such as
            // "Parent/Child", which Unity resolves through the hierarchy, finds nothing here.
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects.FirstOrDefault(g => g.CompareTag(tag) && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject { get { return _GameObject; } }
        public Transform transform { get { return _GameObject.transform; } }

        public bool CompareTag(string tag) { return _GameObject.CompareTag(tag); }
        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }

        /// <summary>Calls the named method on every component of this object that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(_GameObject, methodName, value);
        }
    }

    public class Behaviour : Component
    {
        internal bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value) return;
                _Enabled = value;
                if (_GameObject != null && _GameObject.activeInHierarchy && _Awoken)
                {
                    Engine.Invoke(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal bool _Awoken;
        internal bool _Started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine._Stopped = true;
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _Owner;
        internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        internal bool _Stopped;
        internal bool _Done;
        internal object _Wait;
        internal float _WaitUntil;

        internal bool Finished { get { return _Done || _Stopped || _Owner == null; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _Seconds;
        public WaitForSeconds(float seconds) { _Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A coroutine keeps waiting on it while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _Predicate;
        public WaitWhile(Func<bool> predicate) { _Predicate = predicate; }
        public override bool keepWaiting { get { return _Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _IsDone;
        internal Func<bool> _Check;
        public bool isDone { get { return _IsDone || (_Check != null && _Check()); } }
    }
}
