using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The guild jobs as a player plays them from the Player, on the profile of a player past the
	// tutorial; the guild's other players play through the server stand-in's own requests.
	public class GuildJobsTests : PlayerJobTest
	{
		private const string GUILDS = "Canvas/GuildsPanel/Scroll/Grid/";
		private const string LOBBY = "Canvas/GuildPanel/TabLobby/";
		private const string APPROVAL = "Canvas/GuildPanel/TabApproval/Scroll/Grid/";
		private const string DETAIL = POPUP + "PopupGuildMemberDetail/BG/";
		private const string SETTING = "Canvas/GuildPanel/TabSetting/Info/";
		private const string MISSION = "Canvas/GuildPanel/TabMission/Current/Bot/";
		private const string DONATE = POPUP + "PopupGuildDonate/Board/";
		private const string PACKS = POPUP + "PopupGuildWishAndReply/Panel/";
		private const string REWARD = POPUP + "PopupReward/Board/";
		private const string HISTORY = "Canvas/GuildPanel/TabHistory/Scroll/Grid/";

		// Another player's guild action, sent as JGuildManager sends it after that player's login: the answer's "guild" (the
		// player's guild, or the guilds searched) or another field of the answer's profile, or null when the answer carries
		// none or refuses the action
		private JsonNode Act(string userName, string action, string args, string field = "guild")
		{
			// A null answer from base.Act gives null here, not an exception.
			return base.Act(userName, action, args)?[field];
		}

		// The path of the member row of the lobby that shows the name
		private static string Row(string screen, string name)
		{
			// Each screen line is a path, two spaces and a value. The row is the path cut before
			// "/Name". Null when no row shows the name, as a kicked member's row does not.
			foreach (string line in screen.Split('\n'))
			{
				// The quotes around the name keep "bo" from matching a row for "bob".
				if (line.StartsWith(LOBBY + "Scroll/Grid/GuildMember", StringComparison.Ordinal) && line.EndsWith("/Name  text \"" + name + "\"", StringComparison.Ordinal))
				{
					return line.Substring(0, line.IndexOf("/Name  text ", StringComparison.Ordinal));
				}
			}
			return null;
		}

		// An empty search is refused; Search lists the guilds whose name holds the text, Refresh the suggestions; a guild
		// that needs approval keeps the request, an open one takes the player and GuildPanel opens on it
		[Fact]
		public void GuildsAreSearchedAndJoined()
		{
			Act("bob", "guild_create", "{\"guildName\":\"Dragons\"}");
			Act("carol", "guild_create", "{\"guildName\":\"Knights\"}");
			// Knights needs approval and account level 5, so joining it only leaves a request.
			Act("carol", "guild_change_setting", "{\"limitLV\":5,\"isApprove\":true}");
			LoginAs("alice");
			Click("Guild");
			Click("Top/Search");
			// The search box is still empty here.
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Please enter a guild name."), Screen());
			Click("Dialog0Button/Dim");

			Type("Top/SearchBox", "dra");
			Click("Top/Search");
			string screen = Screen();
			// The lower-case text still finds Dragons.
			Assert.Contains(TextLine(GUILDS + "GuildItem/Name", "Dragons"), screen);
			Assert.DoesNotContain("Knights", screen);
			Click("Top/Refresh");
			screen = Screen();
			// Once more than one GuildItem is listed, each one is numbered with "#n" in list
			// order.
			Assert.Contains(TextLine(GUILDS + "GuildItem#1/Name", "Dragons"), screen);
			Assert.Contains(TextLine(GUILDS + "GuildItem#2/Name", "Knights"), screen);
			Assert.Contains(TextLine(GUILDS + "GuildItem#2/RequiredLevel", "Requires account level 5"), screen);

			Click("GuildItem#2/Apply");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Request Sent"), Screen());
			Click("Dialog1Button/Button_1");
			// The request is kept under the player's account id in the guild's pending list.
			Assert.Equal(JAccount.Instance.AccountID, Act("carol", "guild_get", "{}")["m_PendingList"][0]["jid"].ToString());

			// Dragons is open, so the player joins it at once.
			Click("GuildItem#1/Apply");
			screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Name", "Dragons"), screen);
			Assert.Contains(TextLine(LOBBY + "Info/Member", "Members: 2/20"), screen);
			Assert.Contains(TextLine(Row(screen, "bob") + "/Role", "Leader"), screen);
			Assert.Contains(TextLine(Row(screen, "alice") + "/Role", "Junior"), screen);
			JsonNode kept = Act("bob", "guild_get", "{}");
			Assert.Equal(JAccount.Instance.AccountID, kept["m_MemberList"][1]["jid"].ToString());
			// The server stores the role in lower case; "Junior" is only the lobby's label.
			Assert.Equal("junior", kept["m_MemberList"][1]["role"].ToString());
			// Joining Dragons also drops the request still pending at Knights.
			Assert.Empty((JsonArray)Act("carol", "guild_get", "{}")["m_PendingList"]);
			AssertClean();
		}

		// The popup's guild takes its creator's name: refused while another guild has it, created at its price once
		// the name is free, with the creator its leader
		[Fact]
		public void CreatePopupMakesAGuildOnlyWithAFreeName()
		{
			// This guild takes the name erin's own guild would take, so erin's creation is
			// refused.
			Act("gina", "guild_create", "{\"guildName\":\"erin\"}");
			LoginAs("erin");
			Click("Guild");
			Click("Top/Create");
			Assert.Contains(TextLine(POPUP + "PopupGuildCreate/Panel/Bot/Price", "30"), Screen());
			Click("Bot/Create");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Creation Failed"), Screen());
			// A refused creation costs nothing; after the purchase 20 remain, so 50 − 30 = 20
			// matches the price shown.
			Assert.Equal(50, Number(Kept("erin")["Diamond"]));
			Click("Dialog1Button/Button_1");

			Act("gina", "guild_leave", "{}");
			Click("Bot/Create");
			string screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Name", "erin"), screen);
			Assert.Contains(TextLine(LOBBY + "Scroll/Grid/GuildMember/Role", "Leader"), screen);
			Assert.Equal(20, Number(Kept("erin")["Diamond"]));
			// The search text is matched as a regular expression.
			JsonNode found = Act("gina", "guild_set_search", "{\"regex\":\"erin\"}");
			Assert.Single((JsonArray)found);
			Assert.Equal(JAccount.Instance.AccountID, found[0]["m_Leader"].ToString());
			AssertClean();
		}

		// The lobby lists the members with their names, levels and roles, and the guild point's popup opens
		[Fact]
		public void LobbyListsTheMembersWithLevelsAndRoles()
		{
			// guild_join takes the guild's _id in its guildName field, not the guild's name.
			string guild = Act("nina", "guild_create", "{\"guildName\":\"Owls\"}")["_id"].ToString();
			Act("omar", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			Act("pete", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			LoginAs("nina");
			Click("Guild");
			string screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Name", "Owls"), screen);
			Assert.Contains(TextLine(LOBBY + "Info/Member", "Members: 3/20"), screen);
			Assert.Contains(TextLine(Row(screen, "nina") + "/Role", "Leader"), screen);
			Assert.Contains(TextLine(Row(screen, "omar") + "/Role", "Junior"), screen);
			Assert.Contains(TextLine(Row(screen, "pete") + "/Role", "Junior"), screen);
			// The avatar's level text equals the level kept in omar's profile.
			Assert.Equal(Kept("omar")["Level"].ToString(), TextAt(screen, Row(screen, "omar") + "/Avatar/SampleUser/Level/Text"));

			Click("GuildPoint/imgGuildPoint");
			Assert.Contains(POPUP + "PopupGuildPoint/Panel", Screen());
			Click("PopupGuildPoint/Panel/Exit");
			Assert.DoesNotContain("PopupGuildPoint", Screen());
			AssertClean();
		}

		// The leader promotes a junior, kicks another, may not leave while leading others, hands the lead over (the old
		// leader takes the new one's role) and then leaves to GuildsPanel. A lobby row keeps the role it showed first, so
		// roles are read in the member's detail popup.
		[Fact]
		public void LeaderPromotesKicksHandsOverAndLeaves()
		{
			string guild = Act("ruth", "guild_create", "{\"guildName\":\"Bears\"}")["_id"].ToString();
			Act("sam", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			Act("tess", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			LoginAs("ruth");
			Click("Guild");
			// Clicking a row opens the member's detail popup; for a junior, the leader sees
			// Leader, Senior and Kick.
			Click(Row(Screen(), "sam"));
			string screen = Screen();
			Assert.Contains(TextLine(DETAIL + "Bot/1/Text", "Leader"), screen);
			Assert.Contains(TextLine(DETAIL + "Bot/2/Text", "Senior"), screen);
			Assert.Contains(TextLine(DETAIL + "Bot/3/Text", "Kick"), screen);
			// Bot/2 promotes sam to Senior; Button_2 confirms it.
			Click("Bot/2");
			Click("Dialog2Buttons/Button_2");
			// The row still shows Junior, so the popup is opened again to read the new role.
			Click(Row(Screen(), "sam"));
			Assert.Contains(TextLine(DETAIL + "Top/Role", "Senior"), Screen());
			Click("PopupGuildMemberDetail/Dim");

			Click(Row(Screen(), "tess"));
			Click("Bot/3");
			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Member", "Members: 2/20"), screen);
			Assert.Null(Row(screen, "tess"));

			Click(Row(screen, "ruth"));
			// In the leader's own popup, Bot/1 is Leave.
			Assert.Contains(TextLine(DETAIL + "Bot/1/Text", "Leave"), Screen());
			Click("Bot/1");
			// sam is still a member, so the leader may not leave.
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Cannot Leave"), Screen());
			Click("Dialog1Button/Button_1");
			Click("PopupGuildMemberDetail/Dim");

			Click(Row(Screen(), "sam"));
			// Bot/1 on sam's popup is Leader, which hands the lead to sam.
			Click("Bot/1");
			Click("Dialog2Buttons/Button_2");
			Click(Row(Screen(), "ruth"));
			// ruth now holds sam's former role of Senior, so Bot/1 is Leave again.
			Assert.Contains(TextLine(DETAIL + "Top/Role", "Senior"), Screen());
			Click("Bot/1");
			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			Assert.Contains("Canvas/GuildsPanel/Top/Create", screen);
			Assert.DoesNotContain("Canvas/GuildPanel/", screen);

			JsonNode kept = Act("sam", "guild_get", "{}");
			// Only sam remains, stored with the server's leader role "admin".
			Assert.Equal(1, Number(kept["m_MemberCount"]));
			Assert.Equal("admin", kept["m_MemberList"][0]["role"].ToString());
			// A player in no guild gets null from guild_get.
			Assert.Null(Act("tess", "guild_get", "{}"));
			AssertClean();
		}

		// A member kicked while online is told at once (the chat's "ug_" notice): its lobby, opened next, reloads the guild and
		// leaves it, where it would show the guild kept before
		[Fact]
		public void KickedMemberOnlineReloadsItsGuild()
		{
			string guild = Act("ada", "guild_create", "{\"guildName\":\"Foxes\"}")["_id"].ToString();
			// The creator is at index 0, so index 1 is the member who joined.
			string ben = Act("ben", "guild_join", "{\"guildName\":\"" + guild + "\"}")["m_MemberList"][1]["jid"].ToString();
			LoginAs("ben");
			Act("ada", "guild_kick", "{\"memberjid\":\"" + ben + "\"}");
			// Waits up to 100 frames for the notice and goes on either way; the assertions below
			// fail if it never came.
			for (int i = 0; i < 100 && !Logged("ug_" + ben); i++)
			{
				Run("frames 1");
			}
			Click("Guild");
			string screen = Screen();
			Assert.DoesNotContain("Foxes", screen);
			Assert.DoesNotContain("Canvas/GuildPanel/", screen);
			AssertClean();
		}

		// The Approval tab lists the requests; one accepted joins the guild, the other rejected joins none
		[Fact]
		public void ApprovalTabAcceptsOneRequestAndRejectsAnother()
		{
			string guild = Act("kate", "guild_create", "{\"guildName\":\"Wolves\"}")["_id"].ToString();
			// With approval on, the two joins below become requests.
			Act("kate", "guild_change_setting", "{\"limitLV\":1,\"isApprove\":true}");
			Act("leo", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			Act("mia", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			LoginAs("kate");
			Click("Guild");
			Click("BG_Left/Approval");
			string screen = Screen();
			Assert.Contains(TextLine(APPROVAL + "GuildMember#1/Name", "leo"), screen);
			Assert.Contains(TextLine(APPROVAL + "GuildMember#1/ButtonLeft/Text", "Accept"), screen);
			Assert.Contains(TextLine(APPROVAL + "GuildMember#2/Name", "mia"), screen);
			Assert.Contains(TextLine(APPROVAL + "GuildMember#2/ButtonRight/Text", "Reject"), screen);

			Click("GuildMember#1/ButtonLeft");
			screen = Screen();
			// With one request left, its row loses the "#n" suffix.
			Assert.Contains(TextLine(APPROVAL + "GuildMember/Name", "mia"), screen);
			// The quotes restrict the match to a shown text, not to part of a path.
			Assert.DoesNotContain("\"leo\"", screen);
			Click("GuildMember/ButtonRight");
			Assert.DoesNotContain(APPROVAL + "GuildMember", Screen());

			JsonNode kept = Act("leo", "guild_get", "{}");
			Assert.Equal(guild, kept["_id"].ToString());
			Assert.Equal(2, Number(kept["m_MemberCount"]));
			Assert.Empty((JsonArray)kept["m_PendingList"]);
			Assert.Null(Act("mia", "guild_get", "{}"));
			AssertClean();
		}

		// The leader's notice, avatar, join settings and name; a name another guild has is refused at its check, a free
		// one is checked and then bought
		[Fact]
		public void LeaderChangesNoticeAvatarSettingsAndName()
		{
			Act("pia", "guild_create", "{\"guildName\":\"Dragons\"}");
			string guild = Act("olga", "guild_create", "{\"guildName\":\"Owls\"}")["_id"].ToString();
			Act("rex", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			LoginAs("olga");
			Click("Guild");
			Click("Info/Notice");
			Type("BG/Input", "Welcome to the guild");
			Click("BG/Confirm");
			Click("Info/Avatar");
			// The third AvatarItem is avatar 2, both in the image name and in the kept Avatar
			// field.
			Click("AvatarItem#3");
			Click("Board/Exit");
			string screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/NoticeBox/Text", "Welcome to the guild"), screen);
			Assert.Contains(LOBBY + "Info/Avatar  image guild_avatar_2", screen);

			Click("BG_Left/Setting");
			// A single step to the right sets the minimum level that the screen later shows as 2.
			Click("MinimumLevel/Right");
			Click("MinimumLevel/Save");
			Click("Approval/Right");
			Click("Approval/Save");
			Click("Name/Change");
			Type("BG/Input", "Dragons");
			// The first Confirm only checks the name; a taken name opens a dialog and leaves the
			// input open.
			Click("BG/Confirm");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "This guild name is already taken."), Screen());
			Click("Dialog0Button/Dim");
			Type("BG/Input", "Knights");
			Click("BG/Confirm");
			// A free name turns Confirm into Save, and the second click buys it.
			Assert.Contains(TextLine(POPUP + "PopupGuildName/BG/Confirm/Text", "Save"), Screen());
			Click("BG/Confirm");
			screen = Screen();
			Assert.DoesNotContain("PopupGuildName", screen);
			Assert.Contains(TextLine(SETTING + "Name/Text", "Knights"), screen);
			Assert.Contains(TextLine(SETTING + "MinimumLevel/Text", "2"), screen);
			Assert.Contains(TextLine(SETTING + "Approval/Text", "On"), screen);

			JsonNode kept = Act("rex", "guild_get", "{}")["m_Data"];
			Assert.Equal("Knights", kept["Name"].ToString());
			Assert.Equal("Welcome to the guild", kept["@Notice"].ToString());
			// Avatar 2 comes from the third AvatarItem.
			Assert.Equal(2, Number(kept["Avatar"]));
			Assert.Equal(2, Number(kept["_RequiredLevel"]));
			Assert.Equal("true", kept["_IsApproval"].ToString());
			Assert.Equal(10, Number(Kept("olga")["Diamond"]));
			AssertClean();
		}

		// An item donated in the Mission tab counts toward the mission, and the donor's guild coins show in RewardPopup
		[Fact]
		public void DonationAddsToTheMissionAndPaysGuildCoins()
		{
			string guild = Act("quin", "guild_create", "{\"guildName\":\"Lynxes\"}")["_id"].ToString();
			Act("ruby", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			LoginAs("quin");
			Click("Guild");
			Click("BG_Left/Mission");
			string screen = Screen();
			// The mission starts with no points out of 10.
			Assert.Contains(TextLine(MISSION + "Point", "0/10"), screen);
			// the mission's gold shows beside its guild points
			Assert.Contains(TextLine(MISSION + "Rewards/2/Value", "100"), screen);
			Click("Current/Bot/Add");
			Click("InventoryItem#1");
			screen = Screen();
			Assert.Contains(DONATE + "Scroll/Grid/InventoryItem#1/Img  image i_potion", screen);
			Assert.Contains(TextLine(DONATE + "Scroll/Grid/InventoryItem#1/Amount", "6"), screen);
			// One of the potions is picked toward the mission's 10.
			Assert.Contains(TextLine(DONATE + "Bot/Quantity", "1/10"), screen);
			Click("Bot/Confirm");
			screen = Screen();
			// Donating one item pays 5 guild coins.
			Assert.Contains(TextLine(REWARD + "Reward/Rewards/Item", "x 5"), screen);
			Assert.Contains(REWARD + "Reward/Rewards/Item/Icon  image GuildCoin", screen);
			Assert.Contains(TextLine(MISSION + "Point", "1/10"), screen);
			Click("PopupReward/Board/Confirm");
			Assert.DoesNotContain("PopupReward", Screen());

			// ListTask[1] is the mission donated to; its count of 1 matches the 1/10 shown.
			Assert.Equal(1, Number(Act("ruby", "guild_get", "{}")["m_Data"]["ListTask"][1]["Count"]));
			Assert.Equal(6, Number(Kept("quin")["ListItem"]["i_potion"]));
			Assert.Equal(305, Number(Kept("quin")["GuildCoin"]));
			AssertClean();
		}

		// The player, wished by one member, asks a wish of another (GuildWishPopup, its reward shown), receives the wish
		// made to it (RewardPopup) and replies (GuildReplyPopup); the wisher is rewarded for the reply
		[Fact]
		public void WishIsAskedReceivedAndReplied()
		{
			string guild = Act("uma", "guild_create", "{\"guildName\":\"Ravens\"}")["_id"].ToString();
			string vic = Act("vic", "guild_join", "{\"guildName\":\"" + guild + "\"}")["m_MemberList"][1]["jid"].ToString();
			string wes = Act("wes", "guild_join", "{\"guildName\":\"" + guild + "\"}")["m_MemberList"][2]["jid"].ToString();
			// uma wishes vic before vic logs in, so vic's lobby offers Receive on uma's row.
			Act("uma", "guild_send_wish", "{\"targetID\":\"" + vic + "\",\"levelID\":1}");
			// uma's energy before vic replies, checked against +5 at the end.
			long energy = Number(Kept("uma")["Energy"]["Quantity"]);
			LoginAs("vic");
			Click("Guild");
			string screen = Screen();
			Assert.Contains(TextLine(Row(screen, "uma") + "/ButtonRight/Text", "Receive"), screen);
			// wes has made no wish, so his row offers Wish.
			Assert.Contains(TextLine(Row(screen, "wes") + "/ButtonRight/Text", "Wish"), screen);

			Click(Row(screen, "wes") + "/ButtonRight");
			Assert.Contains(TextLine(PACKS + "Title/Text", "Make a Wish"), Screen());
			Click("GuildPackWishReply#1/BG");
			Assert.Contains(TextLine(POPUP + "PopupGuildWish/Panel/Reward/PartnerReward/Value", "x 200"), Screen());
			Click("PopupGuildWish/Panel/Confirm");
			Assert.Contains(REWARD + "Reward/Rewards/Item#2/Icon  image GuildPoint", Screen());
			Click("PopupReward/Board/Confirm");

			// The row paths are unchanged, so the paths from the earlier screen still apply.
			Click(Row(screen, "uma") + "/ButtonRight");
			Assert.Contains(TextLine(REWARD + "Reward/Rewards/Item", "x 200"), Screen());
			Click("PopupReward/Board/Confirm");
			Assert.Contains(TextLine(PACKS + "Title/Text", "Reply to a Wish"), Screen());
			Click("GuildPackWishReply#1/BG");
			Click("PopupGuildReply/Panel/Confirm");
			screen = Screen();
			Assert.Contains(REWARD + "Reward/Rewards/Item#3/Icon  image RaidTicket", screen);
			Assert.DoesNotContain("PopupGuildReply", screen);
			Click("PopupReward/Board/Confirm");

			// vic is at index 1 of the member list; the first record of vic's History is the wish
			// to wes.
			JsonNode record = Act("wes", "guild_get", "{}")["m_MemberList"][1]["data"]["History"][0];
			Assert.Equal(wes, record["w"].ToString());
			Assert.Equal("true", record["receive"].ToString());
			Assert.Equal("true", record["reply"].ToString());
			// One reply uses up vic's GuildReply.
			Assert.Equal(0, Number(Kept("vic")["GuildReply"]));
			Assert.Equal(13, Number(Kept("vic")["RaidTicket"]));
			Assert.Equal(energy + 5, Number(Kept("uma")["Energy"]["Quantity"]));
			AssertClean();
		}

		// The History tab lists the guild's events, the latest first, with their members' names and roles, as the server
		// keeps them
		[Fact]
		public void HistoryTabListsTheGuildsEvents()
		{
			string guild = Act("xena", "guild_create", "{\"guildName\":\"Herons\"}")["_id"].ToString();
			Act("yuri", "guild_join", "{\"guildName\":\"" + guild + "\"}");
			string zack = Act("zack", "guild_join", "{\"guildName\":\"" + guild + "\"}")["m_MemberList"][2]["jid"].ToString();
			Act("xena", "guild_change_notice", "{\"notice\":\"Meet at noon\"}");
			Act("xena", "guild_kick", "{\"memberjid\":\"" + zack + "\"}");
			LoginAs("yuri");
			Click("Guild");
			Click("BG_Left/History");
			string screen = Screen();
			// Row #1 is checked only for its time; the events follow from #2, the latest first.
			Assert.Contains(HISTORY + "GuildHistory#1/Time/Text", screen);
			Assert.EndsWith(" xena (Leader) kicked zack out of the guild.", TextAt(screen, HISTORY + "GuildHistory#2/Event/Text"));
			Assert.EndsWith(" xena (Leader) changed the guild's notice.", TextAt(screen, HISTORY + "GuildHistory#3/Event/Text"));
			Assert.EndsWith(" zack joined the guild.", TextAt(screen, HISTORY + "GuildHistory#4/Event/Text"));
			Assert.EndsWith(" yuri joined the guild.", TextAt(screen, HISTORY + "GuildHistory#5/Event/Text"));
			Assert.EndsWith(" xena joined the guild.", TextAt(screen, HISTORY + "GuildHistory#6/Event/Text"));
			Assert.DoesNotContain(HISTORY + "GuildHistory#7", screen);

			JsonArray kept = (JsonArray)Act("xena", "guild_history", "{\"page\":0}", "ghistory");
			// Five events: three joins, the notice and the kick, with the kick first.
			Assert.Equal(5, kept.Count);
			Assert.Equal("KICK", kept[0]["message"].ToString());
			Assert.Equal(zack, kept[0]["meta"]["targetid"].ToString());
			AssertClean();
		}
	}
}
