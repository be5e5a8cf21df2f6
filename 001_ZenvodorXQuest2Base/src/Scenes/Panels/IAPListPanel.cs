/*
 * Presents store products as a vertically scrolling table framed by header, middle and footer
 * sprites. The node is the table's data source and delegate: it reports one cell per product and
 * gives every cell the same size. It fills each cell, new or reused, with a fresh
 * IAPListPanelItemPanel. SetProducts swaps the list, reloads the table and raises ProductTapped
 * for the first product. Touching a cell raises ProductTapped for that cell's product, found
 * through the index stored in the cell's Tag.
 */
using System;
using System.Collections.Generic;

using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;

using Zenvodor.Common.Services.Store;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Microsoft.Xna.Framework;




namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class IAPListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		// Event delegate type
		public delegate void ItemTappedDelegate(ProductListingBase item);
		// And event
		public event ItemTappedDelegate ProductTapped;

		private CCTableView listPanel;
		private CCSize listItemSize;

		List<ProductListingBase> products;

		public IAPListPanel(float width, float height, float x, float y)
			: base()
		{
			ContentSize = new CCSize(width, height);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0f, 0f);
			CreateContents();
		}

		/// <summary>
		/// Stores the list by reference. Raising ProductTapped for the first item gives listeners
		/// an initial selection before any touch.
		/// </summary>
		public void SetProducts(List<ProductListingBase> products)
		{
			this.products = products;
			listPanel.ReloadData();
			if (ProductTapped != null && products != null && products.Count > 0)
			{
				ProductTapped(products[0]);
			}
		}

		private void CreateContents()
		{
			// Create header
			float x = 0f;
			float y = ContentSize.Height;
			float w = ContentSize.Width;
			CCSprite topPanel = new CCSprite(UIHelper.CI("controls/items-list-top-nobuttons"));
			topPanel.Scale = w / topPanel.ContentSize.Width;
			topPanel.AnchorPoint = new CCPoint(0f, 1f);
			topPanel.Position = new CCPoint(x, y);
			// Header and footer draw at z-order 6, above the list at 4 and the middle sprite at 2.
			// Rows scrolling past the edges are therefore covered by the frame.
			AddChild(topPanel, 6);

            // The title box is 13% by 25% of the header's drawn size. It is centered at mid-width,
            // 65% of the header's height down from its top.
            float tw = topPanel.ContentSizeInPixels.Width * 0.13f;
            float th = topPanel.ContentSizeInPixels.Height * 0.25f;
			x = topPanel.Position.X + topPanel.ContentSizeInPixels.Width * 0.5f;
			y = topPanel.Position.Y - topPanel.ContentSizeInPixels.Height * 0.65f;
			CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(XRes.iapListTitle, "fonts/std-main-font-export.fnt", tw, th);
			lblTitle.AnchorPoint = new CCPoint(0.5f, 0.5f);
			lblTitle.Position = new CCPoint(x, y);
            lblTitle.Color = new CCColor3B(247, 184, 14);
			AddChild(lblTitle, 7);

			// Create footer
			y = 0f;
			x = 0f;
			CCSprite botPanel = new CCSprite(UIHelper.CI("controls/items-list-bottom"));
			botPanel.Scale = w / botPanel.ContentSize.Width;
			botPanel.AnchorPoint = new CCPoint(0f, 0f);
			botPanel.Position = new CCPoint(x, y);
			AddChild(botPanel, 6);

			// Mid
			y = topPanel.Position.Y - topPanel.ContentSizeInPixels.Height;
			x = 0f;
			// The middle height is the gap between the header's bottom edge and the footer's top
			// edge, and the middle sprite is stretched to fill exactly that gap.
			float h = y - (botPanel.Position.Y + botPanel.ContentSizeInPixels.Height);
			CCSprite midPanel = new CCSprite(UIHelper.CI("controls/items-list-mid"));
			midPanel.ScaleX = w / midPanel.ContentSize.Width;
			midPanel.ScaleY = h / midPanel.ContentSize.Height;
			midPanel.AnchorPoint = new CCPoint(0f, 1f);
			midPanel.Position = new CCPoint(x, y);
			AddChild(midPanel, 2);

			// List
			float listLeft = midPanel.ContentSizeInPixels.Width * 0.07f;
			float listBottom = botPanel.Position.Y + botPanel.ContentSizeInPixels.Height;
			float listWidth = midPanel.ContentSizeInPixels.Width - listLeft * 2;
			// List height is the full height of the mid panel graphic
			float listHeight = midPanel.ContentSizeInPixels.Height;
			// Each row is 30% of the list height, so about three and a third rows are visible at
			// once.
			float listItemHeight = listHeight * 0.3f;
			listItemSize = new CCSize(listWidth, listItemHeight);
			listPanel = new CCTableView(this, new CCSize(listWidth, listHeight));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			listPanel.ClippingToBounds = true;
			listPanel.Position = new CCPoint(listLeft, listBottom);
			AddChild(listPanel, 4);
		}


		#region ICCTableViewDataSource Members

		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
		{
			return listItemSize;
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			// DequeueCell may return a recycled cell. Its old item panel is removed before the new
			// one is added, so a row never shows two products.
			CCTableViewCell retVal = table.DequeueCell();
			ProductListingBase item = products[idx];

			if (retVal == null)
			{
				retVal = new CCTableViewCell();
			}
			else
			{
				retVal.RemoveAllChildrenWithCleanup(true);
			}

			IAPListPanelItemPanel itemPanel = new IAPListPanelItemPanel(item, listItemSize);
			// Placed at the cell's center because the item panel lays out its children around its
			// own origin.
			itemPanel.Position = new CCPoint(listItemSize.Width/2f, listItemSize.Height/2f);
			retVal.AddChild(itemPanel);

			// The Tag holds the product index that TableCellTouched reads back, and it is set
			// again each time a cell is reused.
			retVal.Tag = idx;

			return retVal;
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{
			int idx = cell.Tag;
			if (ProductTapped != null && products != null)
			{
				ProductTapped(products[idx]);
			}
		}

		/// <summary>
		/// Returns zero until a list is set, so the table stays empty instead of indexing a null
		/// list.
		/// </summary>
		public int NumberOfCellsInTableView(CCTableView table)
		{
			if (products != null)
			{
				return products.Count;
			}
			return 0;
		}

		#endregion

		#region ICCTableViewDelegate Members

		/// <summary>
		/// The remaining delegate members are required by the interfaces and have empty bodies.
		/// </summary>
		public void TableCellHighlight(CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell)
		{
		}

		#endregion

		#region ICCScrollViewDelegate Members

		public void ScrollViewDidScroll(CCScrollView view)
		{
		}

		public void ScrollViewDidZoom(CCScrollView view)
		{
		}

		#endregion
	}
}
