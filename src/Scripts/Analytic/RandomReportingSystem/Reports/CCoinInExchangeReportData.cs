//-----------------[CCoinInExchangeReportData]----------------------//
//查看進貨有沒有進日幣，日幣量又是多少
public class CCoinInExchangeReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field and replaces any null string with "NULL"; coinQuantity
    /// is a long and is stored as given. diamond is a string here, so it also gets the "NULL"
    /// substitution: passing null makes Diamond return "NULL", while "" stays "".
    /// </summary>
    public CCoinInExchangeReportData(string CoinIn, string exchange, string exchangeDetail, long coinQuantity,
                                     string accountLevel, string vipLevel, string trackingID, string diamond)
    {
        m_CoinIn = CoinIn;
        if (CoinIn == null) {m_CoinIn = "NULL";}
        m_Exchange = exchange;
        if (exchange == null) {m_Exchange = "NULL";}
        m_ExchangeDetail = exchangeDetail;
        if (exchangeDetail == null) {m_ExchangeDetail = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_Diamond = diamond;
        if (diamond == null) {m_Diamond = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor writes these fields and every property is get-only, so the values are
    /// fixed once the report is built.
    /// </summary>
    private string m_CoinIn;
    private string m_Exchange;
    private string m_ExchangeDetail;
    /// <summary>
    /// A zero or negative amount is stored unchanged, because no check is made.
    /// </summary>
    private long m_CoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    /// <summary>
    /// Filled from the last constructor parameter, so callers must pass it after trackingID.
    /// </summary>
    private string m_Diamond;
    
    public string CoinIn
    {
        get { return m_CoinIn; }
    }
    
    public string Exchange
    {
        get { return m_Exchange; }
    }
    
    public string ExchangeDetail
    {
        get { return m_ExchangeDetail; }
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
    
    public string Diamond
    {
        get { return m_Diamond; }
    }
}
