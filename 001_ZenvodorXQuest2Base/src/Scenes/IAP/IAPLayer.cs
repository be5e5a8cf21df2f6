/*
 * Runs the in-app purchase screen, where the player sees the store products for one mode, buys
 * them and redeems coupon codes. The constructor builds the panels and then starts loading, which
 * hands the layer to GameMainBase.IAPHandler. LoadListingInformationAsyncCompleted and
 * RequestProductPurchaseAsyncCompleted are public completion methods for the listing and the
 * purchase. A purchase tap stores selectedProduct, and every later step reads it: granting the
 * product, removing it from the list, logging, and submitting the receipt through MPClient. Coupon
 * codes come from the system keyboard and go to a separate CmnMPClient. The errorDlg and
 * confirmDlg fields hold the open dialogs so that the back button can close them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.Common.Services.Logging;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.XQuest2Base.Scenes.IAP
{
    public class IAPLayer : BaseTitleBarLayer
    {
        #region Contents

        /// <summary>
        /// Durable mode lists durable products, pruned of ultimate-related entries and sorted.
        /// Consumable mode lists consumable products plus the custom consumables that IAPHelper
        /// adds.
        /// </summary>
        public enum IAPLayerModes { Durable, Consumable }

        public IAPLayer.IAPLayerModes Mode;

        /// <summary>
        /// LoadProducts sets this to false, and the listing callback sets it back to true whatever
        /// status arrives, including a failure or a cancel.
        /// </summary>
        public bool IsProductsLoaded = false;

        private ServerLoadingPanel loadingPanel;

        private CDControlButton btnRefresh;
        private CDControlButton btnRestorePurchases;
        private CDControlButton btnReeemCode;
        private CCLabelBMFontFit lblWait;


        CCLabelBMFont lblNoData;
        IAPListPanel listPanel;
        IAPItemDetailsPanel detailsPanel;

        ConfirmDialog errorDlg;
        ConfirmDialog confirmDlg;

        /// <summary>
        /// Each purchase tap sets this field, and the completion methods and receipt submission
        /// read it afterwards. A second tap before a purchase completes replaces the product those
        /// steps act on.
        /// </summary>
        ProductListingBase selectedProduct;
        /// <summary>
        /// Stays null until a listing completes. EnableItemsList treats null the same as an empty
        /// list.
        /// </summary>
        List<ProductListingBase> products;

        MPClient mp;

        #endregion

        /// <summary>
        /// The order matters: LoadProducts calls ShowLoading, which touches the loading panel, the
        /// list panels and btnRefresh, so those must already exist.
        /// </summary>
        public IAPLayer(IAPLayer.IAPLayerModes mode)
        {
            this.Mode = mode;
            
            CreateBackground();
            CreateContents();
            InitOnline();
            LoadProducts();
        }


        #region Actions

        public override void OnEnter()
        {
            GameMainBase.IAPHandler.SetIAPLayer(this);

            base.OnEnter();
        }

        public override void OnExit()
        {
            // Stops the IAP handler when the layer leaves the scene graph, matching the
            // SetIAPLayer registration in OnEnter.
            GameMainBase.IAPHandler.IAPStop();

            base.OnExit();
        }


        #endregion



        public override void OnBackButtonTap(object sender)
        {
            // The layer navigates back only when no dialog was open to absorb the press.
            if (!this.BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Closes at most one dialog per press, the error dialog before the confirm dialog, and
        /// returns true so the caller does not leave the screen. The fields are nulled in the
        /// DialogClosed handlers.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (this.errorDlg != null)
            {
                this.errorDlg.Close(false);
                return true;
            }

            if (this.confirmDlg != null)
            {
                this.confirmDlg.Close(false);
                return true;
            }

            return false;
        }

        private void InitOnline()
        {
            this.mp = new MPClient();
            this.mp.IAPSubmitCompleted += new MPClient.IAPSubmitCompletedDelegate(this.mp_IAPSubmitCompleted);
        }




        #region Screen Controls

        private void CreateContents()
        {
            base.CreateStdTitleBar(true);

            this.CreateLoadingPanel();
            this.CreateItemsPanels();
        }

        private void CreateLoadingPanel()
        {
            CCSize wSize = CCDirector.SharedDirector.WinSize;

            // The panel is 90% of the screen width and 60% of its height, centred. On an 800x480
            // screen that is 720x288 at (400,240).
            this.loadingPanel = new Zenvodor.XQuest2Base.Scenes.Common.ServerLoadingPanel(wSize.Width / 100f * 90f, wSize.Height / 100f * 60f, null);

            this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.loadingPanel.Position = new CCPoint(wSize.Width / 2f, wSize.Height / 2f);
            base.AddChild(this.loadingPanel);
        }

        private void EnableLoading(bool enabled)
        {
            if (enabled)
            {
                this.loadingPanel.Visible = true;
                this.loadingPanel.StartLoading();
            }
            else
            {
                this.loadingPanel.StopLoading();
                this.loadingPanel.Visible = false;
            }
        }

        private void CreateItemsPanels()
        {
            CCSize wSize = CCDirector.SharedDirector.WinSize;

            //LEFT PANEL
            float panelWidth = wSize.Width*0.58f;
            // The list panel is 58% of the width and 85% of the usable height. The wrapper is
            // anchored top-left at the top of the screen and tall enough to reach down to panelY.
            // For example, on 800x480 with a usable height of 400: panelHeight is 340, panelY is
            // 60, and the wrapper is 464x420 at (16,480).
            float panelHeight = GetUsableHeight() * 0.85f;
            float panelX = wSize.Width*0.02f;
            float panelY = GetUsableHeight() - panelHeight;

            CCNode wrapper = new CCNode();
            wrapper.ContentSize = new CCSize(panelWidth, wSize.Height - panelY);
            wrapper.AnchorPoint = new CCPoint(0f, 1f);
            wrapper.Position = new CCPoint(panelX, wSize.Height);
            this.AddChild(wrapper,2);

            // Reset to zero because the list panel is positioned inside the wrapper, not on the
            // layer.
            panelX = 0f;
            panelY = 0f;
            panelWidth = wrapper.ContentSize.Width;

            this.listPanel = new IAPListPanel(panelWidth, panelHeight, panelX, panelY);
            this.listPanel.ProductTapped += new IAPListPanel.ItemTappedDelegate(listPanel_ProductTapped);
            wrapper.AddChild(this.listPanel);

            //RIGHT PANEL
            panelX = wSize.Width * 0.58f;
            // The details panel spans from 58% to 98% of the width. On an 800-wide screen that
            // gives x 464 and width 800-16-464 = 320.
            panelWidth = wSize.Width - (wSize.Width * 0.02f) - panelX;

            panelHeight = GetUsableHeight() * 0.87f;
            panelY = GetUsableHeight() * 0.99f;

            this.detailsPanel = new IAPItemDetailsPanel(panelWidth, panelHeight, panelX, panelY);
            this.detailsPanel.PurchaseTapped += new IAPItemDetailsPanel.PurchaseTappedDelegate(detailsPanel_PurchaseTapped);
            this.AddChild(this.detailsPanel);


            //MESSAGE
            panelWidth = wSize.Width * 0.7f;
            panelHeight = wSize.Height * 0.14f;
            this.lblNoData = new CCLabelBMFontFit(UIHelper.FormatStringForUI(XRes.iapNoData), "fonts/std-main-font-export.fnt", panelWidth, panelHeight);
            this.lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.lblNoData.Position = wSize.Center;
            this.lblNoData.Visible = false;
            this.AddChild(this.lblNoData);

            //RELOAD BUTTON
            panelWidth = wSize.Width * 0.27f;
            // The reload button copies the back button's height and y. Its x is pulled in by half
            // its width so that its right edge sits at 98% of the width: on 800 wide, the width is
            // 216 and x is 784-108 = 676.
            panelHeight = btnBackTitlebar.ContentSizeInPixels.Height;
            panelX = wSize.Width * 0.98f - panelWidth / 2f;
            panelY = btnBackTitlebar.PositionY;

            btnRefresh = UIHelper.CreateFixedSizeButton("controls/button-std", panelWidth, panelHeight, panelX, panelY, XRes.stdReload);
            btnRefresh.OnButtonTap += new CCButtonTapDelegate(btnRefresh_OnButtonTap);
            this.topbarPanel.AddChild(btnRefresh);

            panelWidth = wSize.Width * 0.27f;
            panelX = wSize.Width * 0.5f;
            // The redeem button is centred horizontally on the title bar row. lblWait takes the
            // same spot at 1.4 times the width and replaces the button while a coupon request is
            // running.
            btnReeemCode = UIHelper.CreateFixedSizeButton("controls/button-std", panelWidth, panelHeight, panelX, panelY, XRes.iapRedeem);
            btnReeemCode.OnButtonTap += new CCButtonTapDelegate(btnReeemCode_OnButtonTap);
            this.topbarPanel.AddChild(btnReeemCode);

            lblWait = new CCLabelBMFontFit(XRes.couponWait, "fonts/std-main-font-export.fnt", panelWidth * 1.4f, panelHeight * 0.6f, CCTextAlignment.Center);

            lblWait.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblWait.Position = new CCPoint(panelX, panelY);
            lblWait.Visible = false;
            this.topbarPanel.AddChild(lblWait);
        }

        void btnReeemCode_OnButtonTap(object sender)
        {
            this.OpenRedeemInput();
        }

        void btnRefresh_OnButtonTap(object sender)
        {
            this.LoadProducts();
        }

        /// <summary>
        /// Handles three states. Enabled with products shows the list and details panels and hides
        /// reload. Enabled with no products shows the no-data label and the reload button. Disabled
        /// hides everything. The restore button is toggled only if it exists.
        /// </summary>
        private void EnableItemsList(bool enabled)
        {
            if (enabled)
            {
                if (this.products != null && this.products.Count > 0)
                {
                    this.listPanel.Visible = true;
                    this.detailsPanel.Visible = true;
                    this.lblNoData.Visible = false;

                    this.btnRefresh.Visible = this.btnRefresh.Enabled = false;

                    if (this.btnRestorePurchases != null)
                        this.btnRestorePurchases.Visible = this.btnRestorePurchases.Enabled = true;
                }
                else
                {
                    this.listPanel.Visible = false;
                    this.detailsPanel.Visible = false;
                    this.lblNoData.Visible = true;

                    this.btnRefresh.Visible = this.btnRefresh.Enabled = true;

                    if (this.btnRestorePurchases != null)
                        this.btnRestorePurchases.Visible = this.btnRestorePurchases.Enabled = false;
                }
            }
            else
            {
                this.listPanel.Visible = false;
                this.detailsPanel.Visible = false;
                this.lblNoData.Visible = false;

                this.btnRefresh.Visible = this.btnRefresh.Enabled = false;

                if (this.btnRestorePurchases != null)
                    this.btnRestorePurchases.Visible = this.btnRestorePurchases.Enabled = false;
            }
        }


        /// <summary>
        /// ShowLoading and ShowItemsList are the paired switches used around every asynchronous
        /// store or server call.
        /// </summary>
        private void ShowLoading()
        {
            this.EnableLoading(true);
            this.EnableItemsList(false);
        }

        private void ShowItemsList()
        {
            this.EnableLoading(false);
            this.EnableItemsList(true);
        }

        #endregion

        #region Load Products

        private void LoadProducts()
        {
            try
            {
                this.IsProductsLoaded = false;

                this.ShowLoading();

                // If IAPStart throws, the catch shows the list again. With products unchanged,
                // that means either the previous list or the no-data state with reload.
                GameMainBase.IAPHandler.IAPStart(this);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
                this.ShowItemsList();
            }
        }

        public void LoadListingInformationAsyncCompleted(IAsyncOperationBase<ListingInformationBase> sender, StoreAsyncStatus status)
        {
            try
            {
                // Set before the status check, so a failed or cancelled load still counts as
                // loaded.
                this.IsProductsLoaded = true;

                if (status == StoreAsyncStatus.Completed)
                {
                    ListingInformationBase result = sender.GetResults();
                    // The purchasable products are filtered by Mode, then Durable mode prunes and
                    // sorts and Consumable mode appends the custom products.
                    this.products = StoreHelper.GetPurchasableProducts(result);

                    if (this.Mode == IAPLayerModes.Durable)
                        this.products = this.products.Where(x => IAPHelper.IsProductDurable(x.ProductId)).ToList();
                    else
                        this.products = this.products.Where(x => IAPHelper.IsProductConsumable(x.ProductId)).ToList();

                    if (this.Mode == IAPLayerModes.Durable)
                        IAPHelper.RemoveUltimateRelatedProductsAndSort(this.products);

                    if (this.Mode == IAPLayerModes.Consumable)
                        IAPHelper.AddCustomConsumableProducts(this.products);

                    // The panel is filled through RunAction. ShowItemsList in the finally block
                    // runs first and already sees the new products field.
                    CCCallFunc func = new CCCallFunc(this.RefreshProducts);
                    this.RunAction(func);
                }
                else if (status != StoreAsyncStatus.Canceled)
                    this.ShowErrorMessage(XRes.iapErrLoad);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
            finally
            {                
                this.ShowItemsList();
            }
        }

        private void RefreshProducts()
        {
            try
            {
                this.listPanel.SetProducts(this.products);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
        }

        void listPanel_ProductTapped(ProductListingBase product)
        {
            try
            {
                this.detailsPanel.SetProduct(product);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
        }

        void detailsPanel_PurchaseTapped(ProductListingBase product)
        {
            try
            {
                // Taps are ignored during a scene transition or while the list is hidden, that is,
                // while loading or when there are no products.
                if (!this.IsInTransition && this.listPanel.Visible)
                {
                    this.selectedProduct = product;                    

                    // Store products go to the IAP handler. Custom products are granted locally by
                    // PurcahseCustomProduct.
                    if (!IAPHelper.IsProductCustom(product.ProductId))
                        GameMainBase.IAPHandler.IAPPurchaseProduct(product);                        
                    else
                        this.PurcahseCustomProduct();
                }
            }
            catch (Exception xx)
            {
                // In Consumable mode, a failed purchase request triggers a check for pending
                // products before the error is handled.
                if (this.Mode == IAPLayerModes.Consumable)
                    IAPHelper.CheckForPendingProducts();

                XQHelper.HandleCommonError(xx, this);
            }
        }

        private void PurcahseCustomProduct()
        {
            // Only this one custom id is acted on, and other custom ids do nothing. After
            // launching the external page, CustomProductPurchaseCompleted is scheduled 0.5 s
            // later.
            if (this.selectedProduct.ProductId == "aq2_fbgoldpack_01")
            {
                PhoneHelper.LaunchFacebook("https://fanpage.example/game", "YOUR_FACEBOOK_APP_ID");
                this.RunAction(new CCSequence(new CCDelayTime(0.5f), new CCCallFunc(this.CustomProductPurchaseCompleted)));
            }        
        }

        public void CustomProductPurchaseCompleted()
        {
            try
            {
                // The product is applied and unlocked only once. A repeat still removes the entry
                // from the list and submits a receipt.
                if (!XQContext.IsProductPurchased(this.selectedProduct.ProductId))
                {
                    IAPHelper.ApplyProduct(this.selectedProduct.ProductId);

                    XQContext.UnlockedItems.UnlockItem(selectedProduct.ProductId);
                    this.UpdateTitlebarValues();
                }

                this.RemoveProduct(this.selectedProduct.ProductId);

                try
                {
                    LogHelper.LogEvent("CUST_PURCHASE", this.selectedProduct.ProductId);
                }
                catch
                { }

                // Custom products have no store receipt, so a prefixed product id is submitted in
                // its place.
                this.StoreProductReceipt("CUST_PROD:" + this.selectedProduct.ProductId);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
        }

        public void RequestProductPurchaseAsyncCompleted(IAsyncOperationBase<string> sender, StoreAsyncStatus status)
        {
            try
            {
                // Only a Completed status does anything. Other statuses leave the product
                // ungranted and show no message.
                if (status == StoreAsyncStatus.Completed)
                {
                    IAPHelper.ApplyProduct(this.selectedProduct.ProductId);
                    
                    // Durable products are unlocked and removed from the list. Consumables stay
                    // listed so they can be bought again.
                    if (IAPHelper.IsProductDurable(this.selectedProduct.ProductId))
                    {
                        XQContext.UnlockedItems.UnlockItem(selectedProduct.ProductId);
                        this.RemoveProduct(this.selectedProduct.ProductId);

                        if (XQContext.Slot != null)
                        {
                            XQContext.Slot.RefreshHeroesIAP();                            
                        }
                    }

                    if (IAPHelper.IsProductRemovingAds(this.selectedProduct.ProductId))
                    {
                        this.RemoveAds(true);
                    }

                    this.UpdateTitlebarValues();

                    // Logging failures are swallowed so they cannot stop the receipt submission
                    // that follows.
                    try
                    {
                        LogHelper.LogEvent("IAP_PURCHASE", this.selectedProduct.ProductId);
                    }
                    catch
                    {}

                    // The receipt string returned by the store operation is submitted along with
                    // the product details.
                    this.StoreProductReceipt(sender.GetResults());
                }
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
        }

        private void RemoveProduct(string productId)
        {
            // Removes only the first entry whose id matches. The list is then pruned and sorted
            // again, and the details panel is cleared because the shown product may be gone.
            for (int i = 0; i < this.products.Count; i++)
            {
                if (this.products[i].ProductId == productId)
                {
                    this.products.RemoveAt(i);
                    break;
                }
            }

            IAPHelper.RemoveUltimateRelatedProductsAndSort(this.products);

            this.detailsPanel.SetProduct(null);
            this.listPanel.SetProducts(this.products);
        }

        private void StoreProductReceipt(string receipt)
        {
            try
            {
                // The loading view stays up until mp_IAPSubmitCompleted restores the list.
                this.ShowLoading();

                IAPSubmitParams p = new IAPSubmitParams();
                p.ProductId = this.selectedProduct.ProductId;
                p.ProductName = this.selectedProduct.Name;
                p.ProductPrice = this.selectedProduct.FormattedPrice;
                p.IapReceipt = receipt;

                this.mp.IAPSubmit(p);
            }
            catch (Exception xx)
            {
                // If submission throws, the completion handler runs with null so the loading view
                // is cleared. The product has already been granted locally by then.
                this.mp_IAPSubmitCompleted(null);
                XQHelper.HandleCommonError(xx, this, false);
            }
        }

        /// <summary>
        /// The result argument is not read, so the success message appears whatever the server
        /// returns. The purchase achievement counts store products only.
        /// </summary>
        private void mp_IAPSubmitCompleted(IAPSubmitResult result)
        {
            this.ShowItemsList();
            this.ShowConfirmMessage(XRes.iapComplete);

            if (selectedProduct != null && !IAPHelper.IsProductCustom(this.selectedProduct.ProductId))
                AchievementContext.IAPPurchased();
            
        }

        private void ShowConfirmMessage(string message)
        {
            // The reference is kept so that BackButtonPressed can close the dialog. A second call
            // replaces the field with the newer dialog.
            this.confirmDlg = new ConfirmDialog(message, 30, true);
            this.confirmDlg.InitDialog(65f, 60f);
            this.confirmDlg.DialogClosed += new Action<bool>(confirmDlg_DialogClosed);
            this.AddChild(this.confirmDlg, 1000);
        }

        void confirmDlg_DialogClosed(bool obj)
        {
            this.confirmDlg = null;
        }

        private void ShowErrorMessage(string errorMessage)
        {
            this.errorDlg = new ConfirmDialog(errorMessage, 35, true);
            this.errorDlg.InitDialog(70f, 70f);
            this.errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
            this.AddChild(this.errorDlg, 1000);
        }

        void errorDlg_DialogClosed(bool obj)
        {
            this.errorDlg = null;
        }


        #endregion

        #region Coupons

        private void OpenRedeemInput()
        {
            try
            {
                this.MusicPause();
                // Music is paused while the system keyboard is open and resumed in the finally
                // block of CouponCodeInputComplete.
                Guide.BeginShowKeyboardInput(PlayerIndex.One, XRes.couponInputTitle, "", "", new AsyncCallback(this.CouponCodeInputComplete), null);
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
        }

        protected void CouponCodeInputComplete(IAsyncResult r)
        {
            try
            {
                // Blank input is ignored silently. Otherwise the code is uppercased and trimmed,
                // so " abc12 " becomes "ABC12".
                string value = Guide.EndShowKeyboardInput(r);

                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = value.ToUpper().Trim();

                    // The redeem button is hidden and the wait label shown until the finally block
                    // in mp_RedeemCouponCompleted swaps them back.
                    this.btnReeemCode.Visible = this.btnReeemCode.Enabled = false;
                    this.lblWait.Visible = !this.btnReeemCode.Visible;

                    Zenvodor.Common.Common.Online.CmnMPClient mp = new Zenvodor.Common.Common.Online.CmnMPClient();

                    // Copies this game's device and app context into the shared client's static
                    // context before each request. RestoreCoupon repeats the same copy.
                    Zenvodor.Common.Common.Online.CmnMPContext.DeviceId = MPContext.DeviceId;
                    Zenvodor.Common.Common.Online.CmnMPContext.AppVersionNumber = MPContext.AppVersionNumber;
                    Zenvodor.Common.Common.Online.CmnMPContext.OsVersion = MPContext.OsVersion;
                    Zenvodor.Common.Common.Online.CmnMPContext.LanguageCode = MPContext.LanguageCode;
                    Zenvodor.Common.Common.Online.CmnMPContext.IsPaidApp = MPContext.IsPaidApp;

                    mp.RedeemCouponCompleted += new Zenvodor.Common.Common.Online.CmnMPClient.RedeemCouponCompletedDelegate(mp_RedeemCouponCompleted);

                    mp.RedeemCoupon("aq2", value);
                }
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);

                this.btnReeemCode.Visible = this.btnReeemCode.Enabled = true;
                this.lblWait.Visible = !this.btnReeemCode.Visible;
            }
            finally
            {
                this.MusicResume();
            }
        }

        private void mp_RedeemCouponCompleted(Zenvodor.Common.Common.Online.Entity.RedeemCouponResult result)
        {
            try
            {
                // A cancelled result shows nothing. Failures are checked in a fixed order (already
                // used, expired, app too old, not found) and fall back to the server's message. An
                // empty message shows no dialog.
                if (!result.IsCancelled)
                {
                    string msg = null;

                    if (result.IsOk)
                        this.ApplyCoupon(result);
                    else if (result.IsAlreadyUsed)
                        msg = XRes.couponAlreadyUsed;
                    else if (result.IsExpired)
                        msg = XRes.couponExpired;
                    else if (result.IsMinAppVersionOld)
                        msg = XRes.couponAppVersionOld;
                    else if (result.IsNotFound)
                        msg = XRes.couponNotFound;
                    else
                        msg = result.ErrorMessage;

                    if (!string.IsNullOrEmpty(msg))
                    {
                        this.ShowConfirmMessage(msg);
                    }
                }
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
            }
            finally
            {
                try
                {
                    this.btnReeemCode.Visible = this.btnReeemCode.Enabled = true;
                    this.lblWait.Visible = !this.btnReeemCode.Visible;
                }
                catch
                { }
            }
        }

        private void ApplyCoupon(Zenvodor.Common.Common.Online.Entity.RedeemCouponResult result)
        {
            try
            {
                string productId = null;
                int qty = 0;

                // Maps each perk code to a product id. Only the gold perk carries a quantity. An
                // unknown perk code leaves productId null, so nothing is applied and no message
                // appears.
                if (result.PerkCode == "aq2u") productId = "aq2_ultimatepack_01";
                else if (result.PerkCode == "aq2h1") productId = "aq2_heropack_01";
                else if (result.PerkCode == "aq2h2") productId = "aq2_heropack_02";
                else if (result.PerkCode == "aq2on") productId = "aq2_onlinepack_01";
                else if (result.PerkCode == "aq2cts") productId = "aq2_locationpack_01";
                else if (result.PerkCode == "aq2gld")
                {
                    productId = "aq2_goldpack_01";
                    qty = result.PerkQuantity;
                }

                if (!string.IsNullOrEmpty(productId))
                {
                    // Quantity perks need an active slot. Without one, the player is told so and
                    // the server is asked to restore the coupon.
                    if (qty > 0 && XQContext.Slot == null)
                    {
                        this.ShowConfirmMessage(XRes.couponNeedSlot);
                        this.RestoreCoupon(result);
                    }
                    else
                    {
                        IAPHelper.ApplyProduct(productId, qty);
                        XQContext.UnlockedItems.UnlockItem(productId);

                        string desc = result.PerkDescription;

                        // For example, a description "Gold" with quantity 500 is shown as "Gold
                        // (500)", and an empty description becomes "???".
                        if (string.IsNullOrEmpty(desc))
                            desc = "???";

                        if (qty > 0)
                            desc = desc + " (" + qty + ")";

                        this.ShowConfirmMessage(UIHelper.FormatString(XRes.couponConfirm, desc));
                    }
                }
            }
            catch (Exception xx)
            {
                XQHelper.HandleCommonError(xx, this);
                // Any exception while applying also asks the server to restore the coupon.
                this.RestoreCoupon(result);
            }
        }

        private void RestoreCoupon(Zenvodor.Common.Common.Online.Entity.RedeemCouponResult result)
        {
            try
            {
                Zenvodor.Common.Common.Online.CmnMPClient mp = new Zenvodor.Common.Common.Online.CmnMPClient();

                Zenvodor.Common.Common.Online.CmnMPContext.DeviceId = Zenvodor.XQuest2Base.Online.MPContext.DeviceId;
                Zenvodor.Common.Common.Online.CmnMPContext.AppVersionNumber = Zenvodor.XQuest2Base.Online.MPContext.AppVersionNumber;
                Zenvodor.Common.Common.Online.CmnMPContext.OsVersion = Zenvodor.XQuest2Base.Online.MPContext.OsVersion;
                Zenvodor.Common.Common.Online.CmnMPContext.LanguageCode = Zenvodor.XQuest2Base.Online.MPContext.LanguageCode;
                Zenvodor.Common.Common.Online.CmnMPContext.IsPaidApp = Zenvodor.XQuest2Base.Online.MPContext.IsPaidApp;

                mp.RestoreCouponCompleted += new Zenvodor.Common.Common.Online.CmnMPClient.RestoreCouponCompletedDelegate(this.mp_RestoreCouponCompleted);

                // Sent without waiting for a result. Exceptions are swallowed, and the completion
                // handler does nothing with the result.
                mp.RestoreCoupon(result.CouponId);
            }
            catch
            { }
        }

        private void mp_RestoreCouponCompleted(Zenvodor.Common.Common.Online.Entity.RestoreCouponResult result)
        {
        }
        #endregion
    }
}
