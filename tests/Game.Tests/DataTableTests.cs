/*
 * Checks JMine's loading from a server dictionary: numbers given as strings, ints or doubles are
 * converted, while null or absent fields keep their defaults. A value that cannot be parsed throws
 * and leaves the field unchanged.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class DataTableTests
	{
		[Fact]
		public void MineLoadsServerDataAndKeepsDefaultsForMissingFields()
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "BeginGoldTime", 1500000000000L },
				{ "MineLevel", "3" },
				{ "GoldLevel", 2 },
				{ "PassGemTime", 12.5 },
				{ "ExpLevel", null },
				{ "GemReward", new List<object> { new Dictionary<string, object> { { "GemID", 7 } } } }
			};
			JMine mine = new JMine(data);
			Assert.Equal(1500000000000L, mine.BeginGoldTime);
			// The string "3" is expected to parse to the int 3.
			Assert.Equal(3, mine.MineLevel);
			Assert.Equal(2, mine.GoldLevel);
			// A null ExpLevel keeps the default of 1.
			Assert.Equal(1, mine.ExpLevel);
			Assert.Equal(12.5, mine.PassGemTime);
			Assert.Equal(7, mine.GemReward[0]["GemID"]);
			Assert.Equal(3, mine.SaveJSON()["MineLevel"]);
		}

		[Fact]
		public void MineRejectsAMalformedNumber()
		{
			JMine mine = new JMine();
			Assert.Throws<System.FormatException>(() => mine.LoadJSON(new Dictionary<string, object> { { "GemLevel", "high" } }));
			// The failed load leaves GemLevel at its default.
			Assert.Equal(1, mine.GemLevel);
		}
	}
}
