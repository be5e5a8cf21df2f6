/*
 * Holds the balance table for spell cards: one switch over SpellType that writes level, price,
 * magic cost, cast limit, allowed heroes, targeting flags and effect values into a GameCardSpell.
 * GameCardSpell.InitStatsAndEffect calls it right after creating a fresh Effect and
 * AllowedCharTypes and resetting the defaults. So each case sets only what differs, and it appends
 * to lists that are still empty. Shop spells carry a gold price and cast limits of 1 to 3, while
 * hero abilities have GoldCost 0 and several use CastMaxCount -1 for unlimited casting. No case
 * touches IsPurchasable, IsSellable or IsUnique, so every spell keeps the true defaults.
 */
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    public class GameCardSpellHelper
    {
        /// <summary>
        /// The cases call AddRange on Effect's dice lists and on AllowedCharTypes, so those must
        /// already exist; InitStatsAndEffect creates Effect and AllowedCharTypes just before the
        /// call. A type with no case keeps only the defaults. It then has no targeting flag, so
        /// IsCastableInGame returns false for it, and GetCardDescription falls back to the enum
        /// name.
        /// </summary>
        public static void InitSpell(GameCardSpell spell)
        {
            // There is no default branch, so unknown types pass through unchanged. Every case sets
            // SpellLevel, and the value matches the final digit of the type name; for example,
            // Healing23 gets 3.
            switch (spell.SpellType)
            {
                // Wizard and witch spell aimed at enemies. MinHeroLevel is not set, so it stays at
                // the 0 from InitStatsAndEffect and any hero level may use it.
                // DirectDamageNoDefenseOnePerTurn 3 is formatted into the description. GoldCost
                // 850 sells for 635: 850 × 0.75 = 637.5, truncated to 637, then rounded down to a
                // multiple of 5.
                case XQConsts.SpellCardTypes.WallOfFire1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 850;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    // AddRange appends to the list InitStatsAndEffect just created, so the list
                    // ends with exactly these two hero types and IsHeroAllowed rejects every other
                    // hero.
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageNoDefenseOnePerTurn = 3;
                    break;
                // Level 2 doubles the per-turn damage to 6 and needs hero level 3. 8500 × 0.75 =
                // 6375 is already a multiple of 5, so the sell price is 6375.
                case XQConsts.SpellCardTypes.WallOfFire2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 8500;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageNoDefenseOnePerTurn = 6;
                    break;
                // Top level: damage 8, magic cost 4, hero level 5. The cast limit stays 3 at all
                // three levels, so only cost and damage scale. 14500 sells for 10875.
                case XQConsts.SpellCardTypes.WallOfFire3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 14500;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageNoDefenseOnePerTurn = 8;
                    break;

                //inner fire 1
                case XQConsts.SpellCardTypes.InnerFire1:
                    // Cast on allies. Its single green die goes into
                    // IncreaseAttackDicesUntilHurtDices, which makes GetCardDescription append the
                    // matching fixed text. 4800 × 0.75 = 3600 is the sell price.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 4800;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseAttackDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Green});
                    break;
                // Level 2 swaps the green die for a violet one instead of adding a second die, and
                // raises the magic cost to 5. It sells for 9375.
                case XQConsts.SpellCardTypes.InnerFire2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 12500;
                    spell.MagicCost = 5;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseAttackDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Violet});
                    break;

                //stone skin
                case XQConsts.SpellCardTypes.StoneSkin1:
                    // Defensive counterpart of InnerFire: the same heroes, ally target and cast
                    // limit, but the die goes into IncreaseDefenseDicesUntilHurtDices. 4300 × 0.75
                    // = 3225.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 4300;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseDefenseDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Green});
                    break;
                // Violet die, magic cost 4; 11800 × 0.75 = 8850, so it sells for 8850.
                case XQConsts.SpellCardTypes.StoneSkin2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 11800;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseDefenseDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Violet});
                    break;

                //traps
                case XQConsts.SpellCardTypes.RevealTraps1:
                    // Self-cast only, once per game; IsSelfCastableOnly alone passes the targeting
                    // test in IsCastableInGame. RevealAndDisarmTrapsDistance 10 is printed through
                    // FormatString.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 3600;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.RevealAndDisarmTrapsDistance = 10;
                    break;
                // Keeps level 1's magic cost of 2; only hero level (4), price and distance (15)
                // rise. 13800 × 0.75 = 10350.
                case XQConsts.SpellCardTypes.RevealTraps2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 13800;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.RevealAndDisarmTrapsDistance = 15;
                    break;

                //healing 1
                case XQConsts.SpellCardTypes.Healing11:
                    // First healing family, open to wizard, witch and cleric. Healing11, Healing12
                    // and Healing13 all report the group Healing1 and share one image, because
                    // only the final character is dropped. Two green dice feed
                    // IncreaseLifePointsDices. 950 × 0.75 = 712.5, truncated to 712, rounded down
                    // to 710.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 950;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Green, XQConsts.DiceColors.Green});
                    break;
                // Three dice, listed Red, Green, Green. The description text for a dice effect is
                // fixed, so the dice themselves do not appear in it.
                case XQConsts.SpellCardTypes.Healing12:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 6800;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Red, XQConsts.DiceColors.Green, XQConsts.DiceColors.Green});
                    break;
                // Violet, Red, Green at magic cost 4; 19500 × 0.75 = 14625, a multiple of 5, so it
                // sells for 14625.
                case XQConsts.SpellCardTypes.Healing13:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 19500;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDices.AddRange(new XQConsts.DiceColors[]
                    {
                        XQConsts.DiceColors.Violet, XQConsts.DiceColors.Red, XQConsts.DiceColors.Green
                    });
                    break;

                //healing 2
                case XQConsts.SpellCardTypes.Healing21:
                    // Second healing family, using IncreaseLifePointsOnePerTurn formatted with its
                    // value (4 here, then 5 and 6). Its group name Healing2 keeps it apart from
                    // the Healing1 family. 1850 × 0.75 = 1387.5, which sells for 1385.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 1850;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsOnePerTurn = 4;
                    break;
                // Per-turn heal 5 at hero level 3; 7900 × 0.75 = 5925.
                case XQConsts.SpellCardTypes.Healing22:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 7900;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsOnePerTurn = 5;
                    break;
                // Per-turn heal 6. Magic cost 5 is the highest among the healing spells; 21000 ×
                // 0.75 = 15750.
                case XQConsts.SpellCardTypes.Healing23:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 21000;
                    spell.MagicCost = 5;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsOnePerTurn = 6;
                    break;

                //healing 3
                case XQConsts.SpellCardTypes.Healing31:
                    // Third family: heals a fixed IncreaseLifePointsDirect amount for magic cost
                    // 1, with three casts. Its price shows the rounding: 1450 × 0.75 = 1087.5,
                    // truncated to 1087, and removing 1087 % 5 = 2 leaves 1085.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 1450;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 2;
                    break;
                // Direct heal 3 at magic cost 2; 7600 × 0.75 = 5700.
                case XQConsts.SpellCardTypes.Healing32:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 7600;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 3;
                    break;
                // Direct heal 4 at magic cost 3; 18500 × 0.75 = 13875.
                case XQConsts.SpellCardTypes.Healing33:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 18500;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 4;
                    break;

                //damage reflection 1
                case XQConsts.SpellCardTypes.DamageReflection1:
                    // Its only effect is a flag: IsDefenseSameAttackUntilEnemyVisible adds its
                    // fixed text to the description. One cast per game at hero level 4; 6800 sells
                    // for 5100.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 6800;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(new XQConsts.HeroesTypes[]
                        {XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IsDefenseSameAttackUntilEnemyVisible = true;
                    break;

                //gold miner
                case XQConsts.SpellCardTypes.GoldMiner1:
                    // DoubleGoldTurns 3 with a single cast; 1200 × 0.75 = 900.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 1200;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.DoubleGoldTurns = 3;
                    break;
                // Five turns of double gold; 6900 × 0.75 = 5175.
                case XQConsts.SpellCardTypes.GoldMiner2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 6900;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.DoubleGoldTurns = 5;
                    break;
                // Seven turns at hero level 6, the highest MinHeroLevel set anywhere in this
                // table; 22500 × 0.75 = 16875.
                case XQConsts.SpellCardTypes.GoldMiner3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 6;
                    spell.GoldCost = 22500;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.DoubleGoldTurns = 7;
                    break;

                //inspired blessing
                case XQConsts.SpellCardTypes.InspiredBlessing1:
                    // IncreaseAttackActionsNextTurn grows 1, 2, 3 over the levels while the magic
                    // cost stays at 2. 2600 sells for 1950.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 2600;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseAttackActionsNextTurn = 1;
                    break;
                // Two extra actions at hero level 5; 12800 × 0.75 = 9600.
                case XQConsts.SpellCardTypes.InspiredBlessing2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 12800;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseAttackActionsNextTurn = 2;
                    break;
                // Levels 2 and 3 both need hero level 5, so only price and extra actions differ.
                // 29000 × 0.75 = 21750, the highest sell price in the table.
                case XQConsts.SpellCardTypes.InspiredBlessing3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 5;
                    spell.GoldCost = 29000;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseAttackActionsNextTurn = 3;
                    break;

                //speed of gods
                case XQConsts.SpellCardTypes.SpeedOfGod1:
                    // Single-level spell whose image path still strips the final digit, giving
                    // card-sp-SpeedOfGod. 750 × 0.75 = 562.5, truncated to 562, rounded down to
                    // 560.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 750;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IsDoubleMovementSteps = true;
                    break;

                //poison of weakness 1
                case XQConsts.SpellCardTypes.PoisonOfWeakness1:
                    // Enemy-targeted with IsTargetSkippingTurn; MinHeroLevel stays 0. 12500 sells
                    // for 9375.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 12500;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.IsTargetSkippingTurn = true;
                    break;

                //curse of vulnerability 1
                case XQConsts.SpellCardTypes.CurseOfVulnerability1:
                    // Puts absolute defense dice on an enemy, two green. 16800 × 0.75 = 12600.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 16800;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.AbsoluteDefenseDicesUntilHurtDices.AddRange(
                        new XQConsts.DiceColors[] { XQConsts.DiceColors.Green, XQConsts.DiceColors.Green });
                    break;
                // Level 2 lists a single green die where level 1 lists two, and costs more: 27500,
                // selling for 20625.
                case XQConsts.SpellCardTypes.CurseOfVulnerability2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 27500;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.AbsoluteDefenseDicesUntilHurtDices.AddRange(
                        new XQConsts.DiceColors[] { XQConsts.DiceColors.Green });
                    break;

                //dispirited curse 1
                case XQConsts.SpellCardTypes.DispiritedCurse1:
                    // AbsoluteBaseDefenseUntilHurt 1 is formatted into the description. 12800
                    // sells for 9600.
                    spell.SpellLevel = 1;
                    spell.MinHeroLevel = 4;
                    spell.GoldCost = 12800;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] { XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.witch });
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.AbsoluteBaseDefenseUntilHurt = 1;
                    break;

                // Wizard-only hero ability. GoldCost 0 makes GetSellCost return 0, and
                // CastMaxCount -1 is unlimited in IsCastableInGame; InitForNewGame copies that -1
                // into CurrentCastCount. Only magic points limit casting, so with MagicCost 2 a
                // caster at 1 point cannot cast.
                case XQConsts.SpellCardTypes.Fireball1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] {XQConsts.HeroesTypes.wizard});
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Green, XQConsts.DiceColors.Green});
                    break;
                // Adds a red die in front of the two greens, for magic cost 3.
                case XQConsts.SpellCardTypes.Fireball2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] {XQConsts.HeroesTypes.wizard});
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {XQConsts.DiceColors.Red, XQConsts.DiceColors.Green, XQConsts.DiceColors.Green});
                    break;
                // Violet, Red, Green, the same dice as Healing13 but dealt as direct damage.
                case XQConsts.SpellCardTypes.Fireball3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new XQConsts.HeroesTypes[] {XQConsts.HeroesTypes.wizard});
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet, XQConsts.DiceColors.Red,
                            XQConsts.DiceColors.Green
                        });
                    break;

                // Passive fighter ability. IsPassiveAbility makes IsCastableInGame return false,
                // and no targeting flag is set anyway. The green die goes into
                // IncreaseAttackDiceUnder30PctHP.
                case XQConsts.SpellCardTypes.Fury1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseAttackDiceUnder30PctHP.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Same as Fury1 except for a red die in place of the green.
                case XQConsts.SpellCardTypes.Fury2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseAttackDiceUnder30PctHP.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;
                // Violet die at the top level.
                case XQConsts.SpellCardTypes.Fury3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseAttackDiceUnder30PctHP.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet
                        });
                    break;

                // Fighter self-cast, once per game for 2 magic, with the die in
                // IncreaseAttackDicesUntilEnemyVisible.
                case XQConsts.SpellCardTypes.HeroicCharge1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseAttackDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Level 2 only swaps the die color; magic cost and cast limit are unchanged.
                case XQConsts.SpellCardTypes.HeroicCharge2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseAttackDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;
                case XQConsts.SpellCardTypes.HeroicCharge3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseAttackDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet
                        });
                    break;

                // Passive knight ability. IncreaseDisarmTrapDiceCount 1 is formatted into the
                // description and rises by one per level.
                case XQConsts.SpellCardTypes.ExpertTools1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDisarmTrapDiceCount = 1;
                    break;
                case XQConsts.SpellCardTypes.ExpertTools2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDisarmTrapDiceCount = 2;
                    break;
                case XQConsts.SpellCardTypes.ExpertTools3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDisarmTrapDiceCount = 3;
                    break;

                // Knight self-cast, up to three casts, with one die in
                // IncreaseDefenseDicesUntilEnemyVisible. The levels differ only in die color:
                // green, red, violet.
                case XQConsts.SpellCardTypes.PowerShields1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                case XQConsts.SpellCardTypes.PowerShields2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;
                case XQConsts.SpellCardTypes.PowerShields3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 3;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.knight });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilEnemyVisible.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet
                        });
                    break;

                // Fighter self-cast, two casts per game; PassOverTrapsTurns runs 3, 4, 5 over the
                // levels.
                case XQConsts.SpellCardTypes.WingsOfFate1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassOverTrapsTurns = 3;
                    break;
                case XQConsts.SpellCardTypes.WingsOfFate2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassOverTrapsTurns = 4;
                    break;
                case XQConsts.SpellCardTypes.WingsOfFate3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassOverTrapsTurns = 5;
                    break;

                // Fighter ability aimed at enemies, with CastMaxCount 4 (the highest finite cast
                // limit in the table) and magic cost 1. It deals direct damage with a red and a
                // green die.
                case XQConsts.SpellCardTypes.PiercingShot1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 4;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red, XQConsts.DiceColors.Green
                        });
                    break;
                // Two red dice of direct damage.
                case XQConsts.SpellCardTypes.PiercingShot2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 4;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red, XQConsts.DiceColors.Red
                        });
                    break;
                // Two violet dice of direct damage.
                case XQConsts.SpellCardTypes.PiercingShot3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 4;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.fighter });
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet, XQConsts.DiceColors.Violet
                        });
                    break;

                // Passive witch ability with IncreaseMovementStepsCount 3, then 4 and 5.
                case XQConsts.SpellCardTypes.Haste1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.witch });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseMovementStepsCount = 3;
                    break;
                case XQConsts.SpellCardTypes.Haste2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.witch });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseMovementStepsCount = 4;
                    break;
                case XQConsts.SpellCardTypes.Haste3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.witch });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseMovementStepsCount = 5;
                    break;

                // Passive evoker ability that fills IncreaseDefenseAttackDicesNearEvoked.
                case XQConsts.SpellCardTypes.ChainSpirit1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDefenseAttackDicesNearEvoked.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Same die and flags as ChainSpirit1; only SpellLevel is 2.
                case XQConsts.SpellCardTypes.ChainSpirit2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDefenseAttackDicesNearEvoked.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Red die at level 3.
                case XQConsts.SpellCardTypes.ChainSpirit3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 0;
                    spell.CastMaxCount = -1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsPassiveAbility = true;
                    spell.Effect.IncreaseDefenseAttackDicesNearEvoked.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;

                // Evoker self-cast, once per game. The three Evoke fields together build the
                // description: count 1, the evo_minotaur name from EnemyStatsHelper, and HP 4.
                case XQConsts.SpellCardTypes.EvokeHelper1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_minotaur;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokedCreatureHP = 4;
                    break;
                // Switches to evo_golem with 6 HP.
                case XQConsts.SpellCardTypes.EvokeHelper2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_golem;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokedCreatureHP = 6;
                    break;
                // Same golem and count as level 2; only the HP rises, to 9.
                case XQConsts.SpellCardTypes.EvokeHelper3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.evoker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.evo_golem;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokedCreatureHP = 9;
                    break;

                // Cleric self-cast that sets IncreaseLifePointsDirectSelfAndNear 2; the magic cost
                // grows 2, 3, 4 across the levels.
                case XQConsts.SpellCardTypes.Restoration1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.cleric });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseLifePointsDirectSelfAndNear = 2;
                    break;
                case XQConsts.SpellCardTypes.Restoration2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.cleric });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseLifePointsDirectSelfAndNear = 3;
                    break;
                case XQConsts.SpellCardTypes.Restoration3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.cleric });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseLifePointsDirectSelfAndNear = 4;
                    break;

                // Berserker self-cast for 1 magic, two casts; PassAndDamageEnemies runs 3, 4, 5.
                case XQConsts.SpellCardTypes.EtherealForm1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.berserker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassAndDamageEnemies = 3;
                    break;
                case XQConsts.SpellCardTypes.EtherealForm2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.berserker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassAndDamageEnemies = 4;
                    break;
                case XQConsts.SpellCardTypes.EtherealForm3:
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 1;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.berserker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.PassAndDamageEnemies = 5;
                    break;

                // Berserker self-cast; CharsSkippingTurnAtDistance 3 is formatted into the
                // description. Level 1 allows one cast.
                case XQConsts.SpellCardTypes.Hypnosis1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.berserker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsSkippingTurnAtDistance = 3;
                    break;
                // Same distance as level 1; the only difference is CastMaxCount 2.
                case XQConsts.SpellCardTypes.Hypnosis2:
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 2;
                    spell.AllowedCharTypes.AddRange(
                        new[] { XQConsts.HeroesTypes.berserker });
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsSkippingTurnAtDistance = 3;
                    break;

                // The Enemy-named abilities add no hero types, so IsHeroAllowed accepts any hero.
                // BloodLust fills CharsAt5DistanceIncreaseAttackDicesUntilHurt with a green die.
                case XQConsts.SpellCardTypes.EnemyBloodLust1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Same die as level 1, with MinHeroLevel 2.
                case XQConsts.SpellCardTypes.EnemyBloodLust2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // Red die and MinHeroLevel 3.
                case XQConsts.SpellCardTypes.EnemyBloodLust3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;

                // Same effect value as Hypnosis, skipping turns at distance 3, but for magic cost
                // 4 and with no hero restriction. Levels 2 and 3 differ only in SpellLevel and
                // MinHeroLevel.
                case XQConsts.SpellCardTypes.EnemySilencing1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsSkippingTurnAtDistance = 3;
                    break;
                case XQConsts.SpellCardTypes.EnemySilencing2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsSkippingTurnAtDistance = 3;
                    break;
                case XQConsts.SpellCardTypes.EnemySilencing3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.CharsSkippingTurnAtDistance = 3;
                    break;

                // Uses the same effect list as StoneSkin, IncreaseDefenseDicesUntilHurtDices, but
                // is self-cast only, at magic cost 4.
                case XQConsts.SpellCardTypes.EnemyDarkShield1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                case XQConsts.SpellCardTypes.EnemyDarkShield2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                case XQConsts.SpellCardTypes.EnemyDarkShield3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.IncreaseDefenseDicesUntilHurtDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;

                // Evokes chaos_warrior creatures for magic cost 6, the highest cost in the table;
                // level 1 summons one with 4 HP.
                case XQConsts.SpellCardTypes.EnemyDarkEvocations1:
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 6;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.chaos_warrior;
                    spell.Effect.EvokeCreaturesCount = 1;
                    spell.Effect.EvokedCreatureHP = 4;
                    break;
                // Two creatures with 6 HP each.
                case XQConsts.SpellCardTypes.EnemyDarkEvocations2:
                    spell.SpellLevel = 2;
                    spell.MinHeroLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 6;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.chaos_warrior;
                    spell.Effect.EvokeCreaturesCount = 2;
                    spell.Effect.EvokedCreatureHP = 6;
                    break;
                // Still two creatures, now with 8 HP.
                case XQConsts.SpellCardTypes.EnemyDarkEvocations3:
                    spell.SpellLevel = 3;
                    spell.MinHeroLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 6;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsSelfCastableOnly = true;
                    spell.Effect.EvokeEnemyType = XQConsts.EnemiesTypes.chaos_warrior;
                    spell.Effect.EvokeCreaturesCount = 2;
                    spell.Effect.EvokedCreatureHP = 8;
                    break;

                // mercenary wizard: chain lightning
                case XQConsts.SpellCardTypes.MercChainLightning1:
                    // Mercenary lightning ability aimed at enemies: one cast, one green die of
                    // direct damage, no hero restriction.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Green
                        });
                    break;
                // mercenary wizard: healing sphere
                case XQConsts.SpellCardTypes.MercHealingSphere1:
                    // Healing counterpart aimed at allies, with IncreaseLifePointsDirect 2, the
                    // same amount as Healing31.
                    spell.SpellLevel = 1;
                    spell.GoldCost = 0;
                    spell.MagicCost = 2;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 2;
                    break;

                // mercenary wizard: chain lightning
                case XQConsts.SpellCardTypes.MercChainLightning2:
                    // A single red die at magic cost 3.
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red
                        });
                    break;
                // mercenary wizard: healing sphere
                case XQConsts.SpellCardTypes.MercHealingSphere2:
                    // Direct heal 3 at magic cost 3.
                    spell.SpellLevel = 2;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 3;
                    break;

                // mercenary wizard: chain lightning
                case XQConsts.SpellCardTypes.MercChainLightning3:
                    // A red and a green die, at the same magic cost 3 as level 2.
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Red, XQConsts.DiceColors.Green
                        });
                    break;
                // mercenary wizard: healing sphere
                case XQConsts.SpellCardTypes.MercHealingSphere3:
                    // Direct heal 4 at the unchanged magic cost 3.
                    spell.SpellLevel = 3;
                    spell.GoldCost = 0;
                    spell.MagicCost = 3;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 4;
                    break;

                // mercenary wizard: chain lightning
                case XQConsts.SpellCardTypes.MercChainLightning4:
                    // One of the two level-4 entries in the table. GetSpellTypeGroup and the image
                    // path still drop only the final 4, giving MercChainLightning.
                    spell.SpellLevel = 4;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnEnemy = true;
                    spell.Effect.DirectDamageDices.AddRange(new XQConsts.DiceColors[]
                        {
                            XQConsts.DiceColors.Violet, XQConsts.DiceColors.Green
                        });
                    break;
                // mercenary wizard: healing sphere
                case XQConsts.SpellCardTypes.MercHealingSphere4:
                    // Direct heal 5 at magic cost 4.
                    spell.SpellLevel = 4;
                    spell.GoldCost = 0;
                    spell.MagicCost = 4;
                    spell.CastMaxCount = 1;
                    spell.IsHeroAbility = true;
                    spell.IsAllowedCastOnAlly = true;
                    spell.Effect.IncreaseLifePointsDirect = 5;
                    break;
            }
        }
    }
}
