/*
 * Shows one store product in a fixed-size panel made of a background sprite and a contents node.
 * The contents node is cleared and rebuilt on every SetProduct. The rebuilt contents are a title,
 * then either a perk-pack row (card, count, gold icon, total value) for consumables or a product
 * image, then the wrapped description and a purchase button. The button raises PurchaseTapped with
 * the current product. The contents fade in over 0.6 s after each rebuild, and
 * CascadeOpacityEnabled lets the children follow the node's opacity.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class IAPItemDetailsPanel : CCNodeRGBA
    {
        public delegate void PurchaseTappedDelegate(ProductListingBase product);
        public event PurchaseTappedDelegate PurchaseTapped = null;

        public ProductListingBase Product;

        private CCNodeRGBA contentsPanel;

        /// <summary>
        /// The background and empty contents node are created once here. Nothing else is drawn
        /// until SetProduct is called.
        /// </summary>
        public IAPItemDetailsPanel(float width, float height, float x, float y)
        {
            this.ContentSize = new CCSize(width, height);
            this.Position = new CCPoint(x, y);
            this.CascadeOpacityEnabled = true;

            this.CreatePanels();
        }

        /// <summary>
        /// Passing null clears the contents and leaves only the background.
        /// </summary>
        public void SetProduct(ProductListingBase product)
        {
            this.Product = product;
            this.CreateContents();
        }

        private void CreatePanels()
        {
            CCSprite bg = new CCSprite(UIHelper.CI("controls/pnl-large"));

            bg.ScaleX = this.ContentSize.Width / bg.ContentSize.Width;
            bg.ScaleY = this.ContentSize.Height / bg.ContentSize.Height;
            bg.AnchorPoint = new CCPoint(0, 0);
            this.AddChild(bg);

            this.contentsPanel = new CCNodeRGBA();
            // The contents node matches the panel size and is anchored at its origin, so children
            // are positioned in panel-local coordinates.
            this.contentsPanel.ContentSize = this.ContentSize;
            this.contentsPanel.AnchorPoint = new CCPoint(0, 0);
            this.contentsPanel.CascadeOpacityEnabled = true;
            this.AddChild(this.contentsPanel);
        }

        private void CreateContents()
        {
            // Removes the previous product's nodes, with cleanup, before rebuilding.
            this.contentsPanel.RemoveAllChildrenWithCleanup(true);

            if (this.Product != null)
            {
                float margin = this.ContentSize.Width * 0.1f;
                float x = this.ContentSize.Width / 2;
                // Layout runs top-down from 96% of the height, and each section lowers y by its
                // own height.
                float y = this.ContentSize.Height * 0.96f;

                float w = this.ContentSize.Width - margin * 2f;
                float h = this.ContentSize.Height * 0.06f;
                var lblTitle = new CCLabelBMFont(IAPHelper.GetProductName(this.Product), "fonts/std-main-font-export.fnt");
                lblTitle.AnchorPoint = new CCPoint(0.5f, 1f);
                // Fits the title into a w by h box and keeps its aspect. Example: panel 400x500
                // gives w 320 and h 30; a label 640x30 gets scale min(0.5, 1) = 0.5.
                lblTitle.Scale = Math.Min(w / lblTitle.ContentSize.Width, h / lblTitle.ContentSize.Height);
                lblTitle.Position = new CCPoint(x, y);
                lblTitle.Color = new CCColor3B(250, 220, 20);
                this.contentsPanel.AddChild(lblTitle);

                // Together these two lines leave a gap of 2% of the height below the title.
                y -= h + this.ContentSize.Height * 0.01f;
                y -= this.ContentSize.Height * 0.01f;

                string desc = IAPHelper.GetProductDescription(this.Product);
                CCSprite card = null;

                // For a consumable with a known pack, the description is filled with the perk
                // count and formatted value. Without a pack, the description stays raw and card
                // remains null.
                if (IAPHelper.IsProductConsumable(this.Product.ProductId))
                {
                    IAPPerksPack pack = IAPHelper.GetPerkByProduct(this.Product.ProductId);

                    if (pack != null)
                    {
                        desc = UIHelper.FormatString(desc, pack.PerksCount, pack.PerksValue.ToString("#,##0"));

                        float cardw = this.ContentSize.Width * 0.9f;
                        // The card height is the smaller of 15% of the width and 16% of the
                        // height.
                        float cardh = Math.Min(this.ContentSize.Width * 0.15f, this.ContentSize.Height * 0.16f);

                        float space = this.ContentSize.Width * 0.02f;
                        float space2 = this.ContentSize.Width * 0.05f;

                        x = this.ContentSize.Width * 0.1f;

                        card = new CCSprite(IAPHelper.GetProductCardImage(pack));
                        card.Scale = cardh / card.ContentSize.Height;
                        card.AnchorPoint = new CCPoint(0f, 1f);
                        card.Position = new CCPoint(x, y);
                        this.contentsPanel.AddChild(card);

                        // The holder icon is placed at the same position as the card, so it is
                        // drawn over it.
                        var goldIcon = new CCSprite("controls/icon-holder");
                        goldIcon.Scale = cardh / goldIcon.ContentSize.Height;
                        goldIcon.AnchorPoint = new CCPoint(0f, 1f);
                        goldIcon.Position = new CCPoint(x, y);
                        this.contentsPanel.AddChild(goldIcon);

                        float w1 = cardw * 0.15f;
                        float h1 = cardh * 0.5f;
                        x += cardh + space;
                        var lblCount = new CCLabelBMFontFit("X " + pack.PerksCount, "fonts/std-main-font-export.fnt", w1, h1);
                        lblCount.AnchorPoint = new CCPoint(0f, 0.5f);
                        lblCount.Position = new CCPoint(x, y - cardh / 2);
                        this.contentsPanel.AddChild(lblCount);

                        x += w1 + space2;
                        var goldIcon2 = new CCSprite("controls/icon-gold");
                        goldIcon2.Scale = cardh / goldIcon2.ContentSize.Height;
                        goldIcon2.AnchorPoint = new CCPoint(0f, 1f);
                        goldIcon2.Position = new CCPoint(x, y);
                        this.contentsPanel.AddChild(goldIcon2);

                        x += cardh + space;
                        // The value label gets whatever width remains in the row. Example: a
                        // 400x500 panel gives cardw 360, cardh 60, space 8, space2 20, w1 54, so
                        // the remaining width is 360 - (120 + 16 + 20 + 54) = 150.
                        w1 = cardw - (cardh * 2 + space * 2 + space2 + w1);
                        var lblValue = new CCLabelBMFontFit(pack.GetTotalValue().ToString("#,##0"), "fonts/std-main-font-export.fnt", w1, h1);
                        lblValue.AnchorPoint = new CCPoint(0f, 0.5f);
                        lblValue.Position = new CCPoint(x, y - cardh / 2);
                        this.contentsPanel.AddChild(lblValue);
                    }
                }
                else
                {
                    x = this.ContentSize.Width / 2;
                    float w1 = this.ContentSize.Width * 0.85f;
                    float h1 = this.ContentSize.Height * 0.3f;

                    card = new CCSprite(UIHelper.CI(IAPHelper.GetProductImageFile(this.Product)));
                    // The image is added only when the sprite has a non-zero width, which also
                    // keeps the Scale division away from zero.
                    if (card.ContentSize.Width > 0)
                    {
                        card.Scale = Math.Min(w1 / card.ContentSize.Width, h1 / card.ContentSize.Height);
                        card.AnchorPoint = new CCPoint(0.5f, 1f);
                        card.Position = new CCPoint(x, y);
                        this.contentsPanel.AddChild(card);
                    }
                }

                // Lowers y by the card's pixel height. When no pack was found, card is null and y
                // only gets the fixed 3% gap.
                if (card != null)
                {
                    y -= card.ContentSizeInPixels.Height;
                }

                y -= this.ContentSize.Height * 0.03f;

                float w2 = this.ContentSize.Width * 0.05f;
                float w3 = this.ContentSize.Width - w2 * 2f;
                x = this.ContentSize.Width / 2;

                // A 37-character sample (4 'A', 28 'a', 5 spaces) measured in the spaced font. It
                // is used only to measure: swapScale makes the sample span w3. Example: width 400
                // gives w2 20 and w3 360; a sample 720 wide gives swapScale 0.5.
                string strExemple = new string('A', 4) + new string('a', 28)+ new string(' ', 5);

                var lbl = new CCLabelBMFont(
                    strExemple,
                    "fonts/std-spaced-font-export.fnt");

                float swapScale = w3 / lbl.ContentSize.Width;

                var lbl2 = new CCLabelBMFont(UIHelper.FormatStringForUI(desc), "fonts/std-spaced-font-export.fnt", w3, CCTextAlignment.Center);

                lbl2.AnchorPoint = new CCPoint(0.5f, 1f);
                lbl2.Scale = swapScale;
                lbl2.Position = new CCPoint(x, y);
                this.contentsPanel.AddChild(lbl2);

                // The buy button is 70% wide and 16% tall, with its bottom edge at 4% of the
                // height.
                w = this.ContentSize.Width * 0.7f;
                h = this.ContentSize.Height * 0.16f;
                x = this.ContentSize.Width / 2;
                y = this.ContentSize.Height * 0.04f + h / 2;

                CDControlButton btnBuy = UIHelper.CreateFixedSizeButton("controls/button-std", w, h, x, y, XRes.iapPurchase);
                btnBuy.OnButtonTap += this.buttonPurchase_OnButtonTap;
                this.contentsPanel.AddChild(btnBuy);

                // Starts fully transparent, then fades to opaque over 0.6 s.
                this.contentsPanel.Opacity = 0;
                var fade = new CCFadeIn(0.6f);
                contentsPanel.RunAction(fade);
            }
        }

        /// <summary>
        /// Taps are ignored when there are no subscribers or no product.
        /// </summary>
        private void buttonPurchase_OnButtonTap(object sender)
        {
            if (this.PurchaseTapped != null && this.Product != null)
            {
                this.PurchaseTapped(this.Product);
            }
        }
    }
}
