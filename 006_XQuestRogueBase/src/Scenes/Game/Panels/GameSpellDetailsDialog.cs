/*
 * Shows one spell's details in a dialog, using the shop's spell details panel in display-only
 * mode, and closes the dialog when the panel's action is tapped.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameSpellDetailsDialog : BaseDialog
    {
        public GameCardSpell Spell;
        public bool IsCardPlayerAfterShown;

        private GameSpellDetailsPanel spellDetailsPanel;

        public GameSpellDetailsDialog(GameCardSpell spell) : base(XRes.spellDetailsTitle)
        {
            Spell = spell;
        }

        /// <summary>
        /// Only the close button and the details panel count as inside the dialog.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            return (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch) ||
                spellDetailsPanel != null && spellDetailsPanel.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            // The panel gets 80% of the dialog's width at an x of 10%, which centres it
            // horizontally, and 76% of the height with y at 85%.
            CCSize dialogRectSize = DialogPanel.ContentSize;

            float maxWidth = dialogRectSize.Width * 0.8f;
            float maxHeight = dialogRectSize.Height * 0.76f;
            float x = dialogRectSize.Width * 0.1f;
            float y = dialogRectSize.Height * 0.85f;

            spellDetailsPanel = new GameSpellDetailsPanel(maxWidth, maxHeight, x, y);
            spellDetailsPanel.SetCurrentItem(Spell, GameSpellDetailsPanel.SpellDetailsModes.DisplayItem);
            spellDetailsPanel.ActionTapped += new GameSpellDetailsPanel.ActionTappedDelegate(spellDetailsPanel_ActionTapped);
            DialogPanel.AddChild(spellDetailsPanel);
        }

        /// <summary>
        /// Whatever the mode, the panel's action button simply closes the dialog by calling
        /// AutoCloseDialog with true.
        /// </summary>
        private void spellDetailsPanel_ActionTapped(GameCardSpell item, GameSpellDetailsPanel.SpellDetailsModes detailMode)
        {
            AutoCloseDialog(true);
        }

    }
}
