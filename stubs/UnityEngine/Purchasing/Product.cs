// Part of the plain stand-in of the Unity engine: the billing stand-in (Unity IAP's products; nothing here is ever paid).
namespace UnityEngine.Purchasing
{
	/// <summary>
	/// What the game's catalogue asks the store for: its own id and the id that the store knows.
	/// </summary>
	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId)
		{
			this.id = id;
			this.storeSpecificId = string.IsNullOrEmpty(storeSpecificId) ? id : storeSpecificId;
		}

		public string id { get; private set; }

		public string storeSpecificId { get; private set; }
	}

	/// <summary>
	/// What the store tells about a product. The stand-in has no price list: as Unity IAP's fake store does, it
	/// lists every product at "$0.01".
	/// </summary>
	public class ProductMetadata
	{
		internal ProductMetadata()
		{
			localizedPriceString = "$0.01";
		}

		public string localizedPriceString { get; private set; }
	}

	/// <summary>
	/// A product as the store lists it.
	/// </summary>
	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase { get; private set; }

		/// <summary>The receipt of the purchase that was paid; null while none was (in the stand-in, only a test can pay one).</summary>
		public string receipt { get; internal set; }
	}

	/// <summary>
	/// The products of a store.
	/// </summary>
	public class ProductCollection
	{
		private readonly Product[] m_Products;

		internal ProductCollection(Product[] products)
		{
			m_Products = products;
		}

		public Product[] all
		{
			get { return m_Products; }
		}

		public Product WithID(string id)
		{
			for (int i = 0; i < m_Products.Length; i++)
			{
				if (m_Products[i].definition.id == id || m_Products[i].definition.storeSpecificId == id)
				{
					return m_Products[i];
				}
			}
			return null;
		}
	}
}
