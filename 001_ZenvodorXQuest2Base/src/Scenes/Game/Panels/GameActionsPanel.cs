/*
 * Shows a full-screen overlay with a column of hero action buttons on the right edge, a dimming
 * background, and spell and inventory card lists that slide down from above. Button visibility is
 * recomputed from the player-turn flag and SelectedHero by HideAndUpdateEnabledActions, which
 * resets Status to Normal, closes any open list and restacks the visible buttons from the top.
 * Tapping Spells or Inventory switches Status, fades the dimmer in and slides a GameCardsListPanel
 * into view. Tapping a card, or touching the panel while the dimmer is up, closes the list, and a
 * card tap then raises the matching event. The other buttons raise their events only in Normal
 * status; otherwise a tap just closes the open list, and during the enemy turn only a follow
 * toggle is shown.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameActionsPanel : CCNode
	{
		#region Properties

		private bool _isPlayerTurn = false;
		/// <summary>
		/// Write-only, and setting it closes any open list and recomputes every button, so a change
		/// of turn never leaves a spell or item list on screen.
		/// </summary>
		public bool IsPlayerTurn { set { _isPlayerTurn = value; HideAndUpdateEnabledActions(); } }

		#endregion




		#region Members

		/// <summary>
		/// Non-null only while its list is shown or sliding away; the Remove methods reset it to
		/// null, which is what the hide methods test.
		/// </summary>
		private GameCardsListPanel<GameCardSpell> spellsPanel = null;
		private GameCardsListPanel<GameCardItem> itemsPanel = null;

		/// <summary>
		/// Told through OpenedItemsList or OpenedSpellsList each time a list is opened.
		/// </summary>
		private GameLayer parentLayer;

		#endregion




		#region Controls

		/// <summary>
		/// Inventory, spells and follow each have a plain button and a "-selected" twin at the same
		/// spot, both wired to the same handler, so whichever one is visible toggles the action.
		/// </summary>
		private CDControlButton btnSpells = null;
		private CDControlButton btnSpellsSelected = null;
		private CDControlButton btnSearch = null;
		private CDControlButton btnNextHero = null;
		private CDControlButton btnInventory = null;
		private CDControlButton btnInventorySelected = null;
		private CDControlButton btnEndTurn = null;
		private CDControlButton btnFollowTarget = null;
		private CDControlButton btnFollowTargetSelected = null;

		private CCLabelBMFont turnsLeftValueLabel;
		private CCLabelBMFontFit turnsLeftDescLabel;
		/// <summary>
		/// Holds the position passed for the top button slot and the button size; RearrangeButtons
		/// restarts its stack from here.
		/// </summary>
		private CCRect buttonsOriginalLocation;

		#endregion




		#region Events

		public delegate void SpellTappedDelegate(GameCardSpell spell, int idx);
		public event SpellTappedDelegate SpellTapped;

		public delegate void InventoryItemTappedDelegate(GameCardItem item, int idx);
		public event InventoryItemTappedDelegate InventoryItemTapped;

		public delegate void SearchTappedDelegate();
		public event SearchTappedDelegate SearchTapped;

		public delegate void NextHeroTappedDelegate();
		public event NextHeroTappedDelegate NextHeroTapped;

		public delegate void EndTurnTappedDelegate();
		public event EndTurnTappedDelegate EndTurnTapped;

		public delegate void FollowTargetTappedDelegate();
		public event FollowTargetTappedDelegate FollowTargetTapped;

		#endregion




		#region Components

		private Background opacityBackground;
		private CCNode buttonsPanel;

		#endregion




		#region Status

		/// <summary>
		/// Normal means no list is open; at most one list is shown at a time.
		/// </summary>
		public enum ActionsPanelStatuses
		{
			Normal = 0,
			ShowingSpells = 1,
			ShowingInventory = 2,
		}

		/// <summary>
		/// Public field: set by ShowSpells and ShowInventory, and put back to Normal by
		/// HideAndUpdateEnabledActions.
		/// </summary>
		public ActionsPanelStatuses Status = ActionsPanelStatuses.Normal;

		/// <summary>
		/// Assigning this field directly does not refresh the buttons; SetSelectedHero does.
		/// </summary>
		public LevelCharacter SelectedHero;

		/// <summary>
		/// Flipped by the follow buttons; it only changes which follow button shows, and only
		/// during the enemy turn.
		/// </summary>
		public bool IsFollowTargetSelected = true;

		#endregion




		#region Ctor

		/// <summary>
		/// Builds every child once; lists are added and removed later, but the buttons are only
		/// shown, hidden or moved.
		/// </summary>
		public GameActionsPanel(GameLayer parent)
		{
			parentLayer = parent;
			CreateContents();
			Status = ActionsPanelStatuses.Normal;
			IsFollowTargetSelected = true;
		}

		private void CreateContents()
		{
			TouchPriority = 5;

			CCSize screenSize = CCDirector.SharedDirector.WinSize;
			ContentSize = screenSize;
			AnchorPoint = new CCPoint(0, 0);

			// Opacity background
			this.opacityBackground = new Background(UIHelper.CI("backgrounds/bg-opacity"));
			opacityBackground.Opacity = 0;
			opacityBackground.Visible = false;
			AddChild(opacityBackground);


			// Buttons panel container
			buttonsPanel = new CCNode();
			// The button column is 19% of the window width, e.g. 243.2 of 1280, and anchor (1,0)
			// at x = full width pins its right edge to the screen's right edge.
			const float widthToHeroPanelWidthRatio = 19f / 100f;
			float width = ContentSize.Width * widthToHeroPanelWidthRatio;
			float height = ContentSize.Height;
			buttonsPanel.ContentSize = new CCSize(width, height);
			buttonsPanel.AnchorPoint = new CCPoint(1f, 0f);
			buttonsPanel.Position = new CCPoint(ContentSize.Width, 0);

			AddChild(buttonsPanel);


			// Create buttons
			width = buttonsPanel.ContentSize.Width;
			// Each button is 14% of the column height, centred at 65% of its width. With a 720
			// high window, height is 100.8 and the five top slots sit at y 669.6, 568.8, 468.0,
			// 367.2 and 266.4.
			height = buttonsPanel.ContentSize.Height * 14f / 100f;
			const float padding = 0f;
			float x = width * 0.65f;
			float y = buttonsPanel.ContentSize.Height - height / 2f; // first button at panel top

			// Next Button
			btnNextHero = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionNextHero);
			btnNextHero.OnButtonTap += new CCButtonTapDelegate(btnNextHero_OnButtonTap);
			buttonsPanel.AddChild(btnNextHero);
			// Records the top slot; RearrangeButtons steps down from it by the button height
			// alone, which matches this layout only while padding stays 0.
			buttonsOriginalLocation = new CCRect(x, y, width, height);
			y -= height + padding;

			// Inventory button
			btnInventory = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionInventory + " 0/0");
			btnInventory.OnButtonTap += new CCButtonTapDelegate(btnInventory_OnButtonTap);
			buttonsPanel.AddChild(btnInventory);

			// Inventory selected button: required for consistant layout but hidden
			btnInventorySelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.gameActionInventory + " 0/0");
			btnInventorySelected.OnButtonTap += new CCButtonTapDelegate(btnInventory_OnButtonTap);
			btnInventorySelected.Visible = btnInventorySelected.Enabled = false;
			buttonsPanel.AddChild(btnInventorySelected);
			y -= height + padding;

			// Spells button
			btnSpells = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionSpells);
			btnSpells.OnButtonTap += new CCButtonTapDelegate(btnSpells_OnButtonTap);
			buttonsPanel.AddChild(btnSpells);

			// Spell selected button: required for consistant layout but hidden
			btnSpellsSelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.gameActionSpells);
			btnSpellsSelected.OnButtonTap += new CCButtonTapDelegate(btnSpells_OnButtonTap);
			btnSpellsSelected.Visible = btnSpellsSelected.Enabled = false;
			buttonsPanel.AddChild(btnSpellsSelected);
			y -= height + padding;

			// Search button
			btnSearch = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionSearch);
			btnSearch.OnButtonTap += new CCButtonTapDelegate(btnSearch_OnButtonTap);
			buttonsPanel.AddChild(btnSearch);
			y -= height + padding;

			// Follow button
			btnFollowTarget = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionFollow);
			btnFollowTarget.OnButtonTap += new CCButtonTapDelegate(btnFollowTarget_OnButtonTap);
			buttonsPanel.AddChild(btnFollowTarget);

			// Follow selected button: required for consistant layout but hidden
			btnFollowTargetSelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.gameActionFollow);
			btnFollowTargetSelected.OnButtonTap += new CCButtonTapDelegate(btnFollowTarget_OnButtonTap);
			btnFollowTargetSelected.Visible = btnFollowTargetSelected.Enabled = false;
			buttonsPanel.AddChild(btnFollowTargetSelected);
			y -= height + padding;


			// End Turn button
			y = buttonsPanel.ContentSize.Height * 10f / 100f + height / 2f; // 10% up from panel bottom
			btnEndTurn = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameActionEndTurn);
			btnEndTurn.OnButtonTap += new CCButtonTapDelegate(btnEndTurn_OnButtonTap);
			buttonsPanel.AddChild(btnEndTurn);


			// Create turns left counter
			width = buttonsPanel.ContentSize.Width * 0.8f;
			x = buttonsPanel.ContentSize.Width;
			// The turns label's top goes half a button below the End Turn y, less another 1% of
			// the column height, e.g. 122.4 - 50.4 - 7.2 = 64.8.
			y -= height / 2f + buttonsPanel.ContentSize.Height * 1f / 100f;
			// 8% of the column height, passed as the second size argument of the fitted label,
			// e.g. 57.6 for 720.
			float turnsLabelWidth = buttonsPanel.ContentSize.Height * 0.08f;

			// Right-anchored at the column's right edge, 80% of its width wide, and hidden until
			// UpdateTurnsLimit first runs.
			turnsLeftDescLabel = new CCLabelBMFontFit(XRes.gameTurnsLeft, "fonts/std-main-font-export.fnt", width, turnsLabelWidth);
			turnsLeftDescLabel.AnchorPoint = new CCPoint(1f, 1f);
			turnsLeftDescLabel.Position = new CCPoint(x, y);
			turnsLeftDescLabel.Color = new CCColor3B(200, 0, 0);
			turnsLeftDescLabel.Opacity = 200;
			turnsLeftDescLabel.Visible = false;
			buttonsPanel.AddChild(turnsLeftDescLabel);

			// Puts the number's right edge left of the description label with a 4% gap: x = W -
			// 0.8W - 0.04W = 0.16W.
			x = buttonsPanel.ContentSize.Width - width - buttonsPanel.ContentSize.Width * 4f / 100f;
			width = buttonsPanel.ContentSize.Width * 0.3f;

			// Copies scale, colour and opacity from the fitted description label so the number
			// matches it.
			turnsLeftValueLabel = new CCLabelBMFont("000", "fonts/std-main-font-export.fnt");
			turnsLeftValueLabel.Scale = turnsLeftDescLabel.Scale;
			turnsLeftValueLabel.AnchorPoint = new CCPoint(1f, 1f);
			turnsLeftValueLabel.Position = new CCPoint(x, y);
			turnsLeftValueLabel.Color = turnsLeftDescLabel.Color;
			turnsLeftValueLabel.Opacity = turnsLeftDescLabel.Opacity;
			turnsLeftValueLabel.Visible = false;
			buttonsPanel.AddChild(turnsLeftValueLabel);


			// Fix fonts of buttons labels: Scale all labels to normalize to the smallest one.
			UIHelper.NormalizeScales(btnSpells.TitleLabel, btnSpellsSelected.TitleLabel, btnInventory.TitleLabel, btnInventorySelected.TitleLabel,
				btnEndTurn.TitleLabel, btnSearch.TitleLabel, btnNextHero.TitleLabel, btnFollowTarget.TitleLabel, btnFollowTargetSelected.TitleLabel);
		}

		/// <summary>
		/// Packs the visible buttons downward from the top slot in a fixed order (next hero,
		/// inventory, spells, search, follow), so hidden ones leave no gap. Hidden buttons keep
		/// their old position. Each selected twin moves with its plain button, so swapping to the
		/// twin keeps the same spot. For example, with Next Hero hidden, Inventory takes y 669.6.
		/// </summary>
		private void RearrangeButtons()
		{
			float buttonHeight = buttonsOriginalLocation.Size.Height;
			float y = buttonsOriginalLocation.Origin.Y;
			float x = buttonsOriginalLocation.Origin.X;

			if (btnNextHero.Visible)
			{
				btnNextHero.Position = new CCPoint(x, y);
				y -= buttonHeight;
			}

			if (btnInventory.Visible)
			{
				btnInventory.Position = new CCPoint(x, y);
				btnInventorySelected.Position = new CCPoint(x, y);
				y -= buttonHeight;
			}

			if (btnSpells.Visible)
			{
				btnSpells.Position = new CCPoint(x, y);
				btnSpellsSelected.Position = new CCPoint(x, y);
				y -= buttonHeight;
			}

			if (btnSearch.Visible)
			{
				btnSearch.Position = new CCPoint(x, y);
				y -= buttonHeight;
			}

			if (btnFollowTarget.Visible || btnFollowTargetSelected.Visible)
			{
				btnFollowTarget.Position = new CCPoint(x, y);
				btnFollowTargetSelected.Position = new CCPoint(x, y);
				y -= buttonHeight;
			}
		}

		#endregion




		#region Event handling

		/// <summary>
		/// Claims every touch so that TouchEnded fires; touches arrive only while TouchEnabled,
		/// which ShowOpacity sets and HideOpacity clears.
		/// </summary>
		public override bool TouchBegan(CCTouch touch)
		{
			// TouchBegan should return true for TouchEnded to fire
			return true;
		}

		/// <summary>
		/// A touch ending anywhere on the panel while the dimmer is up closes the open list.
		/// </summary>
		public override void TouchEnded(CCTouch touch)
		{
			HideAndUpdateEnabledActions();
		}

		/// <summary>
		/// Works in any Status and does not close an open list; subscribers see
		/// IsFollowTargetSelected already flipped.
		/// </summary>
		private void btnFollowTarget_OnButtonTap(object sender)
		{
			IsFollowTargetSelected = !IsFollowTargetSelected;
			UpdateEnemyTurnButtons();

			if (FollowTargetTapped != null)
			{
				FollowTargetTapped();
			}
		}

		/// <summary>
		/// With a list open, the first tap only closes it, and a second tap is needed to end the
		/// turn.
		/// </summary>
		private void btnEndTurn_OnButtonTap(object sender)
		{
			if (Status == ActionsPanelStatuses.Normal)
			{
				if (EndTurnTapped != null)
				{
					EndTurnTapped();
				}
			}
			else
			{
				HideAndUpdateEnabledActions();
			}
		}

		/// <summary>
		/// Ignored entirely, without even closing a list, when no hero is selected.
		/// </summary>
		private void btnSearch_OnButtonTap(object sender)
		{
			if (SelectedHero != null)
			{
				if (Status == ActionsPanelStatuses.Normal)
				{
					if (SearchTapped != null)
					{
						SearchTapped();
					}
				}
				else
				{
					HideAndUpdateEnabledActions();
				}
			}
		}

		/// <summary>
		/// Acts as a toggle: a second tap closes the list, and opening it from the spells list
		/// closes that list first.
		/// </summary>
		private void btnInventory_OnButtonTap(object sender)
		{
			if (SelectedHero != null)
			{
				if (Status == ActionsPanelStatuses.ShowingInventory)
				{
					HideAndUpdateEnabledActions();
				}
				else
				{
					ShowInventory();
				}
			}
		}

		private void btnSpells_OnButtonTap(object sender)
		{
			if (SelectedHero != null)
			{
				if (Status == ActionsPanelStatuses.ShowingSpells)
				{
					HideAndUpdateEnabledActions();
				}
				else
				{
					ShowSpells();
				}
			}
		}

		private void btnNextHero_OnButtonTap(object sender)
		{
			if (SelectedHero != null)
			{
				if (Status == ActionsPanelStatuses.Normal)
				{
					if (NextHeroTapped != null)
					{
						NextHeroTapped();
					}
				}
				else
				{
					HideAndUpdateEnabledActions();
				}
			}
		}

		#endregion




		#region Event publication

		/// <summary>
		/// A null hero hides the hero-specific buttons; End Turn still depends only on the turn
		/// flag.
		/// </summary>
		public void SetSelectedHero(LevelCharacter hero)
		{
			SelectedHero = hero;
			HideAndUpdateEnabledActions();
		}

		#endregion




		#region Action enable status

		/// <summary>
		/// The &amp;&amp; chain short-circuits, so SelectedHero's members are read only once it is
		/// non-null; UpdateEnabledActions relies on this to read Items safely.
		/// </summary>
		private bool IsInventoryEnabled()
		{
			return _isPlayerTurn
				&& SelectedHero != null
				&& SelectedHero.IsHero	// Only hero characters use inventory
				&& SelectedHero.Status == LevelCharacter.CharStatuses.Normal // Active char
				&& SelectedHero.IsUseItemAllowed()
				&& SelectedHero.HasUsableItems();
		}

		/// <summary>
		/// Needs attack or search actions left, the same budget that IsSearchEnabled checks.
		/// </summary>
		private bool IsSpellsEnabled()
		{
			return _isPlayerTurn
				&& SelectedHero != null
				&& SelectedHero.IsHero // Only hero characters cast spells
				&& SelectedHero.Status == LevelCharacter.CharStatuses.Normal // Active char
				&& SelectedHero.HasAttackOrSearchActions()
				&& SelectedHero.HasCastableSpells();
		}

		private bool IsSearchEnabled()
		{
			return _isPlayerTurn
				&& SelectedHero != null
				&& SelectedHero.IsHero // Only hero characters can search
				&& SelectedHero.Status == LevelCharacter.CharStatuses.Normal // Active char
				&& XQGameContext.Lvl.IsSearchSecretsOrTreasuresAllowed(SelectedHero)
				&& SelectedHero.HasAttackOrSearchActions();
		}

		/// <summary>
		/// Unlike the others, this does not check IsHero or status; it needs more than one hero
		/// playing.
		/// </summary>
		private bool IsNextHeroEnabled()
		{
			return _isPlayerTurn
				&& SelectedHero != null
				&& XQGameContext.Lvl.GetHeroesPlayingCount() > 1;
		}


		#endregion




		#region Actions panel rendering

		public void HideAndUpdateEnabledActions()
		{
			HideAndUpdateEnabledActions(false);
		}

		/// <summary>
		/// Status is reset first so later checks see Normal. With immediate true the lists are
		/// removed at once; otherwise they slide up and are removed when the move ends.
		/// </summary>
		public void HideAndUpdateEnabledActions(bool immediate)
		{
			Status = ActionsPanelStatuses.Normal;

			HideOpacity(immediate);
			HideSpells(immediate);
			HideInventory(immediate);
			UpdateEnabledActions();
		}

		/// <summary>
		/// Each button's Visible always equals its Enabled. The selected twins are reset here, so
		/// any open-list styling is cleared before the restack.
		/// </summary>
		public void UpdateEnabledActions()
		{
			btnInventory.Visible = btnInventory.Enabled = IsInventoryEnabled();
			btnSpells.Visible = btnSpells.Enabled = IsSpellsEnabled();
			btnSearch.Visible = btnSearch.Enabled = IsSearchEnabled();
			btnNextHero.Visible = btnNextHero.Enabled = IsNextHeroEnabled();
			btnEndTurn.Visible = btnEndTurn.Enabled = _isPlayerTurn;

			btnInventorySelected.Visible = btnInventorySelected.Enabled = false;
			btnSpellsSelected.Visible = btnSpellsSelected.Enabled = false;

			if (btnInventory.Visible)
			{
				// Runs only while the button is visible, which guarantees SelectedHero is
				// non-null; the title reads for example "… 2/5" for two items out of a current
				// maximum of five.
				btnInventory.SetTitleForState(XRes.gameActionInventory + " " + SelectedHero.Items.Count + "/" + SelectedHero.GetCurrentMaxItemsCount(), CCControlState.Normal);
				btnInventorySelected.SetTitleForState(XRes.gameActionInventory + " " + SelectedHero.Items.Count + "/" + SelectedHero.GetCurrentMaxItemsCount(), CCControlState.Normal);
			}

			UpdateEnemyTurnButtons();
			RearrangeButtons();
		}

		/// <summary>
		/// In the enemy turn exactly one follow button shows: the selected twin when
		/// IsFollowTargetSelected, else the plain one. In the player turn both are hidden.
		/// </summary>
		private void UpdateEnemyTurnButtons()
		{
			if (!_isPlayerTurn)
			{
				btnFollowTarget.Visible = btnFollowTarget.Enabled = !IsFollowTargetSelected;
				btnFollowTargetSelected.Visible = btnFollowTargetSelected.Enabled = IsFollowTargetSelected;
			}
			else
			{
				btnFollowTarget.Visible = btnFollowTarget.Enabled = false;
				btnFollowTargetSelected.Visible = btnFollowTargetSelected.Enabled = false;
			}
		}

		private void HideOpacity(bool immediate)
		{
			// Turning touch off here means, from then on, panel touches stop closing anything.
			TouchEnabled = false;
			if (opacityBackground.Visible)
			{
				// Cancels a fade-in still running, so a fast close does not leave the dimmer half
				// shown.
				opacityBackground.StopAllActions();
				if (immediate)
				{
					opacityBackground.Visible = false;
				}
				else
				{
					CCFadeOut fadeOut = new CCFadeOut(0.2f);
					CCHide hide = new CCHide();
					CCSequence seq = new CCSequence(fadeOut, hide);
					opacityBackground.RunAction(seq);
				}
			}
		}

		/// <summary>
		/// Restarts from opacity 0 and fades in over 0.4 s, enabling touch straight away so a tap
		/// during the fade already closes the list.
		/// </summary>
		private void ShowOpacity()
		{
			TouchEnabled = true;
			opacityBackground.Opacity = 0;
			opacityBackground.Visible = true;
			const float duration = 0.4f;
			CCFadeIn fadeIn = new CCFadeIn(duration);
			opacityBackground.RunAction(fadeIn);
		}

		private void HideInventory(bool immediate)
		{
			HideOpacity(immediate);
			if (itemsPanel != null)
			{
				if (immediate)
				{
					RemoveItemsPanel();
				}
				else
				{
					CCSize winSize = CCDirector.SharedDirector.WinSize;
					// Move it up outside screen, and then remove it when offscreen
					CCMoveTo action1 = new CCMoveTo(0.3f, new CCPoint(itemsPanel.PositionX, winSize.Height));
					CCEaseExponentialOut act1 = new CCEaseExponentialOut(action1);
					CCCallFunc callFunc = new CCCallFunc(RemoveItemsPanel);

					CCSequence sequence = new CCSequence(act1, callFunc);
					itemsPanel.StopAllActions();
					itemsPanel.RunAction(sequence);
				}
			}
		}

		private void HideSpells(bool immediate)
		{
			HideOpacity(immediate);
			if (spellsPanel != null)
			{
				if (immediate)
				{
					RemoveSpellsPanel();
				}
				else
				{
					CCSize winSize = CCDirector.SharedDirector.WinSize;
					// Move it up outside screen, and then remove it when offscreen
					CCMoveTo action1 = new CCMoveTo(0.3f, new CCPoint(spellsPanel.PositionX, winSize.Height));
					CCEaseExponentialOut act1 = new CCEaseExponentialOut(action1);
					CCCallFunc callFunc = new CCCallFunc(RemoveSpellsPanel);

					CCSequence sequence = new CCSequence(act1, callFunc);
					spellsPanel.StopAllActions();
					spellsPanel.RunAction(sequence);
				}
			}
		}

		private void RemoveItemsPanel()
		{
			if (itemsPanel != null)
			{
				// Removes with cleanup, then nulls the field, so a second call, such as a pending
				// callback after an immediate removal, does nothing.
				RemoveChild(itemsPanel, true);
				itemsPanel = null;
			}
		}

		private void RemoveSpellsPanel()
		{
			if (spellsPanel != null)
			{
				RemoveChild(spellsPanel, true);
				spellsPanel = null;
			}
		}

		private void ShowInventory()
		{
			// Closes everything immediately, and that call resets Status to Normal, which is why
			// ShowingInventory must be set after it.
			HideAndUpdateEnabledActions(true);

			Status = ActionsPanelStatuses.ShowingInventory;

			btnInventory.Visible = btnInventory.Enabled = false;
			btnInventorySelected.Visible = btnInventorySelected.Enabled = true;


			// Opacity layer
			ShowOpacity();

			// Inventory view
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			itemsPanel = new GameCardsListPanel<GameCardItem>(SelectedHero.GetUsableItems());
			itemsPanel.ItemTapped += new GameCardsListPanel<GameCardItem>.CardTappedDelegate(itemsPanel_ItemTapped);
			itemsPanel.AnchorPoint = new CCPoint(0, 0f);
			// Anchor (0,0) with x = 85% of the window width minus the list width puts the list's
			// right edge at 85% of the screen.
			float x = winSize.Width * 0.85f - itemsPanel.ContentSize.Width;
			itemsPanel.Position = new CCPoint(x, winSize.Height); // Offscreen to up
			AddChild(itemsPanel);

			// Aligns the list's top with the screen's top, but never goes below 0: with H 720 a
			// 500 high list stops at 220, and a 900 high list stops at 0 with its top clipped.
			float panelFinalNonClippedYPosition = Math.Max(0, winSize.Height - itemsPanel.ContentSize.Height);
			// Items panel list moves from new item position to final target position, on top of the left end of screen
			CCMoveTo moveTo = new CCMoveTo(0.7f, new CCPoint(x, panelFinalNonClippedYPosition));
			CCEaseExponentialOut exponentialOut = new CCEaseExponentialOut(moveTo);

			itemsPanel.StopAllActions();
			itemsPanel.RunAction(exponentialOut);

			parentLayer.OpenedItemsList();
		}

		/// <summary>
		/// Acts only while the inventory is still open, so taps on a list already sliding away are
		/// ignored; the list starts closing before the event is raised with the card and its index.
		/// </summary>
		private void itemsPanel_ItemTapped(GameCardItem item, int idx)
		{
			if (Status == ActionsPanelStatuses.ShowingInventory)
			{
				Status = ActionsPanelStatuses.Normal;

				HideAndUpdateEnabledActions();

				if (InventoryItemTapped != null)
				{
					InventoryItemTapped(item, idx);
				}
			}
		}

		/// <summary>
		/// Same sequence as ShowInventory for the hero's castable spells: close at once, set the
		/// status, swap to the selected twin, dim, slide in, then notify the parent layer.
		/// </summary>
		private void ShowSpells()
		{
			HideAndUpdateEnabledActions(true);

			Status = ActionsPanelStatuses.ShowingSpells;

			btnSpells.Visible = btnSpells.Enabled = false;
			btnSpellsSelected.Visible = btnSpellsSelected.Enabled = true;


			// Opacity layer
			ShowOpacity();

			// Spells view
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			spellsPanel = new GameCardsListPanel<GameCardSpell>(SelectedHero.GetCastableSpells());
			spellsPanel.ItemTapped += new GameCardsListPanel<GameCardSpell>.CardTappedDelegate(spellsPanel_ItemTapped);
			spellsPanel.AnchorPoint = new CCPoint(0f, 0f);
			float x = winSize.Width * 0.85f - spellsPanel.ContentSize.Width;
			spellsPanel.Position = new CCPoint(x, winSize.Height); // Offscreen to up
			AddChild(spellsPanel);

			float panelFinalNonClippedYPosition = Math.Max(0, winSize.Height - spellsPanel.ContentSize.Height);
			// Spells panel list moves from new item position to final target position, on top of the left end of screen
			CCMoveTo moveTo = new CCMoveTo(0.7f, new CCPoint(x, panelFinalNonClippedYPosition));
			CCEaseExponentialOut exponentialOut = new CCEaseExponentialOut(moveTo);

			spellsPanel.StopAllActions();
			spellsPanel.RunAction(exponentialOut);

			parentLayer.OpenedSpellsList();
		}

		/// <summary>
		/// Ignored once Status has left ShowingSpells; otherwise it closes the list, then raises
		/// SpellTapped with the card and its index.
		/// </summary>
		private void spellsPanel_ItemTapped(GameCardSpell item, int idx)
		{
			if (Status == ActionsPanelStatuses.ShowingSpells)
			{
				Status = ActionsPanelStatuses.Normal;

				HideAndUpdateEnabledActions();

				if (SpellTapped != null)
				{
					SpellTapped(item, idx);
				}
			}
		}

		#endregion

		#region Common actions

		/// <summary>
		/// Returns true only when a list was open, closing it without animation, so a caller can
		/// tell whether the call consumed anything.
		/// </summary>
		public bool CloseActionsList()
		{
			if (Status != ActionsPanelStatuses.Normal)
			{
				HideAndUpdateEnabledActions(true);
				return true;
			}
			return false;
		}

		#endregion

		#region Indicators

		/// <summary>
		/// Clamped at 0, e.g. turn 7 of 10 shows 3, and turn 12 of 10 shows 0; the first call
		/// reveals both labels, and nothing here hides them again.
		/// </summary>
		public void UpdateTurnsLimit(int currentTurn, int turnLimit)
		{
			int remainingTurns = Math.Max(0, turnLimit - currentTurn);

			turnsLeftValueLabel.Visible = true;
			turnsLeftDescLabel.Visible = true;

			turnsLeftValueLabel.Text = (remainingTurns).ToString();
		}

		#endregion
	}
}
