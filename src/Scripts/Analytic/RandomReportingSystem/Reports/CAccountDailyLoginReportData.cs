//-----------------[CAccountDailyLoginReportData]----------------------//
//查看玩家每天登入的次數和最後登入的日期
public class CAccountDailyLoginReportData : CAnalyticReportData
{
    /// <summary>
    /// All seven text parameters share the string type, so the arguments are matched by position
    /// only: two swapped arguments still compile and land in the wrong field.
    /// </summary>
    public CAccountDailyLoginReportData(string account, string dailyLogin, string accountID, long times,
                                        string accountLevel, string vipLevel, string trackingID, string lastActiveDay)
    {
        m_Account = account;
        // A null argument is stored and then replaced by the text "NULL", so each string getter
        // returns a non-null value; an empty string is kept as passed.
        if (account == null) {m_Account = "NULL";}
        m_DailyLogin = dailyLogin;
        if (dailyLogin == null) {m_DailyLogin = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
        // times is a long with no null case, so zero or a negative count is stored as given.
        m_Times = times;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_LastActiveDay = lastActiveDay;
        if (lastActiveDay == null) {m_LastActiveDay = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor writes these private fields, so a record's values are fixed once it is
    /// built.
    /// </summary>
    private string m_Account;
    private string m_DailyLogin;
    private string m_AccountID;
    private long m_Times;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    private string m_LastActiveDay;
    
    public string Account
    {
        get { return m_Account; }
    }
    
    public string DailyLogin
    {
        get { return m_DailyLogin; }
    }
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
    
    public long Times
    {
        get { return m_Times; }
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
    
    public string LastActiveDay
    {
        get { return m_LastActiveDay; }
    }
}
