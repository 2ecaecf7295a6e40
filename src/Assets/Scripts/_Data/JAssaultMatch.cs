/*
 * Holds one assault match between an attacking and a defending team as read from a server
 * dictionary, together with the two player IDs, a deadline and the counts and levels of potions
 * and revive items. LoadJSON fills the fields and hands the "Attacker" and "Defender"
 * sub-dictionaries to each team's own LoadJSON, so both teams are parsed within the same call.
 * DefenseInfo is resolved lazily from CDataManager using the defender's level. CheckDataLoaded
 * reports whether LoadJSON has run at least once by testing the deadline.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  封包交戰資料
/// </summary>
public class JAssaultMatch
{
    private JAssaultTeam mAttacker = new JAssaultTeam();
    private JAssaultTeam mDefender = new JAssaultTeam();
    private JAssaultDefenseInfo mDefenseInfo = null;
    private string mAttackerID;
    private string mDefenderID;
    /// <summary>
    /// -1 marks the match as not loaded yet; any LoadJSON call moves it to 0 or to the parsed
    /// value, and CheckDataLoaded tests for that.
    /// </summary>
    private long mDeadline = -1;
    private int mPhoenixDown = 0;
    private int mHealthPotion = 0;
    private int mFuryPotion = 0;
    /// <summary>
    /// Levels start at 1 while counts start at 0, and all of them keep their previous values when a
    /// later LoadJSON lacks the key.
    /// </summary>
    private int mHealthPotionLevel = 1;
    private int mFuryPotionLevel = 1;

    private Dictionary<string, object> mJsonData;

    /************************************************************************/
    /* Functions                                                            */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JAssaultMatch()
    {
    }

    /// <summary>
    ///  建構
    /// </summary>
    public JAssaultMatch(Dictionary<string, object> data)
    {
        LoadJSON(data);
    }

    /// <summary>
    ///  防守資訊
    /// </summary>
    public JAssaultDefenseInfo DefenseInfo
    {
        get
        {
            // The cached info is fetched again whenever the defender's level no longer matches it,
            // so reloading the defender with a new level (say 5 to 6) yields the level-6 entry on
            // the next read without any explicit reset.
            if (mDefenseInfo == null || mDefenseInfo._Level != mDefender.Level)
            {
                mDefenseInfo = CDataManager.Instance.GetArenaDefenseInfo(mDefender.Level);
            }
            return mDefenseInfo;
        }
    }

    /// <summary>
    ///  攻擊方
    /// </summary>
    public JAssaultTeam Attacker
    {
        get
        {
            return mAttacker;
        }
    }

    /// <summary>
    ///  防守方
    /// </summary>
    public JAssaultTeam Defender
    {
        get
        {
            return mDefender;
        }
    }

    /// <summary>
    ///  攻擊方ID
    /// </summary>
    public string AttackerID
    {
        get
        {
            return mAttackerID;
        }
    }

    /// <summary>
    ///  防守方ID
    /// </summary>
    public string DefenderID
    {
        get
        {
            return mDefenderID;
        }
    }

    /// <summary>
    ///  交戰限時
    /// </summary>
    public long Deadline
    {
        get
        {
            return mDeadline;
        }
    }

    /// <summary>
    ///  鳳凰蛋數
    /// </summary>
    public int PhoenixDown
    {
        get
        {
            return mPhoenixDown;
        }
    }

    /// <summary>
    ///  生命藥數
    /// </summary>
    public int HealthPotion
    {
        get
        {
            return mHealthPotion;
        }
    }

    /// <summary>
    ///  暴怒藥數
    /// </summary>
    public int FuryPotion
    {
        get
        {
            return mFuryPotion;
        }
    }

    /// <summary>
    ///  生命藥等級
    /// </summary>
    public int HealthPotionLevel
    {
        get
        {
            return mHealthPotionLevel;
        }
    }

    /// <summary>
    ///  暴怒藥等級
    /// </summary>
    public int FuryPotionLevel
    {
        get
        {
            return mFuryPotionLevel;
        }
    }

    /// <summary>
    ///  檢查資料是否已載入
    /// </summary>
    public bool CheckDataLoaded()
    {
        return mDeadline >= 0;
    }

    /// <summary>
    ///  設定鳳凰蛋數
    /// </summary>
    public void SetPhoenixDown(int quantity)
    {
        mPhoenixDown = quantity;
    }

    /// <summary>
    ///  設定生命藥數
    /// </summary>
    public void SetHealthPotion(int quantity)
    {
        mHealthPotion = quantity;
    }

    /// <summary>
    ///  設定暴怒藥數
    /// </summary>
    public void SetFuryPotion(int quantity)
    {
        mFuryPotion = quantity;
    }

    /// <summary>
    ///  設定生命藥等級
    /// </summary>
    public void SetHealthPotionLevel(int level)
    {
        mHealthPotionLevel = level;
    }

    /// <summary>
    ///  讀取JSON
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Missing IDs are reset to an empty string rather than kept, unlike the counts below,
        // which keep their old values when absent.
        if (data.ContainsKey("idA"))
        {
            mAttackerID = data["idA"].ToString();
        }
        else
        {
            mAttackerID = String.Empty;
        }
        if (data.ContainsKey("idB"))
        {
            mDefenderID = data["idB"].ToString();
        }
        else
        {
            mDefenderID = String.Empty;
        }
        // The team objects are reused and reloaded in place, so references handed out earlier by
        // Attacker or Defender see the new data.
        if (data.ContainsKey("Attacker"))
        {
            if (mAttacker == null)
            {
                mAttacker = new JAssaultTeam();
            }
            mAttacker.LoadJSON((Dictionary<string, object>)data["Attacker"]);
        }
        if (data.ContainsKey("Defender"))
        {
            if (mDefender == null)
            {
                mDefender = new JAssaultTeam();
            }
            mDefender.LoadJSON((Dictionary<string, object>)data["Defender"]);
        }
        if (data.ContainsKey("PhoenixDown"))
        {
            // int.Parse throws if the entry is not integer text, which stops the load partway with
            // the fields above already updated.
            mPhoenixDown = int.Parse(data["PhoenixDown"].ToString());
        }
        if (data.ContainsKey("Deadline"))
        {
            mDeadline = long.Parse(data["Deadline"].ToString());
        }
        else if (mDeadline == -1)
        {
            mDeadline = 0;
        }
        if (data.ContainsKey("HealthPotion"))
        {
            mHealthPotion = int.Parse(data["HealthPotion"].ToString());
        }
        if (data.ContainsKey("FuryPotion"))
        {
            mFuryPotion = int.Parse(data["FuryPotion"].ToString());
        }
        if (data.ContainsKey("HealthPotionLevel"))
        {
            mHealthPotionLevel = int.Parse(data["HealthPotionLevel"].ToString());
        }
        if (data.ContainsKey("FuryPotionLevel"))
        {
            mFuryPotionLevel = int.Parse(data["FuryPotionLevel"].ToString());
        }
    }
}
