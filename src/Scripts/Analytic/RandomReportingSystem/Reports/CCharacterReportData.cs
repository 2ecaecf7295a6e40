//-----------------[CCharacterReportData]----------------------//
//查看玩家使用哪個角色
public class CCharacterReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field and replaces a null string with "NULL"; playTime is a
    /// long and is stored as given. side is optional and defaults to "", which is kept. So Side
    /// reads "" when the caller omits it, and "NULL" only when null is passed explicitly.
    /// </summary>
    public CCharacterReportData(string characterID, string winOrLose, string gameMode, long playTime, string nodeID, string characterLevel, 
                        string characterGrade, string characterStar, string accountLevel, string VIPLevel, string trackingID, string side = "")
    {
        m_CharacterID = characterID;
        if (characterID == null) {m_CharacterID = "NULL";}
        m_WinOrLose = winOrLose;
        if (winOrLose == null) {m_WinOrLose = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        m_PlayTime = playTime;
        m_NodeID = nodeID;
        if (nodeID == null) {m_NodeID = "NULL";}
        m_CharacterLevel = characterLevel;
        if (characterLevel == null) {m_CharacterLevel = "NULL";}
        m_CharacterGrade = characterGrade;
        if (characterGrade == null) {m_CharacterGrade = "NULL";}
        m_CharacterStar = characterStar;
        if (characterStar == null) {m_CharacterStar = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = VIPLevel;
        if (VIPLevel == null) {m_VIPLevel ="NULL";}
        m_Side = side;
        if (side == null) {m_Side = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID ="NULL";}
    }
    
    /// <summary>
    /// Leaves every string field null and m_PlayTime at 0. The getters therefore return null rather
    /// than "NULL" until AssignValue is called.
    /// </summary>
    public CCharacterReportData() 
    {
        
    }
    
    /// <summary>
    /// Repeats the constructor's null-to-"NULL" rules and overwrites every field. It both fills an
    /// instance made with the parameterless constructor and replaces all values of an existing one,
    /// so a second call leaves no trace of the first. For example, AssignValue(null, "x", ...) sets
    /// CharacterID to "NULL" and WinOrLose to "x". Its side parameter also defaults to "", so
    /// omitting it resets Side to "" even if an earlier call set it.
    /// </summary>
    public void AssignValue(string characterID, string winOrLose, string gameMode, long playTime, string nodeID, string characterLevel, 
                        string characterGrade, string characterStar, string accountLevel, string VIPLevel, string trackingID, string side = "")
    {
         m_CharacterID = characterID;
        if (characterID == null) {m_CharacterID = "NULL";}
        m_WinOrLose = winOrLose;
        if (winOrLose == null) {m_WinOrLose = "NULL";}
        m_GameMode = gameMode;
        if (gameMode == null) {m_GameMode = "NULL";}
        m_PlayTime = playTime;
        m_NodeID = nodeID;
        if (nodeID == null) {m_NodeID = "NULL";}
        m_CharacterLevel = characterLevel;
        if (characterLevel == null) {m_CharacterLevel = "NULL";}
        m_CharacterGrade = characterGrade;
        if (characterGrade == null) {m_CharacterGrade = "NULL";}
        m_CharacterStar = characterStar;
        if (characterStar == null) {m_CharacterStar = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = VIPLevel;
        if (VIPLevel == null) {m_VIPLevel ="NULL";}
        m_Side = side;
        if (side == null) {m_Side = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID ="NULL";}
    }
    
    /// <summary>
    /// Written by the constructor or AssignValue; the getters below only read them, so values
    /// change only through another AssignValue call.
    /// </summary>
    private string m_CharacterID;
    private string m_WinOrLose;
    private string m_GameMode;
    /// <summary>
    /// Kept as passed with no range check; it is 0 after the parameterless constructor until
    /// AssignValue runs.
    /// </summary>
    private long m_PlayTime;
    private string m_NodeID;
    private string m_CharacterLevel;
    private string m_CharacterGrade;
    private string m_CharacterStar;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_Side;
    private string m_TrackingID;
    
    public string CharacterID
    {
        get { return m_CharacterID; }
    }
    
    public string WinOrLose
    {
        get { return m_WinOrLose; }
    }
    
    public string GameMode
    {
        get { return m_GameMode; }
    }
    
    public long PlayTime
    {
        get { return m_PlayTime; }
    }
    
    public string NodeID 
    {
        get { return m_NodeID; }
    }
    
    public string CharacterLevel
    {
        get { return m_CharacterLevel; }
    }
    
    public string CharacterGrade
    {
        get { return m_CharacterGrade; }
    }
    
    public string CharacterStar
    {
        get { return m_CharacterStar; }
    }
    
    public string AccountLevel
    {
        get { return m_AccountLevel; }
    }
    
    public string VIPLevel
    {
        get { return m_VIPLevel; }
    }
    
    public string Side
    {
        get { return m_Side; }
    }
    
    public string TrackingID
    {
        get { return m_TrackingID; }
    }
    

}
