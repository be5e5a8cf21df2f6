/*
 * Builds one row of the product list: a stretched background, a product icon on the left, the name
 * next to it and the price aligned right. Children are placed around the node's origin, from -47%
 * to +47% of the row width. An exception while building is logged, and the row then keeps only the
 * parts added before it.
 */
using System;
using System.Linq;

using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;

using Zenvodor.Common.Services.Store;

using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class IAPListPanelItemPanel : CCNode
	{
		public IAPListPanelItemPanel(ProductListingBase product, CCSize itemSize)
			: base()
		{
			CreateContents(product, itemSize);
		}

		private void CreateContents(ProductListingBase product, CCSize itemSize)
		{
			try
			{
				ContentSize = itemSize;
				CCSprite backPanel = new CCSprite(UIHelper.CI("controls/quest-info-bg"));
				backPanel.ScaleX = ContentSize.Width / backPanel.ContentSize.Width;
				backPanel.ScaleY = ContentSize.Height / backPanel.ContentSize.Height;
				AddChild(backPanel);

				// The icon's side is the smaller of 20% of the width and 85% of the height. For
				// example, a 500x100 row gives min(100, 85) = 85.
				float sizeIcon = Math.Min(ContentSize.Width * 0.2f, ContentSize.Height * 0.85f);
				CCSprite bookIcon = new CCSprite(UIHelper.CI(IAPHelper.GetProductIconFile(product)));
				if (bookIcon.ContentSize.Width > 0)
				{
					bookIcon.Scale = sizeIcon / bookIcon.ContentSize.Width;
					bookIcon.AnchorPoint = new CCPoint(0f, 0.5f);
					bookIcon.Position = new CCPoint(-ContentSize.Width * 0.47f, 0f);
					AddChild(bookIcon);
				}

				string title = IAPHelper.GetProductName(product);
				// The name starts 1.5% of the row width past the icon's right edge.
				float x = bookIcon.Position.X + bookIcon.ContentSizeInPixels.Width + ContentSize.Width * 0.015f;
				float w = ContentSize.Width * 0.52f;
				float h = ContentSize.Height * 0.24f;
				CCLabelBMFontFit lblName = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", w, h);
				lblName.AnchorPoint = new CCPoint(0f, 0.5f);
				lblName.Position = new CCPoint(x, 0f);
				lblName.Color = new CCColor3B(0, 0, 80);
				AddChild(lblName);

				string price = IAPHelper.GetProductPrice(product);
				x = ContentSize.Width * 0.47f;
				w = ContentSize.Width * 0.2f;
				h = ContentSize.Height * 0.28f;
				CCLabelBMFontFit lblPrice = new CCLabelBMFontFit(price, "fonts/std-main-font-export.fnt", w, h);
				// The right anchor keeps the price's right edge at +47% of the width, whatever the
				// length of the price text.
				lblPrice.AnchorPoint = new CCPoint(1f, 0.5f);
				lblPrice.Position = new CCPoint(x, 0f);
				lblPrice.Color = new CCColor3B(255, 210, 60);
				AddChild(lblPrice);
			}
			catch (Exception exc)
			{
				CCLog.Log("Error creating product item: " + exc);
			}

		}


	}
}
