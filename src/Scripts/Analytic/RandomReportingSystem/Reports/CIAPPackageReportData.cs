//-----------------[CIAPPackageReportData]----------------------//
//查看那個玩家 or 訪客 購買了什麼金流禮包
public class CIAPPackageReportData : CAnalyticReportData
{
    /// <summary>
    /// Stores each argument and swaps any null string for "NULL"; money is a long and is stored as
    /// passed, with no check on sign or size. For example, pack null and money 0 give Pack "NULL"
    /// and Money 0.
    /// </summary>
    public CIAPPackageReportData(string iap, string purchase, string pack, long money, string accountLevel,
                                    string vipLevel, string trackingID, string accountID)
    {
        m_IAP = iap;
        if (iap == null) {m_IAP = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_Pack = pack;
        if (pack == null) {m_Pack = "NULL";}
        m_Money = money;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor writes these fields and all properties are get-only, so a report does
    /// not change after it is built.
    /// </summary>
    private string m_IAP;
    private string m_Purchase;
    private string m_Pack;
    /// <summary>
    /// As a long, it has no "NULL" form.
    /// </summary>
    private long m_Money;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    /// <summary>
    /// Set from the last parameter; it reads "NULL" when null was passed and "" when an empty
    /// string was.
    /// </summary>
    private string m_AccountID;
    
    public string IAP
    {
        get { return m_IAP; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string Pack
    {
        get { return m_Pack; }
    }
    
    public long Money
    {
        get { return m_Money; }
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
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
}
