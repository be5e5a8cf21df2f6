/*
 * Shows a dialog with one character's image and stats and a Close button. CreateContent fills the
 * base dialog's DialogPanel with a GameCharDetailsPanel in the upper part and the button below it.
 * Only this Close button and the base dialog's own close button count as touches inside the
 * dialog.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Cocos2D;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    /// <summary>
    /// GameCharInfoDialog.
    /// </summary>
    public class GameCharInfoDialog : BaseDialog
    {
        /// <summary>
        /// The character to show; the constructor sets it, and CreateContent passes it to the
        /// details panel.
        /// </summary>
        public LevelCharacter Character;
        
        #region fields

        private CDControlButton  btnClose;

        #endregion

        #region ctor

        public GameCharInfoDialog(LevelCharacter character)
        {            
            Character = character;
        }

        /// <summary>
        /// A touch counts as inside only if it lands on one of the two close buttons; the null
        /// checks cover buttons that have not been created yet.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            return  ((btnClose != null && btnClose.IsTouchInside(touch))
                || (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch)));
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registers at DIALOG priority and swallows touches.
            touchDispatcher.AddTargetedDelegate(this, (int)Priority.DIALOG, true);
        }

        protected override void CreateContent()
        {
            CCSize dialogContentSize = DialogPanel.ContentSize;
            
            // The details panel takes 86% × 70% of the dialog, with a 7% margin on each side
            // horizontally (7 + 86 + 7 = 100), positioned 19% up so it sits above the Close button
            // at 12%.
            float charDetailsPanelWidth = dialogContentSize.Width * 0.86f;
            float charDetailsPanelHeight = dialogContentSize.Height * 0.70f;

            float charDetailsPanelY = dialogContentSize.Height * 0.19f;
            float charDetailsPanelX = dialogContentSize.Width * 0.07f;

            // create
            GameCharDetailsPanel charDetailsPanel = new GameCharDetailsPanel(
                charDetailsPanelWidth, charDetailsPanelHeight, charDetailsPanelX, charDetailsPanelY);

            DialogPanel.AddChild(charDetailsPanel);

            // SetHero builds the panel's contents and starts its fade-in; the panel stays empty
            // until this call.
            charDetailsPanel.SetHero(Character);

            float btnCloseWidth = dialogContentSize.Width * 0.3f;
            float btnCloseHeight = dialogContentSize.Height * 0.14f;
            float btnCloseY = dialogContentSize.Height * 0.12f;
            float btnCloseX = dialogContentSize.Width / 2;

            // The Close button is 30% × 14% of the dialog and centred horizontally at 12% of its
            // height.
            this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", btnCloseWidth, btnCloseHeight, 
                btnCloseX, btnCloseY, XRes.stdClose);
            btnClose.OnButtonTap += new CCButtonTapDelegate(btnClose_OnButtonTap);
            DialogPanel.AddChild(btnClose);
        }

        private void btnClose_OnButtonTap(object sender)
        {
            this.Close(false);
        }

        #endregion
    }
}
