/*
 * Dice rules for combat, spells and trap disarming. The helpers build dice lists by color, convert
 * colors into fixed power values, and roll each die through a color-specific threshold table.
 * Every roll draws one XQGameContext.Rnd.Next(1, 7) value per die and maps it to points, so
 * results depend on the shared generator and on call order. Attack and spell rolls share one
 * table, hero defense uses an identical one, and enemy defense a stricter one.
 */
using System.Collections.Generic;

using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Engine
{
    public class DiceHelper
    {
        #region Handling Numeric Powers -------------------

        //- Returns Numeric Power for dice colors based on game rules -----------
        public static int GetDiceNumericPower(List<XQConsts.DiceColors> dices, int fixedDefenseValue)
        {
            // No rolling here: start from the fixed defense value, then add 1 for Black or Blue, 2
            // for Green, 3 for Red and 4 for Violet. For example, fixed 2 with [Green, Red] gives
            // 2 + 2 + 3 = 7. Other colors add nothing, and an empty list returns the fixed value.
            int value = fixedDefenseValue;

            foreach (var currDice in dices)
            {
                if (currDice == XQConsts.DiceColors.Black || currDice == XQConsts.DiceColors.Blue)
                {
                    value = value + 1;
                }
                else if (currDice == XQConsts.DiceColors.Green)
                {
                    value = value + 2;
                }
                else if (currDice == XQConsts.DiceColors.Red)
                {
                    value = value + 3;
                }
                else if (currDice == XQConsts.DiceColors.Violet)
                {
                    value = value + 4;
                }
            }

            return value;
        }
        #endregion Handling NumericPowers -----------------


        #region Attack/Defense Rolling Dice System ---------

        public static List<XQConsts.DiceColors> GetDiceArray(int countBlack, int countGreen, int countRed, int countViolet)
        {
            // Dice come out grouped Black, Green, Red, Violet, and zero or negative counts add
            // none. For example, (1, 0, 2, 0) gives [Black, Red, Red].
            var dices = new List<XQConsts.DiceColors>();

            for (int i = 0; i < countBlack; i++)
            {
                dices.Add(XQConsts.DiceColors.Black);
            }

            for (int i = 0; i < countGreen; i++)
            {
                dices.Add(XQConsts.DiceColors.Green);
            }

            for (int i = 0; i < countRed; i++)
            {
                dices.Add(XQConsts.DiceColors.Red);
            }

            for (int i = 0; i < countViolet; i++)
            {
                dices.Add(XQConsts.DiceColors.Violet);
            }

            return dices;
        }

        public static List<int> GetCombatRollingResult(bool isHero, List<XQConsts.DiceColors> dices, 
            bool isAttack, out int resultTotal)
        {
            resultTotal = 0;
            var resultItems = new List<int>();
            for (int idx = 0; idx < dices.Count; idx++)
            {
                var result = 0;
                // isAttack takes precedence over isHero: attacks use the attack table for heroes
                // and enemies alike, and only defense tells them apart.
                if (isAttack)
                {
                    result = DiceHelper.GetAttackRollingResult(dices[idx]);
                }
                else if (isHero)
                {
                    result = DiceHelper.GetHeroDefenseRollingResult(dices[idx]);
                }
                else
                {
                    result = DiceHelper.GetEnemyDefenseRollingResult(dices[idx]);
                }

                // resultItems[i] holds the points from dices[i], and resultTotal is their sum. No
                // dice gives an empty list and 0.
                resultItems.Add(result);
                resultTotal = resultTotal + result;
            }

            return resultItems;
        }

        public static List<int> GetSpellRollingResult(List<XQConsts.DiceColors> dices, out int resultTotal)
        {
            resultTotal = 0;
            var resultItems = new List<int>();
            for (int idx = 0; idx < dices.Count; idx++)
            {
                // Spells roll on the attack table, so a spell die scores like an attack die of the
                // same color.
                var result = DiceHelper.GetAttackRollingResult(dices[idx]);
                resultItems.Add(result);
                resultTotal = resultTotal + result;
            }

            return resultItems;
        }

        public static List<XQConsts.DisarmDiceResult> GetDisarmRollingResult(int diceCount, out XQConsts.DisarmDiceResult resultTotal)
        {
            resultTotal = XQConsts.DisarmDiceResult.Miss;

            var resultItems = new List<XQConsts.DisarmDiceResult>();
            for (int idx = 0; idx < diceCount; idx++)
            {
                XQConsts.DisarmDiceResult result = XQConsts.DisarmDiceResult.Miss;
                // For each die, a roll of 5 or more succeeds, exactly 4 explodes, and anything
                // lower misses.
                var roll = XQGameContext.Rnd.Next(1, 7);
                if (roll >= 5)
                {
                    result = XQConsts.DisarmDiceResult.Success;
                }
                else if (roll >= 4)
                {
                    result = XQConsts.DisarmDiceResult.Explode;
                }

                // The total is Success if any die succeeds, whatever came before or after;
                // otherwise Explode if any die exploded; otherwise Miss. For example, rolls 4, 2,
                // 6 give [Explode, Miss, Success] and a total of Success. Zero dice give Miss.
                resultItems.Add(result);
                if (result == XQConsts.DisarmDiceResult.Success)
                {
                    //- immediate disarm if a die is disarm -------
                    resultTotal = XQConsts.DisarmDiceResult.Success;
                }
                else if (result == XQConsts.DisarmDiceResult.Explode && 
                    resultTotal == XQConsts.DisarmDiceResult.Miss)
                {
                    //- if an explode appear and none has been set before, it is explode -------
                    resultTotal = XQConsts.DisarmDiceResult.Explode;
                }
            }

            return resultItems;
        }




        public static int GetAttackRollingResult (XQConsts.DiceColors diceColor)
        {
            // Points per die: Black/Blue score 1 on 2+. Green scores 1 on 3-4 and 2 on 5+. Red
            // scores 1 on 3, 2 on 4-5 and 3 on 6. Violet scores 1 on 2, 2 on 3-4 and 3 on 5+.
            // Lower rolls, or a color with no case, fall through to 0.
            int roll = XQGameContext.Rnd.Next(1, 7);

            switch (diceColor)
            {
                case XQConsts.DiceColors.Black:
                case XQConsts.DiceColors.Blue:
                    if (roll >= 2)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Green:
                    if (roll >= 5)
                    {
                        return 2;
                    }
                    else if (roll >= 3) 
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Red:
                    if (roll >= 6)
                    {
                        return 3;
                    }
                    else if (roll >= 4)
                    {
                        return 2;
                    }
                    else if (roll >= 3)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Violet:
                    if (roll >= 5)
                    {
                        return 3;
                    }
                    else if (roll >= 3)
                    {
                        return 2;
                    }
                    else if (roll >= 2)
                    {
                        return 1;
                    }
                    break;
            }

            return 0;
        }

        public static int GetHeroDefenseRollingResult(XQConsts.DiceColors diceColor)
        {
            // Thresholds identical to GetAttackRollingResult; changing one table does not change
            // the other.
            int roll = XQGameContext.Rnd.Next(1, 7);

            switch (diceColor)
            {
                case XQConsts.DiceColors.Black:
                case XQConsts.DiceColors.Blue:
                    if (roll >= 2)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Green:
                    if (roll >= 5)
                    {
                        return 2;
                    }
                    else if (roll >= 3)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Red:
                    if (roll >= 6)
                    {
                        return 3;
                    }
                    else if (roll >= 4)
                    {
                        return 2;
                    }
                    else if (roll >= 3)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Violet:
                    if (roll >= 5)
                    {
                        return 3;
                    }
                    else if (roll >= 3)
                    {
                        return 2;
                    }
                    else if (roll >= 2)
                    {
                        return 1;
                    }
                    break;
            }

            return 0;
        }

        public static int GetEnemyDefenseRollingResult(XQConsts.DiceColors diceColor)
        {
            // At least as strict as the hero table for every color. Black/Blue need 4+. Green
            // scores 1 on 4-5 and 2 on 6. Red scores 1 on 3-4, 2 on 5 and 3 on 6. Violet scores 1
            // on 2-3, 2 on 4-5 and 3 on 6.
            int roll = XQGameContext.Rnd.Next(1, 7);

            switch (diceColor)
            {
                case XQConsts.DiceColors.Black:
                case XQConsts.DiceColors.Blue:
                    if (roll >= 4)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Green:
                    if (roll >= 6)
                    {
                        return 2;
                    }
                    else if (roll >= 4)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Red:
                    if (roll >= 6)
                    {
                        return 3;
                    }
                    else if (roll >= 5)
                    {
                        return 2;
                    }
                    else if (roll >= 3)
                    {
                        return 1;
                    }
                    break;
                case XQConsts.DiceColors.Violet:
                    if (roll >= 6)
                    {
                        return 3;
                    }
                    else if (roll >= 4)
                    {
                        return 2;
                    }
                    else if (roll >= 2)
                    {
                        return 1;
                    }
                    break;
            }

            return 0;
        }

        public static bool GetSpecialRollingResult()
        {
            var roll = XQGameContext.Rnd.Next(1, 7);
            // True on a roll of 5 or more.
            return (roll >= 5);
        }

        #endregion Attack/Defense Rolling Dice System ------
    }
}
