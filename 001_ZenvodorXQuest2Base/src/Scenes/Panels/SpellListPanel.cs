/*
 * Shows spells as a grid inside a framed, vertically scrolling table, with one table row per
 * itemsPerRow slots (5 for the inventory, 7 for either market mode). LoadItems copies the given
 * spells and pads the copy with null slots, first to whole rows and then to at least four rows.
 * CreateContents lays out the frame sprites and the table, and the table pulls its rows from this
 * class through the data source methods. Every row is rebuilt from items and selectedIndex, so a
 * tap only has to update selectedIndex, refresh the rows now shown and raise ItemTapped with the
 * spell and its flat index.
 */
using System;
using System.Collections.Generic;
using Cocos2D;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	/// <summary>
	/// List of spells (inventory or market), the spell twin of EquipmentListPanel
	/// </summary>
	public class SpellListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		public enum ItemsListTypes { Inventory, MarketPurchase, MarketSell }
        private const int ITEMS_PER_ROW_INVENTORY = 5;
        private const int ITEMS_PER_ROW_MARKET = 7;

		public delegate void ItemTappedDelegate(GameCardSpell item, int idx);
		public event ItemTappedDelegate ItemTapped;

		private ItemsListTypes listType;
		private CCTableView listPanel;
		private CCSize listItemSize;
		private CCSize listSingleItemSize;
		private float listItemMarginX;
		/// <summary>
		/// Flat index into items of the highlighted slot, not a row number; -1 means no slot is
		/// selected.
		/// </summary>
		private int selectedIndex;
		/// <summary>
		/// Padded copy of the spells. Null entries are empty slots that come after the copied ones.
		/// </summary>
		private List<GameCardSpell> items;
        private int itemsPerRow;

        public SpellListPanel(ItemsListTypes lt, List<GameCardSpell> origItems, float width, float height, float x, float y)
		{
			this.listType = lt;
            // Must be set before LoadItems, which divides by it.
            this.itemsPerRow = (listType == ItemsListTypes.Inventory ? ITEMS_PER_ROW_INVENTORY : ITEMS_PER_ROW_MARKET);
			this.ContentSize = new CCSize(width, height);
			this.Position = new CCPoint(x, y);
			this.selectedIndex = -1;
			// Items are loaded before CreateContents because the table built there asks this class
			// for its row count.
			LoadItems(origItems);
			CreateContents();
		}

        public void ReloadItemsList(List<GameCardSpell> origItems)
        {
            LoadItems(origItems);
            // ReloadData rebuilds the rows from the new list. UnselectAll then clears an index
            // that would point at a different entry in the new list.
            listPanel.ReloadData();
            UnselectAll();
        }

        private void LoadItems(List<GameCardSpell> origItems)
        {
            items = new List<GameCardSpell>();
            if (origItems != null)
            {
                items.AddRange(origItems);
            }
            
            //End with full row
            int rest;
            // Pads the list to a whole row. For a market list of 10 spells, 10 % 7 = 3, so 4 nulls
            // are added, giving 14.
            if (items.Count % itemsPerRow != 0)
            {
                rest = itemsPerRow - items.Count % itemsPerRow;
                for (int i = 0; i < rest; i++)
                {
                    items.Add(null);
                }
            }

            //Always show minimum number of rows
            int minDisplay = itemsPerRow;
            // Both branches ask for four rows, so the list always has at least 4 * itemsPerRow
            // slots: the 14 above grow to 28. An inventory of 23 spells pads to 25 and needs
            // nothing more, since 25 already exceeds 20.
            if (listType == ItemsListTypes.Inventory)
            {
                minDisplay = itemsPerRow * 4;
            }
            else
            {
                minDisplay = itemsPerRow * 4;
            }
            rest = minDisplay - items.Count;
            if (rest > 0)
            {
                for (int i = 0; i < rest; i++)
                {
                    items.Add(null);
                }
            }
        }
		
		/// <summary>
		/// Stacks three frame sprites scaled to the panel width: the top strip is anchored at the
		/// top edge, the bottom strip at y 0, and the middle is stretched vertically to fill the
		/// gap between them. The table sits over the middle, inset by 7% of its width on each side.
		/// </summary>
		private void CreateContents()
		{
			float x = 0f;
			float y = ContentSize.Height;
			float w = ContentSize.Width;

			CCSprite topArea = new CCSprite(UIHelper.CI("controls/items-list-top-nobuttons"));
			topArea.Scale = w / topArea.ContentSize.Width;
			topArea.AnchorPoint = new CCPoint(0, 1);
			topArea.Position = new CCPoint(x, y);
			base.AddChild(topArea, 6);

			float titleTextW = topArea.ContentSizeInPixels.Width * 0.13f;
			float titleTextH = topArea.ContentSizeInPixels.Height * 0.25f;
			x = topArea.Position.X + topArea.ContentSizeInPixels.Width * 0.5f;
			y = topArea.Position.Y - topArea.ContentSizeInPixels.Height * 0.65f;
			// Stays a single space if listType matches none of the three cases below.
			string titleText = " ";
			if (listType == ItemsListTypes.Inventory)
			{
				titleText = XRes.spellsTitleInventory;
			}
			else if (listType == ItemsListTypes.MarketPurchase)
			{
				titleText = XRes.spellsTitleMarket;
			}
			else if (listType == ItemsListTypes.MarketSell)
			{
				titleText = XRes.spellsTitleSell;
			}
			CCLabelBMFontFit tableNameTxt = new CCLabelBMFontFit(titleText, "fonts/std-main-font-export.fnt", titleTextW, titleTextH);
			tableNameTxt.AnchorPoint = new CCPoint(0.5f, 0.5f);
			tableNameTxt.Position = new CCPoint(x, y);
			tableNameTxt.Color = new CCColor3B(247, 184, 14);
			base.AddChild(tableNameTxt, 7);

			y = 0f;
			x = 0f;
			CCSprite bottomArea = new CCSprite(UIHelper.CI("controls/items-list-bottom"));
			bottomArea.Scale = w / bottomArea.ContentSize.Width;
			bottomArea.AnchorPoint = new CCPoint(0, 0f);
			bottomArea.Position = new CCPoint(x, y);
			base.AddChild(bottomArea, 6);

			y = topArea.Position.Y - topArea.ContentSizeInPixels.Height;
			x = 0f;
			float middleW = y - (bottomArea.Position.Y + bottomArea.ContentSizeInPixels.Height);
			CCSprite middleArea = new CCSprite(UIHelper.CI("controls/items-list-mid"));
			middleArea.ScaleX = w / middleArea.ContentSize.Width;
			middleArea.ScaleY = middleW / middleArea.ContentSize.Height;
			middleArea.AnchorPoint = new CCPoint(0, 1);
			middleArea.Position = new CCPoint(x, y);
			// These z orders draw the table (4) over the middle background (2) but under the top
			// and bottom strips (6) and the title (7).
			base.AddChild(middleArea, 2);

			float listMarginX = middleArea.ContentSizeInPixels.Width * 0.07f;
			float listY = bottomArea.Position.Y + bottomArea.ContentSizeInPixels.Height;
			float listW = middleArea.ContentSizeInPixels.Width - listMarginX * 2f;
			float listH = middleArea.ContentSizeInPixels.Height;

			listItemMarginX = listW * 0.007f;
            // Slots are square and fill listW with gaps between them. For listW 700 and 7 per row,
            // the margin is 4.9, a slot is (700 - 29.4) / 7 = 95.8, and a row is 95.8 + 4.9 =
            // 100.7 high.
            float listItemWH = (listW - listItemMarginX * (itemsPerRow - 1)) / itemsPerRow;

			listSingleItemSize = new CCSize(listItemWH, listItemWH);
			listItemSize = new CCSize(listW, listSingleItemSize.Height + listItemMarginX);

			// If one row is taller than the gap between the strips, the table grows downward by
			// the difference, the middle sprite is stretched to match and the bottom strip moves
			// down, so at least one full row is visible.
			float heightDifference = listItemSize.Height - listH;
			if (heightDifference > 0)
			{
				listH += heightDifference;
				listY -= heightDifference;
				middleArea.ScaleY = (middleArea.ContentSizeInPixels.Height + heightDifference) / middleArea.ContentSize.Height;
				bottomArea.Position = new CCPoint(bottomArea.Position.X, bottomArea.Position.Y - heightDifference);
			}

			listPanel = new CCTableView(this, new CCSize(listW, listH));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
			listPanel.ClippingToBounds = true;
			listPanel.Position = new CCPoint(listMarginX, listY);
			listPanel.TouchPriority = -1;
			base.AddChild(listPanel, 4);
		}

		/// <summary>
		/// Every row has the same size: the full list width and one slot plus a margin in height.
		/// </summary>
		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return listItemSize;
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			// Cells are reused. A reused cell keeps its item panel as its first child; the old
			// slots are removed and the panel is refilled for the new row index.
			CCTableViewCell cell = table.DequeueCell();

			if (cell == null)
			{
				cell = new CCTableViewCell();
				CCNode itemPanel = new CCNode();
				// The panel sits at half the row height, so slots placed at itemY 0 are centered
				// vertically in the row.
				itemPanel.Position = new CCPoint(0f, listItemSize.Height / 2f);
				itemPanel.AnchorPoint = new CCPoint(0f, 0.5f);
				CreateRowItems(itemPanel, idx);
				cell.AddChild(itemPanel);
			}
			else
			{
				CCNode itemPanel = cell.Children[0];
				itemPanel.RemoveAllChildrenWithCleanup(true);
				CreateRowItems(itemPanel, idx);
			}
			return cell;
		}

		private void CreateRowItems(CCNode itemPanel, int idx)
		{
			try
			{
				float itemX = listSingleItemSize.Width / 2f;
				float itemY = 0f;
				// Row idx covers the next itemsPerRow entries; with 7 per row, row 2 holds indices
				// 14 to 20. Math.Min keeps the last row inside the list.
				int minIdx = idx * itemsPerRow;
				int maxIdx = Math.Min(minIdx + itemsPerRow, items.Count);
				for (int i = minIdx; i < maxIdx; i++)
				{					
					bool tooExpensive = false;
					if (listType == ItemsListTypes.MarketPurchase && items[i] != null)
					{
						// Only real spells in the purchase market are checked against the player's
						// gold.
						tooExpensive = XQContext.Slot.PlayerGold < items[i].GoldCost;
					}
					// Each slot is built with its flat index i and starts as selected when i
					// equals selectedIndex, so rows rebuilt while scrolling keep the highlight.
					EquipmentListPaneltem item = new EquipmentListPaneltem(items[i], listSingleItemSize, i, (i == selectedIndex), tooExpensive);
					item.Position = new CCPoint(itemX, itemY);
					item.ItemTapped += this.item_ItemTapped;
					itemPanel.AddChild(item);
					itemX += listSingleItemSize.Width + listItemMarginX;
				}
			}
			catch (Exception exc)
			{
				XQHelper.HandleCommonError(exc, this);
			}
		}

		/// <summary>
		/// idx is a flat index into items. Selection is updated before the event is raised, so a
		/// handler sees the new highlight already applied. The entry passed is whatever items holds
		/// at that index.
		/// </summary>
		private void item_ItemTapped(int idx)
		{
			try
			{
				selectedIndex = idx;
				UpdateSelectedIndex();
				if (ItemTapped != null)
				{
					ItemTapped(items[selectedIndex], selectedIndex);
				}
			}
			catch (Exception exc)
			{
				XQHelper.HandleCommonError(exc, this);
			}
		}


		public void UnselectAll()
		{
			selectedIndex = -1;
			UpdateSelectedIndex();
		}

		/// <summary>
		/// Goes through the normal tap path, so ItemTapped fires. It returns false when the first
		/// slot is empty padding, which is the case for an empty source list.
		/// </summary>
		public bool SelectFirstSpell()
		{
			if (items.Count > 0 && items[0] != null)
			{
				item_ItemTapped(0);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rows without a live cell are skipped. Any row built later reads selectedIndex in
		/// CreateRowItems, so it still shows the right state.
		/// </summary>
		private void UpdateSelectedIndex()
		{
			int count = NumberOfCellsInTableView(listPanel);
			for (int i = 0; i < count; i++)
			{
				CCTableViewCell cell = listPanel.CellAtIndex(i);
				if (cell != null)
				{
					if (cell.Children.Count > 0)
					{
						CCNode itemPanel = cell.Children[0];
						foreach (EquipmentListPaneltem item in itemPanel.Children)
						{
							item.IsSelected = (item.ItemIndex == selectedIndex);
						}
					}
				}
			}		
		}

		/// <summary>
		/// Rounds up: 28 slots at 7 per row give 4 rows, and a partial row would add one more. The
		/// count is 0 before items exists or when it is empty.
		/// </summary>
		public int NumberOfCellsInTableView(CCTableView table)
        {
			if (items != null && items.Count > 0)
            {
                int num = items.Count / itemsPerRow;
                if (items.Count % itemsPerRow != 0)
                {
                    num++;
                }
                return num;
            }
            return 0;
		}

		/// <summary>
		/// These table and scroll callbacks are required by the interfaces and do nothing; taps
		/// reach the panel through each slot's ItemTapped instead.
		/// </summary>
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
	}
}
