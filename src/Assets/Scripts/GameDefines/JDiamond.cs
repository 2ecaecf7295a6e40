/*
 * Pairs a held diamond quantity with the currency settings fetched on first use from CDataManager
 * under the name "Diamond".
 */
using UnityEngine;

public class JDiamond
{

    private JCurrencyInfo mCurrencyInfo;
    private int mQuantity; 

    public JDiamond()
    {
    }
    
    /// <summary>
    /// Info
    /// </summary>
    public JCurrencyInfo Info
    {
        get
        {
            // If the lookup returns null nothing is cached, so the next access asks again.
            if (mCurrencyInfo == null)
            {
                mCurrencyInfo = CDataManager.Instance.GetCurrencyInfo("Diamond");
            }

            return mCurrencyInfo;
        }
    }
    
    /// <summary>
    /// Quantity
    /// </summary>
    public int Quantity
    {
        get { return mQuantity; }
        set { mQuantity = value; }
    }

    /// <summary>
    /// Set
    /// </summary>
    /// <param name="quantity">The quantity.</param>
    public void SetQuantity(int quantity)
    {
        // Same effect as the Quantity setter.
        mQuantity = quantity;
    }
}
