/*
 * Shows a hero's equipment as a Cocos2D node with three child panels: equipped slots across the
 * top, the inventory list below on the left and item details on the right. SetHero stores the hero
 * and rebuilds every child, so it must run before any tap handler, because the handlers use the
 * panels it creates. A slot tap reloads the list for that category and fills the details panel,
 * and a list tap shows the tapped item. The details action equips or unequips on the hero, then
 * refreshes the list and the slot.
 */
using System;
using System.Collections.Generic;

using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Panels;

namespace Zenvodor.XQuest2Base.Scenes.HeroesHub
{
	public class HeroesHubInventoryPanel : CCNode
	{
        //- heroes hub mode ------------------
        private HeroesHubLayer.HeroesHubLayerModes heroesHubMode;

        //- main hero ------------------------
        private Hero hero;

        //- equipped items panel for the hero ----
        HeroesHubEquippedEquipPanel equippedItemsPanel;

        //- inventory items panel of the hero ----
        private EquipmentListPanel inventoryItemsListPanel;

        //- equip details panel ------------
        private EquipmentDetailsPanel equipmentDetailsPanel;

        
        //- constructor -----------------
        public HeroesHubInventoryPanel(HeroesHubLayer.HeroesHubLayerModes heroesHubMode, float width, float height, float x, float y)
        {
            // Kept only to tell CardsHelper whether the hub is in QuestHeroes mode.
            this.heroesHubMode = heroesHubMode;
            ContentSize = new CCSize(width, height);
            // No child panels exist until SetHero is called.
            Position = new CCPoint(x, y);
        }


        //- initialization ---------------
        public void SetHero(Hero hero)
        {
            this.hero = hero;

            // Weapon is used on the first call. On later calls, the category selected in the old
            // equipped panel is read before RemoveAllChildrenWithCleanup discards that panel, then
            // restored on the new one.
            XQConsts.EquipCategories currItemsListCategory = XQConsts.EquipCategories.Weapon;

            if (equippedItemsPanel != null)
            {
                currItemsListCategory = equippedItemsPanel.GetSelectedCategory();
            }
            
            RemoveAllChildrenWithCleanup(true);
            
            CreateContents();

            equippedItemsPanel.SelectCategory(currItemsListCategory);
        }

        //- create contents ------------------
        private void CreateContents()
        {

            //- equipped items summary --------------
            float itemWidth = ContentSize.Width * 0.95f;
            float itemX = 0;
            float itemY = ContentSize.Height;
            // Placed from the top edge. itemY then moves down by the summary height plus a 2% gap.
            equippedItemsPanel = new HeroesHubEquippedEquipPanel(hero, itemWidth, itemX, itemY);
            equippedItemsPanel.ItemTapped += new HeroesHubEquippedEquipPanel.ItemTappedDelegate(equippedItemsPanel_ItemTapped);
            AddChild(equippedItemsPanel, 1);

            float h1 = equippedItemsPanel.ContentSize.Height;
            itemY -= h1 + ContentSize.Height * 0.02f;

            //- inventory items list -------------------
            float w2 = ContentSize.Width * 0.02f;
            float h2 = ContentSize.Height * 0.02f;

            itemWidth = ContentSize.Width * 0.59f;
            // The list height is 90% of the panel height minus the summary height and the 2% gap.
            // Example: a height of 500 and a summary of 100 give 450 - 100 - 10 = 340, and itemY
            // goes 390, then 50, then 60 after adding h2. itemX becomes minus 2% of the width.
            h1 = ContentSize.Height * 0.9f;
            h1 -= equippedItemsPanel.ContentSize.Height;
            h1 -= ContentSize.Height * 0.02f;
            itemY -= h1;
            itemY += h2;
            itemX -= w2;

            // The list always starts with Weapon items, whatever category SetHero restores
            // afterward.
            inventoryItemsListPanel = new EquipmentListPanel(EquipmentListPanel.ItemsListTypes.Inventory, GetInventoryItems(XQConsts.EquipCategories.Weapon), itemWidth, h1, itemX, itemY);
            inventoryItemsListPanel.ItemTapped += new EquipmentListPanel.ItemTappedDelegate(inventoryItemsListPanel_ItemTapped);
            AddChild(inventoryItemsListPanel, 1);


            //- item details -------------------
            itemWidth = ContentSize.Width * 0.38f;
            // The details panel is 38% wide with a 4% right margin, its top sits just under the
            // summary, and it reuses the list height h1. Example: a width of 1000 gives itemX =
            // 1000 - 380 - 40 = 580.
            itemX = ContentSize.Width - itemWidth - (ContentSize.Width * 0.04f);
            itemY = ContentSize.Height - equippedItemsPanel.ContentSize.Height - ContentSize.Height * 0.02f;
            equipmentDetailsPanel = new EquipmentDetailsPanel(itemWidth, h1, itemX, itemY);
            equipmentDetailsPanel.ActionTapped += new EquipmentDetailsPanel.ActionTappedDelegate(equipmentDetailsPanel_ActionTapped);
            AddChild(equipmentDetailsPanel);
        }

