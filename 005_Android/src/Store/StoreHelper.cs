/*
 * Holds the app-wide store instance and sorts product listings. Init must run before Store is
 * used; until then, Store is null and IsStoreEnabled is false.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvodor.Common.Services.Game;


namespace Zenvodor.Common.Services.Store
{
    public class StoreHelper
    {
        public static bool IsStoreEnabled { get; set; }
        public static StoreImpl Store { get; set; }

        public static void Init()
        {
            Store = new StoreImpl(); 
            IsStoreEnabled = true;
        }

        public static List<ProductListingBase> GetPurchasableProducts(ListingInformationBase listingInfo)
        {
            var productList = new List<ProductListingBase>();

            // Missing listing data at any level yields an empty list rather than an exception.
            if (listingInfo != null && listingInfo.ProductListings != null && listingInfo.ProductListings.Keys != null)
            {
                var productListingKeys = listingInfo.ProductListings.Keys.ToList();

                // The keys are walked from last to first, but the list is sorted afterwards, so
                // this order does not affect the result.
                for (int i = productListingKeys.Count - 1; i >= 0; i--)
                {
                    string key = productListingKeys[i];
                    productList.Add(listingInfo.ProductListings[key]);
                }
            }

            // Sorts by ProductId in ascending order with the default string comparison, so IDs
            // "b", "a", "c" come back as "a", "b", "c".
            var OrderedPurchasableProductsList = (from p in productList orderby p.ProductId select p).ToList();
            
            return OrderedPurchasableProductsList;
        }
    }
}
