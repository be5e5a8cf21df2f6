/*
 * Runs the equipment shop screen, which has a buy mode and a sell mode switched from the toolbar.
 * Each switch tears down the panels inside mainContainer and builds them again. In buy mode, a
 * category panel decides which purchasable items the list shows; in sell mode, the list holds
 * sellable equipment directly. Tapping a list item shows it in the details panel, and that panel's
 * action opens a confirmation dialog. The dialog's close handler then buys or sells the item,
 * refreshes the title bar and reloads the list, using confirmDlg and confirmingItem to carry the
 * dialog and its item between these steps.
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

namespace Zenvodor.XQuest2Base.Scenes.ShopEquip
{
	public class ShopEquipLayer : BaseTitleBarLayer
	{
		#region Private variables

		const int BTN_IDX_BUY = 0;
		const int BTN_IDX_SELL = 1;

		/// <summary>
		/// Non-null only while a shop dialog is open; every close handler resets it, and
		/// BackButtonPressed checks it to decide whether Back closes a dialog or leaves the screen.
		/// </summary>
		ConfirmDialog confirmDlg;

		/// <summary>
		/// Set only for the gold-purchase and sell dialogs, so the IAP and no-IAP handlers never
		/// read it.
		/// </summary>
		GameCardEquipment confirmingItem;

		CCNode mainContainer;
		HeroesHubEquippedEquipPanel equippedItemsPanel;
		EquipmentListPanel listPanel;
		EquipmentDetailsPanel detailsPanel;

		/// <summary>
		/// Last category tapped in the equipped-items panel; the buy handler reloads the list from
		/// it after a purchase, and rebuilding the panels does not reset it.
		/// </summary>
		XQConsts.EquipCategories currentCategory;
		bool isSellingEquipment = false;

		#endregion

		public ShopEquipLayer()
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
			// One Back press dismisses only the open dialog, closing it with a false result
			// instead of navigating away.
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
				// Taps during a scene transition are ignored so panels are not rebuilt while the
				// layer is arriving or leaving.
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

		/// <summary>
		/// Positions are fractions of window width and usable height; for a 1000-wide window the
		/// details panel is 340 wide at x = 1000 - 340 - 20 = 640, just right of the list panel
		/// spanning x 5 to 665.
		/// </summary>
		void CreateItemsListPanel()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			float usableH = GetUsableHeight();

			// Cleared first so the final selection step can tell, by equippedItemsPanel still
			// being null, that sell mode was built.
			equippedItemsPanel = null;
			listPanel = null;
			detailsPanel = null;

			if (isSellingEquipment)
			{

				// Build items list panel
				// (sell)
				{
					float _w = winSize.Width * 0.66f;
					float _h = usableH - (usableH * 0.13f);
					float _x = winSize.Width * 0.005f;
					float _y = (usableH * 0.15f);

					listPanel = new EquipmentListPanel(
						EquipmentListPanel.ItemsListTypes.MarketSell,
						CardsHelper.GetSellableEquipments(),
						_w, _h,
						_x, _y);
					listPanel.ItemTapped += listPanel_ItemTapped;
					mainContainer.AddChild(listPanel, 1);
				}
			}
			else
			{
				float _w, _h, _x, _y;

				// Build (only) equipped items panel
				{
					_w = winSize.Width * 0.62f;
					_x = winSize.Width * 0.02f;
					_h = (usableH);
					equippedItemsPanel = new HeroesHubEquippedEquipPanel(null, _w, _x, _h);
					equippedItemsPanel.ItemTapped += equippedItemsPanel_ItemTapped;
					mainContainer.AddChild(equippedItemsPanel);
				}
				
				// Build items list panel
				// (buy/crafts)
				{
					// Computed after the equipped panel exists because it subtracts that panel's
					// real height: usableH 600 with a 200-high panel gives 600 - 200 - 78 = 322.
					_h = usableH - equippedItemsPanel.ContentSize.Height - (usableH * 0.13f);

					_y = (usableH * 0.15f);
					_x = winSize.Width * 0.005f;
					_w = winSize.Width * 0.66f;
					// The buy list starts empty and is filled only by
					// equippedItemsPanel_ItemTapped once a category is chosen.
					listPanel = new EquipmentListPanel(
						EquipmentListPanel.ItemsListTypes.MarketPurchase,
						null,
						_w, _h,
						_x, _y);
					listPanel.ItemTapped += listPanel_ItemTapped;
					mainContainer.AddChild(listPanel, 1);
				}
			}

			// Build details panel
			{
				float _w = winSize.Width * 0.34f;
				float _h = usableH * 0.85f;
				float _y = (usableH);
				float _x = winSize.Width - _w - winSize.Width * 0.02f;
				detailsPanel = new EquipmentDetailsPanel(_w, _h, _x, _y);
				detailsPanel.ActionTapped += detailsPanel_ActionTapped;
				mainContainer.AddChild(detailsPanel);
			}

			// Buy mode starts by selecting a category, sell mode by selecting the first list item.
			if (equippedItemsPanel != null)
			{
				equippedItemsPanel.SelectFirstCategory();
			}
			else
			{
				listPanel.SelectFirstItem();
			}
		}

		/// <summary>
		/// The tapped item itself is unused; only its category drives the reload. When
		/// SelectFirstItem reports false, the details panel gets a null item so it stops showing an
		/// item from another category.
		/// </summary>
		void equippedItemsPanel_ItemTapped(XQConsts.EquipCategories equipCategory, GameCardEquipment item)
		{
			try
			{
				currentCategory = equipCategory;
				listPanel.ReloadItemsList(CardsHelper.GetPurchasableEquipments(equipCategory));

				if (!listPanel.SelectFirstItem())
					listPanel_ItemTapped(null, 0);
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
		}

		void ReloadItemsList(bool isSelling)
		{
			isSellingEquipment = isSelling;

			// Cleanup removes every panel, the details panel included, before fresh ones are built
			// for the new mode.
			mainContainer.RemoveAllChildrenWithCleanup(true);

			CreateItemsListPanel();
		}

		/// <summary>
		/// idx is unused, which lets other handlers call this with null and 0.
		/// </summary>
		void listPanel_ItemTapped(GameCardEquipment item, int idx)
		{
			detailsPanel.SetCurrentItem(item, isSellingEquipment ?
				EquipmentDetailsPanel.EquipmentDetailsModes.SellShopItem :
				EquipmentDetailsPanel.EquipmentDetailsModes.BuyShopItem, false);
		}

		void detailsPanel_ActionTapped(GameCardEquipment item, EquipmentDetailsPanel.EquipmentDetailsModes detailMode)
		{
			if (!isSellingEquipment)
			{
				// Buy equipment
				if (CardsHelper.IsEquipmentPurchasable(item))
				{
					// Buy with gold
					if (XQContext.Slot.PlayerGold >= item.GoldCost)
					{
						confirmingItem = item;

						// Dialogs use z-order 999 to sit above the panels.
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
				// Sell equipment
				if (CardsHelper.IsEquipmentSellable(item))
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
		/// Starts from " " so a failure on the first line still gives a non-empty message; a later
		/// failure returns the lines built so far. Costs get group separators, e.g. 12500 becomes
		/// "12,500" in an English culture.
		/// </summary>
		string GetConfirmPurchaseMessage(GameCardEquipment item)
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
		/// The warning line appears only when some hero holds the item; an empty result is replaced
		/// by " ".
		/// </summary>
		string GetConfirmSellMessage(GameCardEquipment item)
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
		/// The finally clears both fields even if the purchase throws, leaving the layer ready for
		/// a new dialog.
		/// </summary>
		void buyConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result && confirmingItem != null)
				{
					XQContext.BuyEquipment(confirmingItem);
					UpdateTitlebarValues();
					UIHelper.PlayEffect("sounds/sfx/sfx_coins");

					listPanel.ReloadItemsList(CardsHelper.GetPurchasableEquipments(currentCategory));

					if (!listPanel.SelectFirstItem())
						listPanel_ItemTapped(null, 0);

					// Logging runs in its own try so its failure cannot reach the common error
					// handler after a successful purchase.
					try
					{
						string eventData = confirmingItem.EquipmentType.ToString();
						LogHelper.LogEvent("EQUIP_BUY", eventData);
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
					XQContext.SellEquipment(confirmingItem);
					UpdateTitlebarValues();
					UIHelper.PlayEffect("sounds/sfx/sfx_coins");

					listPanel.ReloadItemsList(CardsHelper.GetSellableEquipments());

					if (!listPanel.SelectFirstItem())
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
		/// Closing the informational no-IAP dialog only clears the open-dialog marker.
		/// </summary>
		void noIapConfirmDlg_DialogClosed(bool result)
		{
			confirmDlg = null;
		}
	}
}
