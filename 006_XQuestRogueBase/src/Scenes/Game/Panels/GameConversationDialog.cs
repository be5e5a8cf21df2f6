/*
 * Shows a dialog with a block of conversation text and a Close button, optionally with the sprite
 * of the related level item on the left. The constructor only stores the item, the text and two
 * size flags; CreateContent later lays everything out on the base dialog's DialogPanel. The size
 * flags choose a longer reference string, which makes the text smaller so more characters fit per
 * line. isLongText takes precedence over isMediumText.
 */
using System;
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
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    /// <summary>
    /// GameConversationDialog.
    /// </summary>
    public class GameConversationDialog : BaseDialog
    {
        #region fields

        private CDControlButton btnClose;

        private LevelItem levelItem;
        private string dialogText;
        /// <summary>
        /// Long text narrows the item sprite to 15% of the width and the gap to 2%, and selects the
        /// longest reference string.
        /// </summary>
        private bool isLongText;
        private bool isMediumText;

        #endregion

        #region ctor

        public GameConversationDialog(LevelItem levelItem, string dialogText, bool isLongText, bool isMediumText)
        {         
            this.levelItem = levelItem;
            this.dialogText = dialogText;
            this.isLongText = isLongText;
            this.isMediumText = isMediumText;
        }

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            return ((btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch))
                || (btnClose != null && btnClose.IsTouchInside(touch)));
        }

        protected override void CreateContent()
        {
            CCSize dialogContentSize = DialogPanel.ContentSize;

            // numbers/name
            float desc_header_y = this.ContentRect.MaxY - this.ContentRect.Size.Height * 0.05f;
            // cs_x and cs_width stay 0 when there is no item sprite, so the padding is also 0 and
            // the text starts at ContentRect's left edge and uses its full width.
            float cs_x = 0;
            float cs_width = 0; 
            
            if (this.levelItem != null && this.levelItem.Sprite != null)
            {
                // The sprite width is 20% of the content width (15% for long text), and the scale
                // fits the texture to that width with its aspect ratio kept.
                cs_width = this.ContentRect.Size.Width * (isLongText ? 0.15f : 0.2f);
                cs_x = this.ContentRect.MinX;
                
                CCSprite extraSprite = new CCSprite(this.levelItem.Sprite.TextureFile);
                extraSprite.Scale = cs_width / extraSprite.ContentSize.Width;
                extraSprite.AnchorPoint = new CCPoint(0, 1);
                // Both the sprite and the text hang from the same line, 5% below the top of
                // ContentRect, so their tops are level.
                extraSprite.Position = new CCPoint(cs_x, desc_header_y);
                DialogPanel.AddChild(extraSprite);
            }

            // dialog text
            float padding_x = cs_width > 0 ? this.ContentRect.Size.Width * (isLongText ? 0.02f : 0.05f) : 0;
            // The text gets whatever width remains after the sprite and the gap; for a 600-wide
            // content area with a sprite and normal text that is 600 − 120 − 30 = 450, starting at
            // MinX + 150.
            float com_width = this.ContentRect.Size.Width - cs_width - padding_x;
            float com_height = this.ContentRect.Size.Height * 0.8f;
            cs_x = this.ContentRect.MinX + cs_width + padding_x;

            // The reference string sets how many characters fit per line: 25 by default (2 + 20 +
            // 3), 34 for medium (3 + 26 + 5) and 60 for long (8 + 42 + 10). The scale makes that
            // string's unscaled width equal com_width, so a longer reference gives smaller text.
            String check_text = new String('A', 2) + new String('a', 20) + new String(' ', 3);

            if (isLongText)
                check_text = new String('A', 8) + new String('a', 42) + new String(' ', 10);
            else if (isMediumText)
                check_text = new String('A', 3) + new String('a', 26) + new String(' ', 5);

            CCLabelBMFont labelWidth = new CCLabelBMFont(check_text, "fonts/std-spaced-font-export.fnt");
            float scale = com_width / labelWidth.ContentSize.Width;

            CCLabelBMFont labelNameDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(dialogText), "fonts/std-spaced-font-export.fnt", com_width);
            // The same scale is applied to the real text, which wraps within com_width.
            labelNameDesc.Scale = scale;
            labelNameDesc.AnchorPoint = new CCPoint(0, 1);
            labelNameDesc.Position = new CCPoint(cs_x, desc_header_y);
            DialogPanel.AddChild(labelNameDesc);
            
            // Close btn
            com_width = dialogContentSize.Width * 0.3f;
            // com_width and com_height are reused for the Close button: 30% × 14% of the dialog,
            // centred horizontally at 12% of its height, the same layout as the character info
            // dialog.
            com_height = dialogContentSize.Height * 0.14f;
            float btnCloseY = dialogContentSize.Height * 0.12f;
            float btnCloseX = dialogContentSize.Width / 2;

            this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", com_width, com_height,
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
