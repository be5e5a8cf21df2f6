/*
 * Runs a merchant dialog where the hero buys or sells either equipment or spells, plus general
 * items, and switches between a buy list and a sell list. ShopMode and the isBuying flag together
 * decide three things: which CardsHelper query LoadCards runs, which list mode the items panel
 * shows, and which mode a tapped card's details panel opens in. CreateContent builds the buttons,
 * the gold display and the panels. A tap on a list card then sets selectCard, and LoadItemDetails
 * fills and reveals the matching details panel. A buy or sell from a details panel goes through
 * XQContext, after which ReloadItemsList rebuilds the lists and clears the selection, and
 * UpdatePlayerGold refreshes the gold text.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using System;
using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameShopDialog : BaseDialog
    {
        /// <summary>
        /// Fixed at construction; it picks the dialog title, whether the equipment or the spell
        /// details panel is built, and which card lists are loaded.
        /// </summary>
        public enum GameShopModes
        {
            Equipment,
            Spells
        }

        private Hero Hero;
        private GameShopModes ShopMode;
        /// <summary>
        /// In equipment mode cardsSpells is never assigned, and in spells mode cardsEquipments is
        /// never assigned; only the list matching ShopMode is ever read.
        /// </summary>
        private List<GameCardEquipment> cardsEquipments;
        /// <summary>
        /// Shared by both modes; in sell mode AddPerksItems also prepends perk packs to it.
        /// </summary>
        private List<GameCardItem> cardsItems;
        private List<GameCardSpell> cardsSpells;
        private GameItemsListPanel itemsPanel;
        private GameEquipmentDetailsPanel equipDetailsPanel;
        private GameSpellDetailsPanel spellDetailsPanel;
        private GameItemDetailsPanel itemDetailsPanel;
        /// <summary>
        /// The card last tapped in the list; ReloadItemsList clears it so that no details panel
        /// shows a card that may have just been bought or sold.
        /// </summary>
        private GameCard selectCard;
        private CDControlButton btnSell;
        private CDControlButton btnBuy;
        private CDControlButton btnBuySelected;
        private CDControlButton btnSellSelected;
        /// <summary>
        /// True lists purchasable stock, false lists what the hero owns and can sell; the Buy and
        /// Sell buttons toggle it, and CheckItemsForHero sets it while probing.
        /// </summary>
        private bool isBuying;
        private CCLabelBMFontFit playerGoldLabel;

        /// <summary>
        /// Only stores the hero and mode; the panels are built later in CreateContent.
        /// </summary>
        public GameShopDialog(Hero hero, GameShopModes shopMode) : base(shopMode == GameShopModes.Equipment ?
                XRes.gameShopEquipmentTitle : XRes.gameShopSpellsTitle)
        {
            Hero = hero;
            ShopMode = shopMode;
        }

        /// <summary>
        /// Reports whether the shop has anything to offer. It first loads the buy lists and returns
        /// true if either the mode's list or the items list is non-empty. Only when both are empty
        /// does it switch to the sell lists and report whether anything can be sold. Example:
        /// nothing to buy and one sellable item leaves isBuying false and returns true, though
        /// CreateContent later resets isBuying to true.
        /// </summary>
        public bool CheckItemsForHero()
        {
            isBuying = true;
            LoadCards();
            if (ShopMode == GameShopModes.Equipment)
            {
                if (cardsEquipments.Count == 0 && cardsItems.Count == 0)
                {
                    // Nothing can be bought, so fall back to the sell lists; the shop is still
                    // worth opening if the hero has something to sell.
                    isBuying = false;
                    LoadCards();
                    return (cardsEquipments.Count > 0 || cardsItems.Count > 0);
                }
                return true;
            }
            else
            {
                if (cardsSpells.Count == 0 && cardsItems.Count == 0)
                {
                    isBuying = false;
                    LoadCards();
                    return (cardsSpells.Count > 0 || cardsItems.Count > 0);
                }
                return true;
            }
        }

        /// <summary>
        /// Replaces the card lists from CardsHelper according to ShopMode and isBuying. Buy lists
        /// depend on the level's merchant stock plus the hero's type and level; sell lists depend
        /// on what the level status and the hero already hold. GetPurchasableItems receives false
        /// in equipment mode and true in spells mode.
        /// </summary>
        private void LoadCards()
        {
            if (ShopMode == GameShopModes.Equipment)
            {
                if (isBuying) //Buy purchaseable equipments
                {
                    cardsEquipments = CardsHelper.GetMerchantEquipments(XQContext.Slot.LevelStatus.Equipments, Hero.HeroType, Hero.CharLevel);
                    cardsItems = CardsHelper.GetPurchasableItems(Hero.HeroType, Hero.CharLevel, false);
                }
                else //Sell equipments
                {
                    cardsEquipments = CardsHelper.GetSellableEquipments(XQContext.Slot.LevelStatus.Equipments);
                    cardsItems = CardsHelper.GetSellableItems(Hero.Items);
                    //Add perks packs as "items" to be able to sell them.
                    AddPerksItems();
                }
            }
            else
            {
                if (isBuying) //Buy purchaseable spells
                {
                    cardsSpells = CardsHelper.GetMerchantSpells(XQContext.Slot.LevelStatus.Spells, Hero.HeroType,
                            Hero.CharLevel);
                    cardsItems = CardsHelper.GetPurchasableItems(Hero.HeroType, Hero.CharLevel, true);
                }
                else //Sell spells
                {
                    cardsSpells = CardsHelper.GetSellableSpells(XQContext.Slot.LevelStatus.Spells);
                    cardsItems = CardsHelper.GetSellableItems(Hero.Items);
                    //Add perks packs as "items" to be able to sell them.
                    AddPerksItems();
                }
            }
        }

        /// <summary>
        /// Turns each unlocked perks pack holding at least one perk into a sellable item card, with
        /// its quantity set to the pack's perk count and its gold cost set to PerksValue. A null
        /// UnlockedItems, a null or empty PerksPacks, or packs with zero perks add nothing. Each
        /// card is inserted at index 0, so packs A then B end up listed as B, A, followed by the
        /// regular items.
        /// </summary>
        private void AddPerksItems()
        {
            if (XQContext.UnlockedItems != null)
            {
                if (XQContext.UnlockedItems.PerksPacks != null && XQContext.UnlockedItems.PerksPacks.Count > 0)
                {
                    for (int i = 0; i < XQContext.UnlockedItems.PerksPacks.Count; i++)
                    {
                        IAPPerksPack pack = XQContext.UnlockedItems.PerksPacks[i];
                        if (pack.PerksCount > 0)
                        {
                            cardsItems.Insert(0, new GameCardItem(CardsHelper.GetPerkCardType(pack.PerkType), 0)
                            {
                                PerkType = pack.PerkType,
                                CardsQuantity = pack.PerksCount,
                                GoldCost = pack.PerksValue
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A touch counts as inside when it hits the close, Buy or Sell button or a visible details
        /// panel; hidden panels are skipped. An exception during these checks makes it return
        /// false.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            try
            {
                if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch) ||
                    btnBuy != null && btnBuy.IsTouchInside(touch) ||
                    btnSell != null && btnSell.IsTouchInside(touch))
                {
                    return true;
                }
                else if (equipDetailsPanel != null && equipDetailsPanel.Visible && equipDetailsPanel.IsTouchInside(touch))
                {
                    return true;
                }
                else if (spellDetailsPanel != null && spellDetailsPanel.Visible && spellDetailsPanel.IsTouchInside(touch))
                {
                    return true;
                }
                else if (itemDetailsPanel != null && itemDetailsPanel.Visible && itemDetailsPanel.IsTouchInside(touch))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Lays out the dialog in four parts. Buy and Sell buttons sit at the top-left, and the
        /// gold amount is right-aligned at the top-right with its icon to its left. The item list
        /// fills the left 48% below that top row, and the details panels start just right of the
        /// centre. Each button has a selected-style twin at the same spot, and UpdateTopButtons
        /// decides which of each pair shows.
        /// </summary>
        protected override void CreateContent()
        {
            CCSize contSize = DialogRect.Size;
            float panelWidth = ContentRect.Size.Width * 0.9f;
            float topButtonHeight = ContentRect.Size.Height * 0.12f;
            // Example: a ContentRect of 1000 by 600 gives panelWidth 900, topButtonHeight 72,
            // buttons 252 wide and 61.2 high; the Buy centre is 126 from the left edge and the
            // Sell centre is 252 + 9 = 261 further right.
            float btnWidht = panelWidth * 0.28f; //Buttons width
            float btnHeight = topButtonHeight * 0.85f; //Botoes
            // x and y are button centres, with y half a button below the top edge; the gold label
            // and icon reuse this y so the whole top row lines up.
            float x = ContentRect.MinX + btnWidht / 2;
            float y = ContentRect.MaxY - btnHeight / 2;
            btnBuy = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidht, btnHeight, x, y, XRes.shopMenuBuy);
            btnBuy.OnButtonTap += new CCButtonTapDelegate(btnBuy_OnButtonTap);
            DialogPanel.AddChild(btnBuy);

            // Both buttons of a pair share one tap handler, and that handler ignores a tap that
            // would not change the mode.
            btnBuySelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnWidht, btnHeight, x, y, XRes.shopMenuBuy);
            btnBuySelected.Visible = false;
            btnBuySelected.OnButtonTap += new CCButtonTapDelegate(btnBuy_OnButtonTap);
            DialogPanel.AddChild(btnBuySelected);

            x += btnWidht + panelWidth * 0.01f;

            btnSell = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidht, btnHeight, x, y, XRes.shopMenuSell);
            btnSell.OnButtonTap += new CCButtonTapDelegate(btnSell_OnButtonTap);
            DialogPanel.AddChild(btnSell);

            btnSellSelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnWidht, btnHeight, x, y, XRes.shopMenuSell);
            btnSellSelected.Visible = false;
            btnSellSelected.OnButtonTap += new CCButtonTapDelegate(btnSell_OnButtonTap);
            DialogPanel.AddChild(btnSellSelected);

            // The dialog always opens in buy mode, whatever CheckItemsForHero left in isBuying.
            isBuying = true;
            UpdateTopButtons();

            float playerNameWidth = panelWidth * 0.4f;
            float playerNameHeight = topButtonHeight * 0.6f;
            x = ContentRect.MaxX;

            // Anchored at its right-middle, so the text grows leftward from the content's right
            // edge within 40% of the panel width and 60% of the top row height.
            playerGoldLabel = new CCLabelBMFontFit("0,000,000", "fonts/std-main-font-export.fnt", playerNameWidth, playerNameHeight);
            playerGoldLabel.AnchorPoint = new CCPoint(1, 0.5F);
            playerGoldLabel.Position = new CCPoint(x, y);
            DialogPanel.AddChild(playerGoldLabel);

            // The icon is placed left of the label using the label's width at this point, before
            // UpdatePlayerGold sets the real amount; it is never repositioned afterwards.
            x = playerGoldLabel.Position.X - playerGoldLabel.ContentSizeInPixels.Width - panelWidth * 0.01f;
            float goldSide = topButtonHeight * 0.9f;
            CCSprite goldImage = new CCSprite(UIHelper.CI("controls/icon-gold"));
            // Scaled uniformly so the icon's width equals 90% of the top row height.
            goldImage.Scale = goldSide / (goldImage.ContentSize.Width);
            goldImage.AnchorPoint = new CCPoint(1, 0.5F);
            goldImage.Position = new CCPoint(x, y);
            DialogPanel.AddChild(goldImage);

            // The list spans from the left edge to 48% of the width; the details panels start at
            // 52% and are also 48% wide.
            float listsPanelWidth = ContentRect.Size.Width * 0.48f;
            float imagesPanelsHeight = ContentRect.Size.Height - topButtonHeight;
            x = ContentRect.MinX;
            y = ContentRect.MaxY - topButtonHeight;
            itemsPanel = new GameItemsListPanel(Hero, listsPanelWidth, imagesPanelsHeight, x, y);
            itemsPanel.ContentSize = new CCSize(listsPanelWidth, imagesPanelsHeight);
            itemsPanel.AnchorPoint = new CCPoint(0, 1);
            itemsPanel.Position = new CCPoint(x, y);
            itemsPanel.ItemCardTapped += new GameItemsListPanel.ItemCardTappedDelegate(itemsPanel_ItemCardTapped);
            DialogPanel.AddChild(itemsPanel);

            x = ContentRect.Center.X + ContentRect.Size.Width * 0.02f;
            // Only one of the equipment and spell details panels is created, so the other field
            // stays null; that is why UpdateDetailsMode and IsTouchInsideDialog null-check them.
            if (ShopMode == GameShopModes.Equipment)
            {
                equipDetailsPanel = new GameEquipmentDetailsPanel(Hero, listsPanelWidth, imagesPanelsHeight, x, y);
                equipDetailsPanel.ActionTapped += new GameEquipmentDetailsPanel.ActionTappedDelegate(equipDetailsPanel_ActionTapped);
                DialogPanel.AddChild(equipDetailsPanel);
            }
            else
            {
                spellDetailsPanel = new GameSpellDetailsPanel(listsPanelWidth, imagesPanelsHeight, x, y);
                spellDetailsPanel.ActionTapped += new GameSpellDetailsPanel.ActionTappedDelegate(spellDetailsPanel_ActionTapped);
                DialogPanel.AddChild(spellDetailsPanel);
            }

            // The item details panel exists in both modes and shares the spot of the equipment or
            // spell panel; UpdateDetailsMode keeps only one of them visible.
            itemDetailsPanel = new GameItemDetailsPanel(listsPanelWidth, imagesPanelsHeight, x, y);
            itemDetailsPanel.ActionTapped += new GameItemDetailsPanel.ActionTappedDelegate(itemDetailsPanel_ActionTapped);
            DialogPanel.AddChild(itemDetailsPanel);
            // Both calls use playerGoldLabel and itemsPanel, so they must run after those are
            // created.
            UpdatePlayerGold();
            ReloadItemsList();
        }

        /// <summary>
        /// Buying needs enough gold and a free spell slot on the hero; if either check fails, a
        /// toast names the problem and the lists stay as they were. Selling goes straight to
        /// XQContext. On success the lists are reloaded and the gold text refreshed. Unlike the
        /// other two handlers, an exception here also closes the dialog.
        /// </summary>
        private void spellDetailsPanel_ActionTapped(GameCardSpell item, GameSpellDetailsPanel.SpellDetailsModes detailMode)
        {
            try
            {
                bool error = false;
                if (detailMode == GameSpellDetailsPanel.SpellDetailsModes.BuyShopItem)
                {
                    // The comparison is inclusive: 120 gold buys a spell costing 120.
                    if (XQContext.Slot.LevelStatus.PlayerGold >= item.GoldCost)
                    {
                        if (Hero.HasSpellSlotsAvailable(item))
                        {
                            XQContext.BuySpell(item, Hero);
                        }
                        else
                        {
                            error = true;
                            (Parent as GameLayer).ShowToastMessage(XRes.gameShopNoSlots);
                        }
                    }
                    else
                    {
                        error = true;
                        (Parent as GameLayer).ShowToastMessage(XRes.gameShopNoGold);
                    }
                }
                else
                {
                    XQContext.SellSpell(item, Hero);
                }
                if (!error)
                {
                    ReloadItemsList();
                    UpdatePlayerGold();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, Parent);
                Close(false);
            }
        }

        /// <summary>
        /// Same flow as the spell handler, except that buying checks only gold, with no slot check,
        /// and an exception is reported without closing the dialog.
        /// </summary>
        private void equipDetailsPanel_ActionTapped(GameCardEquipment item, GameEquipmentDetailsPanel.EquipmentDetailsModes detailMode)
        {
            try
            {
                bool error = false;
                if (detailMode == GameEquipmentDetailsPanel.EquipmentDetailsModes.BuyShopItem)
                {
                    if (XQContext.Slot.LevelStatus.PlayerGold >= item.GoldCost)
                    {
                        XQContext.BuyEquipment(item, Hero);
                    }
                    else
                    {
                        error = true;
                        (Parent as GameLayer).ShowToastMessage(XRes.gameShopNoGold);
                    }
                }
                else
                {
                    XQContext.SellEquipment(item, Hero);
                }
                if (!error)
                {
                    ReloadItemsList();
                    UpdatePlayerGold();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, Parent);
            }
        }

        /// <summary>
        /// Buying needs gold and free inventory space on the hero. Perk packs listed in sell mode
        /// are GameCardItem cards, so they also arrive here and are sold through
        /// XQContext.SellItem.
        /// </summary>
        private void itemDetailsPanel_ActionTapped(GameCardItem item,
                GameItemDetailsPanel.GameItemDetailsModes detailMode)
        {
            try
            {
                bool error = false;
                if (detailMode == GameItemDetailsPanel.GameItemDetailsModes.BuyShopItem)
                {
                    if (XQContext.Slot.LevelStatus.PlayerGold >= item.GoldCost)
                    {
                        if (Hero.HasSpaceForMoreItems())
                        {
                            XQContext.BuyItem(item, Hero);
                        }
                        else
                        {
                            error = true;
                            (Parent as GameLayer).ShowToastMessage(XRes.gameShopInventoryFull);
                        }
                    }
                    else
                    {
                        error = true;
                        (Parent as GameLayer).ShowToastMessage(XRes.gameShopNoGold);
                    }
                }
                else
                {
                    XQContext.SellItem(item, Hero);
                }
                if (!error)
                {
                    ReloadItemsList();
                    UpdatePlayerGold();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, Parent);
            }
        }

        /// <summary>
        /// Called after every mode switch and every successful transaction. It reloads the lists,
        /// clears the selection, hides all details panels, hands the lists to the items panel in
        /// the matching mode and asks the panel to select its first entry.
        /// </summary>
        private void ReloadItemsList()
        {
            LoadCards();
            // Cleared before UpdateDetailsMode runs so that every details panel is hidden.
            selectCard = null;
            UpdateDetailsMode();
            if (ShopMode == GameShopModes.Equipment)
            {
                if (isBuying)
                {
                    itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.MarketEquipmentPurchase, cardsEquipments, cardsItems);
                }
                else
                {
                    itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.MarketEquipmentSell, cardsEquipments, cardsItems);
                }
            }
            else
            {
                if (isBuying)
                {
                    itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.MarketSpellsPurchase, cardsSpells, cardsItems);
                }
                else
                {
                    itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.MarketSpellsSell, cardsSpells, cardsItems);
                }
            }
            itemsPanel.SelectFirstItem();
        }

        private void UpdatePlayerGold()
        {
            // Uses thousands separators and no decimals; for example 1234567 shows as 1,234,567
            // under a culture that groups with commas.
            playerGoldLabel.Text = XQContext.Slot.LevelStatus.PlayerGold.ToString("#,##0");
        }

        /// <summary>
        /// Shows the plain button of the inactive mode and the selected-style twin of the active
        /// mode. With isBuying true, Buy shows its selected twin and Sell shows its plain button.
        /// </summary>
        private void UpdateTopButtons()
        {
            btnBuy.Visible = btnBuy.Enabled = !isBuying;
            btnBuySelected.Visible = btnBuySelected.Enabled = !btnBuy.Visible;
            btnSell.Visible = btnSell.Enabled = isBuying;
            btnSellSelected.Visible = btnSellSelected.Enabled = !btnSell.Visible;
        }

        /// <summary>
        /// Shows the details panel matching the selected card's type and hides the item panel; with
        /// no selection every panel is hidden. Cards that are neither equipment nor spell, perk
        /// packs included, show the item panel and hide the other two.
        /// </summary>
        private void UpdateDetailsMode()
        {
            if (selectCard != null)
            {
                if (selectCard is GameCardEquipment)
                {
                    equipDetailsPanel.Visible = true;
                    itemDetailsPanel.Visible = false;
                }
                else if (selectCard is GameCardSpell)
                {
                    spellDetailsPanel.Visible = true;
                    itemDetailsPanel.Visible = false;
                }
                else
                {
                    itemDetailsPanel.Visible = true;
                    if (equipDetailsPanel != null)
                    {
                        equipDetailsPanel.Visible = false;
                    }
                    if (spellDetailsPanel != null)
                    {
                        spellDetailsPanel.Visible = false;
                    }
                }
            }
            else
            {
                if (equipDetailsPanel != null)
                {
                    equipDetailsPanel.Visible = false;
                }
                if (spellDetailsPanel != null)
                {
                    spellDetailsPanel.Visible = false;
                }
                if (itemDetailsPanel != null)
                {
                    itemDetailsPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Fills the details panel for selectCard in buy or sell mode, then reveals it through
        /// UpdateDetailsMode. Any card that is not the mode's main type is cast to GameCardItem.
        /// The equipment panel also receives a false argument.
        /// </summary>
        private void LoadItemDetails()
        {
            if (ShopMode == GameShopModes.Equipment)
            {
                if (selectCard is GameCardEquipment)
                {
                    if (isBuying)
                    {
                        equipDetailsPanel.SetCurrentItem((GameCardEquipment)selectCard, GameEquipmentDetailsPanel.EquipmentDetailsModes.BuyShopItem, false);
                    }
                    else
                    {
                        equipDetailsPanel.SetCurrentItem((GameCardEquipment)selectCard, GameEquipmentDetailsPanel.EquipmentDetailsModes.SellShopItem, false);
                    }
                }
                else
                {
                    if (isBuying)
                    {
                        itemDetailsPanel.SetCurrentItem((GameCardItem)selectCard, GameItemDetailsPanel.GameItemDetailsModes.BuyShopItem);
                    }
                    else
                    {
                        itemDetailsPanel.SetCurrentItem((GameCardItem)selectCard, GameItemDetailsPanel.GameItemDetailsModes.SellShopItem);
                    }
                }
            }
            else
            {
                if (selectCard is GameCardSpell)
                {
                    if (isBuying)
                    {
                        spellDetailsPanel.SetCurrentItem((GameCardSpell)selectCard, GameSpellDetailsPanel.SpellDetailsModes.BuyShopItem);
                    }
                    else
                    {
                        spellDetailsPanel.SetCurrentItem((GameCardSpell)selectCard, GameSpellDetailsPanel.SpellDetailsModes.SellShopItem);
                    }
                }
                else
                {
                    if (isBuying)
                    {
                        itemDetailsPanel.SetCurrentItem((GameCardItem)selectCard, GameItemDetailsPanel.GameItemDetailsModes.BuyShopItem);
                    }
                    else
                    {
                        itemDetailsPanel.SetCurrentItem((GameCardItem)selectCard, GameItemDetailsPanel.GameItemDetailsModes.SellShopItem);
                    }
                }
            }
            UpdateDetailsMode();
        }

        /// <summary>
        /// Acts only when currently buying, so tapping the mode that is already active does
        /// nothing. The button pair is updated before the list reloads.
        /// </summary>
        private void btnSell_OnButtonTap(object sender)
        {
            try
            {
                if (isBuying)
                {
                    isBuying = false;
                    UpdateTopButtons();
                    ReloadItemsList();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, Parent);
            }
        }

        /// <summary>
        /// The mirror of the Sell handler; it returns to the purchasable lists only when the dialog
        /// is currently in sell mode.
        /// </summary>
        private void btnBuy_OnButtonTap(object sender)
        {
            try
            {
                if (!isBuying)
                {
                    isBuying = true;
                    UpdateTopButtons();
                    ReloadItemsList();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, Parent);
            }
        }

        /// <summary>
        /// Stores the tapped card and shows its details; any exception here is discarded rather
        /// than passed to the common error handler.
        /// </summary>
        private void itemsPanel_ItemCardTapped(GameCard card)
        {
            try
            {
                selectCard = card;
                LoadItemDetails();
            }
            catch { }
        }
    }
}
