/*
 * Shows a scrolling list of save slots framed by top, middle and bottom artwork, and raises
 * SaveSlotTapped with the slot the player taps. It serves as both data source and delegate of its
 * CCTableView. The table asks it for the row count and for each cell, and each cell is built from
 * an OnlineSavesItemPanel and tagged with its index so a touch maps back to its slot. SetSlots
 * swaps in a new list and reloads the table.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Scenes.OnlineLoadGame;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLoadGame
{
    public class OnlineSavesListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        public delegate void ItemTappedDelegate(SaveSlotInfo item);

        public event ItemTappedDelegate SaveSlotTapped;

        private CCTableView listPanel;
        private CCSize listItemSize;
        /// <summary>
        /// May be null, in which case NumberOfCellsInTableView reports zero rows.
        /// </summary>
        private List<SaveSlotInfo> items;

        public OnlineSavesListPanel(List<SaveSlotInfo> items, float width, float height, float x, float y)
        {
            this.items = items;
            ContentSize = new CCSize(width, height);
            Position = new CCPoint(x, y);
            AnchorPoint = new CCPoint(0, 0);

            CreateContents();
        }

        public void SetSlots(List<SaveSlotInfo> items)
        {
            this.items = items;
            // Reloading rebuilds the cells from the new list; TouchEnabled is then switched off
            // and on again so the table registers for touches anew.
            listPanel.ReloadData();
            listPanel.TouchEnabled = false;
            listPanel.TouchEnabled = true;
        }

        private void CreateContents()
        {
            float xx, yy, wSize, hSize;

            // top label

            xx = 0;
            yy = ContentSize.Height;
            float listItemWidth = ContentSize.Width;

            CCSprite top = new CCSprite(UIHelper.CI("controls/items-list-top-nobuttons"));
            top.Scale = listItemWidth / top.ContentSize.Width;
            top.AnchorPoint = new CCPoint(0f, 1f);
            top.Position = new CCPoint(xx, yy);
            AddChild(top, 6);

            wSize = top.ContentSizeInPixels.Width * 0.13f;
            hSize = top.ContentSizeInPixels.Height * 0.25f;

            // The caption is centred horizontally on the top strip, 65% of the way down it, and
            // fitted into 13% by 25% of the strip's size.
            xx = top.Position.X + top.ContentSizeInPixels.Width * 0.5f;
            yy = top.Position.Y - top.ContentSizeInPixels.Height * 0.65f;

            var fl = new global::Zenvodor.Common.Cocos2d.Controls.CCLabelBMFontFit(XRes.onlineSaves, "fonts/std-main-font-export.fnt", wSize, hSize);
            fl.AnchorPoint = new CCPoint(0.5f, 0.5f);
            fl.Position = new CCPoint(xx, yy);
            fl.Color = new CCColor3B(247, 184, 14);
            AddChild(fl, 7);

            // bottom label

            yy = 0;
            xx = 0;
            CCSprite bottom = new CCSprite(UIHelper.CI("controls/items-list-bottom"));
            bottom.Scale = listItemWidth / bottom.ContentSize.Width;
            bottom.AnchorPoint = new CCPoint(0, 0);
            bottom.Position = new CCPoint(xx, yy);
            AddChild(bottom, 6);

            yy = top.Position.Y - top.ContentSizeInPixels.Height;
            xx = 0;

            // The middle strip is stretched to fill exactly the gap between the bottom of the top
            // strip and the top of the bottom strip.
            float newHeight = yy - (bottom.Position.Y + bottom.ContentSizeInPixels.Height);

            // center
            CCSprite mid = new CCSprite(UIHelper.CI("controls/items-list-mid"));
            mid.ScaleX = listItemWidth / mid.ContentSize.Width;
            mid.ScaleY = newHeight / mid.ContentSize.Height;
            mid.AnchorPoint = new CCPoint(0, 1f);
            mid.Position = new CCPoint(xx, yy);
            AddChild(mid, 2);

            float space = mid.ContentSizeInPixels.Width * 0.07f;
            float posYY = bottom.Position.Y + bottom.ContentSizeInPixels.Height;

            // The table viewport is inset by 7% of the strip width on each side and starts at the
            // top of the bottom strip. Each row is 24% of the viewport height, so about four rows
            // show at once.
            CCRect r = new CCRect(space, posYY, mid.ContentSizeInPixels.Width - space * 2, mid.ContentSizeInPixels.Height);

            float lWidth = r.Size.Width;
            float lHeight = r.Size.Height;
            float itemHeight = lHeight * 0.24f;
            listItemSize = new CCSize(lWidth, itemHeight);
            listPanel = new CCTableView(this, new CCSize(lWidth, lHeight));
            listPanel.Direction = CCScrollViewDirection.Vertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
            listPanel.ClippingToBounds = true;

            listPanel.Position = new CCPoint(r.Origin.X, r.Origin.Y);
            // By z-order, the mid strip (2) lies under the table (4), and the top and bottom
            // strips (6) and the caption (7) draw over it.
            AddChild(listPanel, 4);
        }

        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return listItemSize;
        }

        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // A recycled cell has its old row panel removed before the new one is added, so each
            // cell holds a single panel.
            CCTableViewCell cell = table.DequeueCell();

            var element = items[idx];

            if (cell == null)
            {
                cell = new CCTableViewCell();
            }
            else
            {
                cell.RemoveAllChildrenWithCleanup(true);
            }

            var lip = new OnlineSavesItemPanel(this, element, idx, listItemSize);
            // The panel is centred in the cell because it lays out its content around its own
            // origin.
            lip.Position = new CCPoint(listItemSize.Width * 0.5f, listItemSize.Height * 0.5f);

            listPanel.TouchPriority = -1;

            cell.AddChild(lip);
            // The tag is the only link from a cell back to items, and TableCellTouched reads it.
            cell.Tag = idx;

            return cell;
        }

        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
            // idx comes from the tag set in TableCellAtIndex; the event fires only when someone
            // has subscribed.
            int idx = cell.Tag;

            if (SaveSlotTapped != null)
                SaveSlotTapped(items[idx]);
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (items != null)
                return items.Count;

            return 0;
        }

        /// <summary>
        /// The interfaces require these members, but this list needs no behaviour from them.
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
    }
}
