/*
 * Runs the spell shop screen, which has buy and sell modes switched from the toolbar; each switch
 * rebuilds the list and details panels from scratch. Unlike the equipment shop, there is no
 * category panel: the buy list is filled directly with all purchasable spells. Tapping a spell
 * shows it in the details panel, and that panel's action opens a confirmation dialog. The dialog's
 * close handler performs the trade, updates gold and reloads the list, with confirmDlg and
 * confirmingItem carrying state between the tap and the close.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Services.Logging;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.IAP;
using Zenvodor.XQuest2Base.Scenes.Panels;

namespace Zenvodor.XQuest2Base.Scenes.ShopSpells
{
	public class ShopSpellsLayer : BaseTitleBarLayer
	{
		#region Private variables

		const int BTN_IDX_BUY = 0;
		const int BTN_IDX_SELL = 1;

		/// <summary>
		/// Non-null only while a dialog is open; BackButtonPressed closes it instead of leaving the
		/// screen.
		/// </summary>
		ConfirmDialog confirmDlg;

		/// <summary>
		/// Set only for the gold-purchase and sell dialogs.
		/// </summary>
		GameCardSpell confirmingItem;

		CCNode mainContainer;
		SpellListPanel listPanel;
		SpellDetailsPanel detailsPanel;

		bool isSellingSpell = false;

		#endregion

		public ShopSpellsLayer()
		{
			CreateBackground();

			CreateStdTitleBar(true, true,
				new ToolbarButton[] {
					new ToolbarButton(XRes.shopMenuBuy, true),
					new ToolbarButton(XRes.shopMenuSell, true),
				});

			CreateContents();

			SetToolbarButtonSelected(BTN_IDX_BUY);
		}

		public override void OnBackButtonTap(object sender)
		{
			if (!BackButtonPressed())
				base.OnBackButtonTap(sender);
		}

		public bool BackButtonPressed()
		{
			if (confirmDlg != null)
			{
				confirmDlg.Close(false);
				return true;
			}

			return false;
		}

		public override void ToolbarButtonTap(int buttonIdx)
		{
			try
			{
				// Rebuilding is skipped during scene transitions.
				if (!IsInTransition)
				{
					if (buttonIdx == BTN_IDX_BUY)
					{
						ReloadItemsList(false);
					}
					else if (buttonIdx == BTN_IDX_SELL)
					{
						ReloadItemsList(true);
					}
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
		}

		void CreateContents()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			mainContainer = new CCNode();
			mainContainer.ContentSize = winSize;
			AddChild(mainContainer);

			CreateItemsListPanel();
		}

		void CreateItemsListPanel()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			float usableH = GetUsableHeight();

			listPanel = null;
			detailsPanel = null;

			// _y and _h are passed in swapped argument positions, so the list is 87% of usable
			// height tall (600 gives 522) and placed at 15% (90), the same layout the equipment
			// shop uses.
			float _y = usableH - (usableH * 0.13f);
			float _h = (usableH * 0.15f);
			float _x = winSize.Width * 0.005f;
			float _w = winSize.Width * 0.66f;

			if (isSellingSpell)
			{
				listPanel = new SpellListPanel(
					SpellListPanel.ItemsListTypes.MarketSell,
					CardsHelper.GetSellableSpells(),
					_w, _y,
					_x, _h);
			}
			else
			{
				listPanel = new SpellListPanel(
					SpellListPanel.ItemsListTypes.MarketPurchase,
					CardsHelper.GetPurchasableSpells(),
					_w, _y,
					_x, _h);
			}

			listPanel.ItemTapped += listPanel_ItemTapped;
			mainContainer.AddChild(listPanel, 1);

			// The details panel sits right of the list; for a 1000-wide window it is 340 wide at x
			// 640.
			_y = (usableH);
			_w = winSize.Width * 0.34f;
			_x = winSize.Width - _w - winSize.Width * 0.02f;
			_h = usableH * 0.85f;
			detailsPanel = new SpellDetailsPanel(_w, _h, _x, _y);
			detailsPanel.ActionTapped += detailsPanel_ActionTapped;
			mainContainer.AddChild(detailsPanel);

			// Selecting the first spell fills the details panel right after each rebuild.
			listPanel.SelectFirstSpell();
		}

		void ReloadItemsList(bool isSelling)
		{
			isSellingSpell = isSelling;

			// Cleanup drops both panels before CreateItemsListPanel replaces them for the new
			// mode.
			mainContainer.RemoveAllChildrenWithCleanup(true);

			CreateItemsListPanel();
		}

		/// <summary>
		/// idx is unused, so handlers can pass null and 0 to clear the details panel.
		/// </summary>
		void listPanel_ItemTapped(GameCardSpell item, int idx)
		{
			detailsPanel.SetCurrentItem(item, (isSellingSpell ?
				SpellDetailsPanel.SpellDetailsModes.SellShopItem :
				SpellDetailsPanel.SpellDetailsModes.BuyShopItem), false);
		}

		void detailsPanel_ActionTapped(GameCardSpell item, SpellDetailsPanel.SpellDetailsModes detailMode)
		{
			if (!isSellingSpell)
			{
				// Buy spell
				if (CardsHelper.IsSpellPurchasable(item))
				{
					// Buy with gold
					if (XQContext.Slot.PlayerGold >= item.GoldCost)
					{
						confirmingItem = item;

						// Dialogs at z-order 999 sit above the panels.
						confirmDlg = new ConfirmDialog(GetConfirmPurchaseMessage(item), 35);
						confirmDlg.InitDialog(80f, 70f);
						confirmDlg.DialogClosed += buyConfirmDlg_DialogClosed;
						AddChild(confirmDlg, 999);
					}
					// Try buying with IAP
					else
					{
						if (IAPHelper.IsIAPAvailable())
						{
							confirmDlg = new ConfirmDialog(XRes.shopNotEnoughGold);
							confirmDlg.InitDialog(60f, 60f);
							confirmDlg.DialogClosed += iapConfirmDlg_DialogClosed;
							AddChild(confirmDlg, 999);
						}
						else
						{
							confirmDlg = new ConfirmDialog(XRes.shopNotEnoughGoldNoIAP, 25, true);
							confirmDlg.InitDialog(60f, 60f);
							confirmDlg.DialogClosed += noIapConfirmDlg_DialogClosed;
							AddChild(confirmDlg, 999);
						}
					}
				}
			}
			else
			{
				// Sell spell
				if (CardsHelper.IsSpellSellable(item))
				{
					confirmingItem = item;

					confirmDlg = new ConfirmDialog(GetConfirmSellMessage(item), 30);
					confirmDlg.InitDialog(70f, 70f);
					confirmDlg.DialogClosed += sellConfirmDlg_DialogClosed;
					AddChild(confirmDlg, 999);
				}
			}
		}

		/// <summary>
		/// The initial " " keeps the result non-empty if the first line fails; the level line
		/// appears only above level 1, and costs get group separators, e.g. 12500 as "12,500".
		/// </summary>
		string GetConfirmPurchaseMessage(GameCardSpell item)
		{
			string message = " ";
			try
			{
				message = XRes.shopBuyConfirm1 + "\n";
				message += CardsHelper.GetAllowedHeroesString(item) + "\n";

				if (item.MinHeroLevel > 1)
					message += UIHelper.FormatString(XRes.shopBuyConfirm2, item.MinHeroLevel) + "\n";

				message += UIHelper.FormatString(XRes.shopBuyConfirm3, item.GoldCost.ToString("#,##0"));
			}
			catch (Exception ex)
			{
				CCLog.Log("Error building message: " + ex);
			}
			return message;
		}

		/// <summary>
		/// Empty output is replaced by " ", and the warning appears only when heroes hold the
		/// spell.
		/// </summary>
		string GetConfirmSellMessage(GameCardSpell item)
		{
			string message = "";
			try
			{
				string equippedHeroes = CardsHelper.GetEquippedHeroesString(item);
				if (!string.IsNullOrEmpty(equippedHeroes))
				{
					message = XRes.shopSellConfirmWarning + " " + equippedHeroes + "\n";
				}

				message += UIHelper.FormatString(XRes.shopSellConfirm, item.GetSellCost().ToString("#,##0"));
			}
			catch (Exception ex)
			{
				CCLog.Log("Error building message: " + ex);
			}

			if (string.IsNullOrEmpty(message))
				message = " ";

			return message;
		}

		/// <summary>
		/// The finally resets both fields even when the purchase throws.
		/// </summary>
		void buyConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result && confirmingItem != null)
				{
					XQContext.BuySpell(confirmingItem);
					UpdateTitlebarValues();
					UIHelper.PlayEffect("sounds/sfx/sfx_coins");

					listPanel.ReloadItemsList(CardsHelper.GetPurchasableSpells());

					// A false result from SelectFirstSpell leads to a null item in the details
					// panel so a bought spell is not left shown.
					if (!listPanel.SelectFirstSpell())
						listPanel_ItemTapped(null, 0);

					// Logging failures are swallowed so they cannot trigger the error handler
					// after a completed purchase.
					try
					{
						string eventData = confirmingItem.SpellType.ToString();
						LogHelper.LogEvent("SPELL_BUY", eventData);
					}
					catch { }
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
			finally
			{
				confirmDlg = null;
				confirmingItem = null;
			}
		}

		void sellConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result && confirmingItem != null)
				{
					XQContext.SellSpell(confirmingItem);
					UpdateTitlebarValues();
					UIHelper.PlayEffect("sounds/sfx/sfx_coins");

					listPanel.ReloadItemsList(CardsHelper.GetSellableSpells());

					if (!listPanel.SelectFirstSpell())
						listPanel_ItemTapped(null, 0);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
			finally
			{
				confirmDlg = null;
				confirmingItem = null;
			}
		}

		void iapConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result)
				{
					// Go to IAP
					var nextScene = new IAPScene(IAPLayer.IAPLayerModes.Consumable);
					NavigateTo(nextScene, true);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
			finally
			{
				confirmDlg = null;
			}
		}
		/// <summary>
		/// The no-IAP dialog is informational, so closing it only clears the marker.
		/// </summary>
		void noIapConfirmDlg_DialogClosed(bool result)
		{
			confirmDlg = null;
		}
	}
}
