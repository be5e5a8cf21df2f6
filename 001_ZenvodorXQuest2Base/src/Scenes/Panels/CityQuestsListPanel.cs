/*
 * Shows a scrollable list of quests inside a frame made of top, middle and bottom sprites with a
 * title. A vertical CCTableView is fed by this node, which acts as both its data source and its
 * delegate. Each cell holds a CityQuestsItemPanel for items[idx] and stores idx in its Tag. A
 * touch reads that Tag back and raises QuestTapped with the matching quest.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuest2Base.Common;
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class CityQuestsListPanel :
		CCNode, ICCTableViewDataSource, ICCTableViewDelegate
	{
		public delegate void ItemTappedDelegate(QuestSystemQuest item);
		/// <summary>
		/// Raised with the touched quest; nothing happens if no handler is attached.
		/// </summary>
		public event ItemTappedDelegate QuestTapped;

		private CCTableView listPanel;
		private CCSize listItemSize;

		private List<QuestSystemQuest> items;

		/// <summary>
		/// items may be null, in which case the table shows no cells.
		/// </summary>
		public CityQuestsListPanel(List<QuestSystemQuest> items, float width, float height, float x, float y)
		{
			this.items = items;

			ContentSize = new CCSize(width, height);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0, 0);

			CreateContents();
		}

		private void CreateContents()
		{
			float containerX = 0f;
			float containerY = ContentSize.Height;

			// TOP
			float containerWidth = ContentSize.Width;
			CCSprite top = new CCSprite(UIHelper.CI("controls/items-list-top-nobuttons"));
			top.Scale = containerWidth / top.ContentSize.Width;
			top.AnchorPoint = new CCPoint(0f, 1f);
			top.Position = new CCPoint(containerX, containerY);
			AddChild(top, 6);

			// The title's box and position are derived from the top sprite: 13% by 25% of its
			// size, horizontally centred, and 65% of its height down from its top.
			float textWidth = top.ContentSizeInPixels.Width * 0.13f;
			float textHeight = top.ContentSizeInPixels.Height * 0.25f;
			containerX = top.Position.X + top.ContentSizeInPixels.Width * 0.5f;
			containerY = top.Position.Y - top.ContentSizeInPixels.Height * 0.65f;

			CCLabelBMFontFit title = new CCLabelBMFontFit(XRes.cityQuests, "fonts/std-main-font-export.fnt", textWidth, textHeight);
			title.AnchorPoint = new CCPoint(0.5f, 0.5f);
			title.Position = new CCPoint(containerX, containerY);
			title.Color = new CCColor3B(247, 184, 14);
			AddChild(title, 7);

			// BOTTOM
			CCSprite bottom = new CCSprite(UIHelper.CI("controls/items-list-bottom"));
			bottom.Scale = containerWidth / bottom.ContentSize.Width;
			bottom.AnchorPoint = new CCPoint(0f, 0f);
			bottom.Position = new CCPoint(0, 0);
			AddChild(bottom, 6);

			// MIDDLE
			float containerHeight;

			// The middle sprite is stretched to fill exactly the gap between the bottom of the top
			// sprite and the top of the bottom sprite.
			containerY = top.Position.Y - top.ContentSizeInPixels.Height;
			containerX = 0f;
			containerHeight = containerY - (bottom.Position.Y + bottom.ContentSizeInPixels.Height);

			CCSprite middle = new CCSprite(UIHelper.CI("controls/items-list-mid"));
			middle.ScaleX = containerWidth / middle.ContentSize.Width;
			middle.ScaleY = containerHeight / middle.ContentSize.Height;
			middle.AnchorPoint = new CCPoint(0f, 1f);
			middle.Position = new CCPoint(containerX, containerY);
			AddChild(middle, 2);

			// List panel
			containerWidth = middle.ContentSizeInPixels.Width * 0.07f;
			containerY = bottom.Position.Y + bottom.ContentSizeInPixels.Height;
			float listWidth = middle.ContentSizeInPixels.Width - containerWidth * 2f;

			float listHeight = middle.ContentSizeInPixels.Height;
			// Rows are 30% of the list height, or 23% on 4:3 displays. For example, a 300-high
			// list gives rows of 90 or 69, about 3.3 or 4.3 visible rows.
			float itemHeight = listHeight * 0.3f;
			if(XQContext.IsDisplay43)
				itemHeight = listHeight * 0.23f;

			listItemSize = new CCSize(listWidth, itemHeight);

			this.listPanel = new CCTableView( this, new CCSize(listWidth, listHeight));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			// Top-down fill puts index 0 at the top of the list.
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			listPanel.ClippingToBounds = true;
			listPanel.Position = new CCPoint(containerWidth, containerY);
			AddChild(listPanel, 4);
		}

		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
		{
			return listItemSize;
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			idx.ToString();

			// A reused cell is emptied before the new item panel is added, so old content never
			// stays behind. The index goes into Tag so that TableCellTouched can map the cell back
			// to its quest.
			CCTableViewCell cell = table.DequeueCell();
			QuestSystemQuest item = items[idx];

			if (cell == null)
			{
				cell = new CCTableViewCell();
			}
			else
			{
				cell.RemoveAllChildrenWithCleanup(true);
			}

			CityQuestsItemPanel infoPanel = new CityQuestsItemPanel(item,listItemSize);

			infoPanel.Position = new CCPoint(listItemSize.Width / 2f, listItemSize.Height / 2f);
			cell.AddChild(infoPanel);

			cell.Tag = idx;

			return cell;
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{
			// Tag was set to the item index in TableCellAtIndex.
			int idx = (int)cell.Tag;

			if(QuestTapped != null)
				QuestTapped(items[idx]);
		}

		public int NumberOfCellsInTableView(CCTableView table)
		{
			if (items != null)
				return items.Count;
			else
				return 0;
		}

		/// <summary>
		/// The remaining handlers are empty members required by the table and scroll view
		/// interfaces.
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
