/*
 * Lays out the rune tower: rows of 5, 4, 3, 2 and 1 square rune slots stacked upward, each row
 * centred under the one below it. Each row is followed by a label that shows the row's description
 * in gold when that row is completed, and a grey "incomplete" text otherwise. BackButtonPressed
 * never consumes the press, so back always falls through to the base title-bar action.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using static Zenvodor.XQuest2Base.Common.XQConsts;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.TowerHub
{
	public class TowerHubLayer : BaseTitleBarLayer
	{
		private ConfirmDialog confirmDlg = null;
		
		public TowerHubLayer()
		{
			CreateBackground();
			CreateStdTitleBar (true);
			CreateStdTitleLabel (XRes.towerTitle);
			CreateContents ();
		}
		
		public override void OnBackButtonTap(object sender)
		{
			if (!BackButtonPressed()) 
			{
				base.OnBackButtonTap(sender);
			}
		}
		
		public bool BackButtonPressed()
		{
			return false;
		}
		
		private void CreateContents()
		{
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			int rows = 5;
			int cols = 5;
			
			// Indexed by row 0 to 4, so the list must have at least five entries.
			List<bool> rowsCompleted = XQContext.Slot.Runes.RowsCompleted;
			
			float panelW = size.Width * 0.5f;
			float panelH = size.Height * 0.7f;
			
			float btnSpaceX = size.Width * 0.03f;
			float btnSpaceY = size.Height * 0.01f;
			
			float btnW = (panelW - (cols - 1) * btnSpaceX) / cols;
			float btnH = (panelH - (rows - 1) * btnSpaceY) / rows;
			
			// The slot side is the smaller of the cell width and height, and the panel is then
			// shrunk to exactly fit five slots with their gaps.
			float btnWH = Math.Min(btnW, btnH);
			panelW = btnWH * cols + (cols - 1) * btnSpaceX;
			panelH = btnWH * rows + (rows - 1) * btnSpaceY;
			
			float panelX = size.Width * 0.05f;
			float panelY = size.Height / 2 - panelH / 2;
			
			float xx = panelX;
			
			List<CCLabelBMFontFit> labels = new List<CCLabelBMFontFit>();
			
			// The 1-based rune index runs across all rows, so the 15 slots ask for runes 1 to 15,
			// from the bottom row left to right.
			int act = 1;
			
			for (int i = 0; i < rows; i++)
			{
				bool b = rowsCompleted[i];
				
				for (int j = 0; j < cols; j++)
				{
					GameCardItem item = XQContext.Slot.Runes.GetRuneByIndex(act);
					TowerHubRuneItem btn = new TowerHubRuneItem(item, xx, panelY, btnWH);						
					AddChild(btn);
					
					xx += btnWH + btnSpaceX;
					
					act++;
				}
				
				string lblString = XCardsRes.runeIncompleteDesc;
				CCColor3B lblColor = new CCColor3B(200, 200, 200);
				
				if(b) 
				{
					lblString = XQContext.Slot.Runes.GetRowDescription(i);
					lblColor = new CCColor3B(255, 200, 20);
				}
				
				float theW = 0;
				// The label spans from the end of this row to 95% of the screen width and is
				// vertically centred on the row.
				float lblW = (size.Width * 0.95f) - xx - theW;
				float lblH = (btnWH * 0.8f); 
				
				float lblX = xx + theW;
				float lblY = panelY + btnWH / 2;
				
				CCLabelBMFontFit lbl = new CCLabelBMFontFit (lblString, "fonts/std-main-font-export.fnt", lblW, lblH);
				lbl.AnchorPoint = new CCPoint(0, 0.5f);
				lbl.Position = new CCPoint(lblX, lblY);
				lbl.Color = lblColor;
				
				AddChild(lbl);
				labels.Add(lbl);
				
				//to keep centered deck icons
				cols--;
			
				xx = panelX + (panelW - (cols * btnWH + (cols - 1) * btnSpaceX)) / 2;
				
				// Rows go upward because y increases, so the 5-slot row is at the bottom.
				panelY += btnWH + btnSpaceY;
			}
			
			// All row labels are passed to UIHelper.NormalizeScales together, after every one of
			// them has been created.
			UIHelper.NormalizeScales(labels.ToArray());
		}
		
	}
}
