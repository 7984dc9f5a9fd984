// Engine stand-in: UnityEngine.UI.FontData, the font settings a Text keeps.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public class FontData
	{
		private Font m_Font;
		private int m_FontSize;
		private FontStyle m_FontStyle;
		private bool m_BestFit;
		private int m_MinSize;
		private int m_MaxSize;
		private TextAnchor m_Alignment;
		private bool m_AlignByGeometry;
		private bool m_RichText;
		private HorizontalWrapMode m_HorizontalOverflow;
		private VerticalWrapMode m_VerticalOverflow;
		private float m_LineSpacing;

		/// <summary>A new FontData with Unity's defaults on every call.</summary>
		public static FontData defaultFontData
		{
			get
			{
				return new FontData
				{
					m_FontSize = 14,
					m_LineSpacing = 1f,
					m_FontStyle = FontStyle.Normal,
					m_BestFit = false,
					m_MinSize = 10,
					m_MaxSize = 40,
					m_Alignment = TextAnchor.UpperLeft,
					m_HorizontalOverflow = HorizontalWrapMode.Wrap,
					m_VerticalOverflow = VerticalWrapMode.Truncate,
					m_RichText = true,
					m_AlignByGeometry = false
				};
			}
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public bool bestFit
		{
			get { return m_BestFit; }
			set { m_BestFit = value; }
		}

		public int minSize
		{
			get { return m_MinSize; }
			set { m_MinSize = value; }
		}

		public int maxSize
		{
			get { return m_MaxSize; }
			set { m_MaxSize = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public bool alignByGeometry
		{
			get { return m_AlignByGeometry; }
			set { m_AlignByGeometry = value; }
		}

		public bool richText
		{
			get { return m_RichText; }
			set { m_RichText = value; }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_HorizontalOverflow; }
			set { m_HorizontalOverflow = value; }
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_VerticalOverflow; }
			set { m_VerticalOverflow = value; }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}
	}
}
