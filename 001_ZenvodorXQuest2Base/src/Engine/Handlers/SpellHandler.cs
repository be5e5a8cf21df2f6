/*
 * Applies a spell's cost and effects when it is cast, and tells the caller which follow-up step
 * the screen needs. HandleSpellEffects stores the caster, target and spell, applies immediate
 * effects, queues lasting ones on characters, and returns a result code. Each matching effect
 * block overwrites that code, so the last matching block decides it. After RollSpellDice, the
 * caller rolls SpellDices and must call CompleteSpellEffects on the same instance, since it reads
 * the stored Caster, Target and Spell. After EvokeCreature, the caller reads the three evoke
 * fields.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using System.Collections.Generic;

namespace Zenvodor.XQuest2Base.Engine.Handlers
{
	public class SpellHandler
	{
		/// <summary>
		/// Follow-up requested by HandleSpellEffects: nothing, a dice roll finished by
		/// CompleteSpellEffects, showing the effect on the target, or summoning creatures.
		/// </summary>
		public enum SpellHandlerResults
		{
			None,
			RollSpellDice,
			ShowSpellEffectOnTarget,
			EvokeCreature
		}

		public LevelCharacter Caster;

		public LevelCharacter Target;

		public GameCardSpell Spell;

		/// <summary>
		/// Dice to roll for a dice-based spell; set only when the spell has damage or healing dice.
		/// </summary>
		public List<XQConsts.DiceColors> SpellDices;

		public XQConsts.EnemiesTypes EvokeEnemyType;

		public int EvokeCreaturesCount;

		public int EvokeCreaturesHP;

		/// <summary>
		/// Works through the effect checks in a fixed order, and later blocks can replace the
		/// result set by earlier ones. For example, a spell with both DirectDamageDices and
		/// IncreaseLifePointsDirect returns None, because the healing block comes after the dice
		/// block.
		/// </summary>
		public SpellHandler.SpellHandlerResults HandleSpellEffects(Level level, LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
		{
			this.Caster = caster;
			this.Target = target;
			this.Spell = spell;
			SpellHandler.SpellHandlerResults spellHandlerResults = SpellHandler.SpellHandlerResults.None;
			// The magic cost is deducted before any effect check, whatever the spell's effects
			// are.
			caster.RemoveMagicPoints(spell.MagicCost);
			// The cast count goes down only while it is positive, so it stops at zero and never
			// goes negative.
			if (spell.CurrentCastCount > 0)
			{
				spell.CurrentCastCount--;
			}
			if (spell.Effect.DirectDamageDices != null && spell.Effect.DirectDamageDices.Count > 0)
			{
				this.SpellDices = spell.Effect.DirectDamageDices;
				spellHandlerResults = SpellHandler.SpellHandlerResults.RollSpellDice;
			}
			// When a spell has both damage and healing dice, this assignment replaces SpellDices,
			// so the roll uses the healing dice.
			if (spell.Effect.IncreaseLifePointsDices != null && spell.Effect.IncreaseLifePointsDices.Count > 0)
			{
				this.SpellDices = spell.Effect.IncreaseLifePointsDices;
				spellHandlerResults = SpellHandler.SpellHandlerResults.RollSpellDice;
			}
			if (spell.Effect.IsTargetSkippingTurn)
			{
				target.Stun();
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IncreaseAttackActionsImmediate > 0)
			{
				target.IncreaseCurrentAttackActions(spell.Effect.IncreaseAttackActionsImmediate);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IncreaseAttackActionsNextTurn > 0)
			{
				// Effects that play out over later turns are stored on the target through
				// AddSpellEffects instead of being applied now.
				target.AddSpellEffects(spell);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.DirectDamageNoDefenseOnePerTurn > 0)
			{
				target.AddSpellEffects(spell);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IncreaseLifePointsOnePerTurn > 0)
			{
				target.AddSpellEffects(spell);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IncreaseLifePointsDirect > 0)
			{
				target.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirect);
				// Direct healing takes effect at once, so the result is reset to None and no extra
				// display is requested.
				spellHandlerResults = SpellHandler.SpellHandlerResults.None;
			}
			if (spell.Effect.IsTargetSkippingTurn)
			{
				target.Stun();
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IsCharsSameRoomSkippingTurn)
			{
				// This lookup passes different flag values than the ally lookups further down, and
				// every character it returns is stunned.
				List<LevelCharacter> charsInSameRoom = level.GetCharsInSameRoom(caster, false, true);
				foreach (LevelCharacter character in charsInSameRoom)
				{
					character.Stun();
				}
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if ((spell.Effect.IncreaseDefenseDicesOneTurn != null && spell.Effect.IncreaseDefenseDicesOneTurn.Count > 0) || (spell.Effect.IncreaseAttackDicesOneTurn != null && spell.Effect.IncreaseAttackDicesOneTurn.Count > 0) || (spell.Effect.AbsoluteDefenseDicesUntilHurtDices != null && spell.Effect.AbsoluteDefenseDicesUntilHurtDices.Count > 0) || (spell.Effect.AbsoluteAttackDicesUntilHurtDices != null && spell.Effect.AbsoluteAttackDicesUntilHurtDices.Count > 0) || (spell.Effect.IncreaseDefenseDicesUntilHurtDices != null && spell.Effect.IncreaseDefenseDicesUntilHurtDices.Count > 0) || (spell.Effect.IncreaseAttackDicesUntilHurtDices != null && spell.Effect.IncreaseAttackDicesUntilHurtDices.Count > 0) || (spell.Effect.IncreaseDefenseDicesUntilEnemyVisible != null && spell.Effect.IncreaseDefenseDicesUntilEnemyVisible.Count > 0) || (spell.Effect.IncreaseAttackDicesUntilEnemyVisible != null && spell.Effect.IncreaseAttackDicesUntilEnemyVisible.Count > 0) || spell.Effect.IsDefenseSameAttackUntilEnemyVisible || spell.Effect.AbsoluteBaseDefenseUntilHurt > 0)
			{
				target.AddSpellEffects(spell);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.PassOverTrapsTurns > 0 || spell.Effect.AllowPassWallsTurns > 0 || spell.Effect.DoubleGoldTurns > 0)
			{
				target.AddSpellEffects(spell);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.RevealAndDisarmTrapsDistance > 0)
			{
				level.DisarmTrapsByDistance(caster, spell.Effect.RevealAndDisarmTrapsDistance);
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.IsDoubleMovementSteps)
			{
				// Adds the target's maximum movement points to its current steps, so a character
				// with 4 of 4 steps left ends up with 8.
				target.IncreaseCurrentMovementSteps(target.GetMaxMovementPoints());
				spellHandlerResults = SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget;
			}
			if (spell.Effect.EvokeCreaturesCount > 0)
			{
				// The caller reads these three fields when the result is EvokeCreature.
				this.EvokeCreaturesCount = spell.Effect.EvokeCreaturesCount;
				this.EvokeEnemyType = spell.Effect.EvokeEnemyType;
				this.EvokeCreaturesHP = spell.Effect.EvokedCreatureHP;
				spellHandlerResults = SpellHandler.SpellHandlerResults.EvokeCreature;
			}
			if (spell.Effect.IncreaseLifePointsDirectAllAlliesSameRoom > 0)
			{
				List<LevelCharacter> allies = level.GetCharsInSameRoom(caster, true, false);
				foreach (LevelCharacter ally in allies)
				{
					ally.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirectAllAlliesSameRoom);
				}
				spellHandlerResults = SpellHandler.SpellHandlerResults.None;
			}
			if ((spell.Effect.CharsSameRoomIncreaseDefenseDicesUntilHurt != null && spell.Effect.CharsSameRoomIncreaseDefenseDicesUntilHurt.Count > 0) || (spell.Effect.CharsSameRoomIncreaseAttackDicesUntilHurt != null && spell.Effect.CharsSameRoomIncreaseAttackDicesUntilHurt.Count > 0))
			{
				List<LevelCharacter> buffedAllies = level.GetCharsInSameRoom(caster, true, false);
				foreach (LevelCharacter ally in buffedAllies)
				{
					ally.AddSpellEffects(spell);
					// Each buffed ally also gets CreateEffectSpell, which the single-target
					// AddSpellEffects calls above do not make.
					ally.CreateEffectSpell();
				}
				spellHandlerResults = SpellHandler.SpellHandlerResults.None;
			}
			return spellHandlerResults;
		}

		/// <summary>
		/// Finishes a dice spell using the Caster, Target and Spell stored by the last
		/// HandleSpellEffects call. A roll of zero or less changes nothing. For damage dice, it
		/// returns the result of RemoveCharacterLife; otherwise it returns false.
		/// </summary>
		public bool CompleteSpellEffects(Level level, int diceResult)
		{
			bool result = false;
			if (this.Spell.Effect.DirectDamageDices != null && this.Spell.Effect.DirectDamageDices.Count > 0 && diceResult > 0)
			{
				result = level.RemoveCharacterLife(this.Target, this.Caster, diceResult);
			}
			// For healing dice, the whole rolled total is added to the target's health.
			if (this.Spell.Effect.IncreaseLifePointsDices != null && this.Spell.Effect.IncreaseLifePointsDices.Count > 0 && diceResult > 0)
			{
				this.Target.IncreaseCurrentHealthPoints(diceResult);
			}
			return result;
		}
	}
}
