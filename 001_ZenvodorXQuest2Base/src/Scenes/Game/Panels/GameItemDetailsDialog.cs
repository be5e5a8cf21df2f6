/*
 * Dialog that shows one game card: its name, its image inside an icon holder, its description when
 * there is one, and an OK button. CreateContent lays the elements out top-down from the panel
 * size, each a small gap below the bottom edge of the one before. The dialog claims touches ahead
 * of most handlers but counts only its OK and close buttons as inside. Tapping OK calls
 * AutoCloseDialog(true); with the auto-close setting on, the dialog also calls AutoCloseDialog
 * itself after two seconds.
 */
using System;
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Cards;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GameItemDetailsDialog : BaseDialog
    {
        /// <summary>
        /// Delay in seconds before the auto-close sequence fires.
        /// </summary>
        private const float SHOW_RESULT_TIME_SEC = 2f;

        private CDControlButton btnConfirm;

        public GameCard Item;
        public bool IsCardPlayerAfterShown;

        public GameItemDetailsDialog(GameCard item, bool isCardPlayerAfterShown)
            : base(DialogOpeningEffects.Fade)
        {
			this.Item = item;
            this.IsCardPlayerAfterShown = isCardPlayerAfterShown;
        }

        /// <summary>
        /// Only touches on the two buttons count as inside; any other point, the panel body
        /// included, returns false.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (this.btnConfirm != null
                && this.btnConfirm.IsTouchInside(touch))
                return true;
            if (this.btnCloseDialog != null
                && this.btnCloseDialog.IsTouchInside(touch))
                return true;
            
			return false;
        }

		public override void RegisterWithTouchDispatcher()
		{
			CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;
			// In Cocos2D a lower priority number is served first, so int.MinValue + 20 puts this
			// dialog ahead of nearly every other handler; true swallows the touches it claims.
			dispatcher.AddTargetedDelegate(this, int.MinValue + 20, true);
		}

        protected override void CreateContent()
        {
            this.TouchEnabled = true;
            this.TouchPriority = (int)UITouchPriority.PVPSceneDialog;

            CCSize dialog_size = this.DialogPanel.ContentSize;

            float x, y;
            float width, height;
            
            // item name
            x = dialog_size.Width / 2;
            y = dialog_size.Height * 0.82f;
            width = dialog_size.Width * 0.74f;
            height = dialog_size.Height * 0.05f;
            // A null or empty name becomes a single space, so the label always gets some text.
            CCLabelBMFontFit lblItemName = new CCLabelBMFontFit(String.IsNullOrEmpty(this.Item.Name) ? " " : this.Item.Name,
                                                                "fonts/std-main-font-export.fnt",
                                                  width, height);
            lblItemName.AnchorPoint = new CCPoint(0.5f,1f);
            lblItemName.Position = new CCPoint(x, y);
            lblItemName.Color = new CCColor3B(25, 25, 130);
            this.DialogPanel.AddChild(lblItemName);

            
            // item image
            float cardImageSize = dialog_size.Height * 0.17f;
            // Example with a 400-high panel: the name top sits at 328, so a 20-pixel label puts
            // the image top at 328 - 20 - 12 = 296.
            y = lblItemName.Position.Y - lblItemName.ContentSizeInPixels.Height - dialog_size.Height * 0.03f;
            x = dialog_size.Width / 2;
            CCSprite imgPrize = new CCSprite(UIHelper.CI(this.Item.GetImageFileName()));
            // Scaling by width makes the image 17% of the panel height wide, so a 128-wide image
            // in a 400-high panel is scaled 68 / 128 ≈ 0.53.
            imgPrize.Scale = cardImageSize / imgPrize.ContentSize.Width;
            imgPrize.AnchorPoint = new CCPoint(0.5f,1f);
            imgPrize.Position = new CCPoint(x, y);
			this.DialogPanel.AddChild(imgPrize);
			
            // Added after the image at the same point and width, so it draws over the image as a
            // frame.
            CCSprite spriteHolderShadow = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
            spriteHolderShadow.Scale = cardImageSize /spriteHolderShadow.ContentSize.Width;
            spriteHolderShadow.AnchorPoint = new CCPoint(0.5f, 1f);
            spriteHolderShadow.Position = new CCPoint(x, y);
            this.DialogPanel.AddChild(spriteHolderShadow);


            if (!string.IsNullOrWhiteSpace(this.Item.Description))
            {
                // item description
                width = dialog_size.Width * 0.74f;
                height = dialog_size.Height * 0.44f;
                y = spriteHolderShadow.Position.Y - spriteHolderShadow.ContentSizeInPixels.Height - dialog_size.Height * 0.02f;
                x = dialog_size.Width / 2;
                // The scale comes from a fixed 22-character sample in the description font,
                // stretched to 74% of the panel width, so text size does not depend on the
                // description itself. For example, a 300-wide sample on a 500-wide panel gives 370
                // / 300 ≈ 1.23.
                CCLabelBMFont lbl = new CCLabelBMFont(new string('A', 4) + new string('a', 18), "fonts/std-spaced-font-export.fnt");
                float scl = width / lbl.ContentSize.Width;

                CCLabelBMFont lblPrizeDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(Item.Description),
                                                  "fonts/std-spaced-font-export.fnt", width, CCTextAlignment.Center);
                lblPrizeDesc.Scale = scl;
                lblPrizeDesc.AnchorPoint = new CCPoint(0.5f, 1f);
                lblPrizeDesc.Position = new CCPoint(x, y);
                lblPrizeDesc.Color = new CCColor3B(15, 0, 0);
                this.DialogPanel.AddChild(lblPrizeDesc);
            }


            // button
            width = dialog_size.Width * 0.6f;
            height = dialog_size.Height * 0.17f;
            // The button sits at a fixed 20% of the panel height, whether or not a description is
            // shown.
            y = dialog_size.Height * 0.2f;
            x = dialog_size.Width / 2;
            this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std",
                                                    width, height, x, y,
                                                    XRes.stdOK);
            this.btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirm_OnButtonTap);
            this.DialogPanel.AddChild(this.btnConfirm);


            if (XQContext.Settings.IsAutoCloseGameDialogs)
            {
                // Calls AutoCloseDialog with no arguments, while the OK tap passes true to the
                // same method.
                this.RunAction(new CCSequence(new CCDelayTime(SHOW_RESULT_TIME_SEC), new CCCallFunc(this.AutoCloseDialog)));
            }
        }

        private void btnConfirm_OnButtonTap(object sender)
        {
            this.AutoCloseDialog(true);
        }
    }
}
