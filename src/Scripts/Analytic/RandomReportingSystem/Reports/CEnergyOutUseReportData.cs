//-----------------[CEnergyOutUseReportData]----------------------//
//查看出貨哪些關卡體力
public class CEnergyOutUseReportData : CAnalyticReportData
{
    /// <summary>
    /// Stores each argument and turns a null string into "NULL"; quantity is a long and is stored
    /// as passed. nodeID sits between vipLevel and trackingID, and all three are strings, so
    /// swapping them in a positional call still compiles but puts values in the wrong fields. For
    /// example, gameMode null and quantity 6 give GameMode "NULL" and Quantity 6.
    /// </summary>
    public CEnergyOutUseReportData(string energyOut, string use, string gameMode,long quantity, string accountLevel,
                                    string vipLevel, string nodeID, string trackingID)
    {
        m_EnergyOut = energyOut;
        if (energyOut == null) {m_EnergyOut = "NULL";}
        m_Use = use;
        if (use == null) {m_Use = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        m_Quantity = quantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_NodeID = nodeID;
        if (nodeID == null) {m_NodeID = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor writes these fields and every property is get-only, so values are fixed
    /// after construction.
    /// </summary>
    private string m_EnergyOut;
    private string m_Use;
    private string m_GameMode;
    /// <summary>
    /// Not range-checked, so zero or negative values are kept.
    /// </summary>
    private long m_Quantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_NodeID;
    private string m_TrackingID;
    
    public string EnergyOut
    {
        get { return m_EnergyOut; }
    }
    
    public string Use
    {
        get { return m_Use; }
    }
    
    public string GameMode
    {
        get { return m_GameMode; }
    }
    
    public long Quantity
    {
        get { return m_Quantity; }
    }
    
    public string AccountLevel
    {
        get { return m_AccountLevel; }
    }
    
    public string VIPLevel
    {
        get { return m_VIPLevel; }
    }
    
    public string NodeID
    {
        get { return m_NodeID; }
    }
    
    public string TrackingID
    {
        get { return m_TrackingID; }
    }
    
}
