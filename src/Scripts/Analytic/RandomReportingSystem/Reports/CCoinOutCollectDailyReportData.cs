//-----------------[CCoinOutCollectDailyReportData]----------------------//
//查看出貨有哪些流出貨幣
public class CCoinOutCollectDailyReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies every argument into its field and swaps null strings for "NULL"; coinQuantity is a
    /// long and cannot be null, so it is stored as given. For example, dailySignIn null and
    /// coinQuantity 5 give DailySignIn "NULL" and CoinQuantity 5.
    /// </summary>
    public CCoinOutCollectDailyReportData(string CoinOut, string collect, string dailySignIn, long  coinQuantity,
                                     string accountLevel, string vipLevel, string trackingID)
    {
        m_CoinOut = CoinOut;
        if (CoinOut == null) {m_CoinOut = "NULL";}
        m_Collect = collect;
        if (collect == null) {m_Collect = "NULL";}
        m_DailySignIn = dailySignIn;
        if (dailySignIn == null) {m_DailySignIn = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor assigns these, and every property is get-only, so the values stay fixed
    /// after construction.
    /// </summary>
    private string m_CoinOut;
    private string m_Collect;
    private string m_DailySignIn;
    /// <summary>
    /// Zero or negative values are stored unchanged.
    /// </summary>
    private long m_CoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    /// <summary>
    /// Never returns null, since the constructor maps null to "NULL".
    /// </summary>
    public string CoinOut
    {
        get { return m_CoinOut; }
    }
    
    public string Collect
    {
        get { return m_Collect; }
    }
    
    public string DailySignIn
    {
        get { return m_DailySignIn; }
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
