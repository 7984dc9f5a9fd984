// Engine stand-in: UnityEngine.UI.GraphicRaycaster. Keeps its settings and priorities; it reports no hits.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		[SerializeField]
		private bool m_IgnoreReversedGraphics = true;

		[SerializeField]
		private BlockingObjects m_BlockingObjects = BlockingObjects.None;

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_BlockingObjects; }
			set { m_BlockingObjects = value; }
		}

		private Canvas canvas
		{
			get
			{
				var canvases = GetComponents<Canvas>();
				return canvases.Length > 0 ? canvases[0] : null;
			}
		}

		/// <summary>An overlay canvas sorts by its sortingOrder; others by the base priority.</summary>
		public override int sortOrderPriority
		{
			get
			{
				Canvas c = canvas;
				if (c != null && c.renderMode == RenderMode.ScreenSpaceOverlay)
				{
					return c.sortingOrder;
				}
				return base.sortOrderPriority;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay
					|| (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
				{
					return null;
				}
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		/// <summary>Nothing is drawn, so there is nothing to hit.</summary>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}
	}
}
