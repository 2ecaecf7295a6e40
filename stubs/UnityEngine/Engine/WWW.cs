// Stand-in for the Unity engine: WWW and WWWForm, plain holders of a request that is never sent (there is no network):
// the request is done at once with an error, and holds no text or bytes.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string m_Url;

		public WWW(string url)
		{
			m_Url = url;
		}

		public WWW(string url, byte[] postData) : this(url)
		{
		}

		public override bool keepWaiting
		{
			get { return false; }
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public string error
		{
			get { return "Cannot resolve destination host: there is no network in this player"; }
		}

		public string text
		{
			get { return string.Empty; }
		}

		public byte[] bytes
		{
			get { return new byte[0]; }
		}

		/// <summary>As in Unity when nothing was downloaded: a new small texture each time.</summary>
		public Texture2D texture
		{
			get { return new Texture2D(8, 8); }
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		/// <summary>Unity's escaping: spaces become "+", and all but letters, digits and -_.!*'() are %-escaped.</summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0)
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(b.ToString("x2"));
				}
			}
			return sb.ToString();
		}
	}
}
