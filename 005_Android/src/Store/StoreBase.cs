/*
 * Declares a platform-neutral in-app store model. A store loads listings, exposes licenses and
 * requests purchases, and listings and licenses are held in dictionaries. An async operation
 * reports a StoreAsyncStatus through its Completed callback and returns its value through
 * GetResults. StoreImpl.cs subclasses the license, listing and operation types for Android.
 */
using System;
using System.Collections.Generic;

namespace Zenvodor.Common.Services.Store
{
    public abstract class StoreBase
    {
        public abstract IAsyncOperationBase<ListingInformationBase> LoadListingInformationAsync();

        public abstract LicenseInformationBase LicenseInformation { get; }

        public abstract IAsyncOperationBase<string> RequestProductPurchaseAsync(string productId, bool includeReceipt);

        public abstract void ReportProductFulfillment(string productId);

        public abstract Guid AppId { get; }
    }

    public abstract class LicenseInformationBase
    {
        public abstract Dictionary<string, ProductLicenseBase> ProductLicenses { get; }
    }

    public abstract class IAsyncOperationBase<T>
    {
        /// <summary>
        /// This property is set-only: a caller assigns the callback that receives the operation and
        /// its status.
        /// </summary>
        public abstract Action<IAsyncOperationBase<T>, StoreAsyncStatus> Completed { set; }

        public abstract T GetResults();
    }

    public abstract class ListingInformationBase
    {
        /// <summary>
        /// StoreHelper.GetPurchasableProducts reads this map and sorts its values by ProductId.
        /// </summary>
        public abstract Dictionary<string, ProductListingBase> ProductListings { get; }
    }

    public abstract class ProductLicenseBase
    {
        public abstract bool IsConsumable { get; set; }

        public abstract bool IsActive { get; set; }

        public abstract string ProductId { get; set; }
    }

    public abstract class ProductListingBase
    {
        public abstract string FormattedPrice { get; set; }

        public abstract string Name { get; set; }

        public abstract string Description { get; set; }

        public abstract List<string> Keywords { get; set; }

        public abstract string ProductId { get; set; }

        public abstract string Tag { get; set; }

        public abstract Uri ImageUri { get; set; }
    }

}