        //- inventory items ------------------
        private List<GameCardEquipment> GetInventoryItems(XQConsts.EquipCategories equipCategory)
        {

            // The last argument is true only in QuestHeroes mode.
            var items = CardsHelper.GetEquippableEquipments(hero, equipCategory, 
                heroesHubMode == HeroesHubLayer.HeroesHubLayerModes.QuestHeroes);

            return items;
        }

        private List<GameCardEquipment> GetEquippedItems()
        {
            // Copies the hero's equipment references into a new list, which is empty when no hero
            // is set.
            var items = new List<GameCardEquipment>();
            if (hero != null)
            {
                items.AddRange(hero.Equipments);
            }

            return items;
        }

        private void equippedItemsPanel_ItemTapped(XQConsts.EquipCategories equipCategory, GameCardEquipment item)
        {
            try
            {
                // The reload comes first so the selection below works on the tapped category's
                // items.
                inventoryItemsListPanel.ReloadItemsList(GetInventoryItems(equipCategory));

                // A null item means an empty slot, so the first inventory item is selected
                // instead. The details are cleared only when the list has nothing to select.
                if (item == null)
                {
                    if (inventoryItemsListPanel.SelectFirstItem() == false)
                    {
                        //- clear selection ------
                        equipmentDetailsPanel.SetCurrentItem(null, EquipmentDetailsPanel.EquipmentDetailsModes.EquippedItem, false);
                    }
                }
                else
                {
                    //- the item exists, so clear just items selection if any -----
                    inventoryItemsListPanel.UnselectAll();
                    equipmentDetailsPanel.SetCurrentItem(item, EquipmentDetailsPanel.EquipmentDetailsModes.EquippedItem, false);
                }
            }
            catch (Exception e)
            {
                // Errors go to the common handler with the parent node rather than being rethrown.
                XQHelper.HandleCommonError(e, Parent);
            }
        }

        private void inventoryItemsListPanel_ItemTapped(GameCardEquipment item, int idx)
        {
            try
            {
                // The last argument is true when the hero cannot equip the item.
                equipmentDetailsPanel.SetCurrentItem(item, EquipmentDetailsPanel.EquipmentDetailsModes.InventoryItem, !IsItemEquippable(item));
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, Parent);
            }
        }

        private bool IsItemEquippable(GameCardEquipment item)
        {
            // A shield fails whenever the hero forbids shields, before any level check. Otherwise
            // a MinHeroLevel of 1 or less always passes, else CharLevel must reach it. Example:
            // MinHeroLevel 3 with CharLevel 2 returns false.
            if (item.EquipmentCategory == XQConsts.EquipCategories.Shield)
            {
                if (hero.IsShieldForbidden())
                {
                    return false;
                }
            }

            if (item.MinHeroLevel <= 1 || hero.CharLevel >= item.MinHeroLevel)
            {
                return true;
            }

            return false;
        }

        private void equipmentDetailsPanel_ActionTapped(GameCardEquipment item, EquipmentDetailsPanel.EquipmentDetailsModes detailMode)
        {
            if (detailMode == EquipmentDetailsPanel.EquipmentDetailsModes.InventoryItem)
            {
                // Equippability is checked again here, so an item that cannot be equipped stays in
                // the inventory. An equipped item is unequipped with no check.
                if (IsItemEquippable(item))
                {
                    hero.EquipItem(item);
                }
            }
            else if (detailMode == EquipmentDetailsPanel.EquipmentDetailsModes.EquippedItem)
            {
                hero.UnequipItem(item);
            }

            // Both panels refresh on the acted item's category so the list and the slot show the
            // new state.
            inventoryItemsListPanel.ReloadItemsList(GetInventoryItems(item.EquipmentCategory));
            equippedItemsPanel.UpdateAndSelectSlot(item.EquipmentCategory);
        }
    }
    
}
