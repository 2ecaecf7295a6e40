//-----------------[CCharSoulStoneStarUpReportData]----------------------//
//查看角色升星用了多少靈魂石
public class CCharSoulStoneStarUpReportData : CAnalyticReportData
{
    /// <summary>
    /// Eight string arguments and one long fill the fields by position, so a call must list them in
    /// the order of the parameter list.
    /// </summary>
    public CCharSoulStoneStarUpReportData(string charSoulStoneID, string starUp, string starLevel, long quantity,
                                          string charID, string charStar, string accountLevel, string vipLevel, string trackingID)
    {
        m_CharSoulStoneID = charSoulStoneID;
        // A null string argument is replaced by the text "NULL" after it is stored; for example,
        // charID null makes CharID return "NULL", and an empty string stays as it is.
        if (charSoulStoneID == null) {m_CharSoulStoneID = "NULL";}
        m_StarUp = starUp;
        if (starUp == null) {m_StarUp = "NULL";}
        m_StarLevel = starLevel;
        if (starLevel == null) {m_StarLevel = "NULL";}
        // quantity is a long stored without a check, so zero or a negative count is kept.
        m_Quantity = quantity;
        m_CharID = charID;
        if (charID == null) {m_CharID = "NULL";}
        // charStar and starLevel are strings, so no numeric range is enforced on them.
        m_CharStar = charStar;
        if (charStar == null) {m_CharStar = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor sets these private fields, so the values hold for the life of the
    /// record.
    /// </summary>
    private string m_CharSoulStoneID;
    private string m_StarUp;
    private string m_StarLevel;
    private long m_Quantity;
    private string m_CharID;
    private string m_CharStar;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    public string CharSoulStoneID
    {
        get { return m_CharSoulStoneID; }
    }
    
    public string StarUp
    {
        get { return m_StarUp; }
    }
    
    public string StarLevel
    {
        get { return m_StarLevel; }
    }
    
    public long Quantity
    {
        get { return m_Quantity; }
    }
    
    public string CharID
    {
        get { return m_CharID; }
    }
    
    public string CharStar
    {
        get { return m_CharStar; }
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
