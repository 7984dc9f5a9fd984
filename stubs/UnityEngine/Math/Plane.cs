// Engine stand-in: UnityEngine.Plane, an infinite plane (normal and distance) that rays can hit.
namespace UnityEngine
{
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		// True when the ray hits the plane in front of its origin; enter is the distance along the ray
		// (0 when parallel, negative when the plane is behind).
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, m_Normal);
			float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(along, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}
}
