using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	// The guild jobs (J1 to J5 of the inventory) as a player plays them from the Player, on the profile of a player past the
	// tutorial; the guild's other players play through the server stand-in's own requests.
	public class GuildJobsTests : PlayerJobTest
	{
		private const string GUILDS = "Canvas/GuildsPanel/Scroll/Grid/";
		private const string LOBBY = "Canvas/GuildPanel/TabLobby/";
		private const string APPROVAL = "Canvas/GuildPanel/TabApproval/Scroll/Grid/";
		private const string DETAIL = POPUP + "PopupGuildMemberDetail/BG/";

		private JsonObject Kept(string userName)
		{
			return Server.Services.Profile("anonymous:" + userName);
		}

		// Another player's guild action, sent as JGuildManager sends it after that player's login: the answer's "guild" (the
		// player's guild, or the guilds searched), or null when the answer carries none or refuses the action
		private JsonNode Act(string userName, string action, string args)
		{
			string login = Server.Services.Answer("/auth", new Dictionary<string, string> { { "type", "anonymous" }, { "userName", userName }, { "pass", "secret" } });
			JsonArray data = new JsonArray(new JsonObject { { "name", action }, { "args", JsonNode.Parse(args) } });
			Dictionary<string, string> form = new Dictionary<string, string> { { "method", "action" }, { "token", JsonNode.Parse(login)["d"].ToString() }, { "data", data.ToJsonString() } };
			JsonNode answer = JsonNode.Parse(Server.Services.Answer("/profile", form));
			return Number(answer["e"]) == 0 ? answer["d"]["profile"]["m_Data"]["guild"] : null;
		}

		// The path of the member row of the lobby that shows the name
		private static string Row(string screen, string name)
		{
			foreach (string line in screen.Split('\n'))
			{
				if (line.StartsWith(LOBBY + "Scroll/Grid/GuildMember", StringComparison.Ordinal) && line.EndsWith("/Name  text \"" + name + "\"", StringComparison.Ordinal))
				{
					return line.Substring(0, line.IndexOf("/Name  text ", StringComparison.Ordinal));
				}
			}
			return null;
		}

		// J1: an empty search is refused; Search lists the guilds whose name holds the text, Refresh the suggestions; a guild
		// that needs approval keeps the request, an open one takes the player and GuildPanel opens on it
		[Fact]
		public void GuildsAreSearchedAndJoined()
		{
			Act("bob", "guild_create", "{\"guildName\":\"Dragons\"}");
			Act("carol", "guild_create", "{\"guildName\":\"Knights\"}");
			Act("carol", "guild_change_setting", "{\"limitLV\":5,\"isApprove\":true}");
			LoginAs("alice");
			Click("Guild");
			Click("Top/Search");
			Assert.Contains(TextLine(POPUP + "Dialog0Button/BG/Content", "Please enter a guild name."), Screen());
			Click("Dialog0Button/Dim");

			Type("Top/SearchBox", "dra");
			Click("Top/Search");
			string screen = Screen();
			Assert.Contains(TextLine(GUILDS + "GuildItem/Name", "Dragons"), screen);
			Assert.DoesNotContain("Knights", screen);
			Click("Top/Refresh");
			screen = Screen();
			Assert.Contains(TextLine(GUILDS + "GuildItem#1/Name", "Dragons"), screen);
			Assert.Contains(TextLine(GUILDS + "GuildItem#2/Name", "Knights"), screen);
			Assert.Contains(TextLine(GUILDS + "GuildItem#2/RequiredLevel", "Requires account level 5"), screen);

			Click("GuildItem#2/Apply");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Request Sent"), Screen());
			Click("Dialog1Button/Button_1");
			Assert.Equal(JAccount.Instance.AccountID, Act("carol", "guild_get", "{}")["m_PendingList"][0]["jid"].ToString());

			Click("GuildItem#1/Apply");
			screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Name", "Dragons"), screen);
			Assert.Contains(TextLine(LOBBY + "Info/Member", "Members: 2/20"), screen);
			Assert.Contains(TextLine(Row(screen, "bob") + "/Role", "Leader"), screen);
			Assert.Contains(TextLine(Row(screen, "alice") + "/Role", "Junior"), screen);
			JsonNode kept = Act("bob", "guild_get", "{}");
			Assert.Equal(JAccount.Instance.AccountID, kept["m_MemberList"][1]["jid"].ToString());
			Assert.Equal("junior", kept["m_MemberList"][1]["role"].ToString());
			Assert.Empty((JsonArray)Act("carol", "guild_get", "{}")["m_PendingList"]);
			AssertClean();
		}

		// J2: the popup's guild takes its creator's name: refused while another guild has it, created at its price once
		// the name is free, with the creator its leader
		[Fact]
		public void CreatePopupMakesAGuildOnlyWithAFreeName()
		{
			Act("gina", "guild_create", "{\"guildName\":\"erin\"}");
			LoginAs("erin");
			Click("Guild");
			Click("Top/Create");
			Assert.Contains(TextLine(POPUP + "PopupGuildCreate/Panel/Bot/Price", "30"), Screen());
			Click("Bot/Create");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Creation Failed"), Screen());
			Assert.Equal(50, Number(Kept("erin")["Diamond"]));
			Click("Dialog1Button/Button_1");

			Act("gina", "guild_leave", "{}");
			Click("Bot/Create");
			string screen = Screen();
			Assert.Contains(TextLine(LOBBY + "Info/Name", "erin"), screen);
			Assert.Contains(TextLine(LOBBY + "Scroll/Grid/GuildMember/Role", "Leader"), screen);
			Assert.Equal(20, Number(Kept("erin")["Diamond"]));
			JsonNode found = Act("gina", "guild_set_search", "{\"regex\":\"erin\"}");
			Assert.Single((JsonArray)found);
			Assert.Equal(JAccount.Instance.AccountID, found[0]["m_Leader"].ToString());
			AssertClean();
		}

		// J3: the lobby lists the members with their names, levels and roles, and the guild point's popup opens
		[Fact]
		public void LobbyListsTheMembersWithLevelsAndRoles()
		{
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
			Assert.Equal(Kept("omar")["Level"].ToString(), TextAt(screen, Row(screen, "omar") + "/Avatar/SampleUser/Level/Text"));

			Click("GuildPoint/imgGuildPoint");
			Assert.Contains(POPUP + "PopupGuildPoint/Panel", Screen());
			Click("PopupGuildPoint/Panel/Exit");
			Assert.DoesNotContain("PopupGuildPoint", Screen());
			AssertClean();
		}

		// J4: the leader promotes a junior, kicks another, may not leave while leading others, hands the lead over (the old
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
			Click(Row(Screen(), "sam"));
			string screen = Screen();
			Assert.Contains(TextLine(DETAIL + "Bot/1/Text", "Leader"), screen);
			Assert.Contains(TextLine(DETAIL + "Bot/2/Text", "Senior"), screen);
			Assert.Contains(TextLine(DETAIL + "Bot/3/Text", "Kick"), screen);
			Click("Bot/2");
			Click("Dialog2Buttons/Button_2");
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
			Assert.Contains(TextLine(DETAIL + "Bot/1/Text", "Leave"), Screen());
			Click("Bot/1");
			Assert.Contains(TextLine(POPUP + "Dialog1Button/Title", "Cannot Leave"), Screen());
			Click("Dialog1Button/Button_1");
			Click("PopupGuildMemberDetail/Dim");

			Click(Row(Screen(), "sam"));
			Click("Bot/1");
			Click("Dialog2Buttons/Button_2");
			Click(Row(Screen(), "ruth"));
			Assert.Contains(TextLine(DETAIL + "Top/Role", "Senior"), Screen());
			Click("Bot/1");
			Click("Dialog2Buttons/Button_2");
			screen = Screen();
			Assert.Contains("Canvas/GuildsPanel/Top/Create", screen);
			Assert.DoesNotContain("Canvas/GuildPanel/", screen);

			JsonNode kept = Act("sam", "guild_get", "{}");
			Assert.Equal(1, Number(kept["m_MemberCount"]));
			Assert.Equal("admin", kept["m_MemberList"][0]["role"].ToString());
			Assert.Null(Act("tess", "guild_get", "{}"));
			AssertClean();
		}

		// J5: the Approval tab lists the requests; one accepted joins the guild, the other rejected joins none
		[Fact]
		public void ApprovalTabAcceptsOneRequestAndRejectsAnother()
		{
			string guild = Act("kate", "guild_create", "{\"guildName\":\"Wolves\"}")["_id"].ToString();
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
			Assert.Contains(TextLine(APPROVAL + "GuildMember/Name", "mia"), screen);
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
	}
}
