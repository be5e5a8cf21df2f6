/*
 * Holds one spell card's effects as public fields: lists of dice colours for dice-based effects,
 * and integer, boolean, float or enum magnitudes for the rest. The constructor gives every dice
 * list an empty list, so a fresh effect reports no dice until a list is filled. GetDiceParameter
 * scans the dice lists in a fixed priority order. It returns the first non-empty list, along with
 * the die type to roll and whether those dice add to existing ones. Effects that use only scalar
 * fields yield no dice list.
 */
namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    using System.Collections.Generic;
    using static Zenvodor.XQuestRogueBase.Common.XQConsts;
    using Newtonsoft.Json;

    public class GameCardSpellEffect
    {
        /// <summary>
        /// First in GetDiceParameter's order, so a spell that also fills a healing or bonus list
        /// still reports these dice, as DiceTypes.Attack.
        /// </summary>
        public List<DiceColors> DirectDamageDices;

        public int DirectDamageNoDefenseOnePerTurn;

        /// <summary>
        /// The only list that GetDiceParameter reports as DiceTypes.Spell; isIncrease stays false
        /// for it.
        /// </summary>
        public List<DiceColors> IncreaseLifePointsDices;

        public int IncreaseLifePointsOnePerTurn;

        public int IncreaseLifePointsDirect;
        public bool IsTargetSkippingTurn;

        public int IncreaseAttackActionsImmediate;

        public int IncreaseAttackActionsNextTurn;

        public List<DiceColors> IncreaseDefenseDicesOneTurn;
        public List<DiceColors> IncreaseAttackDicesOneTurn;

        /// <summary>
        /// The two Absolute lists are reported with isIncrease false, unlike every Increase list,
        /// so callers can tell the two kinds apart.
        /// </summary>
        public List<DiceColors> AbsoluteDefenseDicesUntilHurtDices;
        public List<DiceColors> AbsoluteAttackDicesUntilHurtDices;
        public List<DiceColors> IncreaseDefenseDicesUntilHurtDices;
        public List<DiceColors> IncreaseAttackDicesUntilHurtDices;

        public List<DiceColors> IncreaseDefenseDicesUntilEnemyVisible;
        public List<DiceColors> IncreaseAttackDicesUntilEnemyVisible;

        public int AbsoluteBaseDefenseUntilHurt;

        public int RevealAndDisarmTrapsDistance;

        public int DoubleGoldTurns;

        public bool IsDefenseSameAttackUntilEnemyVisible;

        public bool IsDoubleMovementSteps;

        public bool IsTeleportToBase;
        /// <summary>
        /// The only floating-point magnitude here; every other scalar is an int, bool or enum, and
        /// each defaults to zero, false or the enum's zero value.
        /// </summary>
        public float IncreaseDisarmGoldFactor;

        public EnemiesTypes EvokeEnemyType;

        public int EvokeCreaturesCount;

        public int EvokedCreatureHP;

        public List<DiceColors> IncreaseAttackDiceUnder30PctHP;

        public int IncreaseDisarmTrapDiceCount;

        public int PassOverTrapsTurns;

        public int IncreaseMovementStepsCount;

        /// <summary>
        /// Although the name covers both defense and attack, GetDiceParameter reports this list
        /// only as DiceTypes.Defense.
        /// </summary>
        public List<DiceColors> IncreaseDefenseAttackDicesNearEvoked;

        public bool IsTransformToCreature;

        public EnemiesTypes TransformToCreatureType;

        public int PassAndDamageEnemies;

        public int CharsSkippingTurnAtDistance;

        public int IncreaseLifePointsDirectSelfAndNear;

        public int DefendNextAttacks;

        public int DoubleDamageTurns;

        public int SwitchAttackDefenseTurns;

        public int JumpAndBackstabEnemy;

        public int BothCharsDamageDirect;
        /// <summary>
        /// Last in GetDiceParameter's scan, so it is reported only when every other dice list is
        /// null or empty.
        /// </summary>
        public List<DiceColors> CharsAt5DistanceIncreaseAttackDicesUntilHurt;
        /// <summary>
        /// Neither of the two permanent lists gets its own die type; they are reported as Attack
        /// and Defense with isIncrease true.
        /// </summary>
        public List<DiceColors> IncreaseAttackDicesPermanent;
        public List<DiceColors> IncreaseDefenseDicesPermanent;
        public List<DiceColors> IncreaseAttackDicesUnarmed;
        public List<DiceColors> IncreaseAttackDicesVsUndead;

        public int DealPctDamageToNear;

        public List<DiceColors> IncreaseAttackDicesIfKill;

        /// <summary>
        /// Although the name covers both attack and defense, GetDiceParameter reports this list
        /// only as DiceTypes.Attack.
        /// </summary>
        public List<DiceColors> IncreaseAttackDefenseDiceEvokedOneTurn;

        public int IncreaseLifePointsDirectEvoked;
        public int KillEvokedForHPPct;

        /// <summary>
        /// Every one of the 19 list fields starts empty rather than null, so Count checks work on a
        /// new object. A later assignment of null is still handled by the null checks in
        /// GetDiceParameter.
        /// </summary>
        public GameCardSpellEffect()
        {
            this.DirectDamageDices = new List<DiceColors>();
            this.IncreaseLifePointsDices = new List<DiceColors>();
            this.IncreaseDefenseDicesOneTurn = new List<DiceColors>();
            this.IncreaseAttackDicesOneTurn = new List<DiceColors>();
            this.AbsoluteDefenseDicesUntilHurtDices = new List<DiceColors>();
            this.AbsoluteAttackDicesUntilHurtDices = new List<DiceColors>();
            this.IncreaseDefenseDicesUntilHurtDices = new List<DiceColors>();
            this.IncreaseAttackDicesUntilHurtDices = new List<DiceColors>();
            this.IncreaseDefenseDicesUntilEnemyVisible = new List<DiceColors>();
            this.IncreaseAttackDicesUntilEnemyVisible = new List<DiceColors>();
            this.IncreaseAttackDiceUnder30PctHP = new List<DiceColors>();
            this.IncreaseDefenseAttackDicesNearEvoked = new List<DiceColors>();
            this.IncreaseAttackDefenseDiceEvokedOneTurn = new List<DiceColors>();
            this.IncreaseAttackDicesPermanent = new List<DiceColors>();
            this.IncreaseDefenseDicesPermanent = new List<DiceColors>();
            this.IncreaseAttackDicesUnarmed = new List<DiceColors>();
            this.IncreaseAttackDicesVsUndead = new List<DiceColors>();
            this.IncreaseAttackDicesIfKill = new List<DiceColors>();
            this.CharsAt5DistanceIncreaseAttackDicesUntilHurt = new List<DiceColors>();
        }

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes the returned list changes
        /// this effect. Checks run top to bottom and the first non-empty list wins. For example, if
        /// IncreaseDefenseDicesOneTurn and IncreaseAttackDicesPermanent both hold one colour, the
        /// result is the one-turn defense list with Defense and true. The permanent attack dice are
        /// never reported.
        /// </summary>
        public List<DiceColors> GetDiceParameter(out DiceTypes diceType, out bool isIncrease)
        {
            // Set before any check so both out parameters are assigned even on the null path; a
            // null result always comes with Attack and false.
            isIncrease = false;
            diceType = DiceTypes.Attack;

            // Each list is tested for null as well as emptiness, because the fields are public and
            // can be replaced after construction.
            if ((this.DirectDamageDices != null) && (this.DirectDamageDices.Count > 0))
            {
                diceType = DiceTypes.Attack;
                return this.DirectDamageDices;
            }

            // Healing dice rank below damage dice, so a card carrying both reports only its damage
            // dice.
            if ((this.IncreaseLifePointsDices != null) && (this.IncreaseLifePointsDices.Count > 0))
            {
                diceType = DiceTypes.Spell;
                return this.IncreaseLifePointsDices;
            }

            // From here on, every Increase list sets isIncrease to true before returning; only the
            // damage, healing and two Absolute lists leave it false.
            if ((this.IncreaseDefenseDicesOneTurn != null) && (this.IncreaseDefenseDicesOneTurn.Count > 0))
            {
                diceType = DiceTypes.Defense;
                isIncrease = true;
                return this.IncreaseDefenseDicesOneTurn;
            }

            if ((this.IncreaseAttackDicesOneTurn != null) && (this.IncreaseAttackDicesOneTurn.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesOneTurn;
            }

            // Unlike the Increase lists nearby, this returns with isIncrease still false from the
            // start of the method.
            if ((this.AbsoluteDefenseDicesUntilHurtDices != null) && (this.AbsoluteDefenseDicesUntilHurtDices.Count > 0))
            {
                diceType = DiceTypes.Defense;
                return this.AbsoluteDefenseDicesUntilHurtDices;
            }

            if ((this.AbsoluteAttackDicesUntilHurtDices != null) && (this.AbsoluteAttackDicesUntilHurtDices.Count > 0))
            {
                diceType = DiceTypes.Attack;
                return this.AbsoluteAttackDicesUntilHurtDices;
            }

            if ((this.IncreaseDefenseDicesUntilHurtDices != null) && (this.IncreaseDefenseDicesUntilHurtDices.Count > 0))
            {
                diceType = DiceTypes.Defense;
                isIncrease = true;
                return this.IncreaseDefenseDicesUntilHurtDices;
            }

            if ((this.IncreaseAttackDicesUntilHurtDices != null) && (this.IncreaseAttackDicesUntilHurtDices.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesUntilHurtDices;
            }

            if ((this.IncreaseDefenseDicesUntilEnemyVisible != null) && (this.IncreaseDefenseDicesUntilEnemyVisible.Count > 0))
            {
                diceType = DiceTypes.Defense;
                isIncrease = true;
                return this.IncreaseDefenseDicesUntilEnemyVisible;
            }

            if ((this.IncreaseAttackDicesUntilEnemyVisible != null) && (this.IncreaseAttackDicesUntilEnemyVisible.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesUntilEnemyVisible;
            }

            // The 30 percent condition in the field name is not checked here; this method only
            // reports the dice and their type.
            if ((this.IncreaseAttackDiceUnder30PctHP != null) && (this.IncreaseAttackDiceUnder30PctHP.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDiceUnder30PctHP;
            }

            if ((this.IncreaseDefenseAttackDicesNearEvoked != null) && (this.IncreaseDefenseAttackDicesNearEvoked.Count > 0))
            {
                diceType = DiceTypes.Defense;
                isIncrease = true;
                return this.IncreaseDefenseAttackDicesNearEvoked;
            }

            // Reported as Attack even though the name also mentions defense, mirroring the
            // Defense-only report of the list just above.
            if ((this.IncreaseAttackDefenseDiceEvokedOneTurn != null) && (this.IncreaseAttackDefenseDiceEvokedOneTurn.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDefenseDiceEvokedOneTurn;
            }

            if ((this.IncreaseAttackDicesPermanent != null) && (this.IncreaseAttackDicesPermanent.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesPermanent;
            }
            if ((this.IncreaseDefenseDicesPermanent != null) && (this.IncreaseDefenseDicesPermanent.Count > 0))
            {
                diceType = DiceTypes.Defense;
                isIncrease = true;
                return this.IncreaseDefenseDicesPermanent;
            }

            if ((this.IncreaseAttackDicesUnarmed != null) && (this.IncreaseAttackDicesUnarmed.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesUnarmed;
            }

            if ((this.IncreaseAttackDicesVsUndead != null) && (this.IncreaseAttackDicesVsUndead.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesVsUndead;
            }

            // Any kill condition the name suggests is not evaluated here; the list is returned
            // whenever it holds any colour.
            if ((this.IncreaseAttackDicesIfKill != null) && (this.IncreaseAttackDicesIfKill.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.IncreaseAttackDicesIfKill;
            }

            if ((this.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null) && (this.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0))
            {
                diceType = DiceTypes.Attack;
                isIncrease = true;
                return this.CharsAt5DistanceIncreaseAttackDicesUntilHurt;
            }

            // Reached when every dice list is null or empty. This includes effects built only from
            // scalar fields such as DoubleGoldTurns or EvokeCreaturesCount, so callers must handle
            // null before rolling.
            return null;
        }
    }
}
