/*
 * Holds one owned character's changing progress (level, experience, quality, star, grade, six
 * equipment slot stars and five skills) and derives its combat power, sort key and upgrade
 * eligibility from it. Static table rows come lazily from CDataManager and are fetched again
 * whenever the matching progress value no longer agrees with the cached row. Changes that affect
 * power set a dirty flag, and UpdatePower recomputes only while that flag is set unless forced,
 * then raises OnPowerChange. State goes out through SaveJSON and comes back through LoadJSON. Both
 * constructors run Init first so the skill list and bonus containers exist before any loading.
 * UpdateItemSlotStatus must run before slot states or CanStarUp are read.
 */
using System;
using System.Collections.Generic;
using MOBA;

public class JCharacter {
    /// <summary>
    /// Orders characters ascending by SortValue, which is only current after UpdateSortValue has
    /// run.
    /// </summary>
    public class CompareUtility : IComparer<JCharacter>  {
        public CompareUtility() {
        }
        
        public int Compare(JCharacter a, JCharacter b) {
            return a.SortValue.CompareTo(b.SortValue);
        }
    }

    /// <summary>
    /// HasItem is an alias with the same underlying value as Equiped, so the two compare equal.
    /// </summary>
    public enum EItemSlotStatus : int {
        Equiped,
        CanEquip,
        NeedLevelUp,
        NotReady,
        HasItem = Equiped,
    }

    /// <summary>
    /// These values are positions in mListSkill: Init creates the skills in this order, and
    /// SetSkillLevels uses them as indexes when reordering pet levels.
    /// </summary>
    public enum ESkillName : int {
        Ultimate,   
        Passive1,   
        Passive2,   
        Passive3,
        Passive4,
    }

    private JCharacterInfo mCharacterInfo;
    private JCharacterStatus mCharacterStatus;
    private CCharacterData mCharacterData;
    private CCharacterAdditionalAttributes mCharacterAdditionalData;    //! @Description: data bonus additional from items
    private CGemTabletData mGemTabletData;                              //! @Description: data bonus additional from gem tablet

    private JCharacterStarInfo mStarInfo;
    private JCharacterQualityInfo mQualityInfo;
    private JCharacterLevelInfo mLevelInfo;
    private JCharacterGradeInfo mGradeInfo;

    private string mID;
    private int mExp;
    private int mSortValue;
    private int mPower;
    private string mTrackingID;
    private JItem mSoulStone;

    private Dictionary<string, object> mJsonData;

    // save data
    private ushort mLevel = 1;
    private int mQuality = 1;
    private int mStar = 1;
    private int mGrade = 1;
    /// <summary>
    /// Star of the item in each of the six slots, where -1 marks an empty slot and 0 or more a
    /// filled one (EquipItem stores 0); public slot methods take 1-based slot numbers and subtract
    /// one.
    /// </summary>
    private int[] mItemStars = new int[6];

    private List<JSkill> mListSkill = new List<JSkill>();

    /// <summary>
    /// Per-slot display state, filled by UpdateItemSlotStatus and read by index through
    /// GetItemSlotStatus and CheckCanEquip.
    /// </summary>
    private EItemSlotStatus[] mItemSlotsStatus = new EItemSlotStatus[6];
    /// <summary>
    /// Dirty flag for power: set when level, quality, star, grade or slot stars change and cleared
    /// by UpdatePower; it starts true so the first UpdatePower always computes.
    /// </summary>
    private bool mIsShouldUpdatePower = true;

    /// <summary>
    /// Raised at the end of every UpdatePower run that gets past the dirty-flag check and has level
    /// data, even when the value did not change.
    /// </summary>
    public event Action OnPowerChange;

    // properties
    public JCharacterInfo Info {
        get {
            if (mCharacterInfo == null) {
                mCharacterInfo = CDataManager.Instance.GetCharacterInfo(mID);
            }
            return mCharacterInfo;
        }
    }

