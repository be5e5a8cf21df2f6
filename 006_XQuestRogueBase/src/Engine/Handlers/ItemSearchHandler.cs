/*
 * Decides what a search or a kill yields: searching a level item, searching an area, or defeating
 * an enemy. Each public entry point turns its situation into flags for GetSearchResult. That
 * method picks a table of relative weights, scales the rewarding weights by the character's luck,
 * and draws a single outcome from cumulative ranges. An item search first marks the item as
 * searched, prefers a fixed prize card or fixed gold when the item has one, and records
 * achievements. The returned object carries the card type, the equipment type or the gold amount.
 */
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Engine.Handlers
{
    #region ItemSearch classes
    /// <summary>
    /// Defaults mean nothing was found: EmptyChest, no equipment and zero gold. Each caller tests
    /// for exactly this combination.
    /// </summary>
    public class ItemSearchHandlerResult
    {
        public XQConsts.ItemCardTypes FoundCardType;
        /// <summary>
        /// Only meaningful when IsEquipmentFound is true; otherwise it keeps its default enum
        /// value.
        /// </summary>
        public XQConsts.EquipCardTypes FoundEquipmentType;
        /// <summary>
        /// True when the draw was MID or WWD and false for ET, as set in GetSearchResult.
        /// </summary>
        public bool IsEquipmentBaseVersion;
        public bool IsEquipmentFound;
        public int FoundGoldAmount;

        public ItemSearchHandlerResult()
        {
            IsEquipmentFound = false;
            IsEquipmentBaseVersion = false;
            FoundCardType = XQConsts.ItemCardTypes.EmptyChest;
            FoundGoldAmount = 0;
        }
    }
    #endregion

    public class ItemSearchHandler
    {
        /// <summary>
        /// The flags are read in priority order: area, searchable item, normal chest, locked chest,
        /// armory, normal kill, captain kill, boss kill. The first true flag picks the weight table
        /// and later flags are ignored. If every flag is false, all weights stay zero and the
        /// result stays empty.
        /// </summary>
        private static ItemSearchHandlerResult GetSearchResult(LevelCharacter character, Level level, bool isAreaSearch,
            bool isSearchableItem, bool isChestNormal, bool isChestLocked, int chestKeyType, bool isArmory,
            bool isKillNormal, bool isKillCaptain, bool isKillBoss)
        {
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            #region Chances Items and Equipments
            // items
            float chanceNone = 0;
            // The weights are relative, not percentages. Their sum after the luck adjustment is
            // the range of the random roll.
            float chanceEnemies = 0;
            float chanceGold = 0;
            float chanceConsumable = 0;
            // equipment
            float chanceMID = 0;
            float chanceWWD = 0;
            float chanceET = 0;

            // Each nested switch on a bool acts as one step of an if/else chain; its default
            // branch moves on to the next flag.
            switch (isAreaSearch)
            {
                case true:
                    // items
                    chanceNone = 9;
                    chanceEnemies = 0;
                    chanceGold = 2;
                    chanceConsumable = 2;

                    // equipment
                    chanceMID = 0;
                    chanceWWD = 0;
                    chanceET = 0;
                    break;

                default:
                    switch (isSearchableItem)
                    {
                        case true:
                            // items
                            chanceNone = 3;
                            chanceEnemies = 1;
                            chanceGold = 3;
                            chanceConsumable = 1;

                            // equipment
                            chanceMID = 0;
                            chanceWWD = 0;
                            chanceET = 0;
                            break;

                        default:
                            switch (isChestNormal)
                            {
                                case true:
                                    // items
                                    chanceNone = 3;
                                    chanceEnemies = 1;
                                    chanceGold = 3;
                                    chanceConsumable = 3;

                                    // equipment
                                    chanceMID = 1;
                                    chanceWWD = 0;
                                    chanceET = 0;
                                    break;

                                default:
                                    switch (isChestLocked)
                                    {
                                        // by keys
                                        case true:
                                            // Key type 3 selects the golden table and 2 the silver
                                            // one. Any other value, including 1, falls to the
                                            // bronze default.
                                            switch (chestKeyType)
                                            {
                                                // by Golden key
                                                case 3:
                                                    // items
                                                    chanceNone = 0;
                                                    chanceEnemies = 0;
                                                    chanceGold = 0;
                                                    chanceConsumable = 1;

                                                    // equipment
                                                    chanceMID = 2;
                                                    chanceWWD = 2;
                                                    chanceET = 0;
                                                    break;

                                                // by Silver key
                                                case 2:
                                                    // items
                                                    chanceNone = 0;
                                                    chanceEnemies = 0;
                                                    chanceGold = 0;
                                                    chanceConsumable = 1;

                                                    // equipment
                                                    chanceMID = 2;
                                                    chanceWWD = 1;
                                                    chanceET = 0;
                                                    break;
                                                default:
                                                    // by Bronze key
                                                    // items
                                                    chanceNone = 0;
                                                    chanceEnemies = 0;
                                                    chanceGold = 1;
                                                    chanceConsumable = 1;

                                                    // equipment
                                                    chanceMID = 1;
                                                    chanceWWD = 0;
                                                    chanceET = 0;
                                                    break;
                                            }
                                            break;

                                        default:
                                            switch (isArmory)
                                            {
                                                // by Search in Armory
                                                case true:
                                                    // items
                                                    chanceNone = 0;
                                                    chanceEnemies = 0;
                                                    chanceGold = 0;
                                                    chanceConsumable = 0;

                                                    // equipment
                                                    chanceMID = 1;
                                                    chanceWWD = 1;
                                                    chanceET = 0;
                                                    break;

                                                default:
                                                    switch (isKillNormal)
                                                    {
                                                        case true:
                                                            // kill normal
                                                            chanceNone = 9;
                                                            chanceEnemies = 0;
                                                            chanceGold = 0;
                                                            chanceConsumable = 3;

                                                            // equipment
                                                            chanceMID = 1;
                                                            chanceWWD = 0;
                                                            chanceET = 0;
                                                            break;

                                                        default:
                                                            switch (isKillCaptain)
                                                            {
                                                                case true:
                                                                    // kill captain
                                                                    chanceNone = 4;
                                                                    chanceEnemies = 0;
                                                                    chanceGold = 0;
                                                                    chanceConsumable = 4;

                                                                    // equipment
                                                                    chanceMID = 1;
                                                                    chanceWWD = 1;
                                                                    chanceET = 0;
                                                                    break;

                                                                default:
                                                                    switch (isKillBoss)
                                                                    {
                                                                        case true:
                                                                            // kill boss
                                                                            // equipment
                                                                            chanceMID = 0;
                                                                            chanceWWD = 0;
                                                                            chanceET = 1;
                                                                            break;

                                                                        default:
                                                                            // No flag set: every weight is zero, so totalChance
                                                                            // and the roll are 0. No range test passes (0 < 0 is
                                                                            // false) and the result stays empty.
                                                                            break;
                                                                    }
                                                                    break;
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                    break;
            }

            //luck factor adjustment
            float luckFactor = 1 + character.GetCurrentLuckFactor();
            if (luckFactor > 1)
            {
                chanceGold *= luckFactor;
                chanceConsumable *= luckFactor;
                chanceMID *= luckFactor;
                chanceWWD *= luckFactor;
                chanceET *= luckFactor;
            }

            float totalChance = chanceNone + chanceEnemies + chanceGold + chanceConsumable + chanceMID + chanceWWD + chanceET;
            // The roll is spread over the whole weight total, so each outcome's share of the total
            // is its probability.
            float rnd = (float)(XQGameContext.Rnd.NextDouble() * totalChance);

            // ABSTRACT TOOLS - RANDOM CHANCE
            bool isEnemies = false;
            bool isGold = false;
            bool isConsumable = false;
            bool isMID = false;
            bool isWWD = false;
            bool isET = false;

            // ET
            float rangeLimit = chanceET;
            if (rnd < rangeLimit)
            {
                isET = true;
            }
            else
            {
            // WWD
                rangeLimit += chanceWWD;
                if (rnd < rangeLimit)
                {
                    isWWD = true;
                }
                else
                {
                // MID
                    rangeLimit += chanceMID;
                    if (rnd < rangeLimit)
                    {
                        isMID = true;
                    }
                    else
                    {
                    // consumable
                        rangeLimit += chanceConsumable;
                        if (rnd < rangeLimit)
                        {
                            isConsumable = true;
                        }
                        else
                        {
                        // gold
                            rangeLimit += chanceGold;
                            if (rnd < rangeLimit)
                            {
                                isGold = true;
                            }
                            else
                            {
                            // enemies (otherwise empty)
                                rangeLimit += chanceEnemies;
                                if (rnd < rangeLimit)
                                {
                                    isEnemies = true;
                                }
                            }
                        }
                    }
                }
            }

            // The enemy outcome splits into a damage trap or a monster spawn, each chosen with one
            // value of Next(2).
            if (isEnemies)
            {
                int rndEnemy = XQGameContext.Rnd.Next(2);
                if (rndEnemy == 0)
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.TrapDamage;
                }
                else
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.SpawnMonster;
                }
            }
            else if (isGold)
            {
                // Both gold amounts depend on the level's difficulty. Which of the two (purse or
                // chest) applies is chosen by a second roll.
                int diff = level.DifficultyLevel;

                int rndGold = XQGameContext.Rnd.Next(2);
                if (rndGold == 0)
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.GoldPurse;
                    result.FoundGoldAmount = LevelHelper.GetGoldPurseAmount(diff);
                }
                else
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                    result.FoundGoldAmount = LevelHelper.GetGoldChestAmount(diff);
                }
            }
            else if (isConsumable)
            {
                // Consumables only set the card type; FoundGoldAmount stays 0.
                result.FoundCardType = CardsHelper.GetRandomConsumable();
            }
            else if (isMID || isWWD || isET)
            {
                // Equipment item
                Hero hero = XQContext.GetPlayerHero();
                result.FoundEquipmentType = CardsHelper.GetRandomDropEquipment(XQContext.Slot.LevelStatus.Equipments, hero.HeroType, hero.CharLevel, isMID, isWWD, isET).EquipmentType;
                result.IsEquipmentBaseVersion = isMID || isWWD;
                result.IsEquipmentFound = true;
            }

        #endregion
            return result;
        }

        /// <summary>
        /// Priority: a fixed prize card, then fixed prize gold, then a random draw based on the
        /// item's kind.
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForSearchItem(LevelCharacter hero, Level level, LevelItem item)
        {
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            #region Check basic items
            // The item is marked searched before any reward logic runs, so it is marked whatever
            // it yields.
            item.HasBeenSearched = true;
            if (item.IsSpecial)
            {
                // Special items also notify the level.
                level.SetSpecialItemSearched();
            }

            XQConsts.ItemCardTypes specialCard = XQConsts.ItemCardTypes.EmptyChest;

            // Found Item is Fixed
            if (item.PrizeCardId > 0)
            {
                // If the prize id maps to EmptyChest, specialCard stays EmptyChest and the code
                // falls through to the gold or random branch below.
                specialCard = CardsHelper.GetSpecialCardType(item.PrizeCardId);
                if (specialCard != XQConsts.ItemCardTypes.EmptyChest)
                {
                    result.FoundCardType = specialCard;
                }
            }

            if (specialCard == XQConsts.ItemCardTypes.EmptyChest)
            {
                // Fixed gold always uses the GoldChest card with exactly the item's PrizeGold,
                // with no roll and no luck.
                if (item.PrizeGold > 0)
                {
                    result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                    result.FoundGoldAmount = item.PrizeGold;
                }
                else
                {
                    // ABSTRACT TOOL - CHANCES DEFINITION
                    // type
                    bool isItemNormal = false;
                    bool isChestNormal = false;
                    bool isChestLocked = false;
                    bool isArmory = false;
                    int chestKeyType = 0;

                    // Armory and chest map to their own tables. A chest counts as locked when
                    // RequiredKeyType is positive. Every other item type uses the searchable-item
                    // table.
                    switch (item.ItemType)
                    {
                        case XQConsts.LevelItemTypes.armory:
                            isArmory = true;
                            break;
                        case XQConsts.LevelItemTypes.chest:
                            if (item.RequiredKeyType > 0)
                            {
                                chestKeyType = item.RequiredKeyType;
                                isChestLocked = true;
                            }
                            else
                            {
                                isChestNormal = true;
                            }
                            break;
                        default:
                            isItemNormal = true;
                            break;
                    }

                    // Replaces the default result object entirely; the area and kill flags are
                    // passed as false.
                    result = GetSearchResult(hero, level, false, isItemNormal, isChestNormal, isChestLocked, chestKeyType, isArmory, false, false, false);
                }
            }
        #endregion

            // Every item search is counted. Only searches with neither a card nor equipment also
            // count as empty finds.
            AchievementContext.ItemSearched();
            if (result.FoundCardType == XQConsts.ItemCardTypes.EmptyChest && !result.IsEquipmentFound)
            {
                // Empty searched
                AchievementContext.EmptyItemFound();
            }


            return result;
        }

        /// <summary>
        /// An area search rolls on the area table only. It changes no item state and records no
        /// achievements.
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForSearchArea(LevelCharacter hero, Level level)
        {
            ItemSearchHandlerResult result = GetSearchResult(hero, level, true, false, false, false, 0, false, false, false, false);
            return result;
        }

        /// <summary>
        /// If more than one kill flag is true, normal takes precedence over captain, and captain
        /// over boss.
        /// </summary>
        public static ItemSearchHandlerResult GetRewardForKill(LevelCharacter hero, Level level, bool isNormal, bool isCaptain, bool isBoss)
        {
            ItemSearchHandlerResult result = GetSearchResult(hero, level, false, false, false, false, 0, false, isNormal, isCaptain, isBoss);
            return result;
        }
    }
}
