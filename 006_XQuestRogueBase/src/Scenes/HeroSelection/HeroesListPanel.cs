/*
 * Vertical, clipped table of the available heroes, sorted, with one CharIconPanel per cell. Only
 * one hero is marked selected at a time. selectedIndex starts at 0 or -1 depending on
 * selectFirstItem, and cell.Tag maps a touched cell back to its hero. A touch updates the
 * selection and raises HeroTapped. ReloadData reloads the heroes and simulates a touch on the
 * first cell, so subscribers are notified again.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.HeroSelection
{
	public class HeroesListPanel : CCLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		public delegate void HeroTappedDelegate(Hero item, int idx);

		private HeroTappedDelegate dv;

		public event HeroTappedDelegate HeroTapped {
			add { dv += value; }
			remove { dv -= value; }
		}

		public HeroesListPanel (float width, float height, float x, float y, bool selectFirstItem)
		{
			this.ContentSize = new CCSize (width, height);
			this.Position = new CCPoint (x, y);
			// -1 means nothing is selected; TableCellTouched then skips clearing an old cell.
			this.selectedIndex = selectFirstItem ? 0 : -1;
			this.LoadHeroes ();
			this.CreateContents ();
		}

		private void LoadHeroes ()
		{
			this.Heroes = XQContext.GetAvailableHeroes ();
			this.Heroes.Sort ();
		}

		public void ReloadData()
		{
			this.LoadHeroes ();

			if (this.listPanel != null) {
				this.listPanel.ReloadData ();

				if (this.Heroes.Count > 0) {
					// CellAtIndex can return null for a cell that is not currently shown. In that
					// case nothing is reselected and HeroTapped is not raised.
					var cell = this.listPanel.CellAtIndex (0);
					if (cell != null) {
						this.TableCellTouched (this.listPanel, cell);
					}
				}
			}
		}

		private CCTableViewFront listPanel;
		private CCSize listItemSize;
		private int selectedIndex;
		private float paddingBottom;
		private float paddingTop;

		public List<Hero> Heroes;

		private void CreateContents()
		{
			float w = this.ContentSize.Width * 0.85f;
			var wsize = CCDirector.SharedDirector.WinSize;
			// Items are square, 85% of the panel width on each side.
			this.listItemSize = new CCSize(w, w);

			this.paddingBottom = this.ContentSize.Height * 0.15f;
			this.paddingTop = this.ContentSize.Height * 0.015f;

			//Create the list
			this.listPanel = new CCTableViewFront(this, this.ContentSize);
			this.listPanel.ClippingToBounds = true;
			this.listPanel.Direction = CCScrollViewDirection.Vertical;
			this.listPanel.Delegate = this;
			this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			this.AddChild(this.listPanel);
		}

		public CCSize TableCellSizeForIndex (CCTableView table, int idx)
		{
			// The last cell gains paddingBottom and the first gains paddingTop. With one hero,
			// index 0 is also the last, so only the bottom padding applies. Example: panel 200x800
			// gives 170x170 items, a last cell 170x290 and a first cell 170x182.
			if (this.Heroes != null && idx == this.Heroes.Count - 1) {
				return new CCSize(this.listItemSize.Width, this.listItemSize.Height + this.paddingBottom);
			} else if (idx == 0) {
				return new CCSize(this.listItemSize.Width, this.listItemSize.Height + this.paddingTop);
			} else {
				return this.listItemSize;
			}
		}

		public CCTableViewCell TableCellAtIndex (CCTableView table, int idx)
		{
			var cell = table.DequeueCell();
		
			var hero = this.Heroes [idx];

			if (cell == null) {
				cell = new CCTableViewCell();
			} else {
				// A recycled cell still holds the previous hero's panel, so its children are
				// removed before the new one is added.
				cell.RemoveAllChildrenWithCleanup(true);
			}

			// Selection state is rebuilt from selectedIndex each time, so a cell scrolled back
			// into view shows the correct highlight.
			var pnl = new CharIconPanel (hero, idx, false, false, true, true, idx == this.selectedIndex, this.listItemSize, true);

			if (idx == this.Heroes.Count - 1) {
				// The last cell's extra height sits below the icon, so the centre moves up by
				// paddingBottom: 120 + 85 = 205 in the example. Other cells centre at half the
				// item height, which leaves the first cell's extra top padding above the icon.
				pnl.Position = new CCPoint (this.listItemSize.Width / 2f, this.paddingBottom + this.listItemSize.Height / 2f);
			} else {
				pnl.Position = new CCPoint (this.listItemSize.Width / 2f, this.listItemSize.Height / 2f);
			}

			cell.AddChild(pnl);
			// TableCellTouched reads this Tag to find the hero.
			cell.Tag = idx;

			return cell;
		}

		public int NumberOfCellsInTableView (CCTableView table)
		{
			if (this.Heroes == null) {
				return 0;
			}
			return this.Heroes.Count;
		}

		public void TableCellTouched (CCTableView table, CCTableViewCell cell)
		{
			var idx = cell.Tag;
			var item = this.Heroes [idx];

			if (this.selectedIndex >= 0) {
				// The old cell is cleared only if it is currently built and holds a panel. An
				// off-screen cell is redrawn from selectedIndex when it reappears.
				var cellOld = table.CellAtIndex (this.selectedIndex);

				if (cellOld != null && cellOld.ChildrenCount > 0) {
					var pnl = (CharIconPanel)cellOld.Children [0];
					pnl.IsSelected = false;
				}
			}
				
			this.selectedIndex = idx;

			if (cell.ChildrenCount > 0) {
				var pnl = (CharIconPanel)cell.Children [0];
				pnl.IsSelected = true;
			}
				
			if (this.dv != null) {
				this.dv (item, idx);
			}
		}

		/// <summary>
		/// The remaining table and scroll callbacks are empty implementations the interfaces
		/// require.
		/// </summary>
		public void TableCellHighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle (CCTableView table, CCTableViewCell cell)
		{
		}

		#region ICCScrollViewDelegate implementation

		public void ScrollViewDidScroll (CCScrollView view)
		{
		}

		public void ScrollViewDidZoom (CCScrollView view)
		{
		}

		#endregion
	}
}
