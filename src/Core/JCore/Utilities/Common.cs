using UnityEngine;

namespace JCore.Utilities
{
	/// <summary>
	/// Shared scene objects of the JCore services.
	/// </summary>
	public static class Common
	{
		private const string ROOT_NODE_NAME = "JCore";

		private static GameObject s_RootNode = null;

		/// <summary>
		/// The root that holds the service singletons (JShop, JUserProfile, JRoomManager, ...):
		/// created on first use and kept across scene loads.
		/// </summary>
		public static GameObject GetRootNode()
		{
			if (s_RootNode == null)
			{
				s_RootNode = GameObject.Find(ROOT_NODE_NAME);
				if (s_RootNode == null)
				{
					s_RootNode = new GameObject(ROOT_NODE_NAME);
				}
				Object.DontDestroyOnLoad(s_RootNode);
			}
			return s_RootNode;
		}
	}
}
