/*
 * Shows one store product in a scroll-styled panel: a title, an image, a wrapped description and a
 * purchase button. All sizes are fractions of the panel size. The background and an empty contents
 * node are built once in the constructor. SetProduct replaces the contents node's children and
 * fades them in. Tapping the button raises PurchaseTapped with the current product and leaves the
 * purchase itself to the subscriber.
 */
using System;
using System.Linq;

using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;

using Zenvodor.Common.Services.Store;

using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Res.Strings;
using Microsoft.Xna.Framework;


namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class IAPItemDetailsPanel : CCNodeRGBA
	{
		// Event delegate type
		public delegate void PurchaseTappedDelegate(ProductListingBase product);
		// And event
		public event PurchaseTappedDelegate PurchaseTapped;

		public ProductListingBase Product;

		private CCNodeRGBA contentsPanel;

		public IAPItemDetailsPanel(float width, float height, float x, float y)
			: base()
		{
			ContentSize = new CCSize(width, height);
			// The top-left anchor makes the x and y given to the constructor place the panel's
			// upper-left corner.
			AnchorPoint = new CCPoint(0f, 1f);
			Position = new CCPoint(x, y);
			CascadeOpacityEnabled = true;

			CreatePanels();
		}

		/// <summary>
		/// Can be called repeatedly, and each call discards the previous contents. A null product
		/// leaves only the background visible.
		/// </summary>
		public void SetProduct(ProductListingBase product)
		{
			Product = product;
			CreateContents();
		}


		private void CreatePanels()
		{
			CCSprite backPanel = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
			backPanel.ScaleX = ContentSize.Width / backPanel.ContentSize.Width;
			backPanel.ScaleY = ContentSize.Height / backPanel.ContentSize.Height;
			backPanel.AnchorPoint = new CCPoint(0f, 0f);
			AddChild(backPanel);

			contentsPanel = new CCNodeRGBA();
			contentsPanel.ContentSize = ContentSize;
			contentsPanel.AnchorPoint = new CCPoint(0f, 0f);
			contentsPanel.CascadeOpacityEnabled = true;
			AddChild(contentsPanel);
		}

		private void CreateContents()
		{
			// Clears the previous product's nodes so that repeated SetProduct calls do not stack
			// labels and buttons.
			contentsPanel.RemoveAllChildrenWithCleanup(true);

			if (Product != null)
			{
				float pad = ContentSize.Width * 0.14f;
				float x = ContentSize.Width / 2f;
				float y = ContentSize.Height * 0.9f;
				float w = ContentSize.Width - pad * 2;
				float h = ContentSize.Height * 0.05f;
				CCLabelBMFont lbl = new CCLabelBMFont(IAPHelper.GetProductName(Product), "fonts/std-main-font-export.fnt");
				lbl.AnchorPoint = new CCPoint(0.5f, 1f);
				// Fits the label inside both the width box and the height box by taking the
				// smaller ratio, which keeps its aspect. For example, a 400x50 label in a 300x40
				// box is scaled by min(0.75, 0.8) = 0.75.
				lbl.Scale = (float)Math.Min((double)w / (double)lbl.ContentSize.Width, (double)h / (double)lbl.ContentSize.Height);
				lbl.Position = new CCPoint(x, y);
				lbl.Color = new CCColor3B(0, 0, 90);
				contentsPanel.AddChild(lbl);

				y -= h + ContentSize.Height * 0.01f;


				y -= ContentSize.Height * 0.01f;
				CCSprite itemImage = null;
				// Consumable products show a gold icon with the formatted gold amount beside it;
				// other products show their own image, centered.
				if (IAPHelper.IsProductConsumable(Product.ProductId))
				{
					x = ContentSize.Width * 0.15f;
					w = ContentSize.Width * 0.7f;
					h = ContentSize.Height * 0.2f;
					itemImage = new CCSprite(UIHelper.CI("controls/icon-gold"));
					itemImage.Scale = h / itemImage.ContentSize.Height;
					itemImage.AnchorPoint = new CCPoint(0f, 1f);
					itemImage.Position = new CCPoint(x, y);
					contentsPanel.AddChild(itemImage);
					x += itemImage.ContentSizeInPixels.Width + ContentSize.Width * 0.02f;

					w = w - h;
					float fh = h * 0.42f;
					CCLabelBMFontFit lblAmount = new CCLabelBMFontFit(IAPHelper.GetGoldAmountByProduct(Product.ProductId).ToString("#,##0"), "fonts/std-main-font-export.fnt", w, fh);
					lblAmount.AnchorPoint = new CCPoint(0, 0.5f);
					lblAmount.Position = new CCPoint(x, y - h / 2f);
					lblAmount.Color = new CCColor3B(0, 0, 0);
					contentsPanel.AddChild(lblAmount);

				}
				else
				{
					x = ContentSize.Width / 2f;
					w = ContentSize.Width * 0.85f;
					h = ContentSize.Height * 0.26f;
					itemImage = new CCSprite(UIHelper.CI(IAPHelper.GetProductImageFile(Product)));
					if (itemImage.ContentSize.Width > 0)
					{
						itemImage.Scale = (float)Math.Min((double)w / (double)itemImage.ContentSize.Width, (double)h / (double)itemImage.ContentSize.Height);
						itemImage.AnchorPoint = new CCPoint(0.5f, 1f);
						itemImage.Position = new CCPoint(x, y);
						contentsPanel.AddChild(itemImage);
					}
				}

				y -= itemImage.ContentSizeInPixels.Height;
				y -= ContentSize.Height * 0.01f;


				float padp = ContentSize.Width * 0.14f;
				float wp = ContentSize.Width - padp * 2;
				float xp = ContentSize.Width / 2f;
				// Measures a fixed sample of 26 characters to get a scale at which that many
				// characters fill wp. The description is wrapped at wp and reuses that scale.
				string temps = new string('A', 4) + new string('a', 18) + new string(' ', 4);
				CCLabelBMFont lblTemp = new CCLabelBMFont(temps, "fonts/std-spaced-font-export.fnt");
				float fscalep = wp / lblTemp.ContentSize.Width;
				CCLabelBMFont lblDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(IAPHelper.GetProductDescription(Product)), "fonts/std-spaced-font-export.fnt", wp, CCTextAlignment.Center);
				lblDesc.AnchorPoint = new CCPoint(0.5f, 1f);
				lblDesc.Scale = fscalep;
				lblDesc.Position = new CCPoint(xp, y);
				lblDesc.Color = new CCColor3B(0, 0, 0);
				contentsPanel.AddChild(lblDesc);


				float bw = ContentSize.Width * 0.7f;
				float bh = ContentSize.Height * 0.16f;
				x = ContentSize.Width / 2f;
				// The button is placed from the bottom of the panel, not after the description, so
				// its position does not depend on how long the description is.
				y = ContentSize.Height * 0.1f + bh / 2f;
				CDControlButton buttonPurchase = UIHelper.CreateFixedSizeButton("controls/button-std", bw, bh, x, y, XRes.iapPurchase);
				buttonPurchase.OnButtonTap += buttonPurchase_OnButtonTap;
				contentsPanel.AddChild(buttonPurchase);


				// Starts transparent and fades in over 0.6 seconds. CascadeOpacityEnabled on the
				// contents node passes the opacity on to its children.
				contentsPanel.Opacity = 0;
				CCFadeIn fadeIn = new CCFadeIn(0.6f);
				contentsPanel.RunAction(fadeIn);
			}

		}

		void buttonPurchase_OnButtonTap(object sender)
		{
			// Ignores the tap when nobody is subscribed or no product is set.
			if (PurchaseTapped != null && Product != null)
			{
				PurchaseTapped(Product);
			}
		}

	}
}
