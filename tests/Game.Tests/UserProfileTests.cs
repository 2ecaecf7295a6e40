/*
 * Checks how JUserProfile loads a server profile, applies partial updates and rewards, and refuses
 * payloads without data or with a higher _Ver. Each test parses JSON text into a dictionary first,
 * the form LoadJSON and UpdateProfile take. A Gold listener records each new value in the order it
 * is set.
 */
using System.Collections.Generic;
using JCore.MiniJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UserProfileTests
	{
		/// <summary>
		/// The cast assumes the JSON has an object at its top level, which every payload here does.
		/// </summary>
		private static Dictionary<string, object> Parse(string json)
		{
			return (Dictionary<string, object>)Json.Deserialize(json);
		}

		[Fact]
		public void ServerProfileLoadsThenAPartialUpdateAndARewardChangeOnlyWhatTheyName()
		{
			JUserProfile profile = new JUserProfile();
			profile.CreateInstance();
			bool isNeedReUpload;
			// Per the asserts, a null ArenaTicket reads back as an AssaultTicket of 0, and gem_red
			// is listed in ListItem yet GetItem still returns null for it.
			Assert.True(profile.LoadJSON(Parse("{\"profile\":{\"m_Data\":{\"_Ver\":9,\"Name\":\"Ann\",\"Level\":3,\"Gold\":500,\"Diamond\":20,"
				+ "\"ArenaTicket\":null,\"Energy\":{\"Quantity\":30,\"BeginTime\":0},\"ListItem\":{\"i_potion\":3,\"gem_red\":2}}}}"), out isNeedReUpload));
			Assert.False(isNeedReUpload);
			Assert.Equal("Ann", profile.Name);
			Assert.Equal(3, profile.Level);
			Assert.Equal(30, profile.Energy.Quantity);
			Assert.Equal(0, profile.AssaultTicket);
			Assert.Equal(3, profile.GetQuantityItem("i_potion"));
			Assert.Null(profile.GetItem("gem_red"));

			List<object> goldChanges = new List<object>();
			profile.RegisterPropertiesChange(JUserProfile.EProperties.Gold, goldChanges.Add);
			// Only the named keys change, so Diamond stays at 20 and Name stays "Ann".
			profile.UpdateProfile(Parse("{\"Gold\":650,\"ArenaTicket\":4}"));
			Assert.Equal(650, profile.Gold);
			Assert.Equal(4, profile.AssaultTicket);
			Assert.Equal(20, profile.Diamond);
			Assert.Equal("Ann", profile.Name);

			bool? isRewarded = null;
			profile.AddReward(1, result => isRewarded = result);
			Assert.True(isRewarded);
			// For reward 1, Gold goes from 650 + 100 to 750 and Diamond from 20 + 5 to 25, and
			// only i_scroll of its "rcp_1|i_scroll" list appears as an item.
			Assert.Equal(750, profile.Gold);
			Assert.Equal(25, profile.Diamond);
			Assert.Equal(1, profile.GetQuantityItem("i_scroll"));
			Assert.Null(profile.GetItem("rcp_1"));
			Assert.Equal(100, profile.ListRewardJson[0]["Gold"]);
			Assert.Equal("rcp_1|i_scroll", profile.ListRewardJson[0]["ListItemID"]);
			// The listener sees 650 from the update, then 750 from the reward.
			Assert.Equal(new List<object> { 650, 750 }, goldChanges);

			// An unknown reward id reports false and leaves Gold at 750.
			profile.AddReward(404, result => isRewarded = result);
			Assert.False(isRewarded);
			Assert.Equal(750, profile.Gold);
		}

		[Fact]
		public void ProfileWithoutDataOrFromANewerClientIsRefused()
		{
			JUserProfile profile = new JUserProfile();
			bool isNeedReUpload;
			// Loading fails both without a "profile" key and when the profile has no m_Data.
			Assert.False(profile.LoadJSON(Parse("{\"guild\":{}}"), out isNeedReUpload));
			Assert.False(profile.LoadJSON(Parse("{\"profile\":{\"Name\":\"Ann\"}}"), out isNeedReUpload));

			int quits = 0;
			System.Action onQuit = () => quits++;
			Application.quitting += onQuit;
			try
			{
				// A _Ver of 10, above the 9 accepted earlier, is refused and raises
				// Application.quitting exactly once, and Name stays null.
				Assert.False(profile.LoadJSON(Parse("{\"profile\":{\"m_Data\":{\"_Ver\":10,\"Name\":\"Ann\"}}}"), out isNeedReUpload));
			}
			finally
			{
				// Removing the handler in finally keeps it from staying attached to the static
				// event if the assert throws.
				Application.quitting -= onQuit;
			}
			Assert.Equal(1, quits);
			Assert.Null(profile.Name);
		}
	}
}
