/*
 * Holds a skill's static settings plus the level a player has in it. The level is set through
 * SetUserSkillLevel, which clamps negatives, and read through IsSkillActive and GetSkillLevel.
 * Clone copies the settings but not the level.
 */
using MOBA;
using System;
using System.Collections.Generic;

public class CSkillComponentData
{
    private UInt32 m_SkillID;

    private string m_SkillName;

    private string m_CancelBy;

    private ESkillSlotType m_SkillType;

    private List<CSkillLevelData> m_SkillLevelDataList;

    private List<Dictionary<string, object>> m_lsTargetSelector;


    // user skill level
    private int m_SkillLevel;

    public CSkillComponentData() { }
    //getter setter
    public UInt32 SkillID { get { return m_SkillID; } set { m_SkillID = value; } }
    public string SkillName { get { return m_SkillName; } set { m_SkillName = value; } }
    public string CancelBy { get { return m_CancelBy; } set { m_CancelBy = value; } }
    public ESkillSlotType SkillType { get { return m_SkillType; } set { m_SkillType = value; } }
    public List<CSkillLevelData> ListSkillLevelData { get { return m_SkillLevelDataList; } set { m_SkillLevelDataList = value; } }
        public List<Dictionary<string, object>> ListTargetSelector { get { return m_lsTargetSelector; } set { m_lsTargetSelector = value; } }

    //public method
    public void SetUserSkillLevel(int level)
    {
        //修正技能等級讀取錯誤導致的客戶端崩潰
        if (level < 0)
        {
            // A negative level is stored as 0, so IsSkillActive then returns false.
            level = 0;
        }
        m_SkillLevel = level;
    }
    public bool IsSkillActive()
    {
        return m_SkillLevel > 0;
    }

    public UInt16 GetSkillLevel()
    {
        // The int is narrowed to UInt16, so values above 65535 wrap.
        return (UInt16)m_SkillLevel;
    }
    public bool IsStatisticalSkill()
    {
        // Tests the last decimal digit of the ID, e.g. 1015 gives true and 1014 false.
        var stringSkillID = m_SkillID.ToString();
        var statisticalFlag = stringSkillID[stringSkillID.Length - 1];
        return statisticalFlag == '5';
    }
    /// <summary>
    /// 這個clone需要補上其他有的資料，目前只有在MonsterCannon的onAttach作用。
    /// 結論是沒有啊... 當初複製是為了技能升級再拿buff 時才作用到近戰能力
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static CSkillComponentData Clone(CSkillComponentData obj)
    {
        // Shallow copy: both lists are shared with the source, and m_SkillLevel is not copied, so
        // the clone starts at level 0.
        return new CSkillComponentData()
        {
            SkillID = obj.SkillID,
            SkillName = obj.SkillName,
            SkillType = obj.SkillType,
            ListSkillLevelData = obj.ListSkillLevelData,
            ListTargetSelector = obj.ListTargetSelector,
            CancelBy = obj.CancelBy,
        };
    }

}
