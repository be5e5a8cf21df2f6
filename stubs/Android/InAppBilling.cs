// Stands in for Xamarin.InAppBilling (Google Play in-app billing). It answers unpaid: no product is owned and a purchase does not
// go through (the user leaves the payment). Only a test's own call can change that: InAppBillingHandler.TestPurchasesGoThrough.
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

		public void Disconnect()
		{
			Connected = false;
		}
	}

	public class InAppBillingHandler
	{
		private static readonly List<Purchase> testPurchases = new List<Purchase>();
		private static bool testPurchasesGoThrough;

		// Test-only: while a test sets it, a purchase goes through and its product is owned; clearing it forgets those purchases.
		public static bool TestPurchasesGoThrough
		{
			get { return testPurchasesGoThrough; }
			set
			{
				testPurchasesGoThrough = value;
				if (!value) testPurchases.Clear();
			}
		}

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
			return testPurchases.ToList();
		}

		// A consumed purchase is no longer owned (a gold pack can be bought again).
		public bool ConsumePurchase(Purchase purchase)
		{
			return testPurchases.Remove(purchase);
		}

		public void BuyProduct(Product product)
		{
			if (!TestPurchasesGoThrough)
			{
				OnUserCanceled?.Invoke();
				return;
			}
			Purchase purchase = new Purchase { ProductId = product.ProductId };
			testPurchases.Add(purchase);
			OnProductPurchased?.Invoke(0, purchase, "", "");
		}
	}
}
