/*
 * Shows a hero's spell slots as a single row of square buttons and tracks which one is selected.
 * The panel builds one HeroesHubEquippedSpellsPanelItem per slot, up to the hero's maximum, and
 * fills the slots in order from the hero's spell list; empty slots show a disabled holder. Tapping
 * a filled slot calls back into the panel, which clears the other selections, marks that slot and
 * raises ItemTapped with the slot index and spell. UpdateAll and UpdateAndSelectSlot re-read the
 * hero's spells after they change.
 */
using System;
using System.Collections.Generic;
using Cocos2D;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Game.Items;

using CocosDenshion;

using Microsoft.Xna.Framework;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class HeroesHubEquippedSpellsPanel : CCNodeRGBA
	{
		public delegate void ItemTappedDelegate(int slotIndex, GameCardSpell item);
		public event ItemTappedDelegate ItemTapped;

		// --- Members ----
		private Dictionary<int, GameCardSpell> equippedSpells;
		/// <summary>
		/// Buttons keyed by slot index from 0, matching the keys of equippedSpells.
		/// </summary>
		private Dictionary<int, HeroesHubEquippedSpellsPanelItem> buttons;
		private Hero hero;

		// --- Constructors + Init ---
		public HeroesHubEquippedSpellsPanel(Hero hero, float maxWidth, float x, float y)
		{
			this.hero = hero;

			this.AnchorPoint = new CCPoint(0, 1f);
			this.Position = new CCPoint(x, y);
			this.CascadeOpacityEnabled = true;
			LoadSpells();
			CreateContents(maxWidth);
		}

		private void LoadSpells()
		{
			equippedSpells = new Dictionary<int, GameCardSpell>();
			// Every slot up to the hero's maximum starts empty, and spells then fill slots 0, 1,
			// ... in list order. Assigning by index adds a key when the hero has more spells than
			// slots, so the row then grows past the maximum.
			for (int i = 0; i < hero.GetMaxSpellSlots(); i++)
			{
				equippedSpells.Add(i, null);
			}
			if (hero != null)
			{
				List<GameCardSpell> heroSpells = hero.Spells;
				if (heroSpells != null)
				{
					for (int i = 0; i < heroSpells.Count; i++)
					{
						equippedSpells[i] = heroSpells[i];
					}
				}
			}
		}

		private void CreateContents(float maxWidth)
		{
			// Slot side divides the width by the slot count, but never by less than 8. Example:
			// width 400 with 5 slots gives 50 and leaves the row shorter than maxWidth, while 10
			// slots give 40.
			float wh = maxWidth / Math.Max(equippedSpells.Count, 8);
			this.ContentSize = new CCSize(maxWidth, wh);

			// Slots are centre-anchored, so the first centre is half a side in from the left and
			// each next one a full side further.
			float bgStartX = wh / 2f;
			float x = bgStartX;
			float y = wh / 2f;

			buttons = new Dictionary<int, HeroesHubEquippedSpellsPanelItem>();
			HeroesHubEquippedSpellsPanelItem button;
			foreach (int equippedSpellIdx in equippedSpells.Keys)
			{
				button = new HeroesHubEquippedSpellsPanelItem(this, equippedSpellIdx, equippedSpells[equippedSpellIdx], wh, x, y);
				base.AddChild(button);
				buttons[equippedSpellIdx] = button;
				x += wh;
			}
		}

		public void UnselectAll()
		{
			foreach (HeroesHubEquippedSpellsPanelItem button in buttons.Values)
			{
				button.IsSelected = false;
			}
		}

		public bool SelectFirstSpell()
		{
			// Uses slot 0 only: returns false without selecting when that slot is empty, even if
			// later slots hold spells.
			return SelectEquippedSpell(buttons[0]);
		}

		public bool SelectEquippedSpell(HeroesHubEquippedSpellsPanelItem item)
		{
			// Empty slots cannot be selected; the current selection is left unchanged and false is
			// returned.
			if (item.Spell != null)
			{
				// Clearing all the slots first keeps at most one slot highlighted.
				UnselectAll();
				item.IsSelected = true;

				if (ItemTapped != null)
				{
					ItemTapped(item.SlotIndex, item.Spell);
				}
				return true;
			}
			return false;
		}

		public void UpdateAll()
		{
			for (int j = 0; j < buttons.Count; j++)
			{
				// Re-reads the hero's spells by position and clears slots beyond the list.
				// Selection flags are kept and redrawn by SetSpell.
				if (j < hero.Spells.Count)
				{
					buttons[j].SetSpell(hero.Spells[j]);
				}
				else
				{
					buttons[j].SetSpell(null);
				}
			}
		}

		public void UpdateAndSelectSlot(int slotIndex)
		{
			// slotIndex must be valid in both buttons and hero.Spells. The slot is refreshed, then
			// selected, which raises ItemTapped only if the new spell is not null.
			buttons[slotIndex].SetSpell(hero.Spells[slotIndex]);
			SelectEquippedSpell(buttons[slotIndex]);
		}
	}

	public class HeroesHubEquippedSpellsPanelItem : CCNode
	{
		public int SlotIndex;
		public GameCardSpell Spell;
		private HeroesHubEquippedSpellsPanel parentPanel;
		private CCSprite holderSymbolBg;
		private CCNode equippedSpellHolder;
		private CCSprite equippedHolderBg;
		private CCSprite equippedHolderSelectedBg;
		private CCSprite holderBg;
		private CDControlButton mainButton;

		/// <summary>
		/// Setting IsSelected redraws the holder backgrounds immediately.
		/// </summary>
		private bool _isSelected;
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				UpdateSelected();
			}
		}

		public HeroesHubEquippedSpellsPanelItem(HeroesHubEquippedSpellsPanel parentPanel, int idx, GameCardSpell equip, float wh, float x, float y)
		{
			this.parentPanel = parentPanel;
			this.SlotIndex = idx;
			this.Spell = equip;

			this.ContentSize = new CCSize(wh, wh);
			this.Position = new CCPoint(x, y);
			this.AnchorPoint = new CCPoint(0.5f, 0.5f);

			CreateContents();
			SetSpell(equip);
		}
		
		private void CreateContents()
		{
			// The square button takes the taps, and every holder sprite is added to it as a child;
			// zoom on touch is turned off.
			mainButton = UIHelper.CreateSquareSizeButton("backgrounds/bg-empty", ContentSize.Width, ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.ZoomOnTouchDown = false;
			mainButton.OnButtonTap += this.mainButton_OnButtonTap;
			base.AddChild(mainButton);

			holderBg = new CCSprite(UIHelper.CI("controls/equip-holder-normal"));
			holderBg.Scale = ContentSize.Width / holderBg.ContentSize.Width;
			holderBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
			holderBg.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.AddChild(holderBg);
			
			float spellHolderWH = ContentSize.Width * 0.85f;
			holderSymbolBg = new CCSprite(UIHelper.CI("controls/spell-holder-symbol"));
			holderSymbolBg.Scale = spellHolderWH / holderSymbolBg.ContentSize.Width;
			holderSymbolBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
			holderSymbolBg.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.AddChild(holderSymbolBg);

			// Container for the spell icon, so SetSpell can swap icons by clearing it without
			// touching the holder sprites. It is added before the two frame sprites, so they draw
			// above the icon.
			equippedSpellHolder = new CCNode();
			equippedSpellHolder.ContentSize = ContentSize;
			equippedSpellHolder.AnchorPoint = new CCPoint(0.5f, 0.5f);
			equippedSpellHolder.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.AddChild(equippedSpellHolder);

			equippedHolderBg = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
			equippedHolderBg.Scale = ContentSize.Width / equippedHolderBg.ContentSize.Width;
			equippedHolderBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
			equippedHolderBg.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.AddChild(equippedHolderBg);

			equippedHolderSelectedBg = new CCSprite(UIHelper.CI("controls/item-icon-holder-selected"));
			equippedHolderSelectedBg.Scale = ContentSize.Width / equippedHolderSelectedBg.ContentSize.Width;
			equippedHolderSelectedBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
			equippedHolderSelectedBg.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainButton.AddChild(equippedHolderSelectedBg);
		}

		public void SetSpell(GameCardSpell heroSpell)
		{
			Spell = heroSpell;
			try
			{
				// The old icon is removed first so a slot never shows two icons; an empty spell
				// leaves the holder blank.
				equippedSpellHolder.RemoveAllChildren();
				if (Spell != null)
				{
					// The icon is 92% of the slot side, slightly smaller than the frames, which
					// are sized to the full side.
					float spellIconWH = ContentSize.Width * 0.92f;
					CCSprite spellIcon = new CCSprite(UIHelper.CI(Spell.GetImageFileName()));
					spellIcon.Scale = spellIconWH / spellIcon.ContentSize.Width;
					spellIcon.AnchorPoint = new CCPoint(0.5f, 0.5f);
					spellIcon.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
					equippedSpellHolder.AddChild(spellIcon);
				}
				UpdateSelected();
			}
			catch (Exception exc)
			{
				// Errors are only logged. Spell has already been replaced, so the slot keeps the
				// new value even if drawing failed.
				CCLog.Log("Error: " + exc);
			}
		}

		private void UpdateSelected()
		{
			// Empty slot: the button is disabled and only the normal holder is shown, whatever
			// _isSelected holds.
			if (Spell == null)
			{
				mainButton.Enabled = false;
				holderBg.Visible = true;
				equippedHolderBg.Visible = false;
				equippedHolderSelectedBg.Visible = false;
				return;
			}

			mainButton.Enabled = true;
			holderBg.Visible = false;
			// A filled slot shows exactly one of the two frames: the plain frame when unselected,
			// the selected frame otherwise.
			equippedHolderBg.Visible = !_isSelected;
			equippedHolderSelectedBg.Visible = !equippedHolderBg.Visible;
		}

		private void mainButton_OnButtonTap(object sender)
		{
			// Checked again here so an empty slot never reaches the panel.
			if (Spell != null)
			{
				parentPanel.SelectEquippedSpell(this);
			}
		}
	}
}
