// Stand-in for the Unity engine's 2D physics (not part of the game): colliders, bodies moved by velocity, overlap and ray queries, contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Kept only as a field: Simulate never applies gravity, so a body falls only if a script
        /// sets its velocity. Unity, by contrast, pulls each dynamic body by world gravity times
        /// this scale.
        /// </summary>
        public float gravityScale = 1f;
        /// <summary>Linear damping after each step; the stand-in has no ground to slow a body.</summary>
        public float drag;
        [NonSerialized] internal Vector2? _moveTo;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // There is no mass here, and the velocity changes at once. Unity divides the force or
            // impulse by the body's mass and applies it at the next physics step.
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        }

        /// <summary>Applied at the next physics step.</summary>
        public void MovePosition(Vector2 position) => _moveTo = position;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center
        {
            get
            {
                Vector3 s = transform.LossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        internal Rigidbody2D Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.LossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.LossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            _contacts.Clear();
            _ignored.Clear();
        }

        static IEnumerable<Collider2D> Colliders(int layerMask = ~0) =>
            Engine.SceneObjects()
                .Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.Components.OfType<Collider2D>())
                .Where(c => c.enabled);

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) { _ignored.Add((a, b)); _ignored.Add((b, a)); }
            else { _ignored.Remove((a, b)); _ignored.Remove((b, a)); }
        }

        /// <summary>
        /// Both this and Raycast default to a mask of every layer. Unity's Physics2D queries
        /// default to a mask that leaves out the Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = ~0)
        {
            return Colliders(layerMask).Where(c => Overlaps(c, point, radius)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~0)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask))
            {
                float? t = Enter(c, origin, dir);
                if (t.HasValue && t.Value <= distance && t.Value < best.distance)
                    best = new RaycastHit2D { collider = c, distance = t.Value, point = origin + dir * t.Value };
            }
            return best.collider == null ? default : best;
        }

        /// <summary>Moves the bodies by their velocity, then sends trigger and collision messages for new and ended contacts.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<Rigidbody2D>()).ToList())
            {
                if (rb._moveTo.HasValue)
                {
                    rb.transform.position = new Vector3(rb._moveTo.Value.x, rb._moveTo.Value.y, rb.transform.position.z);
                    rb._moveTo = null;
                }
                else
                {
                    // Bodies move straight by their velocity and pass through each other. This
                    // stub finds overlaps but never pushes non-trigger colliders apart, as Unity
                    // does.
                    rb.transform.position += (Vector3)(rb.velocity * dt);
                }
                if (rb.drag > 0) rb.velocity = rb.velocity * (1f / (1f + rb.drag * dt));
            }

            var colliders = Colliders().ToList();
            var bodies = colliders.Select(c => c.Body).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    var bodyA = bodies[i];
                    var bodyB = bodies[j];
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB) || _ignored.Contains((a, b))) continue;
                    if (Touch(a, b)) now.Add((a, b));
                }
            }

            // Only enter messages go out, and only for new pairs. Unlike Unity, no Stay messages
            // are sent for pairs that keep touching.
            foreach (var pair in now.Where(p => !_contacts.Contains(p)).ToList())
            {
                var (a, b) = pair;
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a, "OnTriggerEnter2D", b);
                    SendAll(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendAll(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                    SendAll(b, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            foreach (var pair in _contacts.Where(p => !now.Contains(p)).ToList()) End(pair);
            _contacts.Clear();
            _contacts.UnionWith(now);
        }

        /// <summary>A destroyed collider's contacts end with exit messages to both sides, as they do in the engine.</summary>
        internal static void Forget(List<Collider2D> gone)
        {
            foreach (var pair in _contacts.Where(p => gone.Contains(p.Item1) || gone.Contains(p.Item2)).ToList())
            {
                _contacts.Remove(pair);
                End(pair);
            }
        }

        /// <summary>An ended contact sends trigger exits to both sides; a collision end has no message here.</summary>
        static void End((Collider2D, Collider2D) pair)
        {
            var (a, b) = pair;
            if (a.isTrigger || b.isTrigger)
            {
                SendAll(a, "OnTriggerExit2D", b);
                SendAll(b, "OnTriggerExit2D", a);
            }
        }

        static void SendAll(Collider2D target, string message, object arg)
        {
            if (target._destroyed) return;
            foreach (var c in target.gameObject.Components.ToList()) Engine.Send(c, message, arg);
        }

        static bool Overlaps(Collider2D c, Vector2 center, float radius)
        {
            if (c is CircleCollider2D circle)
                return Vector2.Distance(circle.Center, center) <= circle.WorldRadius + radius;
            var box = (BoxCollider2D)c;
            Vector2 h = box.HalfSize;
            Vector2 d = center - box.Center;
            float dx = Math.Max(Math.Abs(d.x) - h.x, 0f);
            float dy = Math.Max(Math.Abs(d.y) - h.y, 0f);
            return dx * dx + dy * dy <= radius * radius;
        }

        static bool Touch(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return Overlaps(b, ca.Center, ca.WorldRadius);
            if (b is CircleCollider2D cb) return Overlaps(a, cb.Center, cb.WorldRadius);
            var ba = (BoxCollider2D)a;
            var bb = (BoxCollider2D)b;
            Vector2 d = ba.Center - bb.Center;
            return Math.Abs(d.x) <= ba.HalfSize.x + bb.HalfSize.x && Math.Abs(d.y) <= ba.HalfSize.y + bb.HalfSize.y;
        }

        /// <summary>Distance along the ray to where it enters the shape; 0 when it starts inside.</summary>
        static float? Enter(Collider2D c, Vector2 o, Vector2 d)
        {
            if (c is CircleCollider2D circle)
            {
                Vector2 m = o - circle.Center;
                float r = circle.WorldRadius;
                float cc = m.x * m.x + m.y * m.y - r * r;
                if (cc <= 0) return 0f;
                float bq = m.x * d.x + m.y * d.y;
                float disc = bq * bq - cc;
                if (bq > 0 || disc < 0) return null;
                return -bq - (float)Math.Sqrt(disc);
            }
            var box = (BoxCollider2D)c;
            Vector2 min = box.Center - box.HalfSize;
            Vector2 max = box.Center + box.HalfSize;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return null;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }
    }
}
