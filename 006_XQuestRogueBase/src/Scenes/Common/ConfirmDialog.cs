/*
 * Modal message dialog with a Confirm button and, unless confirm-only, a Cancel button. Either
 * button, the title bar's close button or a call to Close ends it with true or false, through
 * BaseDialog's animated close and its DialogClosed event. The constructors chain down to one that
 * formats the text and stores the layout options. After InitDialog builds the panel, CreateContent
 * places the buttons along the bottom and a text label scaled from a sample string.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
    /// <summary>
    /// Confirm dialog, with OK and Cancel button
    /// </summary>
    public class ConfirmDialog : BaseDialog
    {
        #region Variables/properties

        /// <summary>
        /// Text to show
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Count of test chars
        /// </summary>
        private int testCharsCount;

        /// <summary>
        /// Specifies if only a "confirm" button instead of
        /// confirm and cancel buttons should be shown
        /// </summary>
        private bool showConfirmOnly;

        /// <summary>
        /// Button Confirm
        /// </summary>
        private CDControlButton btnConfirm;

        /// <summary>
        /// Button Cancel
        /// </summary>
        private CDControlButton btnCancel;

        #endregion Variables/properties

        #region ctor

        /// <summary>
        /// Defaults down the chain are 30 test characters, both buttons, and a null title, which
        /// BaseDialog.CreateTitle replaces with its fixed title.
        /// </summary>
        public ConfirmDialog(string text)
            : this(text, 30)
        {
        }

        public ConfirmDialog(string text, int testCharsCount)
            : this(text, testCharsCount, false)
        {
        }

        public ConfirmDialog(string text, int testCharsCount, bool showConfirmOnly)
            : this(text, testCharsCount, showConfirmOnly, null)
        {
        }

        public ConfirmDialog(string text, int testCharsCount, bool showConfirmOnly, string title)
            : base(title)
        {
            this.Text = XQHelper.FormatForPanel(text);
            this.testCharsCount = testCharsCount;
            this.showConfirmOnly = showConfirmOnly;

            // Turns platform newlines into single line-feed characters for the bitmap-font label;
            // where Environment.NewLine is already a line feed, this changes nothing.
            if (this.Text != null)
                this.Text = this.Text.Replace(Environment.NewLine, new string('\n', 1));
        }

        #endregion ctor

        #region UI Builders

        /// <summary>
        /// Indicates if touch is inside the dialog
        /// </summary>
        /// <param name="touch">Touch</param>
        /// <returns>True if touch is inside the dialog, false otherwise</returns>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // A touch on any button returns true, which makes BaseDialog.TouchBegan decline the
            // touch so the button receives it; the dialog claims all other touches. Buttons are
            // null-checked because confirm-only mode creates no Cancel button.
            if (btnConfirm != null && btnConfirm.IsTouchInside(touch))
                return true;

            if (btnCancel != null && btnCancel.IsTouchInside(touch))
                return true;

            if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the content of the dialog
        /// </summary>
        protected override void CreateContent()
        {
            // Dimensions
            var winSize = CCDirector.SharedDirector.WinSize;
            float minButtonHeight = winSize.Height * 0.12f;
            float dlgWidth = DialogPanel.ContentSize.Width * 0.32f;
            // Button height is 16% of the panel but never less than 12% of the window. Example for
            // an 800x480 window and a 70% by 55% dialog: the panel is 560x264, 42.24 is raised to
            // 57.6, and buttonY is 18.48 + 28.8 = 47.28.
            float dlgHeightYes = Math.Max(minButtonHeight, DialogPanel.ContentSize.Height * 0.16f);
            float dlgWidth2 = DialogPanel.ContentSize.Width * 0.015f;
            float buttonY = DialogPanel.ContentSize.Height * 0.07f + dlgHeightYes / 2;
            float xPos;

            //Buttons 'Confirm' and 'Cancel'
            if (this.showConfirmOnly)
            {
                xPos = DialogPanel.ContentSize.Width / 2;
                this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", dlgWidth, dlgHeightYes, xPos, buttonY, XRes.stdConfirm);
                this.btnConfirm.OnButtonTap += this.btnConfirm_OnButtonTap;
                this.DialogPanel.AddChild(this.btnConfirm);
            }
            else
            {
                // Each of the two buttons is 32% of the panel wide, and they sit either side of
                // the centre with a 1.5% gap on each side: in a 560-wide panel their centres are
                // at 182 and 378, with Cancel on the left and Confirm on the right.
                xPos = DialogPanel.ContentSize.Width / 2 - (dlgWidth / 2) - dlgWidth2;
                this.btnCancel = UIHelper.CreateFixedSizeButton("controls/button-std", dlgWidth, dlgHeightYes, xPos, buttonY, XRes.stdCancel);
                this.btnCancel.OnButtonTap += this.btnCancel_OnButtonTap;
                this.DialogPanel.AddChild(this.btnCancel);

                xPos = DialogPanel.ContentSize.Width / 2 + (dlgWidth / 2) + dlgWidth2;
                this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", dlgWidth, dlgHeightYes, xPos, buttonY, XRes.stdConfirm);
                this.btnConfirm.OnButtonTap += this.btnConfirm_OnButtonTap;
                this.DialogPanel.AddChild(this.btnConfirm);
            }

            //Text string
            float fontWidth = DialogPanel.ContentSize.Width * 0.8f;
            float fontHeight = DialogPanel.ContentSize.Height * 0.2f;
            // The sample of testCharsCount 'a' characters, or 30 if the count is not positive,
            // sets the scale so that many characters fill 80% of the panel width.
            CCLabelBMFont test = new CCLabelBMFont(new String('a', testCharsCount > 0 ? testCharsCount : 30), "fonts/std-spaced-font-export.fnt");
            float scale = fontWidth / test.ContentSize.Width;

            // Text wraps at fontWidth in unscaled units before the scale is applied, and hangs
            // from a point 20% of the panel height below the top.
            CCLabelBMFont labelText = new CCLabelBMFont(UIHelper.FormatStringForUI(this.Text), "fonts/std-spaced-font-export.fnt", fontWidth, CCTextAlignment.kCCTextAlignmentCenter);
            labelText.Scale = scale;
            labelText.AnchorPoint = new CCPoint(0.5f, 1);
            labelText.Position = new CCPoint(DialogPanel.ContentSize.Width / 2, DialogPanel.ContentSize.Height - fontHeight);
            this.DialogPanel.AddChild(labelText);
        }
        #endregion UI Builders

        #region Click events

        /// <summary>
        /// Closes the dialog
        /// </summary>
        protected virtual void btnCancel_OnButtonTap(object sender)
        {
            // DialogClosed receives the false result only after the closing animation and removal.
            this.Close(false);
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        protected virtual void btnConfirm_OnButtonTap(object sender)
        {
            // Close ignores this call if the dialog is already closing.
            this.Close(true);
        }
        #endregion Click events

    }
}
