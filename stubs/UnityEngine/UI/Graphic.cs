// Engine stand-in: UnityEngine.UI.Graphic and MaskableGraphic. Colour and mesh hooks are kept; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		protected Material m_Material;

		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private bool m_RaycastTarget = true;

		[System.NonSerialized]
		private CanvasRenderer m_CanvasRenderer;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
				{
					return;
				}
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The nearest active, enabled Canvas at or above this object.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					foreach (var c in t.GetComponents<Canvas>())
					{
						if (c.isActiveAndEnabled)
						{
							return c;
						}
					}
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null)
					{
						m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
					}
				}
				return m_CanvasRenderer;
			}
		}

		public virtual Material material
		{
			// Gives null when no material is set; Unity's getter falls back to defaultMaterial.
			get { return m_Material; }
			set { m_Material = value; }
		}

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return Texture2D.whiteTexture; }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// Empty, as are the two below, so nothing is rebuilt; in Unity they queue a layout, mesh
		/// or material rebuild for the next canvas update.
		/// </summary>
		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		/// <summary>Fills vh with one quad over the rectangle, in the graphic's colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.x, r.y), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.x, r.y + r.height), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.x + r.width, r.y), color32, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		public virtual void SetNativeSize()
		{
		}

		public Rect GetPixelAdjustedRect()
		{
			RectTransform rt = rectTransform;
			// Always the plain rect here; Unity snaps it to whole pixels when the canvas is
			// pixel-perfect and not in world space.
			return rt != null ? rt.rect : new Rect();
		}

		/// <summary>Cross-fades finish at once: the CanvasRenderer takes the target colour straight away.</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			if (!useRGB && !useAlpha)
			{
				return;
			}
			Color result = canvasRenderer.GetColor();
			if (useRGB)
			{
				result.r = targetColor.r;
				result.g = targetColor.g;
				result.b = targetColor.b;
			}
			if (useAlpha)
			{
				result.a = targetColor.a;
			}
			canvasRenderer.SetColor(result);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField]
		private bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}
}
