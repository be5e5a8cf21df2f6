/*
 * Scrolling list of store products drawn on a stretched panel background; the panel is the data
 * source and delegate of its own CCTableView. SetProducts stores the list and reloads the table.
 * The table then calls NumberOfCellsInTableView and TableCellAtIndex, which builds one
 * IAPListPanelItemPanel per row it asks for. Taps come back through TableCellTouched, which maps
 * the cell's Tag to a product and raises ProductTapped.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class IAPListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        public delegate void ItemTappedDelegate(ProductListingBase item);

        /// <summary>
        /// Raised with the tapped product, and also by SetProducts with the first product.
        /// </summary>
        public event ItemTappedDelegate ProductTapped;

        #region Variables
        CCTableView listPanel = null;
        CCSize listItemSize;
        List<ProductListingBase> products = null;
        #endregion

        #region Interface
        public IAPListPanel(float width, float height, float x, float y)
        {
            //Set size
            this.ContentSize = new CCSize(width, height);
            this.Position = new CCPoint(x, y);
            this.AnchorPoint = new CCPoint(0, 0);

            //Create panel
            CreateContents();
        }
        #endregion

        #region Public Helpers
        public void SetProducts(List<ProductListingBase> products)
        {
            this.products = products;
            listPanel.ReloadData();
            // Raises ProductTapped for the first product so a listener has a selection as soon as
            // products arrive. Nothing fires for a null or empty list.
            if (ProductTapped != null && products != null && products.Count > 0)
                ProductTapped(products[0]);
        }
        #endregion

        #region Private Helpers
        private void CreateContents()
        {
            //Define panel size and position
            float panelX = 0;
            float panelY = this.ContentSize.Height;
            float panelWidth = this.ContentSize.Width;
            float panelHeight = this.ContentSize.Height;

            //Create the panel
            CCSprite panel = new CCSprite("controls/pnl-large");
            panel.ScaleX = panelWidth / panel.ContentSize.Width;
            panel.ScaleY = panelHeight / panel.ContentSize.Height;
            // Anchored top-left at the node's full height, so the sprite covers the node from its
            // origin upward.
            panel.AnchorPoint = new CCPoint(0.0f, 1.0f);
            panel.Position = new CCPoint(panelX, panelY);
            AddChild(panel);

            //Define list size and position
            float listX = this.ContentSize.Width * 0.05f;
            // The table is inset by 5% of the width on each side and 3% of the height top and
            // bottom. For a 400x300 panel: the list is at (20, 9), 360 wide and 282 high, with
            // rows 84.6 high, so about 3.3 rows show at once.
            float listY = this.ContentSize.Height * 0.03f;
            float listW = this.ContentSize.Width - listX * 2;
            float listH = this.ContentSize.Height - listY * 2;

            float listItemHeight = listH * 0.3f;
            listItemSize = new CCSize(listW, listItemHeight);

            // Create the list and layout its cells
            listPanel = new CCTableView(this, new CCSize(listW, listH));
            listPanel.Direction = CCScrollViewDirection.Vertical;
            listPanel.Delegate = this;
            // Fills from the top, so index 0 is the first row shown.
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
            listPanel.ClippingToBounds = true;
            listPanel.Position = new CCPoint(listX, listY);
            // Z order 4 draws the table above the background panel sprite.
            AddChild(listPanel, 4);
        }
        #endregion

        #region Delegates
        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            // Return cell size
            return listItemSize;
        }
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // Get cell
            CCTableViewCell cell = table.DequeueCell();

            // Get item
            ProductListingBase item = products[idx];

            // Create cell
            if (cell == null)
            {
                cell = new CCTableViewCell();
            }
            else
            {
                // A recycled cell still holds its old item panel, so its children are removed
                // before the new one is added.
                cell.RemoveAllChildrenWithCleanup(true);
            }

            // Create cell item UI
            IAPListPanelItemPanel itemUI = new IAPListPanelItemPanel(item, listItemSize);
            itemUI.Position = new CCPoint(listItemSize.Width / 2, listItemSize.Height / 2);
            cell.AddChild(itemUI);
            // Tag stores the product index for TableCellTouched; it is rewritten each time a cell
            // is reused.
            cell.Tag = idx;

            // Return cell
            return cell;
        }
        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
            int idx = cell.Tag;
            if (ProductTapped != null && products != null)
                ProductTapped(products[idx]);
        }
        public int NumberOfCellsInTableView(CCTableView table)
        {
            // Zero rows before SetProducts is called or after a null list, so TableCellAtIndex is
            // not asked for an item.
            if (products != null)
                return products.Count;
            else return 0;
        }
        /// <summary>
        /// These callbacks are required by the table and scroll view interfaces and do nothing
        /// here.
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
        public void ScrollViewDidScroll(CCScrollView view)
        {
        }
        public void ScrollViewDidZoom(CCScrollView view)
        {
        }
        #endregion
    }
}
