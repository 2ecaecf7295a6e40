/*
 * Checks that JCurrencyBlock reads per-currency block times, in Unix milliseconds, from a MiniJSON
 * object: a future time blocks the currency, while a past or non-numeric time leaves it available.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class CurrencyBlockTests
	{
		[Fact]
		public void BlockTimesFromServerJsonDecideWhichCurrenciesAreAvailable()
		{
			long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			// Gold is blocked for an hour ahead of now and Gem expired a second ago; Soul's value
			// is a string, not a time.
			string json = "{\"Gold\":" + (now + 3600000) + ",\"Gem\":" + (now - 1000) + ",\"Soul\":\"soon\"}";
			JCurrencyBlock block = new JCurrencyBlock();
			block.LoadJSON((Dictionary<string, object>)JCore.MiniJSON.Json.Deserialize(json));

			Assert.False(block.IsCurrencyAvailable("Gold"));
			// The lower bound allows up to 100 seconds to pass between building the JSON and this
			// check.
			Assert.InRange(block.GetRemainingTimeMs("Gold"), 3500000, 3600000);
			Assert.Equal(now + 3600000, (long)(block.GetBlockTime("Gold") - new DateTime(1970, 1, 1)).TotalMilliseconds);
			Assert.True(block.IsCurrencyAvailable("Gem"));
			Assert.Equal(0, block.GetRemainingTimeMs("Gem"));
			Assert.True(block.IsCurrencyAvailable("Soul"));
			Assert.Equal(new DateTime(0), block.GetBlockTime("Soul"));

			// A truncated document must not clear Gold's earlier block.
			block.LoadJSON((Dictionary<string, object>)JCore.MiniJSON.Json.Deserialize("{\"Gold\":"));
			Assert.False(block.IsCurrencyAvailable("Gold"));
		}
	}
}
