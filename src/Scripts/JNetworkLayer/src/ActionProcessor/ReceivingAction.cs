using System;
using Lidgren.Network;
using MOBA;

namespace JNetworkLayer
{
	/// <summary>
	/// Starts at 1, so 0 has no name. JCount is 9.
	/// </summary>
	internal enum JActionDataType :int
	{
		JByte = 1,
		JShort = 2,
		JUShort = 3,
		JInt = 4,
		JUInt = 5,
		JLong = 6,
		JULong = 7,
		JString = 8, 
		JCount //Must be the last
	};

	/// <summary>
	/// None is 0. ChatInComing is set to 11 explicitly, so Count follows it as 12.
	/// </summary>
	public enum CommonMessageHeader : int
	{
		None = 0,
		ConnectionAccept = 1, // Any->Server :Info -
		Playerinfo = 2, // Server->All Player  LocalPlayerId|TeamId|PlayerCount|[Player Id| Room Id| Player Name|PowerLevel]
		SyncTeamInfo = 3, // Sync Player list info
		SyncInfo = 4, //Server->All Player sync other player info
		Ready = 5, // Client->Server : I am Ready => need Team Sync ok
		Start = 6, // Server->All Player : Start => after all is ready
		LoadingComplete = 7, // Client loading complete
		GameStart = 8, // Server->All Player : All player complete loading = > Go
		ChooseSide = 9, // Chose side request
		ChatOutgoing = 10, //Chat to another
		/// <summary>
		/// Aliases share values with earlier members. ChatIncoming may name ChatInComing before its
		/// declaration.
		/// </summary>
		RoomInfo = SyncInfo, TeamInfo = SyncTeamInfo, StartLoading = Start, EndDownload = Ready, FinishedLoading = LoadingComplete, ChatIncoming = ChatInComing,
		ChatInComing = 11, //Chat to another
		Count // Must be the end!
	}

	/// <summary>
	/// Action is 13. ActionConfirm aliases TurnInfo at 14, so TurnConfim is 15, TurnExecute 16,
	/// Count 17.
	/// </summary>
	public enum JLockStepMessageHeader : int
	{
		Action = CommonMessageHeader.Count + 1, // Action of Lockstep => Client send some action to server with .x ms
		TurnInfo, // Turn info
		ActionConfirm = TurnInfo,
		TurnConfim,
		TurnExecute,
		TurnExcute = TurnExecute,
		Count //Must be the last
	};
	/// <summary>
	/// Also starts at 13, so these values overlap the lockstep headers. Count is 22.
	/// </summary>
	public enum JFPSMessageHeader : int
	{
		Begin = CommonMessageHeader.Count + 1,
		SpawnObject,
		UnSpawnObject,
		RestoreObject,
		InputInfo,
		ClientInput = InputInfo,
		ObjectInfo,
		ChatTeam,
		ChatAll,
		TurnConfirm,
		Count, //Must be the last    
	}

	/// <summary>
	/// Starts at 1. JCount is 15.
	/// </summary>
	public enum JObjectStateDataType:int
	{
		JByte = 1,
		JSByte = 2,
		JShort = 3,
		JUShort = 4,
		JInt = 5,
		JUInt = 6,
		JLong = 7,
		JULong = 8,
		JString = 9, 
		JFloat = 10,
		JVector2 = 11,
		JVector3 = 12,
		JQuaternion = 13,
		JBool = 14,

			
		JCount //Must be the last
	}
}
