/*
 * Shows the heroes as a vertical, clipped table of square icons and raises HeroTapped when a cell
 * is touched. The list comes from the slot, sorted, or from the current quest, depending on the
 * mode. selectedIndex marks the highlighted hero; touches on enabled heroes move it, and cells
 * built later read it, so the highlight survives scrolling and reloads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Microsoft.Xna.Framework;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.HeroesHub;


namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class HeroesListPanel: CCLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		#region DELEGATES

		public delegate void HeroTappedDelegate(Hero item, int idx);

		#endregion
		
		#region EVENTS

		public event HeroTappedDelegate HeroTapped;
		
		#endregion EVENTS

		#region DATA MEMBERS

		HeroesHubLayer.HeroesHubLayerModes panelMode;
		CCTableViewCustom listPanel;
		CCSize listItemSize;
		int selectedIndex;
		float paddingBottom;
		float paddingTop;

		public List<Hero> Heroes;
		#endregion

		#region CONSTRUCTORS
		
		public HeroesListPanel(HeroesHubLayer.HeroesHubLayerModes panelType, float width, float height, float x, float y, bool selectFirstItem)
		{
			this.panelMode = panelType;
			this.ContentSize = new CCSize(width, height);
			this.Position = new CCPoint(x, y);
			// 0 preselects the first hero's highlight; -1 starts with none.
			this.selectedIndex = selectFirstItem ? 0 : -1;

			LoadHeroes();
			CreateContents();
        }
		
		#endregion
#region METHODS
		private void LoadHeroes()
		{
			//default - all heroes from slot
			if (panelMode == HeroesHubLayer.HeroesHubLayerModes.SlotHeroes)
			{
				Heroes = XQContext.Slot.Heroes;
				// Only slot mode sorts; quest heroes keep their stored order.
				Heroes.Sort();
				return;
			}

			//quest heroes only
			Heroes = XQContext.Slot.CurrentQuestStatus.Heroes;
		}

		/// <summary>
		/// After reloading, the first cell is touched in code, which re-selects it if enabled and
		/// notifies listeners; nothing happens when that cell is not currently built.
		/// </summary>
		public void ReloadData()
		{
			if (listPanel != null)
			{
				listPanel.ReloadData();

				if (Heroes.Count > 0)
				{
					CCTableViewCell firstCell = listPanel.CellAtIndex(0);
					if (firstCell != null)
						TableCellTouched(listPanel, firstCell);
				}
			}
		}

		private void CreateContents()
		{
			// With a 144-wide, 400-high panel: items are 122.4 square, bottom padding 60 and top
			// padding 6.
			float itemSize = this.ContentSize.Width * 0.85f; //item rendered with 85% from total panel size for proper scrolling

			listItemSize = new CCSize(itemSize, itemSize);
			paddingBottom = this.ContentSize.Height * 0.150f;
			paddingTop = this.ContentSize.Height * 0.015f;

			listPanel = new CCTableViewCustom(this, this.ContentSize);
			listPanel.ClippingToBounds = true;
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			
			this.AddChild(listPanel);
		}

		#endregion

		#region ICCTableViewDataSource
		
		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
		{
			// The last cell is checked first, so a single hero gets only the bottom padding.
			if(Heroes != null && idx == Heroes.Count -1)
				return new CCSize(this.listItemSize.Width, this.listItemSize.Height + this.paddingBottom);

			if (idx == 0)
				return new CCSize(this.listItemSize.Width, this.listItemSize.Height + this.paddingTop);
			
			return listItemSize;
		}
		
		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			// Reused cells are cleared so each cell holds exactly one HeroIconPanel, which
			// TableCellTouched reads as Children[0].
			CCTableViewCell cell = table.DequeueCell();
			Hero hero = Heroes[idx];
			
			if (cell == null)
			{
				cell = new CCTableViewCell();
			}
			else
			{
				cell.RemoveAllChildrenWithCleanup(true);
			}
			
			HeroIconPanel iconPanel = new HeroIconPanel(hero, idx, true, (idx == selectedIndex), this.listItemSize, true);
			if (idx == Heroes.Count - 1) //last
			{
				// In the last cell the icon sits above the bottom padding; in the first cell the
				// centred icon leaves the extra top padding above it.
				iconPanel.Position = new CCPoint(this.listItemSize.Width / 2f, this.paddingBottom + (this.listItemSize.Height / 2f));
            }
			else //normal
			{
				iconPanel.Position = new CCPoint(this.listItemSize.Width / 2f, this.listItemSize.Height / 2f);
			}

			cell.AddChild(iconPanel);

			// The tag carries the hero index back to TableCellTouched.
			cell.Tag = idx;
			
			return cell;
		}
		
		public int NumberOfCellsInTableView(CCTableView table)
		{
			if (Heroes == null)
				return 0;

			return Heroes.Count;
		}
		
		#endregion
		
		#region ICCTableViewDelegate
		
		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{
			int idx = cell.Tag;
			// Disabled heroes keep the current selection but still raise HeroTapped, so the
			// listener can react to them.
			Hero hero = Heroes[idx];
			
			//select the new one and notify listeners
			if (hero.IsEnabled)
			{
				//deselect current
				if (this.selectedIndex >= 0)
				{
					// The previous cell may be scrolled out and return null; it is rebuilt
					// unhighlighted later, since selectedIndex has moved.
					CCTableViewCell prevSelectedCell = table.CellAtIndex(this.selectedIndex);
					if (prevSelectedCell != null && prevSelectedCell.ChildrenCount > 0)
					{
						HeroIconPanel iconPrev = (HeroIconPanel)prevSelectedCell.Children[0];
						iconPrev.IsSelected = false;
					}
				}
				
				//select new one
				this.selectedIndex = idx;
				
				//register new cell as selected
				if (cell.ChildrenCount > 0)
				{
					HeroIconPanel iconNext = (HeroIconPanel)cell.Children[0];
					iconNext.IsSelected = true;
				}
			}
			
			if (HeroTapped != null)
			{
				HeroTapped(hero, idx);
			}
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
		
		#endregion
		
		#region ICCScrollViewDelegate
		
		public void ScrollViewDidScroll(CCScrollView view)
		{

		}

		public void ScrollViewDidZoom(CCScrollView view)
		{

		}
		
		#endregion
	}
}
