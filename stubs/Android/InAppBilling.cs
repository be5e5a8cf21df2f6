// Stands in for Xamarin.InAppBilling (Google Play in-app billing). It answers unpaid: no product is owned and a purchase does not
// go through (the user leaves the payment).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Price { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public class InAppBillingServiceConnection
	{
		public InAppBillingServiceConnection(Activity activity, string publicKey)
		{
		}

		public event Action OnConnected;

		public bool Connected { get; private set; }

		public InAppBillingHandler BillingHandler { get; private set; }

		public void Connect()
		{
			BillingHandler = new InAppBillingHandler();
			Connected = true;
			OnConnected?.Invoke();
		}
	}

	public class InAppBillingHandler
	{
		public event Action<int, Purchase, string, string> OnProductPurchased;
		public event Action OnUserCanceled;

		// The store lists what is asked for; it knows no titles or prices of its own.
		public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
		{
			IList<Product> products = skuList.Select(sku => new Product { ProductId = sku, Title = sku, Description = "", Price = "" }).ToList();
			return Task.FromResult(products);
		}

		public IList<Purchase> GetPurchases(string itemType)
		{
			return new List<Purchase>();
		}

		// Nothing is owned, so there is nothing to consume.
		public bool ConsumePurchase(Purchase purchase)
		{
			return false;
		}

		public void BuyProduct(Product product)
		{
			OnUserCanceled?.Invoke();
		}
	}
}
