/*
 * Parses a server configuration dictionary into settings groups held by one object. LoadJSON
 * checks each top-level key and, when it is present, builds the matching nested class from that
 * sub-dictionary. A missing key leaves the earlier object, or null, in place, so any getter can
 * return null. Each nested constructor converts a value to text and parses it, so numbers stay 0
 * and colors fall back to white when their keys are absent. AvatarInfo keeps working after the
 * load: it maps avatar keys and loads their sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class JGeneralInfo
{
	private AccountInfo mAccount;
	private ArenaInfo mArena;
	private AssaultInfo mAssault;
	private CampaignInfo mCampaign;
	private CrusadeInfo mCrusade;
	private AvatarInfo mAvatar;
	private ChatInfo mChat;

	/// <summary>
	/// Keeps the raw text of the "end" entry. It is parsed only when ResetDailySignIn is read.
	/// </summary>
	private string mResetDailySignIn;

	public JGeneralInfo ()
	{
	}

	public AccountInfo Account
	{
		get{ return this.mAccount; }
	}
	public ArenaInfo Arena
	{
		get{ return this.mArena; }
	}
	public AssaultInfo Assault
	{
		get{ return this.mAssault; }
	}
	public CampaignInfo Campaign
	{
		get{ return this.mCampaign; }
	}
	public CrusadeInfo Crusade
	{
		get{ return this.mCrusade; }
	}
	public AvatarInfo Avatar
	{
		get{ return this.mAvatar; }
	}
	public ChatInfo Chat
	{
		get{ return this.mChat; }
	}
	public DateTime ResetDailySignIn
	{
		// Parses on every read, so LoadJSON must already have seen a ResetDailySignIn entry.
		// DateTime.Parse throws on null or unparseable text, and it reads dates in the current
		// culture's format.
		get{ return DateTime.Parse( this.mResetDailySignIn ); }
	}

	/// <summary>
	/// Merges instead of resetting: a group is replaced only when its key is present. A value that
	/// is not a Dictionary&lt;string, object&gt; makes the cast throw InvalidCastException, and the
	/// groups after it in this order are then not loaded.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data)
	{
		if(data.ContainsKey("Account"))
		{
			this.mAccount = new AccountInfo((Dictionary<string, object>)data["Account"]);
		}

		if (data.ContainsKey("Arena"))
		{
			this.mArena = new ArenaInfo((Dictionary<string, object>)data["Arena"]);
		}

		if (data.ContainsKey ("Assault")) 
		{
			this.mAssault = new AssaultInfo((Dictionary<string, object>)data["Assault"]);
		}

		if (data.ContainsKey ("Campaign")) 
		{
			this.mCampaign = new CampaignInfo((Dictionary<string, object>)data["Campaign"]);
		}
		if (data.ContainsKey("Crusade")) 
		{
			this.mCrusade = new CrusadeInfo( (Dictionary<string, object>)data["Crusade"] );
		}

		if(data.ContainsKey("Avatar"))
		{
			this.mAvatar = new AvatarInfo((Dictionary<string, object>)data["Avatar"]);
		}
		if(data.ContainsKey("Chat"))
		{
			this.mChat = new ChatInfo((Dictionary<string, object>)data["Chat"]);
		}

		if (data.ContainsKey("ResetDailySignIn")) 
		{
			// The "as" cast yields null for a non-dictionary value, and the next line then throws.
			// The sub-dictionary must also contain "end", or the indexer throws
			// KeyNotFoundException.
			Dictionary<string, System.Object> daily = data["ResetDailySignIn"] as Dictionary<string, System.Object>;
			this.mResetDailySignIn = daily ["end"].ToString();
		}
	}

	/// <summary>
	/// Both values stay 0 when their keys are missing.
	/// </summary>
	public class AccountInfo
	{
		public int LimitLevel{ get; private set; }
		public int RenameDiamond{ get; private set; }

		public AccountInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("LimitLevel")) 
			{
				// Converting to text before int.Parse accepts any boxed numeric type whose text is
				// a whole number. A boxed long 30 becomes "30" and parses to 30, while "30.5"
				// throws FormatException.
				this.LimitLevel = int.Parse (data ["LimitLevel"].ToString ());
			}
			if (data.ContainsKey ("RenameDiamond")) 
			{
				this.RenameDiamond = int.Parse (data ["RenameDiamond"].ToString ());
			}
		}
	}

	/// <summary>
	/// Every field stays 0 when its key is absent. No value is range-checked.
	/// </summary>
	public class ArenaInfo
	{
		public int RequiredLevel{ get; private set; }
		public int TurnsPerDay{ get; private set; }
		public int TurnsRegenTime{ get; private set; }
		public int MatchTime{ get; private set; }

		public int FOW_16_9{ get; private set; }
		public int FOW_3_2{ get; private set; }

		public ArenaInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("RequiredLevel")) 
			{
				this.RequiredLevel = int.Parse (data ["RequiredLevel"].ToString());
			}
			if (data.ContainsKey ("TurnsPerDay")) 
			{
				this.TurnsPerDay = int.Parse (data ["TurnsPerDay"].ToString ());
			}
			if (data.ContainsKey ("TurnsRegenTime")) 
			{
				this.TurnsRegenTime = int.Parse (data ["TurnsRegenTime"].ToString ());
			}
			if (data.ContainsKey ("MatchTime")) 
			{
				this.MatchTime = int.Parse (data ["MatchTime"].ToString ());
			}
			if (data.ContainsKey ("FOW_16_9")) 
			{
				this.FOW_16_9 = int.Parse (data["FOW_16_9"].ToString ());
			}
			if (data.ContainsKey ("FOW_3_2")) 
			{
				this.FOW_3_2 = int.Parse (data["FOW_3_2"].ToString ());
			}
		}
	}

	public class AssaultInfo
	{
		public int RequiredLevel{ get; private set; }
		public int LimitTime{ get; private set; }
		public int MatchTime{ get; private set; }
		public int MatchTicketCost{ get; private set; }

		/// <summary>
		/// These stay null when their keys are absent, so callers must check them before indexing.
		/// The text is passed to CGameUtility with '|' as the separator argument.
		/// </summary>
		public int[] DefaultAttackUpgrade{ get; private set; }
		public int[] DefaultDefenseUpgrade{ get; private set; }

		public int PhoenixDownDiamond{ get; private set; }
		public int HealthPotionDiamond{ get; private set; }
		public int FuryPotionDiamond{ get; private set; }

		/// <summary>
		/// Each array always holds two colors. Index 0 comes from the base key and index 1 from the
		/// same key with a "2" suffix. A missing key gives white.
		/// </summary>
		public Color[] ColorRankUp { get; private set; }
		public Color[] ColorRankStay { get; private set; }
		public Color[] ColorRankDown { get; private set; }

		public Color ColorRankUpLine { get; private set; }
		public Color ColorRankStayLine { get; private set; }
		public Color ColorRankDownLine { get; private set; }

		public int FOW_16_9{ get; private set; }
		public int FOW_3_2{ get; private set; }

		public int ResetDiamond{ get; private set; }

		public AssaultInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("RequiredLevel")) 
			{
				this.RequiredLevel = int.Parse (data ["RequiredLevel"].ToString ());
			}

			if (data.ContainsKey ("LimitTime")) 
			{
				this.LimitTime = int.Parse (data ["LimitTime"].ToString ());
			}

			if (data.ContainsKey ("MatchTime")) 
			{
				this.MatchTime = int.Parse (data ["MatchTime"].ToString ());
			}

			if (data.ContainsKey("MatchTicketCost")) 
			{
				this.MatchTicketCost = int.Parse (data["MatchTicketCost"].ToString ());
			}

			if (data.ContainsKey ("DefaultAttackUpgrade")) 
			{
				this.DefaultAttackUpgrade = CGameUtility.ConvertStringToArrayInt (data["DefaultAttackUpgrade"].ToString (), '|');
			}
			if (data.ContainsKey ("DefaultDefenseUpgrade")) 
			{
				this.DefaultDefenseUpgrade = CGameUtility.ConvertStringToArrayInt (data["DefaultDefenseUpgrade"].ToString (), '|');
			}

			if (data.ContainsKey ("PhoenixDownDiamond")) 
			{
				this.PhoenixDownDiamond = int.Parse (data ["PhoenixDownDiamond"].ToString ());
			}
			if (data.ContainsKey ("HealthPotionDiamond")) 
			{
				this.HealthPotionDiamond = int.Parse (data ["HealthPotionDiamond"].ToString ());
			}
			if (data.ContainsKey ("FuryPotionDiamond")) 
			{
				this.FuryPotionDiamond = int.Parse (data ["FuryPotionDiamond"].ToString ());
			}

			// The array is allocated before parsing so that TryParseHtmlString can write straight
			// into its slots through out.
			this.ColorRankUp = new Color[2];
			if (data.ContainsKey ("ColorRankUp")) 
			{
				// The returned bool is not checked. White is applied only when the key is absent,
				// not when its text fails to parse.
				ColorUtility.TryParseHtmlString (data["ColorRankUp"].ToString (), out this.ColorRankUp [0]);
			} 
			else 
			{
				this.ColorRankUp [0] = Color.white;
			}
			if (data.ContainsKey ("ColorRankUp2")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankUp2"].ToString (), out this.ColorRankUp [1]);
			} 
			else 
			{
				this.ColorRankUp [1] = Color.white;
			}

			this.ColorRankStay = new Color[2];
			if (data.ContainsKey ("ColorRankStay")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankStay"].ToString (), out this.ColorRankStay [0]);
			}
			else 
			{
				this.ColorRankStay [0] = Color.white;
			}
			if (data.ContainsKey ("ColorRankStay2")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankStay2"].ToString (), out this.ColorRankStay [1]);
			}
			else 
			{
				this.ColorRankStay [1] = Color.white;
			}

			this.ColorRankDown = new Color[2];
			if (data.ContainsKey ("ColorRankDown")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankDown"].ToString (), out this.ColorRankDown [0]);
			} 
			else 
			{
				this.ColorRankDown [0] = Color.white;
			}
			if (data.ContainsKey ("ColorRankDown2")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankDown2"].ToString (), out this.ColorRankDown [1]);
			} 
			else 
			{
				this.ColorRankDown [1] = Color.white;
			}

			// A property cannot be passed as an out argument. Each line color is therefore parsed
			// into a local that starts as white and is then assigned.
			Color c1 = Color.white;
			if (data.ContainsKey ("ColorRankUpLine")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankUpLine"].ToString (), out c1);
			}
			this.ColorRankUpLine = c1;

			Color c2 = Color.white;
			if (data.ContainsKey ("ColorRankStayLine")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankStayLine"].ToString (), out c2);
			}
			this.ColorRankStayLine = c2;

			Color c3 = Color.white;
			if (data.ContainsKey ("ColorRankDownLine")) 
			{
				ColorUtility.TryParseHtmlString (data["ColorRankDownLine"].ToString (), out c3);
			}
			this.ColorRankDownLine = c3;

			if (data.ContainsKey ("FOW_16_9")) 
			{
				this.FOW_16_9 = int.Parse (data["FOW_16_9"].ToString ());
			}
			if (data.ContainsKey ("FOW_3_2")) 
			{
				this.FOW_3_2 = int.Parse (data["FOW_3_2"].ToString ());
			}

			if(data.ContainsKey("ResetDiamond"))
			{
				this.ResetDiamond = int.Parse (data["ResetDiamond"].ToString ());
			}
		}
	}

	public class CampaignInfo
	{
		public int LimitChapter{ get; private set; }
		/// <summary>
		/// Filled from the key "PieceTimeMs", not "PieceTime". Any change to the source data must
		/// keep that key name.
		/// </summary>
		public int PieceTime{ get; private set; }
		public float SwitchingSpeed{ get; private set; }
		public float SlowSpeed{ get; private set; }

		public int FOW_4_3{ get; private set; }

		public int EliteDefaultTurn{ get; private set; }

		public CampaignInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("LimitChapter")) 
			{
				this.LimitChapter = int.Parse (data ["LimitChapter"].ToString ());
			}
			if (data.ContainsKey ("PieceTimeMs")) 
			{
				this.PieceTime = int.Parse (data ["PieceTimeMs"].ToString ());
			}
			if (data.ContainsKey ("SwitchingSpeed")) 
			{
				// float.Parse follows the current culture, so how text like "1.5" is read depends
				// on the device's decimal separator.
				this.SwitchingSpeed = float.Parse (data ["SwitchingSpeed"].ToString ());
			}
			if (data.ContainsKey ("SlowSpeed")) 
			{
				this.SlowSpeed = float.Parse (data ["SlowSpeed"].ToString ());
			}
			if (data.ContainsKey ("FOW_4_3")) 
			{
				this.FOW_4_3 = int.Parse (data["FOW_4_3"].ToString ());
			}

			if(data.ContainsKey("EliteDefaultTurn"))
			{
				this.EliteDefaultTurn = int.Parse (data["EliteDefaultTurn"].ToString ());
			}
		}
	}

	public class CrusadeInfo
	{
		public int RequiredLevel{ get; private set; }
		/// <summary>
		/// The property name and the data key are spelled the same. Renaming one means renaming the
		/// other.
		/// </summary>
		public int MacthTimeMs{ get; private set; }
		public int StartDiamond { get; private set; }
		public int RevivalDiamond { get; private set; }

		public int FOW_4_3{ get; private set; }

		public CrusadeInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("RequiredLevel")) 
			{
				this.RequiredLevel = int.Parse (data ["RequiredLevel"].ToString ());
			}

			if (data.ContainsKey ("MacthTimeMs")) 
			{
				this.MacthTimeMs = int.Parse (data ["MacthTimeMs"].ToString ());
			}
			else
			{
				// This is the only field here with a non-zero fallback. It stays 0 only if the
				// data supplies 0.
				this.MacthTimeMs = 90000;
			}
			if (data.ContainsKey ("StartDiamond")) 
			{
				this.StartDiamond = int.Parse (data ["StartDiamond"].ToString ());
			}
			if(data.ContainsKey("RevivalDiamond"))
			{
				this.RevivalDiamond = int.Parse (data ["RevivalDiamond"].ToString ());
			}
			if (data.ContainsKey ("FOW_4_3")) 
			{
				this.FOW_4_3 = int.Parse (data["FOW_4_3"].ToString ());
			}
		}
	}
	public class LotteryInfo
	{
		public int LimitLevel{ get; private set; }

		public LotteryInfo(Dictionary<string, object> data)
		{
			if (data.ContainsKey ("LimitLevel")) 
			{
				this.LimitLevel = int.Parse (data ["LimitLevel"].ToString ());
			}
		}
	}

	/// <summary>
	/// Copies every entry as text into an alias table. Map and GetImage consult that table later.
	/// </summary>
	public class AvatarInfo
	{
		public Dictionary<string, string> Avatar = new Dictionary<string,string>();

		public AvatarInfo(Dictionary<string, object> data)
		{
			this.Avatar.Clear ();
			foreach(KeyValuePair<string, object> pair in data)
			{
				// A null value makes ToString throw. The keys come from a dictionary, so Add never
				// meets a duplicate.
				this.Avatar.Add (pair.Key, pair.Value.ToString());
			}
		}

		/// <summary>
		/// Returns the mapped value, or the input unchanged. With {"a1":"b7"}, Map("a1") gives "b7"
		/// and Map("x") gives "x".
		/// </summary>
		public string Map(string data)
		{
			if(this.Avatar.ContainsKey(data))
			{
				return this.Avatar [data];
			}
			return data;
		}

		public Sprite GetImage(string data)
		{
			// Loads by the mapped name, so an unmapped key is loaded under its own name.
			return CUGUIAssetManager.LoadAvatar (Map(data));
		}
	}

	/// <summary>
	/// Keeps each of the three colors three ways: as source text, as a parsed Color, and embedded
	/// in a rich-text format string.
	/// </summary>
	public class ChatInfo
	{
		public string CodeColorMyName{ get; private set; }
		public string CodeColorUserName{ get; private set; }
		public string CodeColorSystem{ get; private set; }

		public string FormatMyChat{ get; private set; }
		public string FormatUserChat{ get; private set; }
		public string FormatCharacterSummon { get; private set; }

		public Color ColorMyName{ get; private set; }
		public Color ColorUserName{ get; private set; }
		public Color ColorSystem{ get; private set; }

		public ChatInfo(Dictionary<string, object> data)
		{
			Color c1 = Color.white;
			if(data.ContainsKey("ColorMyName"))
			{
				this.CodeColorMyName = data ["ColorMyName"].ToString ();
				ColorUtility.TryParseHtmlString (this.CodeColorMyName, out c1);
			}
			else
			{
				// Matches the white already held in c1, so the text and the Color agree when the
				// key is missing.
				this.CodeColorMyName = "#FFFFFFFF";
			}
			// With "#FF0000", string.Format(FormatMyChat, "Ann", "hi") gives
			// "<color=#FF0000>Ann:</color> hi". The raw text goes into the tag even if it failed
			// to parse into ColorMyName.
			this.FormatMyChat = "<color="+ this.CodeColorMyName+">{0}:</color> {1}";
			this.ColorMyName = c1;

			Color c2 = Color.white;
			if(data.ContainsKey("ColorUserName"))
			{
				this.CodeColorUserName = data ["ColorUserName"].ToString ();
				ColorUtility.TryParseHtmlString (this.CodeColorUserName, out c2);
			}
			else
			{
				this.CodeColorUserName = "#FFFFFFFF";
			}
			this.FormatUserChat = "<color="+ this.CodeColorUserName+">{0}:</color> {1}";
			this.ColorUserName = c2;


			Color c3 = Color.white;
			if(data.ContainsKey("ColorSystem"))
			{
				this.CodeColorSystem = data ["ColorSystem"].ToString ();
				ColorUtility.TryParseHtmlString (this.CodeColorSystem, out c3);
			}
			else
			{
				this.CodeColorSystem = "#FFFFFFFF";
			}
			// Takes four arguments: {0} is colored and followed by a colon, and {1} through {3}
			// follow it uncolored.
			this.FormatCharacterSummon = "<color="+ this.CodeColorSystem+">{0}:</color> {1} {2} {3}";
			this.ColorSystem = c3;
		}
	}
}
