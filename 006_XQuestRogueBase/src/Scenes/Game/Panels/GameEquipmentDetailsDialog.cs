/*
 * A dialog that shows one equipment card's details for the player's hero in display-only mode. The
 * BaseDialog subclass builds the details panel in CreateContent from the stored Equipment. It
 * counts a touch as inside only when it lands on the close button or the details panel. The dialog
 * closes when the panel reports a tapped action, or after three seconds when the auto-close
 * setting is on.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Common;

using XRes = Zenvodor.XQuestRogueBase.Res.Strings.XRes;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameEquipmentDetailsDialog : BaseDialog
    {
        const float SHOW_TIME_SEC = 3.0f;

        /// <summary>
        /// The card whose details CreateContent shows; the constructor sets it from its argument.
        /// </summary>
        public GameCardEquipment Equipment;

        private GameEquipmentDetailsPanel equipDetailsPanel;

        public GameEquipmentDetailsDialog(GameCardEquipment item)
            : base(XRes.equipmentDetailsTitle)
        {
            Equipment = item;
        }

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Only the close button and the details panel count as inside; the rest of the dialog
            // area is treated as outside.
            return (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch)) ||
                   (equipDetailsPanel != null && equipDetailsPanel.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            var size = DialogPanel.ContentSize;

            // The panel takes 80% of the dialog's width and 82% of its height, with a 10% side
            // margin. Its y is set at 88% of the height.
            float dW = size.Width * 0.8f;
            float dH = size.Height * 0.82f;
            float dX = size.Width * 0.1f;
            float dY = size.Height * 0.88f;

            equipDetailsPanel = new GameEquipmentDetailsPanel(XQContext.GetPlayerHero(), dW, dH, dX, dY);
            equipDetailsPanel.SetCurrentItem(Equipment, GameEquipmentDetailsPanel.EquipmentDetailsModes.DisplayItem, false);
            equipDetailsPanel.ActionTapped += equipDetailsPanel_ActionTapped;
            DialogPanel.AddChild(equipDetailsPanel);

            // The setting is read once, when the content is built; the delayed close then runs
            // after SHOW_TIME_SEC.
            if (XQContext.Settings.IsAutoCloseGameDialogs)
                RunAction(new CCSequence(new CCDelayTime(SHOW_TIME_SEC), new CCCallFunc(AutoCloseDialog)));
        }

        /// <summary>
        /// Any tapped action closes the dialog at once; the item and mode are ignored.
        /// </summary>
        void equipDetailsPanel_ActionTapped(GameCardEquipment item, GameEquipmentDetailsPanel.EquipmentDetailsModes detailMode)
        {
            AutoCloseDialog(true);
        }
    }
}
