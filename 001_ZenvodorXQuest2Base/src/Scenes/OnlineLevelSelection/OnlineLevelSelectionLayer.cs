/*
 * Builds a three-column screen of online difficulty choices, each a rotated scroll panel with a
 * start button and labels for hero level and starting gold. The constructor builds the contents
 * once, and OnEnter rebuilds them on every later entry, which re-runs the purchase checks after
 * clearing all children. Columns 1 and 2 are enabled only when either of two products is
 * purchased. An enabled button stores its Tag as the difficulty in MPContext and opens team
 * selection. A locked button opens a purchase or IAP confirm dialog, kept in a field so the back
 * button can close it, and cleared when that dialog closes.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.IAP;
using Zenvodor.XQuest2Base.Scenes.TeamSelection;
using System;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLevelSelection
{
    /// <summary>
    /// Online mode level selection panel.
    /// </summary>
    public class OnlineLevelSelectionLayer : BaseTitleBarLayer
    {
        #region Fields

        private ConfirmDialog iapConfirmDlg = null;
        private ConfirmDialog purchaseGameConfirmDlg = null;
        /// <summary>
        /// True only until the first OnEnter, so the constructor's build is not repeated on that
        /// first entry.
        /// </summary>
        private bool isFirstEnter;

        #endregion Fields

        #region Constructors

        public OnlineLevelSelectionLayer()
            : base()
        {
            this.isFirstEnter = true;
            CreateContents();
        }

        #endregion Constructors

        #region Methods

        public override void OnEnter()
        {
            base.OnEnter();

            // Later entries rebuild everything, so a purchase made since the last visit unlocks
            // the columns.
            if (!this.isFirstEnter)
            {
                CreateContents();
            }

            this.isFirstEnter = false;
        }

        public override void OnBackButtonTap(object sender)
        {
            // An open confirm dialog takes the back press; base navigation runs only when no
            // dialog is open.
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Returns true when it closed a dialog. The IAP dialog is checked first, and at most one
        /// dialog is closed per call.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (this.iapConfirmDlg != null)
            {
                this.iapConfirmDlg.Close(false);
                return true;
            }
            else if (this.purchaseGameConfirmDlg != null)
            {
                this.purchaseGameConfirmDlg.Close(false);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the layer's contents.
        /// </summary>
        private void CreateContents()
        {
            // Remove all existing items
            RemoveAllChildren();

            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.onlineLevelSelTitle);

            // Either pack unlocks both the Normal and Hard columns, while Easy is always enabled.
            bool additionalConfigAvailable =
                XQContext.IsProductPurchased("aq2_onlinepack_01") ||
                XQContext.IsProductPurchased("aq2_ultimatepack_01");

            // Normal
            AddModeContents(0, 0, XRes.onlineLevelSelDiffEasy, true);

            // Additional configs
            AddModeContents(1, 1, XRes.onlineLevelSelDiffNormal, additionalConfigAvailable);
            AddModeContents(2, 2, XRes.onlineLevelSelDiffHard, additionalConfigAvailable);
        }

        /// <summary>
        /// difficultyMode becomes the button Tag and the key for the hero level and gold lookups,
        /// while idx only picks the column (0 to 2).
        /// </summary>
        private void AddModeContents(int difficultyMode, int idx, string title, bool isEnabled)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float w;
            CCSprite sprFrame;

            float margin = winSize.Width * 0.04f;
            float gap = winSize.Width * 0.02f;
            // Example with a width of 800: margin 32, gap 16, column width (800 - 64 - 32) / 3 ≈
            // 234.7, so column 1 is centred at 32 + 117.3 + 250.7 = 400, the screen middle.
            float width = (winSize.Width - margin * 2 - gap * 2) / 3; // 3 columns
            float realWidth = winSize.Height * 0.45f;
            float x = margin + width / 2 + idx * (width + gap);
            float y = winSize.Height * 0.55f;

            // Background panel
            sprFrame = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
            // The sprite is rotated 90 degrees, so ScaleX (mapped to realWidth) sets the panel's
            // on-screen height and ScaleY sets its on-screen width to the column width.
            sprFrame.ScaleX = realWidth / sprFrame.ContentSize.Width;
            sprFrame.ScaleY = width / sprFrame.ContentSize.Height;
            sprFrame.Rotation = 90;
            sprFrame.AnchorPoint = new CCPoint(0.5f, 0.5f);
            sprFrame.Position = new CCPoint(x, y);
            AddChild(sprFrame);

            // Locked
            if (!isEnabled)
            {
                // The lock icon is 80% of the smaller of the panel's two on-screen sides, so it
                // fits inside the rotated panel.
                w = Math.Min(width, realWidth) * 0.8f;

                sprFrame = new CCSprite(UIHelper.CI("map/map-location-locked"));
                sprFrame.Scale = w / sprFrame.ContentSize.Width;
                sprFrame.AnchorPoint = new CCPoint(0.5f, 0.5f);
                sprFrame.Position = new CCPoint(x, y);
                // An opacity of 150 out of 255 leaves the panel partly visible behind the lock.
                sprFrame.Opacity = 150;
                AddChild(sprFrame, 10); // Above background panel
            }

            // Difficulty level label
            CCLabelBMFont lblDiff;
            // From here width and realWidth are reused as the button size: 70% of the column width
            // and 12% of the screen height.
            y = winSize.Height * 0.6f;
            width *= 0.7f;
            realWidth = winSize.Height * 0.12f;

            CDControlButton btn = UIHelper.CreateFixedSizeButton("controls/button-std", width, realWidth, x, y, title);
            // btnStartGame_OnButtonTap reads this Tag back as the chosen difficulty mode.
            btn.Tag = difficultyMode;
            if (isEnabled)
            {
                btn.OnButtonTap += new CCButtonTapDelegate(btnStartGame_OnButtonTap);
            }
            else
            {
                btn.OnButtonTap += new CCButtonTapDelegate(btnStartGameDisabled_OnButtonTap);
            }

            AddChild(btn);

            // The button is centred on y, so this moves y to just below its bottom edge, with a 1%
            // gap.
            y -= realWidth / 2 + winSize.Height * 0.01f;

            // Hero level label
            realWidth = winSize.Height * 0.1f;
            // The top-centre anchor makes y this label's top edge. realWidth, now 10% of the
            // screen height, caps the label height.
            lblDiff = new CCLabelBMFontFit(XRes.onlineLevelSelHeroLevel + ": " + LevelHelper.GetOnlineHeroLevel(difficultyMode), "fonts/std-spaced-font-export.fnt", width, realWidth);
            lblDiff.AnchorPoint = new CCPoint(0.5f, 1.0f);
            lblDiff.Position = new CCPoint(x, y);
            lblDiff.Color = new CCColor3B(0, 0, 0);
            AddChild(lblDiff);
            // The next label starts below this one's measured height plus a small gap.
            y -= lblDiff.ContentSizeInPixels.Height + winSize.Height * 0.005f;

            CCLabelBMFont lblGold;
            // "#,##0" groups thousands, for example 12500 becomes "12,500", using the current
            // culture's separator.
            lblGold = new CCLabelBMFontFit(XRes.onlineLevelSelStartingGold + ": " + LevelHelper.GetOnlineStartingGold(difficultyMode).ToString("#,##0"), "fonts/std-spaced-font-export.fnt", width, realWidth);
            lblGold.AnchorPoint = new CCPoint(0.5f, 1.0f);
            lblGold.Position = new CCPoint(x, y);
            lblGold.Color = new CCColor3B(0, 0, 0);
            AddChild(lblGold);

            UIHelper.NormalizeScales(new CCNode[] { lblDiff, lblGold });
        }

        private void btnStartGame_OnButtonTap(object sender)
        {
            try
            {
                // sender is the tapped button, whose Tag is the difficulty mode set in
                // AddModeContents.
                MPContext.TmpDifficultyMode = ((CCNode)sender).Tag;

                TeamSelectionScene teamSelection = new TeamSelectionScene();
                NavigateTo(teamSelection, false);
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        private void btnStartGameDisabled_OnButtonTap(object sender)
        {
            try
            {
                // The demo build always gets the purchase-game prompt. Otherwise the IAP prompt
                // appears only when IAP is available and the build is not paid. In every other
                // case the tap does nothing.
                if (XQContext.IsDemoVersion)
                {
                    // The field lets BackButtonPressed close the dialog, and z-order 1000 puts it
                    // above the lock icons (10) and all other content.
                    purchaseGameConfirmDlg = new ConfirmDialog(XRes.onlineModePurchaseGameConfirm, 35);
                    purchaseGameConfirmDlg.InitDialog(80, 80);
                    purchaseGameConfirmDlg.DialogClosed += this.purchaseGameConfirmDlg_DialogClosed;
                    AddChild(this.purchaseGameConfirmDlg, 1000);
                }
                else if (IAPHelper.IsIAPAvailable() && !XQContext.IsPaidVersion)
                {
                    this.iapConfirmDlg = new ConfirmDialog(XRes.onlineModeWarningIAP, 28, false);
                    this.iapConfirmDlg.InitDialog(75, 75);
                    this.iapConfirmDlg.DialogClosed += this.iapConfirmDlg_DialogClosed;
                    AddChild(this.iapConfirmDlg, 1000);
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        /// <summary>
        /// The finally clears the field even if opening the marketplace throws, so later back
        /// presses no longer target a closed dialog.
        /// </summary>
        private void purchaseGameConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    PhoneHelper.OpenMarketplace(null);
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
            finally
            {
                this.purchaseGameConfirmDlg = null;
            }
        }

        private void iapConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // Opens the store in its durable-products mode. Passing true to NavigateTo
                    // differs from the false used for team selection.
                    IAPScene iapScene = new IAPScene(IAPLayer.IAPLayerModes.Durable);
                    NavigateTo(iapScene, true);
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
            finally
            {
                this.iapConfirmDlg = null;
            }
        }

        #endregion Methods
    }
}
