// Stand-in for the Unity engine's Transform and RectTransform: parent and children, with real
// local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _Parent;
        internal readonly List<Transform> _Children = new List<Transform>();
        Vector3 _LocalPosition = Vector3.zero;
        Quaternion _LocalRotation = Quaternion.identity;
        Vector3 _LocalScale = Vector3.one;

        public Transform parent
        {
            get { return _Parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return _Children.Count; } }

        public Transform GetChild(int index) { return _Children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(_Children).GetEnumerator(); }

        /// <summary>Finds a child by name; a name with '/' walks down a path.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current._Children)
                {
                    if (c.gameObject.name == part) { next = c; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _Parent) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SceneManagement.Scene oldScene = gameObject.scene;
            if (_Parent != null) _Parent._Children.Remove(this);
            _Parent = p;
            if (p != null) p._Children.Add(this);
            else gameObject._Scene = oldScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive) Engine.Activate(gameObject);
            else if (wasActive && !nowActive) Engine.Deactivate(gameObject);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        /// <summary>
        /// With no parent this does nothing, whereas Unity moves a root object to the end of its
        /// scene's root order.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (_Parent == null) return;
            _Parent._Children.Remove(this);
            _Parent._Children.Add(this);
        }

        public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
        public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
        public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }

        internal Matrix4x4 LocalToWorld
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_LocalPosition, _LocalRotation, _LocalScale);
                return _Parent == null ? local : Matrix4x4.Multiply(_Parent.LocalToWorld, local);
            }
        }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { _LocalPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { _LocalRotation = _Parent == null ? value : _Parent.rotation.Inverse() * value; }
        }

        /// <summary>
        /// Internal in this stub, though lossyScale is public in Unity.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); }
        }

        /// <summary>
        /// Internal in this stub, though eulerAngles is public in Unity.
        /// </summary>
        internal Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 right
        {
            get { return rotation * new Vector3(1f, 0f, 0f); }
            set { rotation = Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return LocalToWorld.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return LocalToWorld.inverse.MultiplyPoint3x4(p); }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            _LocalRotation = _LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _LocalRotation = _LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Only code inside the assembly can set this, since the stub has no public sizeDelta as
        /// Unity's RectTransform does.
        /// </summary>
        internal Vector2 _SizeDelta = new Vector2(100f, 100f);

        /// <summary>Anchors at the parent's centre: the anchored position is the local x and y.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // The rect is always centred on the local origin, as if the pivot were (0.5, 0.5). In
            // Unity the rect follows the real pivot and anchors.
            get { return new Rect(-_SizeDelta.x / 2f, -_SizeDelta.y / 2f, _SizeDelta.x, _SizeDelta.y); }
        }
    }
}
