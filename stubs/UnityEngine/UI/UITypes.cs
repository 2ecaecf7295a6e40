// Part of the plain stand-in of the Unity engine: the UnityEngine types that the UI's text and layout use.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}

	[Serializable]
	public class RectOffset
	{
		[SerializeField]
		private int m_Left;

		[SerializeField]
		private int m_Right;

		[SerializeField]
		private int m_Top;

		[SerializeField]
		private int m_Bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			m_Left = left;
			m_Right = right;
			m_Top = top;
			m_Bottom = bottom;
		}

		public int left
		{
			get { return m_Left; }
			set { m_Left = value; }
		}

		public int right
		{
			get { return m_Right; }
			set { m_Right = value; }
		}

		public int top
		{
			get { return m_Top; }
			set { m_Top = value; }
		}

		public int bottom
		{
			get { return m_Bottom; }
			set { m_Bottom = value; }
		}

		public int horizontal
		{
			get { return m_Left + m_Right; }
		}

		public int vertical
		{
			get { return m_Top + m_Bottom; }
		}

		/// <summary>
		/// This text differs from Unity's RectOffset.ToString, which writes "RectOffset (l:… r:…
		/// t:… b:…)".
		/// </summary>
		public override string ToString()
		{
			return "RectOffset (left " + m_Left + ", right " + m_Right + ", top " + m_Top + ", bottom " + m_Bottom + ")";
		}
	}
}
