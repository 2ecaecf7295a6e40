/*
 * Routes every log call, whatever number or enum classifies it, through one formatter and one
 * writer. Each overload picks a Unity severity and an optional label. _Format builds the text and
 * tolerates a null or malformed format string. _Write adds the "[label] " prefix and sends the
 * result to Debug.LogError, LogWarning or Log. The class keeps no state beyond the public
 * DebugChannel field.
 */
using System;

namespace JCore
{
	/// <summary>
	/// The game's log. Every revision of the game calls it with its own level or channel type;
	/// each call ends in UnityEngine.Debug as a log, a warning or an error, after the channel's
	/// name. Numbered levels: below 0 an error, 0 a warning, 1 information, 2 and above debug.
	/// </summary>
	public class JLog
	{
		#region Channels
		public enum Channel
		{
			Debug,
			Info,
		}

		public enum ELogTag
		{
			MATCH,
		}

		public enum ELogColor
		{
			Yellow,
		}

		public enum JLogLevel
		{
			AlwaysMessage,
		}

		public enum EType
		{
			Error,
		}

		// Channel of the server connectors' traces
		public static Channel DebugChannel = Channel.Debug;
		#endregion

		#region Log
		/// <summary>
		/// JFileHelper and JThread pass -1 here, so their failures reach Debug.LogError, while
		/// JHttpService passes 0 and logs a warning.
		/// </summary>
		public static void Log(int level, string format, params object[] args)
		{
			if (level < 0)
			{
				_Write(UnityEngine.LogType.Error, null, _Format(format, args));
			}
			else if (level == 0)
			{
				_Write(UnityEngine.LogType.Warning, null, _Format(format, args));
			}
			else
			{
				_Write(UnityEngine.LogType.Log, null, _Format(format, args));
			}
		}

		public static void Log(Channel channel, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, channel.ToString(), _Format(format, args));
		}

		public static void Log(ELogTag tag, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, tag.ToString(), _Format(format, args));
		}

		public static void Log(ELogColor color, string format, params object[] args)
		{
			// Lower-casing the name gives a Unity rich-text tag: Yellow wraps the message as
			// "<color=yellow>...</color>". No label is added.
			_Write(UnityEngine.LogType.Log, null, "<color=" + color.ToString().ToLower() + ">" + _Format(format, args) + "</color>");
		}

		/// <summary>
		/// This nested JLogLevel writes no label, unlike the JCore.JLogLevel overload below, which
		/// prefixes the value's name.
		/// </summary>
		public static void Log(JLogLevel level, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, null, _Format(format, args));
		}

		public static void Log(EType type, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Error, null, _Format(format, args));
		}

		public static void Log(JCore.JLogLevel level, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, level.ToString(), _Format(format, args));
		}

		/// <summary>
		/// Only ERROR becomes an error; every other value is logged as a warning.
		/// </summary>
		public static void Log(ELoglevel level, string format, params object[] args)
		{
			switch (level)
			{
				case ELoglevel.ERROR:
					_Write(UnityEngine.LogType.Error, null, _Format(format, args));
					break;
				default:
					_Write(UnityEngine.LogType.Warning, null, _Format(format, args));
					break;
			}
		}

		/// <summary>
		/// Every value of this type is logged as an error.
		/// </summary>
		public static void Log(ELogLevel level, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Error, null, _Format(format, args));
		}

		public static void Log(ELogType type, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Error, null, _Format(format, args));
		}

		public static void Log(eLogType type, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Warning, null, _Format(format, args));
		}

		/// <summary>
		/// Only Error is an error; every other value is a plain log with no label.
		/// </summary>
		public static void Log(JLogSystem.ELogType type, string format, params object[] args)
		{
			switch (type)
			{
				case JLogSystem.ELogType.Error:
					_Write(UnityEngine.LogType.Error, null, _Format(format, args));
					break;
				default:
					_Write(UnityEngine.LogType.Log, null, _Format(format, args));
					break;
			}
		}

		public static void Log(JLogType type, string format, params object[] args)
		{
			switch (type)
			{
				// Unlike most overloads, the label is kept even for errors.
				case JLogType.JE_Error:
					_Write(UnityEngine.LogType.Error, type.ToString(), _Format(format, args));
					break;
				default:
					_Write(UnityEngine.LogType.Log, type.ToString(), _Format(format, args));
					break;
			}
		}

		public static void Log(ELogChannel channel, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, channel.ToString(), _Format(format, args));
		}

		public static void Log(EDebug channel, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, channel.ToString(), _Format(format, args));
		}

		public static void Log(EChannel channel, string format, params object[] args)
		{
			switch (channel)
			{
				// Error drops the label, while every other channel keeps its name as the prefix.
				case EChannel.Error:
					_Write(UnityEngine.LogType.Error, null, _Format(format, args));
					break;
				default:
					_Write(UnityEngine.LogType.Log, channel.ToString(), _Format(format, args));
					break;
			}
		}

		/// <summary>
		/// Inside namespace JCore, LogType names JCore.LogType, so Unity's type must be written in
		/// full everywhere in this class.
		/// </summary>
		public static void Log(LogType type, string format, params object[] args)
		{
			_Write(UnityEngine.LogType.Log, type.ToString(), _Format(format, args));
		}
		#endregion

		#region Internal
		private static string _Format(string format, object[] args)
		{
			// A null format gives an empty message, even when args are passed.
			if (format == null)
			{
				return string.Empty;
			}
			// Without args the text is returned as is, so braces in a concatenated message, such
			// as an exception text, never reach string.Format.
			if (args == null || args.Length == 0)
			{
				return format;
			}

			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				// A bad format still shows its arguments: "hp {0} {1}" with the single arg 5 gives
				// "hp {0} {1} 5".
				return format + " " + string.Join(", ", args);
			}
		}

		private static void _Write(UnityEngine.LogType type, string channel, string message)
		{
			// A null channel leaves the message bare; channel "MATCH" gives "[MATCH] message".
			string text = (channel != null) ? "[" + channel + "] " + message : message;
			switch (type)
			{
				case UnityEngine.LogType.Error:
					UnityEngine.Debug.LogError(text);
					break;
				case UnityEngine.LogType.Warning:
					UnityEngine.Debug.LogWarning(text);
					break;
				// LogType.Log and any other Unity type, such as Assert or Exception, go to
				// Debug.Log.
				default:
					UnityEngine.Debug.Log(text);
					break;
			}
		}
		#endregion
	}
}
