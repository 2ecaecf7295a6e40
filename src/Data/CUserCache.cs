/*
 * Stores user options and per-mode game progress in Unity PlayerPrefs through static getter and
 * setter pairs, each pair sharing one key. It also holds a few in-memory static values that
 * screens use to pass state. Audio setters push the new value to CAudioManager at once, while
 * getters only read storage. Team lists are saved as one '|'-joined string and split back on read.
 * Several team keys embed the player's name with its "anonymous:" prefix removed, so JUserProfile
 * must be loaded before those calls.
 */
using MOBA;
using System;
using UnityEngine;

public class CUserCache
{

	/// <summary>
	/// These static fields live only in memory: they are never written to PlayerPrefs and reset
	/// when the process restarts.
	/// </summary>
	public static int MemCache_CharacterSelectionIndex;
	public static int MemCache_HeroSelectionEquipIndex;
	public static string MemCache_HeroSelectionEquipItemID;
	public static Action MemCache_RefreshEquipBoard;
	
	#region OPTIONS
	public static void SetDefaultLanguage(ELanguage value)
	{
		// Stored as the enum's integer value, so GetDefaultLanguage returns the member with value
		// 0 when nothing is stored.
		PlayerPrefs.SetInt("DefaultLanguage", (int)value);
	}

	public static ELanguage GetDefaultLanguage()
	{
		return (ELanguage)PlayerPrefs.GetInt("DefaultLanguage", 0);
	}

	/// <summary>
	/// One music volume is saved and applied to both 2D and 3D music.
	/// </summary>
	public static void SetVolumeMusic(float value)
	{
		PlayerPrefs.SetFloat("VolumeMusic", value);
		CAudioManager.Instance.SetVolumeMusic2D(value);
		CAudioManager.Instance.SetVolumeMusic3D(value);
	}

	public static float GetVolumeMusic()
	{
		return PlayerPrefs.GetFloat("VolumeMusic", 1.0f);
	}

	/// <summary>
	/// A single sound setting covers all SFX and voice sources, 2D and 3D alike.
	/// </summary>
	public static void SetVolumeSound(float value)
	{
		PlayerPrefs.SetFloat("VolumeSound", value);
		CAudioManager.Instance.SetVolumeAllSFX2D(value);
		CAudioManager.Instance.SetVolumeAllSFX3D(value);
		CAudioManager.Instance.SetVolumeAllVoice2D(value);
		CAudioManager.Instance.SetVolumeAllVoice3D(value);

	}

	public static float GetVolumeSound()
	{
		return PlayerPrefs.GetFloat("VolumeSound", 1.0f);
	}

	/// <summary>
	/// Stores the raw int: only 1 mutes, and any other value unmutes.
	/// </summary>
	public static void SetMuteMusic(int value)
	{
		PlayerPrefs.SetInt("MuteMusic", value);
		CAudioManager.Instance.MuteMusic2D(value == 1);
		CAudioManager.Instance.MuteMusic3D(value == 1);
	}

	public static int GetMuteMusic()
	{
		return PlayerPrefs.GetInt("MuteMusic", 0);
	}

	public static void SetMuteSound(int value)
	{
		PlayerPrefs.SetInt("MuteSound", value);
		CAudioManager.Instance.MuteAllSFX2D(value == 1);
		CAudioManager.Instance.MuteAllSFX3D(value == 1);
		CAudioManager.Instance.MuteAllVoice2D(value == 1);
		CAudioManager.Instance.MuteAllVoice3D(value == 1);
	}

	/// <summary>
	/// Power saving reads as on (1) when unset, while the mute flags default to 0.
	/// </summary>
	public static int GetPowerSaving()
	{
		return PlayerPrefs.GetInt("PowerSaving", 1);
	}

	public static void SetPowerSaving(int value)
	{
		PlayerPrefs.SetInt("PowerSaving", value);
	}

	public static int GetMuteSound()
	{
		return PlayerPrefs.GetInt("MuteSound", 0);
	}

	public static void SetGraphicQuality(int quality)
	{
		PlayerPrefs.SetInt("Graphic", quality);
	}

	public static int GetGraphicQuality()
	{
		// Returns -1 when the key is unset.
		return PlayerPrefs.GetInt("Graphic", -1);
	}

	public static void SetShadow(bool value)
	{
		PlayerPrefs.SetInt("Shadow", value ? 1 : 0);
	}

	public static bool IsShadow()
	{
		// Shadows count as on when unset, and any stored value other than 1 reads as off.
		return PlayerPrefs.GetInt("Shadow", 1) == 1;
	}
	
