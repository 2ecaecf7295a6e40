/*
 * Holds the assault-mode configuration tables: attack and defense upgrades keyed by ID, tower and
 * cannon upgrades and three consumable item tables keyed by level, and a list of per-level defense
 * settings. LoadJSON is the only filler; it reads each list key if present and appends to lists
 * created at construction, so the getters never return null and a second call adds entries after
 * the first ones. Lookups scan the lists and return the first match or null. Nested ItemInfo,
 * UpgradeInfo and UpgradeExtraInfo parse their own dictionaries, and UpgradeExtraInfo can compute
 * a power score through CDataManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class JAssaultInfo {
	private List<UpgradeInfo> mListAttackUpgradeInfo = new List<UpgradeInfo>();
	private List<UpgradeInfo> mListDefenseUpgradeInfo = new List<UpgradeInfo>();
	private List<UpgradeExtraInfo> mListTowerUpgradeInfo = new List<UpgradeExtraInfo>();
	private List<UpgradeExtraInfo> mListCannonUpgradeInfo = new List<UpgradeExtraInfo>();

	private List<ItemInfo> mListPhoenixDownInfo = new List<ItemInfo>();
	private List<ItemInfo> mListHealthPotionInfo = new List<ItemInfo>();
	private List<ItemInfo> mListFuryPotionInfo = new List<ItemInfo>();

	private List<JAssaultDefenseInfo> mListDefenseInfo = new List<JAssaultDefenseInfo>();

	public JAssaultInfo () {
	}


	public List<UpgradeInfo> ListAttackUpgradeInfo {
		get { return mListAttackUpgradeInfo; }
	}

	public List<UpgradeInfo> ListDefenseUpgradeInfo {
		get { return mListDefenseUpgradeInfo; }
	}

	public List<UpgradeExtraInfo> ListTowerUpgradeInfo {
		get { return mListTowerUpgradeInfo; }
	}

	public List<UpgradeExtraInfo> ListCannonUpgradeInfo {
		get { return mListCannonUpgradeInfo; }
	}

	public List<ItemInfo> ListPhoenixDownInfo {
		get { return mListPhoenixDownInfo; }
	}

	public List<ItemInfo> ListHealthPotionInfo {
		get { return mListHealthPotionInfo; }
	}

	public List<ItemInfo> ListFuryPotionInfo {
		get { return mListFuryPotionInfo; }
	}

	public List<JAssaultDefenseInfo> ListDefenseInfo {
		get { return mListDefenseInfo; }
	}

	/// <summary>
	/// Returns the first entry whose _ID equals id; entries loaded without an _ID key have _ID 0,
	/// so an id of 0 can match them.
	/// </summary>
	public UpgradeInfo GetAttackUpgradeInfo(int id) {
		int listCount = mListAttackUpgradeInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListAttackUpgradeInfo[i]._ID == id) {
				return mListAttackUpgradeInfo[i];
			}
		}
		return null;
	}

	public UpgradeInfo GetDefenseUpgradeInfo(int id) {
		int listCount = mListDefenseUpgradeInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListDefenseUpgradeInfo[i]._ID == id) {
				return mListDefenseUpgradeInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Tries position level - 1 first, which hits directly when the list is stored in level order
	/// starting at 1; for level 3 it checks index 2 and returns it if its _Level is 3. Otherwise,
	/// or for level 0 or below, it falls back to a full scan, so out-of-order lists still resolve.
	/// </summary>
	public UpgradeExtraInfo GetTowerUpgradeInfo(int level) {
		int index = level - 1;
		if (index >= 0 && index < mListTowerUpgradeInfo.Count && mListTowerUpgradeInfo[index]._Level == level) {
			return mListTowerUpgradeInfo[index];
		}

		int listCount = mListTowerUpgradeInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListTowerUpgradeInfo[i]._Level == level) {
				return mListTowerUpgradeInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same direct-index-then-scan lookup as GetTowerUpgradeInfo, over the cannon table.
	/// </summary>
	public UpgradeExtraInfo GetCannonUpgradeInfo(int level) {
		int index = level - 1;
		if (index >= 0 && index < mListCannonUpgradeInfo.Count && mListCannonUpgradeInfo[index]._Level == level) {
			return mListCannonUpgradeInfo[index];
		}
		
		int listCount = mListCannonUpgradeInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListCannonUpgradeInfo[i]._Level == level) {
				return mListCannonUpgradeInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Levels below 1 are raised to 1, so 0 or a negative level returns the level-1 entry if one
	/// exists; null when no entry has that level.
	/// </summary>
	public ItemInfo GetPhoenixDownInfo(int level) {
		if (level < 1) {
			level = 1;
		}
		int listCount = mListPhoenixDownInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListPhoenixDownInfo[i]._Level == level) {
				return mListPhoenixDownInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same clamp-then-scan lookup as GetPhoenixDownInfo, over the health potion table.
	/// </summary>
	public ItemInfo GetHealthPotionInfo(int level) {
		if (level < 1) {
			level = 1;
		}
		int listCount = mListHealthPotionInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListHealthPotionInfo[i]._Level == level) {
				return mListHealthPotionInfo[i];
			}
		}
		return null;
	}

	public ItemInfo GetFuryPotionInfo(int level) {
		if (level < 1) {
			level = 1;
		}
		int listCount = mListFuryPotionInfo.Count;
		for (int i = 0; i < listCount; i++) {
			if (mListFuryPotionInfo[i]._Level == level) {
				return mListFuryPotionInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches each JAssaultDefenseInfo by _Level without clamping; null when no level matches.
	/// </summary>
	public JAssaultDefenseInfo GetDefenseInfo(int defenseLevel) {
		int count = mListDefenseInfo.Count;
		for (int i = 0; i < count; i++) {
			if (mListDefenseInfo[i]._Level == defenseLevel) {
				return mListDefenseInfo[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Each list section is optional, and an absent key leaves that list as it was. Entries must be
	/// dictionaries, or the cast throws.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data) {
		if (data.ContainsKey("ListAttackUpgrade")) {
			List<object> list = (List<object>)data["ListAttackUpgrade"];
			for (int i = 0; i < list.Count; i++) {
				mListAttackUpgradeInfo.Add(new UpgradeInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("ListDefenseUpgrade")) {
			List<object> list = (List<object>)data["ListDefenseUpgrade"];
			for (int i = 0; i < list.Count; i++) {
				mListDefenseUpgradeInfo.Add(new UpgradeInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("ListTowerUpgrade")) {
			List<object> list = (List<object>)data["ListTowerUpgrade"];
			for (int i = 0; i < list.Count; i++) {
				mListTowerUpgradeInfo.Add(new UpgradeExtraInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("ListCannonUpgrade")) {
			List<object> list = (List<object>)data["ListCannonUpgrade"];
			for (int i = 0; i < list.Count; i++) {
				mListCannonUpgradeInfo.Add(new UpgradeExtraInfo((Dictionary<string, object>)list[i]));
			}
		}

		if (data.ContainsKey("ListPhoenixDown")) {
			List<object> list = (List<object>)data["ListPhoenixDown"];
			for (int i = 0; i < list.Count; i++) {
				mListPhoenixDownInfo.Add(new ItemInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("ListHealthPotion")) {
			List<object> list = (List<object>)data["ListHealthPotion"];
			for (int i = 0; i < list.Count; i++) {
				mListHealthPotionInfo.Add(new ItemInfo((Dictionary<string, object>)list[i]));
			}
		}
		if (data.ContainsKey("ListFuryPotion")) {
			List<object> list = (List<object>)data["ListFuryPotion"];
			for (int i = 0; i < list.Count; i++) {
				mListFuryPotionInfo.Add(new ItemInfo((Dictionary<string, object>)list[i]));
			}
		}

		// Reads DefenseLevel_1, DefenseLevel_2 and so on until the first missing number, so with
		// keys 1, 2 and 4 only the first two are loaded.
		for (int i = 1; data.ContainsKey("DefenseLevel_" + i); i++) {
			JAssaultDefenseInfo defenseInfo = new JAssaultDefenseInfo();
			defenseInfo.LoadJSON((Dictionary<string, object>)data["DefenseLevel_" + i]);
			mListDefenseInfo.Add(defenseInfo);
		}
	}

	/// <summary>
	/// One level of a consumable item; missing keys leave _Level and Value at 0 and Avatar null.
	/// </summary>
	public class ItemInfo {

		public ItemInfo (Dictionary<string, object> data) {
			if (data.ContainsKey("_Level")) {
				_Level = int.Parse(data["_Level"].ToString());
			}
			if (data.ContainsKey("Avatar")) {
				Avatar = data["Avatar"].ToString();
			}
			if (data.ContainsKey("Value")) {
				// float.Parse without a format provider uses the current culture, so the decimal
				// separator in the text must match it.
				Value = float.Parse(data["Value"].ToString());
			}
		}

		public int _Level {
			get; private set;
		}
		public string Avatar {
			get; private set;
		}
		public float Value {
			get; private set;
		}
	}

	/// <summary>
	/// Upgrade definition with purchase requirements and at most one of two optional blocks,
	/// Override or Extra, that set node and level values.
	/// </summary>
	public class UpgradeInfo {
		public UpgradeInfo (Dictionary<string, object> data) {
			if (data.ContainsKey("_ID")) {
				_ID = int.Parse(data["_ID"].ToString());
			}
			if (data.ContainsKey("Avatar")) {
				Avatar = data["Avatar"].ToString();
			} else {
				Avatar = string.Empty;
			}
			if (data.ContainsKey("Name")) {
				Name = data["Name"].ToString();
			} else {
				Name = string.Empty;
			}
			if (data.ContainsKey("Description")) {
				Description = data["Description"].ToString();
			} else {
				Description = string.Empty;
			}
			// Requirement fields stay 0 when the block or the individual key is absent.
			if (data.ContainsKey("Requirement")) {
				Dictionary<string, object> requirement = (Dictionary<string, object>)data["Requirement"];
				if (requirement.ContainsKey("ID")) {
					RequiredID = int.Parse(requirement["ID"].ToString());
				}
				if (requirement.ContainsKey("AccLv")) {
					AccountLevel = int.Parse(requirement["AccLv"].ToString());
				}
				if (requirement.ContainsKey("Gold")) {
					Gold = int.Parse(requirement["Gold"].ToString());
				}
				if (requirement.ContainsKey("AGold")) {
					AGold = int.Parse(requirement["AGold"].ToString());
				}
			}

			// When Override is present it sets IsOverride and may fill any override field, and the
			// Extra block below is then ignored even if present.
			if (data.ContainsKey("Override")) {
				IsOverride = true;

				Dictionary<string, object> over = (Dictionary<string, object>)data["Override"];
				if (over.ContainsKey("_Node")) {
					Node = over["_Node"].ToString();
				}
				if (over.ContainsKey("DefenseLevel")) {
					DefenseLevel = int.Parse(over["DefenseLevel"].ToString());
				}
				if (over.ContainsKey("NumPhoenixDown")) {
					NumPhoenixDown = int.Parse(over["NumPhoenixDown"].ToString());
				}
				if (over.ContainsKey("NumHealthPotion")) {
					NumHealthPotion = int.Parse(over["NumHealthPotion"].ToString());
				}
				if (over.ContainsKey("NumFuryPotion")) {
					NumFuryPotion = int.Parse(over["NumFuryPotion"].ToString());
				}
				if (over.ContainsKey("NumHero")) {
					NumHero = int.Parse(over["NumHero"].ToString());
				}
				if (over.ContainsKey("NumPet")) {
					NumPet = int.Parse(over["NumPet"].ToString());
				}
				if (over.ContainsKey("NumFriend")) {
					NumFriend = int.Parse(over["NumFriend"].ToString());
				}
				if (over.ContainsKey("HealthPotionLevel")) {
					HealthPotionLevel = int.Parse(over["HealthPotionLevel"].ToString());
				}
				if (over.ContainsKey("FuryPotionLevel")) {
					FuryPotionLevel = int.Parse(over["FuryPotionLevel"].ToString());
				}
				if (over.ContainsKey("TowerLevel")) {
					TowerLevel = int.Parse(over["TowerLevel"].ToString());
				}
				if (over.ContainsKey("CannonLevel")) {
					CannonLevel = int.Parse(over["CannonLevel"].ToString());
				}
			} else {
				IsOverride = false;
			}

			// extra can be use if override is false
			if (data.ContainsKey("Extra") && !IsOverride) {
				IsExtra = true;

				Dictionary<string, object> extra = (Dictionary<string, object>)data["Extra"];
				if (extra.ContainsKey("_Node")) {
					Node = extra["_Node"].ToString();
				}
				if (extra.ContainsKey("TowerLevel")) {
					TowerLevel = int.Parse(extra["TowerLevel"].ToString());
				}
				if (extra.ContainsKey("CannonLevel")) {
					CannonLevel = int.Parse(extra["CannonLevel"].ToString());
				}
			} else {
				IsExtra = false;
			}
		}
		public int _ID {
			get; private set;
		}
		public string Avatar {
			get; private set;
		}
		public string Name {
			get; private set;
		}
		public string Description {
			get; private set;
		}
		public int RequiredID {
			get; private set;
		}
		public int AccountLevel {
			get; private set;
		}
		public int Gold {
			get; private set;
		}
		public int AGold {
			get; private set;
		}
		public bool IsOverride {
			get; private set;
		}
		public bool IsExtra {
			get; private set;
		}
		// over and extra data
		public string Node {
			get; private set;
		}
		public int DefenseLevel {
			get; private set;
		}
		public int NumPhoenixDown {
			get; private set;
		}
		public int NumHealthPotion {
			get; private set;
		}
		public int NumFuryPotion {
			get; private set;
		}
		public int NumHero {
			get; private set;
		}
		public int NumPet {
			get; private set;
		}
		public int NumFriend {
			get; private set;
		}
		public int HealthPotionLevel {
			get; private set;
		}
		public int FuryPotionLevel {
			get; private set;
		}
		public int TowerLevel {
			get; private set;
		}
		public int CannonLevel {
			get; private set;
		}
	}

	/// <summary>
	/// One level of a tower or cannon upgrade: its cost and, under Data, the character settings
	/// used to compute its power.
	/// </summary>
	public class UpgradeExtraInfo {
		public UpgradeExtraInfo (Dictionary<string, object> data) {
			if (data.ContainsKey("_Level")) {
				_Level = int.Parse(data["_Level"].ToString());
			}
			if (data.ContainsKey("AGold")) {
				AGold = int.Parse(data["AGold"].ToString());
			}
			if (data.ContainsKey("Gold")) {
				Gold = int.Parse(data["Gold"].ToString());
			}
			// Grade, Star and Level default to 1 only when the Data block exists; without it they
			// stay 0 and LogicID stays null.
			if (data.ContainsKey("Data")) {
				Dictionary<string, object> d = (Dictionary<string, object>)data["Data"];
				if (d.ContainsKey("ID")) {
					LogicID = d["ID"].ToString();
				}
				if (d.ContainsKey("Grade")) {
					LogicGrade = int.Parse(d["Grade"].ToString());
				} else {
					LogicGrade = 1;
				}
				if (d.ContainsKey("Star")) {
					LogicStar = int.Parse(d["Star"].ToString());
				} else {
					LogicStar = 1;
				}
				if (d.ContainsKey("Level")) {
					// ushort.Parse throws for non-numeric text or values outside 0 to 65535.
					LogicLevel = ushort.Parse(d["Level"].ToString());
				} else {
					LogicLevel = 1;
				}
			}
		}

		public int _Level {
			get; private set;
		}
		public int Gold {
			get; private set;
		}
		public int AGold {
			get; private set;
		}
		// Extra data
		public string LogicID {
			get; private set;
		}
		public int LogicGrade {
			get; private set;
		}
		public int LogicStar {
			get; private set;
		}
		public ushort LogicLevel {
			get; private set;
		}
		/// <summary>
		/// Sums, over every field name in the power weight table, the character's current attribute
		/// value times its weight, then truncates to int; weights 2 and 0.5 on values 100 and 30
		/// give 215. Returns 0 when no power table is loaded.
		/// </summary>
		public int GetPower() {
			float result = 0f;
			JPowerInfo powerInfo = CDataManager.Instance.PowerInfo;
			if (powerInfo != null) {
				// The character data is fetched by LogicID, and ApplyLevelup is called with
				// LogicLevel and LogicStar before any attribute is read.
				CCharacterData characterData = CDataManager.Instance.GetCharacterData(LogicID, true);
				characterData.ApplyLevelup(LogicLevel, LogicStar);
				foreach (System.Collections.Generic.KeyValuePair<string, float> pair in powerInfo.Data) {
					// Each weight key is turned into an EEntityDataFields value by name through
					// JEnumParser.
					MOBA.EEntityDataFields f = (MOBA.EEntityDataFields)JEnumParser.ParseEnum(typeof(MOBA.EEntityDataFields), pair.Key);
					result += characterData.GetAttribute(f).CurrentValue * pair.Value;
				}
			}
			return (int)result;
		}
	}
}
