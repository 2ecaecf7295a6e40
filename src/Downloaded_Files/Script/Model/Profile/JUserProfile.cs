/*
 * Keeps one player's account state in memory: currencies and tickets, level and experience, the
 * hero, pet, item, gem and recipe collections, tasks and several feature objects, all reached
 * through a static Instance that CreateInstance sets. Server data comes in through LoadJSON, which
 * unwraps the "profile" and "m_Data" layers, checks or upgrades the stored version and then hands
 * the dictionary to UpdateProfile, which merges it into the existing objects. AddReward turns a
 * configured reward into exp, random item drops and currency, and writes a summary dictionary for
 * each grant into ListRewardJson. Changes to the currencies listed in EProperties are broadcast
 * through an event emitter to callbacks added with RegisterPropertiesChange. Several methods read
 * back through JUserProfile.Instance, so CreateInstance must run before they are used.
 */
using UnityEngine;
using System.Collections.Generic;

using JCore;
using JCore.MiniJSON;

/// <summary>
/// One instance is expected to serve as the live profile: the lists and sub-objects below are
/// filled in place by UpdateProfile and returned by reference through the properties, so callers
/// share the same objects.
/// </summary>
public class JUserProfile
{
    /// <summary>
    /// LoadJSON quits the application when the stored "_Ver" is greater than this value, and it
    /// stamps mVersion with this value after every successful load.
    /// </summary>
    public static readonly int PROFILE_VERSION = 9;

    /// <summary>
    /// Read from "_Ver" during LoadJSON only to choose the upgrade steps, then overwritten with
    /// PROFILE_VERSION; SaveJSON writes it back under "_Ver".
    /// </summary>
    private int mVersion;

    //Base
    private JUserProfileLevelInfo mLevelInfo;
    private JAccountAvatarInfo mAvatarInfo;

    private string mName;
    private int mAvatar;

    private int mTutorial;
    private int mTotalPower;

    /// <summary>
    /// Parsed with ushort.Parse in UpdateProfile, so a stored level outside 0 to 65535 throws
    /// there; _AddAccountExp raises it one step at a time.
    /// </summary>
    private ushort mLevel;
    /// <summary>
    /// Holds only the experience gained inside the current level, because _AddAccountExp subtracts
    /// each level's RequiredExp when it levels up.
    /// </summary>
    private int mExp;

    private int mGold;
    /// <summary>
    /// AddAGold and AddMGold clamp at zero but emit nothing; only SetField and UpdateProfile
    /// broadcast these two values.
    /// </summary>
    private int mAGold; //Arena Gold
    private int mMGold; //Mine Gold

    /// <summary>
    /// Has no EProperties member, so GetField and SetField cannot reach it and changes to it are
    /// never emitted.
    /// </summary>
    private int mRaidTicket; //Vé quét ải

    /// <summary>
    /// UpdateProfile fills this from the "ArenaTicket" key, and listeners see it as
    /// EProperties.AssaultTicket.
    /// </summary>
    private int mAssaultTicket;
    private int mCrusadeTicket;
    private int mCrusadeSpecialTicket;

    /// <summary>
    /// GuildCoin is emitted when loaded; GuildWish and GuildReply are only loaded and read through
    /// their properties.
    /// </summary>
    private int mGuildCoin;
    private int mGuildWish;
    private int mGuildReply;

    private int mLGTicket;
    private int mLDTicket;

    /// <summary>
    /// UpdateProfile sets this to zero on every call and then sets it again only when "_Stat" holds
    /// "_sum" with a "dailyBonus" entry.
    /// </summary>
    private int mDailyBonus;
    private int mDiamond;

    /// <summary>
    /// AddEnergy clamps the shared Quantity at zero, and UpdateProfile reloads this object from the
    /// "Energy" sub-dictionary.
    /// </summary>
    private JEnergy mEnergy = new JEnergy();
    /// <summary>
    /// AddSkillPoint keeps Quantity between zero and the current VIP level's MaxSkillPoint.
    /// </summary>
    private JSkillPoint mSkillPoint = new JSkillPoint();

    private JGlobalGift mGlobalGift = new JGlobalGift();
    private JShopPack mShopPacks = new JShopPack();

    /// <summary>
    /// Supplies the skill point cap used by AddSkillPoint and the VIP grade sent in character
    /// level-up analytics.
    /// </summary>
    private JVIP mVIP = new JVIP();

    /// <summary>
    /// Saved under "Arena2"; UpdateProfile loads it from "Arena2" and falls back to "Assault" only
    /// when "Arena2" is absent.
    /// </summary>
    private JAssault mAssault = new JAssault();
    private JAssaultMatch mAssaultMatch = new JAssaultMatch();

    private JArena mArena = new JArena();

    /// <summary>
    /// Campaign nodes are expected to sit at index nodeID - 1 in ListAvailableNode;
    /// _SetCampaignNode tries that slot before scanning, and _AddCampaignNode appends only past the
    /// end.
    /// </summary>
    private JCampaign mCampaign = new JCampaign();
    private JCrusade mCrusade = new JCrusade();

    private JGuild mGuild = new JGuild();
    private JGuildWar mGuildWar = new JGuildWar();

    private JMine mMine = new JMine();

    /// <summary>
    /// Loaded from "_CurrencyBlock" in UpdateProfile and exposed through the CurrencyBlock
    /// property.
    /// </summary>
    private JCurrencyBlock mCurrencyBlock = new JCurrencyBlock();

    /// <summary>
    /// Characters are split by the first letter of their ID: GetCharacter sends IDs starting with
    /// 'h' to this list and every other ID to mListPet.
    /// </summary>
    private List<JCharacter> mListHero = new List<JCharacter>();
    private List<JCharacter> mListPet = new List<JCharacter>();
    /// <summary>
    /// AddItem and _AddItem never place IDs containing "gem", "tab" or "rcp" here; gems and recipes
    /// go into mListGem and mListRecipe, which UpdateProfile alone fills. Lookups search these
    /// three lists in the order items, gems, recipes.
    /// </summary>
    private List<JItem> mListItem = new List<JItem>();
    private List<JItem> mListGem = new List<JItem>();
    /// <summary>
    /// Taken as a whole from the "gemid" key and written back unchanged by SaveJSON under the same
    /// key.
    /// </summary>
    private List<object> mGemIDList = new List<object>();
    private List<JItem> mListRecipe = new List<JItem>();

    /// <summary>
    /// Looked up by QuestID; UpdateProfile merges both "ListTask" and "ListEvTask" into this single
    /// list.
    /// </summary>
    private List<JTask> mTaskList = new List<JTask>();

    private JLeaderboard mLeaderboard = new JLeaderboard();

    private JStats mStats = new JStats();

    private JReward mCurReward = new JReward();
    /// <summary>
    /// One summary dictionary per granted reward: AddRewards clears the list and appends in grant
    /// order, while a lone AddReward call inserts its dictionary at the front without clearing.
    /// </summary>
    private List<Dictionary<string, object>> mListRewardJson = new List<Dictionary<string, object>>();

    private List<Dictionary<string, object>> mListVIPBonusReward = new List<Dictionary<string, object>>();

    /// <summary>
    /// Recomputed from scratch by UpdateHeroNotificationCheck; each hero can add up to three to it,
    /// one per equip, star and grade check that passes.
    /// </summary>
    public int NumHeroCanEquipItem { get; private set; }

    /// <summary>
    /// Each member is cast to int and used as the event key in mEmitter. GetCurrencyValueByString
    /// also parses these names, so renaming a member changes which strings it accepts.
    /// </summary>
    public enum EProperties
    {
        Gold,
        Diamond,
        Energy,
        AGold,
        MGold,
        GuildPoint,
        GuildCoin,
        AssaultTicket,
        CrusadeTicket,
        CrusadeSpecialTicket,
        LGTicket,
        LDTicket,
    }

    /// <summary>
    /// Dispatches property-change events keyed by (int)EProperties to the callbacks registered
    /// through RegisterPropertiesChange.
    /// </summary>
    private JCore.JEventEmitter mEmitter = new JCore.JEventEmitter();

    /// <summary>
    /// Holds a separate JCharacter copy of each character as first loaded. UpdateProfile compares
    /// later loads against these copies to detect level gains, then raises the stored level so the
    /// same gain is reported only once.
    /// </summary>
    private List<JCharacter> mListOldChar = new List<JCharacter>();

    //=================================================
    // constructor
    //=================================================
    public JUserProfile(){}
    
    //=================================================
    // main function
    //=================================================
    public void AddGold(int value)
    {
        // A negative value spends gold; the total never goes below zero. For example, 50 plus -80
        // gives 0, and 0 is then emitted to listeners.
        mGold += value;
        if (mGold < 0)
            mGold = 0;
        Emit(EProperties.Gold, mGold);
    }

    public void AddAGold(int value)
    {
        // Same clamping as AddGold, but no change event is emitted.
        mAGold += value;
        if (mAGold < 0)
            mAGold = 0;
    }

    public void AddMGold(int value)
    {
        mMGold += value;
        if (mMGold < 0)
            mMGold = 0;
    }