	public static void SetArtisanSelectedHero(string value)
	{
		PlayerPrefs.SetString("ArtisanSelectedHero", value);
	}

	public static string GetArtisanSelectedHero()
	{
		return PlayerPrefs.GetString("ArtisanSelectedHero", string.Empty);
	}
	
	public static void SetArtisanGemUpgrade(string value)
	{
		PlayerPrefs.SetString("ArtisanGemUpgrade", value);
	}

	public static string GetArtisanGemUpgrade()
	{
		return PlayerPrefs.GetString("ArtisanGemUpgrade", string.Empty);
	}
	
	/// <summary>
	/// Only the key's presence counts and the stored version is not compared, so any saved version
	/// marks the mail done.
	/// </summary>
	public static bool CheckCommunityEmailDone(JServerConfig.CommunityEmail mail)
	{
		if (PlayerPrefs.HasKey(mail.id))
		{
			return true;
		}

		return false;
	}
	
	//MAIL done
	public static void SetCommunityEmailDone(JServerConfig.CommunityEmail mail)
	{
		// The mail id itself is the key, so it shares the PlayerPrefs namespace with every other
		// key here.
		PlayerPrefs.SetString(mail.id, mail.version.ToString());
	}

	#endregion
	
	/// <summary>
	/// Deletes all PlayerPrefs keys, so options fall back to their getter defaults, for example
	/// volume 1.0 and shadows on.
	/// </summary>
	public static void Clear()
	{
		PlayerPrefs.DeleteAll();
	}
	
	public static void SetUserLevelUp(int value)
	{
		PlayerPrefs.SetInt("UserLevelUp", value);
	}
	
