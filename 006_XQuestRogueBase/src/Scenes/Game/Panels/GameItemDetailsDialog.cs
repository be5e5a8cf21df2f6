/*
 * Shows a single item card in a read-only details panel inside a dialog. When the auto-close
 * setting is on, a timed action closes the dialog after SHOW_TIME_SEC, and a use tap on the panel
 * closes it through the same AutoCloseDialog routine. IsCardPlayerAfterShown is stored for callers
 * and not read here.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Panels;


namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels {
    public class GameItemDetailsDialog : BaseDialog {
        /// <summary>
        /// Seconds the dialog stays open before auto-close, when that setting is enabled.
        /// </summary>
        private const float SHOW_TIME_SEC = 2.0f;
        public GameCardItem Item = null;
        public bool IsCardPlayerAfterShown = false;

        private GameItemDetailsPanel itemDetailsPanel = null;

        #region Constructors

        public GameItemDetailsDialog(GameCardItem item, bool isCardPlayerAfterShown) : base(XRes.itemDetailsTitle) {
            this.Item = item;
            this.IsCardPlayerAfterShown = isCardPlayerAfterShown;
        }

        #endregion


        #region UI methods

        protected override bool IsTouchInsideDialog(CCTouch touch) {
            // Touches on the close button or anywhere on the details panel count as inside the
            // dialog.
            return (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch) ||
                    itemDetailsPanel != null && itemDetailsPanel.IsTouchInside(touch));
        }

        protected override void CreateContent() {
            CCSize size = base.DialogPanel.ContentSize;
            // The panel takes 80% by 76% of the dialog, with its left edge at 10% so it is centred
            // horizontally; for a 500x400 dialog that is 400x304 at (50, 340).
            float dlgW = size.Width * 0.8f, dlgH = size.Height * 0.76f;
            float posX = size.Width * 0.1f, posY = size.Height * 0.85f;

            itemDetailsPanel = new GameItemDetailsPanel(dlgW, dlgH, posX, posY);
            itemDetailsPanel.SetCurrentItem(Item, GameItemDetailsPanel.GameItemDetailsModes.DisplayItem);
            itemDetailsPanel.UseItemTapped += new GameItemDetailsPanel.UseItemTappedDelegate(itemDetailsPanel_UseItemTapped);
            DialogPanel.AddChild(itemDetailsPanel);

            if (XQContext.Settings.IsAutoCloseGameDialogs) {
                // The delay and the close call run in sequence on this dialog node.
                RunAction(new CCSequence(new CCDelayTime(SHOW_TIME_SEC), new CCCallFunc(AutoCloseDialog)));
            }
        }

        #endregion


        #region Panels delegate methods

        private void itemDetailsPanel_UseItemTapped(GameCardItem item, GameItemDetailsPanel.GameItemDetailsModes detailMode) {
            AutoCloseDialog(true);
        }

        #endregion
    }
}
