using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JCore
{
	/// <summary>
	/// Text helpers of the UI and the game servers.
	/// </summary>
	public static class JTextHelper
	{
		/// <summary>
		/// Shared builder for the main thread: callers clear it (Length = 0) before use.
		/// </summary>
		public static StringBuilder sb = new StringBuilder();

		#region Macros
		/// <summary>
		/// Replaces each {key} of the text with the value of that key (skill and item descriptions:
		/// "Deals {damage} damage"). Unknown keys stay as they are.
		/// </summary>
		public static string ExpandStringMacro(string text, Dictionary<string, object> macros)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			if (macros == null || macros.Count == 0)
			{
				return text;
			}

			StringBuilder result = new StringBuilder(text.Length);
			int index = 0;
			while (index < text.Length)
			{
				int begin = text.IndexOf('{', index);
				if (begin < 0)
				{
					break;
				}
				int end = text.IndexOf('}', begin + 1);
				if (end < 0)
				{
					break;
				}

				result.Append(text, index, begin - index);
				string key = text.Substring(begin + 1, end - begin - 1);
				object value;
				if (macros.TryGetValue(key, out value) && value != null)
				{
					result.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				}
				else
				{
					result.Append(text, begin, end - begin + 1);
				}
				index = end + 1;
			}
			result.Append(text, index, text.Length - index);
			return result.ToString();
		}
		#endregion

		#region Format
		/// <summary>
		/// Remaining time for a label. Short format: "mm:ss", or "hh:mm:ss" from one hour on
		/// (the hours counted in full). Long format: "hh:mm:ss", or "Nd hh:mm:ss" from one day on.
		/// A negative time shows as zero.
		/// </summary>
		public static string FormatDisplayTime(TimeSpan time, bool isShortFormat)
		{
			if (time.Ticks < 0)
			{
				time = TimeSpan.Zero;
			}

			if (isShortFormat)
			{
				int hours = (int)time.TotalHours;
				if (hours > 0)
				{
					return string.Format("{0:00}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);
				}
				return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
			}

			if (time.Days > 0)
			{
				return string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
			}
			return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}

		/// <summary>
		/// Cuts a text to at most maxLength characters, ending in "..." when it is cut.
		/// </summary>
		public static string FormatMaxLength(string text, int maxLength)
		{
			if (text == null)
			{
				return string.Empty;
			}
			if (text.Length <= maxLength)
			{
				return text;
			}
			if (maxLength <= 3)
			{
				return text.Substring(0, Math.Max(maxLength, 0));
			}
			return text.Substring(0, maxLength - 3) + "...";
		}

		public static string JoinString(string[] values, char separator)
		{
			if (values == null)
			{
				return string.Empty;
			}
			return string.Join(separator.ToString(), values);
		}
		#endregion

		#region Credential
		/// <summary>
		/// Splits a credential "type:name" (as JServerConnector builds it) into its type and name.
		/// Without a type, the whole credential is the name.
		/// </summary>
		public static void SplitCredential(string credential, out string type, out string name)
		{
			if (string.IsNullOrEmpty(credential))
			{
				type = string.Empty;
				name = string.Empty;
				return;
			}

			int separator = credential.IndexOf(':');
			if (separator < 0)
			{
				type = string.Empty;
				name = credential;
				return;
			}
			type = credential.Substring(0, separator);
			name = credential.Substring(separator + 1);
		}
		#endregion

		#region Search
		/// <summary>
		/// Index of the value in a list sorted in ordinal order, or -1.
		/// </summary>
		public static int Binarysearch(List<string> sortedList, string value)
		{
			if (sortedList == null || value == null)
			{
				return -1;
			}

			int left = 0;
			int right = sortedList.Count - 1;
			while (left <= right)
			{
				int middle = left + (right - left) / 2;
				int compare = string.CompareOrdinal(sortedList[middle], value);
				if (compare == 0)
				{
					return middle;
				}
				if (compare < 0)
				{
					left = middle + 1;
				}
				else
				{
					right = middle - 1;
				}
			}
			return -1;
		}
		#endregion
	}
}
