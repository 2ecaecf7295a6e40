// Part of the plain stand-in of the Unity engine: the billing stand-in, a store that never takes a payment.
using System;

namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	/// <summary>
	/// What the game registers with the store to hear how a purchase ended.
	/// </summary>
	public interface IStoreListener
	{
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	/// <summary>
	/// The store of the billing stand-in. It lists the products it is given, and it answers every purchase
	/// unpaid: InitiatePurchase reports PaymentDeclined to the listener. Nothing in the game or in the stand-in
	/// can make a purchase paid; only a test can, through CompletePurchaseForTest.
	/// </summary>
	public class StoreController
	{
		private static StoreController s_Current;

		private readonly IStoreListener m_Listener;

		public StoreController(IStoreListener listener, ProductDefinition[] definitions)
		{
			if (listener == null)
			{
				throw new ArgumentNullException("listener");
			}

			m_Listener = listener;
			Product[] products = new Product[definitions.Length];
			for (int i = 0; i < definitions.Length; i++)
			{
				products[i] = new Product(definitions[i], new ProductMetadata());
			}
			this.products = new ProductCollection(products);
			s_Current = this;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (product == null || products.WithID(product.definition.id) != product)
			{
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}

			Debug.Log("[Billing stand-in] Purchase of '" + product.definition.storeSpecificId + "' declined: this store takes no payment.");
			m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		/// <summary>
		/// For tests only: marks a purchase of the product as paid, with the given receipt, on the store created
		/// last, and hands it to that store's listener. Returns what the listener answered.
		/// </summary>
		public static PurchaseProcessingResult CompletePurchaseForTest(string productId, string receipt)
		{
			if (s_Current == null)
			{
				throw new InvalidOperationException("No store has been created.");
			}

			Product product = s_Current.products.WithID(productId);
			if (product == null)
			{
				throw new ArgumentException("The store has no product '" + productId + "'.", "productId");
			}

			product.receipt = receipt;
			return s_Current.m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}
