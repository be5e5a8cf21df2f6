/*
 * Draws one product row: a stretched background, an optional product icon, the product name and
 * its price. Everything is laid out around the node's origin, which the list places at the centre
 * of the cell. The icon file, name and price for the given product all come from IAPHelper.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class IAPListPanelItemPanel : CCNode
    {
        #region Constructor, destructor
        public IAPListPanelItemPanel(ProductListingBase product, CCSize itemSize) 
        {
            CreateContents(product, itemSize);
        }
        #endregion

        #region Private Helpers
        private void CreateContents(ProductListingBase product, CCSize itemSize)
        {
            try
            {
                ContentSize = itemSize;

                //Create UI components
                CCSprite iconBg = new CCSprite(UIHelper.CI("controls/list-item-bg"));
                iconBg.ScaleX = this.ContentSize.Width / iconBg.ContentSize.Width;
                iconBg.ScaleY = this.ContentSize.Height / iconBg.ContentSize.Height;
                AddChild(iconBg);

                // The icon side is the smaller of 20% of the row width and 70% of its height. An
                // icon with zero width is not added.
                var iconSize = Math.Min(this.ContentSize.Width * 0.2f, this.ContentSize.Height * 0.7f);
                var icon = new CCSprite(UIHelper.CI(IAPHelper.GetProductIconFile(product)));
                if (icon.ContentSize.Width > 0)
                {
                    icon.Scale = iconSize / icon.ContentSize.Width;
                    icon.AnchorPoint = new CCPoint(0, 0.5f);
                    // Positions are relative to the row centre: the icon starts 47% of the width
                    // to the left, and the price ends 47% to the right.
                    icon.Position = new CCPoint(-this.ContentSize.Width * 0.47f, 0);
                    AddChild(icon);
                }

                var name = IAPHelper.GetProductName(product);
                // The name starts after the icon, using the icon's position and unscaled pixel
                // width plus a 2% gap. It is fitted to 48% of the row width by 24% of its height.
                var posX = icon.Position.X + icon.ContentSizeInPixels.Width + ContentSize.Width * 0.02f;
                var maxW = ContentSize.Width * 0.48f;
                var maxH = ContentSize.Height * 0.24f;
                var lblName = new CCLabelBMFontFit(name, "fonts/std-main-font-export.fnt", maxW, maxH);
                lblName.AnchorPoint = new CCPoint(0, 0.5f);
                lblName.Position = new CCPoint(posX, 0);
                AddChild(lblName);

                var price = IAPHelper.GetProductPrice(product);
                posX = ContentSize.Width * 0.47f;
                maxW = ContentSize.Width * 0.2f;
                maxH = ContentSize.Height * 0.28f;
                var lblPrice = new CCLabelBMFontFit(price, "fonts/std-main-font-export.fnt", maxW, maxH);
                // Right-anchored, so prices of different lengths line up at the right edge.
                lblPrice.AnchorPoint = new CCPoint(1, 0.5f);
                lblPrice.Position = new CCPoint(posX, 0);
                lblPrice.Color = new CCColor3B(255, 220, 60);
                AddChild(lblPrice);
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the row keeps whatever children were added before it.
                CCLog.Log("Error creating product item: " + ex);
            }
        }
        #endregion
    }
}
