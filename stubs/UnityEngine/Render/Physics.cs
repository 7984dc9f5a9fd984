// Part of the engine stand-in: 3D physics types; colliders keep values, a ray hits the box colliders of active objects.

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;

        public Collider collider { get { return m_Collider; } }

        public Vector3 point { get { return m_Point; } }

        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public class Collider : Component
    {
        public Collider()
        {
            enabled = true;
        }

        public bool enabled { get; set; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            if (!enabled || !gameObject.activeInHierarchy || !Cast(ray, out distance) || distance > maxDistance)
                return false;
            hitInfo.m_Collider = this;
            hitInfo.m_Point = ray.GetPoint(distance);
            return true;
        }

        // Distance along the ray to the collider's surface; plain colliders are never hit.
        internal virtual bool Cast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        // The ray in the box's own space (scale and rotation of its transform), then the slab test.
        internal override bool Cast(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin);
            float[] os = { origin.x, origin.y, origin.z }, ds = { direction.x, direction.y, direction.z }, ss = { size.x, size.y, size.z };
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = Mathf.Abs(ss[axis]) * 0.5f;
                if (!Physics2D.Clip(os[axis], ds[axis], -half, half, ref near, ref far)) return false;
            }
            // A ray whose origin is inside the box is hit here at distance 0, at the origin,
            // whereas Unity's raycasts do not detect a collider that holds the ray's origin.
            distance = near;
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity);
        }

        // The nearest hit among the enabled colliders of active objects.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            bool any = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (!collider.Raycast(ray, out hit, maxDistance)) continue;
                if (any && Vector3.Distance(origin, hit.point) >= Vector3.Distance(origin, hitInfo.point)) continue;
                hitInfo = hit;
                any = true;
            }
            return any;
        }
    }
}
