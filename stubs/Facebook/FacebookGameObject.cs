// Stands in for the Facebook SDK for Unity: FacebookGameObject, the SDK's object in the scene through which its callbacks come.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// The SDK's object "UnityFacebookSDKPlugin", kept across scene loads: what FB posts is called back in its
	/// Update, on the frame loop. Posts and callbacks both happen on the frame loop's thread, as the game's
	/// calls into FB do.
	/// </summary>
	internal class FacebookGameObject : MonoBehaviour
	{
		private const string OBJECT_NAME = "UnityFacebookSDKPlugin";

		private static FacebookGameObject s_Instance;
		private static readonly List<Action> s_Pending = new List<Action>();

		/// <summary>
		/// Calls back on the next frame (the SDK's object is made when missing).
		/// </summary>
		public static void Post(Action callback)
		{
			s_Pending.Add(callback);

			if (s_Instance == null)
			{
				GameObject go = new GameObject(OBJECT_NAME);
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<FacebookGameObject>();
			}
		}

		void Update()
		{
			// A callback may post again: that one comes on the next frame
			Action[] callbacks = s_Pending.ToArray();
			s_Pending.Clear();

			for (int i = 0; i < callbacks.Length; i++)
			{
				callbacks[i]();
			}
		}
	}
}
