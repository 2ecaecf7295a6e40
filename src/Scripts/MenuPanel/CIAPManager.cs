/*
 * Wraps a StoreController that is created lazily from CDataManager's ProductInfo table. The
 * controller is retried on each access while it is still null. BuyProductID starts a purchase and
 * reports any failure through OnPurchaseFailed, which shows a popup. ProcessPurchase maps the
 * bought product to a VIP bundle index and hands its receipt to the IAP panel. StoreInfo holds the
 * pack being bought until the purchase completes or fails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys the IAP packs through the store (UnityEngine.Purchasing). The store lists the products of CDataManager's
/// ProductInfo table; a paid purchase is sent to the server through the IAP panel, a failed one is shown to the player.
/// </summary>
public class CIAPManager : IStoreListener
{
	private static CIAPManager s_Instance = null;
	public static CIAPManager Instance
	{
		get
		{
			// The instance is created on the first access, without a lock.
			if (s_Instance == null)
			{
				s_Instance = new CIAPManager();
			}
			return s_Instance;
		}
	}

	// The store pack being bought: set by the pack that calls BuyProductID, cleared when the purchase ends.
	public static JStoreInfo StoreInfo { get; set; }

	private StoreController m_StoreController = null;

	public Product[] Products
	{
		get
		{
			if (!IsInitialized())
			{
				InitializePurchasing();
			}
			// With no product table, the controller stays null and callers get an empty array
			// instead of null.
			return IsInitialized() ? m_StoreController.products.all : new Product[0];
		}
	}

	private bool IsInitialized()
	{
		return m_StoreController != null;
	}

	private void InitializePurchasing()
	{
		List<JProductInfo> productInfos = CDataManager.Instance.ListProductInfo;
		// A missing or empty table leaves m_StoreController null, so IsInitialized stays false and
		// the next call tries again.
		if (productInfos == null || productInfos.Count == 0)
		{
			return;
		}

		ProductDefinition[] definitions = new ProductDefinition[productInfos.Count];
		for (int i = 0; i < productInfos.Count; i++)
		{
			// ProductInfoID becomes the product's id and ProductID its store-specific id.
			// GetVIPBundleIndex accepts either one.
			definitions[i] = new ProductDefinition(productInfos[i].ProductInfoID, productInfos[i].ProductID);
		}
		m_StoreController = new StoreController(this, definitions);
	}

	public void BuyProductID(string productId)
	{
		if (!IsInitialized())
		{
			InitializePurchasing();
		}

		if (!IsInitialized())
		{
			Debug.LogError("[CIAPManager] BuyProductID: FAIL. Not initialized.");
			// The product is null here; OnPurchaseFailed tolerates that in its log, clears
			// StoreInfo and shows the failure popup.
			OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
			return;
		}

		Product product = m_StoreController.products.WithID(productId);
		if (product == null || !product.availableToPurchase)
		{
			Debug.LogError("[CIAPManager] BuyProductID: FAIL. Product '" + productId + "' is not found or is not available for purchase.");
			OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			return;
		}

		Debug.Log("[CIAPManager] Purchasing product: '" + product.definition.storeSpecificId + "'");
		m_StoreController.InitiatePurchase(product);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Product product = args.purchasedProduct;
		Debug.Log("[CIAPManager] ProcessPurchase: PASS. Product: '" + product.definition.storeSpecificId + "'" + (StoreInfo != null ? ", store info " + StoreInfo.StoreInfoID : string.Empty));
		CUGUIManager.Instance.HideLoading();

		int package = GetVIPBundleIndex(product);
		CIAPPanel iapPanel = CUGUIManager.Instance.GetPanel("IAPPanel") as CIAPPanel;
		// Pending leaves the purchase unfinished at the store and StoreInfo still set. Complete is
		// returned only after the panel has been handed the receipt.
		if (package < 0 || iapPanel == null)
		{
			Debug.LogError("[CIAPManager] ProcessPurchase: no VIP bundle or no IAP panel for product '" + product.definition.id + "'; the purchase stays pending.");
			return PurchaseProcessingResult.Pending;
		}

		iapPanel.RequestVIPPointUpgrade(package, product.receipt);
		StoreInfo = null;
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("[CIAPManager] OnPurchaseFailed: FAIL. Product: '" + (product != null ? product.definition.storeSpecificId : "null") + "', PurchaseFailureReason: " + failureReason);
		StoreInfo = null;
		CUGUIManager.Instance.HideLoading();

		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
		popup.SetContent("Error", "Purchase failed: " + failureReason, CLanguageManager.LoadKey("Close"));
	}

	// The VIP bundle of a product: its index in the VIP bundle config, found by the product's ids.
	private int GetVIPBundleIndex(Product product)
	{
		List<CVIPBundleData> bundles = CDataManager.Instance.VIPBundleConfig.VIPDataList;
		for (int i = 0; i < bundles.Count; i++)
		{
			// A bundle whose ID equals either the generic or the store-specific product id
			// matches; the first match wins.
			if (bundles[i].ID == product.definition.id || bundles[i].ID == product.definition.storeSpecificId)
			{
				return i;
			}
		}
		// -1 makes ProcessPurchase leave the purchase Pending.
		return -1;
	}
}
