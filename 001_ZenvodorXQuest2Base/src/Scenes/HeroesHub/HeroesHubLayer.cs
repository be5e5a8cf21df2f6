/*
 * Builds the heroes hub: a scrolling hero list on the left and, beside it, one stats, inventory or
 * spells panel chosen by the title-bar buttons. The hero tapped in the list is passed to the open
 * panel and to any panel created later, so switching tabs keeps the same hero. Tapping a hero that
 * is not enabled opens a purchase dialog, held in a field so the back button can close it. The
 * current slot is saved when the layer exits.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.IAP;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.HeroesHub
{
	public class HeroesHubLayer: BaseTitleBarLayer
	{
		#region CONSTS
		
		private const int BTN_IDX_HEROES		= 0;
		private const int BTN_IDX_EQUIPMENT		= 1;
		private const int BTN_IDX_SPELLS		= 2;

		#endregion

		#region ENUMS
		
		/// <summary>
		/// Selects the hero source: SlotHeroes lists the save slot's heroes, QuestHeroes those of
		/// the current quest.
		/// </summary>
		public enum HeroesHubLayerModes
		{
			SlotHeroes,
			QuestHeroes
		}
		
		#endregion

		#region DATA MEMBERS
		
		HeroesListPanel heroesListPanel;			//top list of heroes
		HeroesHubLayerModes layerMode;

		/// <summary>
		/// Last enabled hero tapped in the list; while null, new panels are created without a hero.
		/// </summary>
		Hero selectedHero;
		
		CharDetailsPanel heroDetailsPanel;			//stats screen for selected hero
		HeroesHubInventoryPanel inventoryPanel;		//inventory screen for selected hero
		HeroesHubSpellsPanel spellsPanel;			//spells screen for selected hero

		/// <summary>
		/// Set while a purchase dialog is open and cleared in its close handler; BackButtonPressed
		/// checks them.
		/// </summary>
		ConfirmDialog iapConfirmDlg;
		ConfirmDialog purchaseGameConfirmDlg;
		#endregion
		
		#region CONSTRUCTOR
		public HeroesHubLayer(HeroesHubLayerModes layerMode)
		{
			this.layerMode = layerMode;

			CreateBackground();
			CreateStdTitleBar(true,false,
				new ToolbarButton(XRes.heroesHubStatistics, true),
				new ToolbarButton(XRes.heroesHubEquipment, true),
				new ToolbarButton(XRes.heroesHubSpells, true));

			CreateContents();

        }
		#endregion

		#region METHODS

		public override void OnEnter()
		{
			base.OnEnter();

			// Reloading the list touches its first cell, which raises HeroTapped and selects a
			// hero for the panel built in the constructor; if that hero is not enabled, the
			// purchase dialog opens instead.
			RefreshHeroesList();
		}

        public override void OnExit()
        {
			SaveData();
            base.OnExit();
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
			// The IAP dialog is checked before the purchase-game one; each press closes at most
			// one dialog and returns true, so the caller skips its default back handling.
			if (iapConfirmDlg != null)
			{
				iapConfirmDlg.Close(false);
				return true;
			}
			
			if (purchaseGameConfirmDlg != null)
			{
				purchaseGameConfirmDlg.Close(false);
				return true;
			}

			return false;
		}

		private void CreateContents()
		{
			//create hero list (top)
			CreateHeroesListPanel();

			//create active panel (bottom)
			SetToolbarButtonSelected(0);
			// Opening index 0 starts on the stats panel; selectedHero is still null here, so it
			// starts empty until OnEnter selects a hero.
			ToolbarButtonTap(0);
		}

		private void RefreshHeroesList()
		{
			heroesListPanel.ReloadData();
		}

		public override void ToolbarButtonTap(int buttonIdx)
		{
			// Removing first keeps a single panel on screen; an index other than 0, 1 or 2 leaves
			// no panel.
			try
			{
				//remove current panel
				RemoveCurrentPanel();
				
				//create requested panel
				if (buttonIdx == BTN_IDX_HEROES)			//character screen, stats
					CreateHeroDetailsPanel();
				else if (buttonIdx == BTN_IDX_EQUIPMENT)	//inventory screen, equip
					CreateInventoryPanel();
                else if (buttonIdx == BTN_IDX_SPELLS)		//spells screen, equip
					CreateSpellsPanel();
			}
			catch(Exception e)
			{
				XQHelper.HandleCommonError(e, this);
			}
        }

		private void SaveDataCurrentPanel()
		{
			if (inventoryPanel != null || spellsPanel != null)
				SaveData();
		}
        
        private void SaveData()
		{
			XQContext.SaveCurrentSlot();
		}
		
		private void RemoveCurrentPanel()
		{
			// Fields are nulled after removal so the hero-tap handler only updates the panel being
			// shown.
			if (heroDetailsPanel != null)
			{
				this.RemoveChild(heroDetailsPanel, true);
				heroDetailsPanel = null;
			}

			if (inventoryPanel != null)
			{
				this.RemoveChild(inventoryPanel, true);
				inventoryPanel = null;
			}

			if (spellsPanel != null)
			{
				this.RemoveChild(spellsPanel, true);
				spellsPanel = null;
			}
		}

		private void CreateHeroesListPanel()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

            // On an 800-pixel-wide screen the list is 144 wide at x = -8.
            float panelWidth = winSize.Width / 100f * 18f;
			float containerHeight = GetUsableHeight();
			float x = -(winSize.Width / 100f * 1f);
			float y = 0f;

			heroesListPanel = new HeroesListPanel(this.layerMode, panelWidth, containerHeight, x, y, true);
			heroesListPanel.HeroTapped += new HeroesListPanel.HeroTappedDelegate(heroesListPanel_HeroTapped);
			this.AddChild(heroesListPanel);
		}
		
		private void CreateHeroDetailsPanel()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			
			// On 800x480 the details strip is 656 by 48 at x = 800 - 656 - 16 = 128, its top 2% of
			// screen height below the usable height.
			float detailsPanelWidth = winSize.Width / 100f * 82f;
			float detailsPanelHeight = winSize.Height * 0.1f;
			float y = GetUsableHeight() - winSize.Height * 0.02f - detailsPanelHeight;
			float x = winSize.Width - detailsPanelWidth - winSize.Width / 100f * 2f;

            //runes status - depends on the layer mode
			RuneStatus runeStatus = null;

			// Runes come from the slot, or from the current quest in QuestHeroes mode; outside
			// single play none are passed.
			if (XQContext.IsSinglePlay)
			{
				runeStatus = XQContext.Slot.Runes;
				if (layerMode == HeroesHubLayerModes.QuestHeroes)
					runeStatus = XQContext.Slot.CurrentQuestStatus.Runes;
			}

			heroDetailsPanel = new CharDetailsPanel(runeStatus, false, detailsPanelWidth, y, x, detailsPanelHeight);
			this.AddChild(heroDetailsPanel);

			if (selectedHero != null)
				heroDetailsPanel.SetHero(selectedHero);
		}

        private void CreateInventoryPanel()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			//right side
			float containerWidth = winSize.Width / 100f * 78f;
			float containerHeight = GetUsableHeight();
			// Inventory and spells share this layout: 78% of screen width with a 2% right margin,
			// e.g. 624 wide at x = 160 on 800 pixels.
			float x = winSize.Width - containerWidth - winSize.Width / 100f * 2f;
			float y = 0f; ;

			inventoryPanel = new HeroesHubInventoryPanel(this.layerMode, containerWidth, containerHeight, x, y);
			this.AddChild(inventoryPanel);

			if (selectedHero != null)
				inventoryPanel.SetHero(selectedHero);
		}

		private void CreateSpellsPanel()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			//right side
			float containerWidth = winSize.Width / 100f * 78f;
			float containerHeight = GetUsableHeight();
			float x = winSize.Width - containerWidth - winSize.Width / 100f * 2f;
			float y = 0f;

			spellsPanel = new HeroesHubSpellsPanel(this.layerMode, containerWidth, containerHeight, x, y);
			this.AddChild(spellsPanel);

			if (selectedHero != null)
				spellsPanel.SetHero(selectedHero);
		}

		private void heroesListPanel_HeroTapped(Hero hero, int idx)
		{
			try
			{
				// Disabled heroes leave selectedHero and the panels unchanged.
				if (hero.IsEnabled)
				{
					//show selected hero stats
					selectedHero = hero;
					if (heroDetailsPanel != null)
						heroDetailsPanel.SetHero(selectedHero);

					//show selected hero equipment
					if (inventoryPanel != null)
						inventoryPanel.SetHero(selectedHero);

					//show selected hero spells
					if (spellsPanel != null)
						spellsPanel.SetHero(selectedHero);
				}
				else
				{
					//show how to buy dialog
					ShowIAPDialog();
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, this);
			}
		}

		private void ShowIAPDialog()
		{
			// A demo build offers the full game; otherwise the IAP prompt appears only when IAP is
			// available and the build is not paid, and in any other case nothing is shown.
			if (XQContext.IsDemoVersion) //purchase game confirm dialog
			{
				purchaseGameConfirmDlg = new ConfirmDialog(XRes.heroesPurchaseGameConfirm, 35);
				purchaseGameConfirmDlg.InitDialog(80f, 80f);
				purchaseGameConfirmDlg.DialogClosed += new Action<bool>(purchaseGameConfirmDlg_DialogClosed);

				this.AddChild(purchaseGameConfirmDlg, 1000);
			}
			else if (IAPHelper.IsIAPAvailable() && !XQContext.IsPaidVersion) //iap confirm dialog
			{
				iapConfirmDlg = new ConfirmDialog(XRes.heroesHubIAPConfirm);
				iapConfirmDlg.InitDialog(70f, 70f);
				iapConfirmDlg.DialogClosed += new Action<bool>(iapConfirmDlg_DialogClosed);
				
				this.AddChild(iapConfirmDlg, 1000);
			}
		}


		void purchaseGameConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result)
				{
					PhoneHelper.OpenMarketplace(null);
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, this);
			}
			finally
			{
				// Cleared in finally so back stops treating the dialog as open even if the handler
				// throws.
				purchaseGameConfirmDlg = null;
			}
		}

		void iapConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result)
				{
					//navigate to hero upgrade
					IAPScene iapScene = new IAPScene(IAPLayer.IAPLayerModes.Durable);
					NavigateTo(iapScene, true);
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, this);
			}
			finally
			{
				iapConfirmDlg = null;
			}
		}

		#endregion
	}
}
