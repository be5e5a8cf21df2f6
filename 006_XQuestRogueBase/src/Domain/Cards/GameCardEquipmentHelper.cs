/*
 * Sets up an equipment card's stats from its EquipmentType. The switch acts as a lookup table that
 * turns one card type value into a category, a gold price, a hero level gate, the hero types
 * allowed to use it, and its effects. The single static method writes directly into the card it is
 * given and into that card's Effect and Special sub-objects, and returns nothing. Each case sets
 * only the fields it needs. Any field a case skips keeps whatever the card already held, and a
 * type with no case leaves the card unchanged. The hero-type and backstab lists are appended to
 * rather than replaced, so the method expects to run once on a freshly built card.
 */
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    /// <summary>
    /// Holds no fields or state. The class only hosts the static initializer, so callers use it
    /// without creating an instance.
    /// </summary>
    public class GameCardEquipmentHelper
    {
        /// <summary>
        /// equip must not be null, because its EquipmentType is read at once. Its AllowedCharTypes,
        /// Effect and Special members must also already exist, since most cases dereference them.
        /// EquipmentType is only read and never written, so exactly one case runs. For example,
        /// Axe2 sets category Weapon, cost 4500, level 2, knight only, attack dice (0, 2, 1, 0) and
        /// IsIgnoreTargetBaseDefense.
        /// </summary>
        public static void InitEquipment (GameCardEquipment equip)
        {
            // There is no default branch. A type without a case leaves the switch with no field
            // changed, so a new EquipCardTypes value gets no stats until a case is written for it
            // here. Cases are grouped by category in this order: weapons, armor, gloves, shields,
            // helmets, boots, belts, accessories.
            switch (equip.EquipmentType) {
            // The eight WeaponDef cases mark starting gear. They set IsHeroDefault and never set
            // GoldCost or MinHeroLevel, so both keep their constructed values. Each allows one
            // hero type, and that type comes from the enum value written in the case, not from the
            // case name: WeaponDefWarrior and WeaponDefRanger both allow fighter.
            case XQConsts.EquipCardTypes.WeaponDefWarrior:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                // AddRange appends to the list already on the card, so this adds fighter to
                // whatever AllowedCharTypes held. Calling InitEquipment a second time on the same
                // card would list fighter twice.
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                // GetDiceArray is called with four counts, one per position, and its result is
                // assigned outright to AttackDiceAbsolute, replacing any array the card had. Here
                // the counts total two dice, one in the second position and one in the third.
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                break;
            // The Dwarf default allows knight, the same single type every Axe card allows. It
            // rolls (0, 2, 0, 0): two dice, both in the second position.
            case XQConsts.EquipCardTypes.WeaponDefDwarf:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 0);
                break;
            // WeaponDefWizard and WeaponDefEvoker share the array (0, 1, 0, 0). Four defaults roll
            // a single die: Wizard, Evoker, Cleric and Assassin. The other four roll two.
            case XQConsts.EquipCardTypes.WeaponDefWizard:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            // The Elf default allows witch. Its array (1, 1, 0, 0) is the same as the Ranger
            // default's, and these two are the weapon defaults with a die in the first position.
            case XQConsts.EquipCardTypes.WeaponDefElf:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.WeaponDefEvoker:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.WeaponDefCleric:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            // The Ranger default is the one starting weapon that enables ranged attack. Like every
            // card here that sets IsAllowRangedAttack, it also sets IsForbidShield in the same
            // case. Bow1 to Bow3 keep that pairing.
            case XQConsts.EquipCardTypes.WeaponDefRanger:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 0);
                // IsAllowRangedAttack and IsForbidShield are always set together in this method,
                // so a new ranged card should set both.
                equip.Effect.IsAllowRangedAttack = true;
                equip.Effect.IsForbidShield = true;
                break;
            // The Assassin default allows berserker, which is also the only type Blade1 to Blade3
            // allow.
            case XQConsts.EquipCardTypes.WeaponDefAssassin:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            // Purchasable cards from here on set GoldCost. Tier-one cards such as Axe1 set no
            // MinHeroLevel and keep the constructed requirement, while higher tiers set a level
            // from 2 to 5. All four axes are knight only.
            case XQConsts.EquipCardTypes.Axe1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 450;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 0);
                break;
            case XQConsts.EquipCardTypes.Axe2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 4500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 1, 0);
                // Every case in this method that writes to equip.Special also sets
                // HasSpecialEffect to true, and no case sets the flag without a Special value. A
                // new case should keep the two together so the flag agrees with the Special
                // settings.
                equip.HasSpecialEffect = true;
                // Axe2 to Axe4 all set IsIgnoreTargetBaseDefense, and no other card does. They
                // differ only in cost, level and dice: Axe3 is 15000 at level 4 with (0, 2, 0, 1),
                // Axe4 is 39500 at level 5 with (0, 0, 2, 1).
                equip.Special.IsIgnoreTargetBaseDefense = true;
                break;
            case XQConsts.EquipCardTypes.Axe3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 15000;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IsIgnoreTargetBaseDefense = true;
                break;
            case XQConsts.EquipCardTypes.Axe4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 39500;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IsIgnoreTargetBaseDefense = true;
                break;
            // Blades are berserker only. Besides the absolute attack array, each adds one
            // DiceColors value to BackstabAttackDiceIncrease and sets Special.IncreaseResult.
            case XQConsts.EquipCardTypes.Blade1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 750;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 1, 0);
                // Add appends one entry to the card's backstab list, so initializing the same card
                // again would stack a second Black. Across the tiers the color goes Black, Green,
                // Red while IncreaseResult goes 1, 2, 3.
                equip.Effect.BackstabAttackDiceIncrease.Add (XQConsts.DiceColors.Black);
                equip.HasSpecialEffect = true;
                // Blade1 is a tier-one card (no MinHeroLevel) that already has a Special value, so
                // HasSpecialEffect is set just above.
                equip.Special.IncreaseResult = 1;
                break;
            case XQConsts.EquipCardTypes.Blade2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 7500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                equip.Effect.BackstabAttackDiceIncrease.Add (XQConsts.DiceColors.Green);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 2;
                break;
            case XQConsts.EquipCardTypes.Blade3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 32900;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 1);
                equip.Effect.BackstabAttackDiceIncrease.Add (XQConsts.DiceColors.Red);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 3;
                break;
            // Bows allow fighter and witch. Shield1 to Shield6 allow both of those types too, so
            // the IsForbidShield flag set below is the only setting in this method that ties bows
            // and shields together.
            case XQConsts.EquipCardTypes.Bow1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 950;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 2, 0, 0);
                // All three bows set the ranged and forbid-shield pair. The tiers differ in dice,
                // cost and, from Bow2 on, in the Special action bonus.
                equip.Effect.IsAllowRangedAttack = true;
                equip.Effect.IsForbidShield = true;
                break;
            case XQConsts.EquipCardTypes.Bow2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 12500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 1, 0);
                equip.Effect.IsAllowRangedAttack = true;
                equip.Effect.IsForbidShield = true;
                equip.HasSpecialEffect = true;
                // Bow2 and Bow3 both give one extra action through Special.IncreaseActions, and no
                // other card sets it. Bow3 costs 36800 against 12500 and rolls (0, 1, 1, 1) in
                // place of (0, 2, 1, 0). Both arrays total three dice.
                equip.Special.IncreaseActions = 1;
                break;
            case XQConsts.EquipCardTypes.Bow3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 36800;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 1);
                equip.Effect.IsAllowRangedAttack = true;
                equip.Effect.IsForbidShield = true;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseActions = 1;
                break;
            // Hammers allow fighter, knight and cleric. They set TargetSkipTurnPct on Effect, a
            // percentage rising 10, 15, 15, 20, 20 from Hammer1 to Hammer5.
            case XQConsts.EquipCardTypes.Hammer1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 600;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                // The skip-turn chance is a float percentage on Effect. Sword2 uses a separate
                // boolean on Special instead.
                equip.Effect.TargetSkipTurnPct = 10f;
                break;
            case XQConsts.EquipCardTypes.Hammer2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 6000;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 1, 0);
                equip.Effect.TargetSkipTurnPct = 15f;
                equip.HasSpecialEffect = true;
                // Hammer2 to Hammer4 give Special.IncreaseLifeAmount 1, and Hammer5 gives 2. Each
                // of those cases sets HasSpecialEffect with it.
                equip.Special.IncreaseLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Hammer3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 11500;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                // Hammer3 is the one hammer with a die in the first position, (1, 1, 0, 1). It
                // totals three dice like Hammer2's (0, 2, 1, 0) but requires level 3 and costs
                // 11500.
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 1);
                equip.Effect.TargetSkipTurnPct = 15f;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Hammer4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 16500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 1);
                equip.Effect.TargetSkipTurnPct = 20f;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Hammer5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 32500;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 1);
                equip.Effect.TargetSkipTurnPct = 20f;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 2;
                break;
            // Spears allow fighter, knight and witch, and every tier enables diagonal attack. From
            // Spear2 on they add Special.IncreaseResult, 1 and then 2. Spear3 puts all three of
            // its dice in the third position, (0, 0, 3, 0).
            case XQConsts.EquipCardTypes.Spear1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 1500;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 0);
                // IsAllowDiagonalAttack is set only by the three spear cases.
                equip.Effect.IsAllowDiagonalAttack = true;
                break;
            case XQConsts.EquipCardTypes.Spear2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 6500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 1, 0);
                equip.Effect.IsAllowDiagonalAttack = true;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 1;
                break;
            case XQConsts.EquipCardTypes.Spear3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 34500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.witch});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 3, 0);
                equip.Effect.IsAllowDiagonalAttack = true;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 2;
                break;
            // Swords are fighter only. Sword1 costs 400, the lowest GoldCost set in this method,
            // and already rolls three dice with (0, 2, 1, 0).
            case XQConsts.EquipCardTypes.Sword1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 400;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 1, 0);
                break;
            case XQConsts.EquipCardTypes.Sword2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 2800;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 2, 0);
                equip.HasSpecialEffect = true;
                // Sword2 uses the boolean Special.IsTargetSkipTurn. This is separate from the
                // TargetSkipTurnPct percentage that hammers set on Effect.
                equip.Special.IsTargetSkipTurn = true;
                break;
            case XQConsts.EquipCardTypes.Sword3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 5900;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 1);
                equip.HasSpecialEffect = true;
                // Sword3 and Sword5 share the array (0, 1, 1, 1). They differ by Special
                // (IsCancelResult here, IncreaseResult 2 on Sword5) and by level and cost: 2 and
                // 5900 against 4 and 22500. No other card sets IsCancelResult.
                equip.Special.IsCancelResult = true;
                break;
            case XQConsts.EquipCardTypes.Sword4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 13000;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 1);
                equip.HasSpecialEffect = true;
                // Sword4 is the one card that sets IncreaseLifeEqualToDamagePct, here as the float
                // 25f. Wand7 to Wand9 set the magic counterpart, IncreaseMagicEqualToDamagePct.
                equip.Special.IncreaseLifeEqualToDamagePct = 25f;
                break;
            case XQConsts.EquipCardTypes.Sword5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 22500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 2;
                break;
            // Sword5 to Sword7 raise Special.IncreaseResult from 2 to 3 to 4 as cost climbs from
            // 22500 to 42800 to 67500.
            case XQConsts.EquipCardTypes.Sword6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 42800;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 3;
                break;
            case XQConsts.EquipCardTypes.Sword7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 67500;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                // Sword7 puts all three of its dice in the fourth position, (0, 0, 0, 3). It is
                // the most expensive sword.
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 0, 3);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 4;
                break;
            // Wands allow wizard and evoker. Wand1 has no special. Wand2 to Wand5 add
            // Special.IncreaseMagicAmount. From Wand4 on, Effect.IncreaseLifeOnSpell is set too: 1
            // up to Wand6 and 2 from Wand7.
            case XQConsts.EquipCardTypes.Wand1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 550;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Wand2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 1950;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 0);
                equip.HasSpecialEffect = true;
                // Wand2 and Wand3 both give IncreaseMagicAmount 1 at level 2. They differ only in
                // dice ((0, 2, 0, 0) against (1, 0, 1, 0)) and cost (1950 against 3500).
                equip.Special.IncreaseMagicAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Wand3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 3500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 1, 0);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Wand4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 7800;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 0, 1);
                // IncreaseLifeOnSpell is set only by Wand4 to Wand9 in this method.
                equip.Effect.IncreaseLifeOnSpell = 1;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Wand5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 11400;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                equip.Effect.IncreaseLifeOnSpell = 1;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Wand6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 18500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 2, 0);
                equip.Effect.IncreaseLifeOnSpell = 1;
                equip.HasSpecialEffect = true;
                // Wand6 sets Special.DecreaseMagicAmount to 1, where its neighbours set
                // IncreaseMagicAmount or a damage percentage. It is the only case that uses
                // DecreaseMagicAmount.
                equip.Special.DecreaseMagicAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Wand7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 24000;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 1);
                equip.Effect.IncreaseLifeOnSpell = 2;
                equip.HasSpecialEffect = true;
                // Wand7 to Wand9 move the magic gain to IncreaseMagicEqualToDamagePct: 40f on
                // Wand7, then 50f on both Wand8 and Wand9.
                equip.Special.IncreaseMagicEqualToDamagePct = 40f;
                break;
            case XQConsts.EquipCardTypes.Wand8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                equip.GoldCost = 48000;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 1);
                equip.Effect.IncreaseLifeOnSpell = 2;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicEqualToDamagePct = 50f;
                break;
            case XQConsts.EquipCardTypes.Wand9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Weapon;
                // Wand9 costs 75000, the highest GoldCost set anywhere in this method. It differs
                // from Wand8 only by one extra die in the first position, (1, 0, 1, 1) against (0,
                // 0, 1, 1).
                equip.GoldCost = 75000;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 1, 1);
                equip.Effect.IncreaseLifeOnSpell = 2;
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicEqualToDamagePct = 50f;
                break;
            // The armor defaults follow the same case-to-hero mapping as the weapon defaults and
            // set IsHeroDefault without cost or level. They set only DefenseDiceAbsolute, never
            // the DefenseFixedValueAbsolute that purchasable armor adds.
            case XQConsts.EquipCardTypes.ArmorDefWarrior:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefDwarf:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.knight});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefWizard:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard});
                // ArmorDefWizard is the one armor default whose single defense die sits in the
                // first position. The Dwarf and Cleric defaults use the third position, and the
                // rest use the second.
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefElf:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefEvoker:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefCleric:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefRanger:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.ArmorDefAssassin:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.IsHeroDefault = true;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            // Purchasable armor comes in three hero lines. Armor1 to Armor5 allow fighter, knight
            // and cleric. Armor6 to Armor9 allow witch, fighter and berserker. Armor10 to Armor14
            // allow wizard and evoker. Fighter therefore appears in two armor lines.
            case XQConsts.EquipCardTypes.Armor1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 1450;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.cleric});
                // DefenseFixedValueAbsolute is a flat number set next to the dice array. Across
                // Armor1 to Armor5 it climbs 1, 2, 2, 3, 4.
                equip.Effect.DefenseFixedValueAbsolute = 1;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Armor2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 6500;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseFixedValueAbsolute = 2;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                equip.HasSpecialEffect = true;
                // Armor2 to Armor5 give Special.IncreaseLifeAmount 1, 1, 2, 2, and each sets
                // HasSpecialEffect with it. Armor1 has no special.
                equip.Special.IncreaseLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Armor3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 14500;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseFixedValueAbsolute = 2;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 0);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Armor4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 28000;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseFixedValueAbsolute = 3;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Armor5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 65000;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseFixedValueAbsolute = 4;
                // Armor5 costs 65000 and requires level 5. It pairs the top fixed value of 4 with
                // two dice in the fourth position, (0, 0, 0, 2).
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 0, 2);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseLifeAmount = 2;
                break;
            // Armor6 is a tier-one card (no MinHeroLevel) priced at 1600. It sets a fixed value of
            // 1 and rolls (1, 1, 0, 0).
            case XQConsts.EquipCardTypes.Armor6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 1600;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseFixedValueAbsolute = 1;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Armor7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 5800;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseFixedValueAbsolute = 1;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 0);
                equip.HasSpecialEffect = true;
                // Armor7 and Armor8 give Special.IncreaseResult 1 and 2. Armor9 switches to
                // IsDoubleResult instead.
                equip.Special.IncreaseResult = 1;
                break;
            case XQConsts.EquipCardTypes.Armor8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 13200;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter,
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseFixedValueAbsolute = 2;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 1, 1, 0);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseResult = 2;
                break;
            case XQConsts.EquipCardTypes.Armor9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 29500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter,
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseFixedValueAbsolute = 3;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 2, 0);
                equip.HasSpecialEffect = true;
                // IsDoubleResult is set only here, on Armor9, which also has fixed value 3 and
                // rolls (0, 0, 2, 0).
                equip.Special.IsDoubleResult = true;
                break;
            case XQConsts.EquipCardTypes.Armor10:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 1800;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseFixedValueAbsolute = 1;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.Armor11:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 6200;
                equip.MinHeroLevel = 2;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseFixedValueAbsolute = 1;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (1, 1, 0, 0);
                equip.HasSpecialEffect = true;
                // Armor11 to Armor14 add Special.IncreaseMagicAmount 1, 2, 3, 3. Armor10 has no
                // special and sets a fixed value of 1 with a single die.
                equip.Special.IncreaseMagicAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Armor12:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 15400;
                equip.MinHeroLevel = 3;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseFixedValueAbsolute = 2;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (0, 2, 0, 0);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Armor13:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 25500;
                equip.MinHeroLevel = 4;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseFixedValueAbsolute = 2;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 1, 0);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 3;
                break;
            case XQConsts.EquipCardTypes.Armor14:
                equip.EquipmentCategory = XQConsts.EquipCategories.Armor;
                equip.GoldCost = 59500;
                equip.MinHeroLevel = 5;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseFixedValueAbsolute = 3;
                equip.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray (1, 0, 0, 1);
                equip.HasSpecialEffect = true;
                equip.Special.IncreaseMagicAmount = 3;
                break;
            // Gloves, shields, helmets, boots and belts all set IsUnique to false. Weapons, armor
            // and accessories never touch IsUnique, so they keep the constructed value. Gloves
            // assign AttackDiceIncrease, a one-die array, instead of the absolute array that
            // weapons set.
            case XQConsts.EquipCardTypes.Gloves1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 1150;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                // Each glove tier in this line moves its one die one position right: Gloves1 (1,
                // 0, 0, 0), Gloves2 (0, 1, 0, 0), Gloves3 (0, 0, 1, 0), Gloves4 (0, 0, 0, 1).
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 4700;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 9800;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 19000;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 0, 0, 1);
                break;
            // Gloves5 to Gloves7 repeat the arrays of Gloves1 to Gloves3 for witch, fighter and
            // berserker, at 850, 6800 and 14500. Fighter is in both glove lines.
            case XQConsts.EquipCardTypes.Gloves5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 850;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 6800;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 14500;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            // Gloves8 and Gloves9 give wizard and evoker the first two glove arrays. Gloves8
            // requires level 2 even though Gloves1 and Gloves5 give the same (1, 0, 0, 0) array at
            // tier one.
            case XQConsts.EquipCardTypes.Gloves8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 7500;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Gloves9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Gloves;
                equip.GoldCost = 18500;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.AttackDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            // Shields use DefenseDiceIncrease with one die per tier, and all six allow the same
            // four types: fighter, knight, witch and cleric. Shield1 and Shield2 set no
            // MinHeroLevel.
            case XQConsts.EquipCardTypes.Shield1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 850;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Shield2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 2400;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Shield3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 5800;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.Shield4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 9400;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 0, 1);
                break;
            case XQConsts.EquipCardTypes.Shield5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 19500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                // Shield4 to Shield6 share (0, 0, 0, 1). Shield5 and Shield6 stand apart only
                // through Effect.IncreaseMaxLifeAmount (1 and 2), level (4 and 5) and cost (19500
                // and 26500).
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 0, 1);
                equip.Effect.IncreaseMaxLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Shield6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Shield;
                equip.GoldCost = 26500;
                equip.MinHeroLevel = 5;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 0, 1);
                equip.Effect.IncreaseMaxLifeAmount = 2;
                break;
            // Helmets follow the shields' one-die DefenseDiceIncrease pattern, split into three
            // hero lines. Helmet2 sets no MinHeroLevel despite its second-position die and its
            // cost of 4600.
            case XQConsts.EquipCardTypes.Helmet1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 1050;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 4600;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 9400;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 1, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 17500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 0, 1);
                // Helmet4 and Helmet7 add IncreaseMaxLifeAmount 1. Helmet9, in the wizard and
                // evoker line, adds IncreaseMaxMagicAmount 2 instead.
                equip.Effect.IncreaseMaxLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Helmet5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 950;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 10500;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 19400;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 0, 1, 0);
                equip.Effect.IncreaseMaxLifeAmount = 1;
                break;
            // Helmet8 costs 1450 yet requires level 2. The tier-one helmets of the other lines,
            // Helmet1 and Helmet5, set no level.
            case XQConsts.EquipCardTypes.Helmet8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 1450;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (1, 0, 0, 0);
                break;
            case XQConsts.EquipCardTypes.Helmet9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Helmet;
                equip.GoldCost = 9200;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.DefenseDiceIncrease = DiceHelper.GetDiceArray (0, 1, 0, 0);
                equip.Effect.IncreaseMaxMagicAmount = 2;
                break;
            // Boots set only IncreaseMovementCount and no dice. Fighter, knight and cleric get 1
            // to 4 across Boots1 to Boots4. Witch, fighter and berserker get 1 to 3 across Boots5
            // to Boots7. Wizard and evoker get 1 and 2 across Boots8 and Boots9.
            case XQConsts.EquipCardTypes.Boots1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 1700;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight, 
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.IncreaseMovementCount = 1;
                break;
            case XQConsts.EquipCardTypes.Boots2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 6500;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.IncreaseMovementCount = 2;
                break;
            case XQConsts.EquipCardTypes.Boots3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 14500;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.IncreaseMovementCount = 3;
                break;
            case XQConsts.EquipCardTypes.Boots4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 23500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.IncreaseMovementCount = 4;
                break;
            case XQConsts.EquipCardTypes.Boots5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 2450;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.IncreaseMovementCount = 1;
                break;
            // Boots6 costs 14600 for +2 movement, which is more than the 14500 Boots3 costs for +3
            // in the fighter, knight and cleric line.
            case XQConsts.EquipCardTypes.Boots6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 14600;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.IncreaseMovementCount = 2;
                break;
            case XQConsts.EquipCardTypes.Boots7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 22500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.IncreaseMovementCount = 3;
                break;
            case XQConsts.EquipCardTypes.Boots8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 14800;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.IncreaseMovementCount = 1;
                break;
            case XQConsts.EquipCardTypes.Boots9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Boots;
                equip.GoldCost = 21500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.IncreaseMovementCount = 2;
                break;
            // Belt1 to Belt4 never call AddRange, so their AllowedCharTypes stays exactly as
            // constructed. Only Belt5 to Belt7 add a hero list.
            case XQConsts.EquipCardTypes.Belt1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 1150;
                equip.IsUnique = false;
                // IncreaseMaxItemsCount climbs 1, 2, 3, 4 over Belt1 to Belt4. All three level-5
                // belts then jump to 6.
                equip.Effect.IncreaseMaxItemsCount = 1;
                break;
            case XQConsts.EquipCardTypes.Belt2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 3800;
                equip.MinHeroLevel = 2;
                equip.IsUnique = false;
                equip.Effect.IncreaseMaxItemsCount = 2;
                break;
            case XQConsts.EquipCardTypes.Belt3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 9800;
                equip.MinHeroLevel = 3;
                equip.IsUnique = false;
                equip.Effect.IncreaseMaxItemsCount = 3;
                break;
            case XQConsts.EquipCardTypes.Belt4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 15500;
                equip.MinHeroLevel = 4;
                equip.IsUnique = false;
                equip.Effect.IncreaseMaxItemsCount = 4;
                break;
            case XQConsts.EquipCardTypes.Belt5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 24800;
                equip.MinHeroLevel = 5;
                equip.IsUnique = false;
                // Belt5 opens the per-line belts. Each of Belt5, Belt6 and Belt7 gives 6 and
                // differs only by the hero line allowed and its price.
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.fighter, XQConsts.HeroesTypes.knight,
                    XQConsts.HeroesTypes.cleric});
                equip.Effect.IncreaseMaxItemsCount = 6;
                break;
            // Belt6 costs 22300 and Belt7 costs 23500, both below Belt5's 24800, for the same item
            // count of 6.
            case XQConsts.EquipCardTypes.Belt6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 22300;
                equip.MinHeroLevel = 5;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.witch, XQConsts.HeroesTypes.fighter, 
                    XQConsts.HeroesTypes.berserker});
                equip.Effect.IncreaseMaxItemsCount = 6;
                break;
            case XQConsts.EquipCardTypes.Belt7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Belt;
                equip.GoldCost = 23500;
                equip.MinHeroLevel = 5;
                equip.IsUnique = false;
                equip.AllowedCharTypes.AddRange (new XQConsts.HeroesTypes [] { 
                    XQConsts.HeroesTypes.wizard, XQConsts.HeroesTypes.evoker});
                equip.Effect.IncreaseMaxItemsCount = 6;
                break;
            // Accessories set neither AllowedCharTypes nor IsUnique, so both keep their
            // constructed values. Each sets exactly one Effect field: IncreaseMaxMagicAmount,
            // IncreaseMaxLifeAmount, IncreaseLuckFactor or IncreaseGoldFactor.
            case XQConsts.EquipCardTypes.Accessories1:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 6500;
                equip.Effect.IncreaseMaxMagicAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Accessories2:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 11500;
                equip.Effect.IncreaseMaxLifeAmount = 1;
                break;
            case XQConsts.EquipCardTypes.Accessories3:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 8600;
                // IncreaseLuckFactor takes a float percentage: 15f here and 25f on Accessories6.
                equip.Effect.IncreaseLuckFactor = 15f;
                break;
            case XQConsts.EquipCardTypes.Accessories4:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 14200;
                equip.MinHeroLevel = 2;
                // IncreaseGoldFactor is also a float percentage, rising 10f, 15f, 20f over
                // Accessories4, Accessories7 and Accessories8 as the level goes 2, 3, 4.
                equip.Effect.IncreaseGoldFactor = 10f;
                break;
            case XQConsts.EquipCardTypes.Accessories5:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 21500;
                equip.MinHeroLevel = 3;
                equip.Effect.IncreaseMaxMagicAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Accessories6:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 19800;
                equip.MinHeroLevel = 2;
                equip.Effect.IncreaseLuckFactor = 25f;
                break;
            case XQConsts.EquipCardTypes.Accessories7:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 29500;
                equip.MinHeroLevel = 3;
                equip.Effect.IncreaseGoldFactor = 15f;
                break;
            case XQConsts.EquipCardTypes.Accessories8:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 48500;
                equip.MinHeroLevel = 4;
                equip.Effect.IncreaseGoldFactor = 20f;
                break;
            case XQConsts.EquipCardTypes.Accessories9:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 32000;
                equip.MinHeroLevel = 4;
                equip.Effect.IncreaseMaxLifeAmount = 2;
                break;
            case XQConsts.EquipCardTypes.Accessories10:
                equip.EquipmentCategory = XQConsts.EquipCategories.Accessories;
                equip.GoldCost = 37500;
                equip.MinHeroLevel = 4;
                // Accessories10 gives the largest IncreaseMaxMagicAmount in the method, 4.
                // Elsewhere it is 1 on Accessories1 and 2 on Accessories5 and Helmet9.
                equip.Effect.IncreaseMaxMagicAmount = 4;
                break;
            }
        }
    }
}
