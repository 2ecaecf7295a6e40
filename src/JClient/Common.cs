using UnityEngine;

namespace JClientV2
{
	/// <summary>
	/// The client's name for JCore.Utilities.Common (JRoomManager and JServerConnector use it
	/// from this namespace).
	/// </summary>
	public static class Common
	{
		public static GameObject GetRootNode()
		{
			return JCore.Utilities.Common.GetRootNode();
		}
	}
}
