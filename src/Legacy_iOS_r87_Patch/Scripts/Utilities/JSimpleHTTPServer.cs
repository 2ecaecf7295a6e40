using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using UnityEngine;

namespace JCore
{
	/// <summary>
	/// A small HTTP server on this machine: it listens on 127.0.0.1 (never another address) at the port it is given.
	/// A listener thread takes the requests; each one is handed to Process on the main thread, in the frame loop.
	/// </summary>
	public abstract class JSimpleHTTPServer
	{
		private const string HOST = "127.0.0.1";

		// Called by Process with the query of the requests it accepts.
		public Action<NameValueCollection> OnHttpRequest;

		private HttpListener m_Listener;
		private Thread m_ListenThread;
		private Queue<HttpListenerContext> m_Requests = new Queue<HttpListenerContext>();

		public JSimpleHTTPServer(int port)
		{
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://" + HOST + ":" + port + "/");
			try
			{
				m_Listener.Start();
			}
			catch (Exception e)
			{
				Debug.LogError("[JSimpleHTTPServer] Cannot listen on " + HOST + ":" + port + ": " + e.Message);
				return;
			}

			GameObject dispatcher = new GameObject("JSimpleHTTPServer:" + port);
			GameObject.DontDestroyOnLoad(dispatcher);
			dispatcher.AddComponent<Dispatcher>().Server = this;

			m_ListenThread = new Thread(Listen);
			m_ListenThread.IsBackground = true;
			m_ListenThread.Start();

			Debug.Log("[JSimpleHTTPServer] Listening on " + HOST + ":" + port);
		}

		public abstract void Process(HttpListenerContext context);

		private void Listen()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				lock (m_Requests)
				{
					m_Requests.Enqueue(context);
				}
			}
		}

		private void ProcessRequests()
		{
			while (true)
			{
				HttpListenerContext context;
				lock (m_Requests)
				{
					if (m_Requests.Count == 0)
					{
						return;
					}
					context = m_Requests.Dequeue();
				}

				try
				{
					Process(context);
				}
				catch (Exception e)
				{
					Debug.LogError("[JSimpleHTTPServer] " + context.Request.Url + ": " + e);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception closing)
					{
						// Process had already sent (and closed) the response.
						Debug.LogWarning("[JSimpleHTTPServer] " + closing.Message);
					}
				}
			}
		}

		// Hands the waiting requests to Process once a frame.
		private class Dispatcher : MonoBehaviour
		{
			public JSimpleHTTPServer Server;

			private void Update()
			{
				Server.ProcessRequests();
			}

			private void OnDestroy()
			{
				Server.m_Listener.Close();
			}
		}
	}
}
