namespace Zenvodor.XQuest2Base.Scenes.Main
{
    using Cocos2D;
    using Zenvodor.Common.Cocos2d.Controls;
    using Zenvodor.XQuest2Base.Common;
    using Zenvodor.XQuest2Base.Res.Strings;
    using Zenvodor.XQuest2Base.Scenes.Common;
    using Zenvodor.XQuest2Base.Scenes.Controls;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents "ConfirmDialog" view control.
    /// </summary>
    public class LanguageDialog : ConfirmDialog
    {
        private MainLayer parent;
        private string[] langs;
        private List<CCControlButtonStd> langsButtons;

        /// <summary>
        /// Initializes a new instance of the LanguageDialog class.
        /// </summary>
        /// <param name="parent">Parent layer.</param>
        public LanguageDialog(MainLayer parent) : base(null, 30, true)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Determines if touch event inside the dialog.
        /// </summary>
        /// <param name="touch">Touch event.</param>
        /// <returns>True if touch inside panel.</returns>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Flag buttons also count as inside, so taps on flags lying outside the panel bounds
            // are not treated as outside taps.
            if (base.IsTouchInsideDialog(touch)) {
                return true;
            }

            if (this.langsButtons != null) {
                foreach (CCControlButtonStd but in this.langsButtons) {
                    if (but.IsTouchInside(touch)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fills dialog panel with contents. This is virtual because different dialog has
        /// different logic of filling itself.
        /// </summary>
        protected override void CreateContent()
        {
            base.CreateContent();

            CCSize size = this.DialogPanel.ContentSize;
            float w = size.Width;
            float h = size.Height;

            float labelHeight = h * 0.07f;
            float labelWidth = w * 0.45f;

            float min_y_gap = h * 0.2f;

            CCLabelBMFontFit label = new CCLabelBMFontFit(
                XRes.langSelTitle,
                "fonts/std-main-font-export.fnt",
                labelWidth,
                labelHeight,
                CCTextAlignment.kCCTextAlignmentCenter);
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            label.Position = new CCPoint(w / 2f, h - min_y_gap);
            label.Color = new CCColor3B(0, 0, 0);
            this.DialogPanel.AddChild(label);

            // Here is "crutch" to switch to True Type Font!
            labelWidth = w * 0.8f;
            // The scale makes 50 'a' characters span labelWidth. For example, a 400-wide label
            // with an 800-wide sample gives scale 0.5.
            float warningNumCharsPerLines = 50f;
            CCLabelBMFont tempWarnLabel = new CCLabelBMFont(
                new string('a', (int)warningNumCharsPerLines), "fonts/std-spaced-font-export.fnt");
            float scale = labelWidth / tempWarnLabel.ContentSize.Width;

            // The warning label starts under the title, with an extra 3% of the height as a gap.
            float y = h - min_y_gap - label.ContentSizeInPixels.Height;
            y -= h * 0.03f;

            CCLabelBMFont label2 = new CCLabelBMFont(
                XRes.langSelWarning,
                "fonts/std-spaced-font-export.fnt",
                labelWidth,
                CCTextAlignment.kCCTextAlignmentCenter);
            label2.Scale = scale; // Same (minimum) scale for both labels from "upper" group.
            label2.AnchorPoint = new CCPoint(0.5f, 1f);
            label2.Position = new CCPoint(w / 2f, y);
            label2.Color = new CCColor3B(0, 0, 0);
            this.DialogPanel.AddChild(label2);

            this.langs = XQConsts.GameLanguages.GetLanguages();
            float buttonsGap = w * 0.025f;
            float buttonWidth = (w * 0.8f - (buttonsGap * this.langs.Length - 1)) / this.langs.Length;
            y = h * 0.25f;

            // Caps the width at a quarter of the dialog height, so the square flags also fit
            // vertically.
            buttonWidth = Math.Min(buttonWidth, y);
            this.langsButtons = new List<CCControlButtonStd>();
            // x is the centre of the first button, so N buttons plus N-1 gaps are centred on w/2.
            // For w=400, 4 flags of 60 and gap 10: 200 - 135 + 30 = 95.
            float x = w / 2f - (buttonWidth * this.langs.Length + buttonsGap * (this.langs.Length - 1)) / 2f + 
                buttonWidth / 2f;
            y = h * 0.44f;
            for (int i = 0; i < this.langs.Length; i++) {
                CDControlButton btn = UIHelper.CreateFixedSizeButton(
                    "flags/flag-" + this.langs[i], buttonWidth, buttonWidth, x, y);
                // The Tag is the index into langs.
                btn.Tag = i;
                btn.OnButtonTap += this.btnLang_OnButtonTap;
                this.langsButtons.Add(btn);
                this.DialogPanel.AddChild(btn);
                x += buttonWidth + buttonsGap;
            }
        }

        /// <summary>
        /// Handles the OnButtonTap event of the button with selected language.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        private void btnLang_OnButtonTap(object sender)
        {
            try {
                int index = ((CCNode)sender).Tag;
                string langCode = this.langs[index];
                // Sets the language, reinitializes, then saves, and only then closes the dialog
                // with true.
                XQContext.Settings.AppLanguage = langCode;
                XQContext.InitLanguage(false);
                XQContext.Settings.Save();
                this.Close(true);
            } catch (Exception ex) {
                // Errors are only logged, and the dialog stays open.
                CCLog.Log("Error settings language: " + ex);
            }
        }

        /// <summary>
        /// Handles the OnButtonTap event of the btnConfirm control.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        protected override void btnConfirm_OnButtonTap(object sender)
        {
            // Confirm closes with false and leaves the language unchanged.
            this.Close(false);
        }
    }
}
