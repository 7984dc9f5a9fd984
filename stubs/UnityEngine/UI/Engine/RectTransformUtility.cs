// Engine stand-in: UnityEngine.RectTransformUtility, screen/rectangle conversions as plain math.
namespace UnityEngine
{
	public sealed class RectTransformUtility
	{
		private RectTransformUtility()
		{
		}

		/// <summary>A ray from the camera through the screen point; with no camera (overlay) a ray straight into the screen.</summary>
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null)
			{
				return cam.ScreenPointToRay(screenPos);
			}
			Vector3 pos = screenPos;
			pos.z -= 100f;
			return new Ray(pos, Vector3.forward);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			return cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>Where the screen point's ray meets the rectangle's plane; false when it runs parallel to it.</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denominator = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denominator) < 1e-6f)
			{
				return false;
			}
			float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
			worldPoint = ray.origin + ray.direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
			{
				localPoint = rect.InverseTransformPoint(worldPoint);
				return true;
			}
			return false;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 localPoint;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint))
			{
				return false;
			}
			return rect.rect.Contains(localPoint);
		}
	}
}
