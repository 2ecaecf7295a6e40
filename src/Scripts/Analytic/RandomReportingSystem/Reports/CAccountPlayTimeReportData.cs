//-----------------[CAccountPlayTimeReportData]----------------------//
//查看玩家的遊戲時長
public class CAccountPlayTimeReportData : CAnalyticReportData
{
    /// <summary>
    /// Arguments are matched by position; the six strings share one type, so a swapped pair
    /// compiles and fills the wrong field.
    /// </summary>
    public CAccountPlayTimeReportData(string account, string playTime, string accountID, long periodOfPlayTime,
                                      string accountLevel, string vipLevel, string trackingID)
    {
        m_Account = account;
        // Null becomes the text "NULL": for example, account null makes Account return "NULL", and
        // a caller who passes the text "NULL" cannot be told apart from one who passes null.
        if (account == null) {m_Account = "NULL";}
        m_PlayTime = playTime;
        if (playTime == null) {m_PlayTime = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
        // periodOfPlayTime is a long, kept exactly as passed, zero included.
        m_PeriodOfPlayTime = periodOfPlayTime;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// These fields are set only in the constructor and have no setters, so the record does not
    /// change after it is built.
    /// </summary>
    private string m_Account;
    private string m_PlayTime;
    private string m_AccountID;
    private long m_PeriodOfPlayTime;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    public string Account
    {
        get { return m_Account; }
    }
    
    public string PlayTime
    {
        get { return m_PlayTime; }
    }
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
    
    public long PeriodOfPlayTime
    {
        get { return m_PeriodOfPlayTime; }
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