	/// <summary>
	/// Any stored non-zero value reads as true, and an unset key reads as false.
	/// </summary>
	public static bool GetUserLevelUp()
	{
		if (PlayerPrefs.GetInt("UserLevelUp", 0) == 0)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	public static void SetIDItemFind(string id)
	{
		PlayerPrefs.SetString("ItemFind", id);
	}
	
	public static string GetIDItemFind()
	{
		return PlayerPrefs.GetString("ItemFind", string.Empty);
	}
	
	
	
	public static void SetGameMode(EGameMode mode)
	{
		PlayerPrefs.SetString("GameMode", mode.ToString());
	}

	public static EGameMode GetGameMode()
	{
		// Enum.Parse throws unless the stored text names an EGameMode member (case ignored), so
		// SetGameMode must run before this.
		return (EGameMode) Enum.Parse(typeof(EGameMode), PlayerPrefs.GetString("GameMode"), true);
	}

	public static void SetGameAction(EGameAction mode)
	{
		PlayerPrefs.SetString("GameAction", mode.ToString());
	}

	public static EGameAction GetGameAction()
	{
		// Same rule as GetGameMode: SetGameAction must already have stored a valid EGameAction
		// name.
		return (EGameAction)Enum.Parse(typeof(EGameAction), PlayerPrefs.GetString("GameAction"), true);
	}
	
	public static void SetCustomData (string key, string val)
	{
		PlayerPrefs.SetString (key, val);
	}

	public static string GetCustomData (string key, string defaultValue)
	{
		return PlayerPrefs.GetString (key, defaultValue);
	}
	
	public static void SetDailyBonus(int value)
	{
		// The key is prefixed with the account ID, so each account on the device keeps its own
		// value. An unset key falls back to JUserProfile.Instance.DailyBonus.
		PlayerPrefs.SetInt(JAccount.Instance.AccountID + "DailyBonus", value);
	}
	
	public static int GetDailyBonus()
	{
		return PlayerPrefs.GetInt(JAccount.Instance.AccountID + "DailyBonus", JUserProfile.Instance.DailyBonus);
	}
	
	#region arena
	
	public static void SetArenaCurrentNodeID(int nodeID)
	{
		PlayerPrefs.SetInt("ArenaCurrentNodeID", nodeID);
	}
	
	public static int GetArenaCurrentNodeID()
	{
		return PlayerPrefs.GetInt("ArenaCurrentNodeID", 10001);
	}
	
	public static void SetArenaOpponentID(string id)
	{
		PlayerPrefs.SetString("ArenaOpponentID", id);
	}
	
	public static string GetArenaOpponentID()
	{
		return PlayerPrefs.GetString("ArenaOpponentID");
	}
	
	public static void SetArenaOpponentDefenseLevel(int level)
	{
		PlayerPrefs.SetInt("ArenaOpponentDefenseLevel", level);
	}
	
	public static int GetArenaOpponentDefenseLevel()
	{
		return PlayerPrefs.GetInt("ArenaOpponentDefenseLevel");
	}
	
	/// <summary>
	/// Null leaves the saved team unchanged. Ids are joined by '|', so {"a","b","c"} becomes
	/// "a|b|c", and ids must not contain '|'.
	/// </summary>
	public static void SetArenaTeamAttack(string[] charIds)
	{
		if (charIds == null) return;
		string value = string.Empty;
		for (int i = 0; i < charIds.Length; ++i)
		{
			if (i == 0)
			{
				value = charIds[i];
			}
			else
			{
				value += "|" + charIds[i];
			}
		}
		PlayerPrefs.SetString("ArenaTeamAttack", value);
	}
	
	public static string[] GetArenaTeamAttack()
	{
		// Split always returns at least one entry, so an unset key yields one blank entry rather
		// than an empty array.
		return PlayerPrefs.GetString("ArenaTeamAttack", string.Empty).Split('|');
	}
	
	#endregion arena

	#region assault
	
	public static void SetAssaultRank(string accID, int leagueID, int rank, long endTime)
	{
		// Packs three fields as "leagueID|rank|endTime", keyed per account. For example, league 3,
		// rank 12 and end 5000 give "3|12|5000".
		PlayerPrefs.SetString("AssaultRank_" + accID, leagueID + "|" + rank + "|" + endTime);
	}
	
	public static string GetAssaultRank(string accID, string field = "rank")
	{
		// The requested field is returned only when exactly three parts are present. An unknown
		// field name or a malformed value gives string.Empty. For "3|12|5000", field "endTime"
		// returns "5000".
		string[] splits = PlayerPrefs.GetString("AssaultRank_" + accID).Split('|');
		if (splits.Length == 3)
		{
			if (field == "leagueID")
				return splits[0];
			else if (field == "rank")
				return splits[1];
			else if (field == "endTime")
				return splits[2];
		}
		
		return string.Empty;
	}
	
	public static void SetAssaultCurrentDefenseNode(string node)
	{
		PlayerPrefs.SetString("AssaultDefenseNode", node);
	}
	
	public static string GetAssaultCurrentDefenseNode()
	{
		return PlayerPrefs.GetString("AssaultDefenseNode", string.Empty);
	}
	
	public static void SetAssaultCurrentTargetNode(string node)
	{
		PlayerPrefs.SetString("AssaultTargetNode", node);
	}
	
	public static string GetAssaultCurrentTargetNode()
	{
		return PlayerPrefs.GetString("AssaultTargetNode", string.Empty);
	}
	
	public static void SetAssaultJustStartMap(bool isJustStart)
	{
		PlayerPrefs.SetInt("AssaultJustStart", isJustStart ? 1 : 0);
	}
	
	public static bool IsAssaultJustStartMap()
	{
		// Any positive stored value counts as true.
		return PlayerPrefs.GetInt("AssaultJustStart", 0) > 0;
	}
	#endregion assault

	public static void SetCampaignCurrentChapter(int chapID)
	{
		PlayerPrefs.SetInt("CampaignCurrentChapter", chapID);
	}
	
	public static int GetCampaignCurrentChapter()
	{
		// Campaign chapter and node both default to 1 when unset.
		return PlayerPrefs.GetInt("CampaignCurrentChapter", 1);
	}

	public static void SetCampaignCurrentNodeID(int nodeID)
	{
		PlayerPrefs.SetInt("CampaignCurrentNodeID", nodeID);
	}
	
	public static int GetCampaignCurrentNodeID()
	{
		return PlayerPrefs.GetInt("CampaignCurrentNodeID", 1);
	}
	
	public static void SetCampaignTeamAttack(string[] charIds)
	{
		if (charIds == null) return;
		string value = string.Empty;
		for (int i = 0; i < charIds.Length; ++i)
		{
			if (i == 0)
			{
				value = charIds[i];
			}
			else
			{
				value += "|" + charIds[i];
			}
		}
		PlayerPrefs.SetString("CampaignTeamAttack", value);
	}
	
	public static string[] GetCampaignTeamAttack()
	{
		return PlayerPrefs.GetString("CampaignTeamAttack", string.Empty).Split('|');
	}

    public static string[] GetCampaignTeamParty(int partyIndex)
    {
        // The key is the profile name minus "anonymous:" plus the slot. For example,
        // "anonymous:kai" with slot 2 gives "CampaignTeamParty_kai_2", so "anonymous:kai" and
        // "kai" map to the same key.
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CampaignTeamParty_" + userName + "_" + partyIndex;
        return PlayerPrefs.GetString(key, string.Empty).Split('|');
    }
	
	public static void SetCampaignTeamParty(string[] charIds, int partyIndex)
	{
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CampaignTeamParty_" + userName + "_" + partyIndex;

		// Unlike the team-attack setters, null clears the saved party instead of leaving it
		// unchanged.
		if (charIds == null) 
		{
			PlayerPrefs.SetString(key, string.Empty);
			return;
		}

		string value = string.Empty;
		for (int i = 0; i < charIds.Length; ++i)
		{
			if (i == 0)
			{
				value = charIds[i];
			}
			else
			{
				value += "|" + charIds[i];
			}
		}

		PlayerPrefs.SetString(key, value);
	}

    /// <summary>
    /// Writes empty parties to slots 0 through 4 for the current profile name, and slots above 4
    /// are left as they are.
    /// </summary>
    public static void ClearCampaignTeamParties()
    {
        string[] empty = new string[0];
        SetCampaignTeamParty(empty, 0);
        SetCampaignTeamParty(empty, 1);
        SetCampaignTeamParty(empty, 2);
        SetCampaignTeamParty(empty, 3);
        SetCampaignTeamParty(empty, 4);
    }

    public static void SetCampaignTeamPartyIndex(int teamPartyIndex)
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CampaignTeamPartyIndex_" + userName;
        PlayerPrefs.SetInt(key, teamPartyIndex);
    }

