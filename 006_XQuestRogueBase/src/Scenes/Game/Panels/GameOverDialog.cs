/*
 * Shows the game-over message with two stacked buttons and records which one was pressed. Both
 * buttons set GameOverDialogResult and close the dialog with true, and the field tells the caller
 * whether to restart or go back to the menu. The first button's caption depends on whether the
 * save slot has found the crystal, but either caption yields RestartGame.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameOverDialog : BaseDialog
    {
        private CDControlButton btnBackToMenu;
        private CDControlButton btnRestart;

        public enum GameOverDialogResults
        {
            BackToMenu = 0,
            RestartGame = 1
        }

        /// <summary>
        /// Set to BackToMenu in the constructor, so a close that does not go through either button
        /// reports going back to the menu.
        /// </summary>
        public GameOverDialogResults GameOverDialogResult;

        public GameOverDialog()
        {
            GameOverDialogResult = GameOverDialogResults.BackToMenu;
        }

        /// <summary>
        /// Counts a touch as inside only when it hits restart, back to menu or the dialog's close
        /// button.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if ((this.btnRestart != null) && (this.btnRestart.IsTouchInside(touch)))
            {
                return true;
            }

            if ((this.btnBackToMenu != null) && (this.btnBackToMenu.IsTouchInside(touch)))
            {
                return true;
            }

            if ((this.btnCloseDialog != null) && (this.btnCloseDialog.IsTouchInside(touch)))
            {
                return true;
            }

            return false;
        }

        protected override void CreateContent()
        {
            CCSize parentSize = DialogPanel.ContentSize;

            // display at top
            float lblWidth = parentSize.Width * 0.8f;
            float lblHeight = parentSize.Height * 0.11f;

            // The title's top edge is at 83% of the panel height, centred horizontally.
            float y = parentSize.Height * 0.83f;
            float x = parentSize.Width * 0.5f;

            CCLabelBMFontFit lblText =
                new CCLabelBMFontFit(XRes.gameOver, "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
            lblText.AnchorPoint = new CCPoint(0.5f, 1.0f);
            lblText.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblText);

            // buttons
            float buttonWidth = parentSize.Width * 0.65f;
            float buttonHeight = parentSize.Height * 0.22f;

            // The first button's centre is at 64% of the height minus half a button, so its top
            // edge lies at 64%; the second button goes one button height plus 5% lower.
            y = (parentSize.Height * 0.64f) - (buttonHeight / 2.0f);
            x = parentSize.Width / 2.0f;

            // With the crystal found, the button offers reloading the last save and otherwise a
            // fresh restart; both versions use the same handler and result.
            if (XQContext.Slot.HasFoundCrystal)
            {
                this.btnRestart = UIHelper.CreateFixedSizeButton("controls/button-std",
                    buttonWidth, buttonHeight, x, y, XRes.gameReloadLastSave);
            }
            else
            {
                this.btnRestart = UIHelper.CreateFixedSizeButton("controls/button-std",
                    buttonWidth, buttonHeight, x, y, XRes.gameRestartGame);
            }
            this.btnRestart.OnButtonTap += btnRestart_OnButtonTap;
            DialogPanel.AddChild(this.btnRestart);

            y = y - (buttonHeight) - (parentSize.Height * 0.05f);
            this.btnBackToMenu = UIHelper.CreateFixedSizeButton("controls/button-std",
                buttonWidth, buttonHeight, x, y, XRes.gameBackToMenu);
            this.btnBackToMenu.OnButtonTap += btnBackToMenu_OnButtonTap;
            DialogPanel.AddChild(this.btnBackToMenu);

            // Both titles are passed to NormalizeScales together, which needs both buttons to
            // exist already.
            UIHelper.NormalizeScales(new CCNode[]
            {
                this.btnBackToMenu.TitleLabel,
                this.btnRestart.TitleLabel
            });
        }

        void btnRestart_OnButtonTap(object sender)
        {
            this.GameOverDialogResult = GameOverDialogResults.RestartGame;
            this.Close(true);
        }

        void btnBackToMenu_OnButtonTap(object sender)
        {
            this.GameOverDialogResult = GameOverDialogResults.BackToMenu;
            this.Close(true);
        }
    }
}
