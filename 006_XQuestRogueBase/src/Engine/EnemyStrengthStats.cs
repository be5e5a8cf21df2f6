/*
 * Holds an enemy type with two strength figures and a computed value, and orders instances by that
 * computed value so that a list of them can be sorted. Neither constructor sets CalcValue, so
 * callers must assign it before sorting. Until then it is zero for every instance.
 */
using System;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Engine
{
    public class EnemyStrengthStats : IComparable<EnemyStrengthStats>
    {
        public XQConsts.EnemiesTypes EnemyType;
        public float StrengthGroup;
        public float StrengthLevel;
        /// <summary>
        /// Sort key read by CompareTo; nothing in this class derives it from the two strength
        /// fields.
        /// </summary>
        public float CalcValue;

        public EnemyStrengthStats()
        {
        }

        public EnemyStrengthStats(XQConsts.EnemiesTypes enemyType, float strengthGroup, float strengthLevel)
        {
            this.EnemyType = enemyType;
            this.StrengthGroup = strengthGroup;
            this.StrengthLevel = strengthLevel;
        }

        /// <summary>
        /// Orders ascending by CalcValue. For example, 2.5 against 4.0 gives -1. If either value is
        /// NaN, both comparisons are false and the instances compare as equal (0).
        /// </summary>
        public int CompareTo(EnemyStrengthStats other)
        {
            // if this < other, return -1
            // if this > other, return 1
            // if this = other, return 0
            if (this.CalcValue < other.CalcValue)
            {
                return -1;
            }
            else if (this.CalcValue > other.CalcValue)
            {
                return 1;
            }
            return 0;
        }
    }
}