    /// <summary>
    /// The cached row is compared with mStar on every read and fetched again on mismatch or when
    /// none was found, so writing Star needs no separate invalidation; QualityInfo, GradeInfo and
    /// LevelInfo below follow the same pattern.
    /// </summary>
    public JCharacterStarInfo StarInfo {
        get {
            if (mStarInfo == null || mStar != mStarInfo._Star) {
                mStarInfo = CDataManager.Instance.GetCharacterStarInfo(mStar);
            }
            return mStarInfo;
        }
    }

    public JCharacterQualityInfo QualityInfo {
        get {
            if (mQualityInfo == null || mQuality != mQualityInfo._Quality) {
                mQualityInfo = CDataManager.Instance.GetCharacterQualityInfo(mQuality);
            }
            return mQualityInfo;
        }
    }

    public JCharacterGradeInfo GradeInfo {
        get {
            if (mGradeInfo == null || mGrade != mGradeInfo._Grade) {
                mGradeInfo = CDataManager.Instance.GetCharacterGradeInfo(mGrade);
            }
            return mGradeInfo;
        }
    }

    public JCharacterLevelInfo LevelInfo {
        get {
            if (mLevelInfo == null || mLevel != mLevelInfo._Level) {
                mLevelInfo = CDataManager.Instance.GetCharacterLevelInfo(mLevel);
            }
            return mLevelInfo;
        }
    }

    public JCharacterStatus Status {
        get {
            return this.mCharacterStatus;
        }
    }

    /// <summary>
    /// Fetched once per id; UpdatePower calls ApplyLevelup on it with the current level and star
    /// before reading attribute values.
    /// </summary>
    public CCharacterData LevelData {
        get {
            if (mCharacterData == null) {
                mCharacterData = CDataManager.Instance.GetCharacterData(mID, true);
            }
            return mCharacterData;
        }
    }
    
    public CCharacterAdditionalAttributes AdditionalData {
        get {
            return mCharacterAdditionalData;
        }
    }

    public CGemTabletData GemTabletData {
        get {
            return mGemTabletData;
        }
    }

    public string _ID {
        get {
            return this.mID;
        }
    }

    /// <summary>
    /// Setting Level does not mark power dirty; only LevelInfo follows it on its next read.
    /// </summary>
    public ushort Level {
        set {
            mLevel = value;
        }
        get {
            return this.mLevel;
        }
    }

    public int Exp {
        get {
            return this.mExp;
        }
    }

    public int Quality {
        get {
            return this.mQuality;
        }
        set {
            mQuality = value;
        }
    }

    public int Star {
        set {
            mStar = value;
        }
        get {
            return this.mStar;
        }
    }
    
    public int Grade {
        get {
            return this.mGrade;
        }
    }

    public int Power {
        get {
            return mPower;
        }
        set {
            mPower = value;
        }
    }

    public int SortValue {
        get {
            return this.mSortValue;
        }
    }

    public string TrackingID {
        get {
            return mTrackingID;
        }
    }

    /// <summary>
    /// A found item is kept for the life of this character, while a null lookup is tried again on
    /// the next read.
    /// </summary>
    public JItem SoulStone {
        get {
            if (mSoulStone == null) {
                mSoulStone = JUserProfile.Instance.GetItem(Info.SoulStoneID);
            }
            return mSoulStone;
        }
    }
    public List<JSkill> ListSkill {
        get {
            return this.mListSkill;
        }
    }
    /// <summary>
    /// Only recomputed at the end of UpdateItemSlotStatus.
    /// </summary>
    public bool CanStarUp {
        get; private set;
    }

