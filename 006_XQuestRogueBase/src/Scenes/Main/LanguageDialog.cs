/*
 * Shows a dialog with one flag button per game language. Tapping a flag saves that language in the
 * settings, reloads the language, and closes the dialog with true; the confirm button closes it
 * with false. MainLayer rebuilds its menus only on true. The hit test also counts touches on the
 * flag buttons as inside the dialog. CreateContent fills langs and langsButtons, so the tap
 * handler depends on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
    public class LanguageDialog : Scenes.Common.ConfirmDialog
    {
        MainLayer parent;
        /// <summary>
        /// Language codes from XQConsts, filled in CreateContent; each flag button's Tag is its
        /// index into this array.
        /// </summary>
        string[] langs;

        List<CCControlButtonStd> langsButtons;

        public LanguageDialog(MainLayer parent)
            : base(null, 30, true)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Widens the base hit test so a touch on any flag button counts as inside the dialog.
        /// Before CreateContent runs, langsButtons is null and only the base test applies.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (base.IsTouchInsideDialog(touch))
            {
                return true;
            }

            if (langsButtons != null)
            {
                foreach (var langButton in langsButtons)
                {
                    if (langButton.IsTouchInside(touch))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void CreateContent()
        {
            base.CreateContent();

            float w = DialogPanel.ContentSize.Width;
            float h = DialogPanel.ContentSize.Height;

            //header
            float labWidth = w * 0.45f;
            float labHeight = h * 0.07f;

            float headerHeigh = h * 0.15f;
            float heightLeft = h - headerHeigh;

            var labHeader = new CCLabelBMFontFit(XRes.langSelTitle, "fonts/std-main-font-export.fnt", labWidth, labHeight, CCTextAlignment.Center);
            labHeader.AnchorPoint = new CCPoint(0.5f, 1.0f);
            labHeader.Position = new CCPoint(w / 2, heightLeft);
            DialogPanel.AddChild(labHeader);

            //warning
            labWidth = w * 0.8f;
            // A 50-character sample in the spaced font is measured so the warning can be scaled
            // until 50 characters span labWidth; e.g. with w = 1000, labWidth = 800, and a
            // 1600-wide sample gives conScale 0.5.
            var labTestSpaced = new CCLabelBMFont(new string('a', 50), "fonts/std-spaced-font-export.fnt");
            float conScale = labWidth / labTestSpaced.ContentSize.Width;

            // The header is top-anchored, so subtracting its height plus a 4% gap places the
            // warning just below it.
            heightLeft -= labHeader.ContentSizeInPixels.Height;
            heightLeft -= h * 0.04f;
            var labWarn = new CCLabelBMFont(XRes.langSelWarning, "fonts/std-spaced-font-export.fnt", labWidth, CCTextAlignment.Center);
            labWarn.Scale = conScale;
            labWarn.AnchorPoint = new CCPoint(0.5f, 1.0f);
            labWarn.Position = new CCPoint(w / 2, heightLeft);
            DialogPanel.AddChild(labWarn);

            //button factors
            langs = XQConsts.GameLanguages.GetLanguages();
            float spaceBetweenButtons = w * 0.025f;
            // The flag row shares 80% of the panel width; e.g. w = 1000 with 4 languages gives
            // spacing 25 and width (800 - (100 - 1)) / 4 = 175.25.
            float buttonWidth = (w * 0.8f - (spaceBetweenButtons * langs.Length - 1)) / (float)langs.Length;
            float buttonHeight = h * 0.25f;
            // Capping the width at 25% of the height keeps the square flags from growing too tall;
            // with h = 600 the 175.25 above becomes 150.
            buttonWidth = Math.Min(buttonWidth, buttonHeight);

            //buttons
            langsButtons = new List<CCControlButtonStd>();

            // Center of the first flag, chosen so the whole row is centered on w / 2; e.g. 4 flags
            // of 150 with 25 spacing make a 675-wide row, so posX starts at 500 - 337.5 + 75 =
            // 237.5.
            float posX = w / 2 - (buttonWidth * langs.Length + spaceBetweenButtons * (langs.Length - 1)) / 2 + buttonWidth / 2;
            // heightLeft is reused as a fixed row center at 44% of the height, whatever the text
            // above takes up.
            heightLeft = h * 0.44f;
            for (int i = 0; i < langs.Length; i++)
            {
                var button = UIHelper.CreateFixedSizeButton("flags/flag-" + langs[i], buttonWidth, buttonWidth, posX, heightLeft);
                // The Tag carries the index that btnLang_OnButtonTap uses to look up the code in
                // langs.
                button.Tag = i;
                button.OnButtonTap += new CCButtonTapDelegate(btnLang_OnButtonTap);
                langsButtons.Add(button);
                DialogPanel.AddChild(button);

                posX += buttonWidth + spaceBetweenButtons;
            }
        }
        
        /// <summary>
        /// Stores the tapped language, reloads the language state, then saves the settings before
        /// closing with true. If any step throws, the error is logged and the dialog stays open.
        /// </summary>
        void btnLang_OnButtonTap(object sender)
        {
            try
            {
                var btn = sender as CCNode;

                int langId = btn.Tag;
                var lang = langs[langId];

                XQContext.Settings.AppLanguage = lang;
                XQContext.InitLanguage(false);

                XQContext.Settings.Save();

                Close(true);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error settings language: " + ex);
            }
        }

		/// <summary>
		/// Here the confirm button only dismisses the dialog, with false, so MainLayer does not
		/// rebuild.
		/// </summary>
		protected override void btnConfirm_OnButtonTap(object sender)
		{
			Close(false);
		}
	}
}
