// Stand-in for the missing scene data (not part of Unity): when the engine stand-in makes one of
// the project's components, each serialized field that is still null gets a blank, as if the
// scene had been wired:
// - a GameObject or an engine component: a new child object (with that component); a field whose
//   name says Prefab gets an asset object instead, outside every scene, for Instantiate to copy;
// - a Camera: the scene's main camera;
// - one of the project's own components: the live instance of that type, same scene first, else a
//   new child object with it (none where a component of that type is being filled: a prefab's
//   reference back to the scene's controller);
// - an asset (AudioClip, Sprite, Material, TextAsset, SkeletonDataAsset …): a blank asset;
// - an array or list of those: BlankCount blanks, each by the rules above (so the elements of an
//   array of one of the project's components are all its live instance, or the first new one);
// - a [Serializable] plain class: a new instance, filled the same way; strings get "" and arrays
//   of plain values an empty array, as the engine's serializer gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        /// <summary>How many blanks an array or list of engine objects gets.</summary>
        internal const int BlankCount = 8;

        /// <summary>While a scene is built, the components made, to be filled once all of its objects exist.</summary>
        internal static List<Component> Deferred;

        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            { typeof(Collider2D), typeof(BoxCollider2D) },
            { typeof(Renderer), typeof(SpriteRenderer) },
            { typeof(Behaviour), typeof(MonoBehaviour) },
            { typeof(UI.Graphic), typeof(UI.Image) },
            { typeof(UI.Selectable), typeof(UI.Button) },
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(Spine.Unity.SkeletonRenderer), typeof(Spine.Unity.SkeletonAnimation) },
        };

        internal static bool IsProjectType(Type t)
        {
            string ns = t.Namespace ?? string.Empty;
            return !(ns.StartsWith("UnityEngine") || ns.StartsWith("DG.") || ns.StartsWith("Spine") || ns.StartsWith("TMPro"));
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) yield return f;
                }
            }
        }

        internal static void Fill(Component c)
        {
            if (!(c is MonoBehaviour) || !IsProjectType(c.GetType())) return;
            if (Deferred != null) { Deferred.Add(c); return; }
            Filling.Add(c.GetType());
            try { FillFields(c, c.gameObject, 0); }
            finally { Filling.RemoveAt(Filling.Count - 1); }
        }

        /// <summary>The types of the components being filled, outermost first.</summary>
        static readonly List<Type> Filling = new List<Type>();

        internal static void FillFields(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                object blank = Blank(f.FieldType, f.Name, owner, depth);
                if (blank != null) f.SetValue(target, blank);
            }
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && !t.IsAbstract;
        }

        static object Blank(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            Type element = ElementType(type);
            if (element != null)
            {
                bool blanks = typeof(Object).IsAssignableFrom(element) || IsPlainSerializable(element);
                int n = blanks && depth < 3 ? BlankCount : 0;
                Array items = Array.CreateInstance(element, n);
                for (int i = 0; i < n; i++) items.SetValue(Blank(element, name + " " + i, owner, depth + 1), i);
                if (type.IsArray) return items;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in items) list.Add(o);
                return list;
            }
            if (IsPlainSerializable(type))
            {
                if (depth >= 4 || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                object o = Activator.CreateInstance(type, true);
                FillFields(o, owner, depth + 1);
                return o;
            }
            if (!typeof(Object).IsAssignableFrom(type)) return null;
            bool prefab = owner == null || name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (type == typeof(GameObject)) return NewChild(name, owner, prefab);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(Camera) && !prefab) return Camera.MainOf(owner.scene.Data);
                if (IsProjectType(type) && !prefab)
                {
                    Component live = Live(type, owner);
                    if (live != null) return live;
                    // An asset's reference back to a type whose blank is being filled (a prefab
                    // pointing at the scene's controller) stays empty: a prefab cannot point into a
                    // scene, and a new blank would fill itself without end.
                    if (Filling.Contains(type)) return null;
                }
                Type concrete = type;
                if (Concrete.ContainsKey(type)) concrete = Concrete[type];
                if (concrete.IsAbstract) return null;
                GameObject child = NewChild(name, owner, prefab);
                if (concrete == typeof(Transform)) return child.transform;
                Component made = child.AddComponent(concrete);
                SceneTable.AddCompanions(made);
                return made;
            }
            return NewAsset(type, name);
        }

        static Component Live(Type type, GameObject owner)
        {
            SceneData scene = owner.scene.Data;
            Component same = null, other = null;
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.Alive) continue;
                SceneData s = go.scene.Data;
                bool inScene = s != null && s == scene;
                // An asset (a prefab a scene's setup makes) also takes an instance of a scene still being built.
                if (!inScene && !go.activeInHierarchy && (scene != null || s == null)) continue;
                Component c = go.GetComponent(type);
                if (c == null) continue;
                if (inScene && same == null) same = c;
                if (!inScene && other == null) other = c;
            }
            return same ?? other;
        }

        static GameObject NewChild(string name, GameObject owner, bool asset)
        {
            if (asset) return new GameObject(name, null);
            GameObject go = new GameObject(name, owner.scene.Data);
            go.transform._Parent = owner.transform;
            owner.transform._Children.Add(go.transform);
            return go;
        }

        /// <summary>A blank asset of the type, named as asked.</summary>
        internal static Object NewAsset(Type type, string name)
        {
            if (type.IsAbstract)
            {
                if (type == typeof(Texture)) type = typeof(Texture2D);
                else return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            if (asset is ScriptableObject && IsProjectType(type)) FillFields(asset, null, 1);
            return asset;
        }

        /// <summary>Instantiate of an asset that is not an object: a copy of its serialized fields.</summary>
        internal static Object CopyAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && f.Name != "_Destroyed") yield return f;
                }
            }
        }

        /// <summary>
        /// Copies a component's state into its clone: the serialized fields of the project's
        /// components, the fields of the engine's but for its [NonSerialized] run-time state, with references into the copied hierarchy
        /// pointed at their copies.
        /// </summary>
        internal static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            IEnumerable<FieldInfo> fields = IsProjectType(source.GetType()) && source is MonoBehaviour
                ? SerializedFields(source.GetType())
                : AllFields(source.GetType()).Where(f => f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Behaviour)
                    && !f.IsDefined(typeof(NonSerializedAttribute), false));
            foreach (FieldInfo f in fields)
            {
                f.SetValue(copy, Remap(f.GetValue(source), map));
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) return map.ContainsKey(o) ? map[o] : o;
            if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object x in (IList)value) l.Add(Remap(x, map));
                return l;
            }
            return value;
        }
    }
}