    /// <summary>
    /// Must run before loading, because LoadJSON writes into the additional data, gem tablet data
    /// and the five skills created here.
    /// </summary>
    private void Init() {
        mCharacterAdditionalData = new CCharacterAdditionalAttributes(mID, JUserProfile.Instance);
        mGemTabletData = new CGemTabletData();

        // create skills
        String[] names = { "SkillUltimate", "SkillPassive1", "SkillPassive2", "SkillPassive3", "SkillPassive4" };
        // Skills are created in ESkillName order, one JSkill per key name.
        for (int i = 0; i < names.Length; i++) {
            mListSkill.Add(new JSkill(names[i]));
        }
    }
    public JCharacter(Dictionary<string, object> data) {
        Init();
        LoadJSON(data);
    }
    /// <summary>
    /// Slots start empty (-1) and experience at zero; quality keeps its field default of 1.
    /// </summary>
    public JCharacter(string id, int star, int grade, ushort level = 1) {
        Init();

        mID = id;
        mStar = star;
        mGrade = grade;
        mLevel = level;
        mExp = 0;
        for (int i = 0; i < mItemStars.Length; i++) {
            mItemStars[i] = -1;
        }
    }

    public Dictionary<string, float> GetItemBonus() {
        if (AdditionalData != null) {
            return AdditionalData.GetData();
        }
        return null;
    }

    /// <summary>
    /// Only heroes, whose id starts with 'h', have grade bonuses; the result is the attribute row
    /// for the current grade, or null when there is none.
    /// </summary>
    public Dictionary<string, object> GetGradeBonus() {
        if (!IsHero()) {
            return null;
        }

        if (Info.GradeAttributeInfo != null) {
            return Info.GradeAttributeInfo.GetGradeAttribute(mGrade);
        }
        return null;
    }

    /// <summary>
    /// Every slot is reset to NotReady first and stays so when the grade's item list does not have
    /// exactly six entries. That early return also leaves CanStarUp at its previous value.
    /// Otherwise, for each slot: any item star of 0 or more gives Equiped. An empty slot whose item
    /// the user has ready gives CanEquip when the level meets the item's RequiredLevel, else
    /// NeedLevelUp. An unknown item stays NotReady. For example, an empty slot whose item requires
    /// level 20, on a level 18 character, becomes NeedLevelUp.
    /// </summary>
    public void UpdateItemSlotStatus() {
        String[] listItemID = Info.GetGradeItemIDs(Grade);
        for (byte i = 0; i < 6; i++) {
            mItemSlotsStatus[i] = EItemSlotStatus.NotReady;
        }
        
        if (listItemID.Length != 6) {
            return;
        }
        JUserProfile profile = JUserProfile.Instance;
        for (byte i = 0; i < 6; i++) {
            // GetStarOfItem takes 1-based slot numbers, hence i + 1.
            int itemStar = GetStarOfItem(i + 1);
            string itemID = listItemID[i];
            
            if (itemStar >= 0) {
                mItemSlotsStatus[i] = EItemSlotStatus.Equiped;
                continue;
            }

            JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(itemID);
            if (itemInfo == null) {
                continue;
            }
            
            if (profile.GetReadyItem(itemID)) {
                if (Level >= itemInfo.RequiredLevel) {
                    mItemSlotsStatus[i] = EItemSlotStatus.CanEquip;
                }
                else {
                    mItemSlotsStatus[i] = EItemSlotStatus.NeedLevelUp;
                }
            }
        }

        CanStarUp = false;
        if (StarInfo == null) {
            return;
        }
        // Star-up needs at least the current star row's UpgradeSoul soul stones and a star below
        // the current quality's cap.
        if (SoulStone != null && SoulStone.Quantity >= StarInfo.UpgradeSoul && mStar < QualityInfo.MaxStar) {
            CanStarUp = true;
        }
    }

    /// <summary>
    /// Unlike the slot methods this takes a 0-based index; indexes out of range report NotReady.
    /// </summary>
    public EItemSlotStatus GetItemSlotStatus(int index) {
        if (index >= 0 && index < mItemSlotsStatus.Length) {
            return mItemSlotsStatus[index];
        }
        return EItemSlotStatus.NotReady;
    }

