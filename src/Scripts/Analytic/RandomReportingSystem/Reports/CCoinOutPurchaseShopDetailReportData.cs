//-----------------[CCoinOutPurchaseShopDetailReportData]----------------------//
//消費報表 - 商店進貨詳細 報表
public class CCoinOutPurchaseShopDetailReportData : CAnalyticReportData
{
    /// <summary>
    /// Copies each argument into its field and replaces a null string with "NULL"; coinQuantity is
    /// stored as passed. itemID comes between vipLevel and trackingID, and all three are strings,
    /// so a positional call that swaps them still compiles but stores the values in the wrong
    /// fields.
    /// </summary>
    public CCoinOutPurchaseShopDetailReportData(string CoinOut, string purchase, string shopDetail, long coinQuantity,
                                                string accountLevel, string vipLevel, string itemID, string trackingID)
    {
        m_CoinOut = CoinOut;
        if (CoinOut == null) {m_CoinOut = "NULL";}
        m_Purchase = purchase;
        if (purchase == null) {m_Purchase = "NULL";}
        m_ShopDetail = shopDetail;
        if (shopDetail == null) {m_ShopDetail = "NULL";}
        m_CoinQuantity = coinQuantity;
        m_AccountLevel = accountLevel;
        if (accountLevel == null) {m_AccountLevel = "NULL";}
        m_VIPLevel = vipLevel;
        if (vipLevel == null) {m_VIPLevel = "NULL";}
        m_ItemID = itemID;
        if (itemID == null) {m_ItemID = "NULL";}
        m_TrackingID = trackingID;
        if (trackingID == null) {m_TrackingID = "NULL";}
    }
    
    /// <summary>
    /// Written only by the constructor; the properties below are get-only, so values are fixed once
    /// built.
    /// </summary>
    private string m_CoinOut;
    private string m_Purchase;
    private string m_ShopDetail;
    /// <summary>
    /// Kept as passed, so zero or negative amounts are not rejected.
    /// </summary>
    private long m_CoinQuantity;
    private string m_AccountLevel;
    private string m_VIPLevel;
    /// <summary>
    /// Reads "NULL" when the caller passed null, and "" when it passed an empty string.
    /// </summary>
    private string m_ItemID;
    private string m_TrackingID;
    
    public string CoinOut
    {
        get { return m_CoinOut; }
    }
    
    public string Purchase
    {
        get { return m_Purchase; }
    }
    
    public string ShopDetail
    {
        get { return m_ShopDetail; }
    }
    
    public long CoinQuantity
    {
        get { return m_CoinQuantity; }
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
}
