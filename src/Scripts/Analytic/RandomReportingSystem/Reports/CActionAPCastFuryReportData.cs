//-----------------[CActionAPCastFuryReportData]----------------------//
//查看玩家在戰鬥中放了幾次怒氣技能，和戰鬥時長
public class CActionAPCastFuryReportData : CAnalyticReportData
{
    /// <summary>
    /// Eight string arguments and one long are taken by position, in the same order as the fields
    /// below, so call sites must keep that order when a parameter is added or moved.
    /// </summary>
    public CActionAPCastFuryReportData(string actionAP, string castFury, string gameMode, long numOfAction,
                                       string nodeID, string accountLevel, string vipLevel, string trackingID, string playTime)
    {
        m_ActionAP = actionAP;
        // Each null string is swapped for the text "NULL" right after it is stored, so every
        // string getter returns a value that needs no null check.
        if (actionAP == null) {m_ActionAP = "NULL";}
        m_CastFury = castFury;
        if (castFury == null) {m_CastFury = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        // numOfAction is a long and is stored without a check, so zero or a negative count passes
        // through.
        m_NumOfAction = numOfAction;
        m_NodeID = nodeID;
        if (nodeID == null) {m_NodeID = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_PlayTime = playTime;
        if (playTime == null) {m_PlayTime = "NULL";}
    }
    
    private string m_ActionAP;
    private string m_CastFury;
    private string m_GameMode;
    private long m_NumOfAction;
    private string m_NodeID;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    /// <summary>
    /// No member writes these fields after the constructor, so the record stays as built.
    /// </summary>
    private string m_PlayTime;
    
    public string ActionAP
    {
        get { return m_ActionAP; }
    }
    
    public string CastFury
    {
        get { return m_CastFury; }
    }
    
    public string GameMode
    {
        get { return m_GameMode; }
    }
    
    public long NumOfAction
    {
        get { return m_NumOfAction; }
    }
    
    public string NodeID
    {
        get { return m_NodeID; }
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
    
    public string PlayTime
    {
        // PlayTime is a string here, not a number, and reads "NULL" when none was given.
        get { return m_PlayTime; }
    }
}
