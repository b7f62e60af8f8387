// Stand-in for the game engine's 2D physics (UnityEngine), plain: box colliders as axis-aligned boxes,
// contact and trigger messages after each fixed step, and non-kinematic bodies stopped at solid
// colliders they move into.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<Rigidbody2D, Vector3> saved = new Dictionary<Rigidbody2D, Vector3>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            else ignoredLayers.Remove((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }

        static Rigidbody2D Body(Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                var body = t.gameObject.GetComponent<Rigidbody2D>();
                if (body != null) return body;
            }
            return null;
        }

        /// <summary>Centre and half size in world space; rotations are multiples of 90 degrees.</summary>
        static float[] Box(Collider2D collider, Vector3 shift)
        {
            // Every enabled collider in play goes through this cast, so a Collider2D of any other
            // shape throws InvalidCastException here, whereas Unity's physics also handles circle,
            // polygon and other collider shapes.
            var c = (BoxCollider2D)collider;
            Vector3 scale = c.transform.lossyScale;
            Vector3 centre = c.transform.TransformPoint(new Vector3(c.offset.x, c.offset.y)) + shift;
            Vector3 half = c.transform.rotation * new Vector3(c.size.x * scale.x / 2, c.size.y * scale.y / 2);
            return new[] { centre.x, centre.y, Math.Abs(half.x), Math.Abs(half.y) };
        }

        static bool Overlap(float[] a, float[] b)
        {
            return Math.Abs(a[0] - b[0]) < a[2] + b[2] - 1e-4f && Math.Abs(a[1] - b[1]) < a[3] + b[3] - 1e-4f;
        }

        static bool Interacts(Collider2D a, Rigidbody2D bodyA, Collider2D b, Rigidbody2D bodyB)
        {
            int la = a.gameObject.layer, lb = b.gameObject.layer;
            return (bodyA != null || bodyB != null) && bodyA != bodyB
                && !ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)));
        }

        internal static void SavePositions()
        {
            saved.Clear();
            foreach (var body in Engine.InPlay().Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic))
            {
                saved[body] = body.transform.position;
            }
        }

        internal static void Simulate()
        {
            var colliders = Engine.InPlay().SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var bodies = colliders.ToDictionary(c => c, Body);
            var blocked = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in saved.Keys.Where(b => !b.destroyed && b.transform.position != saved[b]))
            {
                Vector3 back = saved[body] - body.transform.position;
                foreach (var mine in colliders.Where(c => bodies[c] == body && !c.isTrigger))
                {
                    foreach (var other in colliders.Where(c => !c.isTrigger && Interacts(mine, body, c, bodies[c])))
                    {
                        if (Overlap(Box(mine, Vector3.zero), Box(other, Vector3.zero)) && !Overlap(Box(mine, back), Box(other, Vector3.zero)))
                        {
                            // A blocked body is put back at its whole pre-step position, undoing
                            // all of that step's move, where Unity's solver resolves the contact
                            // instead.
                            body.transform.position = saved[body];
                            blocked.Add((mine, other));
                            blocked.Add((other, mine));
                        }
                    }
                }
            }
            var boxes = colliders.ToDictionary(c => c, c => Box(c, Vector3.zero));
            var touching = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!Interacts(a, bodies[a], b, bodies[b])) continue;
                    if (blocked.Contains((a, b)) || Overlap(boxes[a], boxes[b])) touching.Add((a, b));
                }
            }
            var previous = new HashSet<(Collider2D, Collider2D)>(contacts);
            contacts.Clear();
            foreach (var pair in touching)
            {
                contacts.Add(pair);
                bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                bool entered = !previous.Contains(pair);
                if (trigger) Notify(pair, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", false);
                else if (entered) Notify(pair, "OnCollisionEnter2D", true);
            }
            foreach (var pair in previous.Where(p => !contacts.Contains(p) && !p.Item1.isTrigger && !p.Item2.isTrigger))
            {
                if (!pair.Item1.destroyed && !pair.Item2.destroyed) Notify(pair, "OnCollisionExit2D", true);
            }
        }

        static void Notify((Collider2D, Collider2D) pair, string message, bool collision)
        {
            object toFirst = collision ? (object)new Collision2D { collider = pair.Item2 } : pair.Item2;
            object toSecond = collision ? (object)new Collision2D { collider = pair.Item1 } : pair.Item1;
            Engine.SendToAll(pair.Item1.gameObject, message, toFirst);
            Engine.SendToAll(pair.Item2.gameObject, message, toSecond);
        }
    }
}
