// Engine stand-in: UnityEngine.UIVertex, one vertex of a UI mesh (no tangent: nothing in the tree uses one).
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector2 uv2;
		public Vector2 uv3;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero,
			uv2 = Vector2.zero,
			uv3 = Vector2.zero
		};
	}
}
