/*
 * Applies a cast spell in two phases. HandleSpellEffects pays the mana cost, applies immediate
 * effects, and stores the caster, the target, the spell and any dice or evocation data on the
 * instance. Its return value tells the caller what to do next. When it returns RollSpellDice, the
 * caller rolls SpellDices and passes the total to CompleteSpellEffects, which reads the stored
 * fields. The same instance must therefore be used, and HandleSpellEffects must run first. Every
 * matching effect check applies, but each one overwrites the result, so the last matching check
 * decides what is returned.
 */
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using System;
using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Engine.Handlers
{
    public class SpellHandler
    {
        #region public Classes/Enums
        public enum SpellHandlerResults { None, RollSpellDice, ShowSpellEffectOnTarget, EvokeCreature, TargetTransformed }
        #endregion

        #region Properties
        /// <summary>
        /// Set on every HandleSpellEffects call and read later by CompleteSpellEffects.
        /// </summary>
        public LevelCharacter Caster;
        public LevelCharacter Target;
        public GameCardSpell Spell;

        /// <summary>
        /// Holds the dice for the pending roll. If a spell has both damage dice and heal dice, the
        /// heal dice are stored last and win.
        /// </summary>
        public List<XQConsts.DiceColors> SpellDices;
        public XQConsts.EnemiesTypes EvokeEnemyType;
        public int EvokeCreaturesCount;
        public int EvokeCreaturesHP;
        /// <summary>
        /// Only set to true by this class, never cleared, so it stays true for later casts through
        /// the same instance.
        /// </summary>
        public bool IsAllowedMoreMovements;
        #endregion

        #region Activate Spell
        public SpellHandlerResults HandleSpellEffects(Level level, LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
        {
            Caster = caster;
            Target = target;
            Spell = spell;

            SpellHandlerResults result = SpellHandlerResults.None;

            // decrease Mag
            caster.RemoveMagicPoints(spell.MagicCost);
            // decrease CurrentCastCount
            if (spell.CurrentCastCount > 0)
            {
                // Limited-use counts are lowered only while positive, so a count of zero stays
                // zero.
                spell.CurrentCastCount--;
            }

            if (spell.Effect.DirectDamageDices != null && spell.Effect.DirectDamageDices.Count > 0)
            {
                // Apply dice effect spell
                this.SpellDices = spell.Effect.DirectDamageDices;
                result = SpellHandlerResults.RollSpellDice;
            }
            if (spell.Effect.IncreaseLifePointsDices != null && spell.Effect.IncreaseLifePointsDices.Count > 0)
            {
                this.SpellDices = spell.Effect.IncreaseLifePointsDices;
                result = SpellHandlerResults.RollSpellDice;
            }

            // handled after spellDices, otherwise it willnt be possible commit damage (char skipped first)
            if (spell.Effect.IsTargetSkippingTurn)
            {
                target.Stun();
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            if (spell.Effect.IncreaseAttackActionsImmediate > 0)
            {
                // Apply effect spell target
                target.IncreaseCurrentAttackActions(spell.Effect.IncreaseAttackActionsImmediate);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }
            if (spell.Effect.IncreaseAttackActionsNextTurn > 0)
            {
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }
            // 5 direct damage NO defense, only once while he can see enemy
            if (spell.Effect.DirectDamageNoDefenseOnePerTurn > 0)
            {
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }
            // 2 points of heal per turn, only once while he can see an enemy.
            if (spell.Effect.IncreaseLifePointsOnePerTurn > 0)
            {
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }
            // 5 points of heal immediatly on the chars
            if (spell.Effect.IncreaseLifePointsDirect > 0)
            {
                // Direct healing resets the result to None, overriding earlier effect results;
                // later checks can still change it.
                target.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirect);
                result = SpellHandlerResults.None;
            }
			// 1 turn stun
            if (spell.Effect.IsTargetSkippingTurn)
            {
                target.Stun();
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            // Add single turn increase defense for target
            if ((spell.Effect.IncreaseDefenseDicesOneTurn != null && spell.Effect.IncreaseDefenseDicesOneTurn.Count > 0)
            // Add single turn increase attack for target
             || (spell.Effect.IncreaseAttackDicesOneTurn != null && spell.Effect.IncreaseAttackDicesOneTurn.Count > 0)
             || (spell.Effect.AbsoluteDefenseDicesUntilHurtDices != null && spell.Effect.AbsoluteDefenseDicesUntilHurtDices.Count > 0)
             || (spell.Effect.AbsoluteAttackDicesUntilHurtDices != null && spell.Effect.AbsoluteAttackDicesUntilHurtDices.Count > 0)
             || (spell.Effect.IncreaseDefenseDicesUntilHurtDices != null && spell.Effect.IncreaseDefenseDicesUntilHurtDices.Count > 0)
             || (spell.Effect.IncreaseAttackDicesUntilHurtDices != null && spell.Effect.IncreaseAttackDicesUntilHurtDices.Count > 0)
             || (spell.Effect.IncreaseDefenseDicesUntilEnemyVisible != null && spell.Effect.IncreaseDefenseDicesUntilEnemyVisible.Count > 0)
             || (spell.Effect.IncreaseAttackDicesUntilEnemyVisible != null && spell.Effect.IncreaseAttackDicesUntilEnemyVisible.Count > 0)
             || spell.Effect.IsDefenseSameAttackUntilEnemyVisible
             || spell.Effect.AbsoluteBaseDefenseUntilHurt > 0
             || spell.Effect.DoubleDamageTurns > 0
             || spell.Effect.SwitchAttackDefenseTurns > 0
             || spell.Effect.DefendNextAttacks > 0)
            {
                // Every buff in this group is stored on the target through the same call; the
                // target keeps the duration logic.
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            if (spell.Effect.PassOverTrapsTurns > 0 || spell.Effect.DoubleGoldTurns > 0)
            {
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            // Detect traps
            if (spell.Effect.RevealAndDisarmTrapsDistance > 0)
            {
                // Traps are revealed around the caster's position, not the target's.
                level.DisarmTrapsByDistance(caster, spell.Effect.RevealAndDisarmTrapsDistance);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            if (spell.Effect.IsDoubleMovementSteps)
            {
                target.IncreaseCurrentMovementSteps(target.GetMaxMovementPoints());
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
                IsAllowedMoreMovements = true;
            }

            // Evoke specific enemies near
            if (spell.Effect.EvokeCreaturesCount > 0)
            {
                // The evocation data is only stored here; the caller spawns the creatures using
                // these fields.
                EvokeCreaturesCount = spell.Effect.EvokeCreaturesCount;
                EvokeEnemyType = spell.Effect.EvokeEnemyType;
                EvokeCreaturesHP = spell.Effect.EvokedCreatureHP;
                result = SpellHandlerResults.EvokeCreature;
            }

            if (spell.Effect.IsTransformToCreature)
            {
                // Transformation only affects heroes and toggles between creature form and normal
                // form. A non-hero target leaves the result unchanged.
                if (target.IsHero)
                {
                    if (target.IsTransformed)
                    {
                        ((Hero)target).TransformToNormal();
                    }
                    else
                    {
                        ((Hero)target).TransformToCreature(spell.Effect.TransformToCreatureType);
                    }
                    result = SpellHandlerResults.TargetTransformed;
                }
            }

            if (spell.Effect.KillEvokedForHPPct > 0)
            {
                // The caster's evoked creatures are removed first, then healing is count × pct /
                // 100, rounded by Convert.ToInt32. For example, 3 creatures at 50 gives 1.5, which
                // rounds to 2. A single creature at 30 gives 0.3, which rounds to 0.
                int count = level.RemoveEvokedCreatures(caster.CharId, true);
                if (count > 0)
                {
                    int inc = Convert.ToInt32(((double)count / (double)100) * (double)spell.Effect.KillEvokedForHPPct);
                    caster.IncreaseCurrentHealthPoints(inc);
                    result = SpellHandlerResults.None;
                }
                else
                {
                    result = SpellHandlerResults.ShowSpellEffectOnTarget;
                }
            }

            if (spell.Effect.IncreaseLifePointsDirectEvoked > 0)
            {
                // The null check lets a caster with no evoked creatures cast this without effect
                // while still getting the effect result.
                List<Enemy> evoked = level.GetEvokedCreatures(caster.CharId);
                if (evoked != null)
                {
                    foreach (Enemy enemy in evoked)
                    {
                        enemy.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirectEvoked);
                    }
                }
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }

            if (spell.Effect.IncreaseAttackDefenseDiceEvokedOneTurn != null && spell.Effect.IncreaseAttackDefenseDiceEvokedOneTurn.Count > 0)
            {
                List<Enemy> evoked = level.GetEvokedCreatures(caster.CharId);
                if (evoked != null)
                {
                    foreach (Enemy enemy in evoked)
                    {
                        enemy.AddSpellEffects(spell);
                        // Each evoked creature gets the stored spell and its own visual effect;
                        // the result is None because the effect is shown per creature.
                        enemy.CreateEffectSpell();
                    }
                }
                result = SpellHandlerResults.None;
            }
            // X points of direct damage to both the character and the opponent
            if (spell.Effect.BothCharsDamageDirect > 0)
            {
                // The caster takes the damage with no source character, while the target takes it
                // with the caster recorded as the source.
                level.RemoveCharacterLife(caster, null, spell.Effect.BothCharsDamageDirect);
                level.RemoveCharacterLife(target, caster, spell.Effect.BothCharsDamageDirect);
                result = SpellHandlerResults.None;
            }
            // increase life direct for char and near chars (NOT evocated)
            if (spell.Effect.IncreaseLifePointsDirectSelfAndNear > 0)
            {
                caster.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirectSelfAndNear);
                // Healing reaches the caster and every character returned as adjacent to it, each
                // by the same amount.
                List<LevelCharacter> chars = level.GetAdiacentChars(caster, false);
                if (chars != null && chars.Count > 0)
                {
                    foreach (LevelCharacter c in chars)
                    {
                        c.IncreaseCurrentHealthPoints(spell.Effect.IncreaseLifePointsDirectSelfAndNear);
                    }
                }
                result = SpellHandlerResults.None;
            }

            // can move over other enemies and also can 'attack after walk'
            if (spell.Effect.PassAndDamageEnemies > 0)
            {
                target.AddSpellEffects(spell);
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
                IsAllowedMoreMovements = true;
            }

            // jump over other enemies and also can 'attack after walk'
            if (spell.Effect.JumpAndBackstabEnemy > 0)
            {
                level.JumpAndBackstab(caster, target, spell.Effect.JumpAndBackstabEnemy);
                result = SpellHandlerResults.None;
            }

            // Mark enemies in range so they skip (lose) next turn
            if (spell.Effect.CharsSkippingTurnAtDistance > 0)
            {
                // Every character returned within the spell's distance of the caster is stunned,
                // not just the target.
                List<LevelCharacter> chars = level.GetCharsAtDistance(caster, spell.Effect.CharsSkippingTurnAtDistance, false);
                foreach (LevelCharacter c in chars)
                {
                    c.Stun();
                }
                result = SpellHandlerResults.ShowSpellEffectOnTarget;
            }
            // chars near at 5 distance gain attack dices until hurt
            if (spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null && spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0)
            {
                // The distance here is a fixed 5, independent of the spell's data.
                List<LevelCharacter> chars = level.GetCharsAtDistance(caster, 5, true);
                if (chars != null)
                {
                    foreach (LevelCharacter c in chars)
                    {
                        c.AddSpellEffects(spell);
                        c.CreateEffectSpell();
                    }
                }
                result = SpellHandlerResults.None;
            }

            return result;
        }
        #endregion

        #region Spell dice result
        /// <summary>
        /// Complete spell effect when dice result is known
        /// </summary>
        /// <param name="level"></param>
        /// <param name="diceResult"></param>
        /// <returns></returns>
        public bool CompleteSpellEffects(Level level, int diceResult)
        {
            // Uses the stored Spell, Target and Caster, so HandleSpellEffects must have run on
            // this instance. A roll of 0 or less only shows a miss. If the spell has both damage
            // dice and heal dice, both branches apply the same roll. Only the damage branch can
            // report a kill.
            bool isTargetDead = false;

            if (Spell.Effect.DirectDamageDices != null && Spell.Effect.DirectDamageDices.Count > 0)
            {
                // Apply dice effect spell
                if (diceResult > 0)
                {
                    // Damage is dealt with the caster as the source; the level call's return value
                    // reports whether the target died.
                    isTargetDead = level.RemoveCharacterLife(Target, Caster, diceResult);
                }
                else
                {
                    Target.CreateEffectMiss();
                }
            }
            if (Spell.Effect.IncreaseLifePointsDices != null && Spell.Effect.IncreaseLifePointsDices.Count > 0)
            {
                if (diceResult > 0)
                {
                    Target.IncreaseCurrentHealthPoints(diceResult);
                }
                else
                {
                    Target.CreateEffectMiss();
                }
            }

            return isTargetDead;
        }
        #endregion
    }
}
