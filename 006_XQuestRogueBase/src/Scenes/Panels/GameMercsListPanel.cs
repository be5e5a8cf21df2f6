/*
 * A vertically scrolling list of merc icons that acts as the data source and delegate of its own
 * CCTableView. LoadItemsList stores the list, reloads the table and clears the selection.
 * TableCellAtIndex builds or recycles a cell and puts one GameMercsListPaneltem in it, and each
 * item's tap goes to item_ItemTapped. That handler records selectedIndex, updates the highlight on
 * the cells currently in use and raises MercTapped with the same index as in the supplied list.
 * Entries the player cannot afford, where gold is below GoldPerKill, are drawn grayed.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class GameMercsListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        public delegate void MercTappedDelegate(int idx);
        /// <summary>
        /// Raised with an index into the list last passed to LoadItemsList.
        /// </summary>
        public event MercTappedDelegate MercTapped;

        public Hero Hero;

        private List<Enemy> items;

        private CCTableView listPanel;

        private CCSize listItemSize;

        private float listItemMarginX;
        private float listItemMarginY;

        public GameMercsListPanel(Hero hero, float width, float height, float x, float y)
        {
            this.Hero = hero;

            ContentSize = new CCSize(width, height);
            Position = new CCPoint(x, y);

            // -1 means nothing is selected; it is set before the table is built.
            selectedIndex = -1;

            CreateContents();
        }

        public void LoadItemsList(List<Enemy> origItems)
        {
            items = origItems;
            listPanel.ReloadData();
            // Clearing after ReloadData removes any highlight from the new cells.
            UnselectAll();
        }

        public void RefreshList()
        {
            UIHelper.RefreshList(listPanel);
        }

        private void CreateContents()
        {
            float width = this.ContentSize.Width;
            float height = this.ContentSize.Height;

            var bgPanel = new CCSprite("controls/pnl-large");
            bgPanel.ScaleX = width / bgPanel.ContentSize.Width;
            bgPanel.ScaleY = height / bgPanel.ContentSize.Height;

            bgPanel.AnchorPoint = new CCPoint(0f, 0f);
            bgPanel.Position = new CCPoint(0f, 0f);
            this.AddChild(bgPanel);

            //List panel
            var listPanelMarginX = width * 0.1f;
            var listPanelMarginY = height * 0.01f;

            listItemMarginY = height * 0.04f;
            listItemMarginX = width * 0.07f;

            var listPosX = listPanelMarginX;
            var listPosY = listPanelMarginY;
            var listPanelWidth = width - (listPanelMarginX * 2f);
            var listPanelHeight = height - (listPanelMarginY * 2f);

            // Three rows plus their margins take a little less than the whole height, so part of a
            // fourth row shows. For example, with a height of 300, listPanelHeight is 294 and the
            // margin is 12, giving rows of 83.2, cells of 95.2, three cells totalling 285.6 and
            // about 8 px of the next.
            var listItemHeight = (listPanelHeight - listItemMarginY * 3f) / 3.1f;
            var listItemWidth = listPanelWidth - listItemMarginX * 2f;

            // Items are square, sized by the smaller of the available width and row height.
            var squareSize = Math.Min(listItemWidth, listItemHeight);

            listItemSize = new CCSize(squareSize, squareSize);

            listPanel = new CCTableView(this,
                        new CCSize(listPanelWidth, listPanelHeight));
            listPanel.Direction = CCScrollViewDirection.CCScrollViewDirectionVertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.CCTableViewFillTopDown;
            listPanel.ClippingToBounds = true;
            listPanel.Position = new CCPoint(listPosX, listPosY);
            // Set to -200, a lower value than the item buttons' -150.
            listPanel.TouchPriority = -200;
            this.AddChild(listPanel);
        }

        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            // The cell height includes listItemMarginY, which spaces the rows apart.
            return new CCSize(listItemSize.Width, listItemSize.Height + listItemMarginY);
        }

        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            var strValue = idx.ToString();
            // Returns a recycled cell, or null when none is free.
            var cell = table.DequeueCell();

            if (cell == null)
            {
                cell = new CCTableViewCell();
                var itemPanel = new CCNode();
                // Centers the item half an item height up in the cell, so the margin sits above
                // it.
                itemPanel.Position = new CCPoint(0f, listItemSize.Height / 2f);
                itemPanel.AnchorPoint = new CCPoint(0f, 0.5f);

                CreateRowItem(itemPanel, idx);

                cell.AddChild(itemPanel);
            }
            else
            {
                
                // A recycled cell keeps its item panel as its first child. The old item is removed
                // and rebuilt for this idx, so the grayed and selected states reflect the current
                // gold and selection.
                var itemPanel = cell.Children[0];
                itemPanel.RemoveAllChildrenWithCleanup(true);
                CreateRowItem(itemPanel, idx);
            } 
            return cell;
        }

        private void CreateRowItem(CCNode itemPanel, int idx)
        {
            try
            {
                var grayed = false;
                if ((XQContext.Slot.LevelStatus.PlayerGold < items[idx].GoldPerKill))
                {
                    grayed = true;
                }

                var item = new GameMercsListPaneltem(Hero, items[idx],
                    listItemSize, idx, idx == selectedIndex, grayed);
                // The item's center sits one margin plus half an item width from the left edge.
                item.Position = new CCPoint(listItemMarginX + listItemSize.Width / 2f, 0f);
                item.ItemTapped += item_ItemTapped;

                itemPanel.AddChild(item);
            }
            catch (Exception e)
            {
                // On error the row is left empty and the error is reported.
                XQHelper.HandleCommonError(e, this);
            }
        }

        private int selectedIndex;

        private void item_ItemTapped(int idx)
        {
            try
            {
                this.selectedIndex = idx;
                UpdateSelectedIndex();

                if (MercTapped != null)
                {
                    MercTapped(this.selectedIndex);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        public void UnselectAll()
        {
            this.selectedIndex = -1;
            UpdateSelectedIndex();
        }

        /// <summary>
        /// Goes through the same path as a real tap, so MercTapped fires; returns false for an
        /// empty list.
        /// </summary>
        public bool SelectFirstItem()
        {
            if (items.Count > 0 && items[0] != null)
            {
                item_ItemTapped(0);

                return true;
            }

            return false;
        }

        private void UpdateSelectedIndex()
        {
            // CellAtIndex returns null for rows not currently in use, and those are skipped; such
            // rows get the right state when CreateRowItem rebuilds them, through idx ==
            // selectedIndex.
            var count = this.NumberOfCellsInTableView(this.listPanel);
            for (int i = 0; i < count; i++)
            {
                var cell = listPanel.CellAtIndex(i);
                if (cell != null && cell.Children.Count > 0)
                {
                    var panel = cell.Children[0];

                    // The cast relies on the item panel holding only GameMercsListPaneltem
                    // children.
                    foreach (GameMercsListPaneltem item in panel.Children)
                    {
                        item.IsSelected = item.ItemIndex == this.selectedIndex;
                    }
                }
            }
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            // Before the first LoadItemsList, items is null and the table has no rows.
            if (items != null && items.Count > 0)
            {
                return items.Count;
            }
            return 0;
        }

        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
        }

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
        #region ITouchable

        /// <summary>
        /// Converts the touch into the parent's space, because BoundingBox is expressed there.
        /// </summary>
        public virtual bool IsTouchInside(CCTouch touch)
        {
            var touchPoint = touch.Location;
            touchPoint = this.Parent.ConvertToNodeSpace(touchPoint);
            return this.BoundingBox.ContainsPoint(touchPoint);
        }

        #endregion
    }
}
