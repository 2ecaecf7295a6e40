//-----------------[CCharSoulStonePurchaseReportData]----------------------//
//查看靈魂石是在哪個商店買的，花了多少貨幣
public class CCharSoulStonePurchaseReportData : CAnalyticReportData
{
    /// <summary>
    /// Ten string arguments and one long are taken by position, in the order of the fields below;
    /// since ten share one type, a misordered call compiles and sends a value to the wrong field.
    /// </summary>
    public CCharSoulStonePurchaseReportData(string charSoulStoneID, string purchase, string shopDetail, long quantity,
                                            string itemID, string accountLevel, string vipLevel, string trackingID,
                                            string arenaCoin, string crusadeCoin, string coin)
    {
        m_CharSoulStoneID = charSoulStoneID;
        // Each null string is stored and then replaced by the text "NULL", so every string getter
        // returns a non-null value.
        if (charSoulStoneID == null) {m_CharSoulStoneID = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_ShopDetail = shopDetail;
        if (shopDetail == null) {m_ShopDetail = "NULL";}
        // quantity is a long and is kept as passed, with no check for zero or a negative count.
        m_Quantity = quantity;
        m_ItemID = itemID;
        if (itemID == null) {m_ItemID = "NULL";}
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        // arenaCoin, crusadeCoin and coin are strings, not numbers, and each falls back to "NULL"
        // on its own, so a report can carry one and lack the others.
        m_ArenaCoin = arenaCoin;
        if (arenaCoin == null) {m_ArenaCoin = "NULL";}
        m_CrusadeCoin = crusadeCoin;
        if (crusadeCoin == null) {m_CrusadeCoin = "NULL";}
        m_Coin = coin;
        if (coin == null) {m_Coin = "NULL";}
    }
    
    /// <summary>
    /// These fields are private and written only in the constructor, so the record does not change
    /// once built.
    /// </summary>
    private string m_CharSoulStoneID;
    private string m_Purchase;
    private string m_ShopDetail;
    private long m_Quantity;
    private string m_ItemID;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_TrackingID;
    private string m_ArenaCoin;
    private string m_CrusadeCoin;
    private string m_Coin;
    
    public string CharSoulStoneID
    {
        get { return m_CharSoulStoneID; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string ShopDetail
    {
        get { return m_ShopDetail; }
    }
    
    public long Quantity
    {
        get { return m_Quantity; }
    }
    
    public string ItemID
    {
        get { return m_ItemID; }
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
    
    public string ArenaCoin
    {
        get { return m_ArenaCoin; }
    }
    
    public string CrusadeCoin
    {
        get { return m_CrusadeCoin; }
    }
    
    public string Coin
    {
        get { return m_Coin; }
    }
}
