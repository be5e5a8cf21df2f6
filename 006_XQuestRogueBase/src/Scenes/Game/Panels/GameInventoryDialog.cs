/*
 * Shows a character's inventory as a tabbed dialog with consumables, equipment (heroes only) and
 * spells. The constructor loads the three card lists, and CreateContent then builds the tab
 * buttons, a gold readout, a list panel on the left and one details panel per card type on the
 * right. Tapping a list row sets currentItemIdx and fills the details panel for the current tab,
 * and UpdateDetailsMode shows at most one of those panels. Use, drop and equip actions change game
 * state through the parent layer or level, then refresh the list. Errors in these handlers close
 * the dialog and go to XQHelper.HandleCommonError.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using System;
using System.Collections.Generic;


namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels {
    public class GameInventoryDialog : BaseDialog {
        /// <summary>
        /// The Equipment tab and its details panel exist only when IsHero is true, and every cast
        /// to Hero here sits behind that check or behind an equipment view that only those controls
        /// can open.
        /// </summary>
        public LevelCharacter Character = null;

        private GameLayer parent = null;
        /// <summary>
        /// Selects which list the list panel shows, which tab button looks selected and which
        /// details panel may be visible.
        /// </summary>
        private CardTypes currentView = CardTypes.Consumables;

        /// <summary>
        /// Built once in the constructor; later the equipment list is rebuilt after equip actions
        /// and a dropped item is removed from the consumables list.
        /// </summary>
        private List<GameCardItem> cardsItems = null;
        private List<GameCardEquipment> cardsEquipments = null;
        private List<GameCardSpell> cardsSpells = null;

        private GameItemsListPanel itemsPanel = null;
        private GameItemDetailsPanel itemDetailsPanel = null;
        private GameEquipmentDetailsPanel equipDetailsPanel = null;
        private GameSpellDetailsPanel spellDetailsPanel = null;

        /// <summary>
        /// Index into the list of the current view, or -1 for no selection, in which case all
        /// details panels are hidden.
        /// </summary>
        private int currentItemIdx = -1;

        /// <summary>
        /// Each tab has a normal button and a selected button at the same position, and
        /// UpdateTopButtons shows exactly one of each pair.
        /// </summary>
        private CDControlButton btnConsumables = null;
        private CDControlButton btnConsumablesSelected = null;
        private CDControlButton btnEquipment = null;
        private CDControlButton btnEquipmentSelected = null;
        private CDControlButton btnSpells = null;
        private CDControlButton btnSpellsSelected = null;


        #region Enumerations

        private enum CardTypes { Consumables, Equipment, Spells };

        #endregion


        #region Constructors

        /// <summary>
        /// Only loads data; the controls that use these lists are built in CreateContent.
        /// </summary>
        public GameInventoryDialog(GameLayer parent, LevelCharacter character) : base(XRes.gameInventoryTitle) {
            Character = character;
            this.parent = parent;

            cardsItems = CardsHelper.GetInventoryItems(character);
            cardsSpells = CardsHelper.GetInventorySpells(character);
            cardsEquipments = CardsHelper.GetInventoryEquipments(XQContext.Slot.LevelStatus.Equipments, character);
        }

        #endregion


        #region UI methods

        /// <summary>
        /// Counts a touch as inside only for the close button, the three normal tab buttons and
        /// whichever details panels are visible; any exception is swallowed and the touch counts as
        /// outside.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch) {
            try {
                //close button
                if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch)) {
                    return true;
                }
                //panel buttons
                if (btnConsumables != null && btnConsumables.IsTouchInside(touch) || btnEquipment != null && btnEquipment.IsTouchInside(touch) ||
                    btnSpells != null && btnSpells.IsTouchInside(touch)) {
                    return true;
                }
                //item details
                if (itemDetailsPanel != null && itemDetailsPanel.Visible && itemDetailsPanel.IsTouchInside(touch)) {
                    return true;
                }
                if (equipDetailsPanel != null && equipDetailsPanel.Visible && equipDetailsPanel.IsTouchInside(touch)) {
                    return true;
                }
                if (spellDetailsPanel != null && spellDetailsPanel.Visible && spellDetailsPanel.IsTouchInside(touch)) {
                    return true;
                }
            } catch {
            }
            return false;
        }

        protected override void CreateContent() {
            // The top strip is 12% of the content height, and each tab button is 24% of its width
            // and 85% of the strip height; for a 1000x600 content rect the strip is 72 high,
            // buttons are 240x61.2, and the first is centred at MinX+120, MaxY-30.6.
            float sizeW = ContentRect.Size.Width, sizeH = ContentRect.Size.Height * 0.12f;
            float btnW = sizeW * 0.24f, btnH = sizeH * 0.85f;
            float posX = ContentRect.MinX + btnW / 2, posY = ContentRect.MaxY - btnH / 2;

            btnConsumables = UIHelper.CreateFixedSizeButton("controls/button-std", btnW, btnH, posX, posY, XRes.gameInventoryConsumables);
            btnConsumables.OnButtonTap += new CCButtonTapDelegate(btnConsumables_OnButtonTap);
            DialogPanel.AddChild(btnConsumables);

            btnConsumablesSelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnW, btnH, posX, posY, XRes.gameInventoryConsumables);
            btnConsumablesSelected.Visible = false;
            btnConsumablesSelected.OnButtonTap += new CCButtonTapDelegate(btnConsumables_OnButtonTap);
            DialogPanel.AddChild(btnConsumablesSelected);

            // posX advances only inside this branch, so for a non-hero the Spells tab takes the
            // second slot.
            if (Character.IsHero) {
                posX += btnW + sizeW * 0.01f;
                btnEquipment = UIHelper.CreateFixedSizeButton("controls/button-std", btnW, btnH, posX, posY, XRes.gameInventoryEquipment);
                btnEquipment.OnButtonTap += new CCButtonTapDelegate(btnEquipment_OnButtonTap);
                DialogPanel.AddChild(btnEquipment);

                btnEquipmentSelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnW, btnH, posX, posY, XRes.gameInventoryEquipment);
                btnEquipmentSelected.Visible = false;
                btnEquipmentSelected.OnButtonTap += new CCButtonTapDelegate(btnEquipment_OnButtonTap);
                DialogPanel.AddChild(btnEquipmentSelected);
            }

            // Buttons are separated by a gap of 1% of the content width.
            posX += btnW + sizeW * 0.01f;
            btnSpells = UIHelper.CreateFixedSizeButton("controls/button-std", btnW, btnH, posX, posY, XRes.gameInventorySpells);
            btnSpells.OnButtonTap += new CCButtonTapDelegate(btnSpells_OnButtonTap);
            DialogPanel.AddChild(btnSpells);

            btnSpellsSelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnW, btnH, posX, posY, XRes.gameInventorySpells);
            btnSpellsSelected.Visible = false;
            btnSpellsSelected.OnButtonTap += new CCButtonTapDelegate(btnSpells_OnButtonTap);
            DialogPanel.AddChild(btnSpellsSelected);

            // UpdateTopButtons must run after all buttons exist, because it reads and sets every
            // pair.
            currentView = CardTypes.Consumables;
            UpdateTopButtons();

            //player gold
            float lblW = sizeW * 0.15f, lblH = sizeH * 0.6f;
            posX = ContentRect.MaxX;
            // "#,##0" inserts group separators, so 12345 gold shows as 12,345 in an English
            // culture; the label is fitted into 15% of the width and 60% of the strip height and
            // anchored by its right edge at MaxX.
            var lblGold = new CCLabelBMFontFit(XQContext.Slot.LevelStatus.PlayerGold.ToString("#,##0"), "fonts/std-main-font-export.fnt", lblW, lblH);
            lblGold.AnchorPoint = new CCPoint(1, 0.5f);
            lblGold.Position = new CCPoint(posX, posY);
            DialogPanel.AddChild(lblGold);

            // The icon is placed just left of the label, using the label's pixel width plus a 1%
            // gap.
            posX = lblGold.Position.X - lblGold.ContentSizeInPixels.Width - sizeW * 0.01f;
            float goldSize = sizeH * 0.75f;
            var imgGold = new CCSprite(UIHelper.CI("controls/icon-gold"));
            // Scales the icon so its width equals 75% of the strip height.
            imgGold.Scale = goldSize / imgGold.ContentSize.Width;
            imgGold.AnchorPoint = new CCPoint(1, 0.5f);
            imgGold.Position = new CCPoint(posX, posY);
            DialogPanel.AddChild(imgGold);

            // Below the strip, two columns of 48% width each take the remaining height: the list
            // starts at MinX and the details start at Center+2%, so with width 1000 they span
            // 0-480 and 520-1000.
            sizeW = ContentRect.Size.Width * 0.48f;
            sizeH = ContentRect.Size.Height - sizeH;
            posX = ContentRect.MinX;
            posY = ContentRect.MaxY - ContentRect.Size.Height * 0.12f;

            //items panel
            itemsPanel = new GameItemsListPanel(Character, sizeW, sizeH, posX, posY);
            itemsPanel.ContentSize = new CCSize(sizeW, sizeH);
            itemsPanel.AnchorPoint = new CCPoint(0, 1);
            itemsPanel.Position = new CCPoint(posX, posY);
            itemsPanel.ItemIndexTapped += new GameItemsListPanel.ItemIndexTappedDelegate(itemsPanel_ItemIndexTapped);
            DialogPanel.AddChild(itemsPanel);

            posX = ContentRect.Center.X + ContentRect.Size.Width * 0.02f;
            // All details panels share this rectangle, which is why UpdateDetailsMode must keep
            // only one visible.
            itemDetailsPanel = new GameItemDetailsPanel(sizeW, sizeH, posX, posY);
            itemDetailsPanel.UseItemTapped += new GameItemDetailsPanel.UseItemTappedDelegate(itemDetailsPanel_UseItemTapped);
            itemDetailsPanel.DropItemTapped += new GameItemDetailsPanel.DropItemTappedDelegate(itemDetailsPanel_DropItemTapped);
            itemDetailsPanel.Visible = false;
            DialogPanel.AddChild(itemDetailsPanel);

            // For non-heroes this panel stays null, and UpdateDetailsMode checks for that.
            if (Character.IsHero) {
                equipDetailsPanel = new GameEquipmentDetailsPanel((Hero)Character, sizeW, sizeH, posX, posY);
                equipDetailsPanel.ActionTapped += new GameEquipmentDetailsPanel.ActionTappedDelegate(equipDetailsPanel_ActionTapped);
                equipDetailsPanel.Visible = false;
                DialogPanel.AddChild(equipDetailsPanel);
            }

            spellDetailsPanel = new GameSpellDetailsPanel(sizeW, sizeH, posX, posY);
            spellDetailsPanel.Visible = false;
            DialogPanel.AddChild(spellDetailsPanel);

            // Fills the list for the Consumables view and resets the selection.
            ReloadItemsList();
        }

        #endregion


        #region Panels delegate methods

        /// <summary>
        /// The mode the panel was showing decides the action: an equipped card is unequipped,
        /// otherwise it is equipped. The list is then rebuilt from the level's equipment state and
        /// details reload for whatever card now sits at currentItemIdx.
        /// </summary>
        private void equipDetailsPanel_ActionTapped(GameCardEquipment item, GameEquipmentDetailsPanel.EquipmentDetailsModes detailMode) {
            try {
                if (detailMode == GameEquipmentDetailsPanel.EquipmentDetailsModes.EquippedItem) {
                    ((Hero)Character).UnequipItem(item);
                } else {
                    ((Hero)Character).EquipItem(item, true);
                }

                cardsEquipments = CardsHelper.GetInventoryEquipments(XQContext.Slot.LevelStatus.Equipments, Character);
                itemsPanel.SetItems(cardsEquipments, null);
                itemsPanel.RefreshList();

                LoadEquipmentDetails();
            } catch (Exception ex) {
                // The dialog is closed before the error is reported to the parent node.
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        private void itemDetailsPanel_DropItemTapped(GameCardItem item, GameItemDetailsPanel.GameItemDetailsModes detailMode) {
            try {
                // The level decides at the character's cell whether the drop succeeds; only then
                // is the card removed locally, the parent's actions updated and the selection
                // reset.
                if (XQGameContext.Lvl.DropCharacterItem(Character.Row, Character.Col, item)) {
                    cardsItems.Remove(item);

                    parent.UpdateEnabledActions();
                    ReloadItemsList();
                }
            } catch (Exception ex) {
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        private void itemDetailsPanel_UseItemTapped(GameCardItem item, GameItemDetailsPanel.GameItemDetailsModes detailMode) {
            try {
                // The parent layer applies the item with this character as target; the reload then
                // clears the selection and redisplays the consumables list.
                parent.UseItemOnTarget(item, Character);

                ReloadItemsList();
            } catch (Exception ex) {
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        private void itemsPanel_ItemIndexTapped(int idx) {
            try {
                // Each branch only checks the upper bound of the current view's list; taps that
                // match no branch change nothing, and exceptions are swallowed.
                if (currentView == CardTypes.Consumables && cardsItems != null && idx < cardsItems.Count) {
                    currentItemIdx = idx;

                    LoadItemDetails();
                } else if (currentView == CardTypes.Equipment && cardsEquipments != null && idx < cardsEquipments.Count) {
                    currentItemIdx = idx;

                    LoadEquipmentDetails();
                } else if (currentView == CardTypes.Spells && cardsSpells != null && idx < cardsSpells.Count) {
                    currentItemIdx = idx;

                    LoadSpellDetails();
                }
            } catch {
            }
        }

        #endregion


        #region DetailsPanel methods

        private void LoadSpellDetails() {
            // With no selection only visibility is updated, and the panel keeps its previous
            // content.
            if (currentItemIdx >= 0) {
                spellDetailsPanel.SetCurrentItem(cardsSpells[currentItemIdx], GameSpellDetailsPanel.SpellDetailsModes.InventoryItem);
            }

            UpdateDetailsMode();
        }

        private void LoadEquipmentDetails() {
            // The IsHero check also keeps this away from the null equipment panel of non-heroes;
            // the mode comes from whether the hero has the card equipped.
            if (currentItemIdx >= 0 && Character.IsHero) {
                var card = cardsEquipments[currentItemIdx];
                if (((Hero)Character).IsEquipped(card)) {
                    equipDetailsPanel.SetCurrentItem(card, GameEquipmentDetailsPanel.EquipmentDetailsModes.EquippedItem, false);
                } else {
                    equipDetailsPanel.SetCurrentItem(card, GameEquipmentDetailsPanel.EquipmentDetailsModes.InventoryItem, false);
                }
            }

            UpdateDetailsMode();
        }

        private void LoadItemDetails() {
            if (currentItemIdx >= 0) {
                itemDetailsPanel.SetCurrentItem(cardsItems[currentItemIdx], GameItemDetailsPanel.GameItemDetailsModes.InventoryItem);
            }
            
            UpdateDetailsMode();
        }

        #endregion


        #region UI update methods

        private void ReloadItemsList() {
            // Clearing the index first makes UpdateDetailsMode hide every details panel until a
            // row is tapped again.
            currentItemIdx = -1;

            UpdateDetailsMode();

            if (currentView == CardTypes.Consumables) {
                itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.InventoryConsumables, cardsItems);
            } else if (currentView == CardTypes.Equipment) {
                itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.InventoryEquipment, cardsEquipments, null);
            } else {
                itemsPanel.SetCurrentMode(GameItemsListPanel.ItemsListTypes.InventorySpells, cardsSpells, null);
            }

            itemsPanel.SelectFirstItem();
        }

        private void UpdateTopButtons() {
            // A tab's normal button is shown and enabled only when it is not the current view, and
            // its selected twin takes the opposite state; the equipment pair is skipped for
            // non-heroes.
            btnConsumables.Visible = btnConsumables.Enabled = (currentView != CardTypes.Consumables);
            btnConsumablesSelected.Visible = btnConsumablesSelected.Enabled = (!btnConsumables.Visible);

            if (btnEquipment != null) {
                btnEquipment.Visible = btnEquipment.Enabled = (currentView != CardTypes.Equipment);
                btnEquipmentSelected.Visible = btnEquipmentSelected.Enabled = (!btnEquipment.Visible);
            }

            btnSpells.Visible = btnSpells.Enabled = (currentView != CardTypes.Spells);
            btnSpellsSelected.Visible = btnSpellsSelected.Enabled = (!btnSpells.Visible);
        }

        private void UpdateDetailsMode() {
            // Each panel needs both a selection and its matching view, so at most one is shown.
            itemDetailsPanel.Visible = (currentItemIdx >= 0 && currentView == CardTypes.Consumables);

            if (equipDetailsPanel != null) {
                equipDetailsPanel.Visible = currentItemIdx >= 0 && currentView == CardTypes.Equipment;
            }

            spellDetailsPanel.Visible = (currentItemIdx >= 0 && currentView == CardTypes.Spells);
        }

        #endregion


        #region Button handlers

        /// <summary>
        /// A tap on the tab already shown does nothing; otherwise the tabs are updated before the
        /// list is reloaded. The Consumables and Spells handlers below follow the same pattern.
        /// </summary>
        private void btnEquipment_OnButtonTap(object sender) {
            try {
                if (currentView != CardTypes.Equipment) {
                    currentView = CardTypes.Equipment;
                    UpdateTopButtons();
                    ReloadItemsList();
                }
            } catch (Exception ex) {
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        private void btnConsumables_OnButtonTap(object sender) {
            try {
                if (currentView != CardTypes.Consumables) {
                    currentView = CardTypes.Consumables;
                    UpdateTopButtons();
                    ReloadItemsList();
                }
            } catch (Exception ex) {
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        private void btnSpells_OnButtonTap(object sender) {
            try {
                if (currentView != CardTypes.Spells) {
                    currentView = CardTypes.Spells;
                    UpdateTopButtons();
                    ReloadItemsList();
                }
            } catch (Exception ex) {
                Close(false);
                XQHelper.HandleCommonError(ex, base.Parent);
            }
        }

        #endregion
    }
}
