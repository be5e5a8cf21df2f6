/*
 * Tracks the runes a hero has collected on a triangular grid and turns fully collected rows into
 * hero bonuses. Only Runes is serialized. RowsCompleted and the effect fields are recomputed by
 * LoadRowsCompleted, which AddRune and InitAfterLoad call, so after loading from XML InitAfterLoad
 * must run before the bonuses are read.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest2Base.Domain.Cards;
using System.Xml.Serialization;

namespace Zenvodor.XQuest2Base.Domain.Status
{
    public class RuneStatus
    {
        public const int ROWS_COUNT = 5;
        public const int COLS_COUNT = 5;

        /// <summary>
        /// Collected rune cards, matched to grid slots by GetRuneIndex rather than by list
        /// position.
        /// </summary>
        public List<GameCardItem> Runes = null;

        [XmlIgnore]
        public List<bool> RowsCompleted = null;

        /// <summary>
        /// Increase Hero's health points
        /// </summary>
        [XmlIgnore]
        public int EffectIncreaseHP = 0;

        /// <summary>
        /// Increase Hero's movement points. 
        /// </summary>
        [XmlIgnore]
        public int EffectIncreaseMovement = 0;

        /// <summary>
        /// Increase Hero's mana points.
        /// </summary>
        [XmlIgnore]
        public int EffectIncreaseMP = 0;

        /// <summary>
        /// Increase Hero's experience points on kill
        /// </summary>
        [XmlIgnore]
        public float EffectIncreaseXP = 0;

        /// <summary>
        /// Increase Gold points on kill
        /// </summary>
        [XmlIgnore]
        public float EffectIncreaseGold = 0;

        public RuneStatus()
        {
            Runes = new List<GameCardItem>();
            InitRowsCompleted();
        }

        private void InitRowsCompleted()
        {
            RowsCompleted = new List<bool>();
            for (int i = 1; i <= ROWS_COUNT; ++i)
            {
                RowsCompleted.Add(false);
            }
        }

        /// <summary>
        /// Bonuses follow row order: the five-rune row 0 gives gold, down to the single-rune row 4
        /// giving movement.
        /// </summary>
        private void LoadEffects()
        {
            if (RowsCompleted[0])
                EffectIncreaseGold = (float)5.0;
            if (RowsCompleted[1])
                EffectIncreaseXP = (float)5.0;
            if (RowsCompleted[2])
                EffectIncreaseMP = 2;
            if (RowsCompleted[3])
                EffectIncreaseHP = 1;
            if (RowsCompleted[4])
                EffectIncreaseMovement = 1;
        }


        /// <summary>
        /// Repairs a deserialized instance: it replaces a missing rune list, calls Init on each
        /// rune card, then rebuilds the row flags and bonuses from the runes.
        /// </summary>
        public void InitAfterLoad()
        {
            if (Runes == null)
            {
                Runes = new List<GameCardItem>();
            }

            if (RowsCompleted == null || RowsCompleted.Count == 0)
            {
                InitRowsCompleted();
            }

            foreach (GameCardItem runesCardItem in Runes)
            {
                runesCardItem.Init();
            }

            LoadRowsCompleted();
        }

        /// <summary>
        /// Each row has one slot fewer than the one before it. Row 0 checks rune indices 1-5, row 1
        /// checks 6-9, row 2 checks 10-12, row 3 checks 13-14 and row 4 checks index 15, so fifteen
        /// indices cover the grid. A row is complete only if every one of its indices has a rune.
        /// </summary>
        private void LoadRowsCompleted()
        {
            RowsCompleted = new List<bool>();

            int totalRowsCount = ROWS_COUNT;
            int colsForNextRow = COLS_COUNT;
            int runeIdx = 1;

            for (int currRowIdx = 0; currRowIdx < totalRowsCount; currRowIdx++)
            {
                bool isRowComplete = true;

                for (int colIdx = 0; colIdx < colsForNextRow; colIdx++)
                {
                    GameCardItem rune = GetRuneByIndex(runeIdx);
                    if (rune == null)
                    {
                        isRowComplete = false;
                    }
                    // The index advances even after a missing rune, so the next row still starts
                    // at the right index.
                    runeIdx += 1;
                }

                RowsCompleted.Add(isRowComplete);
                colsForNextRow--;
            }

            LoadEffects();
        }

        public GameCardItem GetRuneByIndex(int runeIdx)
        {
            // Returns the first rune with that index, or null when none matches; any later
            // duplicates are ignored.
            return Runes.FirstOrDefault(rn => rn.GetRuneIndex() == runeIdx);
        }

        public void AddRune(GameCardItem runeItem)
        {
            Runes.Add(runeItem);

            LoadRowsCompleted();
        }

        public string GetRowDescription(int rowIdx)
        {
            if (rowIdx == 0)
                return Res.Strings.XCardsRes.runeLevel1Desc;

            if (rowIdx == 1)
                return Res.Strings.XCardsRes.runeLevel2Desc;

            if (rowIdx == 2)
                return Res.Strings.XCardsRes.runeLevel3Desc;

            if (rowIdx == 3)
                return Res.Strings.XCardsRes.runeLevel4Desc;

            if (rowIdx == 4)
                return Res.Strings.XCardsRes.runeLevel5Desc;

            // Indices outside 0-4 get a single space instead of a description.
            return " ";
        }
    }
}
