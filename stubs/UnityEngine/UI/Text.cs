// Part of the plain stand-in of the Unity engine: Text, a holder of a string and how it would be set.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		private string m_Text = string.Empty;

		[SerializeField]
		private Font m_Font;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private FontStyle m_FontStyle = FontStyle.Normal;

		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		[SerializeField]
		private float m_LineSpacing = 1f;

		[SerializeField]
		private bool m_RichText = true;

		[SerializeField]
		private bool m_BestFit;

		[SerializeField]
		private int m_MinSize = 10;

		[SerializeField]
		private int m_MaxSize = 40;

		[SerializeField]
		private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

		[SerializeField]
		private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

		public virtual string text
		{
			get { return m_Text; }
			// Setters in this stub only store the value; in Unity, changing the text or a font
			// setting also marks the graphic's vertices and layout for rebuild.
			set { m_Text = value ?? string.Empty; }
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

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set { m_RichText = value; }
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set { m_BestFit = value; }
		}

		public int resizeTextMinSize
		{
			get { return m_MinSize; }
			set { m_MinSize = value; }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set { m_MaxSize = value; }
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

		public override Texture mainTexture
		{
			get { return m_Font == null || m_Font.material == null ? null : m_Font.material.mainTexture; }
		}

		// A rough measure with no font: each character half the font size wide, each line the font size high.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n'))
				{
					longest = Mathf.Max(longest, line.Length);
				}
				return longest * m_FontSize * 0.5f;
			}
		}

		public float preferredHeight
		{
			get { return m_Text.Split('\n').Length * m_FontSize * m_LineSpacing; }
		}
	}
}
