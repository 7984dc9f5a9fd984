// Engine stand-in: UnityEngine.UI.Text. Keeps its string and font settings; preferred sizes are a plain estimate.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		private static readonly Regex s_RichTextTag = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		// The font settings are kept in the Text's own fields (Unity keeps them in a FontData), so that a copy made by
		// Instantiate has settings of its own. They start as FontData.defaultFontData.
		private Font m_Font;
		private int m_FontSize;
		private FontStyle m_FontStyle;
		private float m_LineSpacing;
		private bool m_RichText;
		private TextAnchor m_Alignment;
		private bool m_AlignByGeometry;
		private bool m_BestFit;
		private int m_MinSize;
		private int m_MaxSize;
		private HorizontalWrapMode m_HorizontalOverflow;
		private VerticalWrapMode m_VerticalOverflow;

		[SerializeField]
		protected string m_Text = string.Empty;

		public Text()
		{
			FontData defaults = FontData.defaultFontData;
			m_FontSize = defaults.fontSize;
			m_FontStyle = defaults.fontStyle;
			m_LineSpacing = defaults.lineSpacing;
			m_RichText = defaults.richText;
			m_Alignment = defaults.alignment;
			m_AlignByGeometry = defaults.alignByGeometry;
			m_BestFit = defaults.bestFit;
			m_MinSize = defaults.minSize;
			m_MaxSize = defaults.maxSize;
			m_HorizontalOverflow = defaults.horizontalOverflow;
			m_VerticalOverflow = defaults.verticalOverflow;
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text))
					{
						return;
					}
					m_Text = string.Empty;
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public Font font
		{
			get { return m_Font; }
			// Each setter here marks everything dirty even when the value is unchanged. Unity
			// instead returns early on an equal value, and its font setter also re-registers the
			// text for font texture rebuilds.
			set { m_Font = value; SetAllDirty(); }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetAllDirty(); }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; SetAllDirty(); }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; SetAllDirty(); }
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set { m_RichText = value; SetAllDirty(); }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; SetAllDirty(); }
		}

		public bool alignByGeometry
		{
			get { return m_AlignByGeometry; }
			set { m_AlignByGeometry = value; SetAllDirty(); }
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set { m_BestFit = value; SetAllDirty(); }
		}

		public int resizeTextMinSize
		{
			get { return m_MinSize; }
			set { m_MinSize = value; SetAllDirty(); }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set { m_MaxSize = value; SetAllDirty(); }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_HorizontalOverflow; }
			set { m_HorizontalOverflow = value; SetAllDirty(); }
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_VerticalOverflow; }
			set { m_VerticalOverflow = value; SetAllDirty(); }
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

		/// <summary>The widest line, unwrapped: half the font size per narrow character, the full size per wide one.</summary>
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in VisibleLines())
				{
					widest = Mathf.Max(widest, LineWidth(line));
				}
				return widest;
			}
		}

		public virtual float flexibleWidth
		{
			get { return -1f; }
		}

		public virtual float minHeight
		{
			get { return 0f; }
		}

		/// <summary>Line count times font size and line spacing; lines wrap at the rectangle's width when wrapping is on.</summary>
		public virtual float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(m_Text))
				{
					return 0f;
				}
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				bool wrap = horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f;
				int lines = 0;
				foreach (string line in VisibleLines())
				{
					lines += wrap ? Mathf.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
				}
				return lines * fontSize * lineSpacing;
			}
		}

		public virtual float flexibleHeight
		{
			get { return -1f; }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}

		private string[] VisibleLines()
		{
			string visible = m_Text ?? string.Empty;
			if (supportRichText)
			{
				visible = s_RichTextTag.Replace(visible, string.Empty);
			}
			return visible.Replace("\r\n", "\n").Split('\n');
		}

		private float LineWidth(string line)
		{
			float width = 0f;
			foreach (char c in line)
			{
				width += c < 0x2E80 ? fontSize * 0.5f : fontSize;
			}
			return width;
		}
	}
}
