using System;
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    /// <summary>
    /// Equipment effect class.
    /// </summary>
    public class GameCardEquipmentEffect
    {
        /// <summary>
        /// Absolute value for defense result. This will be based on the result parameters.
        /// </summary>
        public int DefenseFixedValueAbsolute;

        /// <summary>
        /// Increase value for defense result. This will be added to the original value.
        /// </summary>
        public int DefenseFixedValueIncrease;

        /// <summary>
        /// Absolute value for attack dice. If this parameter is set, the original
        /// dice parameters will be forgotten and replaced by these values.
        /// </summary>
        public List<XQConsts.DiceColors> AttackDiceAbsolute;

        /// <summary>
        /// Absolute value for defense dice. If this parameter is set, the original
        /// dice parameters will be forgotten and replaced by these values.
        /// </summary>
        public List<XQConsts.DiceColors> DefenseDiceAbsolute;

        /// <summary>
        /// Increased value for attack dice. If this parameter is set, the dice
        /// will take the original parameters + these parameters.
        /// </summary>
        public List<XQConsts.DiceColors> AttackDiceIncrease;

        /// <summary>
        /// Increased value for defense dice. If this parameter is set, the dice
        /// will take the original parameters + these parameters.
        /// </summary>
        public List<XQConsts.DiceColors> DefenseDiceIncrease;

        /// <summary>
        /// Decrease movement count by this value.
        /// </summary>
        public int DecreaseMovementCount;

        /// <summary>
        /// Increase movement count by this value.
        /// </summary>
        public int IncreaseMovementCount;

        /// <summary>
        /// Increase hero's maximum life amount.
        /// </summary>
        public int IncreaseMaxLifeAmount;

        /// <summary>
        /// Increase hero's maximum magic amount.
        /// </summary>
        public int IncreaseMaxMagicAmount;

        /// <summary>
        /// Increase life after each won attack.
        /// </summary>
        public int IncreaseLifeOnAttack;

        /// <summary>
        /// Increase magic after each won attack.
        /// </summary>
        public int IncreaseMagicOnAttack;

        /// <summary>
        /// Increase life after each spell.
        /// </summary>
        public int IncreaseLifeOnSpell;

        /// <summary>
        /// Increase magic after each spell.
        /// </summary>
        public int IncreaseMagicOnSpell;

        /// <summary>
        /// If true, diagonal attack is allowed.
        /// </summary>
        public bool IsAllowDiagonalAttack;

        /// <summary>
        /// If true, ranged attack is allowed.
        /// </summary>
        public bool IsAllowRangedAttack;

        /// <summary>
        /// If true, forbids the use of shield.
        /// </summary>
        public bool IsForbidShield;

        /// <summary>
        /// Increase luck factor (real percent value).
        /// </summary>
        public float IncreaseLuckFactor;

        /// <summary>
        /// Increase gold factor (real percent value).
        /// </summary>
        public float IncreaseGoldFactor;

        /// <summary>
        /// Increase spell slots count.
        /// </summary>
        public int IncreaseSpellSlotsClount;

        /// <summary>
        /// Increase maximum items count (usable cards).
        /// </summary>
        public int IncreaseMaxItemsCount;

        /// <summary>
        /// Target skip turn probability in percent (floating point value).
        /// </summary>
        public float TargetSkipTurnPct;

        /// <summary>
        /// Increase backstab/throwing attack dices.
        /// </summary>
        public List<XQConsts.DiceColors> BackstabAttackDiceIncrease;

        /// <summary>
        /// Increase attack value on specific character types.
        /// </summary>
        public List<XQConsts.EnemiesTypes> IncreaseAttackVersusCharTypes;

        /// <summary>
        /// Dice to use when attacking those char types.
        /// </summary>
        public List<XQConsts.DiceColors> IncreaseAttackVersusDice;

        /// <summary>
        /// Increase defense value on specific character types.
        /// </summary>
        public List<XQConsts.EnemiesTypes> IncreaseDefenseVersusCharTypes;

        /// <summary>
        /// Dice to use when defending against those char types.
        /// </summary>
        public List<XQConsts.DiceColors> IncreaseDefenseVersusDice;

        /// <summary>
        /// Init an equipment effect instance.
        /// </summary>
        public GameCardEquipmentEffect()
        {
            AttackDiceAbsolute = new List<XQConsts.DiceColors>();
            DefenseDiceAbsolute = new List<XQConsts.DiceColors>();
            AttackDiceIncrease = new List<XQConsts.DiceColors>();
            DefenseDiceIncrease = new List<XQConsts.DiceColors>();
            BackstabAttackDiceIncrease = new List<XQConsts.DiceColors>();
            IncreaseAttackVersusCharTypes = new List<XQConsts.EnemiesTypes>();
            IncreaseAttackVersusDice = new List<XQConsts.DiceColors>();
            IncreaseDefenseVersusCharTypes = new List<XQConsts.EnemiesTypes>();
            IncreaseDefenseVersusDice = new List<XQConsts.DiceColors>();
        }

        /// <summary>
        /// Return the dice colors, type and value (i.e edited/increased values).
        /// </summary>
        /// <param name="diceType">Type returned.</param>
        /// <param name="isIncrease">If true, values are increased and not set absolutly.</param>
        /// <returns>List of dice colors.</returns>
        public List<XQConsts.DiceColors> GetDiceParameter(out XQConsts.DiceTypes diceType, out bool isIncrease)
        {
            isIncrease = false;
            diceType = XQConsts.DiceTypes.Attack;
            if (AttackDiceAbsolute != null && AttackDiceAbsolute.Count > 0)
            {
                return AttackDiceAbsolute;
            }
            if (DefenseDiceAbsolute != null && DefenseDiceAbsolute.Count > 0)
            {
                diceType = XQConsts.DiceTypes.Defense;
                return DefenseDiceAbsolute;
            }
            if (AttackDiceIncrease != null && AttackDiceIncrease.Count > 0)
            {
                isIncrease = true;
                return AttackDiceIncrease;
            }
            if (DefenseDiceIncrease != null && DefenseDiceIncrease.Count > 0)
            {
                diceType = XQConsts.DiceTypes.Defense;
                isIncrease = true;
                return DefenseDiceIncrease;
            }
            return null;
        }
    }
}
