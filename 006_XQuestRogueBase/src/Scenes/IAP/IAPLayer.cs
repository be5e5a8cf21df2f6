/*
 * Builds the in-app store screen: it asks the shared store handler for listings, filters and sorts
 * them, and shows them in a list panel with a details panel beside it. A purchase tap either goes
 * to the store handler or, for custom products, is handled locally. Once a purchase completes, the
 * product is applied and its receipt is sent to the server through MPClient. The tapped product is
 * kept in selectedProduct for the completion callbacks to read. The same screen also redeems
 * coupon codes typed into the system keyboard. The layer registers with the store handler in
 * OnEnter and stops it in OnExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Online;
using Zenvodor.XQuestRogueBase.Online.Entity;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.Common.Services.Logging;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Common.Online;
using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services;

namespace Zenvodor.XQuestRogueBase.Scenes.IAP
{
    public class IAPLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Chosen at construction; InGame, like a paid version, limits the listing to consumable
        /// products.
        /// </summary>
        public IAPLayerModes Mode;
        /// <summary>
        /// Set false when a load starts and true as soon as the listing callback arrives, whatever
        /// its status, so true does not mean any products exist.
        /// </summary>
        public bool IsProductsLoaded;

        private ServerLoadingPanel loadingPanel;
        private CDControlButton btnRefresh;
        private CDControlButton btnRestorePurchases;
        private CDControlButton btnReeemCode;
        /// <summary>
        /// Shown in place of the redeem button while a coupon request is running; the two are
        /// always toggled as a pair.
        /// </summary>
        private CCLabelBMFontFit lblWait;
        private CCLabelBMFont lblNoData;
        private IAPListPanel listPanel;
        private IAPItemDetailsPanel detailsPanel;
        /// <summary>
        /// Non-null only while the dialog is open; the DialogClosed handlers reset them, and
        /// BackButtonPressed checks them to decide what the back key does.
        /// </summary>
        private ConfirmDialog errorDlg;
        private ConfirmDialog confirmDlg;
        /// <summary>
        /// Set on each purchase tap and read later by the async completion callbacks and
        /// StoreProductReceipt, so it must still hold the same product until the receipt submission
        /// finishes.
        /// </summary>
        private ProductListingBase selectedProduct;
        /// <summary>
        /// Null until the first successful listing; EnableItemsList treats null the same as an
        /// empty list.
        /// </summary>
        private List<ProductListingBase> products;
        /// <summary>
        /// Created once and used only for receipt submission; coupon requests build their own
        /// CmnMPClient.
        /// </summary>
        private MPClient mp;

        /// <summary>
        /// Order matters: all panels and buttons must exist before LoadProducts, because
        /// ShowLoading immediately changes the visibility of the loading panel, list, details and
        /// refresh button.
        /// </summary>
        public IAPLayer(IAPLayerModes mode)
            : base()
        {
            this.Mode = mode;
            CreateBackground();
            CreateContents();
            InitOnline();
            LoadProducts();
        }
        
        public override void OnEnter()
        {
            // The handler is given this layer on entry and stopped on exit. LoadProducts in the
            // constructor already passes the layer to IAPStart.
            GameMainBase.IAPHandler.SetIAPLayer(this);
            base.OnEnter();
        }

        public override void OnExit()
        {
            GameMainBase.IAPHandler.IAPStop();
            base.OnExit();
        }

        public override void OnBackButtonTap(object sender)
        {
            // Back first dismisses an open dialog and only navigates away when no dialog is open.
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed()
        {
            // The error dialog is checked first, so when both dialogs are open, one press closes
            // only the error dialog.
            if (errorDlg != null)
            {
                errorDlg.Close(false);
                return true;
            }
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }
            return false;
        }

        private void InitOnline()
        {
            this.mp = new MPClient();
            // The handler must be attached before any receipt is submitted, since
            // mp_IAPSubmitCompleted is the step that leaves the loading state afterwards.
            mp.IAPSubmitCompleted += new MPClient.IAPSubmitCompletedDelegate(mp_IAPSubmitCompleted);
        }

        private void CreateContents()
        {
            CreateStdTitleBar(true);
            CreateLoadingPanel();
            CreateItemsPanels();
        }

        private void CreateLoadingPanel()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            // Panel is 90% of screen width and 60% of height, centred; on an 800x480 screen that
            // is 720x288 at (400, 240).
            this.loadingPanel = new ServerLoadingPanel(size.Width / 100f * 90f, size.Height / 100f * 60f, null);
            this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.loadingPanel.Position = new CCPoint(size.Width / 2f, size.Height / 2f);
            AddChild(this.loadingPanel);
        }

        private void EnableLoading(bool enabled)
        {
            // Made visible before the animation starts, and stopped before being hidden.
            if (enabled)
            {
                loadingPanel.Visible = true;
                loadingPanel.StartLoading();
            }
            else
            {
                loadingPanel.StopLoading();
                loadingPanel.Visible = false;
            }
        }

        /// <summary>
        /// Lays out a left list column of 45% screen width and a details column from 47% to 99% of
        /// the width. The refresh button, the redeem button and the wait label go on the top bar.
        /// </summary>
        private void CreateItemsPanels()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            float panelWith;
            float panelHeight;
            float x;
            float y;

            panelWith = size.Width * 0.45f;
            // Heights come from the layer's ContentSize, while widths and the scroll node height
            // come from the window size.
            panelHeight = ContentSize.Height * 0.84f;
            x = size.Width * 0.01f;
            y = ContentSize.Height * 0.03f;
            // Height of the holder node: full screen height minus the 3% bottom margin.
            float scrollY = size.Height - y;
            
            // The holder is anchored top-left at the top of the screen, so the list panel placed
            // at (0, 0) inside it is positioned relative to that node.
            CCNode itemsNode = new CCNode();
            itemsNode.ContentSize = new CCSize(panelWith, scrollY);
            itemsNode.AnchorPoint = new CCPoint(0, 1);
            itemsNode.Position = new CCPoint(x, size.Height);
            AddChild(itemsNode);

            x = 0;
            y = 0;
            panelWith = itemsNode.ContentSize.Width;
            this.listPanel = new IAPListPanel(panelWith, panelHeight, x, y);
            listPanel.ProductTapped += new IAPListPanel.ItemTappedDelegate(listPanel_ProductTapped);
            itemsNode.AddChild(this.listPanel);

            // On an 800-wide screen the details panel starts at x = 376 and is 800 - 8 - 376 = 416
            // wide, leaving a 1% right margin.
            x = size.Width * 0.47f;
            panelWith = size.Width - size.Width * 0.01f - x;
            panelHeight = ContentSize.Height * 0.84f;
            y = ContentSize.Height * 0.03f;
            this.detailsPanel = new IAPItemDetailsPanel(panelWith, panelHeight, x, y);
            detailsPanel.AnchorPoint = new CCPoint(0, 0);
            detailsPanel.PurchaseTapped += new IAPItemDetailsPanel.PurchaseTappedDelegate(detailsPanel_PurchaseTapped);
            AddChild(this.detailsPanel);

            panelWith = size.Width * 0.7f;
            // The no-data label is 70% of the screen width and one top-bar height tall, centred on
            // the screen and hidden until a load finds nothing.
            panelHeight = size.Height * TOPBAR_HEIGHT_PCT;
            this.lblNoData = new CCLabelBMFontFit(UIHelper.FormatStringForUI(Zenvodor.XQuestRogueBase.Res.Strings.XRes.iapNoData), "fonts/std-main-font-export.fnt", panelWith, panelHeight);
            lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblNoData.Position = size.Center;
            lblNoData.Visible = false;
            AddChild(lblNoData);

            panelWith = size.Width * 0.25f;
            panelHeight = btnBackTitlebar.ContentSizeInPixels.Height;
            // The button's x is half its width left of the 98% mark; on an 800-wide screen the
            // width is 200 and x is 684. It copies the back button's height and y, so the top-bar
            // buttons line up.
            x = size.Width * 0.98f - panelWith / 2;
            y = btnBackTitlebar.PositionY;
            this.btnRefresh = UIHelper.CreateFixedSizeButton("controls/button-std", panelWith, panelHeight, x, y, Zenvodor.XQuestRogueBase.Res.Strings.XRes.stdReload);
            this.btnRefresh.OnButtonTap += new CCButtonTapDelegate(btnRefresh_OnButtonTap);
            topbarPanel.AddChild(btnRefresh);

            panelWith = size.Width * 0.25f;
            // The redeem button sits at the horizontal centre and reuses the refresh button's
            // height and y.
            x = size.Width * 0.5f;
            this.btnReeemCode = UIHelper.CreateFixedSizeButton("controls/button-std", panelWith, panelHeight, x, y, Zenvodor.XQuestRogueBase.Res.Strings.XRes.iapRedeem);
            this.btnReeemCode.OnButtonTap += new CCButtonTapDelegate(btnReeemCode_OnButtonTap);
            topbarPanel.AddChild(btnReeemCode);

            // The wait label sits exactly where the redeem button is, 1.4 times its width and 75%
            // of its height, so it can stand in for the button.
            this.lblWait = new CCLabelBMFontFit(Zenvodor.XQuestRogueBase.Res.Strings.XRes.couponWait, "fonts/std-main-font-export.fnt", panelWith * 1.4f, panelHeight * 0.75f, CCTextAlignment.Center);
            lblWait.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblWait.Position = new CCPoint(x, y);
            lblWait.Visible = false;
            topbarPanel.AddChild(lblWait);
        }

        void btnReeemCode_OnButtonTap(object sender)
        {
            OpenRedeemInput();
        }

        void btnRefresh_OnButtonTap(object sender)
        {
            LoadProducts();
        }

        /// <summary>
        /// Has three outcomes. Enabled with products shows the list and details and hides refresh.
        /// Enabled with none shows the no-data label and the refresh button. Disabled, as used
        /// during loading, hides all of them.
        /// </summary>
        private void EnableItemsList(bool enabled)
        {
            if (enabled)
            {
                if (products != null && products.Count > 0)
                {
                    this.lblNoData.Visible = false;
                    this.listPanel.Visible = true;
                    this.detailsPanel.Visible = true;
                    // The chained assignment gives Enabled and Visible the same value.
                    this.btnRefresh.Visible = this.btnRefresh.Enabled = false;
                    if (btnRestorePurchases != null)
                    {
                        btnRestorePurchases.Visible = btnRestorePurchases.Enabled = true;
                    }
                }
                else
                {
                    this.lblNoData.Visible = true;
                    this.listPanel.Visible = false;
                    this.detailsPanel.Visible = false;
                    this.btnRefresh.Visible = this.btnRefresh.Enabled = true;
                    if (btnRestorePurchases != null)
                    {
                        btnRestorePurchases.Visible = btnRestorePurchases.Enabled = false;
                    }
                }
            }
            else
            {
                this.lblNoData.Visible = false;
                this.listPanel.Visible = false;
                this.detailsPanel.Visible = false;
                this.btnRefresh.Visible = this.btnRefresh.Enabled = false;
                if (btnRestorePurchases != null)
                {
                    btnRestorePurchases.Visible = btnRestorePurchases.Enabled = false;
                }
            }
        }

        private void ShowLoading()
        {
            EnableLoading(true);
            EnableItemsList(false);
        }

        private void ShowItemsList()
        {
            EnableLoading(false);
            EnableItemsList(true);
        }

        /// <summary>
        /// Clears the loaded flag, switches to the loading view and asks the handler to fetch
        /// listings, which later arrive in LoadListingInformationAsyncCompleted. If starting
        /// throws, the error is reported and the list view is restored, which shows no-data and
        /// refresh while products is still empty.
        /// </summary>
        private void LoadProducts()
        {
            try
            {
                IsProductsLoaded = false;
                ShowLoading();
                GameMainBase.IAPHandler.IAPStart(this);
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
                ShowItemsList();
            }
        }

        /// <summary>
        /// Listing callback. The finally block always leaves the loading view, whatever the status.
        /// A Canceled status ends with no message and an unchanged product list.
        /// </summary>
        public void LoadListingInformationAsyncCompleted(IAsyncOperationBase<ListingInformationBase> sender, StoreAsyncStatus status)
        {
            try
            {
                this.IsProductsLoaded = true;
                if (status == StoreAsyncStatus.Completed)
                {
                    ListingInformationBase results = sender.GetResults();

                    products = StoreHelper.GetPurchasableProducts(results);
                    // In game, or in the paid version, only consumable products are kept.
                    if (Mode == IAPLayerModes.InGame || XQContext.IsPaidVersion)
                    {
                        products = products.Where(x => Zenvodor.XQuestRogueBase.Engine.IAPHelper.IsProductConsumable(x.ProductId)).ToList();
                    }

                    Zenvodor.XQuestRogueBase.Engine.IAPHelper.RemoveUltimateRelatedProductsAndSort(products);
                    // Custom consumable entries are added after the removal and sort step, so that
                    // step only sees the store's products.
                    Zenvodor.XQuestRogueBase.Engine.IAPHelper.AddCustomConsumableProducts(products);

                    // Filling the list panel is deferred to a CCCallFunc action run on this node,
                    // while ShowItemsList in the finally block runs straight away.
                    CCCallFunc completed = new CCCallFunc(RefreshProducts);
                    RunAction(completed);
                }
                else if (status != StoreAsyncStatus.Canceled)
                {
                    ShowErrorMessage(XRes.iapErrLoad);
                }
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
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
                // Failures here are reported instead of thrown, since this runs from an action
                // rather than from the caller.
                listPanel.SetProducts(products);
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
        }

        void listPanel_ProductTapped(ProductListingBase product)
        {
            try
            {
                // Tapping a list entry only shows it in the details panel; buying starts from the
                // details panel's purchase tap.
                detailsPanel.SetProduct(product);
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
        }

        void detailsPanel_PurchaseTapped(ProductListingBase product)
        {
            try
            {
                // Taps are ignored during a scene transition or while the list is hidden, such as
                // during loading, so no purchase starts while listings are reloading.
                if (!IsInTransition && listPanel.Visible)
                {
                    selectedProduct = product;
                    // Store products go through the handler, which reports back through
                    // RequestProductPurchaseAsyncCompleted. Custom products are completed locally.
                    if (!IAPHelper.IsProductCustom(product.ProductId))
                    {
                        GameMainBase.IAPHandler.IAPPurchaseProduct(product);
                    }
                    else
                    {
                        PurcahseCustomProduct();
                    }
                }
            }
            catch (Exception x)
            {
                // On failure, pending products are checked before the error is reported.
                IAPHelper.CheckForPendingProducts();
                XQHelper.HandleCommonError(x, this);
            }
        }

        private void PurcahseCustomProduct()
        {
            // Only this one custom product id does anything here; any other custom id leaves the
            // tap without effect.
            if (selectedProduct.ProductId == "aqa_fbgoldpack_01")
            {
                PhoneHelper.LaunchFacebook("https://www.facebook.com/examplegamepage", "YOUR_FACEBOOK_APP_ID");
                // Completion is scheduled half a second after launching the external page, as an
                // action on this layer.
                RunAction(new CCSequence(new CCDelayTime(0.5f), new CCCallFunc(CustomProductPurchaseCompleted)));
            }
        }

        /// <summary>
        /// Applies and unlocks the product only if it is not already recorded as purchased, so a
        /// repeat grants nothing twice. It still removes the entry from the list and submits a
        /// receipt: for product id X, the receipt is "CUST_PROD:X".
        /// </summary>
        public void CustomProductPurchaseCompleted()
        {
            try
            {
                if (!Zenvodor.XQuestRogueBase.Common.XQContext.IsProductPurchased(selectedProduct.ProductId))
                {
                    Zenvodor.XQuestRogueBase.Engine.IAPHelper.ApplyProduct(selectedProduct.ProductId);
                    Zenvodor.XQuestRogueBase.Common.XQContext.UnlockedItems.UnlockItem(selectedProduct.ProductId);
                    UpdateTitlebarValues();
                }

                RemoveProduct(selectedProduct.ProductId);

                try
                {
                    Zenvodor.Common.Services.Logging.LogHelper.LogEvent("CUST_PURCHASE", selectedProduct.ProductId);
                }
                catch { }
                StoreProductReceipt("CUST_PROD:" + selectedProduct.ProductId);
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
        }

        /// <summary>
        /// Acts only on Completed; any other status ends silently with no message and no loading
        /// view. Durable products are unlocked and removed from the list, while consumables stay
        /// purchasable. The operation's string result is submitted as the receipt.
        /// </summary>
        public void RequestProductPurchaseAsyncCompleted(IAsyncOperationBase<string> sender, StoreAsyncStatus status)
        {
            try
            {
                if (status == StoreAsyncStatus.Completed)
                {
                    Zenvodor.XQuestRogueBase.Engine.IAPHelper.ApplyProduct(selectedProduct.ProductId);

                    if (Zenvodor.XQuestRogueBase.Engine.IAPHelper.IsProductDurable(selectedProduct.ProductId))
                    {
                        Zenvodor.XQuestRogueBase.Common.XQContext.UnlockedItems.UnlockItem(selectedProduct.ProductId);
                        RemoveProduct(selectedProduct.ProductId);
                    }

                    if (Zenvodor.XQuestRogueBase.Engine.IAPHelper.IsProductRemovingAds(selectedProduct.ProductId))
                    {
                        RemoveAds(true);
                    }

                    // Refreshes the title bar values shown by the base layer after the product has
                    // been applied.
                    UpdateTitlebarValues();

                    try
                    {
                        Zenvodor.Common.Services.Logging.LogHelper.LogEvent("IAP_PURCHASE", selectedProduct.ProductId);
                    }
                    catch { }
                    StoreProductReceipt(sender.GetResults());
                }
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
        }

        /// <summary>
        /// Removes only the first entry with a matching id, then runs the sort step again, clears
        /// the details panel and reloads the list.
        /// </summary>
        private void RemoveProduct(string productId)
        {
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].ProductId == productId)
                {
                    products.RemoveAt(i);
                    break;
                }
            }
            Zenvodor.XQuestRogueBase.Engine.IAPHelper.RemoveUltimateRelatedProductsAndSort(products);
            detailsPanel.SetProduct(null);
            listPanel.SetProducts(products);
        }

        private void StoreProductReceipt(string receipt)
        {
            try
            {
                // The loading view stays up until mp_IAPSubmitCompleted runs.
                this.ShowLoading();
                IAPSubmitParams submitParams = new IAPSubmitParams();
                submitParams.ProductId = selectedProduct.ProductId;
                submitParams.ProductName = selectedProduct.Name;
                submitParams.ProductPrice = selectedProduct.FormattedPrice;
                submitParams.IapReceipt = receipt;
                mp.IAPSubmit(submitParams);
            }
            catch (Exception x)
            {
                // If submission throws, the completion handler is called directly with null, so
                // the layer still leaves the loading view before the error is reported.
                mp_IAPSubmitCompleted(null);
                XQHelper.HandleCommonError(x, this, false);
            }
        }

        /// <summary>
        /// The result is not inspected: the list view and the completion message are shown every
        /// time. The purchase achievement is counted only for non-custom products.
        /// </summary>
        void mp_IAPSubmitCompleted(IAPSubmitResult result)
        {
            this.ShowItemsList();
            this.ShowConfirmMessage(XRes.iapComplete);

            if (selectedProduct != null && !IAPHelper.IsProductCustom(selectedProduct.ProductId))
            {
                AchievementContext.IAPPurchased();
            }
        }

        private void ShowConfirmMessage(string message)
        {
            // Dialogs are added at z-order 1000 so they draw above the panels. Opening a new one
            // replaces the field's reference to any dialog already open.
            confirmDlg = new ConfirmDialog(message, 30, true);
            confirmDlg.InitDialog(65, 60);
            confirmDlg.DialogClosed += new Action<bool>(confirmDlg_DialogClosed);
            AddChild(confirmDlg, 1000);
        }

        void confirmDlg_DialogClosed(bool obj)
        {
            // Clearing the reference lets BackButtonPressed fall through to normal back
            // navigation.
            this.confirmDlg = null;
        }

        private void ShowErrorMessage(string errorMessage)
        {
            // Same pattern as the confirm dialog, with its own size arguments and its own field.
            errorDlg = new ConfirmDialog(errorMessage, 35, true);
            errorDlg.InitDialog(70, 70);
            errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
            AddChild(errorDlg, 1000);
        }

        void errorDlg_DialogClosed(bool obj)
        {
            errorDlg = null;
        }

        private void OpenRedeemInput()
        {
            try
            {
                // Music is paused before the system keyboard opens; CouponCodeInputComplete
                // resumes it in its finally block.
                MusicPause();
                Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(
                    Microsoft.Xna.Framework.PlayerIndex.One,
                    XRes.couponInputTitle, string.Empty, string.Empty,
                    CouponCodeInputComplete, null);
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
        }

        /// <summary>
        /// Empty or whitespace input does nothing beyond resuming music. Otherwise the code is
        /// upper-cased and trimmed, so " abc1 " becomes "ABC1". The redeem button is swapped for
        /// the wait label before the request is sent.
        /// </summary>
        protected void CouponCodeInputComplete(IAsyncResult r)
        {
            try
            {
                String text = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(r);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    text = text.ToUpper().Trim();

                    btnReeemCode.Visible = btnReeemCode.Enabled = false;
                    lblWait.Visible = !btnReeemCode.Visible;

                    CmnMPClient mp = new CmnMPClient();
                    // The common client's static context is filled from the game's context before
                    // each request; RestoreCoupon repeats the same copy.
                    CmnMPContext.DeviceId = MPContext.DeviceId;
                    CmnMPContext.AppVersionNumber = MPContext.AppVersionNumber;
                    CmnMPContext.OsVersion = MPContext.OsVersion;
                    CmnMPContext.LanguageCode = MPContext.LanguageCode;
                    CmnMPContext.IsPaidApp = MPContext.IsPaidApp;

                    mp.RedeemCouponCompleted += new CmnMPClient.RedeemCouponCompletedDelegate(mp_RedeemCouponCompleted);
                    mp.RedeemCoupon("aqa", text);
                }
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
                // If sending fails, the button comes back so the user can try again.
                btnReeemCode.Visible = btnReeemCode.Enabled = true;
                lblWait.Visible = !btnReeemCode.Visible;
            }
            finally
            {
                MusicResume();
            }
        }

        /// <summary>
        /// A cancelled result shows nothing. A success applies the coupon. Otherwise the first
        /// matching flag picks a localized message, falling back to the server's own message; an
        /// empty message shows no dialog. The finally block restores the redeem button in every
        /// case.
        /// </summary>
        void mp_RedeemCouponCompleted(RedeemCouponResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    string error = null;
                    if (result.IsOk)
                    {
                        ApplyCoupon(result);
                    }
                    else if (result.IsAlreadyUsed)
                    {
                        error = XRes.couponAlreadyUsed;
                    }
                    else if (result.IsExpired)
                    {
                        error = XRes.couponExpired;
                    }
                    else if (result.IsMinAppVersionOld)
                    {
                        error = XRes.couponAppVersionOld;
                    }
                    else if (result.IsNotFound)
                    {
                        error = XRes.couponNotFound;
                    }
                    else
                    {
                        error = result.ErrorMessage;
                    }
                    if (!string.IsNullOrEmpty(error))
                    {
                        ShowConfirmMessage(error);
                    }
                }
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
            }
            finally
            {
                try
                {
                    // Guarded separately so a failure while restoring the controls cannot escape
                    // the callback.
                    btnReeemCode.Visible = btnReeemCode.Enabled = true;
                    lblWait.Visible = !btnReeemCode.Visible;
                }
                catch { }
            }
        }

        /// <summary>
        /// Maps the coupon's perk code to a product id. Only the perks-pack codes carry a quantity;
        /// the rest apply with 0. For example, "aqap2" with PerkQuantity 5 gives "aqa_perkspack_02"
        /// and a confirmation naming the product with " (X 5)" appended. An unknown code applies
        /// and shows nothing, but the event is still logged.
        /// </summary>
        private void ApplyCoupon(RedeemCouponResult result)
        {
            try
            {
                string productCode = null;
                int productQuantity = 0;

                switch (result.PerkCode)
                {
                    case "aqah1":
                        productCode = "aqa_heropack_01";
                        break;
                    case "aqah2":
                        productCode = "aqa_heropack_02";
                        break;
                    case "aqau":
                        productCode = "aqa_ultimatepack_01";
                        break;
                    case "aqap1":
                        productCode = "aqa_perkspack_01";
                        productQuantity = result.PerkQuantity;
                        break;
                    case "aqap2":
                        productCode = "aqa_perkspack_02";
                        productQuantity = result.PerkQuantity;
                        break;
                    case "aqap3":
                        productCode = "aqa_perkspack_03";
                        productQuantity = result.PerkQuantity;
                        break;
                    default:
                        productCode = null;
                        break;
                }

                if (!string.IsNullOrEmpty(productCode))
                {
                    IAPHelper.ApplyProduct(productCode, productQuantity);
                    XQContext.UnlockedItems.UnlockItem(productCode);

                    string productName = IAPHelper.GetProductName(productCode);
                    if (string.IsNullOrEmpty(productName))
                    {
                        // Fallback name when no name is found for the product code.
                        productName = "???";
                    }
                    if (productQuantity > 0)
                    {
                        productName = productName + " (X " + productQuantity + ")";
                    }
                    ShowConfirmMessage(UIHelper.FormatString(XRes.couponConfirm, productName));
                }

                try
                {
                    LogHelper.LogEvent("COUPONS", "COUPON_APPLIED_" + productCode);
                }
                catch { }
            }
            catch (Exception x)
            {
                XQHelper.HandleCommonError(x, this);
                // If applying fails, the coupon is handed back to the server through
                // RestoreCoupon.
                RestoreCoupon(result);
            }
        }

        /// <summary>
        /// Builds a fresh client with the same context copy and asks the server to restore the
        /// coupon by its id. Any failure here is swallowed, because this already runs inside an
        /// error path.
        /// </summary>
        private void RestoreCoupon(RedeemCouponResult result)
        {
            try
            {
                CmnMPClient mp = new CmnMPClient();
                CmnMPContext.DeviceId = MPContext.DeviceId;
                CmnMPContext.AppVersionNumber = MPContext.AppVersionNumber;
                CmnMPContext.OsVersion = MPContext.OsVersion;
                CmnMPContext.LanguageCode = MPContext.LanguageCode;
                CmnMPContext.IsPaidApp = MPContext.IsPaidApp;

                mp.RestoreCouponCompleted += new CmnMPClient.RestoreCouponCompletedDelegate(mp_RestoreCouponCompleted);
                mp.RestoreCoupon(result.CouponId);
            }
            catch { }
        }

        void mp_RestoreCouponCompleted(RestoreCouponResult result)
        { }
        
        /// <summary>
        /// Controls whether LoadListingInformationAsyncCompleted filters the listing down to
        /// consumables.
        /// </summary>
        public enum IAPLayerModes
        {
            MainMenu,
            InGame
        }
    }
}
