// Engine stand-in: UnityEngine.UI.Image. Keeps its sprite, type and fill settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField]
		private Sprite m_Sprite;

		private Sprite m_OverrideSprite;

		[SerializeField]
		private Type m_Type = Type.Simple;

		[SerializeField]
		private bool m_PreserveAspect;

		[SerializeField]
		private bool m_FillCenter = true;

		[SerializeField]
		private FillMethod m_FillMethod = FillMethod.Radial360;

		[SerializeField]
		private float m_FillAmount = 1f;

		[SerializeField]
		private bool m_FillClockwise = true;

		[SerializeField]
		private int m_FillOrigin;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
				{
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		/// <summary>Shown instead of sprite while set; reading it gives the sprite actually shown.</summary>
		public Sprite overrideSprite
		{
			get { return activeSprite; }
			set
			{
				if (m_OverrideSprite == value)
				{
					return;
				}
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		private Sprite activeSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; SetVerticesDirty(); }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; SetVerticesDirty(); }
		}

		public bool fillCenter
		{
			get { return m_FillCenter; }
			set { m_FillCenter = value; SetVerticesDirty(); }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			// Resets fillOrigin even when the method is unchanged; Unity resets it only when the
			// value differs.
			set { m_FillMethod = value; m_FillOrigin = 0; SetVerticesDirty(); }
		}

		/// <summary>Clamped to 0..1, as in Unity.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; SetVerticesDirty(); }
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; SetVerticesDirty(); }
		}

		/// <summary>The shown sprite's texture, or the white texture when there is no sprite.</summary>
		public override Texture mainTexture
		{
			get
			{
				Sprite shown = activeSprite;
				if (shown == null)
				{
					// With no sprite, Unity first returns the material's mainTexture when there is
					// a material that has one, and only then falls back to white.
					return base.mainTexture;
				}
				return shown.texture;
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				float spritePixelsPerUnit = 100f;
				if (activeSprite != null)
				{
					spritePixelsPerUnit = activeSprite.pixelsPerUnit;
				}
				float referencePixelsPerUnit = 100f;
				Canvas c = canvas;
				if (c != null)
				{
					referencePixelsPerUnit = c.referencePixelsPerUnit;
				}
				return spritePixelsPerUnit / referencePixelsPerUnit;
			}
		}

		/// <summary>Sizes the rectangle to the shown sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			Sprite shown = activeSprite;
			RectTransform rt = rectTransform;
			if (shown == null || rt == null)
			{
				return;
			}
			float w = shown.rect.width / pixelsPerUnit;
			float h = shown.rect.height / pixelsPerUnit;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(w, h);
			SetAllDirty();
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth
		{
			get { return 0f; }
		}

		public virtual float preferredWidth
		{
			// This and preferredHeight use the full sprite rect for every type; for Sliced and
			// Tiled, Unity uses the sprite's minimum size from its borders instead.
			get { return activeSprite == null ? 0f : activeSprite.rect.width / pixelsPerUnit; }
		}

		public virtual float flexibleWidth
		{
			get { return -1f; }
		}

		public virtual float minHeight
		{
			get { return 0f; }
		}

		public virtual float preferredHeight
		{
			get { return activeSprite == null ? 0f : activeSprite.rect.height / pixelsPerUnit; }
		}

		public virtual float flexibleHeight
		{
			get { return -1f; }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}
	}
}
