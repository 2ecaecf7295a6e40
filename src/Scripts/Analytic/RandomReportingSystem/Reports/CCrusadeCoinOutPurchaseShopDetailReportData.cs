//-----------------[CCrusadeCoinOutPurchaseShopDetailReportData]----------------------//
//消費報表 - 商店進貨詳細 報表
public class CCrusadeCoinOutPurchaseShopDetailReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field and replaces any null string with "NULL";
    /// crusadeCoinQuantity is a long and is stored as passed. The parameters follow the order of
    /// CCoinOutPurchaseShopDetailReportData with accountID added at the end. Callers therefore pass
    /// the same eight values in that order and then accountID.
    /// </summary>
    public CCrusadeCoinOutPurchaseShopDetailReportData(string crusadeCoinOut, string purchase, string shopDetail, long crusadeCoinQuantity,
                                                string accountLevel, string vipLevel, string itemID, string trackingID, string accountID)
    {
        m_CrusadeCoinOut = crusadeCoinOut;
        if (crusadeCoinOut == null) {m_CrusadeCoinOut = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_ShopDetail = shopDetail;
        if (shopDetail == null) {m_ShopDetail = "NULL";}
        m_CrusadeCoinQuantity = crusadeCoinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_ItemID = itemID;
        if (itemID == null) {m_ItemID = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
        m_AccountID = accountID;
        if (accountID == null) {m_AccountID = "NULL";}
    }
    
    /// <summary>
    /// Only the constructor writes these fields; the properties are get-only, so a report keeps its
    /// values after construction.
    /// </summary>
    private string m_CrusadeCoinOut;
    private string m_Purchase;
    private string m_ShopDetail;
    /// <summary>
    /// Stored unchanged, so a zero or negative amount is not rejected.
    /// </summary>
    private long m_CrusadeCoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    private string m_ItemID;
    private string m_TrackingID;
    /// <summary>
    /// Set from the last constructor argument; passing null makes AccountID return "NULL", while ""
    /// stays "".
    /// </summary>
    private string m_AccountID;
    
    public string CrusadeCoinOut
    {
        get { return m_CrusadeCoinOut; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string ShopDetail
    {
        get { return m_ShopDetail; }
    }
    
    /// <summary>
    /// Returns the long given to the constructor, with no conversion.
    /// </summary>
    public long CrusadeCoinQuantity
    {
        get { return m_CrusadeCoinQuantity; }
    }
    
    public string AccountLevel
    {
        get { return m_AccountLevel; }
    }
    
    public string VIPLevel
    {
        get { return m_VIPLevel; }
    }
    
    public string ItemID
    {
        get { return m_ItemID; }
    }
    
    public string TrackingID
    {
        get { return m_TrackingID; }
    }
    
    public string AccountID
    {
        get { return m_AccountID; }
    }
}