    public static int GetCampaignTeamPartyIndex()
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CampaignTeamPartyIndex_" + userName;
        return PlayerPrefs.GetInt(key, 0);
    }


    /// <summary>
    /// Uses the same key scheme as the campaign parties under the Crusade prefix, so the two modes
    /// never share slots.
    /// </summary>
    public static string[] GetCrusadeTeamParty(int partyIndex)
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CrusadeTeamParty_" + userName + "_" + partyIndex;
        return PlayerPrefs.GetString(key, string.Empty).Split('|');
    }

    public static void SetCrusadeTeamParty(string[] charIds, int partyIndex)
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CrusadeTeamParty_" + userName + "_" + partyIndex;

        if (charIds == null)
        {
            PlayerPrefs.SetString(key, string.Empty);
            return;
        }

        string value = string.Empty;
        for (int i = 0; i < charIds.Length; ++i)
        {
            if (i == 0)
            {
                value = charIds[i];
            }
            else
            {
                value += "|" + charIds[i];
            }
        }

        PlayerPrefs.SetString(key, value);
    }

    public static void SetCrusadeTeamPartyIndex(int teamPartyIndex)
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CrusadeTeamPartyIndex_" + userName;
        PlayerPrefs.SetInt(key, teamPartyIndex);
    }

    public static int GetCrusadeTeamPartyIndex()
    {
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
        string key = "CrusadeTeamPartyIndex_" + userName;
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetCrusadeCurrentLevelID(int chapID)
    {
        PlayerPrefs.SetInt("CrusadeCurrentLevelID", chapID);
    }

    public static int GetCrusadeCurrentLevelID()
    {
        // The level defaults to 101, while GetCrusadeCurrentNodeID below has no explicit default
        // and reads 0.
        return PlayerPrefs.GetInt("CrusadeCurrentLevelID", 101);
    }

    public static void SetCrusadeCurrentNodeID(int nodeID)
    {
        PlayerPrefs.SetInt("CrusadeCurrentNodeID", nodeID);
    }

    public static int GetCrusadeCurrentNodeID()
    {
        return PlayerPrefs.GetInt("CrusadeCurrentNodeID");
    }

    public static void SetCrusadeTeamAttack(string[] charIds)
    {
        if (charIds == null) return;
        string value = string.Empty;
        for (int i = 0; i < charIds.Length; ++i)
        {
            if (i == 0)
            {
                value = charIds[i];
            }
            else
            {
                value += "|" + charIds[i];
            }
        }
        PlayerPrefs.SetString("CrusadeTeamAttack", value);
    }

    public static string[] GetCrusadeTeamAttack()
    {
        return PlayerPrefs.GetString("CrusadeTeamAttack", string.Empty).Split('|');
    }

    #region GUILD WAR
    
    public static void SetGuildWarCurrentTargetNode(string node)
    {
        PlayerPrefs.SetString("GWTargetNode", node);
    }
    
    public static string GetGuildWarCurrentTargetNode()
    {
        return PlayerPrefs.GetString("GWTargetNode", string.Empty);
    }
    #endregion guild war
    
}
