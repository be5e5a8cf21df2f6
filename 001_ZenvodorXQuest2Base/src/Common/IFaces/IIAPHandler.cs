namespace Zenvodor.XQuest2Base.Common.IFaces
{
    using Zenvodor.Common.Services.Store;
    using Zenvodor.XQuest2Base.Scenes.IAP;

    /// <summary>
    /// Declares abilities for performing in-app purchase.
    /// </summary>
    public interface IIAPHandler
    {
        /// <summary>
        /// Sets the IAP layer that should be updated at important events such as acquiring
        /// and losing access to the internet.
        /// </summary>
        /// <param name="iapLayer">IAP layer to set.</param>
        void SetIAPLayer(IAPLayer iapLayer);

        /// <summary>
        /// Starting processing in-app purchasing.
        /// </summary>
        /// <param name="iapLayer">IAP layer to set.</param>
        void IAPStart(IAPLayer iapLayer);

        /// <summary>
        /// Stops in-app purchase subsystem.
        /// </summary>
        void IAPStop();

        /// <summary>
        /// Purchases the product specified on the store.
        /// </summary>
        /// <param name="product">Product to buy.</param>
        void IAPPurchaseProduct(ProductListingBase product);

        /// <summary>
        /// Checks for pending purchases.
        /// </summary>
        void CheckForPendingProducts();
    }
}
