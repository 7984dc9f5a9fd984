// Engine stand-in: UnityEngine.UI.Text. Keeps its string and font settings; preferred sizes are a plain estimate.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		private static readonly Regex s_RichTextTag = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField]
		private FontData m_FontData = FontData.defaultFontData;

		[SerializeField]
		protected string m_Text = string.Empty;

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
			get { return m_FontData.font; }
			set { m_FontData.font = value; SetAllDirty(); }
		}

		public int fontSize
		{
			get { return m_FontData.fontSize; }
			set { m_FontData.fontSize = value; SetAllDirty(); }
		}

		public FontStyle fontStyle
		{
			get { return m_FontData.fontStyle; }
			set { m_FontData.fontStyle = value; SetAllDirty(); }
		}

		public float lineSpacing
		{
			get { return m_FontData.lineSpacing; }
			set { m_FontData.lineSpacing = value; SetAllDirty(); }
		}

		public bool supportRichText
		{
			get { return m_FontData.richText; }
			set { m_FontData.richText = value; SetAllDirty(); }
		}

		public TextAnchor alignment
		{
			get { return m_FontData.alignment; }
			set { m_FontData.alignment = value; SetAllDirty(); }
		}

		public bool alignByGeometry
		{
			get { return m_FontData.alignByGeometry; }
			set { m_FontData.alignByGeometry = value; SetAllDirty(); }
		}

		public bool resizeTextForBestFit
		{
			get { return m_FontData.bestFit; }
			set { m_FontData.bestFit = value; SetAllDirty(); }
		}

		public int resizeTextMinSize
		{
			get { return m_FontData.minSize; }
			set { m_FontData.minSize = value; SetAllDirty(); }
		}

		public int resizeTextMaxSize
		{
			get { return m_FontData.maxSize; }
			set { m_FontData.maxSize = value; SetAllDirty(); }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_FontData.horizontalOverflow; }
			set { m_FontData.horizontalOverflow = value; SetAllDirty(); }
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_FontData.verticalOverflow; }
			set { m_FontData.verticalOverflow = value; SetAllDirty(); }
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
