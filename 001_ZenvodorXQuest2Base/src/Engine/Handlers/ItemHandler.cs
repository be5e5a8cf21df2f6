/*
 * Applies a picked-up item card to a character and reports what the caller still has to do. The
 * item's flags are checked in a fixed priority order, and only the first match takes effect. Trap
 * and SpawnEnemy results change nothing on the character. Health, magic and gold items return
 * None, and the other effects return PlayEffect.
 */
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Engine.Handlers
{
	public class ItemHandler
	{
		public enum ItemHandlerResults {None, SpawnEnemy, Trap, PlayEffect};
		
		public static ItemHandlerResults HandleItemEffects(LevelCharacter targetChar, GameCardItem item)
		{
			ItemHandlerResults result = ItemHandlerResults.None;
			if (item.ItemType == XQConsts.ItemCardTypes.TrapDamage) {
				result = ItemHandlerResults.Trap;
			}
			else if (item.IsSpawnEnemy) {
				result = ItemHandlerResults.SpawnEnemy;
			}
			else if (item.IncreaseLifePointsNotOverMax > 0) {
				targetChar.IncreaseCurrentHealthPoints(item.IncreaseLifePointsNotOverMax);
			}
			else if (item.IncreaseMagicPointsNotOverMax > 0) {
				targetChar.IncreaseCurrentMagicPoints(item.IncreaseMagicPointsNotOverMax);				
			}
			else if (item.IncreaseGold > 0) {
				targetChar.IncreasePlayerGold(targetChar, item.IncreaseGold);
				// Achievements
				AchievementContext.GoldFound(item.IncreaseGold);
			}
			else if (item.IsDoubleAttacksActions) {
				targetChar.IncreaseCurrentAttackActions(1);
				result = ItemHandlerResults.PlayEffect;
			}
			else if (item.IsDoubleMovementDiceCount) {
				targetChar.IncreaseCurrentMovementSteps(targetChar.GetMaxMovementPoints());
				result = ItemHandlerResults.PlayEffect;
			}
			else if (item.IsOneSpellRecoveredOnePoint) {
				targetChar.RecoverOneRandomSpell(false);
				result = ItemHandlerResults.PlayEffect;
			}
			else if (item.IsOneSpellRecoveredComplete) {
				targetChar.RecoverOneRandomSpell(true);
				result = ItemHandlerResults.PlayEffect;
			}
			else {
				// An item that matches none of the checks above has its effects added to the
				// character as a whole.
				targetChar.AddItemEffects(item);
				result = ItemHandlerResults.PlayEffect;
			}
			return result;
		}
	}
}
