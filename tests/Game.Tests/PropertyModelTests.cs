/*
 * Tests the property model. Modifiers are added on top of a base value, and OnValueChange reports
 * the base value that was set. Read-only properties ignore writes. Types with no calculator give
 * no modifier. With a clock installed in the static m_TimeDelegate, a property keeps time-stamped
 * revisions that answer what its value was at a given simulated time.
 */
using System.Collections.Generic;
using JNetworkLayer;
using Xunit;

namespace Game.Tests
{
	public class PropertyModelTests
	{
		private class FixedClock : JTimeDelegate
		{
			/// <summary>
			/// Set by the test before each write, so every revision gets a known time stamp.
			/// </summary>
			public float Now;

			public float GetSimulateTime()
			{
				return Now;
			}
		}

		[Fact]
		public void ModifiersAddToTheBaseValueUntilRemoved()
		{
			JSerializeProperties health = new JObjectProperties<int>("Health", 100);
			List<object> changes = new List<object>();
			health.OnValueChange += changes.Add;
			// Clearing the flag first lets the HasChange assert below show that adding a modifier
			// sets it again.
			health.SetChangeFlag(false);

			JSerializeProperties.IPropertyModifier buff = health.CreateModifier();
			buff.SetValue(25);
			health.AddModifier(buff);
			Assert.Equal(125, health.GetObjectValue());
			Assert.Equal(100, health.GetObjectBaseValue());
			Assert.True(health.HasChange);

			// Setting the base to 80 keeps the +25 modifier (80 + 25 = 105), and the change event
			// gets 80, the base value, not 105.
			health.SetObjectValue(80, false);
			Assert.Equal(105, health.GetObjectValue());
			Assert.Equal(new List<object> { 80 }, changes);

			health.RemoveModifier(buff);
			Assert.Equal(80, health.GetObjectValue());
		}

		[Fact]
		public void ReadOnlyPropertiesIgnoreWritesAndTypesWithoutCalculatorHaveNoModifier()
		{
			JObjectProperties<float> speed = new JObjectProperties<float>("Speed", 2f);
			speed.ReadOnly = true;
			speed.SetValue(9f);
			Assert.Equal(2f, speed.CurrentValue);
			Assert.False(speed.HasChange);

			JSerializeProperties.IPropertyModifier modifier = speed.CreateModifier();
			// A float modifier given a value that is not a number reads back as 0f.
			modifier.SetValue("not a number");
			Assert.Equal(0f, modifier.GetValue());

			JObjectProperties<string> title = new JObjectProperties<string>("Title", "hero");
			Assert.Null(title.CreateModifier());
		}

		[Fact]
		public void RevisionsAnswerTheValueAtASimulatedTime()
		{
			FixedClock clock = new FixedClock();
			JSerializeProperties.m_TimeDelegate = clock;
			try
			{
				JObjectProperties<int> score = new JObjectProperties<int>("Score", 0, 4);
				clock.Now = 1f;
				score.SetValue(10);
				clock.Now = 2f;
				score.SetValue(20);
				object value;
				List<object> earlier = new List<object>();
				// At 1.5 the answer is 10, the value set at time 1; at 5, past the last change, it
				// is 20.
				Assert.True(score.GetObjectValueAtSimulateTime(1.5f, out value, earlier));
				Assert.Equal(10, value);
				Assert.True(score.GetObjectValueAtSimulateTime(5f, out value, earlier));
				Assert.Equal(20, value);
				Assert.Equal(2f, score.TimeLastChange);
			}
			finally
			{
				// Reset in finally so the static clock does not leak into other tests, even when
				// an assert fails.
				JSerializeProperties.m_TimeDelegate = null;
			}
		}
	}
}
