// Engine stand-in: UnityEngine.UI.CanvasScaler. Handle() works out the scale factor and gives it to a root Canvas.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		public enum Unit
		{
			Centimeters,
			Millimeters,
			Inches,
			Points,
			Picas
		}

		[SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
		[SerializeField] protected float m_ScaleFactor = 1f;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[Range(0f, 1f)]
		[SerializeField] protected float m_MatchWidthOrHeight;
		[SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
		[SerializeField] protected float m_FallbackScreenDPI = 96f;
		[SerializeField] protected float m_DefaultSpriteDPI = 96f;
		[SerializeField] protected float m_DynamicPixelsPerUnit = 1f;

		private Canvas m_Canvas;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
		public Unit physicalUnit { get { return m_PhysicalUnit; } set { m_PhysicalUnit = value; } }
		public float fallbackScreenDPI { get { return m_FallbackScreenDPI; } set { m_FallbackScreenDPI = value; } }
		public float defaultSpriteDPI { get { return m_DefaultSpriteDPI; } set { m_DefaultSpriteDPI = Mathf.Max(1f, value); } }
		public float dynamicPixelsPerUnit { get { return m_DynamicPixelsPerUnit; } set { m_DynamicPixelsPerUnit = value; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			m_Canvas = GetComponent<Canvas>();
			Handle();
		}

		protected override void OnDisable()
		{
			SetScaleFactor(1f);
			SetReferencePixelsPerUnit(100f);
			base.OnDisable();
		}

		protected virtual void Update()
		{
			Handle();
		}

		protected virtual void Handle()
		{
			if (m_Canvas == null || !m_Canvas.isRootCanvas)
			{
				return;
			}
			if (m_Canvas.renderMode == RenderMode.WorldSpace)
			{
				HandleWorldCanvas();
				return;
			}
			switch (m_UiScaleMode)
			{
				case ScaleMode.ConstantPixelSize:
					HandleConstantPixelSize();
					break;
				case ScaleMode.ScaleWithScreenSize:
					HandleScaleWithScreenSize();
					break;
				case ScaleMode.ConstantPhysicalSize:
					HandleConstantPhysicalSize();
					break;
			}
		}

		protected virtual void HandleWorldCanvas()
		{
			SetScaleFactor(m_DynamicPixelsPerUnit);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		protected virtual void HandleConstantPixelSize()
		{
			SetScaleFactor(m_ScaleFactor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		/// <summary>Matches the screen to the reference resolution by width, height (log-blended), expand or shrink.</summary>
		protected virtual void HandleScaleWithScreenSize()
		{
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			float factor = 1f;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.MatchWidthOrHeight:
					float logWidth = MathF.Log(screenWidth / m_ReferenceResolution.x, 2f);
					float logHeight = MathF.Log(screenHeight / m_ReferenceResolution.y, 2f);
					float logAverage = logWidth + (logHeight - logWidth) * m_MatchWidthOrHeight;
					factor = MathF.Pow(2f, logAverage);
					break;
				case ScreenMatchMode.Expand:
					factor = Mathf.Min(screenWidth / m_ReferenceResolution.x, screenHeight / m_ReferenceResolution.y);
					break;
				case ScreenMatchMode.Shrink:
					factor = Mathf.Max(screenWidth / m_ReferenceResolution.x, screenHeight / m_ReferenceResolution.y);
					break;
			}
			SetScaleFactor(factor);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
		}

		/// <summary>The fallback DPI is used, not Screen.dpi.</summary>
		protected virtual void HandleConstantPhysicalSize()
		{
			// Unity uses this fallback only when Screen.dpi reports 0.
			float dpi = m_FallbackScreenDPI;
			float targetDPI = 1f;
			switch (m_PhysicalUnit)
			{
				case Unit.Centimeters: targetDPI = 2.54f; break;
				case Unit.Millimeters: targetDPI = 25.4f; break;
				case Unit.Inches: targetDPI = 1f; break;
				case Unit.Points: targetDPI = 72f; break;
				case Unit.Picas: targetDPI = 6f; break;
			}
			SetScaleFactor(dpi / targetDPI);
			SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDPI / m_DefaultSpriteDPI);
		}

		/// <summary>
		/// Unity's version skips the write when the value matches the last one set; both setters
		/// here write on every call.
		/// </summary>
		protected void SetScaleFactor(float scaleFactor)
		{
			if (m_Canvas == null)
			{
				return;
			}
			m_Canvas.scaleFactor = scaleFactor;
		}

		protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
		{
			if (m_Canvas == null)
			{
				return;
			}
			m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
		}
	}
}
