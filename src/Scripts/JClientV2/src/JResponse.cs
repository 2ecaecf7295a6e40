using System;
using System.Collections.Generic;
using JCore.MiniJSON;

namespace JClientV2
{
	/// <summary>
	/// One answer of the game's server: the text "r" of a checked ticket, a JSON object
	/// { "e": error code (0 is success), "m": error message, "d": data, "st": server time in
	/// milliseconds since the Unix epoch }. Every key may be left out. The data is any JSON value;
	/// a string that holds JSON is decoded by DecodeDataAsDic and DecodeDataAsList as well.
	/// A text that is not such an object parses to an error response (ERROR_INVALID_RESPONSE).
	/// </summary>
	public class JResponse
	{
		private const int ERROR_INVALID_RESPONSE = -1;
		private const string ERROR_TEXT_KEY_PREFIX = "_err_txt";

		public int Error
		{
			get;
			private set;
		}

		public string ErrorMessage
		{
			get;
			private set;
		}

		public object Data
		{
			get;
			private set;
		}

		public long ServerTime
		{
			get;
			private set;
		}

		private JResponse()
		{
			Error = 0;
			ErrorMessage = string.Empty;
			Data = null;
			ServerTime = 0;
		}

		public static JResponse Parse(string data)
		{
			JResponse response = new JResponse();

			Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;
			if (json == null)
			{
				response.Error = ERROR_INVALID_RESPONSE;
				response.ErrorMessage = "Invalid response from the server";
				return response;
			}

			if (json.ContainsKey("e") && json["e"] != null)
			{
				response.Error = (int)_ToLong(json["e"], ERROR_INVALID_RESPONSE);
			}
			if (json.ContainsKey("m") && json["m"] != null)
			{
				response.ErrorMessage = json["m"].ToString();
			}
			if (json.ContainsKey("d"))
			{
				response.Data = json["d"];
			}
			if (json.ContainsKey("st") && json["st"] != null)
			{
				response.ServerTime = _ToLong(json["st"], 0);
			}

			return response;
		}

		public bool IsSuccess()
		{
			return Error == 0;
		}

		/// <summary>
		/// The data as a JSON object, or null when it is none.
		/// </summary>
		public Dictionary<string, object> DecodeDataAsDic()
		{
			return _DecodeData() as Dictionary<string, object>;
		}

		/// <summary>
		/// The data as a JSON array, or null when it is none.
		/// </summary>
		public List<object> DecodeDataAsList()
		{
			return _DecodeData() as List<object>;
		}

		/// <summary>
		/// The error in the player's language: the localization's text "_err_txt&lt;code&gt;" when
		/// there is one, otherwise the server's message.
		/// </summary>
		public string GetTranslatedErrorMessage()
		{
			string key = ERROR_TEXT_KEY_PREFIX + Error;
			string text = CLanguageManager.LoadKey(key);
			if (text != null && text != key)
			{
				return text;
			}

			if (string.IsNullOrEmpty(ErrorMessage) == false)
			{
				return ErrorMessage;
			}

			return "Error " + Error;
		}

		#region Internal
		private object _DecodeData()
		{
			string text = Data as string;
			if (text != null)
			{
				return Json.Deserialize(text);
			}

			return Data;
		}

		private static long _ToLong(object value, long defaultValue)
		{
			if (value is long)
			{
				return (long)value;
			}
			if (value is double)
			{
				return (long)(double)value;
			}

			long result;
			if (long.TryParse(value.ToString(), out result))
			{
				return result;
			}
			return defaultValue;
		}
		#endregion
	}
}
