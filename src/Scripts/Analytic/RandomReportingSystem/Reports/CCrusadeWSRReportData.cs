//-----------------[CCrusadeWSRReportData]----------------------//

public class CCrusadeWSRReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field, replacing any null string with "NULL"; value is a long
    /// and is stored as passed. Here accountID is the third parameter, before value, whereas in
    /// CCrusadePurchaseReportData and CCrusadeCoinOutPurchaseShopDetailReportData it is the last.
    /// Callers must not assume a fixed position for it.
    /// </summary>
    public CCrusadeWSRReportData(string crusade, string wsr, string accountID, long value, string accountLevel,
                                 string vipLevel, string trackingID, string packID)
    {
        m_Crusade = crusade;
        if (crusade == null) {m_Crusade = "NULL";}
        m_WSR = wsr;
        if (wsr == null) {m_WSR = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
        m_Value = value;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_PackID = packID;
        if (packID == null) {m_PackID = "NULL";}
    }
    
    /// <summary>
    /// Written only by the constructor and read through get-only properties.
    /// </summary>
    private string m_Crusade;
    private string m_WSR;
    private string m_AccountID;
    /// <summary>
    /// A long needs no null check, and zero or negative values are stored unchanged.
    /// </summary>
    private long m_Value;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    private string m_PackID;
    
    public string Crusade
    {
        get { return m_Crusade; }
    }
    
    /// <summary>
    /// Returns "NULL" if wsr was null, otherwise the string as given.
    /// </summary>
    public string WSR
    {
        get { return m_WSR; }
    }
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
    
    public long Value
    {
        get { return m_Value; }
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
    
    public string PackID
    {
        get { return m_PackID; }
    }
    
}
