// Stand-in for the Unity engine's 2D physics, the engine's part for every scene. Each fixed step
// moves every Rigidbody2D by its velocity (a dynamic one first speeding up under the gravity times
// its gravityScale and the forces it was given), then sends each pair of touching colliders, one
// of them with a body, OnTriggerEnter2D/Stay2D/Exit2D where one is a trigger, else
// OnCollisionEnter2D/Stay2D/Exit2D, to both objects as they come to touch, touch and part. The 3D
// colliders that a scene holds are boxes that send OnTriggerEnter/Exit likewise, with no bodies.
// There is no collision response: bodies pass through each other. Colliders (box, circle, polygon
// and edge by their points) placed by their transforms answer OverlapPoint, OverlapCircle,
// Raycast, IsTouching and OverlapCollider by plain geometry.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct ContactFilter2D
    {
        public bool useTriggers;
    }

    public struct RaycastHit2D
    {
        internal Collider2D _Collider;

        public Collider2D collider { get { return _Collider; } }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The shape in world space: a closed polygon, an open polyline, or a circle.</summary>
        internal abstract Shape WorldShape { get; }

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape;
                if (s.IsCircle) return new Bounds(s.Center, new Vector3(s.Radius * 2f, s.Radius * 2f, 0f));
                return new Bounds(new Vector3((s.Min.x + s.Max.x) / 2f, (s.Min.y + s.Max.y) / 2f, transform.position.z), new Vector3(s.Max.x - s.Min.x, s.Max.y - s.Min.y, 0f));
            }
        }

        internal bool Live { get { return Alive && _Enabled && gameObject.activeInHierarchy; } }

        public bool OverlapPoint(Vector2 point) { return WorldShape.Contains(point); }

        public bool IsTouching(Collider2D collider)
        {
            // This tests the shapes where they stand now, unlike Unity, which answers from the
            // contacts found at the last physics step.
            return collider != null && collider.Live && Live && WorldShape.Intersects(collider.WorldShape);
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int n = 0;
            foreach (Collider2D c in Physics2D.All())
            {
                if (n >= results.Length) break;
                // Only useTriggers is read from the filter, unlike Unity, whose filter can also
                // sort by layer mask, depth and normal angle.
                if (c == this || (!contactFilter.useTriggers && c.isTrigger)) continue;
                if (WorldShape.Intersects(c.WorldShape)) results[n++] = c;
            }
            return n;
        }

        internal Vector2 World(Vector2 local) { return transform.TransformPoint(local + offset); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public BoxCollider2D() { size = Vector2.one; }

        public Vector2 size { get; set; }

        internal override Shape WorldShape
        {
            get
            {
                Vector2 h = size / 2f;
                return Shape.Polygon(new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(new Vector2(h.x, h.y)), World(new Vector2(-h.x, h.y)) });
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public CircleCollider2D() { radius = 0.5f; }

        public float radius { get; set; }

        internal override Shape WorldShape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Shape.Circle(World(Vector2.zero), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
            }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public PolygonCollider2D() { points = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }; }

        public Vector2[] points { get; set; }

        internal override Shape WorldShape { get { return Shape.Polygon(points.Select(World).ToArray()); } }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public EdgeCollider2D() { points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) }; }

        public Vector2[] points { get; set; }
        public int pointCount { get { return points.Length; } }

        internal override Shape WorldShape { get { return Shape.Polyline(points.Select(World).ToArray()); } }
    }

    /// <summary>Plain 2D geometry for the colliders.</summary>
    internal sealed class Shape
    {
        internal Vector2[] Points;
        internal bool Closed;
        internal bool IsCircle;
        internal Vector2 Center;
        internal float Radius;

        internal Vector2 Min, Max;

        internal static Shape Polygon(Vector2[] pts) { return Boxed(new Shape { Points = pts, Closed = true }); }
        internal static Shape Polyline(Vector2[] pts) { return Boxed(new Shape { Points = pts }); }
        internal static Shape Circle(Vector2 c, float r) { return new Shape { IsCircle = true, Center = c, Radius = r, Points = new[] { c }, Min = c - new Vector2(r, r), Max = c + new Vector2(r, r) }; }

        static Shape Boxed(Shape s)
        {
            s.Min = s.Max = s.Points[0];
            foreach (Vector2 p in s.Points)
            {
                s.Min = new Vector2(Mathf.Min(s.Min.x, p.x), Mathf.Min(s.Min.y, p.y));
                s.Max = new Vector2(Mathf.Max(s.Max.x, p.x), Mathf.Max(s.Max.y, p.y));
            }
            return s;
        }

        /// <summary>Whether the bounding boxes meet, the quick test before Intersects.</summary>
        internal bool Near(Shape o)
        {
            return Min.x <= o.Max.x + 1e-5f && o.Min.x <= Max.x + 1e-5f && Min.y <= o.Max.y + 1e-5f && o.Min.y <= Max.y + 1e-5f;
        }

        IEnumerable<Vector2[]> Segments()
        {
            int n = Points.Length;
            for (int i = 0; i + 1 < n; i++) yield return new[] { Points[i], Points[i + 1] };
            if (Closed && n > 2) yield return new[] { Points[n - 1], Points[0] };
        }

        internal bool Contains(Vector2 p)
        {
            if (IsCircle) return (p - Center).sqrMagnitude <= Radius * Radius;
            if (!Closed) return false;
            bool inside = false;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                Vector2 a = Points[i], b = Points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside || Distance(p) < 1e-5f;
        }

        /// <summary>Distance from a point to the outline.</summary>
        internal float Distance(Vector2 p)
        {
            if (IsCircle) return Mathf.Abs((p - Center).magnitude - Radius);
            float best = float.MaxValue;
            foreach (Vector2[] s in Segments()) best = System.Math.Min(best, SegmentDistance(p, s[0], s[1]));
            if (Points.Length == 1) best = (p - Points[0]).magnitude;
            return best;
        }

        internal bool OverlapsCircle(Vector2 c, float r)
        {
            return Contains(c) || (IsCircle ? (c - Center).magnitude <= r + Radius : Distance(c) <= r);
        }

        internal bool Intersects(Shape o)
        {
            if (IsCircle) return o.OverlapsCircle(Center, Radius);
            if (o.IsCircle) return OverlapsCircle(o.Center, o.Radius);
            if (Points.Any(o.Contains) || o.Points.Any(Contains)) return true;
            foreach (Vector2[] a in Segments())
                foreach (Vector2[] b in o.Segments())
                    if (SegmentsCross(a[0], a[1], b[0], b[1])) return true;
            return false;
        }

        /// <summary>The distance along the ray to the shape's first point, or -1.</summary>
        internal float Ray(Vector2 origin, Vector2 dir)
        {
            if (Contains(origin)) return 0f;
            if (IsCircle)
            {
                Vector2 m = origin - Center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - Radius * Radius;
                float disc = b * b - c;
                if (disc < 0f) return -1f;
                float t = -b - Mathf.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            float best = -1f;
            foreach (Vector2[] s in Segments())
            {
                Vector2 e = s[1] - s[0];
                float den = Cross(dir, e);
                if (Mathf.Abs(den) < 1e-9f) continue;
                Vector2 w = s[0] - origin;
                float t = Cross(w, e) / den, u = Cross(w, dir) / den;
                if (t >= 0f && u >= 0f && u <= 1f && (best < 0f || t < best)) best = t;
            }
            return best;
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return (p - (a + ab * t)).magnitude;
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return SegmentDistance(c, a, b) < 1e-6f || SegmentDistance(d, a, b) < 1e-6f || SegmentDistance(a, c, d) < 1e-6f || SegmentDistance(b, c, d) < 1e-6f;
        }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Component, Component)> _Touching = new HashSet<(Component, Component)>();

        static Physics2D() { Engine.Resetting += _Touching.Clear; }

        static Vector2 _Gravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get { return _Gravity; } set { _Gravity = value; } }

        internal static IEnumerable<Collider2D> All()
        {
            return Engine.FindComponents(typeof(Collider2D), false).Cast<Collider2D>().Where(c => c._Enabled);
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPointAll(point).FirstOrDefault(); }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return All().Where(c => c.OverlapPoint(point)).ToArray(); }

        public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircleAll(point, radius).FirstOrDefault(); }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return All().Where(c => c.WorldShape.OverlapsCircle(point, radius)).ToArray();
        }

        /// <summary>One fixed step: the bodies move, then the contacts that began, go on and ended are sent.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Engine.FindComponents(typeof(Rigidbody2D), false).Cast<Rigidbody2D>().ToList())
            {
                if (!body.isKinematic) body.velocity += (gravity * body.gravityScale + body._Force) * dt;
                body._Force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * dt);
            }
            HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();
            Collider2D[] all = All().ToArray();
            Shape[] shapes = all.Select(c => c.WorldShape).ToArray();
            bool[] bodies = all.Select(c => c.GetComponentInParent<Rigidbody2D>() != null).ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    // Any pair with a body on either side counts, kinematic or not. Unity by
                    // default sends no collision messages between a kinematic body and a collider
                    // with no body, or between two kinematic bodies.
                    if ((bodies[i] || bodies[j]) && shapes[i].Near(shapes[j]) && shapes[i].Intersects(shapes[j])) touching.Add((all[i], all[j]));
                }
            }
            Collider[] all3D = Engine.FindComponents(typeof(Collider), false).Cast<Collider>().ToArray();
            for (int i = 0; i < all3D.Length; i++)
            {
                for (int j = i + 1; j < all3D.Length; j++)
                {
                    // 3D triggers fire here with no body on either side, unlike Unity, which needs
                    // a Rigidbody on at least one of the pair for trigger messages.
                    if ((all3D[i].isTrigger || all3D[j].isTrigger) && all3D[i].Touches(all3D[j])) touching.Add((all3D[i], all3D[j]));
                }
            }
            foreach ((Component, Component) gone in _Touching.Where(p => !touching.Contains(p)).ToList()) Contact(gone, "Exit");
            foreach ((Component, Component) pair in touching.ToList()) Contact(pair, _Touching.Contains(pair) ? "Stay" : "Enter");
            _Touching.Clear();
            _Touching.UnionWith(touching);
        }

        /// <summary>The message of a contact to both objects (and to a body's object above a collider), each told of the other.</summary>
        static void Contact((Component, Component) pair, string phase)
        {
            Collider2D a = pair.Item1 as Collider2D, b = pair.Item2 as Collider2D;
            if (a == null)
            {
                // OnTriggerStay is never sent for 3D pairs, unlike Unity, which sends it at each
                // physics step while they overlap.
                if (phase == "Stay") return;
                Receive(pair.Item1.gameObject, null, "OnTrigger" + phase, pair.Item2);
                Receive(pair.Item2.gameObject, null, "OnTrigger" + phase, pair.Item1);
                return;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Receive(a.gameObject, a.GetComponentInParent<Rigidbody2D>(), message, trigger ? (object)b : new Collision2D(b));
            Receive(b.gameObject, b.GetComponentInParent<Rigidbody2D>(), message, trigger ? (object)a : new Collision2D(a));
        }

        static void Receive(GameObject go, Rigidbody2D body, string message, object other)
        {
            if (!go.Alive) return;
            Engine.Send(go, message, other);
            if (body != null && body.Alive && body.gameObject != go) Engine.Send(body.gameObject, message, other);
        }

        /// <summary>The nearest collider along the ray; one that the ray starts in is hit at once, as queriesStartInColliders has it.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (Collider2D c in All())
            {
                float t = c.WorldShape.Ray(origin, dir);
                if (t >= 0f && t <= distance && t < best)
                {
                    best = t;
                    hit._Collider = c;
                }
            }
            return hit;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>The force given since the last fixed step.</summary>
        internal Vector2 _Force;
        internal float _Torque;

        public Rigidbody2D() { gravityScale = 1f; }

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; }
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // Force and impulse change the velocity as for a mass of 1, Unity's default. Unity
            // divides by the body's mass, and there is no mass here.
            if (mode == ForceMode2D.Impulse) velocity += force;
            else _Force += force;
        }

        /// <summary>
        /// The position is ignored, so no turning comes of it, unlike Unity, where a force off the
        /// centre of mass also adds torque.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForce(force, ForceMode2D.Force); }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) { AddForce(force, mode); }

        /// <summary>
        /// The torque is only summed. The step never turns a body, unlike Unity.
        /// </summary>
        public void AddTorque(float torque) { _Torque += torque; }

        public void MovePosition(Vector2 position)
        {
            // The transform moves at once, unlike Unity, which moves the body to the point during
            // the next physics step.
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
    }
}