    /// <summary>
    /// The character kind is the first character of the id, so the id must be non-empty.
    /// </summary>
    public bool IsHero() {
        return mID[0] == 'h';
    }

    public bool IsPet() {
        return mID[0] == 'p';
    }

    /// <summary>
    /// Power is the weighted sum, over each attribute named in the power table, of (base value at
    /// current level and star + item bonus + grade bonus + quality bonus) × weight. Each skill then
    /// adds its level × its info's Power, and the total is truncated to int. Passing true
    /// recomputes even when not dirty. Without a power table the flag is still cleared and the
    /// event still fires; without level data it returns early and leaves the flag set.
    /// </summary>
    public void UpdatePower(bool isMandaroty = false) {
        if (!isMandaroty && !mIsShouldUpdatePower) {
            return;
        }
        JPowerInfo powerInfo = CDataManager.Instance.PowerInfo;
        if (powerInfo != null) {
            float power = 0;

            CCharacterData chracterData = LevelData;
            if (chracterData == null) {
                return;
            }
            chracterData.ApplyLevelup(mLevel, mStar);

            Dictionary<string, object> dictGradeBonus = GetGradeBonus();                    // grade bonus data
            Dictionary<string, object> dictQualityBonus = chracterData.GetQualityBonus(mQuality);    // quality bonus data
            
            foreach (var attribute in powerInfo.Data) {
                // Each power-table key is an EEntityDataFields name; the same string key is used
                // to look up the grade and quality dictionaries.
                EEntityDataFields attributeEnum = (EEntityDataFields)(byte)JEnumParser.ParseEnum(typeof(EEntityDataFields), attribute.Key);

                // fix item bonus.
                float attributeItemBonus = mCharacterAdditionalData.GetAttributeData( attributeEnum );  // item bonus data.
                
                // fix grade bonus.
                if (dictGradeBonus != null && dictGradeBonus.ContainsKey(attribute.Key)) {
                    // Bonus values are stored as objects and parsed through their string form.
                    attributeItemBonus += float.Parse(dictGradeBonus[attribute.Key].ToString());
                }
                
                // fix quality bonus.
                if (dictQualityBonus != null && dictQualityBonus.ContainsKey(attribute.Key)) {
                    attributeItemBonus += float.Parse(dictQualityBonus[attribute.Key].ToString());
                }

                // Example: base attack 100, item bonus 20, grade bonus 5, weight 2 adds (100 + 20
                // + 5) × 2 = 250.
                power += ( chracterData.GetAttribute( attributeEnum ).CurrentValue + attributeItemBonus) * attribute.Value;
            }

            for (int i = 0; i < mListSkill.Count; i++) {
                if (mListSkill[i].Info != null) {
                    power += mListSkill[i].Level * mListSkill[i].Info.Power;
                }
            }

            mPower = (int)power;
        }
        mIsShouldUpdatePower = false;

        if (OnPowerChange != null) {
            OnPowerChange.Invoke();
        }
    }

    /// <summary>
    /// Grade dominates, then level, then star, and the number after the id's first character breaks
    /// ties with lower numbers scoring higher. Example: id "h012", grade 3, level 45, star 4 gives
    /// 30000000 + 450000 + 4000 + 988 = 30454988. The part of the id after its first letter must
    /// parse as an integer.
    /// </summary>
    public void UpdateSortValue() {
        mSortValue = mGrade * 10000000 + mLevel * 10000 + mStar * 1000 + ( 1000 - int.Parse(mID.Substring(1, mID.Length - 1)) );
    }

