/*
 * Pause dialog with a Paused title and two buttons, Resume and Save and Exit. Each button stores
 * its choice in Result and closes with true. Result starts as Resume, so closing any other way
 * reports resuming.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GamePauseDialog : BaseDialog
    {
        public enum GamePauseDialogResults
        {
            Resume = 0,
            SaveAndExit = 1
        }

        public GamePauseDialogResults Result { get; set; }

        private CDControlButton btnResume;
        private CDControlButton btnSaveAndExit;

        public GamePauseDialog()
        {
            Result = GamePauseDialogResults.Resume;
        }

        /// <summary>
        /// Counts a touch as inside only on the title close button, Resume or Save and Exit.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if ((btnCloseDialog != null) && (btnCloseDialog.IsTouchInside(touch)))
            {
                return true;
            }

            if ((btnResume != null) && (btnResume.IsTouchInside(touch)))
            {
                return true;
            }

            if ((btnSaveAndExit != null) && (btnSaveAndExit.IsTouchInside(touch)))
            {
                return true;
            }

            return false;
        }

        protected override void CreateContent()
        {
            // Fixed at false, so the branch below runs on every call.
            bool isSaveAvailable = false;

            // buttons
            float width = this.ContentRect.Size.Width * 0.75f;
            float height = this.ContentRect.Size.Height * 0.2f;

            // Resume's centre starts 20% of the height below the top, less half a button, which is
            // MaxY − 0.3·H for 20%-tall buttons. The branch then lowers it another half button to
            // MaxY − 0.4·H and widens the gap to 8%.
            float y = this.ContentRect.MaxY - (this.ContentRect.Size.Height * 0.2f) - (height / 2.0f);
            float space = this.ContentRect.Size.Height * 0.05f;
            float x = this.ContentRect.Center.X;

            if (!isSaveAvailable)
            {
                y = y - (height / 2.0f);
                space = this.ContentRect.Size.Height * 0.08f;
            }

            this.btnResume = UIHelper.CreateFixedSizeButton("controls/button-std",
                width, height, x, y, XRes.gameMenuResume);
            this.btnResume.OnButtonTap += btnResume_OnButtonTap;
            DialogPanel.AddChild(this.btnResume);

            // Save and Exit sits one button height plus the gap lower, at MaxY − 0.68·H.
            y = y - height - space;

            this.btnSaveAndExit = UIHelper.CreateFixedSizeButton("controls/button-std",
                width, height, x, y, XRes.gameMenuSaveAndExit);
            this.btnSaveAndExit.OnButtonTap += btnSaveAndExit_OnButtonTap;
            DialogPanel.AddChild(this.btnSaveAndExit);

            // Both titles are passed to NormalizeScales after both buttons exist.
            UIHelper.NormalizeScales(new CCNode[]
            {
                this.btnResume.TitleLabel,
                this.btnSaveAndExit.TitleLabel
            });

            // Pause
            width = this.ContentRect.Size.Width * 0.8f;
            height = this.ContentRect.Size.Height * 0.08f;
            // The Paused title's top edge is 3% below the content top, and it shares the buttons'
            // centre X.
            y = this.ContentRect.MaxY - (this.ContentRect.Size.Height * 0.03f);
            CCLabelBMFontFit txtPause = new CCLabelBMFontFit(XRes.gameMenuPaused, "fonts/std-main-font-export.fnt", width, height);
            txtPause.AnchorPoint = new CCPoint(0.5f, 1.0f);
            txtPause.Position = new CCPoint(x, y);
            DialogPanel.AddChild(txtPause);
        }

        void btnSaveAndExit_OnButtonTap(object sender)
        {
            // Closing with true sends the choice back to whoever reads Result.
            this.Result = GamePauseDialogResults.SaveAndExit;
            this.Close(true);
        }

        void btnResume_OnButtonTap(object sender)
        {
            this.Result = GamePauseDialogResults.Resume;
            this.Close(true);
        }
    }
}