    public void AddRaidTicket(int value)
    {
        // Clamped at zero with no event; RaidTicket has no EProperties key.
        mRaidTicket += value;
        if (mRaidTicket < 0)
            mRaidTicket = 0;
    }

    public void AddDiamond(int value)
    {
        // Clamped at zero, like gold; the new total is then broadcast under EProperties.Diamond.
        mDiamond += value;
        if (mDiamond < 0)
            mDiamond = 0;
        Emit(EProperties.Diamond, mDiamond);
    }

    public void AddEnergy(int value)
    {
        // Works on the shared JEnergy object, clamps at zero and emits the resulting quantity.
        mEnergy.Quantity += value;
        if (mEnergy.Quantity < 0)
            mEnergy.Quantity = 0;
        Emit(EProperties.Energy, mEnergy.Quantity);
    }

    public void AddSkillPoint(int value)
    {
        // The upper cap is checked first. With a cap of 10, holding 8 and adding 5 gives 10;
        // adding -20 to 8 gives 0.
        mSkillPoint.Quantity += value;
        if (mSkillPoint.Quantity > mVIP.Info.MaxSkillPoint)
            mSkillPoint.Quantity = mVIP.Info.MaxSkillPoint;
        else if (mSkillPoint.Quantity < 0)
            mSkillPoint.Quantity = 0;
    }

    #region CAMPAIGN
    /// <summary>
    /// Records the star result for nodeID and, when unlockedNodeID is given, appends that node. The
    /// callback runs synchronously exactly once: false if nodeID is not found, otherwise the result
    /// of _AddCampaignNode or true. A null callback throws.
    /// </summary>
    public void SetCampaignNode(int nodeID, int star, System.Action<bool> callback, int unlockedNodeID = -1, int unlockedStar = 0)
    {
        if (_SetCampaignNode(nodeID, star))
        {
            if (unlockedNodeID != -1)
                callback(_AddCampaignNode(unlockedNodeID, unlockedStar));
            else
                callback(true);
        }
        else
            callback(false);
    }
    #endregion //CAMPAIGN

    #region GET LIST OF CHARACTER
    /// <summary>
    /// Returns the internal list itself, so changes made by callers change the profile.
    /// </summary>
    public List<JCharacter> GetListHero()
    {
        return mListHero;
    }

    public List<JCharacter> GetListPet()
    {
        return mListPet;
    }

    /// <summary>
    /// Returns null for a null argument. Unknown IDs are skipped, so the result can be shorter than
    /// charIDs; the order follows charIDs.
    /// </summary>
    public List<JCharacter> GetListCharacter(List<string> charIDs)
    {
        if (charIDs == null)
            return null;

        List<JCharacter> rt = new List<JCharacter>();
        for (int i = 0, loop = charIDs.Count; i < loop; i++)
        {
            JCharacter jchar = GetCharacter(charIDs[i]);
            if (jchar != null)
                rt.Add(jchar);
        }
        return rt;
    }
    #endregion //GET LIST CHARACTER

    #region GET CHARACTER
    /// <summary>
    /// Null or empty IDs give null. The first character alone picks the list: 'h' searches heroes,
    /// any other character searches pets.
    /// </summary>
    public JCharacter GetCharacter(string charID)
    {
        if (charID == null || charID == string.Empty)
            return null;

        if (charID[0] == 'h')
            return GetHero(charID);
        else
            return GetPet(charID);
    }

    /// <summary>
    /// Linear search by _ID that returns the first match or null.
    /// </summary>
    public JCharacter GetHero(string heroID)
    {
        for (int i = 0; i < mListHero.Count; i++)
            if (mListHero[i]._ID == heroID)
                return mListHero[i];
        return null;
    }

    public JCharacter GetPet(string petID)
    {
        for (int i = 0; i < mListPet.Count; i++)
            if (mListPet[i]._ID == petID)
                return mListPet[i];
        return null;
    }
    #endregion //GET CHARACTER

    #region REMOVE
    /// <summary>
    /// Searches pets before heroes and removes only the first entry whose _ID matches; an unknown
    /// ID changes nothing.
    /// </summary>
    public void RemoveCharacter(string charID)
    {
        for (int i = 0; i < mListPet.Count; i++)
            if (mListPet[i]._ID == charID)
            {
                mListPet.RemoveAt(i);
                return;
            }

        for (int i = 0; i < mListHero.Count; i++)
            if (mListHero[i]._ID == charID)
            {
                mListHero.RemoveAt(i);
                return;
            }
    }
    #endregion //REMOVE

    #region FILTER FUNCTION
    /// <summary>
    /// Clears output first, so callers can reuse one list. An exact "All" or an empty string copies
    /// every hero; any other role matches case-insensitively against each hero's configured role.
    /// </summary>
    public void FilterHeroByRole(string roleName, List<JCharacter> output)
    {
        output.Clear();
        if (roleName == "All" || roleName == string.Empty)
        {
            output.AddRange(mListHero);
            return;
        }

        roleName = roleName.ToLower();
        for (int i = 0; i < mListHero.Count; i++)
            if (mListHero[i].LevelData.GetCharacterRole().ToLower() == roleName)
                output.Add(mListHero[i]);
    }

    /// <summary>
    /// Same rules as FilterHeroByRole, applied to the pet list.
    /// </summary>
    public void FilterPetByRole(string roleName, List<JCharacter> output)
    {
        output.Clear();
        if (roleName == "All" || roleName == string.Empty)
        {
            output.AddRange(mListPet);
            return;
        }

        roleName = roleName.ToLower();
        for (int i = 0; i < mListPet.Count; i++)
            if (mListPet[i].LevelData.GetCharacterRole().ToLower() == roleName)
                output.Add(mListPet[i]);
    }
    #endregion //FILTER

    #region LIST ITEM
    /// <summary>
    /// IDs containing "gem", "tab" or "rcp" anywhere in the string are ignored. An existing stack
    /// receives the quantity through JItem.Add; otherwise a new JItem with that quantity is
    /// appended.
    /// </summary>
    public void AddItem(string itemID, int quantity = 1)
    {
        if (itemID.Contains("gem"))
            return ;

        if (itemID.Contains("tab"))
            return ;

        if (itemID.Contains("rcp"))
            return;

        for (int i = 0; i < mListItem.Count; i++)
            if (mListItem[i]._ID == itemID)
            {
                mListItem[i].Add(quantity);
                return;
            }

        //Here, doesn't have that item in inventory. So, We need to add it
        mListItem.Add(new JItem(itemID, quantity));
    }

    /// <summary>
    /// Deletes the whole gem entry rather than decreasing a count, unlike RemoveItem, and removes
    /// only the first match.
    /// </summary>
    public void RemoveGem(string gemID)
    {
        for (int i = 0; i < mListGem.Count; i++)
            if (mListGem[i]._ID == gemID)
            {
                mListGem.RemoveAt(i);
                return;
            }
    }

    public void RemoveRecipe(string rcpID)
    {
        for (int i = 0; i < mListRecipe.Count; i++)
            if (mListRecipe[i]._ID == rcpID)
            {
                mListRecipe.RemoveAt(i);
                return;
            }
    }

    /// <summary>
    /// Empty IDs give null. The search runs through items, then gems, then recipes, and returns the
    /// first entry whose _ID matches.
    /// </summary>
    public JItem GetItem(string itemID)
    {
        if (itemID.Length <= 0)
            return null;

        for (int i=0;i<mListItem.Count;i++)
            if (mListItem[i]._ID == itemID)
                return mListItem[i];

        for (int i = 0; i < mListGem.Count; i++)
            if (mListGem[i]._ID == itemID)
                return mListGem[i];

        for (int i = 0; i < mListRecipe.Count; i++)
            if (mListRecipe[i]._ID == itemID)
                return mListRecipe[i];
        return null;
    }

    /// <summary>
    /// for CraftItem
    /// </summary>
    /// <param name="itemID"></param>
    /// <returns></returns>
    public bool GetReadyItem(string itemID)
    {
        JItem item = GetItem(itemID);
        if (item != null && item.Quantity > 0)
            return true;

        return CheckEnoughItemRecipe(itemID);
    }

    /// <summary>
    /// For each recipe entry (sub-item ID to required count), the owned count divided by the
    /// requirement gives how many times the entry is covered: needing 3 with 7 owned gives 2, which
    /// passes when quantity is 1. A short entry recurses into that sub-item's own recipe, asking
    /// for requiredItemQuan crafts. The first entry that fails returns false, and items with no
    /// config or recipe count as uncraftable.
    /// </summary>
    private bool CheckEnoughItemRecipe(string itemID, int quantity = 1)
    {
        JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(itemID);

        if (itemInfo == null || itemInfo.Recipe == null)
        {
            return false;
        }

        foreach (KeyValuePair<string, object> entry in itemInfo.Recipe)
        { 
            /************
                * entry.key is subitem id 
                * entry.value is required item quantity
                * **********/
            int requiredItemQuan = int.Parse(entry.Value.ToString());

            //How much quantity of that sub item I  can craft
            int temp = (GetQuantityItem(entry.Key) / requiredItemQuan);
            if (temp < quantity)
            {
                //I can not craft this subitem because I don't have enough material

                //see if I can craft its material
                if (CheckEnoughItemRecipe(entry.Key, requiredItemQuan))
                    continue;
                
                return false;
            }

            //else I have enough material item to craft that subitem
            //else, continue checkin the other subitems
        }
        return true;
    }

