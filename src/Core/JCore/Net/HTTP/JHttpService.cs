using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace JCore.Net.HTTP
{
	/// <summary>
	/// The game's HTTP client. AddRequest sends a request at once, in the background; its answer
	/// waits in a queue until the owner's per-frame Update hands it to the request's callback on
	/// the main thread: (status code, body, custom data). A request that cannot reach its server
	/// (refused, unreachable, no answer in time, bad URL) answers 408 with an empty body.
	/// </summary>
	public class JHttpService
	{
		public enum HTTPRequestMethod
		{
			GET,
			POST,
		}

		public class HTTPRequestData
		{
			public string URL;
			public HTTPRequestMethod Method;
			public Dictionary<string, string> Data;
			public Action<int, string, object> Callback;
			public object CustomData;

			public HTTPRequestData(string url, HTTPRequestMethod method, Action<int, string, object> callback)
				: this(url, method, null, callback)
			{
			}

			public HTTPRequestData(string url, HTTPRequestMethod method, Dictionary<string, string> data, Action<int, string, object> callback)
			{
				URL = url;
				Method = method;
				Data = (data != null) ? data : new Dictionary<string, string>();
				Callback = callback;
				CustomData = null;
			}
		}

		// An answer waiting for the main thread
		private class HTTPResponse
		{
			public int ResponseCode;
			public string Response;
			public Action<int, string, object> Callback;
			public object CustomData;

			public HTTPResponse(Action<int, string, object> callback, object customData)
			{
				ResponseCode = STATUS_REQUEST_TIMEOUT;
				Response = string.Empty;
				Callback = callback;
				CustomData = customData;
			}
		}

		private const int STATUS_REQUEST_TIMEOUT = 408;
		private const int REQUEST_TIMEOUT_SECONDS = 30;

		private static object s_SingletonLock = new object();
		private static JHttpService s_Instance = null;

		private HttpClient m_Client;
		// For a server on this machine: never through the system's proxy
		private HttpClient m_LocalClient;
		private Queue<HTTPResponse> m_ResponseQueue = new Queue<HTTPResponse>();
		private int m_PendingCount;

		private JHttpService()
		{
			m_Client = new HttpClient();
			m_Client.Timeout = TimeSpan.FromSeconds(REQUEST_TIMEOUT_SECONDS);

			HttpClientHandler localHandler = new HttpClientHandler();
			localHandler.UseProxy = false;
			m_LocalClient = new HttpClient(localHandler);
			m_LocalClient.Timeout = TimeSpan.FromSeconds(REQUEST_TIMEOUT_SECONDS);
		}

		/// <summary>
		/// The requests sent whose answers Update has not handed to their callbacks yet.
		/// </summary>
		public int PendingCount
		{
			get { return m_PendingCount; }
		}

		public static JHttpService GetInstance()
		{
			if (s_Instance == null)
			{
				lock (s_SingletonLock)
				{
					if (s_Instance == null)
					{
						s_Instance = new JHttpService();
					}
				}
			}

			return s_Instance;
		}

		/// <summary>
		/// Sends the request in the background. The request's data is read now, so the caller may
		/// change and send the same HTTPRequestData again. Safe to call from any thread.
		/// </summary>
		public void AddRequest(HTTPRequestData request)
		{
			if (request == null)
			{
				return;
			}

			HTTPResponse response = new HTTPResponse(request.Callback, request.CustomData);
			System.Threading.Interlocked.Increment(ref m_PendingCount);
			HttpRequestMessage message = null;
			try
			{
				message = _BuildMessage(request);
			}
			catch (Exception e)
			{
				JLog.Log(0, "[JHttpService] Bad request " + request.URL + " : " + e.Message);
				_EnqueueResponse(response);
				return;
			}

			_Send(message, response);
		}

		/// <summary>
		/// Called once a frame on the main thread: hands the answers received since the last call
		/// to their callbacks.
		/// </summary>
		public void Update()
		{
			int count;
			lock (m_ResponseQueue)
			{
				count = m_ResponseQueue.Count;
			}

			for (int i = 0; i < count; ++i)
			{
				HTTPResponse response;
				lock (m_ResponseQueue)
				{
					response = m_ResponseQueue.Dequeue();
				}
				System.Threading.Interlocked.Decrement(ref m_PendingCount);

				if (response.Callback != null)
				{
					response.Callback(response.ResponseCode, response.Response, response.CustomData);
				}
			}
		}

		#region Internal
		private static HttpRequestMessage _BuildMessage(HTTPRequestData request)
		{
			if (request.Method == HTTPRequestMethod.GET)
			{
				string url = request.URL;
				if (request.Data.Count > 0)
				{
					url += (url.IndexOf('?') < 0 ? "?" : "&") + _EncodeForm(request.Data);
				}
				return new HttpRequestMessage(HttpMethod.Get, new Uri(url));
			}

			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, new Uri(request.URL));
			message.Content = new StringContent(_EncodeForm(request.Data), Encoding.UTF8, "application/x-www-form-urlencoded");
			return message;
		}

		private static string _EncodeForm(Dictionary<string, string> data)
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in data)
			{
				if (builder.Length > 0)
				{
					builder.Append('&');
				}
				builder.Append(Uri.EscapeDataString(pair.Key));
				builder.Append('=');
				builder.Append(Uri.EscapeDataString(pair.Value != null ? pair.Value : string.Empty));
			}
			return builder.ToString();
		}

		private async void _Send(HttpRequestMessage message, HTTPResponse response)
		{
			try
			{
				HttpClient client = message.RequestUri.IsLoopback ? m_LocalClient : m_Client;
				using (HttpResponseMessage result = await client.SendAsync(message).ConfigureAwait(false))
				{
					string body = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
					response.ResponseCode = (int)result.StatusCode;
					response.Response = (body != null) ? body : string.Empty;
				}
			}
			catch (Exception e)
			{
				// Refused, unreachable or no answer in time: the callers treat 408 as a time-out
				JLog.Log(0, "[JHttpService] No answer from " + message.RequestUri + " : " + e.Message);
				response.ResponseCode = STATUS_REQUEST_TIMEOUT;
				response.Response = string.Empty;
			}
			finally
			{
				message.Dispose();
			}

			_EnqueueResponse(response);
		}

		private void _EnqueueResponse(HTTPResponse response)
		{
			lock (m_ResponseQueue)
			{
				m_ResponseQueue.Enqueue(response);
			}
		}
		#endregion
	}
}
