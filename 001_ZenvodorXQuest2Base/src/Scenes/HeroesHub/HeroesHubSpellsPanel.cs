/*
 * Shows a hero's spells in three child panels: equipped slots along the top, a list of equippable
 * spells at lower left, and a details panel at right. SetHero rebuilds all three panels and picks
 * a first selection. Tapping either list clears the other list's selection and shows the spell in
 * the details panel, with a mode saying which list it came from. The details panel's action then
 * equips or unequips the spell on the hero and refreshes both lists. SetHero must run before any
 * handler, because the child panels are created there.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Panels;
using System;
using System.Collections.Generic;

namespace Zenvodor.XQuest2Base.Scenes.HeroesHub
{
	public class HeroesHubSpellsPanel : CCNode
	{
		private HeroesHubLayer.HeroesHubLayerModes heroesHubMode;
		Hero hero;

		//items panel
		HeroesHubEquippedSpellsPanel equippedSpellsPanel;
		SpellListPanel spellsItemsListPanel;

		//Details panel
		SpellDetailsPanel spellDetailsPanel;

		public HeroesHubSpellsPanel (HeroesHubLayer.HeroesHubLayerModes heroesHubMode, float width, float height, float x, float y)
		{
			this.heroesHubMode = heroesHubMode;
			this.ContentSize = new CCSize (width, height);
			this.Position = new CCPoint (x, y);
		}

		public void SetHero(Hero hero)
		{
			this.hero = hero;

			// Removing the old children first stops a repeated SetHero call from stacking a second
			// set of panels.
			this.RemoveAllChildrenWithCleanup (true);

			this.CreateContents ();

			// The first equipped spell is preferred; the list's first spell is selected only when
			// no equipped spell could be selected.
			if (!this.equippedSpellsPanel.SelectFirstSpell ()) {
				this.spellsItemsListPanel.SelectFirstSpell ();
			}
		}

		void CreateContents()
		{
			//Create Spells Items Panel
			var panelWidth = 0.95f * this.ContentSize.Width;
			var pX = 0.0f;
			var pY = this.ContentSize.Height;

			this.equippedSpellsPanel = new HeroesHubEquippedSpellsPanel (this.hero, panelWidth, pX, pY);
			this.equippedSpellsPanel.ItemTapped += equippedSpellsPanel_ItemTapped;
			this.AddChild (this.equippedSpellsPanel, 1);

			var equippedPanelHeight = this.equippedSpellsPanel.ContentSize.Height;

			// Layout works downward from the top edge: pY drops past the equipped panel plus a 2%
			// gap.
			pY -= equippedPanelHeight + 0.02f * this.ContentSize.Height;

			//create items panel
			var panelMarginX = 0.02f * this.ContentSize.Width;
			var panelMarginY = 0.02f * this.ContentSize.Height;

			panelWidth = 0.59f * this.ContentSize.Width;

			// With height 1000 and an equipped panel 200 high, the list height is 900 - 200 - 20 =
			// 680.
			var panelHeight = 0.90f * this.ContentSize.Height;
			panelHeight -= this.equippedSpellsPanel.ContentSize.Height;
			panelHeight -= 0.02f * this.ContentSize.Height;

			// Continuing that example, pY goes from 780 to 100, then back up by the 20 margin to
			// 120; pX moves 2% of the width to the left.
			pY -= panelHeight;
			pY += panelMarginY;
			pX -= panelMarginX;

			this.spellsItemsListPanel = new SpellListPanel (SpellListPanel.ItemsListTypes.Inventory, this.GetSpellsItems(), panelWidth, panelHeight, pX, pY);
			this.spellsItemsListPanel.ItemTapped += spellsItemsListPanel_ItemTapped;
			this.AddChild (this.spellsItemsListPanel, 1);

			//Create Details Panel
			panelWidth = 0.38f * this.ContentSize.Width;
			// The details panel is right-aligned with a 4% margin; at width 1000 that gives 1000 -
			// 380 - 40 = 580.
			pX = this.ContentSize.Width - panelWidth - 0.04f * this.ContentSize.Width;
			// This recomputes the 780 from the example without subtracting panelHeight, unlike the
			// list panel's pY.
			pY = this.ContentSize.Height - this.equippedSpellsPanel.ContentSize.Height - 0.02f * this.ContentSize.Height;

			this.spellDetailsPanel = new SpellDetailsPanel(panelWidth, panelHeight, pX, pY);
			this.spellDetailsPanel.ActionTapped += this.equipmentDetailsPanel_ActionTapped;
			this.AddChild (this.spellDetailsPanel);
		}

		List<GameCardSpell> GetSpellsItems()
		{
			// The flag is true only in the QuestHeroes mode.
			List<GameCardSpell> equipables = CardsHelper.GetEquippableSpells(this.hero, this.heroesHubMode == HeroesHubLayer.HeroesHubLayerModes.QuestHeroes);
			return equipables;
		}

		List<GameCardSpell> GetEquippedItems()
		{
			var equippeds = new List<GameCardSpell>();

			if (this.hero!=null)
				equippeds.AddRange(this.hero.Spells);

			return equippeds;
		}

		void equippedSpellsPanel_ItemTapped (int slotIndex, GameCardSpell item)
		{
			try{
				this.spellsItemsListPanel.UnselectAll ();
				this.spellDetailsPanel.SetCurrentItem (item, SpellDetailsPanel.SpellDetailsModes.EquippedItem, false);
			}
			catch(Exception e){
				XQHelper.HandleCommonError (e, this.Parent);
			}
		}

		void spellsItemsListPanel_ItemTapped (GameCardSpell item, int idx)
		{
			try{
				this.equippedSpellsPanel.UnselectAll ();
				this.spellDetailsPanel.SetCurrentItem (item, SpellDetailsPanel.SpellDetailsModes.InventoryItem, this.IsItemEquippable(item));
			}
			catch (Exception e){
				XQHelper.HandleCommonError (e, this.Parent);
			}
		}

		bool IsItemEquippable(GameCardSpell item)
		{
			// A MinHeroLevel of 1 or less never blocks; with MinHeroLevel 5 and CharLevel 3 the
			// spell is not equippable.
			if (item.MinHeroLevel > 1 && this.hero.CharLevel < item.MinHeroLevel) {
				return false;
			}

			return true;
		}

		void equipmentDetailsPanel_ActionTapped (GameCardSpell spell, SpellDetailsPanel.SpellDetailsModes detailMode)
		{
			try{
				//concrete equip/unequip action
				var newEquippedSlotIdx = -1;

				if (detailMode == SpellDetailsPanel.SpellDetailsModes.InventoryItem) {
					if (this.IsItemEquippable (spell)) {
						newEquippedSlotIdx = this.hero.EquipSpell (spell);
					}
				} else if (detailMode == SpellDetailsPanel.SpellDetailsModes.EquippedItem) {
					this.hero.UnequipSpell (spell);
				}

				//update panels data
				this.spellsItemsListPanel.ReloadItemsList (this.GetSpellsItems ());

				// After a successful equip the new slot is selected; otherwise all slots are
				// redrawn and selection falls back to the list's first spell.
				if (newEquippedSlotIdx >= 0) {
					this.equippedSpellsPanel.UpdateAndSelectSlot (newEquippedSlotIdx);
				} else {
					this.equippedSpellsPanel.UpdateAll ();
					this.spellsItemsListPanel.SelectFirstSpell ();
				}
			}
			 catch (Exception e){
				XQHelper.HandleCommonError (e, this.Parent);
			}
		}
	}
}
