/*
 * Moves a distant background layer with the camera at a fraction of the camera's movement, giving
 * parallax. Awake stores the placed position, and Start and LateUpdate recompute the layer's
 * position from the orthographic camera rectangle. For packing checks, it estimates the area the
 * layer can cover while the camera sweeps a target rectangle, then tests that area against the
 * pack rectangle.
 */
using UnityEngine;

namespace Contra
{
	public class DistantBackground : Decoration
	{
		/// <summary>
		/// When set, the layer's x is pinned to the camera centre instead of following with
		/// parallax.
		/// </summary>
		public bool fixX;

		public bool fixY;

		/// <summary>
		/// Fraction of the camera rectangle's lower-left corner added to the placed position; at 0
		/// the layer stays where it was placed.
		/// </summary>
		public float floatX = 0.5f;

		public float floatY = 0.5f;

		private Vector3 m_originalPosition = Vector3.zero;

		public DistantBackground()
		{
		}

		/// <summary>
		/// Places the view at the target's left, right, top and bottom edges and shifts copies of
		/// the layer bounds by the position computed for each placement. It then joins the leftmost
		/// min x, rightmost max x, lowest min y and highest max y into one rectangle.
		/// </summary>
		public Rect GetUnitGraphics2DBoundsDistant(Rect targetRect, Rect viewRect)
		{
			Rect rect = GetUnitGraphics2DBounds(false);
			Vector2 size = new Vector2(viewRect.width / 2f, viewRect.height / 2f);
			viewRect.center = new Vector2(targetRect.min.x + size.x, viewRect.center.y);
			Vector3 distantPosition = GetDistantPosition(viewRect, base.transform.position);
			viewRect.center = new Vector2(targetRect.max.x - size.x, viewRect.center.y);
			Vector3 distantPosition2 = GetDistantPosition(viewRect, base.transform.position);
			viewRect.center = new Vector2(viewRect.center.x, targetRect.max.y - size.y);
			Vector3 distantPosition3 = GetDistantPosition(viewRect, base.transform.position);
			viewRect.center = new Vector2(viewRect.center.x, targetRect.min.y + size.y);
			Vector3 distantPosition4 = GetDistantPosition(viewRect, base.transform.position);
			Rect result = rect;
			result.x += distantPosition.x;
			Rect result2 = rect;
			result2.x += distantPosition2.x;
			Rect result3 = rect;
			result3.y += distantPosition3.y;
			Rect result4 = rect;
			result4.y += distantPosition4.y;
			Rect result5 = default(Rect);
			result5.min = new Vector2(result.min.x, result4.min.y);
			result5.max = new Vector2(result2.max.x, result3.max.y);
			return result5;
		}

		public override bool IsCheckGraphicsBoundsForPack()
		{
			return true;
		}

		public override bool CheckGraphicsBoundsForPack(Rect packRect, Rect cameraRect)
		{
			Rect target = GetUnitGraphics2DBoundsDistant(packRect, cameraRect);
			return IsCollide(target, packRect);
		}

		protected override void Awake()
		{
			// Stored as the base for all later offsets, since UpdatePosition overwrites
			// transform.position.
			m_originalPosition = base.transform.position;
			base.Awake();
		}

		protected void Start()
		{
			UpdatePosition();
		}

		protected void LateUpdate()
		{
			// LateUpdate runs after every Update of the frame, so camera moves made in Update are
			// included.
			UpdatePosition();
		}

		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			if (type == ContraType.UNIT_TYPE.NONE)
			{
				type = ContraType.UNIT_TYPE.BACKGROUND;
			}
			base.Construct(type);
		}

		private void UpdatePosition()
		{
			Camera gameCamera = GetGameCamera();
			if (gameCamera == null)
			{
				return;
			}
			Rect cameraRect = GetCameraRect(gameCamera);
			base.transform.position = GetDistantPosition(cameraRect, m_originalPosition);
		}

		private Vector3 GetDistantPosition(Rect rect, Vector3 originalPosition)
		{
			Vector2 center = rect.center;
			Vector3 b = new Vector3(rect.width / 2f, rect.height / 2f, 0f);
			// a is the camera rectangle's lower-left corner. A camera centred at (10, 5) with size
			// 8×4 gives a = (6, 3), and floatX 0.5 then shifts the layer by 3 in x.
			Vector3 a = new Vector3(center.x, center.y, 0f) - b;
			Vector3 result = originalPosition + new Vector3(a.x * floatX, a.y * floatY, 0f);
			if (fixX)
			{
				result.x = center.x;
			}
			if (fixY)
			{
				result.y = center.y;
			}
			return result;
		}

		private Camera GetGameCamera()
		{
			ContraGameEngine contraGameEngine = ContraGameEngine.GetInstance();
			if (contraGameEngine == null)
			{
				return null;
			}
			return contraGameEngine.GetGameCamera();
		}

		private Rect GetCameraRect(Camera camera)
		{
			Vector3 position = camera.transform.position;
			float x = position.x;
			float y = position.y;
			float orthographicSize = camera.orthographicSize;
			float num = orthographicSize * camera.aspect;
			// Half height is orthographicSize and half width is that times aspect, so size 5 at
			// aspect 2 gives a 20×10 rectangle centred on the camera.
			return new Rect(x - num, y - orthographicSize, num * 2f, orthographicSize * 2f);
		}

		private void DrawRect(Rect rect, Color color)
		{
			Vector3 vector = new Vector3(rect.x, rect.y + rect.height, 0f);
			Vector3 vector2 = new Vector3(rect.x + rect.width, rect.y + rect.height, 0f);
			Vector3 vector3 = new Vector3(rect.x, rect.y, 0f);
			Vector3 vector4 = new Vector3(rect.x + rect.width, rect.y, 0f);
			Gizmos.color = color;
			Gizmos.DrawLine(vector, vector2);
			Gizmos.DrawLine(vector, vector3);
			Gizmos.DrawLine(vector2, vector4);
			Gizmos.DrawLine(vector3, vector4);
		}

		private static bool IsCollide(Rect a, Rect b)
		{
			// The comparisons are strict, so rectangles that only share an edge do not count as
			// colliding.
			if (a.min.x < b.max.x && a.min.y < b.max.y && b.min.x < a.max.x)
			{
				return b.min.y < a.max.y;
			}
			return false;
		}
	}
}
