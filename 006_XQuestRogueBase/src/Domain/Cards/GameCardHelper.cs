/*
 * Sets up an item card's effect fields and gold price from its ItemType. InitItem first gives the
 * card fresh one-turn dice lists and a zero cost, then a single switch case sets that type's
 * effect and price. SpawnMonster picks a random enemy type and sets no price, and any type not
 * listed carries a gold amount instead. Only the dice lists and GoldCost are reset here; other
 * effect fields keep whatever they held before the call.
 */
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    public class GameCardItemHelper
	{
		/// <summary>
		/// goldAmount is read only by the default branch, so it has no effect for any listed item
		/// type.
		/// </summary>
		public static void InitItem(GameCardItem item, int goldAmount)
		{
	        // New lists on each call mean the Add calls below start from empty lists and colors
	        // never pile up if the same card is set up twice.
	        item.IncreaseDefenseDiceOneTurn = new System.Collections.Generic.List<XQConsts.DiceColors>();
	        item.IncreaseAttackDiceOneTurn = new System.Collections.Generic.List<XQConsts.DiceColors>();
			// Reset first so SpawnMonster and the default branch, which set no price, end with a
			// cost of 0.
			item.GoldCost = 0;

	        switch (item.ItemType)
	        {
	            // The A, B and C tiers scale together: for example AddLifePointsB restores 2
	            // points, not going over the maximum, for 250 gold.
	            case XQConsts.ItemCardTypes.AddLifePointsA:
	                item.IncreaseLifePointsNotOverMax = 1;
					item.GoldCost = 100;
	                break;
	            case XQConsts.ItemCardTypes.AddLifePointsB:
	                item.IncreaseLifePointsNotOverMax = 2;
					item.GoldCost = 250;
	                break;
	            case XQConsts.ItemCardTypes.AddLifePointsC:
	                item.IncreaseLifePointsNotOverMax = 4;
					item.GoldCost = 600;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsA:
	                item.IncreaseMagicPointsNotOverMax = 1;
					item.GoldCost = 100;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsB:
	                item.IncreaseMagicPointsNotOverMax = 2;
					item.GoldCost = 250;
	                break;
	            case XQConsts.ItemCardTypes.AddMagicPointsC:
	                item.IncreaseMagicPointsNotOverMax = 4;
					item.GoldCost = 600;
	                break;
	            case XQConsts.ItemCardTypes.AddMaxLifePoints:
	                item.IncreaseMaxLifePoints = 1;
					item.GoldCost = 2500;
	                break;
	            case XQConsts.ItemCardTypes.AddMaxMagicPoints:
	                item.IncreaseMaxMagicPoints = 1;
					item.GoldCost = 2500;
	                break;
	            case XQConsts.ItemCardTypes.DoubleAttack:
	                item.IsDoubleAttacksActions = true;
					item.GoldCost = 400;
	                break;
	            case XQConsts.ItemCardTypes.DoubleMovement:
	                item.IsDoubleMovementDiceCount = true;
					item.GoldCost = 200;
	                break;
	            case XQConsts.ItemCardTypes.IncreaseAttackTurnA:
	                // Adds one Red die for a single turn; the B tier adds a Violet die instead and
	                // costs 500.
	                item.IncreaseAttackDiceOneTurn.Add(XQConsts.DiceColors.Red);
					item.GoldCost = 300;
	                break;
	            case XQConsts.ItemCardTypes.IncreaseAttackTurnB:
	                item.IncreaseAttackDiceOneTurn.Add(XQConsts.DiceColors.Violet);
					item.GoldCost = 500;
	                break;
	            case XQConsts.ItemCardTypes.IncreaseDefenseTurnA:
	                item.IncreaseDefenseDiceOneTurn.Add(XQConsts.DiceColors.Red);
					item.GoldCost = 300;
	                break;
	            case XQConsts.ItemCardTypes.IncreaseDefenseTurnB:
	                item.IncreaseDefenseDiceOneTurn.Add(XQConsts.DiceColors.Violet);
					item.GoldCost = 500;
	                break;
	            case XQConsts.ItemCardTypes.RecoverMagicA:
	                item.IsOneSpellRecoveredOnePoint = true;
					item.GoldCost = 300;
	                break;
	            case XQConsts.ItemCardTypes.RecoverMagicB:
	                item.IsOneSpellRecoveredComplete = true;
					item.GoldCost = 700;
	                break;
	            case XQConsts.ItemCardTypes.DiscoverTraps:
	                item.DiscoverTrapsByRange = 6;
					item.GoldCost = 250;
	                break;
	            case XQConsts.ItemCardTypes.ScrollTeleport:
	                item.IsTeleportToBase = true;
					item.GoldCost = 350;
	                break;
	            case XQConsts.ItemCardTypes.Unkillable:
	                item.IsUnkillableOneTurn = true;
					item.GoldCost = 1500;
	                break;
	            case XQConsts.ItemCardTypes.SpawnMonster:
	                item.IsSpawnEnemy = true;
					// The enemy type is drawn once, when the card is set up, so two SpawnMonster
					// cards can spawn different enemies.
					item.SpawnEnemyType = LevelHelper.GetRandomSpawnEnemyType();
	                break;
	            default:
	                // For example, goldAmount 50 sets IncreaseGold to 50, while 0 or a negative
	                // amount leaves IncreaseGold unchanged.
	                if (goldAmount > 0) {
						item.IncreaseGold = goldAmount;
					}
					break;
	        }
	    }
	}
}
