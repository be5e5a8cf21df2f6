/*
 * Builds the achievements list: a framed panel made of a top piece with the title, a bottom piece
 * and a middle piece stretched between them, with a vertically scrolling table view on the middle
 * piece. The panel acts as the table's data source and delegate. It reports one cell per item and
 * a fixed cell size, and builds each cell from an AchievementsListItemPanel, while the touch,
 * highlight, recycle and scroll callbacks do nothing.
 */
using System;
using System.Collections.Generic;

using Cocos2D;

using Zenvodor.XQuest2Base.Common;

using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.Common.Cocos2d.Controls;
using XRes = Zenvodor.XQuest2Base.Res.Strings.XRes;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    public class AchievementsListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate
    {
        private CCTableView listPanel;

        /// <summary>
        /// Computed in CreateContents and returned for every index, so all rows share one size.
        /// </summary>
        private CCSize listItemSize;

        private List<AchievementListItem> items;

        public AchievementsListPanel(List<AchievementListItem> items, float width, float height, float x, float y)
        {
            this.items = items;
            this.ContentSize = new CCSize(width, height);
            this.Position = new CCPoint(x, y);
            this.AnchorPoint = new CCPoint(0, 0);

            this.CreateContents();
        }

        private void CreateContents()
        {
            //===================================================
            //                       INSIGNES
            //===================================================
            float insX = 0;
            float insY = this.ContentSize.Height;
            float insW = this.ContentSize.Width;

            CCSprite insTop = new CCSprite(UIHelper.CI(@"controls/items-list-top-nobuttons"));
            // Top and bottom pieces are scaled uniformly to the panel width; the top is anchored
            // at the top-left corner and the bottom at the bottom-left.
            insTop.Scale = insW / insTop.ContentSize.Width;
            insTop.AnchorPoint = new CCPoint(0, 1);
            insTop.Position = new CCPoint(insX, insY);
            this.AddChild(insTop, 6);

            float itemSize = insTop.ContentSizeInPixels.Width * 0.13f;
            float fHeight = insTop.ContentSizeInPixels.Height * 0.25f;
            // The title is centred horizontally on the top piece, 65% of its height down from its
            // top edge.
            insX = insTop.Position.X + (insTop.ContentSizeInPixels.Width * 0.5f);
            insY = insTop.Position.Y - (insTop.ContentSizeInPixels.Height * 0.65f);


            CCLabelBMFontFit labelTitle = new CCLabelBMFontFit(XRes.achievementsTitle,
                @"fonts/std-main-font-export.fnt",
                itemSize, fHeight);
            labelTitle.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelTitle.Position = new CCPoint(insX, insY);
            labelTitle.Color = new CCColor3B(247, 184, 14);
            this.AddChild(labelTitle, 7);

            insY = 0;
            insX = 0;

            CCSprite insBottom = new CCSprite(UIHelper.CI(@"controls/items-list-bottom"));
            insBottom.Scale = insW / insBottom.ContentSize.Width;
            insBottom.AnchorPoint = new CCPoint(0, 0);
            insBottom.Position = new CCPoint(insX, insY);
            this.AddChild(insBottom, 6);

            insY = insTop.Position.Y - insTop.ContentSizeInPixels.Height;
            insX = 0;
            // The middle piece fills the vertical gap between the top piece's lower edge and the
            // bottom piece's upper edge.
            float insH = insY - (insBottom.Position.Y + insBottom.ContentSizeInPixels.Height);

            CCSprite insMid = new CCSprite(UIHelper.CI(@"controls/items-list-mid"));
            insMid.ScaleX = insW / insMid.ContentSize.Width;
            insMid.ScaleY = insH / insMid.ContentSize.Height;
            insMid.AnchorPoint = new CCPoint(0, 1);
            insMid.Position = new CCPoint(insX, insY);
            this.AddChild(insMid, 2);

            //===================================================
            //                       LIST
            //===================================================

            float listX = insMid.ContentSizeInPixels.Width * 0.07f;
            // The table starts just above the bottom piece, is inset by 7% of the middle width on
            // each side, and matches the middle piece's height.
            float listY = insBottom.Position.Y + insBottom.ContentSizeInPixels.Height;
            float listW = insMid.ContentSizeInPixels.Width - (listX * 2);
            float listH = insMid.ContentSizeInPixels.Height;

            // Rows take 26% of the list height, or 22% when IsDisplay43 is set; a 400-high list
            // gives 104 or 88.
            float itemH = listH * 0.26f;

            if (XQContext.IsDisplay43)
            {
                itemH = listH * 0.22f;
            }

            this.listItemSize = new CCSize(
                listW, 
                itemH);

            // The panel is passed here as the data source and below as the delegate; TopDown fills
            // from the top, and clipping hides rows outside the list area.
            listPanel = new CCTableView(this, new CCSize(listW, listH));
            listPanel.Direction = CCScrollViewDirection.CCScrollViewDirectionVertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
            listPanel.ClippingToBounds = true;
            listPanel.Position = new CCPoint(listX, listY);
            // At z-order 4 the table draws over the middle piece (2) and under the top and bottom
            // pieces (6) and the title (7).
            this.AddChild(listPanel, 4);
        }


        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return this.listItemSize;
        }

        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // A dequeued cell is reused after its old children are removed, otherwise a new one is
            // made; either way a fresh item panel is added at the cell centre, since the item
            // panel lays out its content around its origin.
            CCTableViewCell cell = table.DequeueCell();

            var itemListItem = items[idx];
            if (cell == null)
            {
                cell = new CCTableViewCell();
            }
            else
            {
                cell.RemoveAllChildrenWithCleanup(true);
            }

            AchievementsListItemPanel itemPanel = new AchievementsListItemPanel(itemListItem, this.listItemSize);
            itemPanel.Position = new CCPoint(this.listItemSize.Width / 2, this.listItemSize.Height / 2);
            cell.AddChild(itemPanel);

            // Tag holds the index of the item the cell currently shows.
            cell.Tag = idx;
            return cell;
        }

        
        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
            
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            // A null list yields an empty table.
            if (items != null)
            {
                return items.Count;
            }

            return 0;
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
    }
}
