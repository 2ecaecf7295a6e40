//-----------------[CGameModeReportData]----------------------//
//查看模式勝敗和遊戲時長
public class CGameModeReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field and replaces a null string with "NULL"; playTime is a
    /// long and is stored as passed. For example, label "" and nodeID null give Label "" and NodeID
    /// "NULL", since only null is substituted.
    /// </summary>
    public CGameModeReportData(string gameMode, string winOrLose, string label, long playTime, string nodeID,
                                string charactersID, string accountLevel, string vipLevel, string trackingID)
    {
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        m_WinOrLose = winOrLose;
        if (winOrLose == null) {m_WinOrLose = "NULL";}
        m_Label = label;
        if (label == null) {m_Label = "NULL";}
        m_PlayTime = playTime;
        m_NodeID = nodeID;
        if (nodeID == null) {m_NodeID = "NULL";}
        m_charactersID = charactersID;
        if (charactersID == null) {m_charactersID = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Set only in the constructor; the properties are get-only, so a report keeps these values.
    /// </summary>
    private string m_GameMode;
    private string m_WinOrLose;
    private string m_Label;
    /// <summary>
    /// Stored unchanged; the constructor checks neither sign nor range.
    /// </summary>
    private long m_PlayTime;
    private string m_NodeID;
    /// <summary>
    /// Backs the CharactersID property; its name differs in case from the other fields, but it
    /// follows the same null-to-"NULL" rule.
    /// </summary>
    private string m_charactersID;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    
    public string GameMode
    {
        get { return m_GameMode; }
    }
    
    public string WinOrLose
    {
        get { return m_WinOrLose; }
    }
    
    public string Label
    {
        get { return m_Label; }
    }
    
    public long PlayTime
    {
        get { return m_PlayTime; }
    }
    
    public string NodeID 
    {
        get { return m_NodeID; }
    }
    
    /// <summary>
    /// Returns m_charactersID, which is "NULL" when the constructor got null.
    /// </summary>
    public string CharactersID
    {
        get { return m_charactersID; }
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
