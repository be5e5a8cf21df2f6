/*
 * Sets a game item card's effect fields from its item type. Each call first puts new empty
 * one-turn dice lists on the item, then runs the one switch case that matches the type. Life and
 * magic bonuses step 1, 2 and 4 across the A, B and C tiers. Any type without its own case gets
 * gold only when goldAmount is positive.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;

namespace Zenvodor.XQuest2Base.Domain.Cards
{
    public class GameCardItemHelper
	{
		public static void InitItem(GameCardItem item, int goldAmount)
		{
	        // Fresh lists mean the dice cases below add to empty lists, so calling this twice on
	        // one item still leaves at most one die.
	        item.IncreaseDefenseDiceOneTurn = new System.Collections.Generic.List<XQConsts.DiceColors>();
	        item.IncreaseAttackDiceOneTurn = new System.Collections.Generic.List<XQConsts.DiceColors>();

	        switch (item.ItemType)
	        {
	            case XQConsts.ItemCardTypes.AddLifePointsA:
	                item.IncreaseLifePointsNotOverMax = 1;
	                break;
	            case XQConsts.ItemCardTypes.AddLifePointsB:
	                item.IncreaseLifePointsNotOverMax = 2;
	                break;
	            case XQConsts.ItemCardTypes.AddLifePointsC:
	                item.IncreaseLifePointsNotOverMax = 4;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsA:
	                item.IncreaseMagicPointsNotOverMax = 1;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsB:
	                item.IncreaseMagicPointsNotOverMax = 2;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsC:
	                item.IncreaseMagicPointsNotOverMax = 4;
	                break;
	            case XQConsts.ItemCardTypes.DoubleAttack:
	                item.IsDoubleAttacksActions = true;
	                break;
	            case XQConsts.ItemCardTypes.DoubleMovement:
	                item.IsDoubleMovementDiceCount = true;
	                break;
	            case XQConsts.ItemCardTypes.IncreaseAttackTurnA:
	                // The A tier adds one red die and the B tier one violet die, for attack here
	                // and for defense below.
	                item.IncreaseAttackDiceOneTurn.Add(XQConsts.DiceColors.Red);
	                break;
	            case XQConsts.ItemCardTypes.IncreaseAttackTurnB:
	                item.IncreaseAttackDiceOneTurn.Add(XQConsts.DiceColors.Violet);
	                break;
	            case XQConsts.ItemCardTypes.IncreaseDefenseTurnA:
	                item.IncreaseDefenseDiceOneTurn.Add(XQConsts.DiceColors.Red);
	                break;
	            case XQConsts.ItemCardTypes.IncreaseDefenseTurnB:
	                item.IncreaseDefenseDiceOneTurn.Add(XQConsts.DiceColors.Violet);
	                break;
	            case XQConsts.ItemCardTypes.RecoverMagicA:
	                item.IsOneSpellRecoveredOnePoint = true;
	                break;
	            case XQConsts.ItemCardTypes.RecoverMagicB:
	                item.IsOneSpellRecoveredComplete = true;
	                break;
	            case XQConsts.ItemCardTypes.SpawnMonster:
	                item.IsSpawnEnemy = true;
					// The enemy type is drawn at random on each call, so re-initialising an item
					// can change it.
					item.SpawnEnemyType = LevelHelper.GetRandomSpawnEnemyType();
	                break;
	            default:
	                // With zero or a negative amount, a default-case item gets no effect set by
	                // this method.
	                if (goldAmount > 0) {
						item.IncreaseGold = goldAmount;
					}
					break;
	        }
	    }
	}
}
