// Engine stand-in: UnityEngine.Matrix4x4, a 4x4 transform matrix (identity and TRS).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float r00, r01, r02, r10, r11, r12, r20, r21, r22;
			Quaternion.ToMatrix(Quaternion.Normalize(q), out r00, out r01, out r02, out r10, out r11, out r12, out r20, out r21, out r22);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = r00 * s.x; m.m01 = r01 * s.y; m.m02 = r02 * s.z; m.m03 = pos.x;
			m.m10 = r10 * s.x; m.m11 = r11 * s.y; m.m12 = r12 * s.z; m.m13 = pos.y;
			m.m20 = r20 * s.x; m.m21 = r21 * s.y; m.m22 = r22 * s.z; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}
	}
}
