using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The physics engine's part, which the stand-in leaves to tests. Made by Runs, it plays each
    /// fixed step from the next frame on: every body moves by its velocity, a dynamic (not
    /// kinematic) one first speeding up under the gravity and its forces; then both objects of each
    /// pair of touching colliders, one of them a trigger, get OnTriggerEnter2D as they come to
    /// touch, OnTriggerStay2D while they touch and OnTriggerExit2D as they part. Where pairs are
    /// watched, only those meet, triggers or not (the scenes that leave such colliders solid).
    /// </summary>
    public sealed class PhysicsPlay : MonoBehaviour
    {
        Vector2 _Gravity;
        List<(Collider2D, Collider2D)> _Watched;
        readonly HashSet<(Collider2D, Collider2D)> _Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Physics from the next frame on: with gravity in a side view, without in a top view.</summary>
        internal static PhysicsPlay Runs(bool gravity = false)
        {
            PhysicsPlay physics = new GameObject("Physics").AddComponent<PhysicsPlay>();
            physics._Gravity = gravity ? Physics2D.gravity : Vector2.zero;
            return physics;
        }

        /// <summary>Only the pairs watched meet.</summary>
        internal PhysicsPlay Watch(Collider2D a, Collider2D b)
        {
            (_Watched = _Watched ?? new List<(Collider2D, Collider2D)>()).Add((a, b));
            return this;
        }

        void FixedUpdate()
        {
            foreach (Rigidbody2D body in FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.isKinematic) body.velocity += (_Gravity + body._Force) * Time.fixedDeltaTime;
                body._Force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
            }
            foreach ((Collider2D, Collider2D) gone in _Touching.Where(p => !p.Item1.IsTouching(p.Item2)).ToList())
            {
                _Touching.Remove(gone);
                Send(gone.Item1, gone.Item2, "OnTriggerExit2D");
            }
            foreach ((Collider2D, Collider2D) pair in _Watched ?? Pairs())
            {
                if (pair.Item1.IsTouching(pair.Item2)) Send(pair.Item1, pair.Item2, _Touching.Add(pair) ? "OnTriggerEnter2D" : "OnTriggerStay2D");
            }
        }

        static IEnumerable<(Collider2D, Collider2D)> Pairs()
        {
            Collider2D[] all = Physics2D.All().ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (all[i].isTrigger || all[j].isTrigger) yield return (all[i], all[j]);
                }
            }
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            if (a == null || b == null) return;
            Engine.Send(a.gameObject, message, b);
            Engine.Send(b.gameObject, message, a);
        }

        /// <summary>A collider put where others are, by the test: OnTriggerEnter2D to both objects of each pair it touches.</summary>
        internal static void Enter(Collider2D mover)
        {
            foreach (Collider2D other in FindObjectsOfType<Collider2D>().Where(c => c != mover && c.IsTouching(mover))) Send(other, mover, "OnTriggerEnter2D");
        }

        /// <summary>
        /// A press on the object's collider, moved to a world point in steps and let go: the engine
        /// sends OnMouseDown, OnMouseDrag each held frame and OnMouseUp to the collider pressed.
        /// </summary>
        internal static void MouseDrag(GameObject go, Vector3 to, int steps = 5)
        {
            Vector3 from = go.transform.position;
            Assert.Contains(go.GetComponent<Collider2D>(), Physics2D.OverlapPointAll(from));
            Engine.MouseDown(Engine.ScreenOf(from));
            Engine.Frame();
            Engine.Send(go, "OnMouseDown");
            for (int i = 1; i <= steps; i++)
            {
                Engine.MouseMove(Engine.ScreenOf(Vector3.Lerp(from, to, (float)i / steps)));
                Engine.Frame();
                Engine.Send(go, "OnMouseDrag");
            }
            Engine.MouseUp();
            Engine.Frame();
            Engine.Send(go, "OnMouseUp");
        }

        internal static void Tap(GameObject go) { MouseDrag(go, go.transform.position, 0); }
    }
}