    /// <summary>
    /// Slot numbers outside 1..6 report true, so callers treat them as occupied.
    /// </summary>
    public bool CheckItemEquipped(int slotItem) {
        slotItem--;
        if (slotItem < 0 || slotItem > mItemStars.Length - 1) {
            return true;
        }
        return (mItemStars[slotItem] == -1 ? false : true);
    }
    /// <summary>
    /// Fills an empty 1-based slot with item star 0, recomputes power and reports true. A slot out
    /// of range or already filled reports false and changes nothing. The callback runs before this
    /// method returns.
    /// </summary>
    public void EquipItem(int slotItem, Action<bool> callback) {
        slotItem--;
        if ( slotItem < 0 || slotItem > mItemStars.Length - 1 ) {
            callback(false);
            return;
        }
        if ( mItemStars[slotItem] != -1 ) {
            callback(false);
            return;
        }
        mItemStars[slotItem] = 0;
        mIsShouldUpdatePower = true;
        UpdatePower();
        callback(true);
    }

    /// <summary>
    /// Reads the cached slot states, so the answer reflects the last UpdateItemSlotStatus call.
    /// </summary>
    public bool CheckCanEquip() {
        for (byte i = 0; i < mItemSlotsStatus.Length; i++) {
            if (mItemSlotsStatus[i] == EItemSlotStatus.CanEquip) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Grade evolution needs all six slots filled, that is, no -1 left.
    /// </summary>
    public bool CheckCanEvolveGrade() {
        for (int i = 0; i < mItemStars.Length; i++) {
            if (mItemStars[i] == -1) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Compares the grade with the number of rows in the grade table, so with grades numbered 1..N,
    /// grade N or higher counts as the maximum.
    /// </summary>
    public bool CheckMaxEvolveGrade() {
        if ( mGrade >= CDataManager.Instance.ListCharacterGradeInfo.Count ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when a soul stone item exists and the star has reached the current quality's cap;
    /// without a soul stone it is false even at the cap, unlike CheckMaxStar.
    /// </summary>
    public bool CheckMaxQualityStar() {
        int maxStar = QualityInfo.MaxStar;
        if (SoulStone != null && QualityInfo != null) {
            if (mStar >= maxStar) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Empties all six slots back to -1, advances the grade by one, recomputes power and queues an
    /// online action holding the old and new grade. It does not consult CheckMaxEvolveGrade.
    /// </summary>
    public bool EvolveGrade() {
        if (!CheckCanEvolveGrade()) {
            return false;
        }

        for (int i = 0; i < mItemStars.Length; i++) {
            mItemStars[i] = -1;
        }

        mGrade ++;

        mIsShouldUpdatePower = true;
        UpdatePower();

        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.CharacterEvolveGrade;
        onlineAction.Data["heroID"] = mID;
        onlineAction.Data["currentlyGrade"] = mGrade - 1;
        onlineAction.Data["nextGrade"] = mGrade;
        JAccount.Instance.AddOnlineAction(onlineAction);

        return true;
    }

    /// <summary>
    /// Adds experience, then levels up while the total meets the current level's RequiredExp. After
    /// mLevel++ the LevelInfo getter fetches the new level's row, so the amount subtracted is the
    /// RequiredExp of the level just reached. Example: the level 5 row needs 100 and the level 6
    /// row needs 120. With exp 80, adding 150 gives 230, then level 6 with 230 − 120 = 110, and the
    /// loop stops since 110 &lt; 120. Returns false when already above the profile's cap or when
    /// neither level nor exp moved.
    /// </summary>
    public bool AddExp(int exp) {
        if (mLevel > JUserProfile.Instance.LevelInfo.LimitHeroLevel) {
            return false;
        }
        int oldLevel = mLevel;
        int oldExp = mExp;

        mExp += exp;

        while (LevelInfo != null && mExp >= LevelInfo.RequiredExp) {
            if (mLevel >= JUserProfile.Instance.LevelInfo.LimitHeroLevel) {
                // At the profile's hero level cap the surplus is dropped and exp held at that
                // level's requirement.
                mExp = LevelInfo.RequiredExp;
                break;
            }
            mLevel++;
            mExp -= LevelInfo.RequiredExp;
            mLevelInfo = CDataManager.Instance.GetCharacterLevelInfo(mLevel);
        }
        if (oldLevel != mLevel) {
            mIsShouldUpdatePower = true;
            UpdatePower();
        }
        else if (oldExp == mExp) {
            return false;
        }
        return true;
    }

    public bool CheckMaxStar() {
        if (Star >= QualityInfo.MaxStar) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The absolute cap is the star of the last row in the star table, so that row must hold the
    /// highest star.
    /// </summary>
    public bool CheckMaxStarDefault() {
        List<JCharacterStarInfo> list = CDataManager.Instance.ListCharacterStarInfo;
        int maxStar = list[list.Count - 1]._Star;

        if (Star >= maxStar) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The same test as CanStarUp, but computed on demand.
    /// </summary>
    public bool CheckCanEvolveStar() {
        if (QualityInfo == null || mStar >= QualityInfo.MaxStar) {
            return false;
        }
        
        return (SoulStone != null && SoulStone.Quantity >= StarInfo.UpgradeSoul);
    }

    /// <summary>
    /// Needs a star below the absolute cap but at the current quality's cap, plus at least that
    /// quality row's SoulQuantity soul stones and DiamondQuantity diamonds.
    /// </summary>
    public bool CheckCanEvolveQuality() {
        if ( mStar >= CDataManager.Instance.ListCharacterStarInfo[ CDataManager.Instance.ListCharacterStarInfo.Count - 1 ]._Star ) {
            return false;
        }

        if (SoulStone != null && QualityInfo != null) {
            int userDiamond = JUserProfile.Instance.Diamond;
            if (mStar >= QualityInfo.MaxStar && SoulStone.Quantity >= QualityInfo.SoulQuantity && userDiamond >= QualityInfo.DiamondQuantity) {
                return true;
            }
        }
        return false;
    }

    public void SetCharacterStatus(JCharacterStatus status) {
        this.mCharacterStatus = status;
    }

    /// <summary>
    /// Slot numbers out of range are clamped rather than rejected: 0 reads slot 1 and 9 reads slot
    /// 6.
    /// </summary>
    public int GetStarOfItem(int slotItem) {
        slotItem--;
        if (slotItem < 0) {
            slotItem = 0;
        }
        else if (slotItem > mItemStars.Length - 1) {
            slotItem = mItemStars.Length - 1;
        }
        return mItemStars[slotItem];
    }

    /// <summary>
    /// Clamps like GetStarOfItem and marks power dirty without recomputing it.
    /// </summary>
    public void SetStarOfItem(int slotItem, int nextItemStar) {
        slotItem--;
        if (slotItem < 0) {
            slotItem = 0;
        }
        else if (slotItem > mItemStars.Length - 1) {
            slotItem = mItemStars.Length - 1;
        }
        mItemStars[slotItem] = nextItemStar;

        mIsShouldUpdatePower = true;
    }

    /// <summary>
    /// An index out of range yields null through the caught exception.
    /// </summary>
    public JSkill GetSkillByIndex(int index) {
        try {
            return mListSkill[index];
        }
        catch (Exception) {
            return null;
        }
    }
    /// <summary>
    /// Matches on the skill info's id; skills with no info are skipped, and null means no match.
    /// </summary>
    public JSkill GetSkillByIGID(string id) {
        for (int i = 0; i < mListSkill.Count; i++) {
            if (mListSkill[i].Info == null) {
                continue;
            }
            if (mListSkill[i].Info._ID == id) {
                return mListSkill[i];
            }
        }
        return null;
    }

    public int GetSkillIndex(JSkill skill) {
        return mListSkill.IndexOf(skill);
    }

    /// <summary>
    /// Appends this character's skill levels to the caller's list. For pets the swaps use absolute
    /// indexes, so they line up with the appended levels only when the list starts empty. Example:
    /// levels [a,b,c,d,e] become [c,d,a,b,e].
    /// </summary>
    public void SetSkillLevels(List<ushort> skillLevels) {
        for (int i = 0; i < mListSkill.Count; i++) {
            skillLevels.Add(mListSkill[i].Level);
        }
        // fix skill levels for Pet
        if (IsPet()) {
            Swap(skillLevels, (int)ESkillName.Ultimate, (int)ESkillName.Passive2);
            Swap(skillLevels, (int)ESkillName.Passive1, (int)ESkillName.Passive3);
        }
    }

    public List<ushort> GetSkillLevels() {
        List<ushort> listSkillLevel = new List<ushort>();
        for (int i = 0; i < mListSkill.Count; i++) {
            listSkillLevel.Add(mListSkill[i].Level);
        }
        return listSkillLevel;
    }

    private void Swap<T>(List<T> Data, int a, int b) {
        T tmp = Data[a];
        Data[a] = Data[b];
        Data[b] = tmp;
    }

    /// <summary>
    /// One dictionary is reused per character and cleared on each call, so a dictionary returned
    /// earlier is overwritten by the next save. Slot stars go out as six separate ItemStar keys,
    /// and each skill writes its own keys into the same dictionary. TrackingID is not written.
    /// </summary>
    public Dictionary<string, object> SaveJSON() {
        if (mJsonData == null) {
            mJsonData = new Dictionary<string, object>();
        }
        mJsonData.Clear();

        mJsonData["_ID"] = mID;
        mJsonData["Level"] = mLevel;
        mJsonData["Exp"] = mExp;
        mJsonData["Power"] = mPower;
        mJsonData["Quality"] = mQuality;
        mJsonData["Star"] = mStar;
        mJsonData["Grade"] = mGrade;
        
        mJsonData["ItemStar1"] = mItemStars[0];
        mJsonData["ItemStar2"] = mItemStars[1];
        mJsonData["ItemStar3"] = mItemStars[2];
        mJsonData["ItemStar4"] = mItemStars[3];
        mJsonData["ItemStar5"] = mItemStars[4];
        mJsonData["ItemStar6"] = mItemStars[5];

        mJsonData["BonusAttribute"] = mCharacterAdditionalData.SaveJSON();
        mJsonData["GemTablet"] = mGemTabletData.SaveJSON();

        for (int i = 0; i < mListSkill.Count; i++) {
            mListSkill[i].SaveJSON(mJsonData);
        }

        return mJsonData;
    }

    /// <summary>
    /// Applies only the keys present, so a partial dictionary merges into the current state. While
    /// power is not already dirty, a changed level, quality, star, grade or ItemStars value marks
    /// it dirty.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data) {
        if (data.ContainsKey("_ID")) {
            mID = data["_ID"].ToString();
        }
        if (data.ContainsKey("Level")) {
            if (!mIsShouldUpdatePower) {
                ushort currentLevel = mLevel;
                mLevel = ushort.Parse(data["Level"].ToString());
                if (currentLevel != mLevel) {
                    mIsShouldUpdatePower = true;
                }
            }
            else {
                mLevel = ushort.Parse(data["Level"].ToString());
            }
        }
        if (data.ContainsKey("Exp")) {
            mExp = int.Parse(data["Exp"].ToString());
        }
        if (data.ContainsKey("Quality")) {
            if (!mIsShouldUpdatePower) {
                int currentQuality = mQuality;
                mQuality = int.Parse(data["Quality"].ToString());
                if (currentQuality != mQuality) {
                    mIsShouldUpdatePower = true;
                }
            }
            else {
                mQuality = int.Parse(data["Quality"].ToString());
            }
        }
        if (data.ContainsKey("Star")) {
            if (!mIsShouldUpdatePower) {
                int currentStar = mStar;
                mStar = int.Parse(data["Star"].ToString());
                if (currentStar != mStar) {
                    mIsShouldUpdatePower = true;
                }
            }
            else {
                mStar = int.Parse(data["Star"].ToString());
            }
        }
        if (data.ContainsKey("Grade")) {
            if (!mIsShouldUpdatePower) {
                int currentGrade = mGrade;
                mGrade = int.Parse(data["Grade"].ToString());
                if (currentGrade != mGrade) {
                    mIsShouldUpdatePower = true;
                }
            }
            else {
                mGrade = int.Parse(data["Grade"].ToString());
            }
        }
        // At most six entries of the list are used; extra entries are ignored.
        if (data.ContainsKey("ItemStars")) {
            List<object> loc_list = (List<object>)data["ItemStars"];
            int length = loc_list.Count;
            if (length > mItemStars.Length) {
                length = mItemStars.Length;
            }
            for (int i = 0; i < length; i++) {
                if (!mIsShouldUpdatePower) {
                    int currrentItemStar = mItemStars[i];
                    mItemStars[i] = int.Parse(loc_list[i].ToString());
                    if (currrentItemStar != mItemStars[i]) {
                        mIsShouldUpdatePower = true;
                    }
                }
                else {
                    mItemStars[i] = int.Parse(loc_list[i].ToString());
                }
            }
        }
        // The separate ItemStar keys are applied after the list, so they win when both are
        // present.
        if (data.ContainsKey("ItemStar1")) {
            mItemStars[0] = int.Parse(data["ItemStar1"].ToString());
        }
        if (data.ContainsKey("ItemStar2")) {
            mItemStars[1] = int.Parse(data["ItemStar2"].ToString());
        }
        if (data.ContainsKey("ItemStar3")) {
            mItemStars[2] = int.Parse(data["ItemStar3"].ToString());
        }
        if (data.ContainsKey("ItemStar4")) {
            mItemStars[3] = int.Parse(data["ItemStar4"].ToString());
        }
        if (data.ContainsKey("ItemStar5")) {
            mItemStars[4] = int.Parse(data["ItemStar5"].ToString());
        }
        if (data.ContainsKey("ItemStar6")) {
            mItemStars[5] = int.Parse(data["ItemStar6"].ToString());
        }

        if (data.ContainsKey("BonusAttribute")) {
            mCharacterAdditionalData.LoadJSON((Dictionary<string, object>)data["BonusAttribute"]);
        }

        if (data.ContainsKey("GemTablet")) {
            mGemTabletData.LoadJSON((Dictionary<string, object>)data["GemTablet"]);
        }

        if (data.ContainsKey("TrackingID")) {
            mTrackingID = data["TrackingID"].ToString();
        }

        // skills
        UInt16[] skillsLevel = null;
        // A Skills list replaces per-skill keys; for non-pets it needs at least one entry per
        // skill, since each skill indexes it.
        if (data.ContainsKey("Skills")) {
            List<object> list = (List<object>)data["Skills"];
            int length2 = list.Count;
            skillsLevel = new UInt16[length2];
            for (int i = 0; i < length2; i++) {
                skillsLevel[i] = UInt16.Parse(list[i].ToString());
            }
        }

        List<JSkillInfo> listSkillInfo = new List<JSkillInfo>();

        CDataManager.Instance.GetSkillInfo(mID, listSkillInfo);
        int length3 = listSkillInfo.Count;  // active SkillID

        // Without a Skills list each skill reads its own keys from the dictionary; with one, pets
        // get level 0 and the others take the list value.
        for (int i = 0; i < mListSkill.Count; i++) {
            if (skillsLevel == null) {
                mListSkill[i].LoadJSON(data);
            }
            else {
                if (IsPet()) {
                    mListSkill[i].SetLevel(0);
                }
                else {
                    mListSkill[i].SetLevel(skillsLevel[i]);
                }
            }
            // Skill infos for this id are attached in order, and skills past the end of that list
            // get null info.
            mListSkill[i].SetInfo((i < length3) ? listSkillInfo[i] : null);
        }

        if (!string.IsNullOrEmpty(mID)) {
            CDataManager.Instance.CacheCharacterData(mID);
        }

    }

};
