/*
 * A slide-in dialog shows a character's details alongside the rune status of the dungeon being
 * played, and a button closes it. CreateContent adds the details panel to the dialog panel first,
 * then the close button. The touch check reports a touch as inside only when it lands on one of
 * the two close buttons.
 */
using Cocos2D;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Panels;
using Zenvodor.XQuest2Base.Scenes.Panels;
using System;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GameCharInfoDialog : BaseDialog
    {
        public LevelCharacter Character;

        public GameCharInfoDialog(LevelCharacter character)
            : base(DialogOpeningEffects.Slide)
        {
            Character = character;
        }

        private CDControlButton btnClose;

        /// <summary>
        /// Only touches on this dialog's close button or the inherited btnCloseDialog count as
        /// inside. The null checks cover calls made before CreateContent has created btnClose.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            return (btnClose != null && btnClose.IsTouchInside(touch)) || 
                    (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch));
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher pDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Priority Int32.MinValue + 20 is among the lowest values, and the Cocos2D dispatcher
            // serves lower values first, so this dialog gets touches ahead of most other handlers.
            // The true argument swallows the touches it claims.
            pDispatcher.AddTargetedDelegate(this, Int32.MinValue + 20, true);
        }

        protected override void CreateContent()
        {
            CCSize dialogSize = this.DialogPanel.ContentSize;

            float btnWidth = dialogSize.Width * 0.86f;
            float btnHeight = dialogSize.Height * 0.65f;
            float btnPosY = dialogSize.Height * 0.19f;
            float btnPosX = dialogSize.Width * 0.07f;
            // The rune status comes from the global context rather than from the character, so it
            // reflects the dungeon currently in play.
            RuneStatus runeInfo = XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes;
            
            var pnlCharDetailsInfo = new Scenes.Panels.CharDetailsPanel(runeInfo, true, btnWidth, btnHeight, btnPosX, btnPosY);
            DialogPanel.AddChild(pnlCharDetailsInfo);

            pnlCharDetailsInfo.SetHero(Character);
                
            btnWidth = dialogSize.Width * 0.30f;
            btnHeight = dialogSize.Height * 0.16f;
            btnPosY = dialogSize.Height * 0.15f;
            btnPosX = dialogSize.Width / 2;

            btnClose = UIHelper.CreateFixedSizeButton(
                "controls/button-std", btnWidth, btnHeight, btnPosX, btnPosY, XRes.stdClose
            );
            btnClose.OnButtonTap += new CCButtonTapDelegate(btnClose_OnButtonTap);
            DialogPanel.AddChild(btnClose);
        }

        private void btnClose_OnButtonTap(object sender)
        {
            this.Close(false);
        }
    }
}
