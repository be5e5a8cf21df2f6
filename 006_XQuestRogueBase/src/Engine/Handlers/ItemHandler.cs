/*
 * Applies a used item card to a character and tells the caller which follow-up the scene must
 * carry out. The item's properties are tested in a fixed order and only the first match takes
 * effect. A trap, an enemy spawn and a teleport are only reported here; the caller must perform
 * them. Health, mana and gold gains return None, while the other effects return PlayEffect.
 */
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Engine.Handlers
{
    public class ItemHandler
    {
        public enum ItemHandlerResults { None, SpawnEnemy, Trap, PlayEffect, TeleportToBase }

        #region CheckItems
        /// <summary>
        /// The branch order sets priority. An item marked both as a trap and with a life bonus only
        /// reports Trap, and its life bonus is never applied.
        /// </summary>
        public static ItemHandlerResults HandleItemEffects(Level level, LevelCharacter targetChar, GameCardItem item)
        {
            ItemHandlerResults result = ItemHandlerResults.None;

            // Trap / SpawnEnemy
            if (item.ItemType == XQConsts.ItemCardTypes.TrapDamage)
            {
                result = ItemHandlerResults.Trap;
            }
            else if (item.IsSpawnEnemy)
            {
                result = ItemHandlerResults.SpawnEnemy;
            }
            // Life
            else if (item.IncreaseLifePointsNotOverMax > 0)
            {
                // Health and mana gains leave the result at None, so the caller gets no effect
                // request for them.
                targetChar.IncreaseCurrentHealthPoints(item.IncreaseLifePointsNotOverMax);
            }
            // Mana
            else if (item.IncreaseMagicPointsNotOverMax > 0)
            {
                targetChar.IncreaseCurrentMagicPoints(item.IncreaseMagicPointsNotOverMax);
            }
            // Gold
            else if (item.IncreaseGold > 0)
            {
                // The same character is passed both as the receiver and as the argument.
                targetChar.IncreasePlayerGold(targetChar, item.IncreaseGold);
                // The gold amount is also reported to the achievement tracking, separate from
                // crediting the character.
                AchievementContext.GoldFound(item.IncreaseGold);
            }
            // 2 attack actions
            else if (item.IsDoubleAttacksActions)
            {
                // Adds exactly one attack action, whatever the character's current count is.
                targetChar.IncreaseCurrentAttackActions(1);
                result = ItemHandlerResults.PlayEffect;
            }
            // 2 movement dice
            else if (item.IsDoubleMovementDiceCount)
            {
                // Adds a full maximum allowance on top of the current steps. For example, a
                // maximum of 6 with 6 steps left gives 12.
                targetChar.IncreaseCurrentMovementSteps(targetChar.GetMaxMovementPoints());
                result = ItemHandlerResults.PlayEffect;
            }
            // locate traps (show traps nearby)
            else if (item.DiscoverTrapsByRange > 0)
            {
                // Uses the same level routine as the trap-revealing spell, centred on the
                // character that used the item.
                level.DisarmTrapsByDistance(targetChar, item.DiscoverTrapsByRange);
                result = ItemHandlerResults.PlayEffect;
            }
            else if (item.IsTeleportToBase)
            {
                result = ItemHandlerResults.TeleportToBase;
            }
            else
            {
                // Set specials effects for character
                targetChar.AddItemEffects(item);
                result = ItemHandlerResults.PlayEffect;
            }

            return result;
        }
        #endregion
    }
}
