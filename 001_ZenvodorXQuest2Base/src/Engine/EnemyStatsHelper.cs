/*
 * Sets up enemy characters by type and level. InitEnemyStats writes an Enemy's kill rewards and
 * base stats from its EnemyType and CharLevel. GetEnemyWeapon, GetEnemyArmor and GetEnemySpell
 * build cards for a type and level, and GetEnemyName looks up a localized display name. The
 * methods are static and share no state, so they can be called in any order. Rewards and health
 * grow with level through float formulas cast to int, while the card methods pick one of three
 * level bands: below 4, 4 to 6, and 7 or more. A type with no case in a switch keeps whatever
 * values the Enemy or the new card already holds.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Engine
{
    /// <summary>
    /// Has no fields, so every result depends only on the arguments and, for InitEnemyStats, on the
    /// Enemy passed in.
    /// </summary>
    public class EnemyStatsHelper
    {
        /// <summary>
        /// Overwrites six fields of the enemy, so EnemyType and CharLevel must be set before the
        /// call. Above level 1, XP and gold are a rate times (level − 1), truncated by the int
        /// cast. At level 1 or below a flat value is used instead. In every case the XP rate is 2.5
        /// times the flat XP and the gold rate is 1.5 times the flat gold, so level 2 pays more
        /// than level 1. Goblin warrior: 10 XP at level 1, 25 XP at level 2.
        /// </summary>
        public static void InitEnemyStats(Enemy enemy)
        {
            // Reading EnemyType throws NullReferenceException when enemy is null. The switch has
            // no default, so an EnemyType not listed here leaves all six fields as they were.
            switch (enemy.EnemyType)
            {
                // Each case sets the same six fields in the same order. A new type needs all six,
                // or it keeps earlier values for the ones left out.
                case XQConsts.EnemiesTypes.goblin_warrior:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // The test is CharLevel > 1, so level 0 and negative levels also take the
                        // flat branch. Level 4 gives 25 × 3 = 75 XP. Level 2 gives 25.
                        enemy.XPPerKill = (int)(25f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // The formula would give 25 × 0 = 0 at level 1, so without this branch a
                        // first-level goblin warrior would be worth no XP.
                        enemy.XPPerKill = 10;
                    }
                    if (enemy.CharLevel > 1)
                    {
                        // Same shape with rate 12: level 4 gives 12 × 3 = 36 gold, level 2 gives
                        // 12, against a flat 8 at level 1.
                        enemy.GoldPerKill = (int)(12f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // Flat gold for level 1 and below. It is two thirds of the level-2 value,
                        // as in every other case.
                        enemy.GoldPerKill = 8;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Health grows by 17% of the base per level above 1 (0.34 = 0.17 × 2), and
                        // the cast truncates, so it rises slowly. Level 2 gives 2.34 → 2, level 4
                        // gives 3.02 → 3, level 7 gives 4.04 → 4. Every case uses this 0.17 × base
                        // slope, so keeping the pattern when a base changes means changing its
                        // slope too.
                        enemy.BaseHealthPoints = (int)(2f + 0.34f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // Equals what the formula gives at level 1 (2 + 0 = 2), so health has no
                        // jump between levels 1 and 2, unlike XP and gold.
                        enemy.BaseHealthPoints = 2;
                    }
                    // Only orc_wizard (2), necromancer (4), vampire (4) and boss_skorpio (6) get
                    // nonzero magic points in this method.
                    enemy.BaseMagicPoints = 0;
                    // Move points never depend on level in this method; the type alone decides
                    // them.
                    enemy.BaseMovePoints = 8;
                    // Spell slots are 1 only for the four types for which GetEnemySpell can return
                    // a card; every other type, this one included, gets 0.
                    enemy.BaseSpellSlotsCount = 0;
                    // C# forbids falling through from a non-empty case, so each case must end in
                    // break for the switch to compile.
                    break;

                // Same health curve as the goblin warrior, with higher rewards and 6 move points
                // instead of 8.
                case XQConsts.EnemiesTypes.goblin_archer:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Half-unit rate, so truncation matters: level 2 gives 37.5 → 37 XP, level
                        // 3 gives 75.
                        enemy.XPPerKill = (int)(37.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // 15 XP is 37.5 / 2.5, keeping the shared ratio between the flat value and
                        // the rate.
                        enemy.XPPerKill = 15;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 22.5 → 22 gold, level 3 gives 45.
                        enemy.GoldPerKill = (int)(22.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // Flat 15 gold, the same as the flat XP for this type.
                        enemy.GoldPerKill = 15;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 2 + 0.68 = 2.68 → 2, so this type first reaches 3 health
                        // at level 4 (3.02 → 3).
                        enemy.BaseHealthPoints = (int)(2f + 0.34f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 2;
                    }
                    enemy.BaseMagicPoints = 0;
                    // Ranged attacks for this type come from IsAllowRangedAttack on the card
                    // GetEnemyWeapon builds, not from any field set here.
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Health base 3 instead of 2, with gold rates equal to the goblin archer's.
                case XQConsts.EnemiesTypes.orc_warrior:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 50 × 2 = 100 XP. Level 2 gives 50, against a flat 20.
                        enemy.XPPerKill = (int)(50f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 20;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 22.5 × 2 = 45 gold. Level 2 gives 22.5 → 22.
                        enemy.GoldPerKill = (int)(22.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 15;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 3 with slope 0.51 (0.17 × 3): level 2 gives 3.51 → 3, level 3 gives
                        // 4.02 → 4.
                        enemy.BaseHealthPoints = (int)(3f + 0.51f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        // Flat 3, matching the formula at level 1.
                        enemy.BaseHealthPoints = 3;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The only type below level 4 in this method with both magic points and a spell
                // slot; its health curve is the goblins'.
                case XQConsts.EnemiesTypes.orc_wizard:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 5 gives 62.5 × 4 = 250 XP. Level 2 gives 62.5 → 62.
                        enemy.XPPerKill = (int)(62.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 25;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 5 gives 30 × 4 = 120 gold. Level 2 gives 30, against a flat 20.
                        enemy.GoldPerKill = (int)(30f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 20;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 5 gives 2 + 1.36 = 3.36 → 3.
                        enemy.BaseHealthPoints = (int)(2f + 0.34f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 2;
                    }
                    // Magic 2 with one slot. GetEnemySpell gives this type an EnemyBloodLust card
                    // whose tier follows the level band.
                    enemy.BaseMagicPoints = 2;
                    enemy.BaseMovePoints = 5;
                    // One slot, matching the single card GetEnemySpell returns for this type.
                    enemy.BaseSpellSlotsCount = 1;
                    break;

                // Rewards identical to the goblin archer and the zombie, with the orc warrior's
                // health curve.
                case XQConsts.EnemiesTypes.skeleton_warrior:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 37.5 → 37 XP, level 3 gives 75.
                        enemy.XPPerKill = (int)(37.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 15;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 22.5 → 22 gold, level 3 gives 45.
                        enemy.GoldPerKill = (int)(22.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 15;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 3.51 → 3, level 4 gives 3 + 1.53 = 4.53 → 4.
                        enemy.BaseHealthPoints = (int)(3f + 0.51f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 3;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 7;
                    // Zero slots fits GetEnemySpell, whose skeleton_warrior cases all leave the
                    // result null.
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Same numbers as the goblin archer except for move points (5 instead of 6).
                case XQConsts.EnemiesTypes.zombie:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 7 gives 37.5 × 6 = 225 XP.
                        enemy.XPPerKill = (int)(37.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 15;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 7 gives 22.5 × 6 = 135 gold.
                        enemy.GoldPerKill = (int)(22.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 15;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 7 gives 2 + 2.04 = 4.04 → 4.
                        enemy.BaseHealthPoints = (int)(2f + 0.34f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 2;
                    }
                    enemy.BaseMagicPoints = 0;
                    // Move 5 is the lowest value in this method, shared with orc_wizard and
                    // cyclop.
                    enemy.BaseMovePoints = 5;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The first type here with health base 4; its XP rate is above the gnoll's while
                // its gold rate is the same.
                case XQConsts.EnemiesTypes.burgbear:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 87.5 → 87 XP, level 3 gives 175.
                        enemy.XPPerKill = (int)(87.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 35;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 37.5 → 37 gold, level 3 gives 75.
                        enemy.GoldPerKill = (int)(37.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 25;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 4 with slope 0.68: level 2 gives 4.68 → 4, level 3 gives 5.36 → 5.
                        enemy.BaseHealthPoints = (int)(4f + 0.68f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 4;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 7;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Same health and gold as the burgbear, with a lower XP rate and 8 move points.
                case XQConsts.EnemiesTypes.gnoll:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 75 × 3 = 225 XP.
                        enemy.XPPerKill = (int)(75f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 30;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 37.5 × 3 = 112.5 → 112 gold.
                        enemy.GoldPerKill = (int)(37.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 25;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 4 + 2.04 = 6.04 → 6.
                        enemy.BaseHealthPoints = (int)(4f + 0.68f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 4;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 8;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Shares every reward and health number with the necromancer; only magic, slots
                // and cards differ.
                case XQConsts.EnemiesTypes.devourer:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 100 × 2 = 200 XP.
                        enemy.XPPerKill = (int)(100f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 40;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 45 × 2 = 90 gold.
                        enemy.GoldPerKill = (int)(45f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 30;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 4 + 1.36 = 5.36 → 5.
                        enemy.BaseHealthPoints = (int)(4f + 0.68f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 4;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Rewards and health match the devourer; the differences are magic points, a spell
                // slot and the cards built for this type.
                case XQConsts.EnemiesTypes.necromancer:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 100 XP, 2.5 times the flat 40.
                        enemy.XPPerKill = (int)(100f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 40;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 45 gold, 1.5 times the flat 30.
                        enemy.GoldPerKill = (int)(45f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 30;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 4.68 → 4.
                        enemy.BaseHealthPoints = (int)(4f + 0.68f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 4;
                    }
                    // Magic 4 and one slot. GetEnemySpell gives this type an EnemySilencing card,
                    // and GetEnemyArmor sets IncreaseLifeAmount 1 on its armor in every band.
                    enemy.BaseMagicPoints = 4;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 1;
                    break;

                // The first type with health base 5; its gold matches the devourer and the
                // necromancer.
                case XQConsts.EnemiesTypes.ogre:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 112.5 → 112 XP, level 3 gives 225.
                        enemy.XPPerKill = (int)(112.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 45;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 90 gold.
                        enemy.GoldPerKill = (int)(45f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 30;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 5 with slope 0.85: level 2 gives 5.85 → 5, level 3 gives 6.7 → 6.
                        enemy.BaseHealthPoints = (int)(5f + 0.85f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 5;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Same health as the ogre, with higher rewards and 5 move points.
                case XQConsts.EnemiesTypes.cyclop:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 125 XP, level 3 gives 250.
                        enemy.XPPerKill = (int)(125f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 50;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 60 gold.
                        enemy.GoldPerKill = (int)(60f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 40;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 5.85 → 5.
                        enemy.BaseHealthPoints = (int)(5f + 0.85f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 5;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 5;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Same reward rates as the cyclop, but health base 4 and, unlike the cyclop, magic
                // and a spell slot.
                case XQConsts.EnemiesTypes.vampire:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 125 × 3 = 375 XP.
                        enemy.XPPerKill = (int)(125f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 50;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 60 × 3 = 180 gold.
                        enemy.GoldPerKill = (int)(60f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 40;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 4 gives 4 + 2.04 = 6.04 → 6.
                        enemy.BaseHealthPoints = (int)(4f + 0.68f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 4;
                    }
                    // Magic 4 and one slot, used by the EnemyDarkShield card GetEnemySpell returns
                    // for this type.
                    enemy.BaseMagicPoints = 4;
                    enemy.BaseMovePoints = 7;
                    enemy.BaseSpellSlotsCount = 1;
                    break;

                // Health base 6, the highest among the types that are neither bosses nor evo
                // types.
                case XQConsts.EnemiesTypes.abomination:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 150 XP.
                        enemy.XPPerKill = (int)(150f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 60;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Gold rate 60 equals the cyclop's and the vampire's, although this type's
                        // XP rate is higher.
                        enemy.GoldPerKill = (int)(60f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 40;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 6 with slope 1.02: level 2 gives 7.02 → 7.
                        enemy.BaseHealthPoints = (int)(6f + 1.02f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 6;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The highest reward rates outside the bosses, with the ogre's health curve.
                case XQConsts.EnemiesTypes.chaos_warrior:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 162.5 → 162 XP, level 3 gives 325.
                        enemy.XPPerKill = (int)(162.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 65;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 67.5 → 67 gold, level 3 gives 135.
                        enemy.GoldPerKill = (int)(67.5f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 45;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 5 + 1.7 = 6.7 → 6.
                        enemy.BaseHealthPoints = (int)(5f + 0.85f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 5;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 7;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // Bosses use the same formulas with much larger rates and bases.
                case XQConsts.EnemiesTypes.boss_skeleton:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 750 XP, 2.5 times the flat 300.
                        enemy.XPPerKill = (int)(750f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 300;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 300 gold, 1.5 times the flat 200.
                        enemy.GoldPerKill = (int)(300f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 200;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 7 with slope 1.19: level 2 gives 8.19 → 8.
                        enemy.BaseHealthPoints = (int)(7f + 1.19f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 7;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 8;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The only boss with magic points and a spell slot.
                case XQConsts.EnemiesTypes.boss_skorpio:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 1125 × 2 = 2250 XP.
                        enemy.XPPerKill = (int)(1125f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 450;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 525 × 2 = 1050 gold.
                        enemy.GoldPerKill = (int)(525f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 350;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 8 with slope 1.36: level 3 gives 8 + 2.72 = 10.72 → 10.
                        enemy.BaseHealthPoints = (int)(8f + 1.36f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 8;
                    }
                    // Magic 6 is the largest value in this method. The single slot is used by the
                    // EnemyDarkEvocations card GetEnemySpell returns for this type.
                    enemy.BaseMagicPoints = 6;
                    enemy.BaseMovePoints = 8;
                    enemy.BaseSpellSlotsCount = 1;
                    break;

                // Here the flat gold equals the flat XP (600); the dark knight is the only other
                // type where they match.
                case XQConsts.EnemiesTypes.boss_dragon:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 1500 XP.
                        enemy.XPPerKill = (int)(1500f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 600;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 900 gold, 1.5 times the flat 600.
                        enemy.GoldPerKill = (int)(900f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 600;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 10 with slope 1.7: level 2 gives 11.7 → 11.
                        enemy.BaseHealthPoints = (int)(10f + 1.7f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 10;
                    }
                    enemy.BaseMagicPoints = 0;
                    // Move 9, second only to the dark knight.
                    enemy.BaseMovePoints = 9;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The largest rewards and health base in this method.
                case XQConsts.EnemiesTypes.boss_dark_knight:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 1875 × 2 = 3750 XP.
                        enemy.XPPerKill = (int)(1875f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 750;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        // Level 3 gives 1125 × 2 = 2250 gold.
                        enemy.GoldPerKill = (int)(1125f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 750;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Base 12 with slope 2.04: level 2 gives 14.04 → 14, level 3 gives 16.08 →
                        // 16.
                        enemy.BaseHealthPoints = (int)(12f + 2.04f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 12;
                    }
                    enemy.BaseMagicPoints = 0;
                    // Move 10, the highest value in this method.
                    enemy.BaseMovePoints = 10;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // The two evo types give no XP or gold at any level: both branches yield 0, since
                // 0 × (level − 1) is 0.
                case XQConsts.EnemiesTypes.evo_minotaur:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        // A zero rate keeps the same code shape as the other cases; the result is
                        // always 0.
                        enemy.XPPerKill = (int)(0f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 0;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        enemy.GoldPerKill = (int)(0f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 0;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Same health curve as the orc warrior: level 3 gives 4.02 → 4.
                        enemy.BaseHealthPoints = (int)(3f + 0.51f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 3;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;

                // No rewards, like evo_minotaur; its health follows the abomination's curve.
                case XQConsts.EnemiesTypes.evo_golem:
                    //Treasure
                    if (enemy.CharLevel > 1)
                    {
                        enemy.XPPerKill = (int)(0f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.XPPerKill = 0;
                    }

                    if (enemy.CharLevel > 1)
                    {
                        enemy.GoldPerKill = (int)(0f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.GoldPerKill = 0;
                    }
                    //CharStats
                    if (enemy.CharLevel > 1)
                    {
                        // Level 2 gives 7.02 → 7.
                        enemy.BaseHealthPoints = (int)(6f + 1.02f * ((float)enemy.CharLevel - 1f));
                    }
                    else
                    {
                        enemy.BaseHealthPoints = 6;
                    }
                    enemy.BaseMagicPoints = 0;
                    enemy.BaseMovePoints = 6;
                    enemy.BaseSpellSlotsCount = 0;
                    break;
            }
        }
        
        /// <summary>
        /// returns enemy's weapon, based on level
        /// </summary>
        public static GameCardEquipment GetEnemyWeapon(XQConsts.EnemiesTypes enemyType, int enemyLevel)
        {
            // A new EnemyWeapon card on every call. The switches only set attack dice and specials
            // on it, so a type with no case gets the card exactly as its constructor built it. The
            // code writes to result.Effect and, where a special applies, result.Special without
            // checks, so both must exist after construction.
            GameCardEquipment result = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyWeapon);

            // Band one covers levels up to 3, including 0 and negative levels. Level 3 lands here,
            // levels 4 to 6 use the next band, and 7 and up use the last.
            if (enemyLevel < 4)
            {
                // The only band with cases for evo_minotaur and evo_golem; at level 4 and above
                // those types match no case.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        // The four arguments to DiceHelper.GetDiceArray are counts whose meaning
                        // DiceHelper defines. Evo_minotaur gets (1,0,1,0), the same as the gnoll
                        // in this band.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        // Evo_golem has the only nonzero fourth count in this band, apart from
                        // none; every other type here leaves the fourth argument at 0.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.goblin_warrior:
                        // Goblin warrior across bands: (0,1,0,0) here, (0,2,0,0) at 4–6, (1,2,0,0)
                        // at 7+.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        // Set in all three bands for the archer and for no other type in this
                        // method.
                        result.Effect.IsAllowRangedAttack = true;
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        // Orc warrior across bands: (2,0,0,0), then (0,1,1,0), then (0,2,1,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        // Matches orc_warrior only in this band; at 4–6 the wizard gets (1,0,1,0)
                        // and at 7+ (2,0,1,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        // Skeleton warrior across bands: (2,0,0,0), (0,2,0,0), (1,2,0,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        // Zombie across bands: (2,0,0,0), (1,0,1,0), (2,0,1,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        // Burgbear across bands: (1,1,0,0), (2,0,1,0), (0,2,1,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        // Gnoll across bands: (1,0,1,0), (1,1,1,0), (0,1,2,0).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        // In this method and in GetEnemyArmor, every case that writes a Special
                        // field also sets HasSpecialEffect, so a new special should set both.
                        result.HasSpecialEffect = true;
                        // IncreaseResult is 1 here and at 4–6, and 2 at level 7 and up.
                        result.Special.IncreaseResult = 1;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        // Dice only. This type's special, IncreaseLifeAmount 1, is on the card
                        // GetEnemyArmor builds.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        result.HasSpecialEffect = true;
                        // IncreaseActions stays 1 in every band; only the dice change, from
                        // (0,2,0,0) to (0,0,2,0) to (0,2,1,0).
                        result.Special.IncreaseActions = 1;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        result.HasSpecialEffect = true;
                        // Cyclop and boss_dragon are the two types that get
                        // IsIgnoreTargetBaseDefense, and both get it in all three bands.
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        result.HasSpecialEffect = true;
                        // A float percentage, 50f in every band for the vampire and set for no
                        // other type.
                        result.Special.IncreaseLifeEqualToDamagePct = 50f;
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        // Same dice as chaos_warrior, boss_skorpio and boss_dragon in this band;
                        // no special.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        // Chaos warrior across bands: (0,1,1,0), (0,0,0,2), (1,0,0,2).
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        result.HasSpecialEffect = true;
                        // IsDoubleResult in every band, with dice changing from (0,2,0,0) to
                        // (2,0,0,1) to (0,1,0,2).
                        result.Special.IsDoubleResult = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        result.HasSpecialEffect = true;
                        // IsTargetSkipTurn in every band, only for boss_skorpio; its dice reach
                        // (1,1,1,1) at 7+.
                        result.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        result.HasSpecialEffect = true;
                        // The same special as the cyclop; dice move from (0,1,1,0) to (0,1,1,1) to
                        // (0,1,0,2).
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        result.HasSpecialEffect = true;
                        // Life gain on the weapon rises by band: 2 here, 3 at 4–6, 4 at 7+.
                        // GetEnemyArmor also sets IncreaseLifeAmount 1 for this type.
                        result.Special.IncreaseLifeAmount = 2;
                        break;
                }
            }
            else if (enemyLevel < 7)
            {
                // Levels 4 to 6. There are no evo cases here or in the last band.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        // Twice the single count of the first band for this type.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        result.Effect.IsAllowRangedAttack = true;
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        // The orc warrior drops its two first-position counts for one each in
                        // positions two and three.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        // The devourer's IncreaseResult stays 1 in this band.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 1, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseResult = 1;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseActions = 1;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 1, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        // Vampire: (0,0,1,1) here, shared with the abomination in this band.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeEqualToDamagePct = 50f;
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        // Boss skeleton's fourth count appears from this band on.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IsDoubleResult = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        result.HasSpecialEffect = true;
                        // Dark knight life gain: 3 in this band.
                        result.Special.IncreaseLifeAmount = 3;
                        break;
                }
            }
            else
            {
                // Level 7 and above, with no upper bound.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        result.Effect.IsAllowRangedAttack = true;
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        result.HasSpecialEffect = true;
                        // The only band where IncreaseResult is 2.
                        result.Special.IncreaseResult = 2;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseActions = 1;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeEqualToDamagePct = 50f;
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        result.HasSpecialEffect = true;
                        result.Special.IsDoubleResult = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 1, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        result.HasSpecialEffect = true;
                        result.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        // Three of the fourth count, the highest single count in this method.
                        result.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        result.HasSpecialEffect = true;
                        // Dark knight life gain reaches 4 here.
                        result.Special.IncreaseLifeAmount = 4;
                        break;
                }
            }

            // Never null; an unmatched type still yields the constructed card.
            return result;
        }
        
        /// <summary>
        /// returns enemy's armor, based on level
        /// </summary>
        public static GameCardEquipment GetEnemyArmor(XQConsts.EnemiesTypes enemyType, int enemyLevel)
        {
            // A new EnemyArmor card on every call. Cases set DefenseDiceAbsolute and, for some
            // types, DefenseFixedValueAbsolute. Where a case does not set the fixed value, it
            // stays as the constructor left it.
            GameCardEquipment result = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyArmor);

            // Same thresholds as GetEnemyWeapon, so attack and defense change band at the same
            // levels.
            if (enemyLevel < 4)
            {
                // As with the weapon, evo_minotaur and evo_golem have cases only in this band.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        // Evo_minotaur: dice only, no fixed value.
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        // In this band only evo_golem, abomination, chaos_warrior and the four
                        // bosses get a fixed value.
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_warrior:
                        // Goblin warrior armor across bands: (1,0,0,0), then (1,1,0,0), then fixed
                        // 1 with (0,1,1,0).
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        // Archer armor matches the goblin warrior here and at 4–6; at 7+ it
                        // differs, with (1,0,1,0).
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        result.HasSpecialEffect = true;
                        // The necromancer gets IncreaseLifeAmount 1 on its armor in all three
                        // bands.
                        result.Special.IncreaseLifeAmount = 1;
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        // Boss fixed values in this band: 2, 3, 4 and 4 for skeleton, skorpio,
                        // dragon and dark knight.
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.DefenseFixedValueAbsolute = 4;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        // Dark knight fixed defense is 4 here and 5 in both later bands.
                        result.Effect.DefenseFixedValueAbsolute = 4;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        result.HasSpecialEffect = true;
                        // IncreaseLifeAmount 1 in every band, on top of the dark knight's weapon
                        // value set in GetEnemyWeapon.
                        result.Special.IncreaseLifeAmount = 1;
                        break;
                }
            }
            else if (enemyLevel < 7)
            {
                // At 4–6, all types get a fixed value except the two goblins, orc warrior, orc
                // wizard, skeleton warrior and zombie.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        // Burgbear's first fixed value appears in this band.
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeAmount = 1;
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        // Ogre, cyclop, vampire, abomination, chaos warrior and boss skeleton all
                        // get fixed 2 in this band.
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.DefenseFixedValueAbsolute = 4;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        result.Effect.DefenseFixedValueAbsolute = 5;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeAmount = 1;
                        break;
                }
            }
            else
            {
                // At 7+, every listed type gets a fixed value, from 1 for the weakest types up to
                // 5 for boss_dark_knight.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.goblin_archer:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        // Skeleton warrior adds one count of the same kind per band: (0,1,0,0),
                        // (0,2,0,0), (0,3,0,0), plus fixed 1 here.
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.zombie:
                        result.Effect.DefenseFixedValueAbsolute = 1;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.gnoll:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.devourer:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result.Effect.DefenseFixedValueAbsolute = 2;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeAmount = 1;
                        break;

                    case XQConsts.EnemiesTypes.ogre:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        // Ogre reaches fixed 3 with two of the fourth count.
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.abomination:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        result.Effect.DefenseFixedValueAbsolute = 3;
                        // Boss skeleton's fixed defense goes 2, 2, 3 across bands.
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result.Effect.DefenseFixedValueAbsolute = 4;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        result.Effect.DefenseFixedValueAbsolute = 4;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_dark_knight:
                        result.Effect.DefenseFixedValueAbsolute = 5;
                        result.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        result.HasSpecialEffect = true;
                        result.Special.IncreaseLifeAmount = 1;
                        break;
                }
            }

            // Never null, like the weapon card.
            return result;
        }
        
        /// <summary>
        /// returns enemy's spell, based on level
        /// </summary>
        public static GameCardSpell GetEnemySpell(XQConsts.EnemiesTypes enemyType, int enemyLevel)
        {
            // Null for every type without a spell case, so callers must check before using it.
            // Only orc_wizard, necromancer, vampire and boss_skorpio ever get a card, matching the
            // spell slots InitEnemyStats assigns.
            GameCardSpell result = null;

            // Same band thresholds as the equipment methods. The suffix 1, 2 or 3 on each spell
            // card type follows the band.
            if (enemyLevel < 4)
            {
                switch (enemyType)
                {
                    // A case holding only break leaves the result null, the same as for any
                    // unlisted type.
                    case XQConsts.EnemiesTypes.skeleton_warrior:                        
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        // Orc wizard: EnemyBloodLust1 up to level 3, then 2, then 3.
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust1);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        // Necromancer: the EnemySilencing tier follows the same bands.
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing1);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        // Vampire: the EnemyDarkShield tier follows the same bands.
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkShield1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        // Boss skorpio: the EnemyDarkEvocations tier follows the same bands.
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations1);
                        break;
                }
            }
            else if (enemyLevel < 7)
            {
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust2);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing2);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkShield2);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations2);
                        break;
                }
            }
            else
            {
                // Level 7 and up gets the tier-3 card for each of the four spellcasting types.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.orc_wizard:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust3);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing3);
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkShield3);
                        break;

                    case XQConsts.EnemiesTypes.boss_skorpio:
                        result = new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations3);
                        break;

                    // Listed last in this band with the same null result; case order has no effect
                    // in a C# switch.
                    case XQConsts.EnemiesTypes.skeleton_warrior:                        
                        break;
                }
            }

            // Either a new spell card or null.
            return result;
        }
        
        /// <summary>
        /// returns enemy name translation, based on enemy type
        /// </summary>
        public static string GetEnemyName(XQConsts.EnemiesTypes enemyType)
        {
            // Starts empty, so the fallback below also runs when the lookup throws.
            string enemyName = "";
            
            // Any exception from the lookup is swallowed and leaves enemyName empty, so a missing
            // or broken resource never stops the caller.
            try {
              // The key is "enemy_" plus the enum member's name, for example goblin_warrior →
              // "enemy_goblin_warrior", looked up for XRes.Culture. ResourceManager.GetString
              // returns null when the key is missing.
              enemyName = XRes.ResourceManager.GetString("enemy_"+enemyType.ToString(), XRes.Culture);
            } catch {
            }
            
            // Null (missing key) and empty (the lookup threw, or the resource is blank) both fall
            // back to the raw enum name.
            if (string.IsNullOrEmpty(enemyName)) {
              // For an undefined enum value, ToString gives its number, so the name is still not
              // empty.
              enemyName = enemyType.ToString();
            }
            
            // Either the localized text or the enum member's name, such as goblin_warrior.
            return enemyName;
        }
    }
}
