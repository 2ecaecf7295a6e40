/*
 * Loads the game's JSON config tables on demand, turns them into typed records and caches them
 * inside one process-wide CDataManager object that other code reaches through Instance. Most
 * tables follow the same path: a property or getter finds its field null, calls a Load method that
 * reads text through CDlcUtility.GetConfig, deserializes it with MiniJSON and fills a list, and
 * later lookups scan that list or guess an index from a level number. The class also holds the
 * current match state: each Load*MatchInfo method sets one match-info field and clears the others,
 * and ParseLogicNode then builds the node config that matches whichever match-info field is
 * non-null, so a match loader must run before LoadLogicNode. Character data, animation events,
 * skill definitions and preload lists are cached separately, keyed by character or skill, and are
 * filled the first time they are asked for.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MOBA;
using JBehaviorTree;
using JBehaviorTree.Factory;
using JBehaviorTree.CommonData;
using JBehaviorTree.IO;
using UnityEngine.Purchasing;
using JCore;
using JCore.MiniJSON;

//---------------------------------------
//--Class CDataManager
//--Content: Load game logic from file (json format) and parse these data. Store game data by structured format.
//--         provide game data when other component request
//---------------------------------------
public class CDataManager 
{
    /// <summary>
    /// Every table field starts null, and null means "not loaded yet". The getters test for null,
    /// so when a config file is missing the Load method logs, leaves the field null, and the next
    /// access tries the load again.
    /// </summary>
    private List<JVIPInfo>           mListVIPInfo                   = null;
    private List<JVIPBonusReward>    mListVIPBonusReward            = null;
    private List<JUserProfileLevelInfo> mListUserProfileLevelInfo   = null;
    private List<JCurrencyInfo>      mListCurrencyInfo              = null;
    private List<JRewardInfo>        mListRewardInfo                = null;
    private List<JProductInfo>       mListProductInfo               = null;
    private List<JStoreInfo>         mListStoreInfo                 = null;
    private List<JPackInfo>          mListPackInfo                  = null;
    private List<JFateDisplay>       mListFateDisplay               = null;
    private List<JCharacterInfo>     mListCharacterInfo             = null;
    private List<JCharacterInfo>     mListHeroInfo                  = null;
    private List<JCharacterInfo>     mListPetInfo                   = null;
    private List<JCharacterLevelInfo>mListCharacterLevelInfo        = null;
    private List<JCharacterQualityInfo> mListCharacterQualityInfo   = null;
    private List<JCharacterStarInfo> mListCharacterStarInfo         = null;
    private List<JCharacterGradeInfo> mListCharacterGradeInfo = null;
    private List<JCharacterGradeAttributeInfo> mListCharacterGradeAttributeInfo = null;
    private List<JScaleInfo>         mListScaleInfo                 = null;
    private List<JAttributeScale>         mListAttributeScale       = null;
    private List<JAccountAvatarInfo>  mListAccountAvatarInfo       = null;
    private List<JGuildAvatarInfo>  mListGuildAvatarInfo       = null;
    private List<JItemInfo>          mListItemInfo                  = null;
    private List<JUnlockProgression> mListUnlockProgression         = null;
    private List<JItemStarInfo>       mListItemStarInfo              = null;
    private List<JCampaignChapterInfo> mListCampaignChapterInfo     = null;
    private List<JCrusadePackageInfo>  mListCrusadePackageInfo      = null;
    private List<JNodeInfo>            mListNodeInfo                = null;
    private List<JSkillInfo>         mListSkillInfo                 = null;
    private List<JSkillLevelInfo>    mListSkillLevelInfo            = null;
    private List<JShopItemInfo>      mListShopItemInfo              = null;
    private List<JTaskInfo>          mListTaskInfo                  = null;
    private List<JGuildTaskInfo> mListGuildTaskInfo = null;
    private List<JShopPackInfo> mListShopPack = null;
    private List<JArenaV1Generation>  mListArenaV1Generation         = null;
    private List<JAssaultLeagueInfo>  mListAssaultLeagueInfo         = null;
    private List<JAssaultLeagueRewardInfo>  mListAssaultLeagueRewardInfo = null;
    /// <summary>
    /// Raw deserialized arrays for the gem and recipe tables. Each one is also handed to a
    /// singleton loader (JGemRare.Instance and the like), which does its own parsing.
    /// </summary>
    private List<object> mGemRare                           = null;
    private List<object> mGemOffsetRate                     = null;
    private List<object> mGemLevelUp                        = null;
    private List<object> mRecipeInfo                        = null;
    /// <summary>
    /// Parsed IAP root. The pack, product and store lists are built from its PackInfo, ProductInfo
    /// and StoreInfo arrays rather than from files of their own.
    /// </summary>
    private JIAPInfo mIAPInfo                               = null;
    private JGeneralInfo             mGeneralInfo                   = null;
    private JAssaultInfo            mAssaultInfo                  = null;
    private JGuildInfo               mGuildInfo                     = null;
    private JPowerInfo               mPowerInfo                     = null;
    private List<JArenaV2Generation>  mListArenaV2Generation         = null;
    private List<JDailySignInInfo>    mListDailySignInInfo           = null;
    /// <summary>
    /// Filled together with mListTextAP by LoadListTextAP. This dictionary serves lookups by Name,
    /// and when two rows share a name the later row replaces the earlier one. The list keeps every
    /// row in file order for the enum scan.
    /// </summary>
    private Dictionary<string, JTextAP> mDicTextAP                  = null;
    private List<JTextAP> mListTextAP                               = null;
    /// <summary>
    /// Maps each scene name listed by an unlock-progression row to that row's Level. It is built
    /// only inside LoadListUnlockProgression, and IsPanelLockAtLevel reads it.
    /// </summary>
    private Dictionary<string, int> mPanelLevelLock = null;
    /// <summary>
    /// Lazy accessor: the first read runs LoadListVIPInfo. If the file is missing, the load only
    /// logs, so this can still return null.
    /// </summary>
    public  List<JVIPInfo> ListVIPInfo
    {
        get
        {
            if(null == mListVIPInfo)
            {
                LoadListVIPInfo();
            }
            return mListVIPInfo;
        }
    }

    /// <summary>
    /// Bonus rows are stored flat in file order. GetVIPBonusRewardList does the grouping by
    /// VIPLevel.
    /// </summary>
    public List<JVIPBonusReward> ListVIPBonusReward
    {
        get
        {
            if (null == mListVIPBonusReward)
            {
                LoadListVIPBonusReward();
            }
            return mListVIPBonusReward;
        }
    }
    /// <summary>
    /// The rows are expected in level order so that GetUserProfileLevelInfo can try index level-1
    /// before it scans.
    /// </summary>
    public  List<JUserProfileLevelInfo> ListUserProfileLevelInfo
    {
        get
        {
            if(null == mListUserProfileLevelInfo)
            {
                LoadListUserProfileLevelInfo();
            }
            return mListUserProfileLevelInfo;
        }
    }
    public  List<JCurrencyInfo> ListCurrencyInfo
    {
        get
        {
            if(null == mListCurrencyInfo)
            {
                LoadListCurrencyInfo();
            }
            return mListCurrencyInfo;
        }
    }

    /// <summary>
    /// Loading this table also fills the hero and pet sublists. Those sublists have no property of
    /// their own and are read only by the two Filter*InfoByRole methods.
    /// </summary>
    public  List<JCharacterInfo> ListCharacterInfo
    {
        get
        {
            if (null == mListCharacterInfo)
            {
                LoadListCharacterInfo();
            }
            return mListCharacterInfo;
        }
    }

    /// <summary>
    /// Unlike most of the other tables, LoadListCharacterLevelInfo has no early-return guard. The
    /// null test here is the only thing that stops a reload.
    /// </summary>
    public  List<JCharacterLevelInfo> ListCharacterLevelInfo
    {
        get
        {
            if (null == mListCharacterLevelInfo)
            {
                LoadListCharacterLevelInfo();
            }
            return mListCharacterLevelInfo;
        }
    }

    public  List<JCharacterQualityInfo> ListCharacterQualityInfo
    { 
        get
        {
            if (null == mListCharacterQualityInfo)
            {
                LoadListCharacterQualityInfo();
            }
            return mListCharacterQualityInfo;
        }
    }
    /// <summary>
    /// Backs GetCharacterStarInfo, which also expects rows ordered by star starting at 1.
    /// </summary>
    public List<JCharacterStarInfo> ListCharacterStarInfo
    {
        get
        {
            if(null == mListCharacterStarInfo)
            {
                LoadListCharacterStarInfo();
            }
            return mListCharacterStarInfo;
        }
    }
    public List<JCharacterGradeInfo> ListCharacterGradeInfo
    {
        get
        {
            if(null == mListCharacterGradeInfo)
            {
                LoadListCharacterGradeInfo();
            }
            return mListCharacterGradeInfo;
        }
    }
    /// <summary>
    /// The records come from a JSON object keyed by id, not from an array. See
    /// LoadListCharacterGradeAttributeInfo.
    /// </summary>
    public List<JCharacterGradeAttributeInfo> ListCharacterGradeAttributeInfo
    {
        get
        {
            if (null == mListCharacterGradeAttributeInfo)
            {
                LoadListCharacterGradeAttributeInfo();
            }
            return mListCharacterGradeAttributeInfo;
        }
    }

    public List<JScaleInfo> ListScaleInfo
    {
        get
        {
            if (null == mListScaleInfo)
            {
                LoadListScaleInfo();
            }

            return mListScaleInfo;
        }
    }

    public List<JAttributeScale> ListAttributeScale
    {
        get
        {
            if (null == mListAttributeScale)
            {
                LoadListAttributeScale();
            }

            return mListAttributeScale;
        }
    }

    /// <summary>
    /// A lookup that misses falls back to the first row; see GetAccountAvatarInfo.
    /// </summary>
    public List<JAccountAvatarInfo> ListAccountAvatarInfo
    {
        get
        {
            if (null == mListAccountAvatarInfo)
            {
                LoadListAccountAvatarInfo();
            }

            return mListAccountAvatarInfo;
        }
    }

    public List<JGuildAvatarInfo> ListGuildAvatarInfo
    {
        get
        {
            if (null == mListGuildAvatarInfo)
            {
                LoadListGuildAvatarInfo();
            }

            return mListGuildAvatarInfo;
        }
    }

    public List<JItemInfo> ListItemInfo
    {
        get
        {
            if (null == mListItemInfo)
            {
                LoadListItemInfo();
            }

            return mListItemInfo;
        }
    }

    /// <summary>
    /// Reading this property also builds mPanelLevelLock as a side effect, and IsPanelLockAtLevel
    /// depends on that map.
    /// </summary>
    public List<JUnlockProgression> ListUnlockProgression
    {
        get
        {
            if (null == mListUnlockProgression)
            {
                LoadListUnlockProgression();
            }

            return mListUnlockProgression;
        }
    }
    public List<JItemStarInfo> ListItemStarInfo
    {
        get
        {
            if (null == mListItemStarInfo)
            {
                LoadListItemStarInfo();
            }

            return mListItemStarInfo;
        }
    }


    public List<JCampaignChapterInfo> ListCampaignChapterInfo
    {
        get
        {
            if (null == mListCampaignChapterInfo)
            {
                LoadListCampaignChapterInfo();
            }

            return mListCampaignChapterInfo;
        }
    }

    public List<JCrusadePackageInfo> ListCrusadePackageInfo
    {
        get
        {
            if (null == mListCrusadePackageInfo)
            {
                LoadListCrusadePackageInfo();
            }

            return mListCrusadePackageInfo;
        }
    }

    /// <summary>
    /// Node records back every match loader, because each one calls GetNodeInfo with the node id it
    /// was given.
    /// </summary>
    public  List<JNodeInfo> ListNodeInfo
    {
        get
        {
            if (null == mListNodeInfo)
            {
                LoadListNodeInfo();
            }

            return mListNodeInfo;
        }
    }
    public List<JShopItemInfo> ListShopItemInfo
    {
        get
        {
            if (null == mListShopItemInfo)
            {
                LoadListShopItemInfo();
            }
            return mListShopItemInfo;
        }
    }

    public List<JTaskInfo> ListTaskInfo
    {
        get
        {
            if (null == mListTaskInfo)
            {
                LoadListTaskInfo();
            }
            return mListTaskInfo;
        }
    }

    public List<JGuildTaskInfo> ListGuildTaskInfo
    {
        get
        {
            if (null == mListGuildTaskInfo)
            {
                LoadListGuildTaskInfo();
            }
            return mListGuildTaskInfo;
        }
    }
    /// <summary>
    /// Single-object configs such as this one are stored in the file as a JSON array, and only
    /// element 0 is parsed.
    /// </summary>
    public JGeneralInfo GeneralInfo
    {
        get
        {
            if(null == mGeneralInfo)
            {
                LoadGeneralInfo();
            }
            return mGeneralInfo;
        }
    }
    /// <summary>
    /// This value can also be replaced from a string through LoadIAPInfo(string). After that, the
    /// pack, product and store lists keep their old contents until they are reloaded with
    /// forceUpdate set to true.
    /// </summary>
    public JIAPInfo IAPInfo
    {
        get
        {
            if(null == mIAPInfo)
            {
                LoadIAPInfo();
            }
            return mIAPInfo;
        }
    }
    /// <summary>
    /// Loaded from the ArenaInfo file. GetArenaDefenseInfo delegates to it.
    /// </summary>
    public JAssaultInfo AssaultInfo
    {
        get
        {
            if(null == mAssaultInfo)
            {
                LoadAssaultInfo();
            }
            return mAssaultInfo;
        }
    }
    public List<JAssaultLeagueInfo> ListAssaultLeagueInfo
    {
        get
        {
            if (null == mListAssaultLeagueInfo)
            {
                LoadListAssaultLeagueInfo();
            }
            return mListAssaultLeagueInfo;
        }
    }
    public List<JAssaultLeagueRewardInfo> ListAssaultLeagueRewardInfo
    {
        get
        {
            if (null == mListAssaultLeagueRewardInfo)
            {
                LoadListAssaultLeagueRewardInfo();
            }
            return mListAssaultLeagueRewardInfo;
        }
    }
    public JGuildInfo GuildInfo
    {
        get
        {
            if(null == mGuildInfo)
            {
                LoadGuildInfo();
            }
            return mGuildInfo;
        }
    }
    public JPowerInfo PowerInfo
    {
        get
        {
            if (null == mPowerInfo)
            {
                LoadPowerInfo();
            }
            return mPowerInfo;
        }
    }
    //-------------------------------------------------------
    //--All functions to get entire table from file
    //-------------------------------------------------------
    public void LoadListVIPBonusReward()
    {
        // There is no guard against an existing list, so calling this method directly always
        // reloads and replaces the table.
        string path = "Configs/Database/VIPBonusReward";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListVIPBonusReward(): Could not find file " + path + ".");
            return;
        }

        // The list is created only after content has been found. A missing file therefore leaves
        // the previous value (null on first use) untouched.
        mListVIPBonusReward = new List<JVIPBonusReward>();
        // The root must be a JSON array of objects. A root of another shape makes the cast or the
        // Count read throw, and nothing in this method catches that.
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JVIPBonusReward data = new JVIPBonusReward();
            data.LoadJSON((Dictionary<string, object>)List[i]);
            mListVIPBonusReward.Add(data);
        }
    }
    public void LoadListVIPInfo()
    {
        string path = "Configs/Database/VIPInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListVIPInfo(): Could not find file " + path + ".");
            return;
        }

        // The new list replaces the old one at this point, so a caller still holding the old list
        // keeps its old rows.
        mListVIPInfo = new List<JVIPInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for(int i = 0; i  < List.Count; i++)
        {
            JVIPInfo data = new JVIPInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);
            mListVIPInfo.Add(data);
        }
    }
    /// <summary>
    /// Fast path: rows are expected to be stored in VIP order starting at 1, so VIP n is tried at
    /// index n-1 first, and if that row's _VIP differs the method scans every row. Example: VIP 3
    /// in a five-row table checks index 2 and returns that row if its _VIP is 3. The range check
    /// runs before the scan, so any VIP below 1 or above the row count returns null without
    /// scanning.
    /// </summary>
    public JVIPInfo GetVIPInfo(int VIP)
    {
        if (null == mListVIPInfo)
        {
            LoadListVIPInfo();
        }

        int index = VIP - 1;
        if(index < 0 || index > mListVIPInfo.Count-1)
        {
            return null;
        }

        if(mListVIPInfo[index]._VIP == VIP)
        {
            return mListVIPInfo[index];
        }

        for(int i  = 0; i < mListVIPInfo.Count; i++)
        {
            if(mListVIPInfo[i]._VIP == VIP)
            {
                return mListVIPInfo[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Collects every bonus row whose VIPLevel equals VIP, in file order. The allowed range
    /// 1..Count comes from the VIP info table, which the ListVIPInfo property loads if needed. VIP
    /// 0 returns null, while an in-range VIP with no matching rows returns an empty list.
    /// </summary>
    public List<JVIPBonusReward> GetVIPBonusRewardList(int VIP)
    {
        if (null == mListVIPBonusReward)
        {
            LoadListVIPBonusReward();
        }

        int index = VIP - 1;
        List<JVIPBonusReward> data = new List<JVIPBonusReward>();
        if (index < 0 || index > ListVIPInfo.Count - 1)
        {
            return null;
        }
        for (int i = 0; i < mListVIPBonusReward.Count; i++)
        {
            if (mListVIPBonusReward[i].VIPLevel == VIP)
            {
                data.Add(mListVIPBonusReward[i]);
            }
        }
        return data;
    }
    /// <summary>
    /// Returns the _VIP of the first row, in file order, whose GuildWishLevel equals wishLevel.
    /// When nothing matches it returns 1. Example: rows with GuildWishLevel 0, 1, 1 at VIP 1, 2, 3
    /// give VIP 2 for wishLevel 1.
    /// </summary>
    public int GetVIPByGuildWish(int wishLevel = 1)
    {
        if (null == mListVIPInfo)
        {
            LoadListVIPInfo();
        }

        for (int i = 0; i < mListVIPInfo.Count; i++)
        {
            if (mListVIPInfo[i].GuildWishLevel == wishLevel)
            {
                return mListVIPInfo[i]._VIP;
            }
        }
        return 1;
    }
    /// <summary>
    /// Works the same way as GetVIPByGuildWish, but matches on GuildReplyLevel. The default result
    /// is again 1.
    /// </summary>
    public int GetVIPByGuildReply(int replyLevel = 1)
    {
        if (null == mListVIPInfo)
        {
            LoadListVIPInfo();
        }

        for (int i = 0; i < mListVIPInfo.Count; i++)
        {
            if (mListVIPInfo[i].GuildReplyLevel == replyLevel)
            {
                return mListVIPInfo[i]._VIP;
            }
        }
        return 1;
    }
    /// <summary>
    /// Returns the first row, in file order, whose GuildCoinBonus is strictly greater than bonus,
    /// so which row wins depends on the order of rows in the file. Example: bonuses 0, 5, 10 and an
    /// argument of 5 return the row holding 10. The result is null when no row exceeds the
    /// argument.
    /// </summary>
    public JVIPInfo GetVIPHasGuildCoinBonusGreater(int bonus)
    {
        if (null == mListVIPInfo)
        {
            LoadListVIPInfo();
        }

        for (int i = 0; i < mListVIPInfo.Count; i++)
        {
            if (mListVIPInfo[i].GuildCoinBonus > bonus){
                return mListVIPInfo[i];
            }
        }
        return null;
    }
    public  void LoadListUserProfileLevelInfo()
    {
        // This guard makes repeated calls cheap. Once the table has loaded, it is never re-read
        // for the life of the manager.
        if(null != mListUserProfileLevelInfo)
        {
            return;
        }
        string path = "Configs/Database/UserProfileLevelInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListUserProfileLevelInfo(): Could not find file " + path + ".");
            return;
        }

        mListUserProfileLevelInfo = new List<JUserProfileLevelInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for(int i = 0; i  <List.Count; i++)
        {
            JUserProfileLevelInfo data = new JUserProfileLevelInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);
            mListUserProfileLevelInfo.Add(data);
        }
    }
    /// <summary>
    /// The level is a ushort, so level 0 gives index -1 and returns null. Otherwise the lookup
    /// follows the same index-then-scan pattern as GetVIPInfo, matching on _Level.
    /// </summary>
    public JUserProfileLevelInfo GetUserProfileLevelInfo(ushort level)
    {
        if (null == mListUserProfileLevelInfo)
        {
            LoadListUserProfileLevelInfo();
        }

        int index = level - 1;
        if(index < 0 || index > mListUserProfileLevelInfo.Count-1)
        {
            return null;
        }

        if(mListUserProfileLevelInfo[index]._Level == level)
        {
            return mListUserProfileLevelInfo[index];
        }

        for(int i = 0; i < mListUserProfileLevelInfo.Count; i++)
        {
            if(mListUserProfileLevelInfo[i]._Level == level)
            {
                return mListUserProfileLevelInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// There is no early-return guard here; the ListCurrencyInfo getter and GetCurrencyInfo decide
    /// when a load happens.
    /// </summary>
    public void LoadListCurrencyInfo()
    {
        string path = "Configs/Database/CurrencyInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadCurrencyInfo(): Could not find file " + path + ".");
            return;
        }

        mListCurrencyInfo = new List<JCurrencyInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCurrencyInfo data = new JCurrencyInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCurrencyInfo.Add(data);
        }
    }
    /// <summary>
    /// Exact, case-sensitive match on _Name. The first matching row in file order wins.
    /// </summary>
    public JCurrencyInfo GetCurrencyInfo(string name)
    {
        if(null == mListCurrencyInfo)
        {
            LoadListCurrencyInfo();
        }

        for(int i = 0; i < mListCurrencyInfo.Count; i++)
        {
            if(mListCurrencyInfo[i]._Name == name)
            {
                return mListCurrencyInfo[i];
            }
        }

        return null;
    }

    public void LoadListRewardInfo()
    {
        if (null != mListRewardInfo)
        {
            return;
        }
        // Each row below is parsed inside its own try block, so this table tolerates individual
        // bad rows.
        string path = "Configs/Database/RewardInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListRewardInfo(): Could not find file " + path + ".");
            return;
        }

        mListRewardInfo = new List<JRewardInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            // Any exception while reading a row is swallowed and that row is dropped, so the list
            // can hold fewer entries than the file and later rows keep their relative order.
            try
            {
                JRewardInfo data = new JRewardInfo();
                data.LoadJSON((Dictionary<string, object>)List[i]);
                mListRewardInfo.Add(data);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Linear search by _ID over the rows that survived parsing. Dropped rows are simply not found.
    /// </summary>
    public JRewardInfo GetRewardInfo(int rewardID)
    {
        if (null == mListRewardInfo)
        {
            LoadListRewardInfo();
        }

        for (int i = 0; i < mListRewardInfo.Count; i++)
        {
            if (mListRewardInfo[i]._ID == rewardID)
            {
                return mListRewardInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fate display rows are read once; the guard below returns immediately if the list already
    /// exists.
    /// </summary>
    public void LoadListFateDisplay()
    {
        if (null != mListFateDisplay)
        {
            return;
        }

        string path = "Configs/Database/FateDisplay";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListFateDisplay(): Could not find file " + path + ".");
            return;
        }

        mListFateDisplay = new List<JFateDisplay>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JFateDisplay data = new JFateDisplay();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListFateDisplay.Add(data);
        }
    }
    /// <summary>
    /// The first row whose CharacterID equals charID wins, or null when no row matches.
    /// </summary>
    public JFateDisplay GetFateDisplayByCharID(string charID)
    {
        if (null == mListFateDisplay)
        {
            LoadListFateDisplay();
        }

        for (int i = 0; i < mListFateDisplay.Count; i++)
        {
            if (mListFateDisplay[i].CharacterID == charID)
            {
                return mListFateDisplay[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Packs come from IAPInfo.PackInfo rather than from a file, and reading IAPInfo loads the IAP
    /// config on first use. Pass forceUpdate as true to rebuild after LoadIAPInfo(string) has
    /// replaced the IAP data. When PackInfo is missing or empty, the existing list is kept and an
    /// error is logged.
    /// </summary>
    public void LoadListPackInfo(bool forceUpdate = false)
    {
        if (null != mListPackInfo && !forceUpdate)
        {
            return;
        }

        if(null == IAPInfo.PackInfo || IAPInfo.PackInfo.Count  <= 0)
        {
            Debug.LogError("[" + GetType() + "] LoadListPackInfo(): Could not found PackInfo in IAPInfo.");
            return;
        }

        mListPackInfo = new List<JPackInfo>();        
        for(int i = 0; i < IAPInfo.PackInfo.Count; i++)
        {
            JPackInfo pack = new JPackInfo();
            // Each PackInfo element must be a JSON object; the cast throws otherwise.
            pack.LoadJSON((Dictionary<string,object>)IAPInfo.PackInfo[i]);
            mListPackInfo.Add(pack);
        }

    }

    /// <summary>
    /// Keeps a pack only when three things hold: every StoreInfoID in its '|'-separated list
    /// resolves to a store entry whose product is currently purchasable, Available is exactly
    /// "enable", and TimeEnd is either the literal text "null" or a parseable date later than local
    /// now. Example: StoreInfoID "s1|s2" where s2 has no store entry is excluded. Packs are
    /// returned in list order.
    /// </summary>
    public List<JPackInfo> GetListPackInfoAvailable()
    {
        if(null == mListPackInfo)
        {
            LoadListPackInfo();
        }

        List<JPackInfo> data = new List<JPackInfo>();
        for(int i  = 0; i < mListPackInfo.Count; i++)
        {
            JPackInfo pack = mListPackInfo[i];
            // A pack can span several store entries, and all of them must pass the loop below.
            string[] storeInfoIDs = pack.StoreInfoID.Split('|');
            if(storeInfoIDs.Length <= 0)
            {
                continue;
            }            
            bool check = true;
            for(int j = 0; j < storeInfoIDs.Length; j++)
            {
                 JStoreInfo store = GetStoreInfoByStoreInfoID(storeInfoIDs[j]);
                 if (null == store)
                 {
                     check = false;
                 }
                 else if (!CheckAvailableStoreInfo(store.ProductInfoID))
                 {
                     check = false;
                     continue;
                 }        
            }

            if (!check)
            {
                continue;
            }

            // The comparison is case-sensitive, so any value other than exactly "enable" hides the
            // pack.
            if (pack.Available == "enable")
            {
                // The literal text "null" marks a pack with no end time.
                if (pack.TimeEnd == "null")
                {
                    data.Add(pack);
                }
                else if ((DateTime.Parse(pack.TimeEnd) - DateTime.Now).TotalMilliseconds > 0)
                {
                    data.Add(pack);
                }
            }
        }

        return data;
    }
    /// <summary>
    /// Same pattern as LoadListPackInfo, sourcing IAPInfo.ProductInfo, with forceUpdate to rebuild
    /// after the IAP data changes.
    /// </summary>
    public void LoadListProductInfo(bool forceUpdate = false)
    {
        if(null != mListProductInfo && !forceUpdate)
        {
            return;
        }

        if(null == IAPInfo.ProductInfo || IAPInfo.ProductInfo.Count <= 0)
        {
            Debug.LogError("[" + GetType() + "] LoadListProductInfo(): Could not found ProductInfo in IAPInfo.");
            return;
        }
        
        mListProductInfo = new List<JProductInfo>();
        for(int i = 0; i < IAPInfo.ProductInfo.Count; i++)
        {
            JProductInfo prod = new JProductInfo();
            prod.LoadJSON((Dictionary<string,object>)IAPInfo.ProductInfo[i]);
            mListProductInfo.Add(prod);
        }

    }

    /// <summary>
    /// Translates a config-side ProductInfoID into the ProductID string that the store uses.
    /// Returns null when no product row matches. CheckAvailableStoreInfo and GetProduct both rely
    /// on it.
    /// </summary>
    public string GetProductID(string productInfoID)
    {
        if(null == mListProductInfo)
        {
            LoadListProductInfo();
        }

        for(int i = 0; i < mListProductInfo.Count; i++)
        {
            if(mListProductInfo[i].ProductInfoID == productInfoID)
            {
                return mListProductInfo[i].ProductID;
            }
        }
        return null;
    }

    public List<JProductInfo> ListProductInfo
    {
        get
        {
            if(null == mListProductInfo)
            {
                LoadListProductInfo();
            }
            return mListProductInfo;
        }
    }
    /// <summary>
    /// Store entries come from IAPInfo.StoreInfo. Their ProductInfoID links each entry to a product
    /// row.
    /// </summary>
    public void LoadListStoreInfo(bool forceUpdate = false)
    {
        if(null != mListStoreInfo && !forceUpdate)
        {
            return;
        }

       if(null == IAPInfo.StoreInfo || IAPInfo.StoreInfo.Count <= 0)
       {
           Debug.LogError("[" + GetType() + "] LoadListProductInfo(): Could not found StoreInfo in IAPInfo.");
           return;
       }
        
        mListStoreInfo = new List<JStoreInfo>();
        for(int i = 0; i < IAPInfo.StoreInfo.Count; i++)
        {
            JStoreInfo store = new JStoreInfo();
            store.LoadJSON((Dictionary<string,object>)IAPInfo.StoreInfo[i]);
            mListStoreInfo.Add(store);
        }
    }

    /// <summary>
    /// The first store entry whose ProductInfoID equals the argument, or null when none matches.
    /// </summary>
    public JStoreInfo GetStoreInfoByProductID(string productInfoID)
    {
        if(null == mListStoreInfo)
        {
            LoadListStoreInfo();
        }

        for(int i = 0; i < mListStoreInfo.Count; i++)
        {
            if(mListStoreInfo[i].ProductInfoID == productInfoID)
            {
                return mListStoreInfo[i];
            }
        }
        return null;
    }
    /// <summary>
    /// The first store entry whose StoreInfoID equals the argument. GetListPackInfoAvailable calls
    /// this once for every ID in a pack.
    /// </summary>
    public JStoreInfo GetStoreInfoByStoreInfoID(string storeInfoID)
    {
        if (null == mListStoreInfo)
        {
            LoadListStoreInfo();
        }

        for (int i = 0; i < mListStoreInfo.Count; i++)
        {
            if (mListStoreInfo[i].StoreInfoID == storeInfoID)
            {
                return mListStoreInfo[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the store entries whose product is currently purchasable, in list order, as a new
    /// list each call.
    /// </summary>
    public List<JStoreInfo> GetListStoreInfoAvailable()
    {
        if(null == mListStoreInfo)
        {
            LoadListStoreInfo();
        }

        List<JStoreInfo> data = new List<JStoreInfo>();
        for(int i  = 0; i < mListStoreInfo.Count; i++)
        {
            JStoreInfo store = mListStoreInfo[i];
            if(CheckAvailableStoreInfo(store.ProductInfoID))
            {
                data.Add(store);
                continue;
            }
           
        }

        return data;
    }

    /// <summary>
    /// Maps the config id to a store id through GetProductID, then scans
    /// CIAPManager.Instance.Products for the Unity IAP Product whose definition.storeSpecificId
    /// matches. It reads that array directly, so it depends on CIAPManager having filled its
    /// products. Returns null when nothing matches.
    /// </summary>
    public Product GetProduct(string _productID)
    {
        string productID = GetProductID(_productID);
        for (int i = 0; i < CIAPManager.Instance.Products.Length; i++)
        {
            if (CIAPManager.Instance.Products[i].definition.storeSpecificId == productID)
            {
                return CIAPManager.Instance.Products[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns true only when some IAP Product is availableToPurchase and its storeSpecificId
    /// equals the mapped ProductID. The literal text "null" marks a store entry with no product and
    /// always yields false.
    /// </summary>
    public bool CheckAvailableStoreInfo(string productID)
    {
        if (productID == "null")
        {
            return false;
        }
        for (int i = 0; i < CIAPManager.Instance.Products.Length; i++)
        {
            Product prod = CIAPManager.Instance.Products[i];
            // GetProductID is evaluated for each product in the loop. The result is the same on
            // every pass, and each call is a linear scan of the product rows.
            if (prod.availableToPurchase && (prod.definition.storeSpecificId == GetProductID(productID)))
            {
                return true;
            }
        }
        return false;
    }
    public void LoadListCharacterInfo()
    {
        if (null != mListCharacterInfo)
        {
            return;
        }

        string path = "Configs/Database/CharacterInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadCharacterInfo(): Could not find file " + path + ".");
            return;
        }

        // The full list and both sublists are rebuilt together, so they always describe the same
        // file contents.
        mListCharacterInfo = new List<JCharacterInfo>();
        mListHeroInfo = new List<JCharacterInfo>();
        mListPetInfo = new List<JCharacterInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCharacterInfo data = new JCharacterInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCharacterInfo.Add(data);
            // Rows are split by the first character of _ID: 'h' goes to the hero sublist and 'p'
            // to the pet sublist. Example: "h_01" is a hero, and "x_01" appears only in the full
            // list.
            if (data._ID[0] == 'h')
            {
                mListHeroInfo.Add(data);
            }
            else if (data._ID[0] == 'p')
            {
                mListPetInfo.Add(data);
            }
        }
    }

    /// <summary>
    /// Exact match on _ID over the full character list. The first match wins, or null.
    /// </summary>
    public JCharacterInfo GetCharacterInfo(string charID)
    {
        if(null == mListCharacterInfo)
        {
            LoadListCharacterInfo();
        }

        int count = mListCharacterInfo.Count;
        for(int i = 0; i < count; i++)
        {
            if(mListCharacterInfo[i]._ID == charID)
            {
                return mListCharacterInfo[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Clears output first, so a caller can reuse one list. "All" or an empty role copies every
    /// hero. Any other role is compared case-insensitively with the CharacterRole read from each
    /// hero's own character file through GetCharacterData, which loads and caches that file the
    /// first time a hero is seen.
    /// </summary>
    public void FilterHeroInfoByRole(string roleName, List<JCharacterInfo> output)
    {
        output.Clear();
        if(null == mListCharacterInfo)
        {
            LoadListCharacterInfo();
        }

        if (roleName == "All" || roleName == string.Empty)
        {
            output.AddRange(mListHeroInfo);
            return;
        }

        // Only the argument is lowered here; the role of each character is lowered inside the
        // loop, so both sides of the comparison are lowercase.
        roleName = roleName.ToLower();

        for (int i = 0; i < mListHeroInfo.Count; i++)
        {
            JCharacterInfo data = mListHeroInfo[i];
            // GetCharacterData returns a clone by default, so this filter never changes the cached
            // character data.
            CCharacterData charData = GetCharacterData(data._ID); ;
            if (charData.GetCharacterRole().ToLower() == roleName)
            {
                output.Add(mListHeroInfo[i]);
            }
        }
    }
    /// <summary>
    /// Same rules as FilterHeroInfoByRole, applied to the pet sublist.
    /// </summary>
    public void FilterPetInfoByRole(string roleName, List<JCharacterInfo> output)
    {
        output.Clear();
        if (null == mListCharacterInfo)
        {
            LoadListCharacterInfo();
        }

        if (roleName == "All" || roleName == string.Empty)
        {
            output.AddRange(mListPetInfo);
            return;
        }

        roleName = roleName.ToLower();

        for (int i = 0; i < mListPetInfo.Count; i++)
        {
            JCharacterInfo data = mListPetInfo[i];
            CCharacterData charData = GetCharacterData(data._ID); ;
            if (charData.GetCharacterRole().ToLower() == roleName)
            {
                output.Add(mListPetInfo[i]);
            }
        }
    }
    public void LoadListCharacterLevelInfo()
    {
        string path = "Configs/Database/CharacterLevelInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCharacterLevelInfo(): Could not find file " + path + ".");
            return;
        }

        mListCharacterLevelInfo = new List<JCharacterLevelInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCharacterLevelInfo data = new JCharacterLevelInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCharacterLevelInfo.Add(data);
        }
    }
    /// <summary>
    /// Unlike the other level lookups, this one clamps the guessed index into 0..Count-1 instead of
    /// returning null early, then checks _Level and scans when the guess is wrong. Example: level 0
    /// clamps to index 0; that row's _Level is not 0, the scan finds nothing, and the result is
    /// null. A level above the table clamps to the last row and is returned only if that row really
    /// holds that level.
    /// </summary>
    public JCharacterLevelInfo GetCharacterLevelInfo(ushort level)
    {
        if(null == mListCharacterLevelInfo)
        {
            LoadListCharacterLevelInfo();
        }

        int index = level - 1;
        if (index < 0)
        {
            index = 0;
        }
        else if (index > mListCharacterLevelInfo.Count - 1)
        {
            index = mListCharacterLevelInfo.Count - 1;
        }

        if(mListCharacterLevelInfo[index]._Level == level)
        {
            return mListCharacterLevelInfo[index];
        }

        for(int i = 0; i < mListCharacterLevelInfo.Count; i++)
        {
            if(mListCharacterLevelInfo[i]._Level == level)
            {
                return mListCharacterLevelInfo[i];
            }
        }

        return null;
    }

    public void LoadListCharacterQualityInfo()
    {
        string path = "Configs/Database/CharacterQualityInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCharacterQualityInfo(): Could not find file " + path + ".");
            return;
        }

        mListCharacterQualityInfo = new List<JCharacterQualityInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCharacterQualityInfo data = new JCharacterQualityInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCharacterQualityInfo.Add(data);
        }
    }
    /// <summary>
    /// Linear search by _Quality. When nothing matches it logs an error before returning null, so a
    /// missing quality shows up in the console.
    /// </summary>
    public JCharacterQualityInfo GetCharacterQualityInfo(int quality)
    {
        if(null == mListCharacterQualityInfo)
        {
            LoadListCharacterQualityInfo();
        }

        int count = mListCharacterQualityInfo.Count;
        for(int i = 0; i < count; i++)
        {
            if(mListCharacterQualityInfo[i]._Quality == quality)
            {
                return mListCharacterQualityInfo[i];
            }
        }

        Debug.LogError("Can not found quality " + quality);
        return null;
    }
    public  void LoadListCharacterStarInfo()
    {
        string path = "Configs/Database/CharacterStarInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCharacterStarInfo(): Could not find file " + path + ".");
            return;
        }

        mListCharacterStarInfo = new List<JCharacterStarInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCharacterStarInfo data = new JCharacterStarInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCharacterStarInfo.Add(data);
        }
    }

    /// <summary>
    /// Index-then-scan lookup keyed by _Star. Star values outside 1..Count return null.
    /// </summary>
    public JCharacterStarInfo GetCharacterStarInfo(int star)
    {
        if(null == mListCharacterStarInfo)
        {
            LoadListCharacterStarInfo();
        }

        int index = star - 1;
        if(index < 0 || index >= mListCharacterStarInfo.Count)
        {
            return null;
        }

        if(mListCharacterStarInfo[index]._Star == star)
        {
            return mListCharacterStarInfo[index];
        }

        for(int i = 0; i < mListCharacterStarInfo.Count; i++)
        {
            if(mListCharacterStarInfo[i]._Star == star)
            {
                return mListCharacterStarInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Chains two lookups: the character row supplies DefaultStar, which is then resolved through
    /// GetCharacterStarInfo. It returns null if either step finds nothing.
    /// </summary>
    public JCharacterStarInfo GetCharacterDefaultStarInfo(string id)
    {
        JCharacterInfo info = GetCharacterInfo(id);
        if (null != info)
        {
            return GetCharacterStarInfo(info.DefaultStar);
        }
        return null;
    }
    public void LoadListCharacterGradeInfo()
    {
        string path = "Configs/Database/CharacterGradeInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCharacterGradeInfo(): Could not find file " + path + ".");
            return;
        }

        mListCharacterGradeInfo = new List<JCharacterGradeInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCharacterGradeInfo data = new JCharacterGradeInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);
            mListCharacterGradeInfo.Add(data);
        }
    }
    /// <summary>
    /// Index-then-scan lookup keyed by _Grade. Grade values outside 1..Count return null.
    /// </summary>
    public JCharacterGradeInfo GetCharacterGradeInfo(int grade)
    {
        if (null == mListCharacterGradeInfo)
        {
            LoadListCharacterGradeInfo();
        }

        int index = grade- 1;
        if (index < 0 || index >= mListCharacterGradeInfo.Count)
        {
            return null;
        }

        if (mListCharacterGradeInfo[index]._Grade == grade)
        {
            return mListCharacterGradeInfo[index];
        }

        for (int i = 0; i < mListCharacterGradeInfo.Count; i++)
        {
            if (mListCharacterGradeInfo[i]._Grade == grade)
            {
                return mListCharacterGradeInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the array-based tables, this file's root is a JSON object. Each key becomes the
    /// record's id, and its value, which must be an object, becomes the record body. The list order
    /// is whatever order the dictionary enumeration yields.
    /// </summary>
    public void LoadListCharacterGradeAttributeInfo()
    {
        string path = "Configs/Database/GradeAttribute";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if(null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCharacterGradeAttributeInfo(): Could not find file " + path + ".");
            return;
        }

        mListCharacterGradeAttributeInfo = new List<JCharacterGradeAttributeInfo>();
        Dictionary<string, object> Dic = Json.Deserialize(jsonFormatContent) as Dictionary<string,object>;

        foreach(KeyValuePair<string, object> pair in Dic)
        {
            JCharacterGradeAttributeInfo data = new JCharacterGradeAttributeInfo(pair.Key, 
                                                                                  pair.Value as Dictionary<string,object>);
            mListCharacterGradeAttributeInfo.Add(data);
        }
    }

    /// <summary>
    /// Linear search by the _ID that was taken from the JSON key.
    /// </summary>
    public JCharacterGradeAttributeInfo GetCharacterGradeAttributeInfo(string id)
    {
        if(null == mListCharacterGradeAttributeInfo)
        {
            LoadListCharacterGradeAttributeInfo();
        }

        int count = mListCharacterGradeAttributeInfo.Count;
        for(int i = 0; i < count; i++)
        {
            if(mListCharacterGradeAttributeInfo[i]._ID == id)
            {
                return mListCharacterGradeAttributeInfo[i];
            }
        }
        return null;
    }
    public void LoadListScaleInfo()
    {
        string path = "Configs/Database/ScaleInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListScaleInfo(): Could not find file " + path + ".");
            return;
        }

        mListScaleInfo = new List<JScaleInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JScaleInfo data = new JScaleInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListScaleInfo.Add(data);
        }
    }

    /// <summary>
    /// Exact match on _Label. The first match wins, or null.
    /// </summary>
    public JScaleInfo GetScaleInfo(string label)
    {
        if(null == mListScaleInfo)
        {
            LoadListScaleInfo();
        }

        int count = mListScaleInfo.Count;
        for(int i = 0; i < count; i++)
        {
            if(mListScaleInfo[i]._Label == label)
            {
                return mListScaleInfo[i];
            }
        }
        return null;
    }

    public void LoadListAttributeScale()
    {
        string path = "Configs/Database/AttributeScale";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListAttributeScale(): Could not find file " + path + ".");
            return;
        }

        mListAttributeScale = new List<JAttributeScale>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JAttributeScale data = new JAttributeScale();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListAttributeScale.Add(data);
        }
    }

    /// <summary>
    /// Returns the Scale of the first row whose Attribute equals the argument. Returns 1 when the
    /// attribute is not listed.
    /// </summary>
    public ushort GetAttributeScale(string attribute)
    {
        if (null == mListAttributeScale){
            LoadListAttributeScale();
        }
        for (int i = 0; i < mListAttributeScale.Count; i++){
            if (mListAttributeScale[i].Attribute == attribute){
                return mListAttributeScale[i].Scale;
            }
        }
        return 1;
    }

    public void LoadListAccountAvatarInfo()
    {

        if (null != mListAccountAvatarInfo)
        {
            return;
        }
        string path = "Configs/Database/AvatarAccountInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListAccountAvatarInfo(): Could not find file " + path + ".");
            return;
        }

        mListAccountAvatarInfo = new List<JAccountAvatarInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JAccountAvatarInfo data = new JAccountAvatarInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListAccountAvatarInfo.Add(data);
        }
    }

    /// <summary>
    /// Searches by _Index. If nothing matches, it returns the first row instead of null, so callers
    /// get an avatar whenever the table has any rows. Null is returned only when the table is
    /// empty.
    /// </summary>
    public JAccountAvatarInfo GetAccountAvatarInfo(int id)
    {
        if (null == mListAccountAvatarInfo)
        {
            LoadListAccountAvatarInfo();
        }

        int count = mListAccountAvatarInfo.Count;
        for (int i = 0; i < count; i++)
        {
            if (mListAccountAvatarInfo[i]._Index == id)
            {
                return mListAccountAvatarInfo[i];
            }
        }
        if (mListAccountAvatarInfo.Count > 0)
        {
            return mListAccountAvatarInfo[0];
        }
        return null;
    }

    public void LoadListGuildAvatarInfo()
    {
        if (null != mListGuildAvatarInfo)
        {
            return;
        }
        string path = "Configs/Database/AvatarGuildInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListGuildAvatarInfo(): Could not find file " + path + ".");
            return;
        }

        mListGuildAvatarInfo = new List<JGuildAvatarInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JGuildAvatarInfo data = new JGuildAvatarInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListGuildAvatarInfo.Add(data);
        }
    }

    /// <summary>
    /// Same fallback as GetAccountAvatarInfo: an unknown id returns the first guild avatar row.
    /// </summary>
    public JGuildAvatarInfo GetGuildAvatarInfo(int id)
    {
        if (null == mListGuildAvatarInfo)
        {
            LoadListGuildAvatarInfo();
        }

        int count = mListGuildAvatarInfo.Count;
        for (int i = 0; i < count; i++)
        {
            if (mListGuildAvatarInfo[i]._Index == id)
            {
                return mListGuildAvatarInfo[i];
            }
        }
        if (mListGuildAvatarInfo.Count > 0)
        {
            return mListGuildAvatarInfo[0];
        }
        return null;
    }

    public void LoadListItemInfo()
    {
        if(null != mListItemInfo)
        {
            return;
        }
        string path = "Configs/Database/ItemInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListItemInfo(): Could not find file " + path + ".");
            return;
        }

        mListItemInfo = new List<JItemInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JItemInfo data = new JItemInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListItemInfo.Add(data);
        }
    }
    /// <summary>
    /// Exact match on _ID. QuickLookupItemAvatar also goes through this method.
    /// </summary>
    public JItemInfo GetItemInfo(string itemID)
    {
        if(null == mListItemInfo)
        {
            LoadListItemInfo();
        }

        for(int i = 0; i < mListItemInfo.Count; i++)
        {
            if (mListItemInfo[i]._ID == itemID)
            {
                return mListItemInfo[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Besides filling the list, this builds mPanelLevelLock: every scene named by a row maps to
    /// that row's Level, and when a scene appears in several rows the later row in file order wins.
    /// </summary>
    public void LoadListUnlockProgression()
    {
        if (null != mListUnlockProgression)
        {
            return;
        }
        string path = "Configs/Database/UnlockProgression";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListUnlockProgression(): Could not find file " + path + ".");
            return;
        }

        mListUnlockProgression = new List<JUnlockProgression>();
        mPanelLevelLock = new Dictionary<string, int>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JUnlockProgression data = new JUnlockProgression();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListUnlockProgression.Add(data);
            foreach (string p in data.Scenes)
            {
                mPanelLevelLock[p] = data.Level;
            }
        }

        // The list is sorted only after the scene map is built, so the map follows file order
        // while the list follows CompareCollectionSortLevel.
        IComparer<JUnlockProgression> comparer = new CompareCollectionSortLevel();
        mListUnlockProgression.Sort(comparer);
    }

    public JUnlockProgression GetUnlockProgression(string id)
    {
        if (null == mListUnlockProgression)
        {
            LoadListUnlockProgression();
        }

        for (int i = 0; i < mListUnlockProgression.Count; i++)
        {
            if (mListUnlockProgression[i]._ID == id)
            {
                return mListUnlockProgression[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the first entry, in the list's sorted order, whose Level is strictly greater than
    /// lv. Example: with levels 5, 10, 15 in ascending order and lv 10, the entry with level 15 is
    /// returned. Null means no entry lies above lv.
    /// </summary>
    public JUnlockProgression GetUnlockProgression(int lv)
    {
        if (null == mListUnlockProgression)
        {
            LoadListUnlockProgression();
        }

        for (int i = 0; i < mListUnlockProgression.Count; i++)
        {
            if (mListUnlockProgression[i].Level > lv)
            {
                return mListUnlockProgression[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Reads mPanelLevelLock directly without triggering a load, so the unlock table must already
    /// have been loaded by another call; until then every panel reads as unlocked. Example: a panel
    /// that unlocks at 10, checked at lv 7, returns true with unlockLv 10; checked at lv 10 it
    /// returns false with unlockLv 0.
    /// </summary>
    public bool IsPanelLockAtLevel(string panel, int lv, out int unlockLv)
    {
        unlockLv = 0;
        if (null == mPanelLevelLock)
        {
            return false;
        }
        if (mPanelLevelLock.ContainsKey(panel))
        {
            int utl = mPanelLevelLock[panel];
            if (lv < utl)
            {
                unlockLv = utl;
                return true;
            }
        }

        return false;
    }

    public  void LoadListItemStarInfo()
    {
        string path = "Configs/Database/ItemStarInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadItemStarInfo(): Could not find file " + path + ".");
            return;
        }

        mListItemStarInfo = new List<JItemStarInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JItemStarInfo data = new JItemStarInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListItemStarInfo.Add(data);
        }
    }
    /// <summary>
    /// The first row whose ItemID equals itemID, compared with string Equals.
    /// </summary>
    public JItemStarInfo GetItemStarInfo(string itemID)
    {
        if (null == mListItemStarInfo)
        {
            LoadListItemStarInfo();
        }
        for (int i = 0; i < mListItemStarInfo.Count; i++)
        {
            if (mListItemStarInfo[i].ItemID.Equals(itemID))
            {
                return mListItemStarInfo[i];
            }
        }
        return null;
    }


    /// <summary>
    /// The IAP file is a JSON array, and only its first element is parsed into the new JIAPInfo.
    /// </summary>
    public void LoadIAPInfo()
    {
        string path = "Configs/Database/IAPInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadIAPInfo(): Could not find file " + path + ".");
            return;
        }
        mIAPInfo = new JIAPInfo();
        List<object> list = (List<object>)Json.Deserialize(jsonFormatContent);
        mIAPInfo.LoadJSON((Dictionary<string, object>)list[0]);
    }
    /// <summary>
    /// Replaces the IAP data from content supplied by the caller instead of the config file. The
    /// derived pack, product and store lists are not rebuilt here; call their Load methods with
    /// forceUpdate true afterwards.
    /// </summary>
    public void LoadIAPInfo(string content)
    {
        if (null == content)
        {
            Debug.LogError("[" + GetType() + "] LoadIAPInfo(): Content is null.");
            return;
        }
        mIAPInfo = new JIAPInfo();
        List<object> list = (List<object>)Json.Deserialize(content);
        mIAPInfo.LoadJSON((Dictionary<string, object>)list[0]);
    }
    public void LoadGeneralInfo()
    {
        string path = "Configs/Database/GeneralInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGeneralInfo(): Could not find file " + path + ".");
            return;
        }
        mGeneralInfo = new JGeneralInfo();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        mGeneralInfo.LoadJSON((Dictionary<string, object>)List[0]);
    }
    /// <summary>
    /// The file read here is named ArenaInfo, although the result is stored as assault info.
    /// </summary>
    public  void LoadAssaultInfo()
    {
        string path = "Configs/Database/ArenaInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadArenaInfo(): Could not find file " + path + ".");
            return;
        }
        mAssaultInfo = new JAssaultInfo();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        mAssaultInfo.LoadJSON((Dictionary<string, object>)List[0]);

    }

    /// <summary>
    /// Loads the assault config if needed and passes the level straight to
    /// JAssaultInfo.GetDefenseInfo.
    /// </summary>
    public JAssaultDefenseInfo GetArenaDefenseInfo(int level)
    {
        if(null == mAssaultInfo)
        {
            LoadAssaultInfo();
        }

        return mAssaultInfo.GetDefenseInfo(level);
    }
    public void LoadListAssaultLeagueInfo()
    {
        string path = "Configs/Database/AssaultLeague";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadAssaultLeagueInfo(): Could not find file " + path + ".");
            return;
        }

        mListAssaultLeagueInfo = new List<JAssaultLeagueInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JAssaultLeagueInfo data = new JAssaultLeagueInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListAssaultLeagueInfo.Add(data);
        }
    }

    /// <summary>
    /// Linear search that compares _ID through Equals with the boxed int argument.
    /// </summary>
    public JAssaultLeagueInfo GetAssaultLeagueInfo(int id)
    {
        if (null == mListAssaultLeagueInfo)
        {
            LoadListAssaultLeagueInfo();
        }

        for (int i = 0; i < mListAssaultLeagueInfo.Count; i++)
        {
            if (mListAssaultLeagueInfo[i]._ID.Equals(id))
            {
                return mListAssaultLeagueInfo[i];
            }
        }
        return null;
    }

    public void LoadListAssaultLeagueRewardInfo()
    {
        string path = "Configs/Database/AssaultLeagueReward";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListAssaultLeagueRewardInfo(): Could not find file " + path + ".");
            return;
        }

        mListAssaultLeagueRewardInfo = new List<JAssaultLeagueRewardInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JAssaultLeagueRewardInfo data = new JAssaultLeagueRewardInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListAssaultLeagueRewardInfo.Add(data);
        }
    }

    /// <summary>
    /// Linear search by _ID, returning null when no reward row matches.
    /// </summary>
    public JAssaultLeagueRewardInfo GetAssaultLeagueRewardInfo(int id)
    {
        if (null == mListAssaultLeagueRewardInfo)
        {
            LoadListAssaultLeagueRewardInfo();
        }

        for (int i = 0; i < mListAssaultLeagueRewardInfo.Count; i++)
        {
            if (mListAssaultLeagueRewardInfo[i]._ID == id)
            {
                return mListAssaultLeagueRewardInfo[i];
            }
        }
        return null;
    }

    public void LoadListCrusadePackageInfo()
    {
        string path = "Configs/Database/CrusadePackageInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCrusadePackageInfo(): Could not find file " + path + ".");
            return;
        }

        mListCrusadePackageInfo = new List<JCrusadePackageInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCrusadePackageInfo data = new JCrusadePackageInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCrusadePackageInfo.Add(data);
        }
    }

    /// <summary>
    /// The pack number is levelID divided by 100 with integer division, and pack n is then tried at
    /// index n-1. Example: levelID 305 gives pack 3 and index 2, while levelID 99 gives pack 0 and
    /// returns null. A wrong guess at the index falls back to a scan on _Pack.
    /// </summary>
    public JCrusadePackageInfo GetCrusadePackageInfo(int levelID)
    {
        if (null == mListCrusadePackageInfo)
        {
            LoadListCrusadePackageInfo();
        }

        int pack = levelID / 100;
        int index = pack - 1;
        if (index < 0 || index > mListCrusadePackageInfo.Count - 1)
        {
            return null;
        }

        if (mListCrusadePackageInfo[index]._Pack == pack)
        {
            return mListCrusadePackageInfo[index];
        }

        for (int i = 0; i < mListCrusadePackageInfo.Count; i++)
        {
            if (mListCrusadePackageInfo[i]._Pack == pack)
            {
                return mListCrusadePackageInfo[i];
            }
        }

        return null;
    }

    public void LoadListCampaignChapterInfo()
    {
        string path = "Configs/Database/CampaignChapterInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListCampaignChapterInfo(): Could not find file " + path + ".");
            return;
        }

        mListCampaignChapterInfo = new List<JCampaignChapterInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JCampaignChapterInfo data = new JCampaignChapterInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListCampaignChapterInfo.Add(data);
        }
    }

    /// <summary>
    /// Index-then-scan lookup on _Chapter. Chapter numbers outside 1..Count return null.
    /// </summary>
    public JCampaignChapterInfo GetCampaignChapterInfo(int chapter)
    {
        if (null == mListCampaignChapterInfo)
        {
            LoadListCampaignChapterInfo();
        }

        int index = chapter - 1;
        if (index < 0 || index > mListCampaignChapterInfo.Count - 1)
        {
            return null;
        }

        if (mListCampaignChapterInfo[index]._Chapter == chapter)
        {
            return mListCampaignChapterInfo[index];
        }

        for (int i = 0; i < mListCampaignChapterInfo.Count; i++)
        {
            if (mListCampaignChapterInfo[i]._Chapter == chapter)
            {
                return mListCampaignChapterInfo[i];
            }
        }

        return null;
    }

    public void LoadGuildInfo()
    {
        string path = "Configs/Database/GuildInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGuildInfo(): Could not find file " + path + ".");
            return;
        }
        mGuildInfo = new JGuildInfo();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        mGuildInfo.LoadJSON((Dictionary<string, object>)List[0]);

    }

    public void LoadListNodeInfo()
    {
        if (null != mListNodeInfo)
        {
            return;
        }
        string path = "Configs/Database/NodeInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListNodeInfo(): Could not find file " + path + ".");
            return;
        }

        mListNodeInfo = new List<JNodeInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JNodeInfo data = new JNodeInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListNodeInfo.Add(data);
        }
    }
    /// <summary>
    /// Linear search by _ID. A miss is logged through JLog before null is returned.
    /// </summary>
    public JNodeInfo GetNodeInfo(int nodeID)
    {
        if(null == mListNodeInfo)
        {
            LoadListNodeInfo();
        }

        for(int i = 0; i < mListNodeInfo.Count; i++)
        {
            if(mListNodeInfo[i]._ID == nodeID)
            {
                return mListNodeInfo[i];
            }
        }

        JLog.Log(-1, "not found NodeID=" + nodeID);
        return null;
    }
    /// <summary>
    /// The next elite node is the first id in the current node's NodeUnlockList, resolved through
    /// GetNodeInfo. An empty or null unlock list, or an id that does not resolve, logs and returns
    /// null.
    /// </summary>
    public JNodeInfo GetNextEliteNode(int curEliteNodeID)
    {
        if(null == mListNodeInfo)
        {
            LoadListNodeInfo();
        }

        JNodeInfo eliteInfo = GetNodeInfo(curEliteNodeID);
        JNodeInfo nextEliteInfo = null;
        List<int> nodeUnlockList = eliteInfo.NodeUnlockList;
        if (null != nodeUnlockList && nodeUnlockList.Count > 0)
        {
            nextEliteInfo = GetNodeInfo(eliteInfo.NodeUnlockList[0]);
        }
        if (null != nextEliteInfo)
        {
            return nextEliteInfo;
        }
        JLog.Log(-1, "not found next elite NodeID of elite node ID = " + curEliteNodeID);
        return null;
    }

    /// <summary>
    /// Reverse lookup: returns the first node whose EliteNodeIDList contains the given elite id, in
    /// file order.
    /// </summary>
    public JNodeInfo GetNextNormalNodeOfEliteNode(int nextEliteNodeID)
    {
        if (null == mListNodeInfo)
        {
            LoadListNodeInfo();
        }

        for (int i = 0; i < mListNodeInfo.Count; i++)
        {
            List<int> eliteListOfNormalNodes = mListNodeInfo[i].EliteNodeIDList;
            for (int j = 0; j < eliteListOfNormalNodes.Count; j++)
            {
                if (eliteListOfNormalNodes[j] == nextEliteNodeID)
                {
                    return mListNodeInfo[i];
                }
            }
        }

        JLog.Log(-1, "not found next normal Node of elite node ID = " + nextEliteNodeID);
        return null;
    }
    public void LoadListSkillInfo()
    {
        string path = "Configs/Database/SkillInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListSkillInfo(): Could not find file " + path + ".");
            return;
        }

        mListSkillInfo = new List<JSkillInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JSkillInfo data = new JSkillInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListSkillInfo.Add(data);
        }
    }

    /// <summary>
    /// Clears output and then adds every skill whose HeroID equals charID, in file order.
    /// </summary>
    public void GetSkillInfo(string charID, List<JSkillInfo> output)
    {
        if(null == mListSkillInfo)
        {
            LoadListSkillInfo();
        }
        output.Clear();
        for(int i = 0; i < mListSkillInfo.Count; i++)
        {
            if(mListSkillInfo[i].HeroID == charID)
            {
                output.Add(mListSkillInfo[i]);
            }
        }
    }
    /// <summary>
    /// Exact match on _ID across all skills.
    /// </summary>
    public JSkillInfo GetSkillInfo(string id)
    {
        if(null == mListSkillInfo)
        {
            LoadListSkillInfo();
        }
        for(int i = 0; i < mListSkillInfo.Count; i++)
        {
            if(mListSkillInfo[i]._ID == id)
            {
                return mListSkillInfo[i];
            }
        }
        return null;
    }

    public void LoadListShopItemInfo()
    {
        string path = "Configs/Database/ShopItem";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListShopItemInfo(): Could not find file " + path + ".");
            return;
        }

        mListShopItemInfo = new List<JShopItemInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JShopItemInfo data = new JShopItemInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListShopItemInfo.Add(data);
        }
    }
    /// <summary>
    /// Clears output and adds every shop item whose Cat equals shopcat, keeping file order.
    /// </summary>
    public void GetShopItemByShopCatalog(string shopcat,List<JShopItemInfo> output)
    {
        if (null == mListShopItemInfo)
        {
            LoadListShopItemInfo();
        }
        output.Clear();
        for (int i = 0; i < mListShopItemInfo.Count; i++)
        {
            if (mListShopItemInfo[i].Cat == shopcat)
            {
                output.Add(mListShopItemInfo[i]);
            }
        }
    }

    /// <summary>
    /// Compares the string form of _ID with the argument, so the caller passes the id as text.
    /// </summary>
    public JShopItemInfo GetShopItemByID(string ID)
    {
        if (null == mListShopItemInfo)
        {
            LoadListShopItemInfo();
        }
        for (int i = 0; i < mListShopItemInfo.Count; i++)
        {
            if (mListShopItemInfo[i]._ID.ToString() == ID)
            {
                return mListShopItemInfo[i];
            }
        }
        return null;
    }

    public void LoadListSkillLevelInfo()
    {
        string path = "Configs/Database/SkillLevelInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListSkillLevelInfo(): Could not find file " + path + ".");
            return;
        }

        mListSkillLevelInfo = new List<JSkillLevelInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JSkillLevelInfo data = new JSkillLevelInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListSkillLevelInfo.Add(data);
        }
    }
    /// <summary>
    /// Index-then-scan lookup on Level. Level values outside 1..Count return null.
    /// </summary>
    public JSkillLevelInfo GetSkillLevelInfo(int level)
    {
        if(null == mListSkillLevelInfo)
        {
            LoadListSkillLevelInfo();
        }

        int index = level - 1;
        if(index < 0 || index > mListSkillLevelInfo.Count-1)
        {
            return null;
        }

        if(mListSkillLevelInfo[index].Level == level)
        {
            return mListSkillLevelInfo[index];
        }

        for(int i = 0; i < mListSkillLevelInfo.Count; i++)
        {
            if(mListSkillLevelInfo[i].Level == level)
            {
                return mListSkillLevelInfo[i];
            }
        }
        return null;
    }
    /// <summary>
    /// The whole deserialized array is handed to JPowerInfo.LoadJSON instead of being parsed row by
    /// row.
    /// </summary>
    public void LoadPowerInfo()
    {
        string path = "Configs/Database/PowerInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadPowerInfo(): Could not find file " + path + ".");
            return;
        }

        mPowerInfo = new JPowerInfo();
        mPowerInfo.LoadJSON((List<object>)Json.Deserialize(jsonFormatContent));
    }
    public void LoadListTaskInfo()
    {
        if (null != mListTaskInfo)
        {
            return;
        }

        string path = "Configs/Database/TaskInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadTaskInfo(): Could not find file " + path + ".");
            return;
        }

        mListTaskInfo = new List<JTaskInfo>();
        // Uses an 'as' cast, so a root that is not an array becomes null rather than throwing at
        // the cast.
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            // Inside this loop the local named Json hides the MiniJSON Json class, so
            // Json.Deserialize cannot be called from within the loop body.
            Dictionary<string, object> Json = JsonObj[i] as Dictionary<string, object>;
            JTaskInfo data = new JTaskInfo();
            data.LoadJson(Json);

            mListTaskInfo.Add(data);
        }
    }

    /// <summary>
    /// Linear search on the task's ID property.
    /// </summary>
    public JTaskInfo GetTaskByID(string id)
    {
        if (null == mListTaskInfo)
        {
            LoadListTaskInfo();
        }

        for (int i = 0; i < mListTaskInfo.Count; i++)
        {
            if (mListTaskInfo[i].ID == id)
            {
                return mListTaskInfo[i];
            }
        }

        return null;
    }

    public void LoadListGuildTaskInfo()
    {
        if (null != mListGuildTaskInfo)
        {
            return;
        }
        string path = "Configs/Database/GuildTaskInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListGuildTaskInfo(): Could not find file " + path + ".");
            return;
        }

        mListGuildTaskInfo = new List<JGuildTaskInfo>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            Dictionary<string, object> Json = JsonObj[i] as Dictionary<string, object>;
            JGuildTaskInfo data = new JGuildTaskInfo();
            data.LoadJSON(Json);

            mListGuildTaskInfo.Add(data);
        }
    }

    /// <summary>
    /// Linear search on ID across guild tasks.
    /// </summary>
    public JGuildTaskInfo GetGuildTaskByID(string id)
    {
        if (null == mListGuildTaskInfo)
        {
            LoadListGuildTaskInfo();
        }

        for (int i = 0; i < mListGuildTaskInfo.Count; i++)
        {
            if (mListGuildTaskInfo[i].ID == id)
            {
                return mListGuildTaskInfo[i];
            }
        }

        return null;
    }
    public void LoadShopPackInfo()
    {
        if (null != mListShopPack)
        {
            return;
        }

        string path = "Configs/Database/ShopPack";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] ShopPack(): Could not find file " + path + ".");
            return;
        }
        mListShopPack = new List<JShopPackInfo>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            Dictionary<string, object> Json = JsonObj[i] as Dictionary<string, object>;
            JShopPackInfo data = new JShopPackInfo();
            data.LoadJSON(Json);

            mListShopPack.Add(data);
        }
    }

    /// <summary>
    /// Linear search on ID across shop packs.
    /// </summary>
    public JShopPackInfo GetShopPackageByID(string id)
    {
        if (null == mListShopPack)
        {
            LoadShopPackInfo();
        }

        for (int i = 0; i < mListShopPack.Count; i++)
        {
            if (mListShopPack[i].ID == id)
            {
                return mListShopPack[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Loaded from the ArenaV1Pack file. Each row is parsed through LoadJson.
    /// </summary>
    public void LoadArenaV1GenerationInfo()
    {
        string path = "Configs/Database/ArenaV1Pack";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] ArenaV1Pack(): Could not find file " + path + ".");
            return;
        }

        mListArenaV1Generation = new List<JArenaV1Generation>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            Dictionary<string, object> Json = JsonObj[i] as Dictionary<string, object>;
            JArenaV1Generation data = new JArenaV1Generation();
            data.LoadJson(Json);
            mListArenaV1Generation.Add(data);
        }
    }

    /// <summary>
    /// Matches on GenerationID, and the first match wins.
    /// </summary>
    public JArenaV1Generation GetArenaGeneration(string id)
    {
        if (null == mListArenaV1Generation)
        {
            LoadArenaV1GenerationInfo();
        }

        for (int i = 0; i < mListArenaV1Generation.Count; i++)
        {
            if (mListArenaV1Generation[i].GenerationID == id)
            {
                return mListArenaV1Generation[i];
            }
        }

        return null;
    }

    public void LoadArenaV2GenerationInfo()
    {
        string path = "Configs/Database/ArenaV2Pack";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] ArenaV2Pack(): Could not find file " + path + ".");
            return;
        }

        mListArenaV2Generation = new List<JArenaV2Generation>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            Dictionary<string, object> Json = JsonObj[i] as Dictionary<string, object>;
            JArenaV2Generation data = new JArenaV2Generation();
            data.LoadJson(Json);
            mListArenaV2Generation.Add(data);
        }
    }

    /// <summary>
    /// Matches on GenerationID in the version-2 arena table.
    /// </summary>
    public JArenaV2Generation GetArena2Generation(string id)
    {
        if (null == mListArenaV2Generation)
        {
            LoadArenaV2GenerationInfo();
        }

        for (int i = 0; i < mListArenaV2Generation.Count; i++)
        {
            if (mListArenaV2Generation[i].GenerationID == id)
            {
                return mListArenaV2Generation[i];
            }
        }

        return null;
    }

    public  void LoadListDailySignInInfo()
    {
        string path = "Configs/Database/DailySignIn";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListDailySignInInfo(): Could not find file " + path + ".");
            return;
        }

        mListDailySignInInfo = new List<JDailySignInInfo>();
        List<object> List = (List<object>)Json.Deserialize(jsonFormatContent);
        for (int i = 0; i < List.Count; i++)
        {
            JDailySignInInfo data = new JDailySignInInfo();
            data.LoadJSON((Dictionary<string, object>)List[i]);

            mListDailySignInInfo.Add(data);
        }
    }
    /// <summary>
    /// Unlike the level lookups, day is a zero-based index straight into file order with no offset.
    /// Example: day 0 returns the first row, and day Count returns null.
    /// </summary>
    public JDailySignInInfo GetDailySignInInfo(int day)
    {
        if(null == mListDailySignInInfo)
        {
            LoadListDailySignInInfo();
        }

        if(day < 0 || day >= mListDailySignInInfo.Count)
        {
            return null;
        }

        if(mListDailySignInInfo[day] != null)
        {
            return mListDailySignInInfo[day];
        }
        
        return null;
    }

    /// <summary>
    /// A method, not a property, that loads the sign-in table on first use and returns the cached
    /// list itself.
    /// </summary>
    public List<JDailySignInInfo> ListDailySignInInfo()
    {
        if(null == mListDailySignInInfo)
        {
            LoadListDailySignInInfo();
        }

        return mListDailySignInInfo;
    }
    
    /// <summary>
    /// The dictionary and the list are rebuilt together on every call. Duplicate names keep the
    /// last row in the dictionary but every row in the list.
    /// </summary>
    public void LoadListTextAP()
    {
        string path = "Configs/Database/TextAP";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListTextAP(): Could not find file " + path + ".");
            return;
        }

        mDicTextAP = new Dictionary<string, JTextAP>();
        mListTextAP = new List<JTextAP>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            Dictionary<string, object> data = JsonObj[i] as Dictionary<string, object>;
            JTextAP jl = new JTextAP();
            jl.LoadJSON(data);
            mDicTextAP[jl.Name] = jl;
            mListTextAP.Add(jl);
        }
    }

    /// <summary>
    /// Dictionary lookup by Name, returning null for unknown names.
    /// </summary>
    public JTextAP GetTextAPByName(string name)
    {
        if (null == mDicTextAP)
        {
            LoadListTextAP();
        }
        if (mDicTextAP.ContainsKey(name))
        {
            return mDicTextAP[name];
        }
        return null;
    }
    /// <summary>
    /// Scans rows in file order for one whose EnumDataFieldArray holds an exact match for name and
    /// whose Icon contains "Increase", or "Decrease" when increase is false. A row with the right
    /// field but the wrong icon is passed over and the scan continues. Example: with rows A
    /// (Decrease) and B (Increase) both listing "HP", a default call returns B.
    /// </summary>
    public JTextAP GetTextAPByEnum(string name, bool increase = true)
    {
        if (null == mDicTextAP)
        {
            LoadListTextAP();
        }
        for (int i = 0; i < mListTextAP.Count; i++)
        {
            string[] EnumFields = mListTextAP[i].EnumDataFieldArray;
            for (int j = 0; j < EnumFields.Length; j++)
            {
                if (EnumFields[j].Equals(name))
                {
                    if (increase)
                    {
                        if (mListTextAP[i].Icon.Contains("Increase"))
                        {
                            return mListTextAP[i];
                        }
                    }
                    else
                    {
                        if (mListTextAP[i].Icon.Contains("Decrease"))
                        {
                            return mListTextAP[i];
                        }
                    }
                }
            }
        }
        return null;
    }
  
    /// <summary>
    /// The deserialized array is stored and then handed to JGemRare.Instance, which does its own
    /// parsing.
    /// </summary>
    public  void LoadGemRare()
    {
        string path = "Configs/Database/GemRare";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGemRare(): Could not find file " + path + ".");
            return;
        }

        mGemRare = Json.Deserialize(jsonFormatContent) as List<object>;
        JGemRare.Instance.LoadJSON(mGemRare);
    }

    public  void LoadGemOffsetRate()
    {
        string path = "Configs/Database/GemOffsetRate";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGemOffsetRate(): Could not find file " + path + ".");
            return;
        }

        // A hard cast is used here, unlike the 'as' cast in LoadGemRare, so a non-array root
        // throws at this line.
        mGemOffsetRate = (List<object>)Json.Deserialize(jsonFormatContent);
        JGemOffsetRate.Instance.LoadJSON(mGemOffsetRate);

    }

    public void LoadGemLevelUp()
    {
        string path = "Configs/Database/GemLevelUp";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGemLevelUp(): Could not find file " + path + ".");
            return;
        }

        mGemLevelUp = (List<object>)Json.Deserialize(jsonFormatContent);
        JGemLevelUp.Instance.LoadJSON(mGemLevelUp);
    }


    public void LoadRecipeInfo()
    {
        string path = "Configs/Database/RecipeInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadRecipeInfo(): Could not find file " + path + ".");
            return;
        }

        mRecipeInfo = Json.Deserialize(jsonFormatContent) as List<object>;
        JRecipeInfo.Instance.LoadJSON(mRecipeInfo);
    }

    /// <summary>
    /// Forbidden-name list, kept in the order the file supplies.
    /// </summary>
    private  List<string> mForbidenName = null;


    public void LoadForbidenName()
    {
        if (null != mForbidenName)
        {
            return;
        }

        // This loader has no missing-file branch; it passes whatever GetConfig returns straight to
        // the parser.
        string path = "Configs/Database/ForbiddenName";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        mForbidenName = new List<string>();
        List<object> JsonObj = Json.Deserialize(jsonFormatContent) as List<object>;
        for (int i = 0; i < JsonObj.Count; i++)
        {
            mForbidenName.Add(JsonObj[i].ToString());
        }
    }
    /// <summary>
    /// Returns true when JTextHelper.Binarysearch reports -1 for name. The list is passed in file
    /// order and is not sorted here.
    /// </summary>
    public bool CheckTextForbiden(string name)
    {
        if(null == mForbidenName)
        {
            LoadForbidenName();
        }
        return (JTextHelper.Binarysearch(mForbidenName, name) == -1);
    }
    //------------------
    //--Fake profile
    //-----------------
    private  JUserProfile mFakeProfile = null;
    /// <summary>
    /// Set by the campaign, crusade, assault and guild war match loaders. It is either the current
    /// user's JUserProfile.Instance or a new profile built from the data passed in. The arena and
    /// multi loaders leave it as it was.
    /// </summary>
    public  JUserProfile FakeProfile
    {
        get{ return mFakeProfile; }
    }

    /// <summary>
    /// Starts true, and every match loader in this class that touches it also sets it to true.
    /// </summary>
    private  bool mIsMyGame = true;
    public  bool IsMyGame
    {
        get{ return mIsMyGame; }
    }

    //--------------------
    //--Gameplay config
    //--------------------
    private  CGameplayConfig mGameplayConfig = null;
    /// <summary>
    /// The gameplay config is parsed on first read. A parse error throws from inside this getter.
    /// </summary>
    public  CGameplayConfig GameplayConfig
    {
        get{
            if(null == mGameplayConfig){
                LoadGameplayConfig();
            }
            return mGameplayConfig;
        }
    }
    /// <summary>
    /// Built from the NodeStatistical file on first read; see ParseNodeDifficultConfig.
    /// </summary>
    private  CNodeDifficultyConfig mNodeDifficultyConfig = null;
    public  CNodeDifficultyConfig NodeDifficultyConfig
    {
        get
        {
            if (null == mNodeDifficultyConfig)
            {
                LoadNodeDifficultyConfig();
            }
            return mNodeDifficultyConfig;
        }
    }
    private CFateInfoConfig mFateInfoConfig = null;
    public  CFateInfoConfig FateInfoConfig
    {
        get
        {
            if (null == mFateInfoConfig)
            {
                LoadFateInfoConfig();
            }
            return mFateInfoConfig;
        }
    }

    /// <summary>
    /// Filled from two files, Mine and MineLevel; see LoadMineConfig for the order they are read
    /// in.
    /// </summary>
    private CMineConfig mMineConfig = null;
    public CMineConfig MineConfig
    {
        get
        {
            if (null == mMineConfig)
            {
                LoadMineConfig();
            }
            return mMineConfig;
        }
    }
    private CVIPBundleConfig mVIPBundleConfig = null;
    public CVIPBundleConfig VIPBundleConfig
    {
        get
        {
            if (null == mVIPBundleConfig)
            {
                LoadVIPBundleConfig();
            }
            return mVIPBundleConfig;
        }
    }
    //------------------
    //-- MATCH INFO
    //-- Some info of the match to play. (Imagine it to be a parameter for level)
    //------------------
    private  CHookMatchInfo mHookMatchInfo = null;
    /// <summary>
    /// Each Load*MatchInfo method sets its own field and nulls the other seven match-info fields,
    /// so right after one of them runs, exactly one mode is active. LoadReplayViewerInfo can leave
    /// none active, and ParseFakeLogicNode sets a crusade match without clearing the others.
    /// </summary>
    public  CHookMatchInfo HookMatchInfo
    {
        get{
            return mHookMatchInfo;
        }
    }

    private  CCampaignMatchInfo mCampaignMatchInfo = null;
    public  CCampaignMatchInfo CampaignMatchInfo
    {
        get{
            return mCampaignMatchInfo;
        }
    }

    private  CCrusadeMatchInfo mCrusadeMatchInfo = null;
    public  CCrusadeMatchInfo CrusadeMatchInfo
    {
        get{
            return mCrusadeMatchInfo;
        }
    }

    private  CArenaMatchInfo mArenaMatchInfo = null;
    public  CArenaMatchInfo ArenaMatchInfo
    {
        get{
            return mArenaMatchInfo;
        }
    }

    private  CReplayViewerInfo mReplayViewerInfo = null;
    public  CReplayViewerInfo ReplayViewerInfo
    {
        get{
            return mReplayViewerInfo;
        }
    }

    private  CAssaultMatchInfo mAssaultMatchInfo = null;
    public  CAssaultMatchInfo AssaultMatchInfo
    {
        get{
            return mAssaultMatchInfo;
        }
    }
    private CGuildWarMatchInfo mGuildWarMatchInfo = null;
    public CGuildWarMatchInfo GuildWarMatchInfo
    {
        get
        {
            return mGuildWarMatchInfo;
        }
    }

    private  CMultiMatchInfo mMultiMatchInfo = null;
    public  CMultiMatchInfo MultiMatchInfo
    {
        get{
            return mMultiMatchInfo;
        }
    }

    /// <summary>
    /// The node-config fields are written by ParseLogicNode according to the active match info.
    /// They are never cleared when the mode changes, so a config from an earlier match stays
    /// readable.
    /// </summary>
    private  CHookNodeConfig mHookNodeConfig = null;
    public  CHookNodeConfig HookNodeConfig
    {
        get{
            return mHookNodeConfig;
        }
    }

    private  CCampaignNodeConfig mCampaignNodeConfig = null;
    public  CCampaignNodeConfig CampaignNodeConfig
    {
        get{
            return mCampaignNodeConfig;
        }
    }

    private  CCrusadeNodeConfig mCrusadeNodeConfig = null;
    public  CCrusadeNodeConfig CrusadeNodeConfig
    {
        get{
            return mCrusadeNodeConfig;
        }
    }

    private  CArenaNodeConfig mArenaNodeConfig = null;
    public  CArenaNodeConfig ArenaNodeConfig
    {
        get{
            return mArenaNodeConfig;
        }
    }

    private  CAssaultNodeConfig mAssaultNodeConfig = null;
    public  CAssaultNodeConfig AssaultNodeConfig
    {
        get{
            return mAssaultNodeConfig;
        }
    }
    /// <summary>
    /// Returns the same field as AssaultNodeConfig, because ParseLogicNode builds one
    /// CAssaultNodeConfig for both assault and guild war matches.
    /// </summary>
    public CAssaultNodeConfig GuildWarNodeConfig
    {
        get
        {
            return mAssaultNodeConfig;
        }
    }

    private  CArenaNodeConfig mMultiNodeConfig = null;
    /// <summary>
    /// Uses the arena config type and is filled from the same keys as the arena branch of
    /// ParseLogicNode.
    /// </summary>
    public  CArenaNodeConfig MultiNodeConfig
    {
        get{
            return mMultiNodeConfig;
        }
    }

    private Dictionary<string, object> mCampaignPreReward = null;
    /// <summary>
    /// Stored and returned as given; this class never reads it.
    /// </summary>
    public Dictionary<string, object> CampaignPreReward
    {
        get { return mCampaignPreReward; }
        set { mCampaignPreReward = value; }
    }



    //--------------------------------
    //--INPUT
    // will store joystick, touch input
    //--------------------------------
    private  CInput mInput = null;
    /// <summary>
    /// Plain holder set from outside. The manager does not create the input object itself.
    /// </summary>
    public  CInput Input
    {
        get{ return mInput; }
        set{ mInput = value; }
    }


    //------------------------------------------------
    //--Some funtion to init when start game
    //-- Load all logic nodes of levels (from campagin to trial of ancients...)
    //------------------------------------------------
    // Load Hook mode.
    //
    public void LoadHookMatchInfo() {
        // Every hook match starts from the same fixed seed, node id and scene id. It does not
        // touch FakeProfile.
        mHookMatchInfo = new CHookMatchInfo();

        mHookMatchInfo.RandomSeed = 1;
        mHookMatchInfo.NodeID = "hook_01";
        mHookMatchInfo.SceneID = "PlaySceneIntro";

        // The music string is split elsewhere; this class only stores it.
        mHookMatchInfo.BGM = "dlc_02|dlc_02";

        mCampaignMatchInfo = null;
        mCrusadeMatchInfo = null;
        mArenaMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;
    }

    //
    // Load Campaign match from logic data
    //
    public void LoadCampaignMatchInfo(string matchID, int randomSeed, int nodeID, string[] selectedHeroes, string[] selectedPets, Dictionary<string,object> userProfileData = null) {
        //--------- create match info --------
        mCampaignMatchInfo = new CCampaignMatchInfo();
        // Version is fixed at 1. NodeInfo comes from GetNodeInfo, which logs and stores null when
        // the id is unknown.
        mCampaignMatchInfo.Version = 1;
        mCampaignMatchInfo.MatchID = matchID;
        mCampaignMatchInfo.RandomSeed = randomSeed;
        // Instance is normally this same object, because the constructor assigns mInstance to
        // whatever was constructed last.
        mCampaignMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);
        mCampaignMatchInfo.SetSelectedHeroes(selectedHeroes);
        mCampaignMatchInfo.SetSelectedPets(selectedPets);

        mHookMatchInfo = null;
        mCrusadeMatchInfo = null;
        mArenaMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;

        // With no profile data the current user's profile is used. Otherwise a separate
        // JUserProfile is built with UpdateProfile, so the user's own profile is not changed.
        if (null == userProfileData)
        {
            mFakeProfile = JUserProfile.Instance;
            mIsMyGame = true;
        }
        else
        {
            mFakeProfile = new JUserProfile();
            mFakeProfile.UpdateProfile(userProfileData);
            mIsMyGame = true;

            //--NOTE: don't count the node count, item use...
            //      those data for count only have meaning for current user.
        }
    }

    public void LoadCrusadeMatchInfo(string matchID, int randomSeed, int nodeID, string[] selectedHeroes, Dictionary<string, object> userProfileData = null)
    {
        //--------- create match info --------
        mCrusadeMatchInfo = new CCrusadeMatchInfo();
        mCrusadeMatchInfo.Version = 1;
        mCrusadeMatchInfo.MatchID = matchID;
        mCrusadeMatchInfo.RandomSeed = randomSeed;
        // Same node lookup as the campaign loader. The crusade match takes heroes only, with no
        // pets.
        mCrusadeMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);
        mCrusadeMatchInfo.SetSelectedHeroes(selectedHeroes);

        mHookMatchInfo = null;
        mCampaignMatchInfo = null;
        mArenaMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;

        if (null == userProfileData)
        {
            mFakeProfile = JUserProfile.Instance;
            mIsMyGame = true;
        }
        else
        {
            mFakeProfile = new JUserProfile();
            mFakeProfile.UpdateProfile(userProfileData);
            mIsMyGame = true;

            //--NOTE: don't count the node count, item use...
            //      those data for count only have meaning for current user.
        }
        
      
    }

    /// <summary>
    /// The target node string becomes DefenseNode. Selected indexes are passed through to the match
    /// info unchanged.
    /// </summary>
    public void LoadAssaultMatchInfo(string matchID, int randomSeed, string targetnode, int nodeID, int[] selectedIndexes, Dictionary<string, object> userProfileData = null)
    {
        //--------- create match info --------
        mAssaultMatchInfo = new CAssaultMatchInfo();
        mAssaultMatchInfo.Version = 1;
        mAssaultMatchInfo.MatchID = matchID;
        mAssaultMatchInfo.RandomSeed = randomSeed;
        mAssaultMatchInfo.DefenseNode = targetnode;
        mAssaultMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);

        mAssaultMatchInfo.SetSelectedIndexes(selectedIndexes);

        mHookMatchInfo = null;
        mCampaignMatchInfo = null;
        mCrusadeMatchInfo = null;
        mGuildWarMatchInfo = null;
        mArenaMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;

        if (null == userProfileData)
        {
            mFakeProfile = JUserProfile.Instance;
            mIsMyGame = true;
        }
        else
        {
            mFakeProfile = new JUserProfile();
            // Other players' data is loaded into the AssaultMatch section of a fresh profile, not
            // through UpdateProfile as in the campaign and crusade loaders.
            mFakeProfile.AssaultMatch.LoadJSON(userProfileData);
            mIsMyGame = true;
        }
    }
    /// <summary>
    /// Mirrors LoadAssaultMatchInfo. The profile data goes to GuildWar.LoadMatch, and
    /// ParseLogicNode treats this mode the same way as assault.
    /// </summary>
    public void LoadGuildWarMatchInfo(string matchID, int randomSeed, string targetnode, int nodeID, int[] selectedIndexes, Dictionary<string, object> userProfileData = null)
    {
        mGuildWarMatchInfo = new CGuildWarMatchInfo();
        mGuildWarMatchInfo.Version = 1;
        mGuildWarMatchInfo.MatchID = matchID;
        mGuildWarMatchInfo.RandomSeed = randomSeed;
        mGuildWarMatchInfo.DefenseNode = targetnode;
        mGuildWarMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);

        mGuildWarMatchInfo.SetSelectedIndexes(selectedIndexes);

        mHookMatchInfo = null;
        mCampaignMatchInfo = null;
        mCrusadeMatchInfo = null;
        mAssaultMatchInfo = null;
        mArenaMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;

        if (null == userProfileData)
        {
            mFakeProfile = JUserProfile.Instance;
            mIsMyGame = true;
        }
        else
        {
            mFakeProfile = new JUserProfile();
            mFakeProfile.GuildWar.LoadMatch(userProfileData);
            mIsMyGame = true;
        }
    }
    //
    // Load Arena match from buffered data
    //
    public void LoadArenaMatchInfo(string matchID, int randomSeed, int nodeID, List<JCharacter> teamAttackChar, JArenaOpponentInfo opponentInfo) {
        //--------- create match info --------
        mArenaMatchInfo = new CArenaMatchInfo();
        // The arena loader takes the opponent as a prepared JArenaOpponentInfo. It leaves
        // FakeProfile and IsMyGame as the previous match set them.
        mArenaMatchInfo.Version = 1;
        mArenaMatchInfo.MatchID = matchID;
        mArenaMatchInfo.RandomSeed = randomSeed;
        mArenaMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);
        mArenaMatchInfo.SetListCharacterTeamAttack(teamAttackChar);

        mArenaMatchInfo.OpponentInfo = opponentInfo;

        mHookMatchInfo = null;
        mCampaignMatchInfo = null;
        mCrusadeMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mMultiMatchInfo = null;
        mReplayViewerInfo = null;


    }

    public void LoadMultiMatchInfo(string matchID, int randomSeed, int nodeID, JMultiMatchInfo opponentInfo)
    {
        //--------- create match info --------
        mMultiMatchInfo = new CMultiMatchInfo();
        // Like the arena loader, this keeps the previous FakeProfile. Its match info takes
        // priority over every other mode in ParseLogicNode.
        mMultiMatchInfo.Version = 1;
        mMultiMatchInfo.MatchID = matchID;
        mMultiMatchInfo.RandomSeed = randomSeed;
        mMultiMatchInfo.NodeInfo = Instance.GetNodeInfo(nodeID);
        mMultiMatchInfo.OpponentInfo = opponentInfo;

        mHookMatchInfo = null;
        mCampaignMatchInfo = null;
        mCrusadeMatchInfo = null;
        mArenaMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mReplayViewerInfo = null;


    }
    //
    // Load information for Viewer mode.
    //
    public bool LoadReplayViewerInfo(string localPath) {
        // The other modes are cleared before the replay data loads, so when LoadData fails no
        // match info remains set.
        mHookMatchInfo = null;
        mCrusadeMatchInfo = null;
        mArenaMatchInfo = null;
        mAssaultMatchInfo = null;
        mGuildWarMatchInfo = null;
        mMultiMatchInfo = null;
        mCampaignMatchInfo = null;

        //--------- create viewer info --------
        mReplayViewerInfo = new CReplayViewerInfo();
        mReplayViewerInfo.LocalFilePath = localPath;
        // On failure the viewer info is dropped as well, and false tells the caller that replay
        // data could not be read.
        if (!mReplayViewerInfo.LoadData())
        {
            mReplayViewerInfo = null;
            return false;
        }
        return true;
    }
    
    //-----------------------------
    //--Mine
    //-----------------------------
    public void LoadMineConfig()
    {
        // load mining data
        string path = "Configs/Database/Mine";
        // Mine is parsed before MineLevel because ParseMineConfig creates mMineConfig, and
        // ParseMineLevelConfig writes into that object. A missing file is logged, and the other
        // file is still attempted.
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadMineConfig(): Could not find file " + path + ".");
        }
        else
        {
            ParseMineConfig(jsonFormatContent);
        }

        // load mine levels up data
        path = "Configs/Database/MineLevel";
        jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadMineConfig(): Could not find file " + path + ".");
        }
        else
        {
            ParseMineLevelConfig(jsonFormatContent);
        }
    }
    /// <summary>
    /// The three lists are recreated on each call, so a reload does not duplicate rows. Rows are
    /// sorted into the lists by their exact Type text; a null Type is skipped, and any other type
    /// is dropped.
    /// </summary>
    private  void ParseMineConfig(string content)
    {
        string exc = string.Empty;
        try
        {
            if (null == mMineConfig)
            {
                mMineConfig = new CMineConfig();
            }

            mMineConfig.GoldDataList = new List<CMineData>();
            mMineConfig.ExpDataList = new List<CMineData>();
            mMineConfig.GemDataList = new List<CMineData>();
            // The exc marker records the last step reached. The catch puts it into the new
            // exception message, which is the only clue to where parsing stopped, because the
            // original exception is discarded.
            exc = "0";

            List<object> jsonList = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < jsonList.Count; i++)
            {
                Dictionary<string, object> jsonItem = (Dictionary<string, object>)jsonList[i];
                CMineData mineData = new CMineData(jsonItem);
                exc = "1";
                if (null == mineData.Type)
                    continue;
                exc = "2";
                if (mineData.Type == "Gold") mMineConfig.GoldDataList.Add(mineData);
                exc = "3";
                if (mineData.Type == "EXP_Potion") mMineConfig.ExpDataList.Add(mineData);
                exc = "4";
                if (mineData.Type == "Gem") mMineConfig.GemDataList.Add(mineData);
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseMineData() : Parsing error with exception value = " + exc + ".");
        }
    }


    /// <summary>
    /// Keeps only rows whose Type is exactly "Mine". The level list is replaced on each call.
    /// </summary>
    private void ParseMineLevelConfig(string content)
    {
        string exc = string.Empty;
        try
        {
            mMineConfig.MineLevelDataList = new List<CMineLevelData>();
            exc = "0";
            List<object> jsonList = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < jsonList.Count; i++)
            {
                Dictionary<string, object> jsonItem = (Dictionary<string, object>)jsonList[i];
                CMineLevelData mineData = new CMineLevelData(jsonItem);
                exc = "1";
                if (null == mineData.Type)
                    continue;
                exc = "2";
                if (mineData.Type.Equals("Mine")) mMineConfig.MineLevelDataList.Add(mineData);
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseMineData() : Parsing error with exception value = " + exc + ".");
        }
    }
    /// <summary>
    /// The Bundle file is read here. A missing file is logged and leaves the bundle config unset.
    /// </summary>
    public void LoadVIPBundleConfig()
    {
        string path = "Configs/Database/Bundle";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadMineConfig(): Could not find file " + path + ".");
        }
        else
        {
            ParseVIPBundleConfig(jsonFormatContent);
        }
    }
    /// <summary>
    /// Every row becomes a bundle entry, with no type filtering. The list is replaced on each call,
    /// and a parse failure is rethrown carrying the exc marker.
    /// </summary>
    private void ParseVIPBundleConfig(string content)
    {
        string exc = string.Empty;
        try
        {
            if (null == mVIPBundleConfig)
            {
                mVIPBundleConfig = new CVIPBundleConfig();
            }

            mVIPBundleConfig.VIPDataList = new List<CVIPBundleData>();
            exc = "0";

            List<object> jsonList = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < jsonList.Count; i++)
            {
                Dictionary<string, object> jsonItem = (Dictionary<string, object>)jsonList[i];
                CVIPBundleData vipData = new CVIPBundleData(jsonItem);
                exc = "1";
                mVIPBundleConfig.VIPDataList.Add(vipData);
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseMineData() : Parsing error with exception value = " + exc + ".");
        }
    }
    //-----------------------------
    //--Gameplay Config
    // will load the global configGameplayConfig
    //-----------------------------
    public  void LoadGameplayConfig()
    {
        // Only the root gameplay file is read. A missing file leaves the config unset, so the
        // getter retries on its next read.
        string path = "Configs/Gameplay/gameplay";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadGameplayConfig(): Could not find file " + path + ".");
            return;
        }

        ParseGameplayConfig(jsonFormatContent);        
    }
    /// <summary>
    /// Keys read with a plain indexer are required, and a missing one throws and is rethrown with
    /// the current exc marker. Keys guarded by ContainsKey are optional and keep whatever default
    /// CGameplayConfig gives them.
    /// </summary>
    private  void ParseGameplayConfig(string content)
    {
        string exc = string.Empty;
        try{
            if (null == mGameplayConfig)
            {
                mGameplayConfig = new CGameplayConfig();
            }
            exc = "0";
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);
            // The whole root object is kept so that code elsewhere can read keys this parser
            // ignores.
            mGameplayConfig.RawData = root;

            //--[Character Builder Version]------------------------------------
            exc = "1";
            // Numbers arrive as boxed objects from MiniJSON, so each value goes through ToString
            // and then Parse.
            mGameplayConfig.CharBuilderVersion = int.Parse(root["CharacterBuilderVersion"].ToString());

            //--[Play Info]----------------------------------------
            exc = "2";
            mGameplayConfig.TimeMatch = int.Parse(root["TimeMatch"].ToString());

           //pieces
            exc = "3";
            mGameplayConfig.PieceWidth = int.Parse(root["PieceWidth"].ToString());
            exc = "4";
            // Converted by CGameUtility.ConvertStringToVector3 with a space as the separator
            // argument.
            mGameplayConfig.Only1PieceCameraPosition = CGameUtility.ConvertStringToVector3(root["Only1PieceCameraPosition"].ToString(), ' ');
            exc = "5";
            if (root.ContainsKey("PieceCameraPositions"))
            {
                mGameplayConfig.ListPieceCameraPosition = new List<Vector3>();
                // Entries are separated by '|', and each one becomes a Vector3 in order. Example:
                // two entries joined by '|' give a two-element list.
                string[] PieceCamPositions = root["PieceCameraPositions"].ToString().Split('|');
                for (int i = 0; i < PieceCamPositions.Length; i++)
                {
                    mGameplayConfig.ListPieceCameraPosition.Add(CGameUtility.ConvertStringToVector3(PieceCamPositions[i], ' '));
                }
            }

            exc = "12";
            // float.Parse uses the current culture, so the decimal separator in the file has to
            // suit the device's locale.
            mGameplayConfig.CommandCountdown = float.Parse(root["CommandCountdown"].ToString());
            exc = "13";
            mGameplayConfig.AITimeDelay = float.Parse(root["AITimeDelay"].ToString());
            //Others
           
            exc = "16";
            mGameplayConfig.F1_MILESTONE = float.Parse(root["F1_MILESTONE"].ToString());
            exc = "17";
            mGameplayConfig.F2_MILESTONE = float.Parse(root["F2_MILESTONE"].ToString());
            exc = "18";
            mGameplayConfig.F3_MILESTONE = float.Parse(root["F3_MILESTONE"].ToString());
            exc = "19";
            mGameplayConfig.F_INITIALIZATION = float.Parse(root["F_INITIALIZATION"].ToString());
            exc = "20";
            mGameplayConfig.F_REGEN = float.Parse(root["F_REGEN"].ToString());
            exc = "21";
            mGameplayConfig.FURY_REGEN_COEFFICIENT = float.Parse(root["FURY_REGEN_COEFFICIENT"].ToString());
            exc = "22";
            mGameplayConfig.ATTACK_COEFFICIENT = float.Parse((root["ATTACK_COEFFICIENT"]).ToString());
            exc = "23";
            mGameplayConfig.ATTACKED_COEFFICIENT = float.Parse((root["ATTACKED_COEFFICIENT"]).ToString());
            exc = "24";
            mGameplayConfig.LASTHIT_COEFFICIENT = float.Parse((root["LASTHIT_COEFFICIENT"]).ToString());
            exc = "25";
            mGameplayConfig.COMPLETE_WAVE_COEFFICIENT = float.Parse((root["COMPLETE_WAVE_COEFFICIENT"]).ToString());
            exc = "26";
            // The offsets are appended to the list already on mGameplayConfig, which is not
            // cleared here. Each element is parsed as an int.
            var vari = root["SkillLevelMaxOffset"] as List<object>;
            for (var i = 0; i < vari.Count; i++)
                mGameplayConfig.SkillLevelMaxOffset.Add(int.Parse(vari[i].ToString()));
            exc = "27";
            mGameplayConfig.MPTotalHeroChoices = int.Parse(root["MPTotalHeroChoices"].ToString());
            exc = "28";
            mGameplayConfig.MPHeroChoicesFirstPhase = int.Parse(root["MPHeroChoicesFirstPhase"].ToString());
            exc = "29";
            mGameplayConfig.MPFirstPhaseTime = float.Parse(root["MPFirstPhaseTime"].ToString());
            exc = "30";
            mGameplayConfig.MPHeroChoicesSecondPhase = int.Parse(root["MPHeroChoicesSecondPhase"].ToString());
            exc = "31";
            mGameplayConfig.MPSecondPhaseTime = float.Parse(root["MPSecondPhaseTime"].ToString());
            exc = "32";
            mGameplayConfig.MPReadyCooldown = float.Parse(root["MPReadyCooldown"].ToString());
            exc = "33";
            if (root.ContainsKey("PieceCameraTransition1"))
            {
                mGameplayConfig.CameraTransitionPiece1 = CGameUtility.ConvertStringToVector3(root["PieceCameraTransition1"].ToString(), ' ');
            }
            exc = "34";
            if (root.ContainsKey("PieceCameraTransition2"))
            {
                mGameplayConfig.CameraTransitionPiece2 = CGameUtility.ConvertStringToVector3(root["PieceCameraTransition2"].ToString(), ' ');
            }

            exc = "35";
            if (root.ContainsKey("MiniumLevelSkillPoint"))
            {
                mGameplayConfig.MiniumLevelSkillPoint = int.Parse(root["MiniumLevelSkillPoint"].ToString());
            }

            exc = "36";
            if (root.ContainsKey("MiniumLevelRaid"))
            {
                mGameplayConfig.MiniumLevelRaid = int.Parse(root["MiniumLevelRaid"].ToString());
            }

            exc = "37";
            if (root.ContainsKey("APBehaviourBoundary"))
            {
                mGameplayConfig.APBehaviourBoundary = (Dictionary<string, object>)root["APBehaviourBoundary"];
            }

            exc = "38";
            if (root.ContainsKey("NumberOfPartiesForAP"))
            {
                mGameplayConfig.NumOfPartiesForAP = int.Parse(root["NumberOfPartiesForAP"].ToString());
            }
            exc = "39";
            if (root.ContainsKey("NodeDifficulty"))
            {
                // The text is split on '_', and the first two parts become the x and y of a
                // Vector2. Example: "1.5_2" gives (1.5, 2). Fewer than two parts throws.
                string[] NodeDifficulty = (root["NodeDifficulty"].ToString()).Split('_');
                float FirstDifficulty = float.Parse(NodeDifficulty[0]);
                float SecondDifficulty = float.Parse(NodeDifficulty[1]);
                mGameplayConfig.NodeDifficulty = new Vector2(FirstDifficulty, SecondDifficulty);

            }
            exc = "40";
            if(root.ContainsKey("InactiveMoveIndicatorAtAccLevel"))
            {
                // Read only when the key is present; otherwise the config keeps its existing
                // value.
                int index = int.Parse(root["InactiveMoveIndicatorAtAccLevel"].ToString());
                mGameplayConfig.InactiveMoveIndicatorAtAccLevel = index;
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseGameplayData() : Parsing error with exception value = " + exc + ".");
        }
    }

    //-----------------------------
    //--Node difficulty and fate configs
    //-----------------------------
    public void LoadNodeDifficultyConfig()
    {
        // A missing NodeStatistical file is logged and leaves the difficulty config unset.
        string path = "Configs/Database/NodeStatistical";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadNodeDifficultyConfig: Could not find file " + path + ".");
            return;
        }

        ParseNodeDifficultConfig(jsonFormatContent);
    }

    public void LoadFateInfoConfig()
    {
        string path = "Configs/Database/FateInfo";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadFateInfoConfig: Could not find file " + path + ".");
            return;
        }

        ParseFateInfoConfig(jsonFormatContent);
    }

    /// <summary>
    /// The root is a JSON object. Keys containing "Pow" are summary power values, and every other
    /// key is a node whose value must be an object. All three dictionaries are recreated on each
    /// call. A duplicate derived key makes Add throw, which is rethrown with the marker.
    /// </summary>
    private  void ParseNodeDifficultConfig(string content)
    {
        string excValue = string.Empty;
        try
        {
            if (null == mNodeDifficultyConfig)
            {
                mNodeDifficultyConfig = new CNodeDifficultyConfig();
            }
            excValue = "0";
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);
            excValue = "1";
            mNodeDifficultyConfig.NodePower = new Dictionary<string, int>();
            mNodeDifficultyConfig.NodeDetailInfo = new Dictionary<string, Dictionary<string,object>> ();
            mNodeDifficultyConfig.NodeEnemyPowerDic = new Dictionary<string, string>();
              foreach (KeyValuePair<string, object> p in root)
              {
                  // Power
                  if (p.Key.Contains("Pow"))
                  {
                      // The key is split on '_', and the part before the first '.' in the second
                      // segment becomes the power key. Example: "Pow_n1.v" with value 40 stores n1
                      // mapped to 40.
                      string[] temp = p.Key.Split('_');
                      string[] children = temp[1].Split('.');
                      string key = children[0];
                      int value = int.Parse(p.Value.ToString());
                      mNodeDifficultyConfig.NodePower.Add(key, value);
                  }
                  else
                  {
                      // The node object is kept whole for detailed lookups, and its power fields
                      // are also flattened into a string.
                      Dictionary<string, object> nodeJsonFormat = (Dictionary<string, object>)p.Value;
                      mNodeDifficultyConfig.NodeDetailInfo.Add(p.Key, nodeJsonFormat);
                      string TempPowerContent = string.Empty;
                      foreach(KeyValuePair<string,object> obj in nodeJsonFormat)
                      {
                          if(obj.Key.Contains("Pow"))
                          {
                              // Each power key inside a node is cut at the first '.', then stored
                              // as key-value pairs joined by '|'. Example: {"APow.x":3,"BPow":5}
                              // gives "APow-3|BPow-5", in the node's key order.
                              string[] powStr = obj.Key.Split('.');
                              string key = powStr[0];
                              int value = int.Parse(obj.Value.ToString());
                              if(TempPowerContent.Equals(string.Empty))
                              {
                                  TempPowerContent += key + "-" + value;
                              }
                              else
                              {
                                  TempPowerContent += "|" + key + "-" + value;
                              }
                          }
                      }
                      mNodeDifficultyConfig.NodeEnemyPowerDic.Add(p.Key, TempPowerContent);
                  }

              }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseGameplayData() : Parsing error with exception value = " + excValue + ".");
        }
    }

    /// <summary>
    /// Fills three lists that stay index-aligned: row i's team A, team B and ability ids all sit at
    /// index i. The collections are created only when the config is first built, so a second parse
    /// appends to them, and FateTeamInfo.Add throws on a repeated team name.
    /// </summary>
    private void ParseFateInfoConfig(string content)
    {
        string excValue = string.Empty;
        try
        {
            if (null == mFateInfoConfig)
            {
                mFateInfoConfig = new CFateInfoConfig();
                mFateInfoConfig.FateTeamInfo = new Dictionary<string, string>();
                mFateInfoConfig.FateAbilityList = new List<List<uint>>();
                mFateInfoConfig.FateTeamAList = new List<List<string>>();
                mFateInfoConfig.FateTeamBList = new List<List<string>>();
            }
            excValue = "0";
            List<object> root = (List<object>)Json.Deserialize(content);
            // These values are declared outside the row loop, so a row that lacks a key reuses the
            // previous row's value. Keys are matched with Contains, not equality.
            string TeamName = string.Empty;
            string AvatarName = string.Empty;
            string[] str1 = null;
            string[] str2 = null;
            string[] str3 = null;
            excValue = "1";
            for (int i = 0; i < root.Count; i++)
            {
                excValue = "2";
                Dictionary<string, object> nodeJsonFormat = (Dictionary<string, object>)root[i];

                foreach (KeyValuePair<string, object> p in nodeJsonFormat)
                {
                    if (p.Key.Contains("TeamName"))
                    {
                        TeamName = p.Value.ToString();
                    }
                    if (p.Key.Contains("TeamAvatar"))
                    {
                       AvatarName = p.Value.ToString();
                    }
                    if (p.Key.Contains("FateTeamA"))
                    {
                        str1 = p.Value.ToString().Split('|');
                    }
                    if (p.Key.Contains("FateTeamB"))
                    {
                        str2 = p.Value.ToString().Split('|');
                    }
                    if (p.Key.Contains("FateAbility"))
                    {
                        str3 = p.Value.ToString().Split('|');
                    }
                }

                mFateInfoConfig.FateTeamInfo.Add(TeamName, AvatarName);
                List<string> tempA = new List<string>();
                // Empty segments are skipped, which drops the blanks that "a||b" or a trailing '|'
                // would produce. Example: "101|102|" gives two entries.
                for (int j = 0; j < str1.Length; j++)
                {
                    if (str1[j].Equals(string.Empty) || str1[j].Equals(string.Empty))
                        continue;
                    tempA.Add(str1[j]);
                }
                mFateInfoConfig.FateTeamAList.Add(tempA);
                List<string> tempB = new List<string>();
                for (int j = 0; j < str2.Length; j++)
                {
                    if (str2[j].Equals(string.Empty) || str2[j].Equals(string.Empty))
                        continue;
                    tempB.Add(str2[j]);
                }
                mFateInfoConfig.FateTeamBList.Add(tempB);
                List<uint> tempC = new List<uint>();
                for (int j = 0; j < str3.Length; j++)
                {
                    if (str3[j].Equals(string.Empty) || str3[j].Equals(string.Empty))
                        continue;
                    // Ability ids are parsed as uint, so negative or non-numeric text throws and
                    // is rethrown with the marker.
                    uint id = uint.Parse(str3[j]);
                    tempC.Add(id);
                }
                mFateInfoConfig.FateAbilityList.Add(tempC);
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseFateInfoData() : Parsing error with exception value = " + excValue + ".");
        }
    }

    //--------------------
    //-- Logic Nodes
    //--------------------
    public  void LoadLogicNode(string nodeID)
    {
        // The node file path is built from the id, and each call logs that path. Parsing branches
        // on whichever match info is set, so the matching Load*MatchInfo call must come first.
        string path = "Configs/Nodes/" + nodeID;
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        Debug.Log(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadLogicNode(): Could not find file " + path + ".");
            return;
        }

        ParseLogicNode(jsonFormatContent, nodeID);
    }
    /// <summary>
    /// Loads a node file straight into the crusade config, whatever match info is currently set.
    /// </summary>
    public void LoadFakeLogicNode(string nodeID)
    {
        string path = "Configs/Nodes/" + nodeID;
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        Debug.Log(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadLogicNode(): Could not find file " + path + ".");
            return;
        }

        ParseFakeLogicNode(jsonFormatContent, nodeID);
    }
    /// <summary>
    /// Always installs a fresh CCrusadeMatchInfo with no match id or seed, and does not clear the
    /// other match-info fields. The crusade node config is then parsed the same way as in
    /// ParseLogicNode's crusade branch.
    /// </summary>
    private void ParseFakeLogicNode(string content, string nodeID)
    {
        string exc = string.Empty;
        try
        {
            exc = "node";
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);

            mCrusadeMatchInfo = new CCrusadeMatchInfo();
            if (null != mCrusadeMatchInfo)
            {
                mCrusadeNodeConfig = new CCrusadeNodeConfig();
                // The MyTeam and NPCTeam sections are both required; a missing one throws and is
                // rethrown with the "node" marker.
                Dictionary<string, object> mySection = (Dictionary<string, object>)root["MyTeam"];
                Dictionary<string, object> enemySection = (Dictionary<string, object>)root["NPCTeam"];
                exc = "m1";
                if (mySection.ContainsKey("StartingPoint"))
                {
                    mCrusadeNodeConfig.StartingPoint = int.Parse(mySection["StartingPoint"].ToString());
                }

                exc = "m2";
                if (mySection.ContainsKey("Positions"))
                {
                    mCrusadeNodeConfig.MyTeamPositions = CGameUtility.ConvertStringToArrayVector3(mySection["Positions"].ToString(), '|', ' ');
                }

                exc = "m3";
                if (enemySection.ContainsKey("ExtraLevel"))
                {
                    mCrusadeNodeConfig.ExtraLevel = int.Parse(enemySection["ExtraLevel"].ToString());
                }

                exc = "m4";
                if (enemySection.ContainsKey("Characters"))
                {
                    List<object> list = (List<object>)enemySection["Characters"];
                    // The enemy array is sized from the Characters list, so every entry is filled
                    // in order.
                    mCrusadeNodeConfig.Enemies = new CNodeCharacterInfo[list.Count];
                    for (int i = 0; i < list.Count; i++)
                    {
                        mCrusadeNodeConfig.Enemies[i] = new CNodeCharacterInfo((Dictionary<string, object>)list[i]);
                    }
                }

                exc = "m5";
                if (enemySection.ContainsKey("Ancient"))
                {
                    mCrusadeNodeConfig.Ancient = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Ancient"]);
                }

                exc = "m6";
                if (enemySection.ContainsKey("Rune"))
                {
                    mCrusadeNodeConfig.Rune = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Rune"]);
                }

                exc = "m7";
                if (enemySection.ContainsKey("Sentry"))
                {
                    mCrusadeNodeConfig.Sentry = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Sentry"]);
                }

                exc = "m8";
                if (enemySection.ContainsKey("Tower"))
                {
                    mCrusadeNodeConfig.Tower = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Tower"]);
                }
            }

        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseNode(" + nodeID + "): Parsing error with exception value = " + exc + ".");
        }
    }
    /// <summary>
    /// Branch priority is multi, then arena, then assault or guild war, then crusade, then
    /// campaign. When no match info is set, the node is parsed as a hook node. Only the config for
    /// the chosen branch is rebuilt.
    /// </summary>
    private  void ParseLogicNode(string content, string nodeID)
    {
        string exc = string.Empty;
        try
        {
            exc = "node";
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);
            if (null != mMultiMatchInfo)
            {
                mMultiNodeConfig = new CArenaNodeConfig();
                exc = "pvp1";
                // The file value is multiplied by 1000, so 90 becomes 90000.
                mMultiNodeConfig.LimitedTime = int.Parse(root["LimitedTime"].ToString()) * 1000;
                exc = "pvp2";
                mMultiNodeConfig.MoveDistance = int.Parse(root["MoveDistance"].ToString());
                exc = "pvp3";
                mMultiNodeConfig.ListPosTeamAttack = new List<Vector3>();
                // The positions are '|'-separated entries, each converted to a Vector3 using a
                // space separator.
                mMultiNodeConfig.ListPosTeamAttack.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosTeamA"].ToString(), '|', ' '));
                exc = "pvp4";
                mMultiNodeConfig.ListPosTeamDefense = new List<Vector3>();
                mMultiNodeConfig.ListPosTeamDefense.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosTeamB"].ToString(), '|', ' '));
            }
            else if (null != mArenaMatchInfo)
            {
                mArenaNodeConfig = new CArenaNodeConfig();
                exc = "a1";
                mArenaNodeConfig.LimitedTime = int.Parse(root["LimitedTime"].ToString()) * 1000;
                exc = "a2";
                mArenaNodeConfig.MoveDistance = int.Parse(root["MoveDistance"].ToString());
                exc = "a3";
                mArenaNodeConfig.ListPosTeamAttack = new List<Vector3>();
                mArenaNodeConfig.ListPosTeamAttack.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosTeamA"].ToString(), '|', ' '));
                exc = "a4";
                mArenaNodeConfig.ListPosTeamDefense = new List<Vector3>();
                mArenaNodeConfig.ListPosTeamDefense.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosTeamB"].ToString(), '|', ' '));
            }
            else if (null != mAssaultMatchInfo || null != mGuildWarMatchInfo)
            {
                mAssaultNodeConfig = new CAssaultNodeConfig();
                exc = "a1";
                mAssaultNodeConfig.ListPosAttacker = new List<Vector3>();
                mAssaultNodeConfig.ListPosAttacker.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosAttacker"].ToString(), '|', ' '));
                exc = "a2";
                mAssaultNodeConfig.ListPosDefender = new List<Vector3>();
                mAssaultNodeConfig.ListPosDefender.AddRange(CGameUtility.ConvertStringToArrayVector3(root["ListPosDefender"].ToString(), '|', ' '));
                exc = "a3";
                mAssaultNodeConfig.ListPosAssistant = new Dictionary<string, Vector3>();
                // Entries take the form name:vector, joined by '|'. A repeated name overwrites the
                // earlier one. An entry without ':' throws on pieceSep[1].
                string[] AssistantPos = root["ListPosAssistant"].ToString().Split('|');
                for (int i = 0; i < AssistantPos.Length; i++)
                {
                    string[] pieceSep = AssistantPos[i].Split(':');
                    mAssaultNodeConfig.ListPosAssistant[pieceSep[0]] = CGameUtility.ConvertStringToVector3(pieceSep[1], ' ');
                }
                exc = "a4";
                mAssaultNodeConfig.PosTower = CGameUtility.ConvertStringToVector3(root["PosTower"].ToString(), ' ');
                exc = "a5";
                mAssaultNodeConfig.PosCannon = CGameUtility.ConvertStringToVector3(root["PosCannon"].ToString(), ' ');
            }
            else if (null != mCrusadeMatchInfo)
            {
                mCrusadeNodeConfig = new CCrusadeNodeConfig();
                Dictionary<string, object> mySection = (Dictionary<string, object>)root["MyTeam"];
                Dictionary<string, object> enemySection = (Dictionary<string, object>)root["NPCTeam"];
                exc = "m1";
                if (mySection.ContainsKey("StartingPoint"))
                {
                    mCrusadeNodeConfig.StartingPoint = int.Parse(mySection["StartingPoint"].ToString());
                }
                
                exc = "m2";
                if (mySection.ContainsKey("Positions"))
                {
                    mCrusadeNodeConfig.MyTeamPositions = CGameUtility.ConvertStringToArrayVector3(mySection["Positions"].ToString(), '|', ' ');
                }
                
                exc = "m3";
                if (enemySection.ContainsKey("ExtraLevel"))
                {
                    mCrusadeNodeConfig.ExtraLevel = int.Parse(enemySection["ExtraLevel"].ToString());
                }
                
                exc = "m4";
                if (enemySection.ContainsKey("Characters"))
                {
                    List<object> list = (List<object>)enemySection["Characters"];
                    mCrusadeNodeConfig.Enemies = new CNodeCharacterInfo[list.Count];
                    for (int i = 0; i < list.Count; i++)
                    {
                        mCrusadeNodeConfig.Enemies[i] = new CNodeCharacterInfo((Dictionary<string, object>)list[i]);
                    }
                }
                
                exc = "m5";
                if (enemySection.ContainsKey("Ancient"))
                {
                    mCrusadeNodeConfig.Ancient = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Ancient"]);
                }
                
                exc = "m6";
                if (enemySection.ContainsKey("Rune"))
                {
                    mCrusadeNodeConfig.Rune = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Rune"]);
                }
                
                exc = "m7";
                if (enemySection.ContainsKey("Sentry"))
                {
                    mCrusadeNodeConfig.Sentry = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Sentry"]);
                }
                
                exc = "m8";
                if (enemySection.ContainsKey("Tower"))
                {
                    mCrusadeNodeConfig.Tower = new CNodeCharacterInfo((Dictionary<string, object>)enemySection["Tower"]);
                }
            }
            else if (null != mCampaignMatchInfo)
            {
                mCampaignNodeConfig = new CCampaignNodeConfig();
                exc = "c1";
                List<object> piecesJson = (List<object>)root["Pieces"];
                // The array is sized by piece count, but each piece is stored at its own Index.
                // Index values must therefore be unique and within 0..Count-1; otherwise the store
                // throws, or a slot is overwritten and another slot stays null.
                mCampaignNodeConfig.Pieces = new CCampaignNodeConfig.PieceInfo[piecesJson.Count];
                List<object> units;
                Dictionary<string, object> pieceJson;
                CCampaignNodeConfig.PieceInfo newPieceInfo;
                for (int i = 0; i < piecesJson.Count; i++)
                {
                    newPieceInfo = new CCampaignNodeConfig.PieceInfo();

                    pieceJson = (Dictionary<string, object>)piecesJson[i];
                    exc = "c1a";
                    newPieceInfo.Index = int.Parse(pieceJson["Index"].ToString());
                    exc = "c1b";
                	mCampaignNodeConfig.Pieces[newPieceInfo.Index] = newPieceInfo;
                    exc = "c1d";
                    if (pieceJson.ContainsKey("StartingPoint"))
                    {
                        // Parsed as a float and then truncated, so "2.7" becomes 2.
                        newPieceInfo.StartingPoint = (int)(float.Parse(pieceJson["StartingPoint"].ToString()));
                    }
                    exc = "c1e";
                    if (pieceJson.ContainsKey("RecallPoint"))
                    {
                		newPieceInfo.RecallPoint = CGameUtility.ConvertStringToVector3(pieceJson["RecallPoint"].ToString(), ' ');
                    }
                    exc = "c1f";
                    if (pieceJson.ContainsKey("RecallSpacing"))
                    {
                        newPieceInfo.RecallSpacing = float.Parse(pieceJson["RecallSpacing"].ToString());
                    }
                    
                    exc = "c1g";
                    if (pieceJson.ContainsKey("Heroes"))
                    {
                		units = (List<object>)pieceJson["Heroes"];

                        if (pieceJson.ContainsKey("Pets"))
                        {
                            // Pets are appended to the deserialized Heroes list itself, so units
                            // holds heroes followed by pets.
                            units.AddRange((List<object>)pieceJson["Pets"]);
                        }
                        if (null == newPieceInfo.Heroes)
                        {
                            newPieceInfo.Heroes = new CNodeCharacterInfo[units.Count];
                        }
                        
                        // Only the first min(selected heroes, units) slots are filled; the rest of
                        // the array stays null. Example: three heroes and two pets in the file
                        // give five slots, and with two selected heroes only slots 0 and 1 are
                        // filled.
                        int count = mCampaignMatchInfo.SelectedHeroes.Count > units.Count ? units.Count : mCampaignMatchInfo.SelectedHeroes.Count;
                        for (int u = 0; u < count; u++)
                        {
                            exc = "c1g_" + u;
                            newPieceInfo.Heroes[u] = new CNodeCharacterInfo((Dictionary<string, object>)units[u]);
                        }
                    }

                    exc = "c1h";
                    
                    if (pieceJson.ContainsKey("Pets"))
                    {
                        units = (List<object>)pieceJson["Pets"];
                        if (null == newPieceInfo.Pets)
                        {
                            newPieceInfo.Pets = new CNodeCharacterInfo[units.Count];
                        }
                        // The same cap applies using the selected pet count. Without a Pets key,
                        // Pets becomes an empty array rather than null.
                        int count = mCampaignMatchInfo.SelectedPets.Count > units.Count ? units.Count : mCampaignMatchInfo.SelectedPets.Count;
                        for (int p = 0; p < count; p++)
                        {
                            exc = "c1h_" + p;
                            newPieceInfo.Pets[p] = new CNodeCharacterInfo((Dictionary<string, object>)units[p]);
                        }
                    }
                    else
                    {
                        newPieceInfo.Pets = new CNodeCharacterInfo[0];
                    }

                    exc = "c1i";
                    if (pieceJson.ContainsKey("Guests"))
                    {
                        units = (List<object>)pieceJson["Guests"];
                        if (null == newPieceInfo.Allies)
                        {
                            newPieceInfo.Allies = new CNodeCharacterInfo[units.Count];
                        }
                        for (int g = 0; g < units.Count; g++)
                        {
                            exc = "c1i_" + g;
                            newPieceInfo.Allies[g] = new CNodeCharacterInfo((Dictionary<string, object>)units[g]);
                        }
                    }
                    else
                    {
                        // A piece without Guests still gets an empty Allies array. A piece without
                        // Enemies leaves Enemies as it was.
                        newPieceInfo.Allies = new CNodeCharacterInfo[0];
                    }

                    exc = "c1j";
                    if (pieceJson.ContainsKey("Enemies"))
                    {
                        units = (List<object>)pieceJson["Enemies"];
                        if (null == newPieceInfo.Enemies)
                        {
                            newPieceInfo.Enemies = new CNodeCharacterInfo[units.Count];
                        }
                        for (int e = 0; e < units.Count; e++)
                        {
                            exc = "c1j_" + e;
                            newPieceInfo.Enemies[e] = new CNodeCharacterInfo((Dictionary<string, object>)units[e]);
                        }
                    }
                }
            }
            else
            {
                // Hook nodes require MoveAtStarting, MyTeam and EnemyTeam. Both teams are copied
                // in file order.
                mHookNodeConfig = new CHookNodeConfig();
                mHookNodeConfig.MoveAtStarting = float.Parse(root["MoveAtStarting"].ToString());

                List<object> units = (List<object>)root["MyTeam"];
                int len = units.Count;
                mHookNodeConfig.MyCharacters = new CNodeCharacterInfo[len];
                for (int i = 0; i < len; i++)
                {
                    mHookNodeConfig.MyCharacters[i] = new CNodeCharacterInfo((Dictionary<string, object>)units[i]);
                }

                units = (List<object>)root["EnemyTeam"];
                len = units.Count;
                mHookNodeConfig.EnemyCharacters = new CNodeCharacterInfo[len];
                for (int i = 0; i < len; i++)
                {
                    mHookNodeConfig.EnemyCharacters[i] = new CNodeCharacterInfo((Dictionary<string, object>)units[i]);
                }
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseNode(" + nodeID + "): Parsing error with exception value = " + exc + ".");
        }
    }

    //------------------
    //--Character data
    //------------------
    private  List<CCharacterData> mListCharacterData = null;
    /// <summary>
    /// Caches avatar ids by character and by item, so repeated UI lookups skip the data scans.
    /// </summary>
    private Dictionary<string, string> mDBAvatarLookup = null;
    private Dictionary<string, string> mDBAvatarItemLookup = null;
    /// <summary>
    /// Searches the character cache linearly. A hit returns Clone() by default, so the caller can
    /// change the result without touching the cache; isClone false returns the shared instance. On
    /// a miss, LoadCharacter parses the file and appends it, and the lookup repeats. The result is
    /// null when the file is missing, and a parse error throws.
    /// </summary>
    public  CCharacterData GetCharacterData(string characterID, bool isClone = true)
    {
        if (null == mListCharacterData)
        {
            mListCharacterData = new List<CCharacterData>();
        }

        for (int i = 0; i < mListCharacterData.Count; i++)
        {
            if (mListCharacterData[i].GetID() == characterID)
            {
                if (isClone)
                {
                    return mListCharacterData[i].Clone();
                }
                return mListCharacterData[i];
            }
        }

        if (LoadCharacter(characterID))
        {
            return GetCharacterData(characterID);
        }
        return null;
    }
    /// <summary>
    /// Memoizes the avatar id per character using the uncloned data. A missing character is not
    /// memoized, so each later call tries the file again.
    /// </summary>
    public string QuickLookupAvatar(string characterID)
    {
        if (null == mDBAvatarLookup)
        {
            mDBAvatarLookup = new Dictionary<string, string>();
        }
        if (mDBAvatarLookup.ContainsKey(characterID))
        {
            return mDBAvatarLookup[characterID];
        }
        CCharacterData data = GetCharacterData(characterID,false);
        if (null == data)
        {
            return null;
        }
        string avt = data.GetAvatarID();
        mDBAvatarLookup[characterID] = avt;
        return avt;
    }
    /// <summary>
    /// Same memoization for items, resolved through GetItemInfo. An unknown item returns null and
    /// is not cached.
    /// </summary>
    public string QuickLookupItemAvatar(string item)
    {
        if (null == mDBAvatarItemLookup)
        {
            mDBAvatarItemLookup = new Dictionary<string, string>();
        }
        if (mDBAvatarItemLookup.ContainsKey(item))
        {
            return mDBAvatarItemLookup[item];
        }
        JItemInfo data = GetItemInfo(item);
        if (null == data)
        {
            return null;
        }
        string avt = data.AvatarID;
        mDBAvatarItemLookup[item] = avt;
        return avt;
    }
    /// <summary>
    /// Warms the cache without cloning and does nothing if the id is already present. Use it before
    /// gameplay so the first GetCharacterData call skips the file read.
    /// </summary>
    public  void CacheCharacterData(string characterID)
    {
        if (null == mListCharacterData)
        {
            mListCharacterData = new List<CCharacterData>();
        }

        for (int i = 0; i < mListCharacterData.Count; i++)
        {
            if (mListCharacterData[i].GetID() == characterID)
            {
                return;
            }
        }
        LoadCharacter(characterID);
    }
    /// <summary>
    /// Reads Configs/Characters/&lt;id&gt; and appends it to the cache without checking for an
    /// entry with the same id. ParseCharacter throws on bad data, so true means a parsed record was
    /// added.
    /// </summary>
    public  bool LoadCharacter(string characterID)
    {
        string path = "Configs/Characters/" + characterID;
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadCharacter(): Could not find file " + path + ".");
            return false;
        }

        ParseCharacter(jsonFormatContent, characterID);
        return true;
    }

    /// <summary>
    /// Every stat key is optional and is set only when present. The exc marker is updated only for
    /// the bonus sections, so a failure in an earlier field is reported with an empty marker.
    /// </summary>
    private  void ParseCharacter(string content, string characterID)
    {
        string exc = string.Empty;
        try
        {
            CCharacterData tempCharData = new CCharacterData();
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);
            Dictionary<string, object> jsonCharSection = (Dictionary<string, object>)root["Character"];

            tempCharData.SetID(characterID);

            if (jsonCharSection.ContainsKey("Name")) tempCharData.SetName(jsonCharSection["Name"].ToString());
            if (jsonCharSection.ContainsKey("AvatarID")) tempCharData.SetAvatarID(jsonCharSection["AvatarID"].ToString());
            if (jsonCharSection.ContainsKey("Model")) tempCharData.SetModel(jsonCharSection["Model"].ToString());

            // Enum.Parse is called with ignoreCase true, so "fire" and "Fire" both parse. Unknown
            // names throw.
            if (jsonCharSection.ContainsKey("Elemental"))
                tempCharData.SetElemental((EElemental)(int)Enum.Parse(typeof(EElemental), jsonCharSection["Elemental"].ToString(), true));
            if (jsonCharSection.ContainsKey("CharacterType"))
                tempCharData.SetCharacterType((ECharacterType)(byte)Enum.Parse(typeof(ECharacterType), jsonCharSection["CharacterType"].ToString(), true));
            if (jsonCharSection.ContainsKey("CharacterAttackType"))
                tempCharData.SetCharacterAttackType((ECharacterAttackType)(byte)Enum.Parse(typeof(ECharacterAttackType), jsonCharSection["CharacterAttackType"].ToString(), true));

            if (jsonCharSection.ContainsKey("FSM")) tempCharData.SetFSM(jsonCharSection["FSM"].ToString());
            if (jsonCharSection.ContainsKey("BehaviourTree")) tempCharData.SetBehaviourTree(jsonCharSection["BehaviourTree"].ToString());

            if (jsonCharSection.ContainsKey("SkillID"))
            {
                // SkillID is a comma-separated list of unsigned ids. Example: "101,102" gives
                // [101, 102], and surrounding spaces are tolerated by uint.Parse.
                string[] splitString = jsonCharSection["SkillID"].ToString().Split(',');
                List<uint> listIDs = new List<uint>();
                for (int i = 0; i < splitString.Length; i++)
                {
                    listIDs.Add(uint.Parse(splitString[i].ToString()));
                }
                tempCharData.SetSkillID(listIDs);
            }

            if (jsonCharSection.ContainsKey("BodyRadius")) tempCharData.SetBodyRadius(float.Parse(jsonCharSection["BodyRadius"].ToString()));

            if (jsonCharSection.ContainsKey("Sight")) tempCharData.SetSight(float.Parse(jsonCharSection["Sight"].ToString()));

            if (jsonCharSection.ContainsKey("HP")) tempCharData.SetHP(float.Parse(jsonCharSection["HP"].ToString()));
            if (jsonCharSection.ContainsKey("HPRegen")) tempCharData.SetHPRegen(float.Parse(jsonCharSection["HPRegen"].ToString()));
            if (jsonCharSection.ContainsKey("HPRegenOnNewPiece")) tempCharData.SetHPRegenOnNewPiece(float.Parse(jsonCharSection["HPRegenOnNewPiece"].ToString()));
            if (jsonCharSection.ContainsKey("FuryMax")) tempCharData.SetFury(float.Parse(jsonCharSection["FuryMax"].ToString()));
            if (jsonCharSection.ContainsKey("FuryRegen")) tempCharData.SetFuryRegen(float.Parse(jsonCharSection["FuryRegen"].ToString()));
            if (jsonCharSection.ContainsKey("FuryRegenOnNewPiece")) tempCharData.SetFuryRegenOnNewPiece(float.Parse(jsonCharSection["FuryRegenOnNewPiece"].ToString()));
            if (jsonCharSection.ContainsKey("FuryChargeForEveryAttack")) tempCharData.SetFuryChargeForEveryAttack(float.Parse(jsonCharSection["FuryChargeForEveryAttack"].ToString()));
            if (jsonCharSection.ContainsKey("FuryChargeForEveryPercentHPLost")) tempCharData.SetFuryChargeForEveryPercentHPLost(float.Parse(jsonCharSection["FuryChargeForEveryPercentHPLost"].ToString()));
            if (jsonCharSection.ContainsKey("FuryChargeForEveryLastHit")) tempCharData.SetFuryChargeForEveryLastHit(float.Parse(jsonCharSection["FuryChargeForEveryLastHit"].ToString()));
            if (jsonCharSection.ContainsKey("AttackRange")) tempCharData.SetAttackRange(float.Parse(jsonCharSection["AttackRange"].ToString()));
            if (jsonCharSection.ContainsKey("BaseAttackTime")) tempCharData.SetBaseAttackTime(float.Parse(jsonCharSection["BaseAttackTime"].ToString()));
            // The file value is multiplied by 1000 before it is stored, so 0.25 becomes 250.
            if (jsonCharSection.ContainsKey("DelayAttackTime")) tempCharData.SetDelayAttackTime(1000f*float.Parse(jsonCharSection["DelayAttackTime"].ToString()));
            if (jsonCharSection.ContainsKey("HealingPower")) tempCharData.SetHealingPower(float.Parse(jsonCharSection["HealingPower"].ToString()));
            // ushort fields reject negative values and values above 65535. The exception is
            // rethrown with the marker.
            if (jsonCharSection.ContainsKey("AOERange")) tempCharData.SetAoeRange(ushort.Parse(jsonCharSection["AOERange"].ToString()));
            // Only the exact text "1" counts as true; "true" or "2" is stored as false.
            if (jsonCharSection.ContainsKey("IsNormalHitAOE")) tempCharData.SetIsNormalHitAOE(jsonCharSection["IsNormalHitAOE"].ToString()=="1");
            if (jsonCharSection.ContainsKey("AttackSpeedMax")) tempCharData.SetAttackSpeedMax(float.Parse(jsonCharSection["AttackSpeedMax"].ToString()));
            if (jsonCharSection.ContainsKey("AttackSpeedMin")) tempCharData.SetAttackSpeedMin(float.Parse(jsonCharSection["AttackSpeedMin"].ToString()));
            if (jsonCharSection.ContainsKey("AttackSpeed")) tempCharData.SetAttackSpeed(float.Parse(jsonCharSection["AttackSpeed"].ToString()));
            if (jsonCharSection.ContainsKey("MovementSpeedMax")) tempCharData.SetMovementSpeedMax(float.Parse(jsonCharSection["MovementSpeedMax"].ToString()));
            if (jsonCharSection.ContainsKey("MovementSpeedMin")) tempCharData.SetMovementSpeedMin(float.Parse(jsonCharSection["MovementSpeedMin"].ToString()));
            if (jsonCharSection.ContainsKey("MovementSpeed")) tempCharData.SetMovementSpeed(float.Parse(jsonCharSection["MovementSpeed"].ToString()));
            if (jsonCharSection.ContainsKey("MovementPowerMax")) tempCharData.SetMovementPowerMax(float.Parse(jsonCharSection["MovementPowerMax"].ToString()));
            if (jsonCharSection.ContainsKey("MovementPowerMin")) tempCharData.SetMovementPowerMin(float.Parse(jsonCharSection["MovementPowerMin"].ToString()));
            if (jsonCharSection.ContainsKey("MovementPower")) tempCharData.SetMovementPower(float.Parse(jsonCharSection["MovementPower"].ToString()));
            if (jsonCharSection.ContainsKey("LifeStealPower")) tempCharData.SetLifeStealPower(float.Parse(jsonCharSection["LifeStealPower"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_Accuracy")) tempCharData.SetChanceAccuracy(float.Parse(jsonCharSection["Chance_Accuracy"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_Evasion")) tempCharData.SetChanceEvasion(float.Parse(jsonCharSection["Chance_Evasion"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_Critical")) tempCharData.SetChanceCritical(float.Parse(jsonCharSection["Chance_Critical"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_LifeSteal")) tempCharData.SetChanceLifeSteal(float.Parse(jsonCharSection["Chance_LifeSteal"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_PierceRes")) tempCharData.SetChancePierceResistance(float.Parse(jsonCharSection["Chance_PierceRes"].ToString()));
            if (jsonCharSection.ContainsKey("Chance_PierceShield")) tempCharData.SetChancePierceShield(float.Parse(jsonCharSection["Chance_PierceShield"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Physical")) tempCharData.SetSkillPower(EElemental.Physical, float.Parse(jsonCharSection["SkillPower_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Fire")) tempCharData.SetSkillPower(EElemental.Fire, float.Parse(jsonCharSection["SkillPower_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Ice")) tempCharData.SetSkillPower(EElemental.Ice, float.Parse(jsonCharSection["SkillPower_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Lightning")) tempCharData.SetSkillPower(EElemental.Lightning, float.Parse(jsonCharSection["SkillPower_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Poison")) tempCharData.SetSkillPower(EElemental.Poison, float.Parse(jsonCharSection["SkillPower_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Darkness")) tempCharData.SetSkillPower(EElemental.Darkness, float.Parse(jsonCharSection["SkillPower_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Arcane")) tempCharData.SetSkillPower(EElemental.Arcane, float.Parse(jsonCharSection["SkillPower_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("SkillPower_Light")) tempCharData.SetSkillPower(EElemental.Light, float.Parse(jsonCharSection["SkillPower_Light"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Physical")) tempCharData.SetDamage(EElemental.Physical, ushort.Parse(jsonCharSection["Damage_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Fire")) tempCharData.SetDamage(EElemental.Fire, ushort.Parse(jsonCharSection["Damage_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Ice")) tempCharData.SetDamage(EElemental.Ice, ushort.Parse(jsonCharSection["Damage_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Lightning")) tempCharData.SetDamage(EElemental.Lightning, ushort.Parse(jsonCharSection["Damage_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Poison")) tempCharData.SetDamage(EElemental.Poison, ushort.Parse(jsonCharSection["Damage_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Darkness")) tempCharData.SetDamage(EElemental.Darkness, ushort.Parse(jsonCharSection["Damage_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Arcane")) tempCharData.SetDamage(EElemental.Arcane, ushort.Parse(jsonCharSection["Damage_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("Damage_Light")) tempCharData.SetDamage(EElemental.Light, ushort.Parse(jsonCharSection["Damage_Light"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Physical")) tempCharData.SetDamagePower(EElemental.Physical, float.Parse(jsonCharSection["DamagePower_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Fire")) tempCharData.SetDamagePower(EElemental.Fire, float.Parse(jsonCharSection["DamagePower_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Ice")) tempCharData.SetDamagePower(EElemental.Ice, float.Parse(jsonCharSection["DamagePower_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Lightning")) tempCharData.SetDamagePower(EElemental.Lightning, float.Parse(jsonCharSection["DamagePower_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Poison")) tempCharData.SetDamagePower(EElemental.Poison, float.Parse(jsonCharSection["DamagePower_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Darkness")) tempCharData.SetDamagePower(EElemental.Darkness, float.Parse(jsonCharSection["DamagePower_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Arcane")) tempCharData.SetDamagePower(EElemental.Arcane, float.Parse(jsonCharSection["DamagePower_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("DamagePower_Light")) tempCharData.SetDamagePower(EElemental.Light, float.Parse(jsonCharSection["DamagePower_Light"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Physical")) tempCharData.SetCriticalPower(EElemental.Physical, float.Parse(jsonCharSection["DamageCriticalPower_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Fire")) tempCharData.SetCriticalPower(EElemental.Fire, float.Parse(jsonCharSection["DamageCriticalPower_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Ice")) tempCharData.SetCriticalPower(EElemental.Ice, float.Parse(jsonCharSection["DamageCriticalPower_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Lightning")) tempCharData.SetCriticalPower(EElemental.Lightning, float.Parse(jsonCharSection["DamageCriticalPower_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Poison")) tempCharData.SetCriticalPower(EElemental.Poison, float.Parse(jsonCharSection["DamageCriticalPower_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Darkness")) tempCharData.SetCriticalPower(EElemental.Darkness, float.Parse(jsonCharSection["DamageCriticalPower_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Arcane")) tempCharData.SetCriticalPower(EElemental.Arcane, float.Parse(jsonCharSection["DamageCriticalPower_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("DamageCriticalPower_Light")) tempCharData.SetCriticalPower(EElemental.Light, float.Parse(jsonCharSection["DamageCriticalPower_Light"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Physical")) tempCharData.SetResistance(EElemental.Physical, float.Parse(jsonCharSection["Resistance_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Fire")) tempCharData.SetResistance(EElemental.Fire, float.Parse(jsonCharSection["Resistance_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Ice")) tempCharData.SetResistance(EElemental.Ice, float.Parse(jsonCharSection["Resistance_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Lightning")) tempCharData.SetResistance(EElemental.Lightning, float.Parse(jsonCharSection["Resistance_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Poison")) tempCharData.SetResistance(EElemental.Poison, float.Parse(jsonCharSection["Resistance_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Darkness")) tempCharData.SetResistance(EElemental.Darkness, float.Parse(jsonCharSection["Resistance_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Arcane")) tempCharData.SetResistance(EElemental.Arcane, float.Parse(jsonCharSection["Resistance_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("Resistance_Light")) tempCharData.SetResistance(EElemental.Light, float.Parse(jsonCharSection["Resistance_Light"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Physical")) tempCharData.SetCounterResistance(EElemental.Physical, float.Parse(jsonCharSection["CounterResistance_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Fire")) tempCharData.SetCounterResistance(EElemental.Fire, float.Parse(jsonCharSection["CounterResistance_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Ice")) tempCharData.SetCounterResistance(EElemental.Ice, float.Parse(jsonCharSection["CounterResistance_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Lightning")) tempCharData.SetCounterResistance(EElemental.Lightning, float.Parse(jsonCharSection["CounterResistance_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Poison")) tempCharData.SetCounterResistance(EElemental.Poison, float.Parse(jsonCharSection["CounterResistance_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Darkness")) tempCharData.SetCounterResistance(EElemental.Darkness, float.Parse(jsonCharSection["CounterResistance_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Arcane")) tempCharData.SetCounterResistance(EElemental.Arcane, float.Parse(jsonCharSection["CounterResistance_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("CounterResistance_Light")) tempCharData.SetCounterResistance(EElemental.Light, float.Parse(jsonCharSection["CounterResistance_Light"].ToString()));
            if (jsonCharSection.ContainsKey("Defence")) tempCharData.SetDefence(float.Parse(jsonCharSection["Defence"].ToString()));
            if (jsonCharSection.ContainsKey("ResistancePower")) tempCharData.SetResistancePower(float.Parse(jsonCharSection["ResistancePower"].ToString()));
            if (jsonCharSection.ContainsKey("ResistanceFactor")) tempCharData.SetResistanceFactor(float.Parse(jsonCharSection["ResistanceFactor"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Physical")) tempCharData.SetShield(EElemental.Physical, ushort.Parse(jsonCharSection["Shield_Physical"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Fire")) tempCharData.SetShield(EElemental.Fire, ushort.Parse(jsonCharSection["Shield_Fire"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Ice")) tempCharData.SetShield(EElemental.Ice, ushort.Parse(jsonCharSection["Shield_Ice"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Lightning")) tempCharData.SetShield(EElemental.Lightning, ushort.Parse(jsonCharSection["Shield_Lightning"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Poison")) tempCharData.SetShield(EElemental.Poison, ushort.Parse(jsonCharSection["Shield_Poison"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Darkness")) tempCharData.SetShield(EElemental.Darkness, ushort.Parse(jsonCharSection["Shield_Darkness"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Arcane")) tempCharData.SetShield(EElemental.Arcane, ushort.Parse(jsonCharSection["Shield_Arcane"].ToString()));
            if (jsonCharSection.ContainsKey("Shield_Light")) tempCharData.SetShield(EElemental.Light, ushort.Parse(jsonCharSection["Shield_Light"].ToString()));

            exc = "level_bonus";
            if (jsonCharSection.ContainsKey("LevelBonus"))
            {
                List<object> list = (List<object>)jsonCharSection["LevelBonus"];
                for (int i = 0; i < list.Count; i++)
                {
                    // Each bonus entry must be a JSON object, and the entries are added in file
                    // order.
                    tempCharData.AddLevelBonusData((Dictionary<string, object>)list[i]);
                }
            }

            exc = "quality_bonus";
            if (jsonCharSection.ContainsKey("QualityBonus"))
            {
                List<object> list = (List<object>)jsonCharSection["QualityBonus"];
                for (int i = 0; i < list.Count; i++)
                {
                    tempCharData.AddQualityBonusData((Dictionary<string, object>)list[i]);
                }
            }


            if (jsonCharSection.ContainsKey("CharacterRole")) tempCharData.SetCharacterRole(jsonCharSection["CharacterRole"].ToString());

            if (null == mListCharacterData)
            {
                mListCharacterData = new List<CCharacterData>();
            }
            // The record is appended only after every field has parsed, so a failed parse leaves
            // the cache unchanged.
            mListCharacterData.Add(tempCharData);
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseCharacter(" + characterID + "): Parsing error with exception value = " + exc + ".");
        }
    }
    //------------------
    //--Character Animation state
    //------------------   
    private  Dictionary<string, List<CAnimStateConfig>> mDicCharAnimStateConfig = null;
    /// <summary>
    /// The clip lengths come from one flat JSON object that maps a clip name to a number.
    /// </summary>
    private  Dictionary<string, object> mCharacterAnimationLength = null;

    /// <summary>
    /// A missing file is logged, but execution still reaches the deserialize call with the null
    /// content.
    /// </summary>
    private  void LoadCharacterAnimationInfo()
    {
        string path = "Configs/Gameplay/animation_length";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadCharacterAnimationInfo(): Could not find file " + path + ".");
        }
        mCharacterAnimationLength = Json.Deserialize(jsonFormatContent) as Dictionary<string, object>;
    }

    /// <summary>
    /// Returns the configured length for the clip, or 1 when the clip is not listed.
    /// </summary>
    public  float GetCharacterAnimationLength(string clipName)
    {
        if (null == mCharacterAnimationLength)
        {
            LoadCharacterAnimationInfo();
        }

        if (mCharacterAnimationLength.ContainsKey(clipName))
        {
            return float.Parse(mCharacterAnimationLength[clipName].ToString());
        }
        return 1f;
    }
    /// <summary>
    /// Caches parsed animation-event lists by character. A missing file returns null and caches
    /// nothing, so each later call retries the load.
    /// </summary>
    public  List<CAnimStateConfig> GetAnimStateConfig(string characterID)
    {
        if (null == mDicCharAnimStateConfig)
        {
            mDicCharAnimStateConfig = new Dictionary<string, List<CAnimStateConfig>>();
        }
        List<CAnimStateConfig> output;
        if (!mDicCharAnimStateConfig.TryGetValue(characterID, out output))
        {
            LoadListAnimState(characterID, out output);
        }
        return output;
    }
    /// <summary>
    /// The out value is set to null first, so a missing file hands the caller null.
    /// </summary>
    private  void LoadListAnimState(string characterID, out List<CAnimStateConfig> lstStateAnim)
    {
        lstStateAnim = null;
        string path = "Configs/AnimationEvents/animEvent_" + characterID;
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadListStateAnim(): Could not find file " + path + ".");
            return;
        }

        ParseListStateAnim(jsonFormatContent, characterID, out lstStateAnim);
    }

    /// <summary>
    /// Each state keeps three parallel lists, of function names, normalized times and arguments,
    /// aligned by event index. An event without Args gets an empty string so the indexes stay
    /// aligned.
    /// </summary>
    private  void ParseListStateAnim(string content, string characterID, out List<CAnimStateConfig> lstStateAnim)
    {
        string exc = string.Empty;
        try
        {
            lstStateAnim = new List<CAnimStateConfig>();
            exc = "1";
            Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(content);
            exc = "2";
            List<object> animationEvents = (List<object>)root["AnimationEvents"];
            for (int i = 0; i < animationEvents.Count; i++)
            {
                Dictionary<string, object> animEvent = (Dictionary<string, object>)animationEvents[i];
                CAnimStateConfig config = new CAnimStateConfig();
                exc = "3";
                config.StateName = animEvent["StateName"].ToString();
                exc = "4";
                config.ClipName = animEvent["ClipName"].ToString();
                exc = "5";
                List<object> events = (List<object>)animEvent["Events"];
                for (int eventIndex = 0; eventIndex < events.Count; eventIndex++)
                {
                    Dictionary<string, object> eventItem = (Dictionary<string, object>)events[eventIndex];
                    exc = "5a";
                    config.ListFunctionName.Add(eventItem["Function"].ToString());
                    // The marker includes the function name just added, so a parse error names the
                    // event that failed.
                    exc = "5b" + config.ListFunctionName[eventIndex];
                    config.ListNormalizedTime.Add(float.Parse(eventItem["NormalizedTime"].ToString()));
                    exc = "5c" + config.ListFunctionName[eventIndex];
                    if (eventItem.ContainsKey("Args"))
                    {
                        config.ListExtraArgs.Add(eventItem["Args"].ToString());
                    }
                    else
                    {
                        config.ListExtraArgs.Add(string.Empty);
                    }
                }

                lstStateAnim.Add(config);
            }

            // The list is added to the cache only after every state has parsed. Add would throw
            // for an id already cached, but this path runs only after a cache miss.
            mDicCharAnimStateConfig.Add(characterID, lstStateAnim);
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseListStateAnim(" + characterID + "): Parsing error with exception value = " + exc + ".");
        }
    }

    //--------------------
    //--Skill Config
    //--------------------    
    private Dictionary<string, object> mSkillInfoLevelUpDB = new Dictionary<string,object> ();
    //
    // this function to help get skill level up info with specify level
    //
    public Dictionary<string, object> GetSkillConfig (uint skillID) {
        // Loads the skill file on first use, then parses Skill_ID from each raw row on every call
        // until one matches. A row without Skill_ID throws.
        if(null == mListSkillDB)
        {
            LoadSkillConfig();
        }
        for (int i = 0; i < mListSkillDB.Count; i++)
        {
            uint Skill_ID = uint.Parse(mListSkillDB[i]["Skill_ID"].ToString());
            if(Skill_ID == skillID)
            {
                return mListSkillDB[i];
            }
        }
        return null;
    }

    /// <summary>
    /// This guard makes the skill file load only once. Both the raw rows and the typed components
    /// come from that single parse.
    /// </summary>
    public void LoadSkillConfig()
    {
        if (null != mListSkillDB)
        {
            return;
        }
        string path = "Configs/Skills/skill";
        string jsonFormatContent = CDlcUtility.GetConfig(path);
        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] LoadSkillConfig(): Could not find file " + path + ".");
            return;
        }

        ParseSkillConfig(jsonFormatContent);

    }
    private  List<CSkillComponentData> mListSkillComponentData = null;
    /// <summary>
    /// Has a public setter, so outside code can replace the parsed components.
    /// </summary>
    public  List<CSkillComponentData> ListSkillComponentData
    {
        get { return mListSkillComponentData; }
        set { mListSkillComponentData = value; }
    }

    /// <summary>
    /// One pass builds two views: the raw dictionaries in mListSkillDB and the typed
    /// CSkillComponentData list. Both are recreated on each call, and the exc marker names the
    /// field being read when a failure occurs.
    /// </summary>
    private  void ParseSkillConfig(string content)
    {
        string exc = string.Empty;
        try
        {
            mListSkillComponentData = new List<CSkillComponentData>();

            CSkillLevelData tempData = new CSkillLevelData();

            mListSkillDB = new List<Dictionary<string, object>>();
            exc = "Root";
            List<object> root = (List<object>)Json.Deserialize(content);
            for (int skillIndex = 0; skillIndex < root.Count; skillIndex++)
            {
                Dictionary<string, object> skill = (Dictionary<string, object>)root[skillIndex];
                mListSkillDB.Add(skill);

                CSkillComponentData newSkillComponent = new CSkillComponentData();

                exc = "Skill_ID";
                if (skill.ContainsKey("Skill_ID"))
                    newSkillComponent.SkillID = uint.Parse(skill["Skill_ID"].ToString());

                exc = "Skill_Name";
                if (skill.ContainsKey("Skill_Name"))
                    newSkillComponent.SkillName = skill["Skill_Name"].ToString();

                exc = "Cancel_By";
                if (skill.ContainsKey("Cancel_By"))
                    newSkillComponent.CancelBy = skill["Cancel_By"].ToString();


                exc = "Skill_Type";
                // This Enum.Parse call has no ignoreCase argument, so the text must match the
                // ESkillSlotType name exactly.
                if (skill.ContainsKey("Skill_Type"))
                    newSkillComponent.SkillType = (ESkillSlotType)(byte)Enum.Parse(typeof(ESkillSlotType), skill["Skill_Type"].ToString());


                exc = "Data";
                if (skill.ContainsKey("Data"))
                {
                    List<object> listData = (List<object>)skill["Data"];
                    newSkillComponent.ListSkillLevelData = new List<CSkillLevelData>();
                    // Each Data entry becomes one level record. Keys are lowercase and each is
                    // optional; a missing key keeps the CSkillLevelData default.
                    for (int levelIndex = 0; levelIndex < listData.Count; levelIndex++)
                    {
                        Dictionary<string, object> data = (Dictionary<string, object>)listData[levelIndex];
                        tempData = new CSkillLevelData();

                        exc = "Data_Level";
                        if (data.ContainsKey("level")) tempData.Level = int.Parse(data["level"].ToString());
                        exc = "Data_Size";
                        if (data.ContainsKey("size")) tempData.Size = float.Parse(data["size"].ToString());
                        exc = "Data_CastRange";
                        if (data.ContainsKey("castrange")) tempData.CastRange = float.Parse(data["castrange"].ToString());
                        exc = "Data_ID";
                        if (data.ContainsKey("id")) tempData.ID = ushort.Parse(data["id"].ToString());
                        exc = "Data_StunTime";
                        if (data.ContainsKey("stuntime")) tempData.StunTime = float.Parse(data["stuntime"].ToString());
                        exc = "Data_StunParticle";
                        if (data.ContainsKey("stunparticle")) tempData.StunParticle = data["stunparticle"].ToString();
                        exc = "Data_Range";
                        if (data.ContainsKey("range")) tempData.Range = float.Parse(data["range"].ToString());
                        exc = "Data_Damge";
                        if (data.ContainsKey("damage")) tempData.Damage = ushort.Parse(data["damage"].ToString());
                        exc = "Data_ScanMode";
                        if (data.ContainsKey("scanmode")) tempData.ScanMode = ushort.Parse(data["scanmode"].ToString());
                        exc = "Data_ParticleID";
                        if (data.ContainsKey("particle_id")) tempData.PartilceID = ushort.Parse(data["particle_id"].ToString());
                        exc = "Data_Particle_IDProjectile";
                        if (data.ContainsKey("particle_idProfile")) tempData.ParticleIDProfile = ushort.Parse(data["particle_idProfile"].ToString());
                        exc = "Data_TimeOut";
                        if (data.ContainsKey("timeout")) tempData.Timeout = float.Parse(data["timeout"].ToString());
                        exc = "Data_IDProjectile";
                        if (data.ContainsKey("idprojectile")) tempData.IDProjectile = ushort.Parse(data["idprojectile"].ToString());

                        newSkillComponent.ListSkillLevelData.Add(tempData);
                    }

                    exc = "Target_Selector";
                    // Target_Selector is read only inside the Data block, so a skill without Data
                    // keeps no selectors.
                    if (skill.ContainsKey("Target_Selector"))
                    {
                        if (null == newSkillComponent.ListTargetSelector)
                        {
                            newSkillComponent.ListTargetSelector = new List<Dictionary<string, object>>();
                        }
                        else
                        {
                            newSkillComponent.ListTargetSelector.Clear();
                        }
                        List<object> TargetSelector = (List<object>)skill["Target_Selector"];
                        if (TargetSelector.Count > 0)
                        {
                            // A bad selector entry is caught here. It is logged and all selectors
                            // for that skill are cleared, but the skill is still added.
                            try
                            {
                                for (int iTarget = 0; iTarget < TargetSelector.Count; iTarget++)
                                {
                                    exc += "_" + iTarget;
                                    Dictionary<string, object> targetSel = (Dictionary<string, object>)TargetSelector[iTarget];
                                    newSkillComponent.ListTargetSelector.Add(targetSel);
                                }
                            }
                            catch (Exception)
                            {
                                Debug.LogWarning("[CDataManager] ParseSkillConfig(). Can't read Target_Selector of skill " + newSkillComponent.SkillID);
                                newSkillComponent.ListTargetSelector.Clear();
                            }
                        }
                    }
                }

                mListSkillComponentData.Add(newSkillComponent);
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParseSkillConfig() : Parsing error with exception value = " + exc + ".");
        }
    }
    
    /// <summary>
    /// Scans Data from the end and returns the last entry whose level is at or below the requested
    /// level. If no entry qualifies, it returns the first entry. Example: levels 1, 5, 10 with
    /// level 7 return the level-5 entry, and level 0 returns the level-1 entry.
    /// </summary>
    public Dictionary<string, object> ChoiceBaseSkillLevel(Dictionary<string, object> Root, ushort level)
    {
        List<object> data = (List<object>)Root["Data"];
        for (int level_i = data.Count - 1; level_i >= 0; level_i--)
        {
            Dictionary<string, object> temp = (Dictionary<string, object>)data[level_i];
            if (level >= ushort.Parse(temp["level"].ToString()))
            {
                return temp;
            }
        }
        return data[0] as Dictionary<string, object>;
    }
    /// <summary>
    /// Results are cached under the key "skillID:level", so a later call with the same skill and
    /// level returns the first result even if dataFields differs. The caller's dictionary is
    /// copied, not changed. Each LevelData key present in the data gets level times the coefficient
    /// added when level is above 1. Example: base 100, coefficient 2.5, level 4 gives 110; level 1
    /// leaves 100.
    /// </summary>
    public Dictionary<string, object>  SkillLevelup(Dictionary<string, object> skill, Dictionary<string, object> dataFields, ushort level)
    {
        string key = skill["Skill_ID"].ToString()+":"+level.ToString();
        if(mSkillInfoLevelUpDB.ContainsKey(key))
        {
            return mSkillInfoLevelUpDB[key] as Dictionary<string,object>;
        }
        if (!skill.ContainsKey("LevelData")) {
            // When there is no LevelData, the caller's own dictionary is returned and nothing is
            // cached.
            return dataFields;
        }
        Dictionary<string, object> levelUpData = skill["LevelData"] as Dictionary<string, object>;
        if(levelUpData.Keys.Count <= 0)
        {
            return dataFields;
        }
        Dictionary<string, object> tempDic = new Dictionary<string, object>();
        foreach(KeyValuePair<string,object> pair in dataFields)
        {
            tempDic[pair.Key] = pair.Value;
        }
        dataFields = tempDic;
        // The copy is cached before the loop adjusts it. Both references point to the same
        // dictionary, so the cache ends up holding the adjusted values.
        mSkillInfoLevelUpDB[key]  = tempDic;
        foreach (KeyValuePair<string, object> pair in levelUpData)
        {
            string dataKey = pair.Key;
            float levelupCoef = float.Parse(pair.Value.ToString());
            if (!dataFields.ContainsKey(dataKey)) {
                continue;
            }
            float baseValue = float.Parse(dataFields[dataKey].ToString());
            if (level - 1 > 0)
            {
                baseValue += (level * levelupCoef);
            }
            dataFields[dataKey] = baseValue;
            
        }
        return dataFields;
    }

    //---------------------
    //--Behavior Tree
    //---------------------
    private  List<JBehaviorTree.CommonData.IOData.Node> mListBehaviorNodesData = null;
    /// <summary>
    /// Reads text through CGameUtility.LoadResourceAsText from BEHAVIORCONFIGDIR, not through
    /// CDlcUtility. JDataReader builds the tree using the supplied action and condition maps. The
    /// node data is copied into a field that each call overwrites, and a missing resource returns
    /// null.
    /// </summary>
    public  JBehavior LoadBehaviorTree(string behaviorName,
                                          Dictionary<string, Func<JBehaviorTree.Components.BehaviorComponent, BehaviorReturnCode>> actionMap,
                                          Dictionary<string, Func<JBehaviorTree.Components.BehaviorComponent, bool>> conditionMap) {
        string location = behaviorName;
        string jsonFormatContent = string.Empty;
        if (CGameUtility.LoadResourceAsText(BEHAVIORCONFIGDIR + location, out jsonFormatContent))
        {
            JDataReader r = new JDataReader();
            r.Load(jsonFormatContent);

            JBehavior mBehavior = r.CreateTree(actionMap, conditionMap);
            mListBehaviorNodesData = new List<JBehaviorTree.CommonData.IOData.Node>(r.GetData());
            return mBehavior;
        }

        return null;
    }

    //----------------
    //--Preload
    //----------------
    private  Dictionary<string, List<CPoolerManager.PreloadItem>> mDicPreloadResources = new Dictionary<string, List<CPoolerManager.PreloadItem>>();
    /// <summary>
    /// An item counts as present only when both ID and Profile match, so the same ID with another
    /// profile is kept as a separate entry.
    /// </summary>
    private bool HasPreloadItemExit(List<CPoolerManager.PreloadItem> data, CPoolerManager.PreloadItem item)
    {
        for(int i = 0; i < data.Count; i++)
        {
            if (data[i].ID == item.ID)
            {
                if (data[i].Profile == item.Profile)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Appends each new item that is not already in data. The check runs against data as it grows,
    /// so duplicates within newItem are also collapsed.
    /// </summary>
    public void MergePreloadList(List<CPoolerManager.PreloadItem> data, List<CPoolerManager.PreloadItem> newItem)
    {
        for(int i = 0; i < newItem.Count; i++)
        {
            if(!HasPreloadItemExit(data, newItem[i]))
            {
                data.Add(newItem[i]);
            }
        }
    }
    /// <summary>
    /// Caches the preload list per character. The returned list is the cached instance, so changes
    /// the caller makes, such as merging into it, change the cache. A missing file is not cached,
    /// and each call then returns a fresh empty list.
    /// </summary>
    public  List<CPoolerManager.PreloadItem> GetPreloadParticles(string characterID)
    {       
        if(mDicPreloadResources.ContainsKey(characterID))
        {
            return mDicPreloadResources[characterID];
        }
        string path = "Configs/PreloadParticles/preload_" + characterID;
        string jsonFormatContent = CDlcUtility.GetConfig(path); ;

        if (null == jsonFormatContent)
        {            
            Debug.LogError("[" + GetType() + "] GetPreloadParticles(): Could not find file " + path + ".");
        }
        else{
            ParsePreloadParticle(characterID, jsonFormatContent);
        }
        if (!mDicPreloadResources.ContainsKey(characterID))
        {
            return new List<CPoolerManager.PreloadItem>();
        }
        return mDicPreloadResources[characterID];
    }

    public  List<CPoolerManager.PreloadItem> GetPreloadFSM(string characterID)
    {
        // Unlike GetPreloadParticles, there is no cache here; every call reads and parses the file
        // again.
        string path = "Configs/PreloadFSM/preload_" + characterID;
        string jsonFormatContent = CDlcUtility.GetConfig(path); ;

        if (null == jsonFormatContent)
        {
            Debug.LogError("[" + GetType() + "] GetPreloadParticles(): Could not find file " + path + ".");
        }
        else {
            return ParsePreloadFSM(jsonFormatContent);
        }
        return new List<CPoolerManager.PreloadItem>();
    }
    //---------------
    public List<CPoolerManager.PreloadItem> GetPreloadUGUI()
    {
        // The default UI preload list comes from a fixed path. A missing file is logged as a
        // warning and an empty list is returned.
        List<CPoolerManager.PreloadItem> result = new List<CPoolerManager.PreloadItem>();
        string path = "Configs/PreloadUGUIs/preload_default_ugui";
        string jsonFormatContent = CDlcUtility.GetConfig(path);

        if (null == jsonFormatContent)
        {
            Debug.LogWarning("[" + GetType() + "] GetPreloadUGUIs(): Could not find file " + path + ".");
        }
        else
        {
            return ParsePreloadUGUI(jsonFormatContent);
        }
        return result;
    }

    public List<CPoolerManager.PreloadItem> GetPreloadLineRenderer(string characterID)
    {
        // A missing file is silent here, because line renderers are optional per character.
        List<CPoolerManager.PreloadItem> result = new List<CPoolerManager.PreloadItem>();
        string path = "Configs/PreloadLineRenderers/preload_linerenderer_"+characterID;
        string jsonFormatContent = CDlcUtility.GetConfig(path);

        if (null != jsonFormatContent)
        {
            return ParsePreloadLineRenderer(characterID, jsonFormatContent);
        }
        return result;
    }
    private  List<CPoolerManager.PreloadItem> ParsePreloadUGUI(string content)
    {
        // Each entry has the form name-count. A single part keeps a prewarm count of 3, parts
        // after the second are ignored, and the profile is always 0. Example: "Panel-5" gives
        // (Panel, 5, 0), while "Panel" gives (Panel, 3, 0). A name containing '-' splits there.
        try
        {
            List<CPoolerManager.PreloadItem> list = new List<CPoolerManager.PreloadItem>();
            List<object> Items = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < Items.Count; i++)
            {
                string data = Items[i].ToString();
                string[] splits = data.Split('-');
                string uiName = "Default";
                int prewarmCount = 3;
                if (splits.Length <= 0)
                    continue;
                if (splits.Length >= 2)
                {
                    uiName = splits[0].ToString();
                    prewarmCount = int.Parse(splits[1].ToString());
                }
                else
                {
                    uiName = splits[0].ToString();
                }

                list.Add(new CPoolerManager.PreloadItem(uiName, prewarmCount, 0));
            }

            return list;
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParsePreloadUGUI() : Parsing error");
        }
    }
    //----------------
    private  List<CPoolerManager.PreloadItem> ParsePreloadLineRenderer(string characterID, string content)
    {
        // Uses the same name-count format and defaults as ParsePreloadUGUI.
        try
        {
            List<CPoolerManager.PreloadItem> list = new List<CPoolerManager.PreloadItem>();
            List<object> Items = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < Items.Count; i++)
            {
                string data = Items[i].ToString();
                string[] splits = data.Split('-');
                string lineName = "Default";
                int prewarmCount = 3;
                if (splits.Length <= 0)
                    continue;
                if (splits.Length >= 2)
                {
                    lineName = splits[0].ToString();
                    prewarmCount = int.Parse(splits[1].ToString());
                }
                else
                {
                    lineName = splits[0].ToString();
                }

                list.Add(new CPoolerManager.PreloadItem(lineName, prewarmCount, 0));
            }

            return list;
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParsePreloadLineRenderer() : Parsing error");
        }
    }
    //--
    private void ParsePreloadParticle(string characterID, string content)
    {
        // The list is registered in the cache before parsing, so an exception part-way through
        // leaves a partly filled list cached for that character.
        string exc = string.Empty;
        try
        {
            List<CPoolerManager.PreloadItem> list = new List<CPoolerManager.PreloadItem>();
            mDicPreloadResources[characterID] = list;
            exc = characterID;
            List<object> Items = (List<object>)Json.Deserialize(content);
            for(int i = 0; i < Items.Count; i++)
            {
                string data = Items[i].ToString();
                // Entries take the form name-profile-count, with prewarm defaulting to 3 and
                // profile to 0. Example: "fx-2-5" gives profile 2 and prewarm 5, "fx-2" gives
                // profile 2 and prewarm 3, and "fx" gives profile 0 and prewarm 3.
                string[] splits = data.Split('-');
                string particleName = "0";
                int profile = 0;
                int prewarmCount = 3;
                if (splits.Length <= 0)
                    continue;
                if (splits.Length >= 3)
                {
                    particleName = splits[0].ToString();
                    profile = int.Parse(splits[1].ToString());
                    prewarmCount = int.Parse(splits[2].ToString());
                }
                else if (splits.Length >= 2) {
                    particleName = splits[0].ToString();
                    profile = int.Parse(splits[1].ToString());
                }
                else
                {
                    particleName = splits[0].ToString();
                }
                
                list.Add(new CPoolerManager.PreloadItem(particleName,prewarmCount,profile));
            }
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParsePreloadParticle() : Parsing error with exception value = " + exc + ".");
        }
    }
    //-----
    private  List<CPoolerManager.PreloadItem> ParsePreloadFSM(string content)
    {
        // Each entry is taken whole as the item id, with a prewarm count of 1 and profile 0.
        try
        {
            List<CPoolerManager.PreloadItem> list = new List<CPoolerManager.PreloadItem>();
            List<object> Items = (List<object>)Json.Deserialize(content);
            for (int i = 0; i < Items.Count; i++)
            {
                string data = Items[i].ToString();
                list.Add(new CPoolerManager.PreloadItem(data, 1, 0));
            }

            return list;
        }
        catch (Exception)
        {
            throw new Exception("[" + GetType() + "] ParsePreloadUGUI() : Parsing error");
        }
    }
    /// <summary>
    /// Raw skill rows, filled by ParseSkillConfig and scanned by GetSkillConfig.
    /// </summary>
    private  List<Dictionary<string, object>> mListSkillDB = null;
    /// <summary>
    /// Reads the components without loading them first, so LoadSkillConfig or GetSkillConfig must
    /// have run. The int argument is compared with each component's SkillID.
    /// </summary>
    public  CSkillComponentData GetSkillComponentData(int skillID)
    {
        for (int i = 0; i < mListSkillComponentData.Count; i++)
        {
            if (mListSkillComponentData[i].SkillID == skillID)
            {
                return mListSkillComponentData[i];
            }
        }
        return null;
    }

    //------------------
    //--Constant
    //------------------
    public  static string FSMCONFIGDIR = "Configs/FSM/";
    /// <summary>
    /// The FSM and behavior folders hold the same path. These are static fields rather than
    /// constants, so other code can reassign them.
    /// </summary>
    public  static string BEHAVIORCONFIGDIR = "Configs/FSM/";
    public  static string PATHFINDCONFIGDIR = "Configs/PathFind/";
    //--------------------------
    //SOUND
    //--------------------------
    //  
    public  static string SFX_HERO_BASE_PATH = "Audios/SoundFXs/Characters/";
    /// <summary>
    /// Base folders for sound effects and music; the clip names below are joined onto them
    /// elsewhere.
    /// </summary>
    public  static string SFX_COMMON_BASE_PATH = "Audios/SoundFXs/Common/";
    public  static string SFX_UI_BASE_PATH = "Audios/SoundFXs/UI/";
    public  static string BGM_MUSIC_BASE_PATH = "Audios/Musics/Bg/";
    public  static string BGM_COMMON_BASE_PATH = "Audios/Musics/Common/";

    //BGM
    public  static string BGM_DLC_LOADING = "dlc_02";
    /// <summary>
    /// Music names for menus and the character-select screens. Some modes share the same pair of
    /// names.
    /// </summary>
    public  static string BGM_MAIN_MENU_A = "main_menu_a";
    public  static string BGM_MAIN_MENU_B = "main_menu_b";

    /// <summary>
    /// Each array holds alternative tracks for the same result screen.
    /// </summary>
    public  static string[] BGM_MISSION_VICTORY = { "victory", "victory_02" };
    public  static string[] BGM_MISSION_LOSE = { "lose", "lose_02" };

    public  static string BGM_SELECT_CHARACTER_CAMPAIGN_A = "select_character_1a";
    public  static string BGM_SELECT_CHARACTER_CAMPAIGN_B = "select_character_1b";

    public  static string BGM_SELECT_CHARACTER_ASSAULT_A = "select_character_2a";
    public  static string BGM_SELECT_CHARACTER_ASSAULT_B = "select_character_2b"; 

    public  static string BGM_SELECT_CHARACTER_CRUSADE_A = "select_character_1a";
    public  static string BGM_SELECT_CHARACTER_CRUSADE_B = "select_character_1b";

    public static string BGM_SELECT_CHARACTER_GUILDWAR_A = "select_character_2a";
    public static string BGM_SELECT_CHARACTER_GUILDWAR_B = "select_character_2b";


    //SFX
    public  static string[] SFX_MOVE_LIST = { "_run_01_01", "_run_01_02" };

    /// <summary>
    /// Singleton backing field, assigned both by the Instance getter and by the constructor.
    /// </summary>
    private static  CDataManager mInstance;
    /// <summary>
    /// Creates the manager on first access; after that every caller shares the same object and all
    /// of its caches.
    /// </summary>
    public  static CDataManager Instance
    {
        get
        {
            if (null == mInstance)
            {
                mInstance = new CDataManager();
            }
            return mInstance;
        }
    }
    /// <summary>
    /// Every construction takes over the singleton slot, so building another CDataManager replaces
    /// what Instance returns. The character cache starts empty so that GetCharacterData can use it
    /// straight away.
    /// </summary>
    public CDataManager()
    {
        mInstance = this;
        mListCharacterData = new List<CCharacterData>();
    }
}
