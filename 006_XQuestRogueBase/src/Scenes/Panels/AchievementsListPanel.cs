using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
#if USEXNA
using Microsoft.Xna.Framework.Input;
#endif

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
	public class AchievementsListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		CCTableView listPanel;
		CCSize listItemSize;
		List<AchievementListItem> items;

		public AchievementsListPanel(List<AchievementListItem> items, float width, float height, float x, float y) {
			this.items = items;
			ContentSize = new CCSize(width, height);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0, 0);

			CreateContents();
		}

		void CreateContents() {
			var x = 0f;
			var y = ContentSize.Height;
			var bgw = ContentSize.Width;
			var bgh = ContentSize.Height;
			var bg = new CCSprite("controls/pnl-large");
			bg.ScaleX = bgw / bg.ContentSize.Width;
			bg.ScaleY = bgh / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0, 1);
			bg.Position = new CCPoint(x, y);
			AddChild(bg);

			var pnlx = ContentSize.Width * 0.05f;
			var pnly = ContentSize.Height * 0.03f;
			var pnlw = ContentSize.Width - pnlx * 2f;
			var pnlh = ContentSize.Height - pnly * 2f;
			var itemh = pnlh * 0.22f;
			if (XQContext.IsDisplay43) {
				itemh = pnlh * 0.20f;
			}
			listItemSize = new CCSize(pnlw, itemh);

			listPanel = new CCTableView(this, new CCSize(pnlw, pnlh));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			listPanel.ClippingToBounds = true;
			listPanel.Position = new CCPoint(pnlx, pnly);
			AddChild(listPanel, 4);		
		}

		public CCSize TableCellSizeForIndex(CCTableView table, int idx) {
			return listItemSize;
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx) {
			var cell = table.DequeueCell();
			var item = items[idx];
			if (cell == null) {
				cell = new CCTableViewCell();
			} else {
				cell.RemoveAllChildrenWithCleanup(true);
			}

			var listItemPanel = new AchievementsListItemPanel(item, listItemSize);
			listItemPanel.Position = new CCPoint(listItemSize.Width / 2f, listItemSize.Height / 2f);
			cell.AddChild(listItemPanel);

			cell.Tag = idx;
			return cell;
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell) {
		}

		public int NumberOfCellsInTableView(CCTableView table) {
			return items != null ? items.Count : 0;
		}

		#region CCTableViewDelegate Members

		public void TableCellHighlight(CCTableView table, CCTableViewCell cell) {
		}

		public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell) {
		}

		public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell) {
		}

		#endregion

		#region ICCScrollViewDelegate Members

		public void ScrollViewDidScroll(CCScrollView view) {
		}

		public void ScrollViewDidZoom(CCScrollView view) {
		}
		#endregion
	}
	
}
