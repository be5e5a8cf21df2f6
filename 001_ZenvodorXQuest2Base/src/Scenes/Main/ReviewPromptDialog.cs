/*
 * Shows a modal prompt asking the player to review the game: one large OK button above a row of
 * two smaller No and Later buttons, and a centered black text block near the top. CreateContent
 * builds the buttons and text inside the base class's DialogPanel. Each tap handler stores a code
 * in Result before closing the dialog, so code that reads Result after the dialog closes sees the
 * player's choice. Result starts at 0, the same as Later, so a dialog closed by any other path
 * reads as Later.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Main
{
    public class ReviewPromptDialog : BaseDialog
    {
        #region Attributes
        /// <summary>
        /// 1=OK, 2=No, 0=Later
        /// </summary>
        public int Result { get; set; }

        private CDControlButton btnOK;
        private CDControlButton btnNo;
        private CDControlButton btnLater;
        #endregion

        public ReviewPromptDialog() : base()
        {
            this.Result = 0;
        }

        /// <summary>
        /// Counts a touch as inside only when it hits one of the four buttons, including the close
        /// button from the base class; a touch on the bare panel counts as outside. The null checks
        /// let this run before CreateContent has built the buttons.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch)) return true;
            if (btnOK != null && btnOK.IsTouchInside(touch)) return true;
            if (btnNo != null && btnNo.IsTouchInside(touch)) return true;
            if (btnLater != null && btnLater.IsTouchInside(touch)) return true;

            return false;
        }

        protected override void CreateContent()
        {
            #region Buttons
            //OK button
            float wButton = DialogPanel.ContentSize.Width * 0.4f;
            float hButton = DialogPanel.ContentSize.Height * 0.2f;
            float wBtnNo = wButton * 0.7f;
            float hBtnNo = hButton * 0.7f;
            float wPadding = DialogPanel.ContentSize.Width * 0.015f;
            // Places OK so that its lower edge sits one small-button height above 0.12 of the
            // panel height. For a 1000x500 panel, hButton is 100, hBtnNo is 70 and y = 60 + 70 +
            // 50 = 180.
            float y = DialogPanel.ContentSize.Height * 0.12f + hBtnNo + hButton / 2f;
            float x = DialogPanel.ContentSize.Width / 2f;
            this.btnOK = UIHelper.CreateFixedSizeButton("controls/button-std", wButton, hButton, x, y, XRes.mainReviewPromptOK);
            btnOK.OnButtonTap += btnOK_OnButtonTap;
            // In Cocos2D lower priority values are served first, so a value this close to
            // int.MinValue puts these buttons ahead of ordinary touch handlers behind the dialog.
            btnOK.TouchPriority = int.MinValue + 2;
            DialogPanel.AddChild(btnOK);

            //No
            y -= (hBtnNo / 2f + hButton / 2f);
            // Moving down by half of each height makes the small row touch the bottom of OK: 180 -
            // (35 + 50) = 95. No and Later then sit on either side of the center, each a padding
            // away from it: with width 1000, wBtnNo 280 and wPadding 15, No is at 345 and Later at
            // 655.
            x = DialogPanel.ContentSize.Width / 2f - wBtnNo / 2f - wPadding;
            this.btnNo = UIHelper.CreateFixedSizeButton("controls/button-std", wBtnNo, hBtnNo, x, y, XRes.mainReviewPromptNO);
            btnNo.OnButtonTap += btnNo_OnButtonTap;
            btnNo.TouchPriority = int.MinValue + 2;
            DialogPanel.AddChild(btnNo);

            //Later
            x = DialogPanel.ContentSize.Width / 2f + wBtnNo / 2f + wPadding;
            this.btnLater = UIHelper.CreateFixedSizeButton("controls/button-std", wBtnNo, hBtnNo, x, y, XRes.mainReviewPromptLater);
            btnLater.OnButtonTap += btnLater_OnButtonTap;
            btnLater.TouchPriority = int.MinValue + 2;
            DialogPanel.AddChild(btnLater);
            #endregion

            #region Contents
            float wLabels = DialogPanel.ContentSize.Width * 0.8f;
            float yTop = DialogPanel.ContentSize.Height * 0.2f;

            //Calculate the font scale based on a sample text line
            var style = new CCLabelBMFont(new string('A', 4) + new string('a', 30), "fonts/std-spaced-font-export.fnt");
            // The sample is 34 characters long. Scaling it to wLabels makes a line of about that
            // length fill 80% of the panel width, and the prompt uses the same scale.
            float scale = wLabels / style.ContentSize.Width;

            //Create the text which asks to review the game
            var prompt = new CCLabelBMFont(UIHelper.FormatStringForUI(XRes.mainReviewPrompt), "fonts/std-spaced-font-export.fnt", wLabels, CCTextAlignment.Center);
            prompt.Scale = scale;
            // Anchored at its top center, the prompt grows downward from a point 0.2 of the panel
            // height below the top edge, however many lines the wrapped text needs.
            prompt.AnchorPoint = new CCPoint(0.5f, 1);
            prompt.Position = new CCPoint(DialogPanel.ContentSize.Width / 2f, DialogPanel.ContentSize.Height - yTop);
            prompt.Color = new CCColor3B(0, 0, 0);
            DialogPanel.AddChild(prompt);
            #endregion
        }

        #region Event Handlers
        /// <summary>
        /// Every handler sets Result before calling Close, so the value is already in place when
        /// the dialog closes.
        /// </summary>
        void btnLater_OnButtonTap(object sender)
        {
            Result = 0;
            Close(true);
        }

        void btnNo_OnButtonTap(object sender)
        {
            Result = 2;
            Close(true);
        }

        void btnOK_OnButtonTap(object sender)
        {
            Result = 1;
            Close(true);
        }
        #endregion
    }
}
