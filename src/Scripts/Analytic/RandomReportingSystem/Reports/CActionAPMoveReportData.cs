//-----------------[CActionAPMoveReportData]----------------------//
//查看玩家在戰鬥中移動了幾次，和戰鬥時長
public class CActionAPMoveReportData : CAnalyticReportData
{
    /// <summary>
    /// The arguments fill the fields by position; all but numOfAction are strings, so a swapped
    /// pair still compiles.
    /// </summary>
    public CActionAPMoveReportData(string actionAP, string move, string gameMode, long numOfAction,
                                   string nodeID, string accountLevel, string vipLevel, string trackingID, string playTime)
    {
        m_ActionAP = actionAP;
        // A null string is replaced by the text "NULL": passing move as null makes Move return
        // "NULL", while an empty string stays empty.
        if (actionAP == null) {m_ActionAP = "NULL";}
        m_Move = move;
        if (move == null) {m_Move = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        // numOfAction has no null case and is stored as given, zero included.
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
    
    /// <summary>
    /// These fields are assigned only in the constructor and have no setters.
    /// </summary>
    private string m_ActionAP;
    private string m_Move;
    private string m_GameMode;
    private long m_NumOfAction;
    private string m_NodeID;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    private string m_PlayTime;
    
    public string ActionAP
    {
        get { return m_ActionAP; }
    }
    
    public string Move
    {
        get { return m_Move; }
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
    
    /// <summary>
    /// Like the other string getters this never returns null; it returns the text "NULL" in place
    /// of a missing value, the same text a caller could pass on purpose.
    /// </summary>
    public string PlayTime
    {
        get { return m_PlayTime; }
    }
}
