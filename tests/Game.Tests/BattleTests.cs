/*
 * Tests that drive a BattleScene: each adds characters by name, team and position, applies damage
 * or adds numbered buffs whose parameters are string pairs built by Values, advances the scene
 * with Tick, then asserts on health, stats, stun and buff state. Every scene sits in a using
 * block, so it is disposed even when an assert fails. The expected numbers in these tests follow
 * one rule: the defender's physical resistance of 100 halves plain physical damage, so 100 lands
 * as 50 unless a shield, critical, pierce, miss or ignore buff changes it.
 */
using System.Collections.Generic;
using MOBA;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		private static Dictionary<EElemental, ushort> Damage(EElemental element, ushort value)
		{
			return new Dictionary<EElemental, ushort> { { element, value } };
		}

		/// <summary>
		/// Reads the arguments as key, value, key, value; a trailing key without a value is dropped
		/// by the i + 1 bound. A key given twice keeps its last value, and every value stays a
		/// string.
		/// </summary>
		private static Dictionary<string, object> Values(params string[] pairs)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				values[pairs[i]] = pairs[i + 1];
			}
			return values;
		}

		[Fact]
		public void DamageIsCutByShieldAndResistanceRaisedByACriticalAndMissedWithoutAccuracy()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);

				enemy.ApplyDamage(hero, EHitType.Normal, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				// (100 - 40 shield) * 100 / (100 + 100 resistance)
				Assert.Equal(770, enemy.GetHealth());
				// The 40 point shield was used up by the first hit, so the two hits that follow
				// meet no shield.
				Assert.Equal(0, enemy.GetShield(EElemental.Physical));

				enemy.ApplyDamage(hero, EHitType.Normal, Damage(EElemental.Physical, 100), EApllyDamageCondition.Critical);
				enemy.ApplyDamage(hero, EHitType.Skill, Damage(EElemental.Physical, 100), EApllyDamageCondition.PierceResistance, false);
				battle.Tick(1);
				// 100 * 2 critical power, halved by resistance; 100 that pierces resistance
				Assert.Equal(570, enemy.GetHealth());

				// With the enemy's accuracy at zero, the normal hit misses and the hero keeps
				// 1010, while the skill hit still lands: 100 halved by resistance is 50, so 1010
				// becomes 960.
				enemy.GetCharacterData().SetChanceAccuracy(0f);
				hero.ApplyDamage(enemy, EHitType.Normal, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				Assert.Equal(1010, hero.GetHealth());
				hero.ApplyDamage(enemy, EHitType.Skill, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				Assert.Equal(960, hero.GetHealth());

				// Once the match state is Ending, a further 100 skill hit leaves the enemy at 570.
				CHookMode.Instance.State = EMatchState.Ending;
				enemy.ApplyDamage(hero, EHitType.Skill, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				Assert.Equal(570, enemy.GetHealth());
			}
		}

		[Fact]
		public void StatModifierBuffsAddUpUntilEachRunsOutAndAStatThatIsNotThereChangesNothing()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter character = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacterData hero = character.GetCharacterData();
				// Buff 4 with data field 23 adds its modify value to physical damage: 100 + 50 =
				// 150.
				CBuffBase shortBuff = character.ActionAddBuff(4, Values("datafield", "23", "modifyvalue", "50", "bufftime", "0.09", "passive", "1"));
				battle.Tick(2);
				Assert.Equal(150, hero.GetDamage(EElemental.Physical));

				character.ActionAddBuff(4, Values("datafield", "23", "modifyvalue", "30", "bufftime", "0.3", "passive", "1"));
				// A second field 23 buff stacks (100 + 50 + 30 = 180), while the field 3 buff
				// changes neither the damage nor the elemental, which stays Physical.
				CBuffBase elemental = character.ActionAddBuff(4, Values("datafield", "3", "modifyvalue", "30", "bufftime", "0.09", "passive", "1"));
				battle.Tick(2);
				Assert.Equal(180, hero.GetDamage(EElemental.Physical));

				// The 0.09 buff has ended and been destroyed, taking its 50 away (100 + 30 = 130);
				// by Tick(16) the 0.3 buff has ended too, leaving the base 100.
				battle.Tick(6);
				Assert.Equal(CBuffBase.EBuffState.Destroy, shortBuff.State);
				Assert.Equal(130, hero.GetDamage(EElemental.Physical));
				Assert.Equal(EElemental.Physical, hero.GetElemental());

				battle.Tick(16);
				Assert.Equal(100, hero.GetDamage(EElemental.Physical));
			}
		}

		[Fact]
		public void PoisonHurtsAtEachIntervalStacksAndFromAnUnknownCasterDoesNothingUntilItRunsOut()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				for (int i = 0; i < 2; i++)
				{
					hero.ActionAddBuff(2, Poison(enemy.UDID));
				}
				// The two poisons from the enemy stack and hurt the hero down to 970.
				battle.Tick(12);
				Assert.Equal(970, hero.GetHealth());

				// 200 is a caster UDID that matches neither added character, so this poison leaves
				// health at 970 yet still runs out and reaches Destroy.
				CBuffBase stray = hero.ActionAddBuff(2, Poison(200));
				battle.Tick(12);
				Assert.Equal(970, hero.GetHealth());
				Assert.Equal(CBuffBase.EBuffState.Destroy, stray.State);
			}
		}

		[Fact]
		public void AnAreaDamageOnAttackBuffRunsOutWhileTheCharacterDoesNotAttack()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				// Buff 60 hits the area around the hero only when the hero attacks; the hero never
				// attacks here, so the buff just ends after its 0.09 buff time.
				CBuffBase onAttack = hero.ActionAddBuff(60, Values("bufftime", "0.09", "chancepercent", "100", "Range", "3", "ScanMode", "0",
					"Caster", hero.UDID.ToString(), "Target", enemy.UDID.ToString()));
				battle.Tick(12);
				Assert.Equal(CBuffBase.EBuffState.Destroy, onAttack.State);
			}
		}

		private static Dictionary<string, object> Poison(ushort caster)
		{
			// Only physical damage is non-zero, 20 a hit, given every 0.03 over a 0.09 buff time.
			return Values("BuffTime", "0.09", "IntervalTime", "0.03", "Caster", caster.ToString(), "PhysicDamage", "20", "FireDamage", "0", "IceDamage", "0",
				"LightningDamage", "0", "PoisonDamage", "0", "DarknessDamage", "0", "ArcaneDamage", "0", "LightDamage", "0");
		}

		[Fact]
		public void StunsHoldUntilTheLongestRunsOutAndEndWhenTheCharacterDies()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				hero.ActionAddBuff(67, Values("BuffTime", "0.09", "stuntype", "0"));
				hero.ActionAddBuff(67, Values("BuffTime", "0.29", "stuntype", "0"));
				battle.Tick(2);
				Assert.True(hero.IsStun());
				// After 12 ticks the 0.09 stun is over but the 0.29 stun still holds; it has ended
				// by the 24th tick.
				battle.Tick(10);
				Assert.True(hero.IsStun());
				battle.Tick(12);
				Assert.False(hero.IsStun());

				hero.ActionAddBuff(67, Values("BuffTime", "5", "stuntype", "0"));
				battle.Tick(3);
				// 5000 damage kills the hero while the 5 second stun is still running, and death
				// ends the stun.
				hero.ApplyDamage(enemy, EHitType.Skill, Damage(EElemental.Physical, 5000), EApllyDamageCondition.None, false);
				battle.Tick(3);
				Assert.False(hero.IsAlive());
				Assert.False(hero.IsStun());
			}
		}

		[Fact]
		public void IgnoreDamageBuffsShieldOneElementUntilTheLastRunsOut()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				hero.ActionAddBuff(26, Values("BuffTime", "0.09", "isIgnoreDmgPhysic", "1"));
				hero.ActionAddBuff(26, Values("BuffTime", "0.29", "isIgnoreDmgPhysic", "1"));
				battle.Tick(2);
				// While either ignore buff runs, the physical skill hits are the ones held off;
				// the fire hit with EHitType.None is not covered by isIgnoreDmgPhysic.
				hero.ApplyDamage(enemy, EHitType.Skill, Damage(EElemental.Physical, 100));
				hero.ApplyDamage(enemy, EHitType.None, Damage(EElemental.Fire, 100));
				battle.Tick(10);
				hero.ApplyDamage(enemy, EHitType.Skill, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				Assert.Equal(910, hero.GetHealth());

				battle.Tick(12);
				// With both ignore buffs over, a physical 100 lands as 50, so 910 becomes 860.
				hero.ApplyDamage(enemy, EHitType.Skill, Damage(EElemental.Physical, 100));
				battle.Tick(1);
				Assert.Equal(860, hero.GetHealth());
			}
		}

		[Fact]
		public void HealthTriggerCastsItsSkillOnceTheTargetFallsBelowTheThreshold()
		{
			using (BattleScene battle = new BattleScene())
			{
				CCharacter hero = battle.Add("h1", ETeam.TeamA, 0f);
				CCharacter enemy = battle.Add("h2", ETeam.TeamB, 2f);
				// The trigger fires once the enemy falls below 50 percent health and casts the
				// listed skills on the target; nothing fires while the enemy is still at full
				// health.
				CBuffBase trigger = hero.ActionAddBuff(81, Values("BuffTime", "0.5", "CoolDown", "1", "TriggerOperator", "2", "PercentTrigger", "50",
					"SkillToMySelfs", "0", "SkillToTargets", "1001|1001", "Caster", hero.UDID.ToString(), "Target", enemy.UDID.ToString()));
				battle.Tick(8, true);
				Assert.False(enemy.IsStun());

				enemy.ApplyDamage(hero, EHitType.Skill, Damage(EElemental.Physical, 1000), EApllyDamageCondition.None, false);
				battle.Tick(14, true);
				Assert.Equal(320, enemy.GetHealth());
				Assert.True(enemy.IsStun());
				// The stun shows both in IsStun and in the controller's current state name.
				Assert.Equal("Stun", enemy.CharController.GetCurrentState().StateName);

				battle.Tick(10);
				// After its 0.5 buff time the trigger buff itself ends.
				Assert.Equal(CBuffBase.EBuffState.Destroy, trigger.State);
			}
		}
	}
}
