/*
 * Contract through which an IAPLayer scene drives in-app purchasing: session start and stop,
 * buying a listed product and rechecking pending purchases.
 */
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Scenes.IAP;

namespace Zenvodor.XQuestRogueBase.Common.IFaces
{

    public interface IIAPHandler
    {
        void SetIAPLayer(IAPLayer iapLayer);
        void IAPStart(IAPLayer iapLayer);
        void IAPStop();

        void IAPPurchaseProduct(ProductListingBase product);
        void CheckForPendingProducts();
    }

}
