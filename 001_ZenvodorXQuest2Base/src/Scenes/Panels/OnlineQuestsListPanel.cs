/*
 * Wraps a vertical CCTableView of quest rows between top and bottom frame sprites and acts as the
 * table's data source and delegate itself. The table calls TableCellSizeForIndex,
 * NumberOfCellsInTableView and TableCellAtIndex to build rows from the items list, and each cell
 * stores its row index in Tag. A touch reads that Tag, raises QuestTapped with the matching quest
 * and, in LoadGameQuests mode, moves the star to the touched row. selectedIndex lets cells that
 * are rebuilt later keep the star on the right row.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class OnlineQuestsListPanel : CCNode, 
		ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		#region Locals

		public enum QuestListModes
		{
			DownloadedQuests,
			LoadGameQuests,
		}

		public delegate void ItemTappedDelegate(DownloadedQuest item);

		public event ItemTappedDelegate QuestTapped;

		CCTableView listPanel;
		CCSize listItemSize;
		
		List<DownloadedQuest> items;
		QuestListModes listMode;
		/// <summary>
		/// Index of the starred row; it starts at 0, so the first row is marked when cells are
		/// first built in LoadGameQuests mode.
		/// </summary>
		int selectedIndex = 0;
		#endregion
		
		public OnlineQuestsListPanel(QuestListModes listMode, 
		                             List<DownloadedQuest> items, 
		                             float width, float height, 
		                             float x, float y)
		{
			this.listMode = listMode;
			this.items = items;
			
			ContentSize = new CCSize(width, height);
			Position = new CCPoint(x, y);
			// A bottom-left anchor makes (x, y) the panel's lower-left corner, which matches
			// CreateContents building the layout up from y 0.
			AnchorPoint = new CCPoint(0, 0);
			
			CreateContents();
		}
		
		
		public void SetQuests(List<DownloadedQuest> items)
		{
			this.items = items;
			
			// ReloadData rebuilds the cells from the new list through TableCellAtIndex;
			// selectedIndex is not reset, so the same index stays starred.
			listPanel.ReloadData();
			
			//restore manual scroll
			listPanel.TouchEnabled = false;
			listPanel.TouchEnabled = true;			
		}
		
		#region Helpers
		
		void CreateContents()
		{
			#region Top panel			
			float x = 0, y = ContentSize.Height;
			float width = ContentSize.Width;

			//background
			CCSprite topBg = new CCSprite(UIHelper.CI("controls/items-list-top-nobuttons"));
			topBg.Scale = width / topBg.ContentSize.Width;
			topBg.AnchorPoint = new CCPoint(0, 1);
			topBg.Position = new CCPoint(x, y);
			// The z orders put the frames (6) and the title (7) above the list (4) and its
			// background (2), so scrolled rows pass beneath the frames.
			AddChild(topBg, 6);
			
			// The title's limits and position are fractions of the scaled top sprite, so the
			// heading scales with the panel width.
			float maxW = topBg.ContentSizeInPixels.Width * 0.13f;
			float maxH = topBg.ContentSizeInPixels.Height * 0.25f;
			
			x = topBg.Position.X + topBg.ContentSizeInPixels.Width * 0.5f;
			y = topBg.Position.Y - topBg.ContentSizeInPixels.Height * 0.65f;

			var lbTitle = new CCLabelBMFontFit(XRes.onlineQuests, 
				                               "fonts/std-main-font-export.fnt", 
				                               maxW, maxH);
			lbTitle.AnchorPoint = new CCPoint(0.5f, 0.5f);
			lbTitle.Position = new CCPoint(x, y);
			lbTitle.Color = new CCColor3B(247, 184, 14);
			AddChild(lbTitle, 7);
			#endregion
			
			#region Bottom panel
			//bottom panel
			y = 0;
			x = 0;

			CCSprite botomBg = new CCSprite(UIHelper.CI("controls/items-list-bottom"));				
			botomBg.Scale = width / botomBg.ContentSize.Width;
			botomBg.AnchorPoint = new CCPoint(0, 0);
			botomBg.Position = new CCPoint(x, y);
			AddChild(botomBg, 6);
			#endregion
			
			#region Mid panel
			y = topBg.Position.Y - topBg.ContentSizeInPixels.Height;
			x = 0;
			// The middle height is whatever remains between the bottom of the top frame and the
			// top of the bottom frame.
			float height = y - (botomBg.Position.Y + botomBg.ContentSizeInPixels.Height);

			//background
			CCSprite midBg = new CCSprite(UIHelper.CI("controls/items-list-mid"));
			midBg.ScaleX = width / midBg.ContentSize.Width;
			midBg.ScaleY = height / midBg.ContentSize.Height;
			midBg.AnchorPoint = new CCPoint(0, 1);
			midBg.Position = new CCPoint(x, y);
			AddChild(midBg, 2);
			
			float padding = midBg.ContentSizeInPixels.Width * 0.07f;
			float listY = botomBg.Position.Y + botomBg.ContentSizeInPixels.Height;
			float listW = midBg.ContentSizeInPixels.Width - padding * 2;
			float listH = midBg.ContentSizeInPixels.Height;

			// Row height is a fraction of the list height: 0.36 shows about 2.8 rows for
			// downloaded quests, and 0.24 shows about 4.2 of the shorter load-game rows.
			float panelH = listH * 0.36f;
			if (listMode == OnlineQuestsListPanel.QuestListModes.LoadGameQuests)
			{
				panelH = listH * 0.24f;
			}
			
			listItemSize = new CCSize(listW, panelH);
			// The table is given this panel as its data source; the Delegate line below sends
			// touches to TableCellTouched.
			listPanel = new CCTableView(this, new CCSize(listW, listH));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			listPanel.ClippingToBounds = true;
			// The list is inset by padding on the left, and listW already subtracts padding on
			// both sides.
			listPanel.Position = new CCPoint(padding, listY);
			AddChild(listPanel, 4);
			
			#endregion


		}
		
		#endregion

		#region CCTableView overrides
		public CCSize TableCellSizeForIndex(CCTableView table, int idx) 
		{
			return listItemSize;
		}
		
		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx) 
		{
			// Reuses an offscreen cell when one is available; its old row panel is removed with
			// cleanup before the new one is added.
			CCTableViewCell cell = table.DequeueCell();
			
			DownloadedQuest item = items[idx];
			
			if (cell == null)
			{
				cell = new CCTableViewCell();
			}
			else
			{
				cell.RemoveAllChildrenWithCleanup(true);
			}

			var itemPanel = new OnlineQuestsItemPanel(listMode, item, listItemSize);
			// The row panel is centred on its own origin, so it is placed at the middle of the
			// cell.
			itemPanel.Position = new CCPoint(listItemSize.Width / 2, 
			                                 listItemSize.Height / 2);
			if (listMode == QuestListModes.LoadGameQuests)
			{
				if (idx == this.selectedIndex)
				{
					itemPanel.SetSelected(true);
				}
			}
			cell.AddChild(itemPanel);
			
			// Tag carries the row index to TableCellTouched, because reused cells move between
			// indexes.
			cell.Tag = idx;
			
			return cell;
		}
		
		public void SelectFirstQuest()
		{
			// Goes through the touch path, so selecting the first quest also raises QuestTapped.
			TableCellTouched(listPanel, listPanel.CellAtIndex(0));
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{			
			// The selection is recorded before the event, so handlers and any cells rebuilt
			// afterwards see the new index.
			selectedIndex = cell.Tag;
			
            if (QuestTapped != null)
            {
				QuestTapped(items[selectedIndex]);
            }
			
			try
			{
				if (listMode == OnlineQuestsListPanel.QuestListModes.LoadGameQuests)
				{
					// Clears the star on every cell the table returns, skipping null or empty
					// ones, and then sets it on the touched cell.
					int cellsCount = this.NumberOfCellsInTableView(listPanel);
					for (int i = 0; i < cellsCount; i++)
					{
						CCTableViewCell cl = listPanel.CellAtIndex(i);
						if (cl != null && cl.Children.Count > 0)
						{
							((OnlineQuestsItemPanel)cl.Children[0]).SetSelected(false);
						}						
					}
					((OnlineQuestsItemPanel)cell.Children[0]).SetSelected(true);
				}

			}
			catch(Exception e)
			{
				// Errors while updating stars are logged, not rethrown; by then QuestTapped has
				// already been raised.
				CCLog.Log("Error: " + e.ToString());
			}
		}

		public int NumberOfCellsInTableView(CCTableView table)
		{
			// A null list shows as an empty table.
			if (items != null)
			{
				return items.Count;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// These interface members are required but have no behaviour here.
		/// </summary>
		public void TableCellHighlight(CCTableView table, CCTableViewCell cell) {}
		public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell) {}
		public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell) {}
		public void ScrollViewDidScroll(CCScrollView view) {}
		public void ScrollViewDidZoom(CCScrollView view) {}		
		#endregion
	}
}