    /// <summary>
    /// Builds a flat list of sub-item IDs for crafting itemID. Owned units up to the requirement
    /// are listed directly, and each missing unit is expanded recursively through the sub-item's
    /// own recipe. Needing 3 with 1 owned lists the ID once and then expands the sub-item's recipe
    /// twice. Items with no config or recipe give an empty list.
    /// </summary>
    public List<string> GetItemsRecipeID(string itemID, int quantity = 1)
    {
        List<string> craftQueue = new List<string>();

        JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(itemID);

        if (itemInfo == null || itemInfo.Recipe == null)
        {
            return craftQueue;
        }

        

        foreach (KeyValuePair<string, object> entry in itemInfo.Recipe)
        { 
            /************
        * entry.key is subitem id 
        * entry.value is required item quantity
        * **********/

            int requiredItemQuan = int.Parse(entry.Value.ToString());

            //How much quantity of that sub item I have
            int temp = GetQuantityItem(entry.Key) >= requiredItemQuan ? requiredItemQuan : GetQuantityItem(entry.Key);
            // Negative when more is owned than required, which makes the expansion loop below run
            // zero times.
            int Quantity_I_Do_NOT_Have = requiredItemQuan - GetQuantityItem(entry.Key);

            for (int i = 0; i < temp; i++)
                craftQueue.Add(entry.Key);

            for (int i = 0; i < Quantity_I_Do_NOT_Have; i++)
                craftQueue.AddRange(GetItemsRecipeID(entry.Key, 1));
        }

        // Every call that finds a recipe, recursive ones included, queues its own CraftItem online
        // action. Because the recursion runs inside the loop above, the actions for sub-items are
        // queued before the one for their parent.
        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.CraftItem;
        onlineAction.Data["itemRecipeID"] = itemID;
        JAccount.Instance.AddOnlineAction(onlineAction);


        return craftQueue;
    }

    /// <summary>
    /// Uses the same search order as GetItem and returns 0 when the ID is found in none of the
    /// three lists.
    /// </summary>
    public int GetQuantityItem(string itemID)
    {
        for (int i = 0; i < mListItem.Count; i++)
            if (mListItem[i]._ID == itemID)
                return mListItem[i].Quantity;

        for (int i = 0; i < mListGem.Count; i++)
            if (mListGem[i]._ID == itemID)
                return mListGem[i].Quantity;

        for (int i = 0; i < mListRecipe.Count; i++)
            if (mListRecipe[i]._ID == itemID)
                return mListRecipe[i].Quantity;
        return 0;
    }

    /// <summary>
    /// Decreases the first matching entry by one, searching items, then gems, then recipes. The
    /// entry stays in its list whatever quantity remains.
    /// </summary>
    public void RemoveItem(string itemID)
    {
        for (int i = 0; i < mListItem.Count; i++)
            if (mListItem[i]._ID == itemID)
            {
                mListItem[i].Add(-1);
                return;
            }

        for (int i = 0; i < mListGem.Count; i++)
            if (mListGem[i]._ID == itemID)
            {
                mListGem[i].Add(-1);
                return;
            }

        for (int i = 0; i < mListRecipe.Count; i++)
            if (mListRecipe[i]._ID == itemID)
            {
                mListRecipe[i].Add(-1);
                return;
            }
    }

    /// <summary>
    /// Clears output first. "all" joins the three lists in the order items, gems, recipes; gem and
    /// tablet map straight to the gem and recipe lists; any other type filters mListItem by
    /// Info.Type and skips null entries and entries without Info.
    /// </summary>
    public void FilterItemByType(List<JItem> output, MOBA.EItemType type = MOBA.EItemType.all)
    {
        output.Clear();

        if (type == MOBA.EItemType.all)
        {
            output.AddRange(mListItem.ToArray());
            output.AddRange(mListGem.ToArray());
            output.AddRange(mListRecipe.ToArray());
            return;
        }

        if (type == MOBA.EItemType.gem)
        {
            output.AddRange(mListGem.ToArray());
            return;
        }

        if (type == MOBA.EItemType.tablet)
        {
            output.AddRange(mListRecipe.ToArray());
            return;
        }
        
        for (int i = 0; i < mListItem.Count; i++)
        {
            if (mListItem[i] == null)
                continue;

            if (mListItem[i].Info == null)
                continue;

            if (mListItem[i].Info.Type == type)
                output.Add(mListItem[i]);
        }
    }

    /// <Summary>
    /// 1 Character can have 1 Soul Stone
    /// Some character do not have Soul Stone
    /// Return null if that character do not have soul stone or not exist in ListCharacter
    /// </Summary>
    public JItem GetSoulStoneOfCharacter(string charID)
    {
        JCharacter hero = GetCharacter(charID);
        if (hero != null)
            return hero.SoulStone;

        JCharacterInfo cdInfo = CDataManager.Instance.GetCharacterInfo(charID);
        if (cdInfo != null)
            return GetItem(cdInfo.SoulStoneID);
        return null;
    }
    #endregion //LIST ITEM

    #region REWARD
    /// <summary>
    /// Clears ListRewardJson, then grants rewardID number times, each into its own appended
    /// dictionary, so index i describes the i-th grant. The callback always receives true, even
    /// when the reward ID is unknown or number is zero or less.
    /// </summary>
    public void AddRewards(int rewardID, int number, System.Action<bool> callback)
    {
        mListRewardJson.Clear();

        for (int i = 0; i < number; i++)
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            mListRewardJson.Add(json);
            AddReward(rewardID, null, json);
        }

