//-----------------[CCrusadePurchaseReportData]----------------------//

public class CCrusadePurchaseReportData : CAnalyticReportData
{
    /// <summary>
    /// Stores each argument and swaps any null string for "NULL". diamond is a long here, unlike
    /// the string Diamond in CCoinInExchangeReportData, so it has no "NULL" form. It is stored as
    /// passed, including zero.
    /// </summary>
    public CCrusadePurchaseReportData(string crusade, string purchase, string ticketOrRevive, long diamond, string accountLevel, 
                                    string vipLevel, string trackingID, string packID, string accountID)
    {
        m_Crusade = crusade;
        if (crusade == null) {m_Crusade = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_TicketOrRevive = ticketOrRevive;
        if (ticketOrRevive == null) {m_TicketOrRevive = "NULL";}
        m_Diamond = diamond;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_PackID = packID;
        if (packID == null) {m_PackID = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor assigns these fields and all properties are get-only, so the report is
    /// fixed once built.
    /// </summary>
    private string m_Crusade;
    private string m_Purchase;
    private string m_TicketOrRevive;
    /// <summary>
    /// Kept as passed with no range check, so 0 or a negative value is recorded as is.
    /// </summary>
    private long m_Diamond;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    /// <summary>
    /// packID and accountID follow trackingID; all three are strings, so a positional call that
    /// swaps them still compiles but stores them in the wrong fields.
    /// </summary>
    private string m_PackID;
    private string m_AccountID;
    
    public string Crusade
    {
        get { return m_Crusade; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string TicketOrRevive
    {
        get { return m_TicketOrRevive; }
    }
    
    public long Diamond
    {
        get { return m_Diamond; }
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
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
    
}
