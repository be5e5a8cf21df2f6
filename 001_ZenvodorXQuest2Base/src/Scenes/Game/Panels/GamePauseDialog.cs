/*
 * Builds the in-game pause dialog: a title and four stacked buttons on the inherited DialogPanel,
 * each of which stores its choice in Result and closes the dialog. CreateContent lays out the
 * controls and wires the tap handlers. IsTouchInsideDialog reads the same button fields, so it
 * recognises them only after the content has been created. Result starts as Resume, so any close
 * that no button handler sets reports Resume.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GamePauseDialog : BaseDialog
    {
        public enum GamePauseDialogResults
        {
            Resume = 0,
            SaveAndExit = 1,
            ExitWithoutSave = 2,
            AbandonDungeon = 3
        }

        /// <summary>
        /// Every tap handler assigns this before calling Close, so the value is already final when
        /// the dialog closes.
        /// </summary>
        public GamePauseDialogResults Result { get; set; }

        private CDControlButton btnResume;
        private CDControlButton btnSaveAndExit;
        private CDControlButton btnExitWithoutSave;
        private CDControlButton btnAbandonDungeon;

        public GamePauseDialog()
        {
            Result = GamePauseDialogResults.Resume;
        }

        /// <summary>
        /// Only the button areas count as inside, so a touch on the empty panel space between or
        /// around them returns false. The null checks cover calls made before CreateContent has
        /// assigned the buttons.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            return (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch)) ||
                (btnResume != null && btnResume.IsTouchInside(touch)) ||
                (btnSaveAndExit != null && btnSaveAndExit.IsTouchInside(touch)) ||
                (btnExitWithoutSave != null && btnExitWithoutSave.IsTouchInside(touch)) ||
                (btnAbandonDungeon != null && btnAbandonDungeon.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            CCSize s = DialogPanel.ContentSize;

            // Pause
            float width = s.Width * 0.8f;
            float height = s.Height * 0.08f;
            float x = s.Width / 2f;
            float y = s.Height * 0.95f;
            CCLabelBMFontFit txtPause = new CCLabelBMFontFit(XRes.gameMenuPaused, "fonts/std-main-font-export.fnt", width, height);
            txtPause.AnchorPoint = new CCPoint(0.5f, 1.0f);
            txtPause.Position = new CCPoint(x, y);
            DialogPanel.AddChild(txtPause);

            // buttons
            width = s.Width * 0.75f;
            height = s.Height * 0.15f;
            float space = s.Height * 0.04f;
            // With a button height of 0.15H, the first y is 0.8H - 0.075H = 0.725H. Each later
            // step subtracts height plus space (0.19H), giving 0.535H, 0.345H and 0.155H.
            y = s.Height * 0.8f - (height / 2f);

            btnResume = CreateButton(XRes.gameMenuResume, width, height, x, y);
            btnResume.OnButtonTap += btnResume_OnButtonTap;

            y = y - height - space;
            btnSaveAndExit = CreateButton(XRes.gameMenuSaveAndExit, width, height, x, y);
            btnSaveAndExit.OnButtonTap += btnSaveAndExit_OnButtonTap;

            y = y - height - space;
            btnExitWithoutSave = CreateButton(XRes.gameMenuExitWithoutSave, width, height, x, y);
            btnExitWithoutSave.OnButtonTap += btnExitWithoutSave_OnButtonTap;

            y = y - height - space;
            btnAbandonDungeon = CreateButton(XRes.gameMenuAbandonDungeon, width, height, x, y);
            btnAbandonDungeon.OnButtonTap += btnAbandonDungeon_OnButtonTap;

            // All four title labels are passed in a single call, so their scales are normalised
            // together as one group.
            UIHelper.NormalizeScales(new CCNode[]
            {
                btnResume.TitleLabel,
                btnSaveAndExit.TitleLabel,
                btnExitWithoutSave.TitleLabel,
                btnAbandonDungeon.TitleLabel
            });
        }

        private CDControlButton CreateButton(string text, float width, float height, float x, float y)
        {
            CDControlButton btn = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, text);
            // This is a value just above int.MinValue, and cocos2d dispatches touches to lower
            // priority values first. These buttons therefore receive touches ahead of handlers
            // with larger priorities.
            btn.TouchPriority = int.MinValue + 2;
            DialogPanel.AddChild(btn);
            return btn;
        }

        void btnResume_OnButtonTap(object sender)
        {
            Result = GamePauseDialogResults.Resume;
            // Result is assigned before Close, so the choice is already recorded by the time the
            // dialog closes.
            Close(true);
        }

        void btnSaveAndExit_OnButtonTap(object sender)
        {
            Result = GamePauseDialogResults.SaveAndExit;
            Close(true);
        }

        void btnExitWithoutSave_OnButtonTap(object sender)
        {
            Result = GamePauseDialogResults.ExitWithoutSave;
            Close(true);
        }

        void btnAbandonDungeon_OnButtonTap(object sender)
        {
            Result = GamePauseDialogResults.AbandonDungeon;
            Close(true);
        }
    }
}
