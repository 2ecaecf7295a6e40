/*
 * Builds a read-only record of one assault history entry from a parsed JSON dictionary: the
 * top-level key, status and time strings, plus an optional extraData object holding new ranks, the
 * two players and a battle log. The constructor hands the whole dictionary to LoadJSON, which
 * fills fields only for keys that are present, so missing keys leave strings empty, ints zero and
 * objects null. Nested PlayerInfo and BattleInfo objects parse their own sub-dictionaries the same
 * way, and each cast to Dictionary or List throws if the JSON has a different shape.
 */
using UnityEngine;
using System.Collections.Generic;

public class JAssaultHistoryInfo {
	private int mWinnerNewRank;
	private int mLoserNewRank;

	private PlayerInfo mAttacker;
	private PlayerInfo mDefender;

	private List<BattleInfo> mListBattle;

	private string mKey = string.Empty;
	private string mStatus = string.Empty;
	private string mTime = string.Empty;


	public JAssaultHistoryInfo (Dictionary<string, object> data) {
		LoadJSON(data);
	}

	public string Key {
		get { return mKey; }
	}

	public string Status {
		get { return mStatus; }
	}

	public string Time {
		get { return mTime; }
	}

	public int WinnerNewRank {
		get { return mWinnerNewRank; }
	}

	public int LoserNewRank {
		get { return mLoserNewRank; }
	}

	public PlayerInfo Attacker {
		get { return mAttacker; }
	}

	public PlayerInfo Defender {
		get { return mDefender; }
	}

	public List<BattleInfo> ListBattle {
		get { return mListBattle; }
	}

	/// <summary>
	/// Can be called again on an existing instance; fields are overwritten only for keys that are
	/// present, and whenever extraData exists the battle list is replaced rather than appended to.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data) {
		if (data.ContainsKey("key")) {
			mKey = data["key"].ToString();
		}
		if (data.ContainsKey("status")) {
			mStatus = data["status"].ToString();
		}
		if (data.ContainsKey("time")) {
			mTime = data["time"].ToString();
		}

