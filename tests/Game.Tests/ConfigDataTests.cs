/*
 * Two tests each build a fresh CDataManager, load only the config tables they read, and check that
 * lookups by id return the configured values and null for ids the tables lack. The first covers
 * the profile level, item, reward, character, character level and text tables. The second covers a
 * character's battle data and its skills.
 */
using System.Collections.Generic;
using MOBA;
using Xunit;

namespace Game.Tests
{
	public class ConfigDataTests
	{
		[Fact]
		public void LoginPreloadFillsTheTablesAndAnUnknownIdFindsNothing()
		{
			// a manager of its own rather than CDataManager.Instance, so these tables are loaded
			// here and no other test's state is read
			CDataManager manager = new CDataManager();
			manager.LoadListUserProfileLevelInfo();
			manager.LoadListItemInfo();
			manager.LoadListRewardInfo();
			manager.LoadListCharacterInfo();
			manager.LoadListCharacterLevelInfo();
			manager.LoadListTextAP();

			Assert.Equal(250, manager.GetUserProfileLevelInfo(2).RequiredExp);
			Assert.Null(manager.GetUserProfileLevelInfo(19));
			Assert.Equal(EItemType.consumable_item, manager.GetItemInfo("i_potion").Type);
			Assert.Equal(2, manager.GetItemInfo("i_sword").MaxStar);
			Assert.Null(manager.GetItemInfo("i_axe"));
			Assert.Equal(new[] { "i_potion", "i_scroll" }, manager.GetRewardInfo(2).ListItem.ConvertAll(item => item.ID));
			Assert.Null(manager.GetRewardInfo(3));
			List<JCharacterInfo> pets = new List<JCharacterInfo>();
			manager.FilterPetInfoByRole("All", pets);
			Assert.Equal(new[] { "p1", "p2" }, pets.ConvertAll(pet => pet._ID));
			Assert.Equal(2, manager.GetCharacterInfo("h2").DefaultStar);
			Assert.Null(manager.GetCharacterInfo("h9"));
			Assert.Equal(150, manager.GetCharacterLevelInfo(3).RequiredExp);
			Assert.Null(manager.GetCharacterLevelInfo(21));
			// the text table is looked up by the enum's byte value written as a decimal string
			Assert.Contains("Increase", manager.GetTextAPByEnum(((byte)EEntityDataFields.Damage_Physical).ToString()).Icon);
			Assert.Null(manager.GetTextAPByName("_ap_txtNone"));
		}

		[Fact]
		public void BattleConfigOfACharacterAndItsSkillsLoadsAndAMissingOneIsNull()
		{
			CDataManager manager = new CDataManager();
			manager.LoadSkillConfig();

			CCharacterData hero = manager.GetCharacterData("h2");
			Assert.Equal(800f, hero.GetHP());
			Assert.Equal(40, hero.GetShield(EElemental.Physical));
			Assert.Equal("fsm_character", hero.GetFSM());
			Assert.Equal(new List<uint> { 1001 }, hero.GetSkillID());
			// the HP set on the returned data does not reach the table: the next GetCharacterData
			// still gives 800
			hero.SetHP(1f);
			Assert.Equal(800f, manager.GetCharacterData("h2").GetHP());
			Assert.Null(manager.GetCharacterData("h9"));

			Assert.Equal("h1_stomp", manager.GetSkillConfig(1001)["Skill_Name"]);
			Assert.Null(manager.GetSkillConfig(9999));
			CSkillComponentData stomp = manager.ListSkillComponentData.Find(skill => skill.SkillID == 1001);
			Assert.Equal(ESkillSlotType.INSTANT, stomp.SkillType);
			Assert.Equal(2, stomp.ListSkillLevelData.Count);
			Assert.Equal(1.5, System.Convert.ToDouble(manager.ChoiceBaseSkillLevel(manager.GetSkillConfig(1001), 7)["stuntime"]));
		}
	}
}
