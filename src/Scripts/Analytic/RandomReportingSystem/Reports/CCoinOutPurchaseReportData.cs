//-----------------[CCoinOutPurchaseReportData]----------------------//
//查看出貨有哪些流出貨幣
public class CCoinOutPurchaseReportData
{
    /// <summary>
    /// Stores each argument in its field and replaces any null string with "NULL"; coinQuantity is
    /// stored as given. For example, purchase null and skillPoints "" give Purchase "NULL" and
    /// SkillPoints "", since only null is substituted.
    /// </summary>
    public CCoinOutPurchaseReportData(string CoinOut, string purchase, string skillPoints, long  coinQuantity,
                                     string accountLevel, string vipLevel, string trackingID)
    {
        m_CoinOut = CoinOut;
        if (CoinOut == null) {m_CoinOut = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_SkillPoints = skillPoints;
        if (skillPoints == null) {m_SkillPoints = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Assigned only in the constructor and read through get-only properties, so an instance does
    /// not change after it is built.
    /// </summary>
    private string m_CoinOut;
    private string m_Purchase;
    private string m_SkillPoints;
    /// <summary>
    /// The only non-string field; as a long it needs no null check, and it gets no range check.
    /// </summary>
    private long m_CoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    /// <summary>
    /// String getters never return null because of the constructor's substitution.
    /// </summary>
    public string CoinOut
    {
        get { return m_CoinOut; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string SkillPoints
    {
        get { return m_SkillPoints; }
    }
    
    public long CoinQuantity
    {
        get { return m_CoinQuantity; }
    }
    
    public string AccountLevel
    {
        get { return m_AccountLevel; }
    }
    
    public string VIPLevel
    {
        get { return m_VIPLevel; }
    }
    
    public string TrackingID
    {
        get { return m_TrackingID; }
    }

}
