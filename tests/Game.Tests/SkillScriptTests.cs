/*
 * Drives a BattleScene tick by tick to check that skill 1001 stuns a nearby enemy only after its
 * wind-up, and that the character state machine moves through Idle, Stun and Die. AnySkillRunning
 * tells a skill still in progress apart from one that has ended.
 */
using System.Collections.Generic;
using MOBA;
using Xunit;

namespace Game.Tests
{
	public class SkillScriptTests
	{
		/// <summary>
		/// Gathers every skill-type entity from the shared entity manager and counts a skill as
		/// running only while its game object is active.
		/// </summary>
		private static bool AnySkillRunning()
		{
			List<CEntity> skills = new List<CEntity>();
			CEntityManager.Instance.FindEntitiesByType(EEntityType.Skill, skills);
			return skills.Exists(skill => skill.UnityGameObject.activeSelf);
		}

		[Fact]
		public void StompScriptStunsTheNearestEnemyAfterItsWindUpAndIsDroppedWhenTheCasterDies()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				hero.ActiveSkillID(1001, 1);
				// After 4 ticks the skill is still winding up, so it counts as running but the
				// enemy 2 units away is not stunned yet.
				battle.Tick(4, true);
				Assert.True(AnySkillRunning());
				Assert.False(enemy.IsStun());
				battle.Tick(10, true);
				Assert.True(enemy.IsStun());
				Assert.False(AnySkillRunning());

				battle.Tick(60);
				hero.ActiveSkillID(1001, 1);
				battle.Tick(4, true);
				// The 5000-point physical hit lands during the second wind-up, and the asserts
				// after it expect no stun and the hero in Die.
				hero.ApplyDamage(enemy, EHitType.Skill, new Dictionary<EElemental, ushort> { { EElemental.Physical, 5000 } }, EApllyDamageCondition.None, false);
				battle.Tick(10, true);
				Assert.False(enemy.IsStun());
				Assert.Equal("Die", hero.CharController.GetCurrentState().StateName);
			}
		}

		[Fact]
		public void CharacterFsmTakesTheStunAndDeathTransitionsAndAMachineThatIsNotThereHasNoState()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				// The fourth argument "fsm_none" gives this character a controller that the last
				// assert expects to report no current state.
				CCharacter lost = battle.Add("h2", ETeam.TeamA, 5f, "fsm_none");
				battle.Tick(2, true);
				Assert.Equal("Idle", hero.CharController.GetCurrentState().StateName);

				// A BuffTime of 0.09 shows Stun within 2 ticks and Idle again 8 ticks later.
				hero.ActionAddBuff(67, new Dictionary<string, object> { { "BuffTime", "0.09" }, { "stuntype", "0" } });
				battle.Tick(2, true);
				Assert.Equal("Stun", hero.CharController.GetCurrentState().StateName);
				battle.Tick(8, true);
				Assert.Equal("Idle", hero.CharController.GetCurrentState().StateName);

				hero.SetHealth(0f);
				battle.Tick(1, true);
				Assert.Equal("Die", hero.CharController.GetCurrentState().StateName);
				Assert.Null(lost.CharController.GetCurrentState());
			}
		}
	}
}
