namespace Zenvodor.XQuest2Base.Scenes.Help
{
    using Cocos2D;
    using Zenvodor.Common.Cocos2d.Controls;
    using Zenvodor.XQuest2Base.Common;
    using Zenvodor.XQuest2Base.Scenes.Common;
    using Zenvodor.XQuest2Base.Scenes.Controls;
    using Zenvodor.XQuest2Base.Scenes.Panels;
    using Zenvodor.XQuest2Base.Res.Strings;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Whole layer for help page.
    /// </summary>
    public class HelpLayer : BaseTitleBarLayer
    {
        private List<string> helpCodes;
        private GameHelpPanel helpPanel;

        /// <summary>
        /// That method should create all required resources for the controller instance before 
        /// it become visible.
        /// </summary>
        public HelpLayer()
        {
            // Background is added first so later children draw above it.
            this.CreateBackground();
            this.CreateStdTitleBar(true);
            this.CreateStdTitleLabel(XRes.helpTitle);
            this.CreateContents();
        }

        /// <summary>
        /// Event to process MENU/BACK buttons presses.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        public override void OnBackButtonTap(object sender)
        {
            // A first back press only closes an open help panel. Base handling runs only when no
            // panel is showing.
            if (!this.BackButtonPressed()) {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Handles the back/menu keypad button.
        /// </summary>
        /// <returns>True if key handled.</returns>
        public bool BackButtonPressed()
        {
            // PanelClosed clears this field, so a non-null value means a panel is still open.
            if (this.helpPanel != null) {
                this.helpPanel.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates main part of the help page.
        /// </summary>
        private void CreateContents()
        {
            this.CreateSubtitle();
            this.CreateButtonsPanel();
        }

        /// <summary>
        /// Creates help page subtitle.
        /// </summary>
        private void CreateSubtitle()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            float w = size.Width * 0.7f;
            float h = size.Height * 0.04f;
            float x = size.Width / 2f;
            float y = this.GetUsableHeight() * 0.96f;

            CCLabelBMFontFit subTitleLabel = new CCLabelBMFontFit(
                XRes.helpSubtitle, "fonts/std-main-font-export.fnt", w, h);
            subTitleLabel.Position = new CCPoint(x, y);
            subTitleLabel.AnchorPoint = new CCPoint(0.5f, 1);
            subTitleLabel.Color = new CCColor3B(230, 230, 230);

            this.AddChild(subTitleLabel);
        }

        /// <summary>
        /// Creates buttons panel.
        /// </summary>
        private void CreateButtonsPanel()
        {
            // List position becomes the button Tag, and the tap handler maps it back. Each code
            // also forms the resource key "help_title_" + code.
            var helpCodes = new List<string>();
            helpCodes.Add("gamestart1");
            helpCodes.Add("gamestart2");
            helpCodes.Add("searchitems");
            helpCodes.Add("searchroom");
            helpCodes.Add("chardetails");
            helpCodes.Add("attack1");
            helpCodes.Add("attack2");
            helpCodes.Add("worldmap2");
            helpCodes.Add("questhub");
            helpCodes.Add("spells");
            helpCodes.Add("items");

            this.helpCodes = helpCodes;

            // Three buttons per row. The 11 codes give rows of 3, 3, 3 and 2. buttonsCols is the
            // row count used to split the height.
            int buttonsInRow = 3;
            int buttonsCols = 4;
            CCSize size = CCDirector.SharedDirector.WinSize;

            // Worked example: for a width of 800, w = 800 * 0.9 / 3 = 240 and initialX = 40 + 120
            // = 160. Button centres land at 160, 400 and 640.
            float w = size.Width * 0.90f / buttonsInRow;
            float h = size.Height * 0.6f;
            float y = h / buttonsCols;

            float initialX = size.Width * 0.05f + w / 2f;
            float x = initialX;
            float initialY = this.GetUsableHeight() * 0.9f - y / 2f;

            var labels = new List<CCNode>();
            for (int i = 0; i < this.helpCodes.Count; i++) {
                CDControlButton btn = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, y, x, initialY, this.GetHelpTitle(helpCodes[i]));
                btn.Tag = i;
                btn.OnButtonTap += this.btn_OnButtonTap;
                this.AddChild(btn);

                labels.Add(btn.TitleLabel);

                x += w;
                if ((i + 1) % buttonsInRow == 0) {
                    x = initialX;
                    // Rows advance by 90% of the button height, so neighbouring rows overlap by a
                    // tenth.
                    initialY -= y * 0.9f;
                }
            }

            // Gives every button title the same scale, so no label looks larger than the others.
            UIHelper.NormalizeScales(labels.ToArray());
        }

        /// <summary>
        /// Handles the OnButtonTap event of the btn control.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        private void btn_OnButtonTap(object sender)
        {
            try {
                // The Tag holds the index assigned when the button was created. Any failure here
                // goes to HandleCommonError.
                int btnIndex = ((CCNode)sender).Tag;
                string sectionCode = this.helpCodes[btnIndex];
                this.helpPanel = new GameHelpPanel(sectionCode, 10, 94, 80, 78);
                this.helpPanel.PanelClosed += this.helpPanel_PanelClosed;
                // Z-order 100 keeps the panel above the buttons.
                this.AddChild(this.helpPanel, 100);
            } catch (Exception ex) {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Handles the PanelClosed event of the helpPanel control.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void helpPanel_PanelClosed(string obj)
        {
            this.helpPanel = null;
        }

        /// <summary>
        /// Gets the title of the help screen.
        /// </summary>
        /// <param name="helpCode">Help code to get short title by.</param>
        /// <returns>Short help title.</returns>
        private string GetHelpTitle(string helpCode)
        {
            // A failed or empty lookup shows "???" instead of a blank button.
            string helpTitle = "";
            try {
                helpTitle = XHelpRes.ResourceManager.GetString("help_title_" + helpCode, XHelpRes.Culture);
            } catch {
            }
            if (string.IsNullOrEmpty(helpTitle)) {
                helpTitle = "???";
            }
            
            return helpTitle;
        }
    }
}
