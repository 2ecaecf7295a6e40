// Part of the plain stand-in of the Unity engine: Text, the UI's label, whose preferred size is estimated as no glyphs are laid out.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		private const float kCharacterWidth = 0.55f;

		private const float kWideCharacterWidth = 1f;

		private const float kLineHeight = 1.15f;

		private static readonly Regex s_RichTextTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?[^>]*>", RegexOptions.IgnoreCase);

		[SerializeField]
		private Font m_Font;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private FontStyle m_FontStyle = FontStyle.Normal;

		[SerializeField]
		private bool m_BestFit;

		[SerializeField]
		private int m_MinSize = 10;

		[SerializeField]
		private int m_MaxSize = 40;

		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		[SerializeField]
		private bool m_AlignByGeometry;

		[SerializeField]
		private bool m_RichText = true;

		[SerializeField]
		private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

		[SerializeField]
		private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

		[SerializeField]
		private float m_LineSpacing = 1f;

		[SerializeField]
		protected string m_Text = string.Empty;

		protected Text()
		{
		}

		public Font font
		{
			get { return m_Font; }
			set
			{
				if (m_Font == value)
				{
					return;
				}
				m_Font = value;
				SetAllDirty();
			}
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
					SetLayoutDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set
			{
				if (m_RichText == value)
				{
					return;
				}
				m_RichText = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set
			{
				m_BestFit = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int resizeTextMinSize
		{
			get { return m_MinSize; }
			set
			{
				m_MinSize = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set
			{
				m_MaxSize = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set
			{
				m_Alignment = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public bool alignByGeometry
		{
			get { return m_AlignByGeometry; }
			set
			{
				m_AlignByGeometry = value;
				SetVerticesDirty();
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set
			{
				if (m_FontSize == value)
				{
					return;
				}
				m_FontSize = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_HorizontalOverflow; }
			set
			{
				m_HorizontalOverflow = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_VerticalOverflow; }
			set
			{
				m_VerticalOverflow = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set
			{
				m_LineSpacing = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set
			{
				m_FontStyle = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				Canvas localCanvas = canvas;
				return localCanvas == null ? 1f : localCanvas.scaleFactor;
			}
		}

		public override Texture mainTexture
		{
			get
			{
				if (m_Font != null && m_Font.material != null && m_Font.material.mainTexture != null)
				{
					return m_Font.material.mainTexture;
				}
				return m_Material != null ? m_Material.mainTexture : base.mainTexture;
			}
		}

		// The text as it would show: without its rich-text tags when those are interpreted.
		private string visibleText
		{
			get { return m_RichText ? s_RichTextTags.Replace(m_Text, string.Empty) : m_Text; }
		}

		private static float LineWidth(string line, int size)
		{
			float width = 0f;
			foreach (char c in line)
			{
				width += (c >= '\u2E80' ? kWideCharacterWidth : kCharacterWidth) * size;
			}
			return width;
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
			get
			{
				float width = 0f;
				foreach (string line in visibleText.Split('\n'))
				{
					width = Mathf.Max(width, LineWidth(line, m_FontSize));
				}
				return width;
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

		// The lines, wrapped to the current width when the text wraps, times the line height.
		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform == null ? 0f : rectTransform.rect.width;
				int lines = 0;
				foreach (string line in visibleText.Split('\n'))
				{
					float lineWidth = LineWidth(line, m_FontSize);
					if (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && lineWidth > width)
					{
						lines += Mathf.CeilToInt(lineWidth / width);
					}
					else
					{
						lines++;
					}
				}
				return lines * m_FontSize * kLineHeight * m_LineSpacing;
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
	}
}