		if (data.ContainsKey("extraData")) {
			Dictionary<string, object> ed = (Dictionary<string, object>)data["extraData"];

			if (ed.ContainsKey("WinRank")) {
				mWinnerNewRank = int.Parse(ed["WinRank"].ToString());
			}
			if (ed.ContainsKey("LoseRank")) {
				mLoserNewRank = int.Parse(ed["LoseRank"].ToString());
			}

			if (ed.ContainsKey("Attacker")) {
				mAttacker = new PlayerInfo((Dictionary<string, object>)ed["Attacker"]);
			}
			if (ed.ContainsKey("Defender")) {
				mDefender = new PlayerInfo((Dictionary<string, object>)ed["Defender"]);
			}

			// Created only inside the extraData branch, so ListBattle stays null when extraData is
			// missing but is an empty list when extraData has no BattleLog.
			mListBattle = new List<BattleInfo>();
			if (ed.ContainsKey("BattleLog")) {
				List<object> list = (List<object>)ed["BattleLog"];
				int listCount = list.Count;
				for (int i = 0; i < listCount; i++) {
					mListBattle.Add(new BattleInfo((Dictionary<string, object>)list[i]));
				}
			}
		}
	}

	/// <summary>
	/// Parses one side of the fight; ListCharacterData stays null unless its key exists, which
	/// GetCharacter checks before searching.
	/// </summary>
	public class PlayerInfo {
		public PlayerInfo (Dictionary<string, object> data) {
			if (data.ContainsKey("_ID")) {
				_ID = data["_ID"].ToString();
			}
			if (data.ContainsKey("Name")) {
				Name = data["Name"].ToString();
			}
			if (data.ContainsKey("AccLevel")) {
				AccountLevel = int.Parse(data["AccLevel"].ToString());
			}
			if (data.ContainsKey("DefenseLevel")) {
				DefenseLevel = int.Parse(data["DefenseLevel"].ToString());
			}
			if (data.ContainsKey("ListCharacterData")) {
				ListCharacterData = new List<JCharacterFixedData>();
				List<object> list = (List<object>)data["ListCharacterData"];
				int listCount = list.Count;
				for (int i = 0; i < listCount; i++) {
					ListCharacterData.Add(new JCharacterFixedData((Dictionary<string, object>)list[i]));
				}
			}
		}

		public string _ID {
			get; private set;
		}
		public string Name {
			get; private set;
		}
		public int AccountLevel{
			get; private set;
		}
		public int DefenseLevel{
			get; private set;
		}
		public List<JCharacterFixedData> ListCharacterData {
			get; private set;
		}

		/// <summary>
		/// Linear search on each entry's Index value, not on list position; returns the first
		/// match, or null when the list is absent or nothing matches.
		/// </summary>
		public JCharacterFixedData GetCharacter(int index) {
			if (ListCharacterData != null) {
				int listCount = ListCharacterData.Count;
				for (int i = 0; i < listCount; i++) {
					if (ListCharacterData[i].Index == index) {
						return ListCharacterData[i];
					}
				}
			}
			return null;
		}
	}

	public class BattleInfo {
		public BattleInfo (Dictionary<string, object> data) {
			if (data.ContainsKey("ID")) {
				_ID = data["ID"].ToString();
			}
			if (data.ContainsKey("Info")) {
				Dictionary<string, object> info = (Dictionary<string, object>)data["Info"];
				if (info.ContainsKey("Node")) {
					Node = info["Node"].ToString();
				}
			}

			if (data.ContainsKey("Result")) {
				Dictionary<string, object> result = (Dictionary<string, object>)data["Result"];
				if (result.ContainsKey("status")) {
					Status = result["status"].ToString();
				}
				if (result.ContainsKey("Info")) {
					Dictionary<string, object> info = (Dictionary<string, object>)result["Info"];
					// ListAttacker, ListDefender and ListAssistant are only created when
					// Result.Info exists; otherwise they stay null.
					ListAttacker = new List<JCharacterStatus>();
					if (info.ContainsKey("mc")) {
						List<object> list = (List<object>)info["mc"];
						int listCount = list.Count;
						for (int i = 0; i < listCount; i++) {
							ListAttacker.Add(new JCharacterStatus((Dictionary<string, object>)list[i]));
						}
					}

					// Defaults to 999 so that, without num_def, every npc entry counts as a
					// defender; it is then clamped to the npc count to keep the loops in range.
					int numDefender = 999;
					if (info.ContainsKey("num_def")) {
						numDefender = int.Parse(info["num_def"].ToString());
					}
					ListDefender = new List<JCharacterStatus>();
					ListAssistant = new List<JCharacterStatus>();
					if (info.ContainsKey("npc")) {
						List<object> list = (List<object>)info["npc"];
						int listCount = list.Count;
						if (numDefender > listCount) {
							numDefender = listCount;
						}
						// The npc list is split by position: for num_def 3 and five entries,
						// entries 0 to 2 become defenders and entries 3 to 4 assistants.
						for (int i = 0; i < numDefender; i++) {
							ListDefender.Add(new JCharacterStatus((Dictionary<string, object>)list[i]));
						}
						for (int i = numDefender; i < listCount; i++) {
							ListAssistant.Add(new JCharacterStatus((Dictionary<string, object>)list[i]));
						}
					}
					if (info.ContainsKey("replay")) {
						ReplayFile = info["replay"].ToString();
					}
				}
			}
		}

		public string _ID {
			get; private set;
		}
		public string Node {
			get; private set;
		}
		public string Status {
			get; private set;
		}
		public List<JCharacterStatus> ListAttacker {
			get; private set;
		}
		public List<JCharacterStatus> ListDefender {
			get; private set;
		}
		public List<JCharacterStatus> ListAssistant {
			get; private set;
		}
		public string ReplayFile {
			get; private set;
		}
	}
}
