/*
 * Decides what a searched level item or room yields and returns it as an ItemSearchHandlerResult,
 * which defaults to an empty chest with no gold. SearchItem marks the item as searched and then
 * takes the item's fixed prize card first, then its fixed gold. Only when neither is set does it
 * roll through SearchRoom, with a luck factor made of a base value per item type plus the hero's
 * current luck. SearchRoom walks one random number down a ladder of bands whose widths grow with
 * luck. SearchItem also reports each search to the achievement counters.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Engine.Handlers
{
	public class ItemSearchHandler
	{
        public static ItemSearchHandlerResult SearchItem(LevelCharacter hero, Level level, LevelItem item)
        {
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            // Set before any outcome is picked, so even an empty result leaves the item marked as
            // searched.
            item.HasBeenSearched = true;

			if (item.IsSpecial)
			{
				level.SetSpecialItemSearched();
			}

            XQConsts.ItemCardTypes itemCardType = XQConsts.ItemCardTypes.EmptyChest;

            #region Search Special Prize
            if (item.PrizeCardId > 0)
            {
                itemCardType = CardsHelper.GetSpecialCardType(item.PrizeCardId);
            }
            #endregion
            // A prize card id that maps to EmptyChest counts as no prize card, so fixed gold or a
            // random roll is tried next.
            if (itemCardType != XQConsts.ItemCardTypes.EmptyChest)
            {
                result.FoundCardType = itemCardType;
            }
            #region Search Specific Chest prizes
            else if (item.PrizeGold > 0)
            {
                result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                result.FoundGoldAmount = item.PrizeGold;
            }
            #endregion
            #region Compute Prize
            else
            {
                // Searchable decorations and armories roll with a base of 0.5 and every other item
                // with 1.2; traps and monsters are allowed in both cases.
                if (item.ItemType == XQConsts.LevelItemTypes.searchableDecoration
                    || item.ItemType == XQConsts.LevelItemTypes.armory)
                {
                    result = SearchRoom(true, 0.5f + hero.GetCurrentLuckFactor(), level.DifficultyLevel);
                }
                else
                {
                    result = SearchRoom(true, 1.2f + hero.GetCurrentLuckFactor(), level.DifficultyLevel);
                }
            }
            #endregion
            
            // Every search is counted; empty results, including those from the random roll, are
            // also counted a second time.
            AchievementContext.ItemSearched();
            if (result.FoundCardType == XQConsts.ItemCardTypes.EmptyChest)
            {
                AchievementContext.EmptyItemFound();
            }

            return result;
        }

        /// <summary>
        /// Bands are checked from 100 downward. Each branch subtracts its width from domain and
        /// wins if rnd lies above the new lower edge. If rnd falls below the last edge, the default
        /// empty chest stays.
        /// </summary>
        public static ItemSearchHandlerResult SearchRoom(bool allowTrapsAndMonsters, float luckFactor, int levelDifficulty)
        {
            ItemSearchHandlerResult result = new ItemSearchHandlerResult();

            // rnd lies in [0, 101), so the top band also owns the extra slice above 100, about 1%
            // of rolls even at zero luck.
            float rnd = (float)(XQGameContext.Rnd.NextDouble() * 101.0);
            float domain = 100;

            float goldItemsOdds = 20; // 20%
            float winningFactor = 22;
            // 80 / 22 ≈ 3.636, the unit width of one band.
            float increaseItemSearchLuckFactor = (100f - goldItemsOdds)/winningFactor;

            if (rnd > (domain -= increaseItemSearchLuckFactor * 2 * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.GoldChest;
                result.FoundGoldAmount = LevelHelper.GetGoldChestAmount(levelDifficulty);
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * 3 * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.GoldPurse;
                result.FoundGoldAmount = LevelHelper.GetGoldPurseAmount(levelDifficulty);
            }
            else if (allowTrapsAndMonsters && rnd > (domain -= increaseItemSearchLuckFactor * 1))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.TrapDamage;
            }
            else if (allowTrapsAndMonsters && rnd > (domain -= increaseItemSearchLuckFactor * 2))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.SpawnMonster;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.DoubleAttack;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.DoubleMovement;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.IncreaseAttackTurnA;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.IncreaseAttackTurnB;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.IncreaseDefenseTurnA;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.IncreaseDefenseTurnB;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddLifePointsA;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddLifePointsB;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddLifePointsC;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddMagicPointsA;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddMagicPointsB;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.AddMagicPointsC;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.RecoverMagicA;
            }
            else if (rnd > (domain -= increaseItemSearchLuckFactor * luckFactor))
            {
                result.FoundCardType = XQConsts.ItemCardTypes.RecoverMagicB;
            }

            return result;
        }
	}

	/// <summary>
	/// Defaults to an empty chest with zero gold; only the gold outcomes set FoundGoldAmount.
	/// </summary>
	public class ItemSearchHandlerResult
	{
        public XQConsts.ItemCardTypes FoundCardType;
        public int FoundGoldAmount;

		public ItemSearchHandlerResult()
		{
            this.FoundCardType = XQConsts.ItemCardTypes.EmptyChest;
            this.FoundGoldAmount = 0;
		}
	}
}
