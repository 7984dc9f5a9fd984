// Part of the engine stand-in: plain 2D physics on axis-aligned boxes: each fixed step bodies move by their velocity
// (a dynamic one under gravity and AddForce), solid overlaps are pushed apart along the shortest axis with
// OnCollision*2D, trigger overlaps send OnTrigger*2D, and the casts test the boxes. No rotation, friction or joints.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7,
    }

    public enum RigidbodySleepMode2D
    {
        NeverSleep = 0,
        StartAwake = 1,
        StartAsleep = 2,
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
            friction = 0.4f;
        }

        public PhysicsMaterial2D(string name)
            : this()
        {
            this.name = name;
        }

        public float friction { get; set; }

        public float bounciness { get; set; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Starts false whatever sleepMode is, so StartAsleep has no effect, and only Sleep sets
        /// it; Unity also puts resting bodies to sleep on its own.
        /// </summary>
        internal bool sleeping;

        public Rigidbody2D()
        {
            gravityScale = 1f;
            sleepMode = RigidbodySleepMode2D.StartAwake;
        }

        public Vector2 velocity { get; set; }

        public float angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        public float gravityScale { get; set; }

        public float drag { get; set; }

        public RigidbodyConstraints2D constraints { get; set; }

        public RigidbodySleepMode2D sleepMode { get; set; }

        // A push over one fixed step (unit mass); torques change nothing.
        public void AddForce(Vector2 force)
        {
            if (!isKinematic) velocity += force * Time.fixedDeltaTime;
        }

        public void AddTorque(float torque)
        {
        }

        public void Sleep()
        {
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    public class Collider2D : Behaviour
    {
        public Collider2D()
        {
        }

        public bool isTrigger { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public BoxCollider2D()
        {
            size = Vector2.one;
        }

        public Vector2 size { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 extent = new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0f);
                return new Bounds(transform.position, extent);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public CircleCollider2D()
        {
            radius = 0.5f;
        }

        public float radius { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The circle is treated as its bounding square here, in casts and contacts alike,
                // so its corners are hit and collide where Unity's circle would not.
                float diameter = 2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Bounds(transform.position, new Vector3(diameter, diameter, 0f));
            }
        }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        internal Vector2 m_Normal;

        public Vector2 point { get { return m_Point; } }

        public Vector2 normal { get { return m_Normal; } }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

        public Collision2D()
        {
        }

        public Collider2D collider { get { return m_Collider; } }

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }

        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;

        public Collider2D collider { get { return m_Collider; } }

        public Vector2 point { get { return m_Point; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> ignored = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
        private static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var all = RaycastAll(origin, direction, distance);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }

        // Every box the ray meets within distance, nearest first (a box holding the origin is met at once).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<(float, RaycastHit2D)>();
            Vector2 d = direction.normalized;
            foreach (var c in Colliders())
            {
                Bounds b = c.bounds;
                float near = 0f, far = float.PositiveInfinity;
                if (Clip(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) && Clip(origin.y, d.y, b.min.y, b.max.y, ref near, ref far) && near <= distance)
                    hits.Add((near, new RaycastHit2D { m_Collider = c, m_Point = origin + d * near }));
            }
            hits.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            return hits.ConvertAll(h => h.Item2).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            var hits = RaycastAll(point, Vector2.zero, 0f);
            return hits.Length > 0 ? hits[0].collider : null;
        }

        // The slab test on one axis: narrows [near, far] to where the ray is between min and max; false once it is empty.
        internal static bool Clip(float s, float d, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(d) < 1e-6f) return min <= s && s <= max;
            float t1 = (min - s) / d, t2 = (max - s) / d;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }

        private static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Host.FindObjects(typeof(Collider2D), false)) if (c.enabledFlag) list.Add(c);
            return list;
        }

        // The body a collider moves with: a Rigidbody2D on its object or a parent.
        private static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parentRef)
                foreach (var comp in t.gameObjectRef.components) if (comp is Rigidbody2D r && !r.destroyed) return r;
            return null;
        }

        private static bool Dynamic(Rigidbody2D r) { return r != null && !r.isKinematic; }

        // The fixed step (the host runs it after FixedUpdate).
        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            foreach (Rigidbody2D r in Host.FindObjects(typeof(Rigidbody2D), false))
            {
                if (r.sleeping) continue;
                // Neither drag nor angularVelocity nor FreezeRotation is applied in this step,
                // though Unity applies linear drag and spin.
                Vector2 v = r.velocity + (r.isKinematic ? Vector2.zero : gravity * r.gravityScale * dt);
                if ((r.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
                if ((r.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
                r.velocity = v;
                r.transform.position += (Vector3)(v * dt);
            }
            var cols = Colliders();
            var bodies = cols.ConvertAll(Body);
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var contacts = new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Pairs are not filtered by layer here, whereas Unity also skips pairs whose
                    // layers its collision matrix keeps apart.
                    if (ra == rb || GetIgnoreCollision(a, b) || (!trigger && !Dynamic(ra) && !Dynamic(rb))) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    float dx = Mathf.Min(ba.max.x, bb.max.x) - Mathf.Max(ba.min.x, bb.min.x);
                    float dy = Mathf.Min(ba.max.y, bb.max.y) - Mathf.Max(ba.min.y, bb.min.y);
                    if (dx <= 0f || dy <= 0f) continue;
                    now[(a, b)] = trigger;
                    if (trigger) continue;
                    // a is pushed along n (out of b), b against it; a body that is not dynamic stays.
                    Vector2 n = dx < dy ? new Vector2(ba.center.x < bb.center.x ? -1f : 1f, 0f) : new Vector2(0f, ba.center.y < bb.center.y ? -1f : 1f);
                    float share = Dynamic(ra) && Dynamic(rb) ? 0.5f : 1f;
                    Push(ra, n * (Mathf.Min(dx, dy) * share));
                    Push(rb, -n * (Mathf.Min(dx, dy) * share));
                    contacts[(a, b)] = (new Vector2(Mathf.Max(ba.min.x, bb.min.x) + dx / 2f, Mathf.Max(ba.min.y, bb.min.y) + dy / 2f), n);
                }
            foreach (var pair in now)
            {
                string phase = touching.ContainsKey(pair.Key) ? "Stay" : "Enter";
                contacts.TryGetValue(pair.Key, out var cp);
                Send(pair.Key.Item1, pair.Key.Item2, phase, pair.Value, cp.Item1, cp.Item2);
                Send(pair.Key.Item2, pair.Key.Item1, phase, pair.Value, cp.Item1, -cp.Item2);
            }
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key))
                {
                    Send(pair.Key.Item1, pair.Key.Item2, "Exit", pair.Value, Vector2.zero, Vector2.zero);
                    Send(pair.Key.Item2, pair.Key.Item1, "Exit", pair.Value, Vector2.zero, Vector2.zero);
                }
            touching = now;
        }

        // Moves a dynamic body out of a box and stops its motion into it.
        private static void Push(Rigidbody2D r, Vector2 move)
        {
            if (!Dynamic(r)) return;
            r.transform.position += (Vector3)move;
            Vector2 n = move.normalized;
            float into = Vector2.Dot(r.velocity, n);
            // The bounciness of sharedMaterial is never read, so a contact only cancels the motion
            // into the other box, where Unity would bounce a body whose material has bounciness.
            if (into < 0f) r.velocity -= n * into;
        }

        // The message goes to the collider's object and to its body's object, as in Unity.
        private static void Send(Collider2D self, Collider2D other, string phase, bool trigger, Vector2 point, Vector2 normal)
        {
            object arg = trigger ? other : new Collision2D { m_Collider = other, m_Contacts = phase == "Exit" ? new ContactPoint2D[0] : new[] { new ContactPoint2D { m_Point = point, m_Normal = normal } } };
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Host.SendMessage(self.gameObject, name, arg, SendMessageOptions.DontRequireReceiver);
            var body = Body(self);
            if (body != null && body.gameObject != self.gameObject) Host.SendMessage(body.gameObject, name, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            lock (ignored)
            {
                if (ignore)
                {
                    ignored.Add(new KeyValuePair<Collider2D, Collider2D>(collider1, collider2));
                    ignored.Add(new KeyValuePair<Collider2D, Collider2D>(collider2, collider1));
                }
                else
                {
                    ignored.Remove(new KeyValuePair<Collider2D, Collider2D>(collider1, collider2));
                    ignored.Remove(new KeyValuePair<Collider2D, Collider2D>(collider2, collider1));
                }
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            lock (ignored)
                return ignored.Contains(new KeyValuePair<Collider2D, Collider2D>(collider1, collider2));
        }
    }
}
