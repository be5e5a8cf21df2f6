/*
 * Shows a modal prompt to download the game and, when a coupon can be requested and none is stored
 * yet, a second button that requests one from the online service. CreateContent reads two flags
 * from XQContext and builds the prompt text, hidden coupon labels, a hidden status label and one
 * or two buttons to match. Tapping the coupon button sends a request whose completion handler
 * stores and saves the code, then swaps the status label for the coupon labels. On any failure the
 * coupon button is shown and enabled again so the player can retry.
 */
namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    using Cocos2D;
    using Zenvodor.Common.Cocos2d.Controls;
    using Zenvodor.Common.Common.Online;
    using Zenvodor.Common.Common.Online.Entity;
    using Zenvodor.XQuest2Base.Common;
    using Zenvodor.XQuest2Base.Res.Strings;
    using Zenvodor.XQuest2Base.Scenes.Common;
    using Zenvodor.XQuest2Base.Scenes.Controls;
    using Zenvodor.XQuest2Base.Online;
    using System;
    
    /// <summary>
    /// Represents "AQAPromptDialog" view control.
    /// </summary>
    public class AQAPromptDialog : BaseDialog
    {
        /// <summary>
        /// Button for getting the game in AQA case variant.
        /// </summary>
        private CDControlButton btnGetGame;

        /// <summary>
        /// Button for getting the coupon request.
        /// </summary>
        private CDControlButton btnGetCoupon;

        /// <summary>
        /// Label counting available tokens.
        /// </summary>
        private CCLabelBMFontFit couponValueLabel;

        /// <summary>
        /// Label holding text 'Your Coupon:'
        /// </summary>
        private CCLabelBMFontFit couponLabel;

        /// <summary>
        /// Label that flickers when connected to server.
        /// </summary>
        private CCLabelBMFontFit serverLabel;

        /// <summary>
        /// Initializes a new instance of the AQAPromptDialog class.
        /// </summary>
        public AQAPromptDialog()
        {
        }

        /// <summary>
        /// Determines if touch event inside the dialog.
        /// </summary>
        /// <param name="touch">Touch event.</param>
        /// <returns>True if touch inside panel.</returns>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            try {
                // Only these three buttons count as inside, so taps elsewhere on the panel are
                // treated as outside. The null checks matter because btnGetCoupon exists only in
                // the two-button layout. The Visible check stops a hidden coupon button from
                // claiming touches.
                return (this.btnGetGame != null && this.btnGetGame.IsTouchInside(touch)) ||
                    (this.btnGetCoupon != null && this.btnGetCoupon.Visible && 
                        this.btnGetCoupon.IsTouchInside(touch)) ||
                    (this.btnCloseDialog != null && this.btnCloseDialog.IsTouchInside(touch));
            } catch {
            }

            // Reached only when the expression above throws; any such error is treated as a touch
            // outside the dialog.
            return false;
        }

        /// <summary>
        /// Called from a framework, here we will register with touch dispatcher with medium 
        /// priority.
        /// </summary>
        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher tc = CCDirector.SharedDirector.TouchDispatcher;
            // Registers as a targeted delegate that swallows the touches it claims. The dispatcher
            // serves lower priority values first, so a value this close to int.MinValue puts the
            // dialog ahead of delegates registered with larger values.
            tc.AddTargetedDelegate(this, int.MinValue + 5, true);
        }

        /// <summary>
        /// Fills dialog panel with contents. This is virtual because different dialog has
        /// different logic of filling itself.
        /// </summary>
        protected override void CreateContent()
        {
            this.TouchEnabled = true;
            this.TouchPriority = 5;
            // A non-empty stored code means a coupon was already obtained: it is shown at once and
            // no coupon button is created.
            bool useExistingCoupon = !string.IsNullOrEmpty(XQContext.Settings.AQACouponCode);
            bool isAQACouponAvailable = XQContext.IsAQACouponAvailable();

            CCSize size = this.DialogPanel.ContentSize;
            float x = size.Width / 2f;
            float y = size.Height * 0.83f;
            float w = size.Width * 0.74f;
            float h = size.Height * 0.6f;

            // Here is "crutch" to switch to True Type Fonts! (to normalize capitals/lowercase letters)
            string measureLengthStr;
            // The prompt's scale is measured from a sample string, 34 characters (8 capitals, 26
            // lowercase) for the coupon text or 29 (7 plus 22) otherwise. For example, if the
            // sample measures 500 wide and w is 370, the scale is 0.74.
            if (isAQACouponAvailable) {
                measureLengthStr = new string('A', 8) + new string('a', 26);
            } else {
                measureLengthStr = new string('A', 7) + new string('a', 22);
            }
            CCLabelBMFont tempPromptLabel = new CCLabelBMFont(
                measureLengthStr, "fonts/std-spaced-font-export.fnt");
            float scale = w / tempPromptLabel.ContentSize.Width;

            string promptColId = isAQACouponAvailable ? XRes.aqaPromptCoupon : XRes.aqaPromptNoCoupon;
            CCLabelBMFont label = new CCLabelBMFont(
                UIHelper.FormatStringForUI(promptColId), "fonts/std-spaced-font-export.fnt", w, CCTextAlignment.kCCTextAlignmentCenter);
            label.Scale = scale; // Same (minimum) scale for both labels from "upper" group.
            label.AnchorPoint = new CCPoint(0.5f, 1);
            label.Position = new CCPoint(x, y);
            label.Color = new CCColor3B(0, 0, 30);
            this.DialogPanel.AddChild(label);

            // Second row, at 32% of the panel height: the caption starts at 15% of the width, with
            // the code to its right.
            y = size.Height * 0.32f;
            w = size.Width * 0.35f;
            h = size.Height * 0.06f;
            x = size.Width * 0.15f;
            
            this.couponLabel = new CCLabelBMFontFit(
                XRes.aqaYourCoupon + ":", "fonts/std-main-font-export.fnt", w, h);
            this.couponLabel.AnchorPoint = new CCPoint(0, 0);
            this.couponLabel.Position = new CCPoint(x, y);
            this.couponLabel.Color = new CCColor3B(80, 0, 0);
            this.couponLabel.Visible = useExistingCoupon;
            this.DialogPanel.AddChild(this.couponLabel);
            // The value label starts just past the caption's fitted pixel width plus a gap of 2%
            // of the panel width.
            x += this.couponLabel.ContentSizeInPixels.Width + size.Width * 0.02f;
            h *= 1.1f;
            // The "00000000" placeholder is used only when no code is stored, and the label then
            // stays hidden until the completion handler sets the real code.
            this.couponValueLabel = new CCLabelBMFontFit(
                useExistingCoupon ? XQContext.Settings.AQACouponCode : "00000000", "fonts/std-main-font-export.fnt", w, h);
            this.couponValueLabel.AnchorPoint = new CCPoint(0, 0);
            this.couponValueLabel.Position = new CCPoint(x, y);
            this.couponValueLabel.Color = new CCColor3B(80, 0, 0);
            this.couponValueLabel.Visible = useExistingCoupon;
            this.DialogPanel.AddChild(this.couponValueLabel);

            x = size.Width / 2f;
            h = size.Height * 0.05f;
            w = size.Width * 0.7f;
            // Shares the coupon labels' row, centred across it. The success path hides this label
            // at the moment the coupon labels appear, so they replace each other in the same
            // space.
            this.serverLabel = new CCLabelBMFontFit(
                " ", "fonts/std-main-font-export.fnt", w, h, CCTextAlignment.kCCTextAlignmentCenter);
            this.serverLabel.AnchorPoint = new CCPoint(0.5f, 0);
            this.serverLabel.Position = new CCPoint(x, y);
            this.serverLabel.Color = new CCColor3B(0, 30, 0);
            this.serverLabel.Visible = false;
            this.DialogPanel.AddChild(this.serverLabel);

            h = size.Height * 0.2f;
            y = size.Height * 0.1f + h / 2f;
            // Two side-by-side buttons appear only when a coupon is available and none is stored.
            // Each is 37% of the width: centres at 51% + 18.5% = 69.5% and 49% - 18.5% = 30.5%,
            // leaving a 2% gap. Otherwise one 40% download button is centred.
            if (isAQACouponAvailable && !useExistingCoupon) {
                w = size.Width * 0.37f;
                x = size.Width * 0.51f + w / 2f;
                this.btnGetCoupon = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.aqaGetCoupon);
                this.btnGetCoupon.OnButtonTap += this.btnGetCoupon_OnButtonTap;
                this.DialogPanel.AddChild(this.btnGetCoupon);

                x = size.Width * 0.49f - w / 2f;
                this.btnGetGame = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.aqaDownload);
                this.btnGetGame.OnButtonTap += this.btnGetGame_OnButtonTap;
                this.DialogPanel.AddChild(this.btnGetGame);

                UIHelper.NormalizeScales(new CCNode[] { this.btnGetCoupon.TitleLabel, this.btnGetGame.TitleLabel });
            } else {
                w = size.Width * 0.4f;
                x = size.Width * 0.5f;
                this.btnGetGame = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.aqaDownload);
                this.btnGetGame.OnButtonTap += this.btnGetGame_OnButtonTap;
                this.DialogPanel.AddChild(this.btnGetGame);
            }
        }

        /// <summary>
        /// Handles the request for coupon.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        private void btnGetCoupon_OnButtonTap(object sender)
        {
            try {
                CmnMPClient mpClient = new CmnMPClient();
                // The shared CmnMPContext values are copied from MPContext before RequestCoupon is
                // called, so the request is sent with this device and app's details.
                CmnMPContext.DeviceId = MPContext.DeviceId;
                CmnMPContext.AppVersionNumber = MPContext.AppVersionNumber;
                CmnMPContext.OsVersion = MPContext.OsVersion;
                CmnMPContext.LanguageCode = MPContext.LanguageCode;
                CmnMPContext.IsPaidApp = XQContext.IsPaidVersion;
                // Subscribing before the request is sent keeps the completion event from being
                // missed.
                mpClient.RequestCouponCompleted += this.mpClient_RequestCouponCompleted;
                // The request arguments depend on whether this is the paid version; the values are
                // passed as they stand.
                if (XQContext.IsPaidVersion) {
                    mpClient.RequestCoupon(
                        "aq2", "aqa", "aqap1",
                        3, "Gift Pack 1");
                } else {
                    mpClient.RequestCoupon(
                        "aq2", "aqa", "aqah1",
                        1, "Hero Pack 1");
                }
                // Hidden and disabled while the request is pending, which prevents a second tap.
                // Because IsTouchInsideDialog checks Visible, the hidden button also stops
                // claiming touches.
                this.btnGetCoupon.Visible = this.btnGetCoupon.Enabled = false;
                this.serverLabel.Text = XRes.aqaPleaseWait;
                this.serverLabel.Visible = true;
            } catch (Exception ex) {
                // The inner try keeps an error during error reporting from escaping the tap
                // handler. Re-showing the button lets the player retry.
                try {
                    this.serverLabel.Text = XRes.aqaError;
                    this.serverLabel.Visible = true;
                    this.btnGetCoupon.Visible = this.btnGetCoupon.Enabled = true;
                    CCLog.Log("Error: " + ex);
                } catch {
                }
            }
        }

        /// <summary>
        /// Handles the completion of coupon request.
        /// </summary>
        /// <param name="result">Result of coupon request.</param>
        private void mpClient_RequestCouponCompleted(RequestCouponResult result)
        {
            try {
                // Success needs both the OK flag and a non-empty code; anything else is reported
                // as an error.
                if (result.IsOk && !string.IsNullOrEmpty(result.CouponCode)) {
                    XQContext.Settings.AQACouponCode = result.CouponCode;
                    XQContext.Settings.IsAQARequested = true;
                    // Once saved, the next dialog opens with useExistingCoupon true, shows the
                    // code and creates no coupon button.
                    XQContext.Settings.Save();

                    this.couponValueLabel.Text = result.CouponCode;
                    this.couponLabel.Visible = true;
                    this.couponValueLabel.Visible = true;
                    this.serverLabel.Visible = false;
                    // The coupon button stays hidden for good once a code has been received.
                    this.btnGetCoupon.Visible = this.btnGetCoupon.Enabled = false;
                } else {
                    this.serverLabel.Text = XRes.aqaError;
                    this.serverLabel.Visible = true;
                    this.btnGetCoupon.Visible = this.btnGetCoupon.Enabled = true;
                }
            } catch (Exception ex) {
                try {
                    this.serverLabel.Text = XRes.aqaError;
                    this.serverLabel.Visible = true;
                    this.btnGetCoupon.Visible = this.btnGetCoupon.Enabled = true;
                    CCLog.Log("Error: " + ex);
                } catch {
                }
            }
        }

        /// <summary>
        /// Handles the request to buy the game.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        private void btnGetGame_OnButtonTap(object sender)
        {
            // Downloading closes the dialog with a true result; what follows depends on whoever
            // handles the close.
            this.Close(true);
        }
    }
}
