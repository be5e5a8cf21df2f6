/*
 * Holds the data of one card effect as public fields: dice-color lists, counters, flags and an
 * evoked enemy type, with every list created empty by the constructor. GetDiceParameter scans the
 * dice lists in a fixed order and returns the first non-empty one. Through out parameters it also
 * reports which dice type that list stands for and whether it is a bonus on top of base dice. A
 * display layer can draw a single dice row from an effect this way, without knowing which of the
 * many fields was filled.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using C = Zenvodor.XQuest2Base.Common.XQConsts;

namespace Zenvodor.XQuest2Base.Domain.Cards
{
	public class GameCardSpellEffect
	{
		#region Attributes

		/// <summary>
		/// The list fields below hold dice colors, where one entry is one die. GetDiceParameter
		/// reads fourteen of them; the int, bool and enemy-type fields are plain values that it
		/// never reads.
		/// </summary>
		public List<C.DiceColors> DirectDamageDices;
		public int DirectDamageNoDefenseOnePerTurn;
		public List<C.DiceColors> IncreaseLifePointsDices;
		public int IncreaseLifePointsOnePerTurn;
		public int IncreaseLifePointsDirect;
		public bool IsTargetSkippingTurn;
		public bool IsCharsSameRoomSkippingTurn;
		public int IncreaseAttackActionsImmediate;
		public int IncreaseAttackActionsNextTurn;
		public List<C.DiceColors> IncreaseDefenseDicesOneTurn;
		public List<C.DiceColors> IncreaseAttackDicesOneTurn;
		public List<C.DiceColors> AbsoluteDefenseDicesUntilHurtDices;
		public List<C.DiceColors> AbsoluteAttackDicesUntilHurtDices;
		public List<C.DiceColors> IncreaseDefenseDicesUntilHurtDices;
		public List<C.DiceColors> IncreaseAttackDicesUntilHurtDices;
		public List<C.DiceColors> IncreaseDefenseDicesUntilEnemyVisible;
		public List<C.DiceColors> IncreaseAttackDicesUntilEnemyVisible;
		public List<C.DiceColors> CharsSameRoomIncreaseDefenseDicesUntilHurt;
		public List<C.DiceColors> CharsSameRoomIncreaseAttackDicesUntilHurt;
		public int AbsoluteBaseDefenseUntilHurt;
		public int RevealAndDisarmTrapsDistance;
		public int DoubleGoldTurns;
		public bool IsDefenseSameAttackUntilEnemyVisible;
		public bool IsDoubleMovementSteps;
		public C.EnemiesTypes EvokeEnemyType;
		public int EvokeCreaturesCount;
		public int EvokedCreatureHP;
		public List<C.DiceColors> IncreaseAttackDiceUnder30PctHP;
		public int IncreaseDisarmTrapDiceCount;
		public int PassOverTrapsTurns;
		public int IncreaseMovementStepsCount;
		public List<C.DiceColors> IncreaseDefenseAttackDicesNearEvoked;
		public int IncreaseLifePointsDirectAllAlliesSameRoom;
		public int AllowPassWallsTurns;
		#endregion

		/// <summary>
		/// Every one of the fourteen dice lists starts empty rather than null, so callers can add
		/// to them directly. The fields are public and can still be set to null later, which is why
		/// GetDiceParameter checks for null as well as for an empty list.
		/// </summary>
		public GameCardSpellEffect()
		{
			DirectDamageDices = new List<C.DiceColors>();
			IncreaseLifePointsDices = new List<C.DiceColors>();
			IncreaseDefenseDicesOneTurn = new List<C.DiceColors>();
			IncreaseAttackDicesOneTurn = new List<C.DiceColors>();
			AbsoluteDefenseDicesUntilHurtDices = new List<C.DiceColors>();
			AbsoluteAttackDicesUntilHurtDices = new List<C.DiceColors>();
			IncreaseDefenseDicesUntilHurtDices = new List<C.DiceColors>();
			IncreaseAttackDicesUntilHurtDices = new List<C.DiceColors>();
			IncreaseDefenseDicesUntilEnemyVisible = new List<C.DiceColors>();
			IncreaseAttackDicesUntilEnemyVisible = new List<C.DiceColors>();
			IncreaseAttackDiceUnder30PctHP = new List<C.DiceColors>();
			IncreaseDefenseAttackDicesNearEvoked = new List<C.DiceColors>();
			CharsSameRoomIncreaseDefenseDicesUntilHurt = new List<C.DiceColors>();
			CharsSameRoomIncreaseAttackDicesUntilHurt = new List<C.DiceColors>();
		}

		/// <summary>
		/// Returns the first list, in the order below, that is non-null and non-empty; later lists
		/// are never reported even if they are filled too. For example, an effect with both
		/// IncreaseAttackDicesOneTurn and AbsoluteDefenseDicesUntilHurtDices filled returns the
		/// former, with diceType Attack and isIncrease true. Returns null when no list has entries,
		/// and in that case the outs keep their defaults of Attack and false.
		/// </summary>
		public List<C.DiceColors> GetDiceParameter(out C.DiceTypes diceType, out Boolean isIncrease)
		{
			// The out parameters must be assigned on every path, including the final null return,
			// so defaults are set first.
			isIncrease = false;
			diceType = C.DiceTypes.Attack;

			if (DirectDamageDices != null && DirectDamageDices.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				return DirectDamageDices;
			}
			// Life-point dice are reported as the Spell dice type. isIncrease stays false here, so
			// no bonus marker goes with them.
			if (IncreaseLifePointsDices != null && IncreaseLifePointsDices.Count > 0)
			{
				diceType = C.DiceTypes.Spell;
				return IncreaseLifePointsDices;
			}
			if (IncreaseDefenseDicesOneTurn != null && IncreaseDefenseDicesOneTurn.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				isIncrease = true;
				return IncreaseDefenseDicesOneTurn;
			}
			if (IncreaseAttackDicesOneTurn != null && IncreaseAttackDicesOneTurn.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				isIncrease = true;
				return IncreaseAttackDicesOneTurn;
			}
			// The two Absolute lists keep isIncrease false, which separates them from the Increase
			// variants that use the same dice types.
			if (AbsoluteDefenseDicesUntilHurtDices != null && AbsoluteDefenseDicesUntilHurtDices.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				return AbsoluteDefenseDicesUntilHurtDices;
			}
			if (AbsoluteAttackDicesUntilHurtDices != null && AbsoluteAttackDicesUntilHurtDices.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				return AbsoluteAttackDicesUntilHurtDices;
			}
			if (IncreaseDefenseDicesUntilHurtDices != null && IncreaseDefenseDicesUntilHurtDices.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				isIncrease = true;
				return IncreaseDefenseDicesUntilHurtDices;
			}
			if (IncreaseAttackDicesUntilHurtDices != null && IncreaseAttackDicesUntilHurtDices.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				isIncrease = true;
				return IncreaseAttackDicesUntilHurtDices;
			}
			if (IncreaseDefenseDicesUntilEnemyVisible != null && IncreaseDefenseDicesUntilEnemyVisible.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				isIncrease = true;
				return IncreaseDefenseDicesUntilEnemyVisible;
			}
			if (IncreaseAttackDicesUntilEnemyVisible != null && IncreaseAttackDicesUntilEnemyVisible.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				isIncrease = true;
				return IncreaseAttackDicesUntilEnemyVisible;
			}
			if (IncreaseAttackDiceUnder30PctHP != null && IncreaseAttackDiceUnder30PctHP.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				isIncrease = true;
				return IncreaseAttackDiceUnder30PctHP;
			}
			// This list is reported only as Defense, even though the field name covers both
			// defense and attack.
			if (IncreaseDefenseAttackDicesNearEvoked != null && IncreaseDefenseAttackDicesNearEvoked.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				isIncrease = true;
				return IncreaseDefenseAttackDicesNearEvoked;
			}
			if (CharsSameRoomIncreaseDefenseDicesUntilHurt != null && CharsSameRoomIncreaseDefenseDicesUntilHurt.Count > 0)
			{
				diceType = C.DiceTypes.Defense;
				isIncrease = true;
				return CharsSameRoomIncreaseDefenseDicesUntilHurt;
			}
			if (CharsSameRoomIncreaseAttackDicesUntilHurt != null && CharsSameRoomIncreaseAttackDicesUntilHurt.Count > 0)
			{
				diceType = C.DiceTypes.Attack;
				isIncrease = true;
				return CharsSameRoomIncreaseAttackDicesUntilHurt;
			}
			// Also reached when every list is null, so callers must handle a null result.
			return null;
		}
	}
}
