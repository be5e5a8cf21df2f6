/*
 * Lets the player choose the heroes for a quest, in single play or multiplayer, before the quest
 * starts. The constructor first loads the candidate heroes and the required team size and
 * pre-selects mandatory heroes. It then builds the title bar, an optional label naming the
 * mandatory heroes, and a scrolling grid. The grid is a CCTableView whose rows each hold up to
 * four HeroIconPanel icons. Tapping an icon adds or removes that hero in SelectedHeroes, and the
 * grid reads this list again whenever a row is rebuilt. Continue is shown only while the selection
 * size equals the required count, and confirming creates the quest state and navigates to the
 * quest hub.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Text;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Res;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Map;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Online;
using Microsoft.Xna.Framework;

namespace Zenvodor.XQuest2Base.Scenes.TeamSelection
{
	public class TeamSelectionLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		/// <summary>
		/// Heroes per grid row; the row count, icon width and horizontal margin are all derived
		/// from it.
		/// </summary>
		private const int ITEMS_PER_ROW = 4;
		private CCTableView listPanel;
		
		/// <summary>
		/// Size of one table row: the full container width by one icon's height.
		/// </summary>
		private CCSize listItemSize;
		private CCSize listSingleItemSize;
		/// <summary>
		/// Horizontal gap between icons, recomputed in CreateHeroesListPanel so that four square
		/// icons exactly span the container width.
		/// </summary>
		private float listItemMarginX;
		private CDControlButton btnContinue;
		public List<Hero> Heroes;
		public List<Hero> SelectedHeroes;
		public List<Hero> MandatoryHeroes;
		/// <summary>
		/// Number of heroes the team must have; Continue is enabled only when SelectedHeroes holds
		/// exactly this many.
		/// </summary>
		private int questHeroesCount;
		/// <summary>
		/// Non-null only while the single-play confirmation dialog is open; BackButtonPressed
		/// checks it to close the dialog instead of leaving the screen.
		/// </summary>
		private ConfirmDialog confirmDlg;

		public TeamSelectionLayer ()
		{
			// LoadHeroes must run before CreateContents, because the title, mandatory label and
			// grid read questHeroesCount and the hero lists; EnableContinue needs the btnContinue
			// that CreateContents creates.
			this.CreateBackground ();
			this.CreateStdTitleBar (true);
			this.LoadHeroes ();
			this.CreateContents ();
			this.EnableContinue ();
		}

		private void EnableContinue()
		{
			// Mandatory heroes are pre-selected, so Continue can already be visible on entry when
			// they fill the whole team.
			this.btnContinue.Visible = this.btnContinue.Enabled = (this.SelectedHeroes.Count == this.questHeroesCount);
		}

		private void LoadHeroes()
		{
			EditorQuestInfo info = null;
			// Single play takes heroes from the current slot, while multiplayer takes them from
			// the multiplayer context for the chosen difficulty.
			if (XQContext.IsSinglePlay)
			{
				info = XQContext.TmpQuest.QuestInfo;
				this.Heroes = XQContext.GetSlotEnabledHeroes ();
				if (XQContext.TmpQuest.HasLeaderboard)
				{
					// The requirements are read as an inclusive level range, index 0 being the
					// minimum and index 1 the maximum; a level 5 hero passes a [3, 5] range.
					var heroLevelsRequired = QuestsHelper.GetLeaderboardQuestRequirements (XQContext.TmpQuest);
					this.Heroes = this.Heroes.Where (x => x.CharLevel >= heroLevelsRequired [0] && x.CharLevel <= heroLevelsRequired [1]).ToList ();
				}
			}
			else
			{
				info = MPContext.TmpQuestInfo;
				this.Heroes = MPContext.GetEnabledHeroes (MPContext.TmpDifficultyMode);
			}

			// A suggested size of 0 falls back to a team of four.
			this.questHeroesCount = info.SuggestedTeamSize;
			if (this.questHeroesCount == 0)
				this.questHeroesCount = 4;
			this.SelectedHeroes = new List<Hero> ();
			this.MandatoryHeroes = new List<Hero> ();
			try
			{
				if (info.MandatoryHeroesTypes != null && info.MandatoryHeroesTypes.Count > 0)
				{
					foreach (int heroType in info.MandatoryHeroesTypes)
					{
						// Mandatory types beyond the team size are ignored, and a listed type with
						// no matching hero in Heroes is skipped.
						if (this.SelectedHeroes.Count < this.questHeroesCount)
						{
							var man = this.Heroes.Where (x => (int)x.HeroType == heroType).FirstOrDefault ();
							if (man != null)
							{
								this.SelectedHeroes.Add (man);
								this.MandatoryHeroes.Add (man);
							}
						}
					}
				}
			} catch (Exception ex)
			{
				// A failure here is only logged, and any mandatory heroes added before it stay
				// selected.
				CCLog.Log ("Error loading mandatory heroes: " + ex);
			}
		}

		public override void OnBackButtonTap (object sender)
		{
			// The back button first closes an open confirmation dialog, and only leaves the layer
			// when no dialog is open.
			if (!this.BackButtonPressed ())
				base.OnBackButtonTap (sender);
		}

		public bool BackButtonPressed()
		{
			if (this.confirmDlg != null)
			{
				this.confirmDlg.Close (false);
				// Returning true tells the caller, including TeamSelectionScene, that the back
				// press was consumed.
				return true;
			} else
				return false;
		}

		private void CreateContents()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			this.CreateStdTitleLabel (UIHelper.FormatString(XRes.teamSelectionTitle, this.questHeroesCount));

			//START
			var width = winSize.Width * 0.27f;
			// The Continue button sits at the right of the title bar, matching the back button's
			// height and vertical position.
			var height = this.btnBackTitlebar.ContentSizeInPixels.Height;
			var posX = winSize.Width * 0.98f - width / 2;
			var posY = this.btnBackTitlebar.PositionY;
			this.btnContinue = UIHelper.CreateFixedSizeButton ("controls/button-std", width, height, posX, posY, XRes.stdContinue);
			this.btnContinue.OnButtonTap += new CCButtonTapDelegate (btnContinue_OnButtonTap);
			this.topbarPanel.AddChild (this.btnContinue);
			//END


			if (this.MandatoryHeroes != null && this.MandatoryHeroes.Count > 0)
			{
				var sb = new StringBuilder (XRes.teamSelectionMandatory + " ");
				foreach (var man in this.MandatoryHeroes)
				{
					sb.Append (man.Name + ",");
				}
				if (sb.Length > 0)
				{
					// Each name was followed by a comma, so dropping the last character removes
					// only the trailing one, for example "A,B," becomes "A,B".
					sb.Length -= 1;

					width = winSize.Width * 0.95f;
					height = this.GetUsableHeight () * 0.06f;
					posX = winSize.Width / 2;
					// The label is anchored at its top centre, just under the top of the usable
					// area and above the grid.
					posY = this.GetUsableHeight () * 0.99f; 
					var labelInfo = new CCLabelBMFontFit (sb.ToString(), "fonts/std-main-font-export.fnt", width, height);
					labelInfo.AnchorPoint = new CCPoint(0.5f, 1.0f);
					labelInfo.Position = new CCPoint(posX, posY);
					this.AddChild (labelInfo);
				}
			}

			//Heroes list
			this.CreateHeroesListPanel ();
		}

		private void btnContinue_OnButtonTap (object sender)
		{
			try
			{
				// Taps during a scene transition are ignored, and the team size is checked again
				// so that Continue does nothing unless the team is complete.
				if (!this.IsInTransition)
				{
					if (this.SelectedHeroes.Count == this.questHeroesCount)
					{
						if (XQContext.IsSinglePlay)
						{
							// Single play asks for confirmation and routes the answer to
							// confirmDlg_DialogClosed; multiplayer skips the dialog and calls the
							// same handler directly with true.
							this.confirmDlg = new ConfirmDialog (XRes.teamSelectionConfirm, 30);
							this.confirmDlg.InitDialog (70f, 70f);
							this.confirmDlg.DialogClosed += new Action<bool> (this.confirmDlg_DialogClosed);
							this.AddChild (this.confirmDlg, 10000);
						} else
						{
							this.confirmDlg_DialogClosed (true);
						}
					}
				}
			} catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		private void confirmDlg_DialogClosed (bool result)
		{
			// The field is cleared first so that back-button handling no longer treats the dialog
			// as open.
			this.confirmDlg = null;
			try
			{
				if (result)
				{
					GoToQuestHub ();
				}
			} catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		private void GoToQuestHub ()
		{
			if (XQContext.IsSinglePlay)
			{
				// The quest status is built from the selected heroes, and the slot is saved before
				// any navigation happens.
				XQContext.CreateNewQuestStatus (XQContext.TmpQuest, this.SelectedHeroes);
				XQContext.SaveCurrentSlot ();

				//remove unhelpful scenes from call stack
				CCDirector.SharedDirector.RemoveScenesFromStack (typeof(MapScene));
				CCDirector.SharedDirector.RemoveScenesFromStack (typeof(CityScene));
				// The pending quest selections are cleared once they have been consumed.
				XQContext.TmpQuest = null;
				XQContext.TmpQuestLocation = null;
				var s = new QuestHubScene ();    
				this.NavigateTo (s, false);
			} else
			{
				// Multiplayer instead creates a new game slot from the pending quest, the
				// difficulty and the team, then clears its pending values.
				MPContext.CreateNewGameSlot (MPContext.TmpQuest, MPContext.TmpDifficultyMode, this.SelectedHeroes);
				MPContext.TmpQuest = null;
				MPContext.TmpQuestInfo = null;
				var s = new QuestHubScene ();
				this.NavigateTo (s, false);
			}
		}

		#region List Panel
		private void CreateHeroesListPanel()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			var sz = winSize.Width * 0.85f;
			var height = this.GetUsableHeight () * 0.78f;
			var posX = (winSize.Width - sz) / 2;
			var posY = this.GetUsableHeight () * 0.91f;
			var aContainer = new CCNode ();
			aContainer.ContentSize = new CCSize (sz, height);
			aContainer.AnchorPoint = new CCPoint (0f, 1f);
			aContainer.Position = new CCPoint (posX, posY); 
			this.AddChild (aContainer);

			//setting item sizes
			var itemsPerRow = TeamSelectionLayer.ITEMS_PER_ROW;
			var itemMarginY = 0f;
			this.listItemMarginX = aContainer.ContentSize.Width * 0.01f;
			// Worked example: for a container 850 wide, the margin is 8.5 and the width per icon
			// is (850 - 25.5) / 4 = 206.1; for a height of 400, the height per icon is 400 / 2.2 =
			// 181.8.
			sz = (aContainer.ContentSize.Width - (this.listItemMarginX * (float)(itemsPerRow - 1))) / (float)itemsPerRow;
			height = (aContainer.ContentSize.Height - itemMarginY * 2f) / 2.2f;
			// Icons are square, taking the smaller of the two limits, so slightly over two rows
			// fit in the visible height.
			var itemSingleSize = Math.Min (sz, height); 
			// Continuing the example: the margin becomes (850 - 4 * 181.8) / 3 = 40.9, which
			// spreads the spare width between the icons.
			this.listItemMarginX = (aContainer.ContentSize.Width - itemSingleSize * itemsPerRow) / (float)(itemsPerRow-1);

			this.listSingleItemSize = new CCSize (itemSingleSize, itemSingleSize);
			this.listItemSize = new CCSize (aContainer.ContentSize.Width, this.listSingleItemSize.Height + itemMarginY);

			// This layer serves as both the table's data source and its delegate.
			this.listPanel = new CCTableView (this, aContainer.ContentSize);
			this.listPanel.Direction = CCScrollViewDirection.Vertical;
			this.listPanel.Delegate = this;
			this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
			this.listPanel.ClippingToBounds = true;
		  
			aContainer.AddChild (this.listPanel);
		}


		#region ICCTableViewDataSource implementation

		public CCSize TableCellSizeForIndex (CCTableView table, int idx)
		{
			return this.listItemSize;
		}

		public CCTableViewCell TableCellAtIndex (CCTableView table, int idx)
		{
			// A dequeued cell is reused: its first child is the row panel made when the cell was
			// created, and that panel is emptied and refilled for the new row index.
			var item = table.DequeueCell ();

			if (item == null) {
				//Create items
				item = new CCTableViewCell ();
				var itemPanel = new CCNode ();
				// The row panel sits at half the row height, so icons placed at y 0 are vertically
				// centred in the row.
				itemPanel.Position = new CCPoint (0f, this.listItemSize.Height / 2);
				itemPanel.AnchorPoint = new CCPoint (0f, 0.5f);
				this.CreateRowItems (itemPanel, idx);
				item.AddChild (itemPanel);				
			} else {
				//recycle items
				var itemPanel = item.Children[0];
				itemPanel.RemoveAllChildrenWithCleanup (true);
				this.CreateRowItems (itemPanel, idx);
			}
			return item;
		}

		private void CreateRowItems(CCNode itemPanel, int idx)
		{
			try
			{
				var itemPos = this.listSingleItemSize.Width / 2;
				var itemsPerRow = TeamSelectionLayer.ITEMS_PER_ROW;
				var rowY = 0f;
				// Row idx covers heroes idx*4 to idx*4+3, clamped to the end of the list; with 10
				// heroes, row 2 shows indices 8 and 9.
				var n = idx * itemsPerRow;
				var count = Math.Min (n + itemsPerRow, this.Heroes.Count);
				for (int i = n; i < count; i++)
				{
					// Selected and mandatory states are read from the lists when the row is built,
					// so recycled rows show the current selection.
					var item = new HeroIconPanel (this.Heroes [i], i, false, this.SelectedHeroes.Contains (this.Heroes [i]), this.listSingleItemSize, this.MandatoryHeroes.Contains(this.Heroes[i]));
					item.Position = new CCPoint (itemPos, rowY);
					item.HeroIconTapped += new HeroIconPanel.HeroIconTappedDelegate (item_HeroIconTapped);
					itemPanel.AddChild (item);
					// Icon centres start half an icon in from the left and are one icon width plus
					// the margin apart.
					itemPos += this.listSingleItemSize.Width + this.listItemMarginX;
				}
			}catch(Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		void item_HeroIconTapped (HeroIconPanel sender, Hero item, int idx)
		{
			try
			{
				if (!this.IsInTransition)
				{
					// Mandatory heroes cannot be toggled off, and taps on them change nothing.
					if (!this.MandatoryHeroes.Contains (item))
					{
						if (sender.IsSelected)
						{
							this.SelectedHeroes.Remove (item);
							sender.IsSelected = false;
						} else
						{
							//Check if number of selected is less that needed before adding
							if (this.SelectedHeroes.Count < this.questHeroesCount)
							{
								this.SelectedHeroes.Add (item);
								sender.IsSelected = true;
							}
						}
						// Continue is re-evaluated after every change to the selection.
						this.EnableContinue ();
					}
				}
			} catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		public int NumberOfCellsInTableView (CCTableView table)
		{
			if (this.Heroes != null && this.Heroes.Count > 0)
			{
				// Ceiling division: 10 heroes give 2 full rows plus 1 partial row, 3 in total.
				int rows = this.Heroes.Count / ITEMS_PER_ROW;
				if (this.Heroes.Count % ITEMS_PER_ROW != 0)
					rows ++;
				return rows;
			}
			return 0;
		}

		#endregion

		#region ICCTableViewDelegate implementation

		/// <summary>
		/// Selection is handled through each icon's HeroIconTapped event, so these table and scroll
		/// callbacks do nothing.
		/// </summary>
		public void TableCellTouched (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellHighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle (CCTableView table, CCTableViewCell cell)
		{
		}

		#endregion

		#region ICCScrollViewDelegate implementation

		public void ScrollViewDidScroll (CCScrollView view)
		{
		}

		public void ScrollViewDidZoom (CCScrollView view)
		{
		}

		#endregion	
		#endregion	
	}
}
