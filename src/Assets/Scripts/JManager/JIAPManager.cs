using JCore;

using UnityEngine.Purchasing;

/// <summary>
/// The in-app purchase catalogue of the account. Refresh (after a login) reloads the IAP tables of
/// CDataManager (products, store entries, packs) and registers the products with the store through
/// CIAPManager, so the IAP panel lists what can be bought.
/// </summary>
public class JIAPManager
{
	public JIAPManager()
	{
	}

	/// <summary>
	/// Called after a login. The table loads come before the store is read.
	/// </summary>
	public void Refresh()
	{
		CDataManager data = CDataManager.Instance;
		data.LoadListProductInfo(true);
		data.LoadListStoreInfo(true);
		data.LoadListPackInfo(true);

		// The store registers the products of the ProductInfo table on first use
		Product[] products = CIAPManager.Instance.Products;

		int available = 0;
		// The count only feeds the log below; nothing is filtered from the catalogue.
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].availableToPurchase)
			{
				available++;
			}
		}

		JLog.Log(1, "[JIAPManager] " + products.Length + " products in the store, " + available + " available");
	}
}