        if (callback != null)
            callback(true);
    }

    /// <summary>
    /// Without a json argument, a new dictionary is inserted at index 0 of ListRewardJson. Account
    /// exp, character exp, item drops, then gold, raid tickets, diamonds and energy are applied in
    /// that order, and each is recorded in json. An unknown rewardID leaves json empty and reports
    /// false.
    /// </summary>
    public void AddReward(int rewardID, System.Action<bool> callback = null, Dictionary<string, object> json = null)
    {
        if (json == null)
        {
            json = new Dictionary<string, object>();
            mListRewardJson.Insert(0, json);
        }
        // A reused dictionary from AddRewards starts empty, so it describes only this grant.
        json.Clear();

        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(rewardID);
        if (rewardInfo != null)
        {
            if (rewardInfo.AccountExp > 0)
                _AddAccountExp(rewardInfo.AccountExp, ref json);

            if (rewardInfo.HeroExp > 0)
                _AddCharacterExp(rewardInfo.HeroExp, ref json);

            List<JRewardInfo.Item> itemList = rewardInfo.ListItem;
            string listItemID = string.Empty;
            int numItem = rewardInfo.MaxItem;
            // Each item is rolled on its own, in list order, with its Percent. Granting stops
            // after MaxItem successes: with MaxItem 2 and three successful rolls, only the first
            // two are granted. A MaxItem of 0 or less never reaches zero here, so it sets no
            // limit.
            for (int i = 0, loop = itemList.Count; i < loop; i++)
            {
                if (CGameUtility.LogicalRandomChance(itemList[i].Percent))
                {
                    // _AddItem drops gem, tablet and recipe IDs, but they are still listed in
                    // ListItemID below.
                    _AddItem(itemList[i].ID);
                    // Granted IDs are joined with '|', for example "a|b".
                    if (listItemID == string.Empty)
                        listItemID = itemList[i].ID;
                    else
                        listItemID += "|" + itemList[i].ID;

                    if (--numItem == 0)
                        break;
                }
            }
            if (listItemID != string.Empty)
                json["ListItemID"] = listItemID.ToString();

            if (rewardInfo.Gold > 0)
            {
                AddGold(rewardInfo.Gold);
                json["Gold"] = rewardInfo.Gold;
            }

            if (rewardInfo.RaidTicket > 0)
            {
                AddRaidTicket(rewardInfo.RaidTicket);
                json["RaidTicket"] = rewardInfo.RaidTicket;
            }

            if (rewardInfo.Diamond > 0)
            {
                AddDiamond(rewardInfo.Diamond);
                json["Diamond"] = rewardInfo.Diamond;
            }

            if (rewardInfo.Energy > 0)
            {
                AddEnergy(rewardInfo.Energy);
                json["Energy"] = rewardInfo.Energy;
            }

            if (callback != null)
                callback(true);
        }
        else if (callback != null)
            callback(false);
    }

    /// <summary>
    /// Adds exp, then levels up while level config exists and the pooled exp covers its
    /// RequiredExp, carrying the remainder. At level 3 with 80 exp, needing 100, a gain of 150
    /// gives 230, so level 4 with 130. Levelling stops where config returns null. The summary is
    /// "old_new_gained", here "3_4_150".
    /// </summary>
    private void _AddAccountExp(int exp, ref Dictionary<string, object> json)
    {
        int oldLev = mLevel;
        mExp += exp;
        JUserProfileLevelInfo upInfo = CDataManager.Instance.GetUserProfileLevelInfo(mLevel);
        while (upInfo != null && mExp >= upInfo.RequiredExp)
        {
            mLevel++;
            mExp -= upInfo.RequiredExp;
            upInfo = CDataManager.Instance.GetUserProfileLevelInfo(mLevel);
        }

        int newLev = mLevel;
        json["AccountExp"] = oldLev + "_" + newLev + "_" + exp;
    }

    /// <summary>
    /// Uses the current campaign match's selected heroes and pets. Returns without writing a
    /// summary when there is no match info. The exp is split with integer division, so 100 over 3
    /// characters gives 33 each and the remainder is dropped. Each selected ID must belong to an
    /// owned character.
    /// </summary>
    private void _AddCharacterExp(int exp, ref Dictionary<string, object> json)
    {
        CCampaignMatchInfo battle = CDataManager.Instance.CampaignMatchInfo;

        if (battle == null)
            return;

        int totalChar = battle.SelectedHeroes.Count + battle.SelectedPets.Count;
        int expEach = exp / totalChar;

        string ss = string.Empty;
        for (int i = 0; i < battle.SelectedHeroes.Count; i++)
        {
            string charID = battle.SelectedHeroes[i].Base.ID;
            JCharacter myChar = GetCharacter(charID);
            int oldLev = myChar.Level;
            myChar.AddExp(expEach);
            int newLev = myChar.Level;

            if (ss != string.Empty)
                ss += "|";
            // Entries take the form "id_oldLevel_newLevel_exp" and are joined with '|'.
            ss += charID + "_" + oldLev + "_" + newLev + "_" + expEach;
        }

        for (int i = 0; i < battle.SelectedPets.Count; i++)
        {
            string charID = battle.SelectedPets[i].Base.ID;
            JCharacter myChar = GetCharacter(charID);
            int oldLev = myChar.Level;
            myChar.AddExp(expEach);
            int newLev = myChar.Level;

            if (ss != string.Empty)
                ss += "|";
            ss += charID + "_" + oldLev + "_" + newLev + "_" + expEach;
        }

        json["ListCharacterExp"] = ss;
    }

    /// <summary>
    /// Works like AddItem with a fixed quantity of 1, and skips the same gem, tablet and recipe
    /// IDs.
    /// </summary>
    private void _AddItem(string itemID)
    {
        if (itemID.Contains("gem"))
            return;

        if (itemID.Contains("tab"))
            return;

        if (itemID.Contains("rcp"))
            return;

        for (int i = 0, loop = mListItem.Count; i < loop; i++)
            if(mListItem[i]._ID == itemID)
            {
                mListItem[i].Add(1);
                return;
            }

        //Here, doesn't have that item in inventory. So, We need to add it
        mListItem.Add(new JItem(itemID, 1));
    }
    #endregion //REWARD

    /// <summary>
    /// Tries the slot at index nodeID - 1 first and falls back to a full scan if that slot holds
    /// another ID. The star is stored only when it beats the current one or is -1, which always
    /// overwrites. Returns true whenever the node exists, even if the star is unchanged.
    /// </summary>
    private bool _SetCampaignNode(int nodeID, int star)
    {
        JCampaignNode curNodeData;
        int index = nodeID - 1;
        if (index >= 0 && index < mCampaign.ListAvailableNode.Count)
        {
            curNodeData = mCampaign.ListAvailableNode[index];
            if (curNodeData._ID == nodeID)
            {
                if (star == -1 || star > curNodeData.Star)
                    mCampaign.ListAvailableNode[index].Star = star;
                return true;
            }
        }

        for (int i = 0; i < mCampaign.ListAvailableNode.Count; i++)
        {
            curNodeData = mCampaign.ListAvailableNode[i];
            if (curNodeData._ID == nodeID)
            {
                if (star == -1 || star > curNodeData.Star)
                    mCampaign.ListAvailableNode[i].Star = star;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appends only when nodeID is beyond the current count. With nodes 1 to 5 present, unlocking 6
    /// appends and unlocking 3 returns false. A new highest node past the current chapter's
    /// EndNodeID moves HighestChapter forward by exactly one.
    /// </summary>
    private bool _AddCampaignNode(int nodeID, int star)
    {
        if (nodeID > mCampaign.ListAvailableNode.Count)
        {
            mCampaign.ListAvailableNode.Add(new JCampaignNode(nodeID, star));

            if (nodeID > mCampaign.HighestNodeID)
            {
                mCampaign.SetHighestNodeID(nodeID);
                if (nodeID > CDataManager.Instance.GetCampaignChapterInfo(mCampaign.HighestChapter).EndNodeID)
                    mCampaign.SetHighestChapter(mCampaign.HighestChapter + 1);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for values greater than zero and up to the fixed limit below; zero, negative or
    /// larger values count as finished.
    /// </summary>
    public bool IsTutorial()
    {
        //140000 la tutorial config trong _campebtl
        return mTutorial > 0 && mTutorial <= 140000;
    }

    /// <summary>
    /// Linear search on QuestID; returns the first match or null.
    /// </summary>
    public JTask GetTask(string id)
    {
        for (int i = 0; i < mTaskList.Count; i++)
            if (mTaskList[i].QuestID == id)
                return mTaskList[i];
        return null;
    }

    /// <summary>
    /// Passes the check through to the JGlobalGift object loaded from "GlobalGift".
    /// </summary>
    public bool IsGlobalGiftValid(string id)
    {
        return mGlobalGift.IsGlobalGiftValid(id);
    }

    /// <summary>
    /// Looks the pack up by name in the data loaded from "ShopPack".
    /// </summary>
    public JShopPack.JShopPackItem GetShopPack(string name)
    {
        return mShopPacks.GetShopPackByName(name);
    }

    /// <summary>
    /// This function is support to unequipped item manually! NOTE: This method will change grid position
    /// </summary>
    public JItem GetEquipedItem(string heroID, int itemSlotIndex)
    {

        JCharacter hero = GetHero(heroID);
        JCharacterInfo heroInfo = hero.Info;


        /*************
         * CHECK IF THIS SLOT HAVE ITEM EQUIPPED
         * ************/

        if (!hero.CheckItemEquipped(itemSlotIndex))
        {
            return null;
        }

        int grade = hero.Grade;


        /********************
        * IF THIS SLOT HAVE ITEM EQUIPPED
        * We need to find what item equipped in this slot
        * *********************/


        //get item id in that slot
        string[] itemIDs = heroInfo.GetGradeItemIDs(grade);
        string itemID = itemIDs[itemSlotIndex - 1];

        //find that item
        List<JItem> tempItemList = JUserProfile.Instance.ListItem;

        for (int j = 0; j < tempItemList.Count; j++)
        {
            //if so, find the item_id
            if (tempItemList[j]._ID.Equals(itemID))
            {
                return tempItemList[j];
            }
        }

        return null;
    }

    /// <summary>
    /// Callbacks receive the new value as a boxed object, an int for every emit made by this class.
    /// </summary>
    internal void RegisterPropertiesChange(EProperties eProperties, System.Action<object> callback)
    {
        mEmitter.Register((int)eProperties, callback);
    }

    internal void UnRegisterPropertiesChange(EProperties eProperties, System.Action<object> callback)
    {
        mEmitter.UnRegister((int)eProperties, callback);
    }

    /// <summary>
    /// Public, so other code can broadcast a value under any key without changing the stored field.
    /// </summary>
    public void Emit(EProperties eProperties, object value)
    {
        mEmitter.Emit((int)eProperties, value);
    }

    /// <summary>
    /// Returns a boxed int. GuildPoint comes from the guild object rather than a field here, and
    /// any value outside the listed cases returns 0.
    /// </summary>
    public object GetField(EProperties eProperties)
    {
        switch (eProperties)
        {
            case EProperties.Gold:
                return mGold;
            case EProperties.Diamond:
                return mDiamond;
            case EProperties.Energy:
                return mEnergy.Quantity;
            case EProperties.AGold:
                return mAGold;
            case EProperties.MGold:
                return mMGold;
            case EProperties.GuildPoint:
                return mGuild.GuildPoint;
            case EProperties.GuildCoin:
                return mGuildCoin;
            case EProperties.AssaultTicket:
                return mAssaultTicket;
            case EProperties.CrusadeTicket:
                return mCrusadeTicket;
            case EProperties.CrusadeSpecialTicket:
                return mCrusadeSpecialTicket;
            case EProperties.LGTicket:
                return mLGTicket;
            case EProperties.LDTicket:
                return mLDTicket;
            default:
                return 0;
        }
    }

   
    /// <summary>
    /// val must be a boxed int; any other boxed type, such as a long, makes the (int) cast throw.
    /// Only the listed cases store a value; GuildPoint is only emitted, and unlisted members fall
    /// to default and change nothing.
    /// </summary>
    public void SetField(EProperties eProperties, object val)
    {
        switch (eProperties)
        {
            case EProperties.Gold:
                this.mGold = (int)val;
                Emit(EProperties.Gold, val);
                break;
            case EProperties.Diamond:
                this.mDiamond = (int)val;
                Emit(EProperties.Diamond, val);
                break;
            case EProperties.Energy:
                this.mEnergy.Quantity = (int)val;
                Emit(EProperties.Energy, val);
                break;
            case EProperties.AGold:
                this.mAGold = (int)val;
                Emit(EProperties.AGold, val);
                break;
            case EProperties.MGold:
                this.mMGold = (int)val;
                Emit(EProperties.MGold, val);
                break;
            case EProperties.GuildPoint:
                Emit(EProperties.GuildPoint, val);
                break;
            case EProperties.LGTicket:
                this.mLGTicket = (int)val;
                Emit(EProperties.LGTicket, val);
                break;
            case EProperties.LDTicket:
                this.mLDTicket = (int)val;
                Emit(EProperties.LDTicket, val);
                break;
            case EProperties.AssaultTicket:
                this.mAssaultTicket = (int)val;
                Emit(EProperties.AssaultTicket, val);
                break;
            default:
                break;
        } 
    }

    /// <summary>
    /// Return -1 if string is not valid
    /// </summary>
    public int GetCurrencyValueByString(string name)
    {
        object temp = null;
        try { temp = System.Enum.Parse(typeof(EProperties), name); }
        catch (System.ArgumentException) { }
        if (temp == null)
        {
            UnityEngine.Debug.LogError("Not valid Currency " + name);
            return -1;
        }
        
        EProperties eProperties = (EProperties)temp;

        var value = (int)JUserProfile.Instance.GetField(eProperties);

        return value;
    }

    #region IMPORT/EXPORT - JSON
    /// <summary>
    /// Asks the server manager to push all currencies before writing. The values then go into the
    /// caller's dictionary; characters use their own SaveJSON, and items become a list of per-item
    /// dictionaries.
    /// </summary>
    public void SaveJSON(Dictionary<string, object> data)
    {
        JServerManager.Instance.UpdateAllCurrency();

        data["_Ver"] = mVersion;

        data["Name"] = mName;
        data["AvatarID"] = mAvatar;
        data["TotalPower"] = mTotalPower;
        data["Tutorial"] = mTutorial;
        data["Level"] = mLevel;
        data["Exp"] = mExp;

        data["Gold"] = mGold;
        data["AGold"] = mAGold;
        data["MGold"] = mMGold;
        data["RaidTicket"] = mRaidTicket;
        data["Diamond"] = mDiamond;
        data["DailyBonus"] = mDailyBonus;

        data["VIP"] = mVIP.SaveJSON();

        data["Arena2"] = mAssault.SaveJSON();

        data["Mine"] = mMine.SaveJSON();

        data["Arena"] = mArena.SaveJSON();
        data["Campaign"] = mCampaign.SaveJSON(new Dictionary<string, object>());
        data["Assault"] = mCrusade.SaveJSON();

        List<object> listHero = new List<object>();
        for (int i = 0; i < mListHero.Count; i++)
            listHero.Add(mListHero[i].SaveJSON());
        data["ListHero"] = listHero;

        List<object> listPet = new List<object>();
        for (int i = 0; i < mListPet.Count; i++)
            listPet.Add(mListPet[i].SaveJSON());
        data["ListPet"] = listPet;

        List<object> listItem = new List<object>();
        for (int i = 0; i < mListItem.Count; i++)
        {
            Dictionary<string, object> jItem = new Dictionary<string, object>();
            mListItem[i].SaveJSON(jItem);
            listItem.Add(jItem);
        }
        data["ListItem"] = listItem;

        data["gemid"] = GemIDList;
    }

    /// <summary>
    /// Expects {"profile": {"m_Data": {...}}} and returns false without loading anything if either
    /// layer is missing. A missing "_Ver" swaps in the template profile, and a newer version quits
    /// the app. Versions 1 to 3 are upgraded step by step. isSkipCheckVersion skips all of this.
    /// isNeedReUpload tells the caller that currencies and characters were pushed to the server.
    /// </summary>
    public bool LoadJSON(Dictionary<string, object> data, out bool isNeedReUpload, bool isSkipCheckVersion = false)
    {
        isNeedReUpload = false;

        if (data.ContainsKey("profile"))
            data = data["profile"] as Dictionary<string, object>;
        else
            return false; // server did not respond with correct userprofile data

        if (data.ContainsKey("m_Data"))
            data = data["m_Data"] as Dictionary<string, object>;
        else
        {
            return false; // server did not respond with correct userprofile data
        }

        //make sure this account is valid
        if (!isSkipCheckVersion)
        {
            if (!data.ContainsKey("_Ver"))
            {
                data = GetDefaultProfile();
                isNeedReUpload = true;
            }
            else
            {
                mVersion = int.Parse(data["_Ver"].ToString());
                if (mVersion > PROFILE_VERSION)
                {
                    Debug.Log("old profile version -> quit");
                    Application.Quit(); // an older app should not touch this account to avoid inconsistency data
                    return false;
                }

                // Upgrades run in ascending order and fall through to version 4 data; for example,
                // version 2 runs the 2-to-3 step and then the 3-to-4 step.
                if (mVersion == 1)
                {
                    ConvertVersion1_2(data);
                    ConvertVersion2_3(data);
                    ConvertVersion3_4(data);
                    isNeedReUpload = true;
                }
                else if (mVersion == 2)
                {
                    ConvertVersion2_3(data);
                    ConvertVersion3_4(data);
                    isNeedReUpload = true;
                }
                else if (mVersion == 3)
                {
                    ConvertVersion3_4(data);
                    isNeedReUpload = true;
                }
            }
        }

        // Set whatever version was read, so SaveJSON always writes the current version.
        mVersion = PROFILE_VERSION;
        UpdateProfile(data);

        if (isNeedReUpload)
        {
            JServerManager.Instance.UpdateAllCurrency();
            JServerManager.Instance.UpdateAllCharacter();
        }

        return true;
    }

    /// <summary>
    /// Merges rather than replaces: only keys that are present are applied, so partial data updates
    /// just those fields. Numbers are parsed through ToString, which accepts the boxed integer
    /// types JSON parsing produces. Currency fields emit their new values, characters and tasks are
    /// matched by ID, gems and recipes are rebuilt, and hero notification counts are recomputed at
    /// the end.
    /// </summary>
    public void UpdateProfile(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Name"))
            mName = data["Name"].ToString();

        if (data.ContainsKey("Avatar"))
            mAvatar = int.Parse(data["Avatar"].ToString());

        if (data.ContainsKey("TotalPower"))
            mTotalPower = int.Parse(data["TotalPower"].ToString());

        if (data.ContainsKey("Tutorial"))
            mTutorial = int.Parse(data["Tutorial"].ToString());

        if (data.ContainsKey("Level"))
            mLevel = ushort.Parse(data["Level"].ToString());

        if (data.ContainsKey("Exp"))
            mExp = int.Parse(data["Exp"].ToString());

        if (data.ContainsKey("Gold"))
        {
            mGold = int.Parse(data["Gold"].ToString());
            Emit(EProperties.Gold, mGold);
        }

        if (data.ContainsKey("AGold"))
        {
            mAGold = int.Parse(data["AGold"].ToString());
            Emit(EProperties.AGold, mAGold);
        }

        if (data.ContainsKey("MGold"))
        {
            mMGold = int.Parse(data["MGold"].ToString());
            Emit(EProperties.MGold, mMGold);
        }

        if (data.ContainsKey("RaidTicket"))
        {
            mRaidTicket = int.Parse(data["RaidTicket"].ToString());
        }

        if (data.ContainsKey("ArenaTicket"))
        {
            // A present but null ticket value counts as zero and is still emitted.
            if (data["ArenaTicket"] == null)
                mAssaultTicket = 0;
            else
                mAssaultTicket = int.Parse(data["ArenaTicket"].ToString());

            Emit(EProperties.AssaultTicket, mAssaultTicket);
        }

        if (data.ContainsKey("CrusadeTicket"))
        {
            if (data["CrusadeTicket"] == null)
                mCrusadeTicket = 0;
            else
                mCrusadeTicket = int.Parse(data["CrusadeTicket"].ToString());
            Emit(EProperties.CrusadeTicket, mCrusadeTicket);
        }

        if (data.ContainsKey("CrusadeSpecialTicket"))
        {
            if (data["CrusadeSpecialTicket"] == null)
                mCrusadeSpecialTicket = 0;
            else
                mCrusadeSpecialTicket = int.Parse(data["CrusadeSpecialTicket"].ToString());
            Emit(EProperties.CrusadeSpecialTicket, mCrusadeSpecialTicket);
        }

        if (data.ContainsKey("GuildCoin"))
        {
            mGuildCoin = int.Parse(data["GuildCoin"].ToString());
            Emit(EProperties.GuildCoin, mGuildCoin);
        }

        if (data.ContainsKey("GuildWish"))
        {
            mGuildWish = int.Parse(data["GuildWish"].ToString());
        }

        if (data.ContainsKey("GuildReply"))
        {
            mGuildReply = int.Parse(data["GuildReply"].ToString());
        }

        if (data.ContainsKey("LGTicket"))
        {
            if (data["LGTicket"] == null)
                mLGTicket = 0;
            else
                mLGTicket = int.Parse(data["LGTicket"].ToString());
            Emit(EProperties.LGTicket, mLGTicket);
        }

        if (data.ContainsKey("LGTicket"))
        {
            if (data["LGTicket"] == null)
                mLGTicket = 0;
            else
                mLGTicket = int.Parse(data["LGTicket"].ToString());
            Emit(EProperties.LGTicket, mLGTicket);
        }

        if (data.ContainsKey("LDTicket"))
        {
            if (data["LDTicket"] == null)
                mLDTicket = 0;
            else
                mLDTicket = int.Parse(data["LDTicket"].ToString());
            Emit(EProperties.LDTicket, mLDTicket);
        }

        if (data.ContainsKey("Diamond"))
        {
            mDiamond = int.Parse(data["Diamond"].ToString());
            Emit(EProperties.Diamond, mDiamond);
        }

        // Cleared first so an update without "_Stat._sum.dailyBonus" reports zero.
        mDailyBonus = 0;

        if (data.ContainsKey("_Stat"))
        {
            // "_Stat" must be a dictionary; its "_sum.dailyBonus" value is also cached through
            // CUserCache before the whole block goes to mStats.
            Dictionary<string, object> jStat = (Dictionary<string, object>)data["_Stat"];
            if (jStat.ContainsKey("_sum"))
            {
                Dictionary<string, object> jSum = (Dictionary<string, object>)jStat["_sum"];
                if (jSum.ContainsKey("dailyBonus"))
                {
                    mDailyBonus = int.Parse(jSum["dailyBonus"].ToString());
                    CUserCache.SetDailyBonus(mDailyBonus);
                }
            }
            mStats.LoadJSON(jStat);
        }

        if (data.ContainsKey("Energy"))
        {
            mEnergy.LoadJSON((Dictionary<string, object>)data["Energy"]);
            Emit(EProperties.Energy, mEnergy.Quantity);
        }

        if (data.ContainsKey("SkillPoint"))
        {
            mSkillPoint.LoadJSON((Dictionary<string, object>)data["SkillPoint"]);
        }

        if (data.ContainsKey("VIP"))
            mVIP.LoadJSON((Dictionary<string, object>)data["VIP"]);

        // "Arena2" takes priority; the "Assault" block is read only when "Arena2" is absent.
        if (data.ContainsKey("Arena2"))
            mAssault.LoadJSON((Dictionary<string, object>)data["Arena2"]);
        else if (data.ContainsKey("Assault"))
            mAssault.LoadJSON((Dictionary<string, object>)data["Assault"]);

        if (data.ContainsKey("Mine"))
            mMine.LoadJSON((Dictionary<string, object>)data["Mine"]);

        if (data.ContainsKey("Arena"))
            mArena.LoadJSON((Dictionary<string, object>)data["Arena"]);
        if (data.ContainsKey("Campaign"))
            mCampaign.LoadJSON((Dictionary<string, object>)data["Campaign"]);
        if (data.ContainsKey("CRUSADE"))
            mCrusade.LoadJSON((Dictionary<string, object>)data["CRUSADE"]);

        if (data.ContainsKey("ListHero"))
        {
            // Matching goes through GetCharacter, so an ID routes by its first letter. New heroes
            // get their power computed and a snapshot added to mListOldChar. Existing ones reload
            // in place and send one analytics report when their level rises above the snapshot's.
            List<object> listHero = (List<object>)data["ListHero"];
            for (int i = 0; i < listHero.Count; i++)
            {
                Dictionary<string, object> jHero = listHero[i] as Dictionary<string, object>;

                JCharacter myHero = GetCharacter(jHero["_ID"].ToString());
                if (myHero == null)
                {
                    myHero = new JCharacter(jHero);
                    mListHero.Add(myHero);
                    myHero.UpdatePower(false);

                    JCharacter TempHero = new JCharacter(jHero);
                    mListOldChar.Add(TempHero);
                }
                else
                {
                    myHero.LoadJSON(jHero);
                    for (int j = 0; j < mListOldChar.Count; j++)
                    {
                        if (mListOldChar[j]._ID.Equals(jHero["_ID"].ToString()))
                        {
                            if (mListOldChar[j].Level < myHero.Level)
                            {
                                mListOldChar[j].Level = myHero.Level;
                                SendProgressionCharLvUpAnalyticReport(myHero);
                            }
                            break;
                        }
                    }

                    
                }
            }
        }

        if (data.ContainsKey("ListPet"))
        {
            // Same merge and level-up reporting as the hero loop, except new pets do not get
            // UpdatePower.
            List<object> listPet = (List<object>)data["ListPet"];
            for (int i = 0; i < listPet.Count; i++)
            {
                Dictionary<string, object> jPet = listPet[i] as Dictionary<string, object>;

                JCharacter myPet = GetCharacter(jPet["_ID"].ToString());
                if (myPet == null)
                {
                    myPet = new JCharacter(jPet);
                    mListPet.Add(myPet);

                    JCharacter TempHero = new JCharacter(jPet);
                    mListOldChar.Add(TempHero);
                }
                else
                {
                    myPet.LoadJSON(jPet);

                    for (int j = 0; j < mListOldChar.Count; j++)
                    {
                        if (mListOldChar[j]._ID.Equals(jPet["_ID"].ToString()))
                        {
                            if (mListOldChar[j].Level < myPet.Level)
                            {
                                mListOldChar[j].Level = myPet.Level;
                                SendProgressionCharLvUpAnalyticReport(myPet);
                            }
                            break;
                        }
                    }
                }
            }
        }

        if (data.ContainsKey("ListItem"))
        {
            // Here "ListItem" is a dictionary of item ID to quantity. Null pairs and gem or tablet
            // IDs are skipped, and the quantity replaces the stored count rather than adding to
            // it.
            Dictionary<string, object> listItem = (Dictionary<string, object>)data["ListItem"];
            foreach (KeyValuePair<string, System.Object> valuePair in listItem)
            {
                if (valuePair.Value == null || valuePair.Key == null)
                    continue;

                string itemID = valuePair.Key.ToString();

                if (itemID.Contains("gem"))
                    continue;

                if (itemID.Contains("tab"))
                    continue;


                JItem item = GetItem(itemID);
                if (item == null)
                {
                    item = new JItem(itemID);
                    mListItem.Add(item);
                }

                item.SetQuantity(int.Parse(valuePair.Value.ToString()));
                
            }
        }

        if (data.ContainsKey("debugSuccess"))
        {
            // A fraction shown as a rounded percentage; for example, 0.756 logs 76.
            var val = float.Parse(data["debugSuccess"].ToString());
            int value = Mathf.RoundToInt(val * 100);

            Debug.Log("Success Rate: " + value);
        }

        if (data.ContainsKey("Gem"))
        {
            // The gem list is emptied before it is rebuilt, so GetItem can find only a gem added
            // earlier in this same list; a repeated _id reloads that entry instead of adding a
            // second one.
            CArtisan.Instance.HasChangeGemCount++;

            mListGem.Clear();
            List<object> listGem = (List<object>)data["Gem"];
            for (int i = 0; i < listGem.Count; i++)
            {
                Dictionary<string, object> jGem = listGem[i] as Dictionary<string, object>;
                if (!jGem.ContainsKey("_id"))
                    continue;

                string _id = jGem["_id"].ToString();
                JGem item = GetItem(_id) as JGem;

                if (item == null)
                {
                    item = new JGem();
                    mListGem.Add(item);
                }

                item.LoadJSON(jGem);
            }
        }

        if (data.ContainsKey("gemid") && data["gemid"] != null)
        {
            // Replaced by the incoming list object itself.
            mGemIDList = new List<object>();
            mGemIDList = (List<object>)(data["gemid"]);
        }

        if (data.ContainsKey("Tablet"))
        {
            CArtisan.Instance.HasChangeRecipeCount++;

            // Rebuilt the same way as gems; "_id" entries become JRecipe objects, and the
            // artisan's recipe change counter is bumped.
            mListRecipe.Clear();
            List<object> listRecipe = (List<object>)data["Tablet"];
            for (int i = 0; i < listRecipe.Count; i++)
            {
                Dictionary<string, object> jRcp = listRecipe[i] as Dictionary<string, object>;
                if (!jRcp.ContainsKey("_id"))
                    continue;

                string _id = jRcp["_id"].ToString();
                JRecipe item = GetItem(_id) as JRecipe;
                if (item == null)
                {
                    item = new JRecipe();
                    mListRecipe.Add(item);
                }

                item.LoadJSON(jRcp);
            }
        }

        if (data.ContainsKey("ListTask"))
        {
            // New tasks are kept only when their Info resolves; existing tasks reload in place,
            // and the quest manager is told to refresh afterwards.
            List<object> listTask = (List<object>)data["ListTask"];
            for (int i = 0; i < listTask.Count; i++)
            {
                Dictionary<string, object> jTask = listTask[i] as Dictionary<string, object>;
                JTask task = GetTask(jTask["_ID"].ToString());
                if (task == null)
                {
                    task = new JTask();
                    task.LoadJSON(jTask);
                    if (task.Info != null)
                        mTaskList.Add(task);
                }
                else
                    task.LoadJSON(jTask);
            }
            JQuestManager.Instance.OnQuestListRefresh();
        }

        if (data.ContainsKey("ListEvTask"))
        {
            // Unlike "ListTask", new event tasks are added even when their Info does not resolve.
            List<object> listTask = (List<object>)data["ListEvTask"];
            for (int i = 0; i < listTask.Count; i++)
            {
                Dictionary<string, object> jTask = listTask[i] as Dictionary<string, object>;
                JTask task = GetTask(jTask["_ID"].ToString());
                if (task == null)
                {
                    task = new JTask();
                    task.LoadJSON(jTask);
                    mTaskList.Add(task);
                }
                else
                    task.LoadJSON(jTask);
            }
            JQuestManager.Instance.OnQuestListRefresh();
        }

        //MOBA
        if (data.ContainsKey("GlobalGift"))
            mGlobalGift.LoadJSON(data["GlobalGift"] as Dictionary<string, object>);

        if (data.ContainsKey("ShopPack"))
            mShopPacks.LoadJSON(data["ShopPack"] as List<object>);

        if (data.ContainsKey("_CurrencyBlock"))
            mCurrencyBlock.LoadJSON(data["_CurrencyBlock"] as Dictionary<string, object>);

        // Runs last so the counts reflect the heroes and items loaded above.
        UpdateHeroNotificationCheck();
    }

    /// <summary>
    /// Pads the account level to three digits (7 gives "007", 42 gives "042", 123 stays "123") and
    /// the VIP grade to two (3 gives "03"). The rule and its data are appended to two separate
    /// lists on the analytics manager in the same step, which keeps each rule and its data at the
    /// same index.
    /// </summary>
    private void SendProgressionCharLvUpAnalyticReport(JCharacter character)
    {
        string typeEvent = "Progression_Character";
        string atEvent = "LevelUp";
        string pLevel = (JUserProfile.Instance.Level < 10) ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        pLevel = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : pLevel;
        string pUserGrade = (JUserProfile.Instance.VIP._VIP < 10) ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string pCharId = character._ID;
        string pCharName = character.TrackingID;
        string pCharLv = character.Level.ToString();

        CProgressionCharLvUpReportData progressionCharLvUpReportData = new CProgressionCharLvUpReportData(typeEvent, atEvent, pLevel, pUserGrade, pCharId, pCharName, pCharLv);
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportProgressionCharLvUp);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(progressionCharLvUpReportData);
    }

    /// <summary>
    /// Refreshes each hero's item slot status, then adds one for each of the equip, star and grade
    /// checks that passes, so one hero can add up to three.
    /// </summary>
    public void UpdateHeroNotificationCheck()
    {
        NumHeroCanEquipItem = 0;

        for (int i = 0; i < mListHero.Count; i++)
        {
            JCharacter hero = mListHero[i];
            hero.UpdateItemSlotStatus();
            if (mListHero[i].CheckCanEquip())
            {
                NumHeroCanEquipItem++;
            }

            if (mListHero[i].CheckCanEvolveStar())
            {
                NumHeroCanEquipItem++;
            }

            if (mListHero[i].CheckCanEvolveGrade())
            {
                NumHeroCanEquipItem++;
            }
        }
    }

    /// <summary>
    /// Loads the profile template through CDlcUtility, stamps it with PROFILE_VERSION and uses the
    /// account username as the name.
    /// </summary>
    private Dictionary<string, object> GetDefaultProfile()
    {
        Debug.LogError("New profile with version " + PROFILE_VERSION);

        string data = CDlcUtility.GetConfig("Configs/Database/UserProfileTemplate");
        Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;
        json["_Ver"] = PROFILE_VERSION;
        json["Name"] = JAccount.Instance._Username;
        return json;
    }

    /// <summary>
    /// Copies only the "Arena2" section from the version 2 update config.
    /// </summary>
    private void ConvertVersion1_2(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 1 to 2: add data ArenaV2");

        Dictionary<string, object> dataVersion2 = GetDataVersion(2);
        data["Arena2"] = dataVersion2["Arena2"];
    }

    /// <summary>
    /// Replaces "Arena2" with the whole version 3 update config dictionary.
    /// </summary>
    private void ConvertVersion2_3(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 2 to 3: edit data ArenaV2");

        Dictionary<string, object> dataVersion3 = GetDataVersion(3);
        data["Arena2"] = dataVersion3;
    }

    /// <summary>
    /// Appends every "NewHero" entry from the version 4 config to the existing "ListHero" list in
    /// place; UpdateProfile later merges them by ID.
    /// </summary>
    private void ConvertVersion3_4(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 3 to 4");

        Dictionary<string, object> dataVersion4 = GetDataVersion(4);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> newHeroList = (List<object>)dataVersion4["NewHero"];

        for (int i = 0; i < newHeroList.Count; i++)
            listHero.Add(newHeroList[i]);
        data["ListHero"] = listHero;
    }

    private void ConvertVersion30_31(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 30 to 31");

        Dictionary<string, object> dataVersion = GetDataVersion(31);
        data["VIP"] = dataVersion["VIP"];
        data["MOBA"] = dataVersion["MOBA"];
    }

    private void ConvertVersion31_32(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 31 to 32");

        Dictionary<string, object> dataVersion = GetDataVersion(32);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> newHeroList = (List<object>)dataVersion["NewHero"];

        for (int i = 0; i < newHeroList.Count; i++)
            listHero.Add(newHeroList[i]);

        data["ListHero"] = listHero;
    }

    private void ConvertVersion32_33(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 32 to 33");

        List<object> listHero = (List<object>)data["ListHero"];

        for (int i = 0; i < listHero.Count; i++)
        {
            Dictionary<string, object> heroMap = (Dictionary<string, object>)(listHero[i]);
            if (!heroMap.ContainsKey("SkillExtra"))
                heroMap.Add("SkillExtra", string.Empty);
        }
    }

    private void ConvertVersion33_35(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 33/34 to 35");
    }

    private void ConvertVersion35_36(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 35 to 36");

        List<object> listHero = (List<object>)data["ListHero"];

        for (int i = 0; i < listHero.Count; i++)
        {
            Dictionary<string, object> heroMap = (Dictionary<string, object>)(listHero[i]);
            if (!heroMap.ContainsKey("GemTablet"))
                heroMap.Add("GemTablet", null);
        }
    }

    private void ConvertVersion36_37(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 36 to 37");

        Dictionary<string, object> dataVersion = GetDataVersion(37);
        data["SkillPoint"] = dataVersion["SkillPoint"];
    }

    private void ConvertVersion37_38(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 37 to 38");

        Dictionary<string, object> dataVersion = GetDataVersion(38);
        data["MOBA"] = dataVersion["MOBA"];
    }

    private void ConvertVersion38_40(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 38/39 to 40");

        Dictionary<string, object> dataVersion = GetDataVersion(38);
        data["MOBA"] = dataVersion["MOBA"];
        data["Diamond"] = 9999;
    }

    private void ConvertVersion40_41(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 40 to 41");

        Dictionary<string, object> dataVersion = GetDataVersion(41);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> newHeroList = (List<object>)dataVersion["NewHero"];

        for (int i = 0; i < newHeroList.Count; i++)
            listHero.Add(newHeroList[i]);

        data["ListHero"] = listHero;
    }

    private void ConvertVersion41_42(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 41 to 42");

        Dictionary<string, object> dataVersion = GetDataVersion(42);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> newHeroList = (List<object>)dataVersion["NewHero"];

        for (int i = 0; i < newHeroList.Count; i++)
            listHero.Add(newHeroList[i]);

        data["ListHero"] = listHero;
    }

    private void ConvertVersion42_43(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 42 to 43");

        Dictionary<string, object> dataVersion = GetDataVersion(43);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> newHeroList = (List<object>)dataVersion["NewHero"];

        for (int i = 0; i < newHeroList.Count; i++)
            listHero.Add(newHeroList[i]);

        data["ListHero"] = listHero;
    }

    private void ConvertVersion43_44(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 43 to 44");
        Dictionary<string, object> dataVersion = null;
        int random = CGameUtility.RandomInRange(1, 100) % 6;
        if (random == 0)
            dataVersion = GetDataVersion(4401);
        else if (random == 1)
            dataVersion = GetDataVersion(4402);
        else if (random == 2)
            dataVersion = GetDataVersion(4403);
        else if (random == 3)
            dataVersion = GetDataVersion(4404);
        else if (random == 4)
            dataVersion = GetDataVersion(4405);
        else
            dataVersion = GetDataVersion(4406);


        List<object> listPet = (List<object>)dataVersion["ListPet"];
        data["ListPet"] = dataVersion["ListPet"];

        //ConvertData Arena(/New Assault)
        if (data.ContainsKey("Arena"))
        {
            JArena arena = new JArena();
            arena.LoadJSON((Dictionary<string, object>)(data["Arena"]));
            arena.SetDefenseTeam("h1".Split('|'));
            data["Arena"] = arena.SaveJSON();
            CUserCache.SetArenaTeamAttack("h1".Split('|'));
        }
    }

    private void ConvertVersion44_45(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 44 to 45");

        data["RaidTicket"] = 100;
    }

    private void ConvertVersion45_46(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 45 to 46: free soul stone & raid ticket");

        data["RaidTicket"] = CGameUtility.RandomInRange(100, 200);

        List<object> ListItem = (List<object>)data["ListItem"];
        for (int i = 1; i < 10; i++)
        {
            var itemAdd = new JItem("sou_h_00" + i, CGameUtility.RandomInRange(1, 200));
            ListItem.Add(itemAdd.SaveJSON(new Dictionary<string, object>()));
        }

        for (int i = 10; i < 20; i++)
        {
            var itemAdd = new JItem("sou_h_0" + i, CGameUtility.RandomInRange(1, 200));
            ListItem.Add(itemAdd.SaveJSON(new Dictionary<string, object>()));
        }

        data["ListItem"] = ListItem;
    }

    private void ConvertVersion46_47(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 46 to 47: free soul stone");

        List<object> ListItem = (List<object>)data["ListItem"];
        //1 - 19 normal soul stones
        for (int i = 1; i < 20; i++)
        {
            var itemAdd = new JItem("sou_h" + i, CGameUtility.RandomInRange(1, 100));
            ListItem.Add(itemAdd.SaveJSON(new Dictionary<string, object>()));
        }

        //1 - 5 Pet soul stones
        for (int i = 1; i < 6; i++)
        {
            var itemAdd = new JItem("sou_p" + i, CGameUtility.RandomInRange(1, 200));
            ListItem.Add(itemAdd.SaveJSON(new Dictionary<string, object>()));
        }

        data["ListItem"] = ListItem;
    }

    private void ConvertVersion0_1(Dictionary<string, object> data)
    {
        Debug.LogError("Update version from 0 to 1: random hero");

        List<string> allowHeroID = new List<string>();
        List<string> allowHeroIDExtend = new List<string>();

        allowHeroID.Clear();
        allowHeroID.AddRange("h2|h3|h5|h15|h16|h17|h18|h19".Split('|'));
        allowHeroIDExtend.Add(allowHeroID[Random.Range(0, allowHeroID.Count)]);

        allowHeroID.Clear();
        allowHeroID.AddRange("h4|h13|h14".Split('|'));
        allowHeroIDExtend.Add(allowHeroID[Random.Range(0, allowHeroID.Count)]);

        allowHeroID.Clear();
        allowHeroID.AddRange("h1|h6|h7|h8|h9|h10|h11|h12".Split('|'));
        allowHeroIDExtend.Add(allowHeroID[Random.Range(0, allowHeroID.Count)]);


        List<string> allowPetIDExtend = new List<string>();

        allowHeroID.Clear();
        allowHeroID.AddRange("p1|p2|p3|p4".Split('|'));
        allowPetIDExtend.Add(allowHeroID[Random.Range(0, allowHeroID.Count)]);

        List<object> listHero = (List<object>)data["ListHero"];
        List<object> listHeroEx = new List<object>();
        for (int i = 0; i < listHero.Count; i++)
        {
            JCharacter tempHero = new JCharacter((Dictionary<string, object>)listHero[i]);
            if (allowHeroIDExtend.Contains(tempHero._ID))
            {
                listHeroEx.Add((Dictionary<string, object>)listHero[i]);
            }
        }
        data["ListHero"] = listHeroEx;

        List<object> listPet = (List<object>)data["ListPet"];
        List<object> listPetEx = new List<object>();
        for (int i = 0; i < listPet.Count; i++)
        {
            JCharacter tempHero2 = new JCharacter((Dictionary<string, object>)listPet[i]);
            if (allowPetIDExtend.Contains(tempHero2._ID))
            {
                listPetEx.Add((Dictionary<string, object>)listPet[i]);
            }
        }
        data["ListPet"] = listPetEx;
    }

    /// <summary>
    /// Builds the config path by appending the number, so 4 reads "Configs/Database/_update_v4".
    /// The result is null when the text is not a JSON object.
    /// </summary>
    Dictionary<string, object> GetDataVersion(int version)
    {
        string data = CDlcUtility.GetConfig("Configs/Database/_update_v" + version);
        Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;
        return json;
    }
    #endregion //IMPORT/EXPORT - JSON

    #region PROPERTIES
    public int _Version { get { return mVersion; } }

    /// <summary>
    /// Reloads from config whenever the cached entry's level differs from mLevel, so level changes
    /// made elsewhere are picked up on the next read.
    /// </summary>
    public JUserProfileLevelInfo LevelInfo
    {
        get
        {
            if (mLevelInfo == null || mLevelInfo._Level != mLevel)
                mLevelInfo = CDataManager.Instance.GetUserProfileLevelInfo(mLevel);
            return mLevelInfo;
        }
    }
    /// <summary>
    /// Same lazy refresh as LevelInfo, keyed on the avatar index.
    /// </summary>
    public JAccountAvatarInfo AvatarInfo
    {
        get
        {
            if (mAvatarInfo == null || mAvatar != mAvatarInfo._Index)
                mAvatarInfo = CDataManager.Instance.GetAccountAvatarInfo(mAvatar);
            return mAvatarInfo;
        }
    }

    public string Name { get { return mName; } }

    public int Tutorial { get { return mTutorial; } set { mTutorial = value; } }
    public int TotalPower { get { return mTotalPower; } set { mTotalPower = value; } }

    public ushort Level { get { return mLevel; } }
    public int Exp { get { return mExp; } }

    public int Gold { get { return mGold; } }
    public int MGold { get { return mMGold; } }
    public int AGold { get { return mAGold; } }

    public int RaidTicket { get { return mRaidTicket; } }

    public int AssaultTicket { get { return mAssaultTicket; } }
    public int CrusadeTicket { get { return mCrusadeTicket; } }
    public int CrusadeSpecialTicket { get { return mCrusadeSpecialTicket; } }

    public int GuildCoin { get { return mGuildCoin; } }
    public int GuildWish { get { return mGuildWish; } }
    public int GuildReply { get { return mGuildReply; } }

    public int LGTicket { get { return mLGTicket; } }
    public int LDTicket { get { return mLDTicket; } }

    public int Diamond { get { return mDiamond; } }
    public int DailyBonus { get { return mDailyBonus; } }

    public JEnergy Energy { get { return mEnergy; } }
    public JSkillPoint SkillPoint { get { return mSkillPoint; } }

    public JVIP VIP { get { return mVIP; } }

    public JGuild Guild { get { return mGuild; } }
    public JGuildWar GuildWar { get { return mGuildWar; } }

    public JArena Arena { get { return mArena; } }

    public JAssault Assault { get { return mAssault; } }

    public JMine Mine
    {
        get
        {
            if (mMine == null)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("BeginTime", "0");
                data.Add("ShieldTime", "0");
                data.Add("TotalPack", 0);
                mMine = new JMine(data);
            }
            return mMine;
        }
    }
    public JCurrencyBlock CurrencyBlock { get { return mCurrencyBlock; } }

    public JAssaultMatch AssaultMatch { get { return mAssaultMatch; } }

    public JCampaign Campaign { get { return mCampaign; } }
    public JCrusade Crusade { get { return mCrusade; } }

    public List<JCharacter> ListHero { get { return mListHero; } }
    public List<JCharacter> ListPet { get { return mListPet; } }
    /// <summary>
    /// Builds a new list on every read, in the order items, gems, recipes. Changing the returned
    /// list leaves the profile unchanged, but its entries are the same item objects the profile
    /// holds.
    /// </summary>
    public List<JItem> ListItem
    {
        get
        {
            List<JItem> listItem = new List<JItem>();
            listItem.AddRange(mListItem);
            listItem.AddRange(mListGem);
            listItem.AddRange(mListRecipe);
            return listItem;
        }
    }

    public JReward CurReward { get { return mCurReward; } }
    public List<Dictionary<string, object>> ListRewardJson { get { return mListRewardJson; } }

    public List<Dictionary<string, object>> ListVIPBonusReward { get { return mListVIPBonusReward; } }

    /// <summary>
    /// The setter replaces the whole list that GetTask and UpdateProfile work on.
    /// </summary>
    public List<JTask> ListTask { get { return mTaskList; } set { mTaskList = value; } }

    public JLeaderboard Leaderboard { get { return mLeaderboard; } set { mLeaderboard = value; } }

    public List<object> GemIDList {
        get
        {
            return this.mGemIDList;
        }

        set
        {
            this.mGemIDList = value;
        }
    }

    public JStats Stats { get { return mStats; } }
    #endregion //PROPERTIES

    



    #region SINGLETON
    private static JUserProfile mInstance;
    /// <summary>
    /// Null until CreateInstance runs; the methods here that read through Instance need it set
    /// first.
    /// </summary>
    public static JUserProfile Instance
    {
        get { return mInstance; }
    }
    #endregion
    /// <summary>
    /// Each call replaces the static instance, so the last profile to call this becomes the one
    /// every Instance reader sees.
    /// </summary>
    public void CreateInstance()
    {
        mInstance = this;
    }
}
