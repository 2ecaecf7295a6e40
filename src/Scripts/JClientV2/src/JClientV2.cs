/*
 * Client service request kinds, sign-in provider kinds, and the contract a social sign-in backend
 * implements. Login and registration both take a username, a password and extra data, and report
 * through a result callback. Update receives a time step together with a timeout value, and
 * IsReady reports readiness.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using EB;

namespace JClientV2 
{
	public enum JServerRequestTypeEnum
	{
		JServiceGetMylegion,
		JServiceChoiceController,
		JServiceGetLegionlist,
		JServiceGetGmControllers,
		JServiceGetLeaderboard,
		JServiceMatching,
		JServiceGetConfig,
		JServiceLogout,
		JServiceGetLegioninfo,
		JServiceAddconnection,
		JServiceAutologinKey,
		JServiceGetPartiallegionlist,
		JServiceGetattachment,
		JServiceGetMessage,
		JServiceSetEndpoint,
		JServiceGetTime,
		JServiceUpdateEvents,
		JServiceCredentialList,
		JServiceGetRoomlist,
		JServiceLinkCredential,
		JServiceFriends,
		JServiceRemoveconnection,
		JServicePostScore,
		JServiceSendOnlinepush,
		JServiceGetEvents,
		JServiceJoinLegion,
		JServiceGetTicket,
		JServiceCheckBlockChat,
		JServiceUpdateLegioninfo,
		JServiceGiftcode,
		JServiceCheckUpdate,
		JServiceSetProfile,
		JServiceAutologin,
		JServiceProfile,
		JServiceShop,
		JServiceUpdateDisplayname,
		JServiceSetMessageStatus,
		JServiceLeaveLegion,
		JServiceSendMessage,
		JServiceAuthenticate,
		JServiceDeletemessage,
		JServiceGetControllers,
		JServiceDeleteProfile,
		JServiceImportfriends,
		JServiceProfiles,
		JServiceUnlinkCredential,
		JServiceCreateLegion,
		JServiceGetLottery,
		JServiceEventLeaderboard,
		JServiceMpMatchingRequest,
		JServiceMpMatchingResult,
		JServiceCustomEndPoint,
		/// <summary>
		/// The request kinds above are numbered from 0, so the 52 entries give JServiceCount the
		/// value 52, which equals the number of request kinds.
		/// </summary>
		JServiceCount // Must be the end!
	}
	public enum SNSType
	{
		/// <summary>
		/// Anonymous is the zero value, so an unset SNSType reads as Anonymous.
		/// </summary>
		Anonymous,
		Email,
		Facebook,
		Google,
	}

	public interface JSNSAuthenticateInterface
	{
		void DoLogin (string username, string pass, Dictionary<string, string> ExtraData, JSNSAuthenticateCallback.ResultCallback Callback);
		void DoRegister (string username, string pass, Dictionary<string, string> ExtraData, JSNSAuthenticateCallback.ResultCallback Callback);
		void Update (float dt, float timeOut);
		bool IsReady ();
	}
}
