//-----------------[CCoinInRewardReportData]----------------------//
//查看進貨有沒有進日幣，日幣量又是多少
public class CCoinInRewardReportData : CAnalyticReportData
{
    /// <summary>
    /// Stores each argument and replaces null strings with "NULL". An empty string is kept, so
    /// gameMode "" gives GameMode "" while null gives "NULL". coinQuantity, the only long, is
    /// stored as passed.
    /// </summary>
    public CCoinInRewardReportData(string CoinIn, string reward, string gameMode, long coinQuantity,
                                     string accountLevel, string vipLevel, string trackingID)
    {
        m_CoinIn = CoinIn;
        if (CoinIn == null) {m_CoinIn = "NULL";}
        m_Reward = reward;
        if (reward == null) {m_Reward = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Written once by the constructor; no member changes them later, so a built report is
    /// read-only.
    /// </summary>
    private string m_CoinIn;
    private string m_Reward;
    private string m_GameMode;
    /// <summary>
    /// There is no range check, so a zero or negative amount is kept as is.
    /// </summary>
    private long m_CoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    /// <summary>
    /// Each getter returns its field directly; string fields are never null because of the
    /// constructor's substitution.
    /// </summary>
    public string CoinIn
    {
        get { return m_CoinIn; }
    }
    
    public string Reward
    {
        get { return m_Reward; }
    }
    
    public string GameMode
    {
        get { return m_GameMode; }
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
