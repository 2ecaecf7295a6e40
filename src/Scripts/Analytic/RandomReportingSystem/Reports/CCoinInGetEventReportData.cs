//-----------------[CCoinInGetEventReportData]----------------------//
//查看進貨有沒有進日幣，日幣量又是多少
public class CCoinInGetEventReportData : CAnalyticReportData
{
    /// <summary>
    /// Stores each argument and turns a null string into "NULL"; coinQuantity is a long and is
    /// stored as given. Every other parameter is a string, so swapping two of them in a positional
    /// call still compiles but lands the values in the wrong fields, for example eventID and
    /// accountLevel.
    /// </summary>
    public CCoinInGetEventReportData(string CoinIn, string getEvent, string eventDetail, long coinQuantity, string eventID,
                                     string accountLevel, string vipLevel, string trackingID)
    {
        m_CoinIn = CoinIn;
        if (CoinIn == null) {m_CoinIn = "NULL";}
        m_GetEvent = getEvent;
        if (getEvent == null) {m_GetEvent = "NULL";}
        m_EventDetail = eventDetail;
        if (eventDetail == null) {m_EventDetail = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_EventID = eventID;
        if (eventID == null) {m_EventID = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Set only in the constructor; the get-only properties below expose them without change.
    /// </summary>
    private string m_CoinIn;
    private string m_GetEvent;
    private string m_EventDetail;
    /// <summary>
    /// Stored unchanged, including zero or negative values.
    /// </summary>
    private long m_CoinQuantity;
    private string m_EventID;
    private string m_AccountLevel;
    private string m_VIPLevel;
    /// <summary>
    /// Like every string field here, it reads "NULL" rather than null when the caller passed null.
    /// </summary>
    private string m_TrackingID;
    
    public string CoinIn
    {
        get { return m_CoinIn; }
    }
    
    public string GetEvent
    {
        get { return m_GetEvent; }
    }
    
    public string EventDetail
    {
        get { return m_EventDetail; }
    }
    
    public long CoinQuantity
    {
        get { return m_CoinQuantity; }
    }
    
    public string EventID
    {
        get { return m_EventID; }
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
