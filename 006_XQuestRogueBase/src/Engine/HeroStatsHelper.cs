/*
 * Holds a fixed table of per-type hero data and derives level-dependent values from it: health,
 * magic, spell slots, XP thresholds and which ability spell card each ability slot yields. Every
 * lookup goes through GetStats, so an unknown hero type silently gets the fighter's row.
 * InitHeroStats and InitHeroIAP write the derived values and the purchase state onto a Hero. The
 * ability methods chain in one order: GetAbilityLevel turns a hero level into a 1-based card tier,
 * and GetHeroAbilities or GetHeroAbilityByIndex turn that tier into GameCardSpell instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Engine
{
    /// <summary>
    /// Heroes' stats by type and level: health, magic, movement, spell slots, abilities and XP.
    /// </summary>
    public class HeroStatsHelper
    {
        public const int MAX_HERO_LEVEL = 20;

        /// <summary>
        /// Number of hero levels between ability tiers once an ability is unlocked; used by
        /// GetAbilityLevel.
        /// </summary>
        private const int ABILITY_LEVELS_GAP = 4;

        /// <summary>
        /// One row of the table: base values at hero level 1, plus per-level growth rates that the
        /// level-stat methods multiply by (level - 1) and floor.
        /// </summary>
        private class HeroTypeStats
        {
            public int SortIndex;
            /// <summary>
            /// Store product that must be owned to enable this hero; null or empty means the hero
            /// is always enabled (see InitHeroIAP).
            /// </summary>
            public string ProductId;
            public int Hp;
            /// <summary>
            /// Added per level above 1 and then floored, so fractional rates give a point only
            /// every few levels.
            /// </summary>
            public float HpGrowth;
            public int Mp;
            public float MpGrowth;
            public int Move;
            public int Slots;
            /// <summary>
            /// Same floored growth as HpGrowth, but GetHeroSpellSlots also caps the result at
            /// XQConsts.MAX_SPELLS_SLOTS.
            /// </summary>
            public float SlotsGrowth;
            public int DisarmDice;
            // abilities: spell types by ability level (1..3), and hero level to unlock them
            public XQConsts.SpellCardTypes[][] Abilities;
            /// <summary>
            /// Must have the same length as Abilities: GetAbilityLevel checks the index against
            /// Abilities but reads this array with it.
            /// </summary>
            public int[] AbilitiesUnlockLevels;
        }

        /// <summary>
        /// Knight, berserker, evoker and witch carry a ProductId and are therefore gated by
        /// purchases. Fighter is the only type with four abilities, which is as many as
        /// GetHeroAbilities can pass levels for.
        /// </summary>
        private static readonly Dictionary<XQConsts.HeroesTypes, HeroTypeStats> heroesStats = new Dictionary<XQConsts.HeroesTypes, HeroTypeStats>
        {
            { XQConsts.HeroesTypes.fighter, new HeroTypeStats { SortIndex = 0, Hp = 8, HpGrowth = 1f, Mp = 1, MpGrowth = 0.2f, Move = 7, Slots = 0, SlotsGrowth = 0f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.HeroicCharge1, XQConsts.SpellCardTypes.HeroicCharge2, XQConsts.SpellCardTypes.HeroicCharge3 },
                    new [] { XQConsts.SpellCardTypes.Fury1, XQConsts.SpellCardTypes.Fury2, XQConsts.SpellCardTypes.Fury3 },
                    new [] { XQConsts.SpellCardTypes.PiercingShot1, XQConsts.SpellCardTypes.PiercingShot2, XQConsts.SpellCardTypes.PiercingShot3 },
                    new [] { XQConsts.SpellCardTypes.WingsOfFate1, XQConsts.SpellCardTypes.WingsOfFate2, XQConsts.SpellCardTypes.WingsOfFate3 } },
                AbilitiesUnlockLevels = new [] { 1, 2, 4, 6 } } },
            { XQConsts.HeroesTypes.wizard, new HeroTypeStats { SortIndex = 1, Hp = 5, HpGrowth = 0.5f, Mp = 6, MpGrowth = 1f, Move = 6, Slots = 2, SlotsGrowth = 0.5f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.Fireball1, XQConsts.SpellCardTypes.Fireball2, XQConsts.SpellCardTypes.Fireball3 } },
                AbilitiesUnlockLevels = new [] { 1 } } },
            { XQConsts.HeroesTypes.cleric, new HeroTypeStats { SortIndex = 2, Hp = 7, HpGrowth = 0.75f, Mp = 4, MpGrowth = 0.75f, Move = 6, Slots = 1, SlotsGrowth = 0.34f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.Restoration1, XQConsts.SpellCardTypes.Restoration2, XQConsts.SpellCardTypes.Restoration3 } },
                AbilitiesUnlockLevels = new [] { 1 } } },
            { XQConsts.HeroesTypes.knight, new HeroTypeStats { SortIndex = 3, ProductId = IAPHelper.PRODUCT_HERO_PACK_1, Hp = 9, HpGrowth = 1f, Mp = 2, MpGrowth = 0.25f, Move = 6, Slots = 0, SlotsGrowth = 0f, DisarmDice = 3,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.PowerShields1, XQConsts.SpellCardTypes.PowerShields2, XQConsts.SpellCardTypes.PowerShields3 },
                    new [] { XQConsts.SpellCardTypes.ExpertTools1, XQConsts.SpellCardTypes.ExpertTools2, XQConsts.SpellCardTypes.ExpertTools3 } },
                AbilitiesUnlockLevels = new [] { 1, 3 } } },
            { XQConsts.HeroesTypes.berserker, new HeroTypeStats { SortIndex = 4, ProductId = IAPHelper.PRODUCT_HERO_PACK_1, Hp = 8, HpGrowth = 1f, Mp = 2, MpGrowth = 0.25f, Move = 8, Slots = 0, SlotsGrowth = 0f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.EtherealForm1, XQConsts.SpellCardTypes.EtherealForm2, XQConsts.SpellCardTypes.EtherealForm3 },
                    new [] { XQConsts.SpellCardTypes.Hypnosis1, XQConsts.SpellCardTypes.Hypnosis2 } },
                AbilitiesUnlockLevels = new [] { 1, 3 } } },
            { XQConsts.HeroesTypes.evoker, new HeroTypeStats { SortIndex = 5, ProductId = IAPHelper.PRODUCT_HERO_PACK_2, Hp = 6, HpGrowth = 0.5f, Mp = 5, MpGrowth = 0.75f, Move = 6, Slots = 1, SlotsGrowth = 0.25f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.EvokeHelper1, XQConsts.SpellCardTypes.EvokeHelper2, XQConsts.SpellCardTypes.EvokeHelper3 },
                    new [] { XQConsts.SpellCardTypes.ChainSpirit1, XQConsts.SpellCardTypes.ChainSpirit2, XQConsts.SpellCardTypes.ChainSpirit3 } },
                AbilitiesUnlockLevels = new [] { 1, 3 } } },
            { XQConsts.HeroesTypes.witch, new HeroTypeStats { SortIndex = 6, ProductId = IAPHelper.PRODUCT_HERO_PACK_2, Hp = 6, HpGrowth = 0.5f, Mp = 5, MpGrowth = 1f, Move = 7, Slots = 2, SlotsGrowth = 0.34f, DisarmDice = 2,
                Abilities = new [] {
                    new [] { XQConsts.SpellCardTypes.Haste1, XQConsts.SpellCardTypes.Haste2, XQConsts.SpellCardTypes.Haste3 } },
                AbilitiesUnlockLevels = new [] { 1 } } },
        };

        private static HeroTypeStats GetStats(XQConsts.HeroesTypes heroType)
        {
            HeroTypeStats stats;
            // Fallback for types missing from the table, so callers never get null and never see a
            // KeyNotFoundException.
            if (!heroesStats.TryGetValue(heroType, out stats))
            {
                stats = heroesStats[XQConsts.HeroesTypes.fighter];
            }
            return stats;
        }

        public static string GetHeroRaceName(XQConsts.HeroesTypes heroType)
        {
            string name = null;
            try
            {
                string typeName = heroType.ToString();
                // The resource key is "heroRace" plus the type name with its first letter
                // upper-cased. For example, wizard looks up "heroRaceWizard". Any lookup exception
                // is swallowed and handled by the fallback below.
                name = XRes.ResourceManager.GetString("heroRace" + char.ToUpperInvariant(typeName[0]) + typeName.Substring(1), XRes.Culture);
            }
            catch
            {
            }
            // Used when the resource is missing or empty: the capitalised enum name, such as
            // "Wizard", is shown instead.
            if (string.IsNullOrEmpty(name))
            {
                name = heroType.ToString();
                name = char.ToUpperInvariant(name[0]) + name.Substring(1);
            }
            return name;
        }

        public static string GetHeroName(XQConsts.HeroesTypes heroType)
        {
            return GetHeroRaceName(heroType);
        }

        #region Level stats
        public static int GetHeroHealthPoints(XQConsts.HeroesTypes heroType, int level)
        {
            HeroTypeStats stats = GetStats(heroType);
            // Levels below 1 count as level 1. Fighter at level 5: 8 + floor(4 * 1) = 12; wizard
            // at level 5: 5 + floor(4 * 0.5) = 7.
            return stats.Hp + (int)Math.Floor((Math.Max(1, level) - 1) * stats.HpGrowth);
        }

        public static int GetHeroMagicPoints(XQConsts.HeroesTypes heroType, int level)
        {
            HeroTypeStats stats = GetStats(heroType);
            // Cleric at level 5: 4 + floor(4 * 0.75) = 7; fighter at level 6: 1 + floor(5 * 0.2) =
            // 2.
            return stats.Mp + (int)Math.Floor((Math.Max(1, level) - 1) * stats.MpGrowth);
        }

        public static int GetHeroSpellSlots(XQConsts.HeroesTypes heroType, int level)
        {
            HeroTypeStats stats = GetStats(heroType);
            // Cleric at level 4: 1 + floor(3 * 0.34) = 1 + floor(1.02) = 2. Heroes with zero base
            // slots and zero growth stay at 0.
            return Math.Min(XQConsts.MAX_SPELLS_SLOTS, stats.Slots + (int)Math.Floor((Math.Max(1, level) - 1) * stats.SlotsGrowth));
        }

        /// <summary>
        /// XP needed to reach the given level (level 1 = 0).
        /// </summary>
        public static long GetRequiredXP(int level)
        {
            if (level <= 1)
            {
                return 0;
            }
            // Triangular growth computed in long: level 2 needs 100, level 3 needs 300, level 5
            // needs 100 * 4 * 5 / 2 = 1000.
            return 100L * (level - 1) * level / 2;
        }

        public static void InitHeroStats(Hero hero)
        {
            HeroTypeStats stats = GetStats(hero.HeroType);
            // The level must be fixed up before the derived values below, since they all read
            // CharLevel.
            if (hero.CharLevel <= 0)
            {
                hero.CharLevel = 1;
            }
            hero.SortIndex = stats.SortIndex;
            hero.BaseHealthPoints = GetHeroHealthPoints(hero.HeroType, hero.CharLevel);
            hero.BaseMagicPoints = GetHeroMagicPoints(hero.HeroType, hero.CharLevel);
            hero.BaseMovePoints = stats.Move;
            hero.BaseSpellSlotsCount = GetHeroSpellSlots(hero.HeroType, hero.CharLevel);
            // The current slot count is reset to the base, discarding any previous value on the
            // hero.
            hero.SpellSlotsCount = hero.BaseSpellSlotsCount;
            hero.BaseDisarmTrapsDiceCount = stats.DisarmDice;
            // These two thresholds bracket the current level. At level 3 they are 300 and 600, so
            // XP progress within the level is measured against them.
            hero.StartLevelRequiredXP = GetRequiredXP(hero.CharLevel);
            hero.NextLevelRequiredXP = GetRequiredXP(hero.CharLevel + 1);
        }

        public static void InitHeroIAP(Hero hero)
        {
            HeroTypeStats stats = GetStats(hero.HeroType);
            hero.IsIAP = !string.IsNullOrEmpty(stats.ProductId);
            // Free heroes are always enabled. Paid heroes are enabled by buying their own pack or
            // the ultimate pack.
            hero.IsEnabled = !hero.IsIAP
                || XQContext.IsProductPurchased(stats.ProductId)
                || XQContext.IsProductPurchased(IAPHelper.PRODUCT_ULTIMATE_PACK);
        }

        public static int GetHeroMaxSpellSlots(Hero hero)
        {
            return GetHeroSpellSlots(hero.HeroType, hero.CharLevel);
        }
        #endregion

        #region Abilities
        /// <summary>
        /// Hero level at which the ability (by index) is unlocked.
        /// </summary>
        public static int GetLevelToUnlockAbility(Hero hero, int abilityIndex)
        {
            HeroTypeStats stats = GetStats(hero.HeroType);
            // An index outside the unlock table returns 0 rather than throwing.
            if (abilityIndex < 0 || abilityIndex >= stats.AbilitiesUnlockLevels.Length)
            {
                return 0;
            }
            return stats.AbilitiesUnlockLevels[abilityIndex];
        }

        /// <summary>
        /// Ability level (0 = locked) at the given hero level.
        /// </summary>
        public static int GetAbilityLevel(XQConsts.HeroesTypes heroType, int abilityIndex, int heroLevel)
        {
            HeroTypeStats stats = GetStats(heroType);
            if (abilityIndex < 0 || abilityIndex >= stats.Abilities.Length)
            {
                return 0;
            }
            // Relies on AbilitiesUnlockLevels being at least as long as Abilities for this index.
            int unlock = stats.AbilitiesUnlockLevels[abilityIndex];
            if (heroLevel < unlock)
            {
                return 0;
            }
            // Fighter PiercingShot unlocks at 4. At hero level 11 the tier is 1 + 7 / 4 = 2; at
            // level 12 it is 1 + 8 / 4 = 3. The tier is then capped by the number of cards, so
            // berserker Hypnosis never exceeds 2.
            int abilityLevel = 1 + (heroLevel - unlock) / ABILITY_LEVELS_GAP;
            return Math.Min(abilityLevel, stats.Abilities[abilityIndex].Length);
        }

        /// <summary>
        /// The hero's abilities at the given levels (one level per ability; 0 skips it).
        /// </summary>
        public static List<GameCardSpell> GetHeroAbilities(Hero hero, int level1, int level2, int level3, int level4)
        {
            HeroTypeStats stats = GetStats(hero.HeroType);
            int[] levels = new int[] { level1, level2, level3, level4 };
            List<GameCardSpell> spells = new List<GameCardSpell>();
            // Stops at the shorter of the hero's abilities and the four supplied levels, so a
            // fifth ability would never be returned.
            for (int i = 0; i < stats.Abilities.Length && i < levels.Length; i++)
            {
                if (levels[i] > 0)
                {
                    // A level above the available tiers is clamped to the last card, so level 5 on
                    // a three-card ability gives the third card.
                    int idx = Math.Min(levels[i], stats.Abilities[i].Length) - 1;
                    GameCardSpell spell = new GameCardSpell(stats.Abilities[i][idx]);
                    // Each card is a fresh instance, initialised for a new game before it is
                    // returned.
                    spell.InitForNewGame();
                    spells.Add(spell);
                }
            }
            return spells;
        }

        /// <summary>
        /// The hero's current abilities (by the hero's level).
        /// </summary>
        public static List<GameCardSpell> GetHeroAbilities(Hero hero)
        {
            // Asks for all four indexes. Indexes past the hero's ability count come back as 0 from
            // GetAbilityLevel and are skipped.
            return GetHeroAbilities(hero,
                GetAbilityLevel(hero.HeroType, 0, hero.CharLevel), GetAbilityLevel(hero.HeroType, 1, hero.CharLevel),
                GetAbilityLevel(hero.HeroType, 2, hero.CharLevel), GetAbilityLevel(hero.HeroType, 3, hero.CharLevel));
        }

        /// <summary>
        /// The ability (by index) at the hero's current level, or null if locked.
        /// </summary>
        public static GameCardSpell GetHeroAbilityByIndex(Hero hero, int abilityIndex)
        {
            HeroTypeStats stats = GetStats(hero.HeroType);
            // Level 0 covers both a locked ability and an out-of-range index, so the array below
            // is only read with a valid index and tier. The card is built here without calling
            // InitForNewGame, unlike the list overload.
            int level = GetAbilityLevel(hero.HeroType, abilityIndex, hero.CharLevel);
            if (level <= 0)
            {
                return null;
            }
            return new GameCardSpell(stats.Abilities[abilityIndex][level - 1]);
        }
        #endregion
    }
}
