/*
 * Android-side store types that adapt in-app billing Product and Purchase objects to the shared
 * store base classes. StoreImpl holds one license set, which starts empty.
 * AndroidListingInformation maps product IDs to AndroidProductListing wrappers.
 * AndroidProductLicense and AndroidProductListing read their values from the wrapped object, and
 * their setters discard anything assigned. AndroidSyncOperation wraps a value that is already
 * available.
 */
using System.Collections.Generic;
using Xamarin.InAppBilling;
using System;
using Zenvodor.Common.Services.PhoneService;


namespace Zenvodor.Common.Services.Store
{
    public class StoreImpl
    {
        /// <summary>
        /// Created once per StoreImpl. Every read of LicenseInformation returns this same object,
        /// so entries added to its ProductLicenses stay there.
        /// </summary>
        private AndroidLicenseInformation licenseInfo;

        public StoreImpl()
        {
            licenseInfo = new AndroidLicenseInformation();
        }

        public LicenseInformationBase LicenseInformation
        {
            get { return licenseInfo; }
        }

    }

    public class AndroidSyncOperation<T> : IAsyncOperationBase<T>
    {
        private T _result;

        /// <summary>
        /// The result is fixed at construction, and no work happens later.
        /// </summary>
        public AndroidSyncOperation(T result)
        {
            _result = result;
        }

        public override T GetResults()
        {
            return _result;
        }

        public override Action<IAsyncOperationBase<T>, StoreAsyncStatus> Completed
        {
            // The assigned callback is discarded and never called. The value is available from
            // GetResults at once.
            set { }
        }
    }

    public class AndroidLicenseInformation : LicenseInformationBase
    {
        private Dictionary<string, ProductLicenseBase> _products;

        public AndroidLicenseInformation()
        {
            _products = new Dictionary<string, ProductLicenseBase>();
        }

        public override Dictionary<string, ProductLicenseBase> ProductLicenses
        {
            get { return _products; }
        }

    }

    public class AndroidListingInformation : ListingInformationBase
    {
        private Dictionary<string, ProductListingBase> _products;
        public AndroidListingInformation(IList<Product> products)
        {
            _products = new Dictionary<string, ProductListingBase>();
            // A null product list gives an empty listing map.
            if (products != null)
            {
                foreach (Product product in products)
                {
                    // The indexer assignment means a repeated product ID keeps the later product
                    // instead of throwing, as Add would.
                    _products[product.ProductId] = new AndroidProductListing(product);
                }
            }
        }

        public override Dictionary<string, ProductListingBase> ProductListings
        {
            get { return _products; }
        }
    }


    public class AndroidProductLicense : ProductLicenseBase
    {
        private Purchase _productLicense;

        public AndroidProductLicense(Purchase productLicense)
        {
            _productLicense = productLicense;
        }

        public override bool IsConsumable
        {
            // Every wrapped purchase reports itself as non-consumable.
            get { return false; }
            set { }
        }

        public override bool IsActive
        {
            // Every wrapped purchase reports itself as active, whatever the state of the purchase.
            get { return true; }
            set { }
        }

        public override string ProductId
        {
            // Reads the ID from the wrapped Purchase on each access.
            get { return _productLicense.ProductId; }
            set { }
        }
    }

    public class AndroidProductListing : ProductListingBase
    {
        private Product _productListing;

        /// <summary>
        /// Exposes the wrapped billing product for callers that need fields the base class lacks.
        /// </summary>
        public Product Product
        {
            get { return _productListing; }
        }

        public AndroidProductListing(Product productListing)
        {
            _productListing = productListing;
        }

        public override string FormattedPrice
        {
            // FormattedPrice maps to the product's Price field.
            get { return _productListing.Price; }
            set { }
        }

        public override string Name
        {
            get { return _productListing.Title; }
            set { }
        }

        public override string Description
        {
            get { return _productListing.Description; } set { }
        }

        public override List<string> Keywords
        {
            // Returns a new empty list on every read, so items added to it are lost.
            get { return new List<string>(); }
            set { }
        }

        public override string ProductId
        {
            get { return _productListing.ProductId; }
            set { }
        }

        public override string Tag
        {
            // Tag is empty and ImageUri is null for every Android listing.
            get { return ""; }
            set { }
        }

        public override Uri ImageUri
        {
            get { return null; }
            set { }
        }

    }
}
