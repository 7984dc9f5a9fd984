// Engine stand-in: UnityEngine.Canvas and RenderMode. It keeps its settings; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		private int m_SortingOrder;
		private bool m_OverrideSorting;
		private string m_SortingLayerName = "Default";
		private int m_SortingLayerID;
		private Camera m_WorldCamera;
		private float m_PlaneDistance = 100f;
		private bool m_PixelPerfect;
		private float m_ScaleFactor = 1f;
		private float m_ReferencePixelsPerUnit = 100f;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		/// <summary>
		/// Stored apart from sortingLayerID here; in Unity both name one layer, so setting either
		/// changes the other.
		/// </summary>
		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = value; }
		}

		public Camera worldCamera
		{
			get { return m_WorldCamera; }
			set { m_WorldCamera = value; }
		}

		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; }
		}

		public bool pixelPerfect
		{
			get { return m_PixelPerfect; }
			set { m_PixelPerfect = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		/// <summary>True when no parent object holds an active, enabled Canvas.</summary>
		public bool isRootCanvas
		{
			get { return FindParentCanvas(transform.parent) == null; }
		}

		/// <summary>The topmost active, enabled Canvas at or above this one.</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				Canvas parent = FindParentCanvas(transform.parent);
				while (parent != null)
				{
					root = parent;
					parent = FindParentCanvas(parent.transform.parent);
				}
				return root;
			}
		}

		/// <summary>
		/// Empty here; Unity's runs pending canvas updates, such as layout rebuilds, at once.
		/// </summary>
		public static void ForceUpdateCanvases()
		{
		}

		private static Canvas FindParentCanvas(Transform start)
		{
			for (Transform t = start; t != null; t = t.parent)
			{
				foreach (var canvas in t.GetComponents<Canvas>())
				{
					if (canvas.isActiveAndEnabled)
					{
						return canvas;
					}
				}
			}
			return null;
		}
	}
}
