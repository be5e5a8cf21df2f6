/*
 * Derives every per-hero value from the hero type and level: display names, sort position, whether
 * a paid pack unlocks the hero, base stats, spell slots, ability levels and the text for the next
 * level. InitHeroStats is the main entry; it clamps the level and fills the Hero fields. The
 * ability helpers share GetAbilityNames, whose names joined with a level number must match
 * SpellCardTypes members. As a result, ability levels and the cards GetHeroAbilities returns come
 * from the same lookup.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Engine
{
    /// <summary>
    /// Names, stats by level, abilities and purchase state of the heroes (the hero twin of EnemyStatsHelper)
    /// </summary>
    public class HeroStatsHelper
    {
        /// <summary>
        /// Levels are clamped to 1..10. LevelRequiredXP has 11 entries, so index 10 is valid and
        /// index 0 is never reached by the clamp.
        /// </summary>
        public const int MAX_HERO_LEVEL = 10;

        /// <summary>
        /// Total experience required to reach each level (index = level)
        /// </summary>
        private static readonly long[] LevelRequiredXP = { 0, 0, 500, 1300, 2500, 4200, 6500, 9500, 13500, 18500, 25000 };

        /// <summary>
        /// Order of the heroes in the lists (the order of the default team)
        /// </summary>
        private static readonly XQConsts.HeroesTypes[] HeroesOrder =
        {
            XQConsts.HeroesTypes.warrior, XQConsts.HeroesTypes.dwarf, XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.elf,
            XQConsts.HeroesTypes.cleric, XQConsts.HeroesTypes.ranger, XQConsts.HeroesTypes.evoker, XQConsts.HeroesTypes.assassin
        };

        /// <summary>
        /// A type without a case falls back to the enum name rather than a translated string.
        /// </summary>
        public static string GetHeroName(XQConsts.HeroesTypes heroType)
        {
            switch (heroType)
            {
                case XQConsts.HeroesTypes.warrior: return XRes.heroTypeWarrior;
                case XQConsts.HeroesTypes.elf: return XRes.heroTypeElf;
                case XQConsts.HeroesTypes.wizard: return XRes.heroTypeWizard;
                case XQConsts.HeroesTypes.dwarf: return XRes.heroTypeDwarf;
                case XQConsts.HeroesTypes.assassin: return XRes.heroTypeAssassin;
                case XQConsts.HeroesTypes.evoker: return XRes.heroTypeEvoker;
                case XQConsts.HeroesTypes.ranger: return XRes.heroTypeRanger;
                case XQConsts.HeroesTypes.cleric: return XRes.heroTypeCleric;
                default: return heroType.ToString();
            }
        }

        public static string GetHeroRaceName(XQConsts.HeroesTypes heroType)
        {
            switch (heroType)
            {
                case XQConsts.HeroesTypes.warrior: return XRes.heroRaceWarrior;
                case XQConsts.HeroesTypes.elf: return XRes.heroRaceElf;
                case XQConsts.HeroesTypes.wizard: return XRes.heroRaceWizard;
                case XQConsts.HeroesTypes.dwarf: return XRes.heroRaceDwarf;
                case XQConsts.HeroesTypes.assassin: return XRes.heroRaceAssassin;
                case XQConsts.HeroesTypes.evoker: return XRes.heroRaceEvoker;
                case XQConsts.HeroesTypes.ranger: return XRes.heroRaceRanger;
                case XQConsts.HeroesTypes.cleric: return XRes.heroRaceCleric;
                default: return heroType.ToString();
            }
        }

        public static void InitHeroSortIndex(Hero hero)
        {
            // A type missing from HeroesOrder gets -1.
            hero.SortIndex = Array.IndexOf(HeroesOrder, hero.HeroType);
        }

        /// <summary>
        /// Heroes of the hero packs: the others are always available
        /// </summary>
        public static void InitHeroIAP(Hero hero)
        {
            string heroPack = GetHeroPackProduct(hero.HeroType);

            hero.IsIAP = heroPack != null;
            // A pack hero is enabled by its own pack or by UltimatePack1. For example, a cleric is
            // enabled after buying HeroPack1 or UltimatePack1, but not after buying only
            // HeroPack2.
            hero.IsEnabled = !hero.IsIAP
                || XQContext.IsProductPurchased(heroPack)
                || XQContext.IsProductPurchased(XQConsts.StoreProducts.UltimatePack1);
        }

        /// <summary>
        /// There are two heroes per pack: cleric and ranger in HeroPack1, evoker and assassin in
        /// HeroPack2; the other four types return null.
        /// </summary>
        private static string GetHeroPackProduct(XQConsts.HeroesTypes heroType)
        {
            switch (heroType)
            {
                case XQConsts.HeroesTypes.cleric:
                case XQConsts.HeroesTypes.ranger:
                    return XQConsts.StoreProducts.HeroPack1;
                case XQConsts.HeroesTypes.evoker:
                case XQConsts.HeroesTypes.assassin:
                    return XQConsts.StoreProducts.HeroPack2;
                default:
                    return null;
            }
        }

        public static void InitHeroStats(Hero hero)
        {
            // A level of 0 or below becomes 1 and a level above 10 becomes 10, so the XP table
            // lookups below never go out of range.
            int level = Math.Max(1, Math.Min(hero.CharLevel, MAX_HERO_LEVEL));

            //Experience
            hero.StartLevelRequiredXP = LevelRequiredXP[level];
            // At the top level both bounds are the same: level 10 gives 25000 and 25000, while
            // level 3 gives 1300 and 2500.
            hero.NextLevelRequiredXP = (level < MAX_HERO_LEVEL) ? LevelRequiredXP[level + 1] : LevelRequiredXP[level];

            //CharStats
            float l = level - 1f;
            // Stats grow linearly from level 1 and are truncated by the int cast. A level-4
            // warrior (l = 3) gets 10 + 3 = 13 health and 2 + 1.02 = 3 magic; a level-10 wizard
            // gets 5 + 4.5 = 9 health and 6 + 6.03 = 12 magic. A hero type without a case keeps
            // its previous base values.
            switch (hero.HeroType)
            {
                case XQConsts.HeroesTypes.warrior:
                    hero.BaseHealthPoints = (int)(10f + 1f * l);
                    hero.BaseMagicPoints = (int)(2f + 0.34f * l);
                    hero.BaseMovePoints = 7;
                    break;
                case XQConsts.HeroesTypes.dwarf:
                    hero.BaseHealthPoints = (int)(9f + 0.9f * l);
                    hero.BaseMagicPoints = (int)(2f + 0.34f * l);
                    hero.BaseMovePoints = 6;
                    break;
                case XQConsts.HeroesTypes.ranger:
                    hero.BaseHealthPoints = (int)(8f + 0.8f * l);
                    hero.BaseMagicPoints = (int)(3f + 0.34f * l);
                    hero.BaseMovePoints = 8;
                    break;
                case XQConsts.HeroesTypes.assassin:
                    hero.BaseHealthPoints = (int)(7f + 0.8f * l);
                    hero.BaseMagicPoints = (int)(3f + 0.34f * l);
                    hero.BaseMovePoints = 8;
                    break;
                case XQConsts.HeroesTypes.evoker:
                    hero.BaseHealthPoints = (int)(6f + 0.6f * l);
                    hero.BaseMagicPoints = (int)(4f + 0.5f * l);
                    hero.BaseMovePoints = 7;
                    break;
                case XQConsts.HeroesTypes.elf:
                    hero.BaseHealthPoints = (int)(7f + 0.7f * l);
                    hero.BaseMagicPoints = (int)(4f + 0.5f * l);
                    hero.BaseMovePoints = 8;
                    break;
                case XQConsts.HeroesTypes.cleric:
                    hero.BaseHealthPoints = (int)(7f + 0.7f * l);
                    hero.BaseMagicPoints = (int)(5f + 0.5f * l);
                    hero.BaseMovePoints = 6;
                    break;
                case XQConsts.HeroesTypes.wizard:
                    hero.BaseHealthPoints = (int)(5f + 0.5f * l);
                    hero.BaseMagicPoints = (int)(6f + 0.67f * l);
                    hero.BaseMovePoints = 6;
                    break;
            }
            hero.BaseSpellSlotsCount = GetSpellSlotsCount(hero.HeroType, level);

            //Abilities
            hero.Ability1Level = GetAbilityLevel(hero.HeroType, 0, level);
            // For heroes with a single ability (elf, wizard, cleric), index 1 yields 0, meaning no
            // second ability.
            hero.Ability2Level = GetAbilityLevel(hero.HeroType, 1, level);

            //What the next level brings
            hero.NextLevelDescription = GetNextLevelDescription(hero.HeroType, level);
        }

        /// <summary>
        /// The spell slots: only the spell casters can equip spells, one more slot at levels 4 and 7
        /// </summary>
        private static int GetSpellSlotsCount(XQConsts.HeroesTypes heroType, int level)
        {
            int slots;
            switch (heroType)
            {
                case XQConsts.HeroesTypes.wizard: slots = 2; break;
                case XQConsts.HeroesTypes.elf:
                case XQConsts.HeroesTypes.cleric: slots = 1; break;
                default: return 0;
            }
            // Slots only grow for the three casters: a wizard has 2 up to level 3, 3 from level 4
            // and 4 from level 7, while an elf at level 5 has 2.
            if (level >= 4) slots++;
            if (level >= 7) slots++;
            return slots;
        }

        /// <summary>
        /// The abilities of each hero: the ability cards without their level number
        /// </summary>
        private static string[] GetAbilityNames(XQConsts.HeroesTypes heroType)
        {
            // Each name plus a level digit forms a SpellCardTypes member name; a name without
            // matching members yields no card in GetHeroAbilities.
            switch (heroType)
            {
                case XQConsts.HeroesTypes.warrior: return new[] { "Fury", "HeroicCharge" };
                case XQConsts.HeroesTypes.ranger: return new[] { "PiercingShot", "WingsOfFate" };
                case XQConsts.HeroesTypes.dwarf: return new[] { "ExpertTools", "PowerShields" };
                case XQConsts.HeroesTypes.assassin: return new[] { "EtherealForm", "Hypnosis" };
                case XQConsts.HeroesTypes.evoker: return new[] { "EvokeHelper", "ChainSpirit" };
                case XQConsts.HeroesTypes.elf: return new[] { "Haste" };
                case XQConsts.HeroesTypes.wizard: return new[] { "Fireball" };
                case XQConsts.HeroesTypes.cleric: return new[] { "Restoration" };
                default: return new string[0];
            }
        }

        /// <summary>
        /// Ability level: 1 up to level 3, 2 from level 4, 3 from level 7 (as far as the ability has levels); 0 = no ability
        /// </summary>
        private static int GetAbilityLevel(XQConsts.HeroesTypes heroType, int abilityIdx, int heroLevel)
        {
            string[] names = GetAbilityNames(heroType);
            if (abilityIdx >= names.Length)
            {
                return 0;
            }

            // Hero levels 1-3 aim at ability level 1, levels 4-6 at 2, and level 7 and up at 3.
            int abilityLevel = (heroLevel >= 7) ? 3 : (heroLevel >= 4 ? 2 : 1);
            // The loop steps down while the card for that level is not defined. If the enum had
            // Haste1 and Haste2 but no Haste3, a level-8 elf would get 2. Level 1 is returned
            // without checking the enum.
            while (abilityLevel > 1 && !Enum.IsDefined(typeof(XQConsts.SpellCardTypes), names[abilityIdx] + abilityLevel))
            {
                abilityLevel--;
            }
            return abilityLevel;
        }

        private static string GetNextLevelDescription(XQConsts.HeroesTypes heroType, int level)
        {
            // Nothing is left to describe at the top level.
            if (level >= MAX_HERO_LEVEL)
            {
                return "";
            }

            List<string> lines = new List<string>();
            lines.Add(XRes.heroLevelBetterStats);
            // Each check compares the value at level + 1 with the current one, and the
            // better-stats line always comes first. A wizard at level 3 always gets the
            // magic-slots line, since its slots go from 2 to 3.
            if (GetAbilityLevel(heroType, 0, level + 1) > GetAbilityLevel(heroType, 0, level)
                || GetAbilityLevel(heroType, 1, level + 1) > GetAbilityLevel(heroType, 1, level))
            {
                lines.Add(XRes.heroLevelImprovedAbility);
            }
            if (GetSpellSlotsCount(heroType, level + 1) > GetSpellSlotsCount(heroType, level))
            {
                lines.Add(XRes.heroLevelIncreaseMagicSlots);
            }
            return string.Join("\n", lines);
        }

        public static List<GameCardSpell> GetHeroAbilities(Hero hero)
        {
            List<GameCardSpell> abilities = new List<GameCardSpell>();
            string[] names = GetAbilityNames(hero.HeroType);
            // Only two ability levels are stored, so at most two cards are returned even if a hero
            // lists more names.
            int[] levels = { hero.Ability1Level, hero.Ability2Level };

            for (int i = 0; i < names.Length && i < levels.Length; i++)
            {
                XQConsts.SpellCardTypes spellType;
                // A level of 0, or a name and level with no SpellCardTypes member, is skipped
                // rather than failing.
                if (levels[i] > 0 && Enum.TryParse(names[i] + levels[i], out spellType))
                {
                    // The second argument joins the hero type's enum name and the ability name,
                    // e.g. warrior-Fury.
                    abilities.Add(new GameCardSpell(spellType, hero.HeroType + "-" + names[i]));
                }
            }

            return abilities;
        }
    }
}
