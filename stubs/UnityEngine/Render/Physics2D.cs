// Part of the engine stand-in: 2D physics types; bodies and colliders keep values, nothing is simulated or hit.
using System.Collections.Generic;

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
        private bool sleeping;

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

        // Nothing is simulated: forces and torques are accepted and change nothing.
        public void AddForce(Vector2 force)
        {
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

        // Nothing is ever hit.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return new RaycastHit2D[0];
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return null;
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
