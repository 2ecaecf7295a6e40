// The plain stand-in of the game's HTTP server: the IAP purchases (iap_purchase), the VIP exp they give and the VIP bonus rewards it reaches.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// A purchase paid in the store reaches the server as iap_purchase {"vipExp", "receipt"} (CIAPPanel.RequestVIPPointUpgrade).
	/// As the billing stand-in, the server takes no payment: it refuses every purchase but one whose receipt a test's own call,
	/// CompletePurchaseForTest, marked paid for a pack. The player's VIP exp then grows by that pack's VIP exp (Data/VIP.json,
	/// Bundle's VIPPoint; the request's vipExp is not taken), its VIP level follows the exp (VIPInfo's RequiredExp), and each
	/// VIP bonus reward whose VIPPoint the exp passes is added to the profile. The client changes nothing itself: it reads VIP
	/// {"_VIP", "Exp"} from the answer's profile, the totals the rewards changed, and the rewards received from its ListVIPReward.
	/// </summary>
	public partial class GameServices
	{
		public const int ERROR_IAP_UNPAID = 402;		// a purchase whose receipt no test marked paid, or whose pack gives no VIP exp

		private JsonObject m_VIP;						// Data/VIP.json
		private readonly Dictionary<string, string> m_PaidReceipts = new Dictionary<string, string>();	// receipt: its pack's _ID

		/// <summary>
		/// For tests only, as StoreController.CompletePurchaseForTest on the billing side: marks the receipt paid for the
		/// pack (Bundle's _ID), so that one iap_purchase with it is granted.
		/// </summary>
		public void CompletePurchaseForTest(string receipt, string packID)
		{
			lock (this)
			{
				m_PaidReceipts[receipt] = packID;
			}
		}

		// iap_purchase: false when no test marked the receipt paid, or its pack gives no VIP exp (nothing changes then)
		private bool _PurchaseIAP(Player player, JsonObject args, JsonObject answer)
		{
			string receipt = args["receipt"]?.ToString() ?? string.Empty;
			if (m_VIP == null)
			{
				m_VIP = (JsonObject)_ReadData("VIP");
			}
			int vipExp = m_PaidReceipts.TryGetValue(receipt, out string packID) ? _Number(m_VIP["Packs"]?[packID]) : 0;
			if (vipExp <= 0)
			{
				return false;
			}
			m_PaidReceipts.Remove(receipt);

			JsonObject vip = player.Profile["VIP"] as JsonObject;
			if (vip == null)
			{
				vip = new JsonObject();
				player.Profile["VIP"] = vip;
			}
			int exp = _Number(vip["Exp"]);
			int newExp = exp + vipExp;

			// The level: 1, and one more for each level's RequiredExp reached, up to the last level
			JsonArray requiredExp = (JsonArray)m_VIP["RequiredExp"];
			int level = 1;
			while (level < requiredExp.Count && newExp >= _Number(requiredExp[level - 1]))
			{
				level++;
			}

			JsonArray received = new JsonArray();
			foreach (JsonNode bonus in (JsonArray)m_VIP["BonusRewards"])
			{
				int point = _Number(bonus["VIPPoint"]);
				if (exp >= point || newExp < point)
				{
					continue;
				}

				JsonObject reward = (JsonObject)bonus["Reward"];
				foreach (KeyValuePair<string, JsonNode> pair in reward)
				{
					if (pair.Key == LIST_ITEM)
					{
						_AddItems(player, pair.Value.ToString(), answer);
					}
					else
					{
						_AddCurrency(player, pair.Key, pair.Value, answer);
					}
				}
				received.Add(reward.DeepClone());
			}

			vip["_VIP"] = level;
			vip["Exp"] = newExp;
			answer["VIP"] = vip.DeepClone();
			answer["ListVIPReward"] = received;
			return true;
		}
	}
}
