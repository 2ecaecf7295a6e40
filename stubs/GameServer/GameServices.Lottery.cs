// The plain stand-in of the game's HTTP server: the lottery (lottery), a pack's price or free ticket charged and its rewards drawn from the pack's weighted pool into the profile.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// A draw stays on the player kept: the currency or ticket it cost, the items and soul stones it gave (ListItem) and the
	/// heroes it brought (ListHero) are in the profile that the next /data load hands back. The client charges and adds
	/// nothing itself: it reads the new totals from the answer's profile (Gold, Diamond, LGTicket / LDTicket, _CurrencyBlock,
	/// ListItem, ListHero) and the rewards it shows from its ListRewardInfo, one {"GraduatedItem"} a draw ("itemID@quantity",
	/// or a hero's id; "HeroConvert": "heroID@souls" when the hero was owned already and turned into its soul stones).
	/// The tutorial's draw (CLotteryPanel saves checkpoint 20000 in the same request, ahead of the draw) gives the hero of the
	/// tutorial's party (Data/Lottery.json's TutorialHero) in place of its first reward while the player does not own it: the
	/// tutorial's reward popup then shows that hero, and its first battles are fought by two heroes. Its hero unlock step's diamond
	/// draw (checkpoint 80000 once node 20009 is open, fewer than three heroes owned) gives a third one likewise (UnlockHero).
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_LOTTERY_NOT_PAID = 402;		// an unknown pack, or a price the player cannot pay

		private const string CURRENCY_BLOCK = "_CurrencyBlock";	// the profile's block times, currency to ms (JCurrencyBlock)
		private const int TUTORIAL_LOTTERY_STEP = 20000;		// the checkpoint that the tutorial's draw saves
		private const int TUTORIAL_UNLOCK_HERO_STEP = 80000;	// the checkpoint of the hero unlock step (CTutorialManager._CheckDiamondLottery)
		private const int TUTORIAL_UNLOCK_HERO_NODE = 20009;	// the highest node open at that step

		private JsonObject m_Lottery;						// Data/Lottery.json
		private readonly Random m_LotteryRandom = new Random();

		// lottery {"shopID"}: false when the pack is unknown or not paid (nothing changes then)
		private bool _DrawLottery(Player player, string shopID, JsonObject answer)
		{
			if (m_Lottery == null)
			{
				m_Lottery = (JsonObject)_ReadData("Lottery");
			}
			JsonObject pack = m_Lottery["Packs"]?[shopID] as JsonObject;
			JsonArray pool = (pack == null) ? null : m_Lottery["Pools"]?[pack["Pool"]?.ToString() ?? string.Empty] as JsonArray;
			if (pool == null || !_PayLottery(player, pack, answer))
			{
				return false;
			}

			JsonArray rewards = _AnswerList(answer, "ListRewardInfo");
			string tutorialHero = _TutorialDrawHero(player, pack);
			bool isTutorialDraw = tutorialHero != null && _FindCharacter(player, tutorialHero) == null;
			for (int i = 0, draws = _Number(pack["Draws"]); i < draws; i++)
			{
				rewards.Add(_GiveLotteryReward(player, (isTutorialDraw && i == 0) ? tutorialHero : _DrawLotteryReward(pool), answer));
			}
			return true;
		}

		// The hero a tutorial's draw gives, or null: its lottery step's (TutorialHero), or the diamond draw's of its hero unlock step
		// (UnlockHero) while the game points at it
		private string _TutorialDrawHero(Player player, JsonObject pack)
		{
			int step = _Number(player.Profile[TUTORIAL]);
			if (step == TUTORIAL_LOTTERY_STEP)
			{
				return m_Lottery["TutorialHero"]?.ToString();
			}
			if (step == TUTORIAL_UNLOCK_HERO_STEP && pack["Currency"]?.ToString() == "Diamond"
				&& _Number(player.Profile[CAMPAIGN]?["HighestNodeID"]) == TUTORIAL_UNLOCK_HERO_NODE && (player.Profile["ListHero"] as JsonArray)?.Count < 3)
			{
				return m_Lottery["UnlockHero"]?.ToString();
			}
			return null;
		}

		// The pack's free ticket when the player has one and its block time is over (the next one is blocked then), else its price
		private bool _PayLottery(Player player, JsonObject pack, JsonObject answer)
		{
			string ticket = pack["Ticket"]?.ToString();
			JsonObject blocks = player.Profile[CURRENCY_BLOCK] as JsonObject;
			long blockTime = 0;
			if (ticket != null && blocks?[ticket] != null)
			{
				long.TryParse(blocks[ticket].ToString(), out blockTime);
			}

			if (ticket != null && _Number(player.Profile[ticket]) > 0 && blockTime <= _Now())
			{
				if (blocks == null)
				{
					blocks = new JsonObject();
					player.Profile[CURRENCY_BLOCK] = blocks;
				}
				blocks[ticket] = _Now() + _Number(pack["TicketBlockSeconds"]) * 1000L;
				player.Profile[ticket] = _Number(player.Profile[ticket]) - 1;
				answer[ticket] = player.Profile[ticket].DeepClone();
				answer[CURRENCY_BLOCK] = blocks.DeepClone();
				return true;
			}

			return _Pay(player, pack["Currency"]?.ToString() ?? string.Empty, _Number(pack["Price"]), answer);
		}

		// One reward of the pool, each as likely as its weight
		private string _DrawLotteryReward(JsonArray pool)
		{
			int total = 0;
			foreach (JsonNode entry in pool)
			{
				total += _Number(entry?["Weight"]);
			}

			int roll = m_LotteryRandom.Next(total);
			foreach (JsonNode entry in pool)
			{
				roll -= _Number(entry?["Weight"]);
				if (roll < 0)
				{
					return entry["Reward"].ToString();
				}
			}
			return string.Empty;
		}

		// An item ("itemID@quantity") goes to ListItem; a hero not owned joins ListHero at its defaults, an owned one gives its soul stones
		private JsonObject _GiveLotteryReward(Player player, string reward, JsonObject answer)
		{
			JsonObject rewardInfo = new JsonObject();
			rewardInfo["GraduatedItem"] = reward;

			JsonObject hero = m_Lottery["Heroes"]?[reward] as JsonObject;
			if (hero == null)
			{
				_AddItems(player, reward, answer);
				return rewardInfo;
			}

			_NoticeRareHero(player, reward);
			JsonArray heroes = player.Profile["ListHero"] as JsonArray;
			if (heroes == null)
			{
				heroes = new JsonArray();
				player.Profile["ListHero"] = heroes;
			}
			foreach (JsonNode owned in heroes)
			{
				if (owned?["_ID"]?.ToString() == reward)
				{
					int souls = _Number(hero["Souls"]);
					rewardInfo["HeroConvert"] = reward + "@" + souls;
					_AddItems(player, hero["SoulStoneID"] + "@" + souls, answer);
					return rewardInfo;
				}
			}

			JsonObject character = _NewCharacter(reward, _Number(hero["Star"]), _Number(hero["Grade"]), _Number(hero["Quality"]));
			heroes.Add(character);
			_AnswerList(answer, "ListHero").Add(character.DeepClone());
			return rewardInfo;
		}
	}
}
