/*
 * Modal dialog that shows two skins, 1 and 2, of one hero side by side, each with a background
 * panel, a top-view image and a Select button. Tapping a button stores that button's Tag in
 * SelectedSkinIdx and closes the dialog with true. HeroSelectionLayer then reads SelectedSkinIdx
 * in its close handler.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Scenes.HeroSelection
{
    public class HeroSelectionSkinDialog : BaseDialog
    {
        /// <summary>
        /// Starts at 0, which neither button sets; after a Select tap it holds 1 or 2.
        /// </summary>
        public int SelectedSkinIdx = 0;
        public Hero Hero;

        private CDControlButton btnSelect1 = null;
        private CDControlButton btnSelect2 = null;

        public HeroSelectionSkinDialog(Hero hero) : base(XRes.heroSelectionSkinTitle)
        {
            this.Hero = hero;
            this.SelectedSkinIdx = 0;
        }

        /// <summary>
        /// Only the close button and the two Select buttons count as inside the dialog. Any other
        /// touch, or an exception during the check, returns false.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            try
            {
                return (this.btnCloseDialog != null && this.btnCloseDialog.IsTouchInside(touch)) ||
                       (this.btnSelect1 != null && this.btnSelect1.IsTouchInside(touch)) ||
                       (this.btnSelect2 != null && this.btnSelect2.IsTouchInside(touch));
            }
            catch { }
            return false;
        }

        protected override void CreateContent()
        {
            float margin = this.ContentRect.Size.Width * 0.1f;
            float marginy = this.ContentRect.Size.Height * 0.08f;

            // Two panels share the width, with three margins. Example with a 600x400 content area:
            // margin 60, marginy 32, panelw (600 - 180) / 2 = 210, panelh 336. The first centre is
            // at MinX + 165 and the second at MinX + 165 + 270 = MinX + 435.
            float panelw = (this.ContentRect.Size.Width - margin * 3) / 2;
            float panelh = this.ContentRect.Size.Height - marginy * 2;

            float x = this.ContentRect.MinX + margin + panelw / 2;
            float y = this.ContentRect.MaxY - marginy - panelh / 2;

            this.btnSelect1 = this.AddSkinPanel(1, panelw, panelh, x, y);

            x += margin + panelw;
            this.btnSelect2 = this.AddSkinPanel(2, panelw, panelh, x, y);
        }

        private CDControlButton AddSkinPanel(int skinIdx, float w, float h, float x, float y)
        {
            CCSprite bg = new CCSprite(UIHelper.CI("controls/pnl-small"));

            bg.ScaleX = w / bg.ContentSize.Width;
            bg.ScaleY = h / bg.ContentSize.Height;
            bg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            bg.Position = new CCPoint(x, y);

            this.DialogPanel.AddChild(bg);

            // The image fits within 90% of the panel width or 75% of its height, whichever is
            // smaller. Its top is anchored 48% of h above the panel centre, just under the panel's
            // top edge.
            float size = Math.Min(w * 0.9f, h * 0.75f);
            float imgY = y + h * 0.48f;
            CCSprite charImg = new CCSprite(Hero.GetTopViewFile(skinIdx));
            charImg.Scale = size / charImg.ContentSize.Width;
            charImg.AnchorPoint = new CCPoint(0.5f, 1f);
            charImg.Position = new CCPoint(x, imgY);
            this.DialogPanel.AddChild(charImg);

            float btnh = h * 0.25f;
            float btnw = w * 1.05f;
            // Puts the button's bottom edge on the panel's bottom edge. The button is 5% wider
            // than the panel.
            float btny = y - h * 0.5f + btnh / 2;
            var btn = UIHelper.CreateFixedSizeButton("controls/button-std", btnw, btnh, x, btny, XRes.stdSelect);
            // The Tag carries the skin index that btnSelect_OnButtonTap reads back.
            btn.Tag = skinIdx;
            btn.OnButtonTap += this.btnSelect_OnButtonTap;
            this.DialogPanel.AddChild(btn);

            return btn;
        }

        private void btnSelect_OnButtonTap(object sender)
        {
            int skinIdx = ((CCNode)sender).Tag;
            this.SelectedSkinIdx = skinIdx;
            this.Close(true);
        }
    }
}
