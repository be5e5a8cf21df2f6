/*
 * Static helpers that build card lists for shops and inventories, pick random drops and
 * consumables, map editor prize ids to item types, and render effects, dice and enemies as
 * localized text. Equipment and spell catalogs are built by creating a card for every enum value
 * and filtering on the card's own properties, so each call yields fresh card objects. Randomness
 * comes from XQGameContext.Rnd. Ownership checks compare equipment types and apply to unique
 * equipment alone.
 */
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zenvodor.XQuestRogueBase.Engine
{
	public class CardsHelper
	{
		// Prize card ids set on level items (map editor)
		public const int PRIZE_CARD_ENVELOPE = 701;
		public const int PRIZE_CARD_JOURNAL = 702;
		public const int PRIZE_CARD_KEY = 703;
		/// <summary>
		/// The bare bases 710 and 720 are not prize ids themselves; GetSpecialCardType turns them
		/// into EmptyChest.
		/// </summary>
		public const int PRIZE_CARD_CRYSTAL_BASE = 710; // 711-714: crystals 1-4
		public const int PRIZE_CARD_KEYS_BASE = 720;    // 721-724: keys 1-4

		/// <summary>
		/// Order matters: ConsumablesWeights is matched by index, and GetPurchasableItems lists
		/// items in this order.
		/// </summary>
		private static readonly XQConsts.ItemCardTypes[] Consumables = new XQConsts.ItemCardTypes[]
		{
			XQConsts.ItemCardTypes.AddLifePointsA, XQConsts.ItemCardTypes.AddLifePointsB, XQConsts.ItemCardTypes.AddLifePointsC,
			XQConsts.ItemCardTypes.AddMagicPointsA, XQConsts.ItemCardTypes.AddMagicPointsB, XQConsts.ItemCardTypes.AddMagicPointsC,
			XQConsts.ItemCardTypes.DoubleAttack, XQConsts.ItemCardTypes.DoubleMovement,
			XQConsts.ItemCardTypes.IncreaseAttackTurnA, XQConsts.ItemCardTypes.IncreaseAttackTurnB,
			XQConsts.ItemCardTypes.IncreaseDefenseTurnA, XQConsts.ItemCardTypes.IncreaseDefenseTurnB,
			XQConsts.ItemCardTypes.RecoverMagicA, XQConsts.ItemCardTypes.RecoverMagicB,
			XQConsts.ItemCardTypes.DiscoverTraps, XQConsts.ItemCardTypes.ScrollTeleport
		};

		// chance weight of each consumable (same order as Consumables)
		private static readonly int[] ConsumablesWeights = new int[] { 12, 7, 3, 10, 6, 2, 5, 6, 5, 3, 5, 3, 4, 2, 5, 3 };

		/// <summary>
		/// Unlisted categories get 99, placing them after every listed one.
		/// </summary>
		public static int GetEquipmentCategorySortIndex(XQConsts.EquipCategories equipCategory)
		{
			switch (equipCategory)
			{
				case XQConsts.EquipCategories.Weapon: return 0;
				case XQConsts.EquipCategories.Armor: return 1;
				case XQConsts.EquipCategories.Shield: return 2;
				case XQConsts.EquipCategories.Gloves: return 3;
				case XQConsts.EquipCategories.Helmet: return 4;
				case XQConsts.EquipCategories.Boots: return 5;
				case XQConsts.EquipCategories.Accessories: return 6;
				case XQConsts.EquipCategories.Belt: return 7;
			}
			return 99;
		}

		public static string GetEquipmentCategoryName(XQConsts.EquipCategories equipCategory)
		{
			switch (equipCategory)
			{
				case XQConsts.EquipCategories.Armor: return XCardsRes.equipCategoryArmor;
				case XQConsts.EquipCategories.Gloves: return XCardsRes.equipCategoryGloves;
				case XQConsts.EquipCategories.Helmet: return XCardsRes.equipCategoryHelmet;
				case XQConsts.EquipCategories.Shield: return XCardsRes.equipCategoryShield;
				case XQConsts.EquipCategories.Weapon: return XCardsRes.equipCategoryWeapon;
				case XQConsts.EquipCategories.Boots: return XCardsRes.equipCategoryBoots;
				case XQConsts.EquipCategories.Accessories: return XCardsRes.equipCategoryAccessories;
				case XQConsts.EquipCategories.Belt: return XCardsRes.equipCategoryBelt;
			}
			return "unknown";
		}

		#region Equipments
		/// <summary>
		/// Every EquipCardTypes value except the enemy ones becomes a new card. Hero defaults and
		/// cards with no gold cost are dropped, leaving the catalog used by the merchant and drop
		/// lists.
		/// </summary>
		public static List<GameCardEquipment> GetAllEquipmentCards()
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			foreach (XQConsts.EquipCardTypes equipType in Enum.GetValues(typeof(XQConsts.EquipCardTypes)))
			{
				if (equipType == XQConsts.EquipCardTypes.EnemyWeapon || equipType == XQConsts.EquipCardTypes.EnemyArmor)
				{
					continue;
				}
				GameCardEquipment equip = new GameCardEquipment(equipType);
				if (!equip.IsHeroDefault && equip.GoldCost > 0)
				{
					result.Add(equip);
				}
			}
			return result;
		}

		/// <summary>
		/// Equipments the merchant sells to this hero: allowed for the hero type, up to the hero's level,
		/// and not already owned (unique equipments).
		/// </summary>
		public static List<GameCardEquipment> GetMerchantEquipments(List<GameCardEquipment> ownedEquipments, XQConsts.HeroesTypes heroType, int heroLevel)
		{
			// Ownership excludes only unique equipment (see IsEquipmentOwned), so a non-unique
			// piece stays on sale after purchase. Sort uses the cards' own ordering.
			List<GameCardEquipment> result = GetAllEquipmentCards()
				.Where(x => x.IsPurchasable && x.IsHeroAllowed(heroType) && x.MinHeroLevel <= heroLevel && !IsEquipmentOwned(ownedEquipments, x))
				.ToList();
			result.Sort();
			return result;
		}

		public static List<GameCardEquipment> GetSellableEquipments(List<GameCardEquipment> ownedEquipments)
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			if (ownedEquipments != null)
			{
				// Returns a new list holding the same card objects; a null input gives an empty
				// list.
				result.AddRange(ownedEquipments.Where(x => x.IsSellable && !x.IsHeroDefault && x.GoldCost > 0));
			}
			return result;
		}

		/// <summary>
		/// Equipments shown in the character's inventory: the equipped ones and the party's owned ones the character can use.
		/// </summary>
		public static List<GameCardEquipment> GetInventoryEquipments(List<GameCardEquipment> ownedEquipments, LevelCharacter character)
		{
			// Equipped pieces come first, then party pieces the hero type may use. Any piece whose
			// AssignedCardId is already listed is skipped, so an equipped card is not shown twice.
			// Level is not checked here; IsEquipmentEquippable does that.
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			if (character.Equipments != null)
			{
				result.AddRange(character.Equipments.Where(x => !x.IsHeroDefault));
			}
			// Non-hero characters get only their equipped pieces.
			if (ownedEquipments != null && character is Hero)
			{
				Hero hero = (Hero)character;
				foreach (GameCardEquipment equip in ownedEquipments)
				{
					if (equip.IsHeroAllowed(hero.HeroType) && !result.Any(x => x.AssignedCardId == equip.AssignedCardId))
					{
						result.Add(equip);
					}
				}
			}
			result.Sort();
			return result;
		}

		public static bool IsEquipmentEquippable(GameCardEquipment equipment, Hero hero)
		{
			// Null equipment or a null hero gives false rather than throwing.
			if (equipment == null || hero == null)
			{
				return false;
			}
			// A hero at CharLevel 4 cannot take a piece with MinHeroLevel 5, and a piece already
			// equipped is refused too.
			if (hero.IsEquipped(equipment) || !equipment.IsHeroAllowed(hero.HeroType) || equipment.MinHeroLevel > hero.CharLevel)
			{
				return false;
			}
			if (equipment.EquipmentCategory == XQConsts.EquipCategories.Shield && hero.IsShieldForbidden())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Random equipment dropped (chests, kills, wheel). isMID: minor item (armor parts and accessories);
		/// isWWD: weapon; isET: exceptional treasure (above the hero's level).
		/// </summary>
		public static GameCardEquipment GetRandomDropEquipment(List<GameCardEquipment> ownedEquipments, XQConsts.HeroesTypes heroType, int heroLevel,
			bool isMID, bool isWWD, bool isET)
		{
			List<GameCardEquipment> allowed = GetAllEquipmentCards().Where(x => x.IsHeroAllowed(heroType)).ToList();
			List<GameCardEquipment> notOwned = allowed.Where(x => !IsEquipmentOwned(ownedEquipments, x)).ToList();
			// If the party already owns every allowed unique piece, the pool falls back to all
			// allowed pieces instead of dropping nothing.
			if (notOwned.Count == 0)
			{
				notOwned = allowed;
			}

			List<GameCardEquipment> candidates = new List<GameCardEquipment>();
			// The three flag filters cover disjoint sets: above-level pieces, weapons at or below
			// level, and non-weapons at or below level. No card is added twice. For example,
			// heroLevel 3 with isET takes pieces with MinHeroLevel 4 or 5.
			if (isET)
			{
				candidates.AddRange(notOwned.Where(x => x.MinHeroLevel > heroLevel && x.MinHeroLevel <= heroLevel + 2));
			}
			if (isWWD)
			{
				candidates.AddRange(notOwned.Where(x => x.EquipmentCategory == XQConsts.EquipCategories.Weapon && x.MinHeroLevel <= heroLevel));
			}
			if (isMID)
			{
				candidates.AddRange(notOwned.Where(x => x.EquipmentCategory != XQConsts.EquipCategories.Weapon && x.MinHeroLevel <= heroLevel));
			}
			// With no flag set or no match, the pool widens to anything up to the hero's level
			// (two above for isET), then to every remaining piece. The result is null only when
			// the hero type has no allowed equipment at all.
			if (candidates.Count == 0)
			{
				candidates.AddRange(notOwned.Where(x => x.MinHeroLevel <= heroLevel + (isET ? 2 : 0)));
			}
			if (candidates.Count == 0)
			{
				candidates.AddRange(notOwned);
			}
			if (candidates.Count == 0)
			{
				return null;
			}

			GameCardEquipment found = candidates[XQGameContext.Rnd.Next(candidates.Count)];
			// A new card of the chosen type is returned, not the catalog instance.
			return new GameCardEquipment(found.EquipmentType);
		}

		private static bool IsEquipmentOwned(List<GameCardEquipment> ownedEquipments, GameCardEquipment equipment)
		{
			// Non-unique equipment never counts as owned, and a null list means nothing is owned.
			return ownedEquipments != null && equipment.IsUnique && ownedEquipments.Any(x => x.EquipmentType == equipment.EquipmentType);
		}
		#endregion

		#region Items
		public static List<GameCardItem> GetInventoryItems(LevelCharacter character)
		{
			// the character's own list: what is used or dropped leaves the inventory's list too
			if (character.Items == null)
			{
				// The missing list is created and stored on the character, so the result is never
				// null.
				character.Items = new List<GameCardItem>();
			}
			return character.Items;
		}

		/// <summary>
		/// Consumables the merchant sells: the spells merchant sells the magic ones, the items merchant the others.
		/// </summary>
		public static List<GameCardItem> GetPurchasableItems(XQConsts.HeroesTypes heroType, int heroLevel, bool isSpellsMerchant)
		{
			List<GameCardItem> result = new List<GameCardItem>();
			foreach (XQConsts.ItemCardTypes itemType in Consumables)
			{
				GameCardItem item = new GameCardItem(itemType, 0);
				// An item counts as magic when it restores magic points, recovers a spell or
				// teleports to base. The spells merchant gets exactly these and the item merchant
				// the rest. Consumables with no gold cost are skipped.
				bool isMagic = item.IncreaseMagicPointsNotOverMax > 0 || item.IsOneSpellRecoveredOnePoint || item.IsOneSpellRecoveredComplete || item.IsTeleportToBase;
				if (isMagic == isSpellsMerchant && item.GoldCost > 0)
				{
					result.Add(item);
				}
			}
			// From hero level 3, each merchant also offers its max-points card, appended after the
			// consumables without a cost check.
			if (!isSpellsMerchant && heroLevel >= 3)
			{
				result.Add(new GameCardItem(XQConsts.ItemCardTypes.AddMaxLifePoints, 0));
			}
			if (isSpellsMerchant && heroLevel >= 3)
			{
				result.Add(new GameCardItem(XQConsts.ItemCardTypes.AddMaxMagicPoints, 0));
			}
			return result;
		}

		public static List<GameCardItem> GetSellableItems(List<GameCardItem> items)
		{
			List<GameCardItem> result = new List<GameCardItem>();
			if (items != null)
			{
				// Keeps items that have a gold value and are not marked unusable; a null list
				// gives an empty result.
				result.AddRange(items.Where(x => x.GoldCost > 0 && !x.IsUnusable));
			}
			return result;
		}

		public static XQConsts.ItemCardTypes GetRandomConsumable()
		{
			// Weighted pick: the weights sum to 81 and value walks down them. Example with value
			// 20: it is not below 12, leaving 8; 8 is not below 7, leaving 1; 1 is below 3, so the
			// result is AddLifePointsC.
			int total = ConsumablesWeights.Sum();
			int value = XQGameContext.Rnd.Next(total);
			for (int i = 0; i < Consumables.Length; i++)
			{
				if (value < ConsumablesWeights[i])
				{
					return Consumables[i];
				}
				value -= ConsumablesWeights[i];
			}
			// Reached only if value is not below the weight total.
			return Consumables[0];
		}

		public static XQConsts.ItemCardTypes GetPerkCardType(int perkType)
		{
			switch (perkType)
			{
				case 2: return XQConsts.ItemCardTypes.Perk2;
				case 3: return XQConsts.ItemCardTypes.Perk3;
				case 4: return XQConsts.ItemCardTypes.Perk4;
			}
			// Any value other than 2, 3 or 4, including 0 or negatives, gives Perk1.
			return XQConsts.ItemCardTypes.Perk1;
		}

		public static XQConsts.ItemCardTypes GetSpecialCardType(int specialCardId)
		{
			switch (specialCardId)
			{
				case PRIZE_CARD_ENVELOPE: return XQConsts.ItemCardTypes.SpecialEnvelope;
				case PRIZE_CARD_JOURNAL: return XQConsts.ItemCardTypes.SpecialJournal;
				case PRIZE_CARD_KEY: return XQConsts.ItemCardTypes.SpecialKey;
				case PRIZE_CARD_CRYSTAL_BASE + 1: return XQConsts.ItemCardTypes.Crystal1;
				case PRIZE_CARD_CRYSTAL_BASE + 2: return XQConsts.ItemCardTypes.Crystal2;
				case PRIZE_CARD_CRYSTAL_BASE + 3: return XQConsts.ItemCardTypes.Crystal3;
				case PRIZE_CARD_CRYSTAL_BASE + 4: return XQConsts.ItemCardTypes.Crystal4;
				case PRIZE_CARD_KEYS_BASE + 1: return XQConsts.ItemCardTypes.Key1;
				case PRIZE_CARD_KEYS_BASE + 2: return XQConsts.ItemCardTypes.Key2;
				case PRIZE_CARD_KEYS_BASE + 3: return XQConsts.ItemCardTypes.Key3;
				case PRIZE_CARD_KEYS_BASE + 4: return XQConsts.ItemCardTypes.Key4;
			}
			// Any other id, 0 included, gives EmptyChest.
			return XQConsts.ItemCardTypes.EmptyChest;
		}
		#endregion

		#region Spells
		public static List<GameCardSpell> GetAllSpellsCards()
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			foreach (XQConsts.SpellCardTypes spellType in Enum.GetValues(typeof(XQConsts.SpellCardTypes)))
			{
				GameCardSpell spell = new GameCardSpell(spellType);
				// Hero abilities and spells with no gold cost are left out, as with equipment.
				if (!spell.IsHeroAbility && spell.GoldCost > 0)
				{
					result.Add(spell);
				}
			}
			return result;
		}

		/// <summary>
		/// Spells the merchant sells: allowed for the hero type, up to the hero's level, not owned,
		/// and for level 2+ spells only when the previous level is owned.
		/// </summary>
		public static List<GameCardSpell> GetMerchantSpells(List<GameCardSpell> ownedSpells, XQConsts.HeroesTypes heroType, int heroLevel)
		{
			// A null owned list is treated as owning nothing.
			List<GameCardSpell> owned = ownedSpells ?? new List<GameCardSpell>();
			List<GameCardSpell> result = new List<GameCardSpell>();
			foreach (GameCardSpell spell in GetAllSpellsCards())
			{
				// Contains uses GameCardSpell.Equals to spot an owned spell.
				if (!spell.IsPurchasable || !spell.IsHeroAllowed(heroType) || spell.MinHeroLevel > heroLevel || owned.Contains(spell))
				{
					continue;
				}
				// A spell of level n is offered only if a spell of the same group at level n-1 is
				// owned. With level 1 of a group owned, level 2 is listed but level 3 is not,
				// because owned does not change during the loop.
				if (spell.SpellLevel > 1)
				{
					string group = spell.GetSpellTypeGroup();
					if (!owned.Any(x => x.GetSpellTypeGroup() == group && x.SpellLevel == spell.SpellLevel - 1))
					{
						continue;
					}
				}
				result.Add(spell);
			}
			return result;
		}

		public static List<GameCardSpell> GetSellableSpells(List<GameCardSpell> ownedSpells)
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			if (ownedSpells != null)
			{
				// Hero abilities can never be sold.
				result.AddRange(ownedSpells.Where(x => x.IsSellable && !x.IsHeroAbility));
			}
			return result;
		}

		public static List<GameCardSpell> GetInventorySpells(LevelCharacter character)
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			if (character.Spells != null)
			{
				// A copy of the list, unlike GetInventoryItems, so adding or removing here leaves
				// the character's spells unchanged.
				result.AddRange(character.Spells);
			}
			return result;
		}
		#endregion

		public static string GetEquipmentSpecialDescription(GameCardEquipmentSpecial specialEffect)
		{
			// Never throws: any exception while building the text is logged, and a single space is
			// returned.
			try
			{
				StringBuilder desc = new StringBuilder();
				// Each active effect adds its localized line, ending in a newline, in this fixed
				// order. Numeric effects appear only when positive.
				if (specialEffect.IncreaseResult > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseResult, specialEffect.IncreaseResult)).Append("\n");
				if (specialEffect.IncreaseLifeEqualToDamagePct > 0f)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseLifeEqualToDamagePct, specialEffect.IncreaseLifeEqualToDamagePct)).Append("\n");
				if (specialEffect.IncreaseMagicEqualToDamagePct > 0f)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseMagicEqualToDamagePct, specialEffect.IncreaseMagicEqualToDamagePct)).Append("\n");
				if (specialEffect.IncreaseLifeAmount > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseLifeAmount, specialEffect.IncreaseLifeAmount)).Append("\n");
				if (specialEffect.IncreaseMagicAmount > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseMagicAmount, specialEffect.IncreaseMagicAmount)).Append("\n");
				if (specialEffect.IsIgnoreTargetBaseDefense)
					desc.Append(XCardsRes.equipSpecialIsIgnoreTargetBaseDefense).Append("\n");
				if (specialEffect.IsDoubleResult)
					desc.Append(XCardsRes.equipSpecialIsDoubleResult).Append("\n");
				if (specialEffect.IsTargetSkipTurn)
					desc.Append(XCardsRes.equipSpecialIsTargetSkipTurn).Append("\n");
				if (specialEffect.IncreaseActions > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialIncreaseActions, specialEffect.IncreaseActions)).Append("\n");
				if (specialEffect.IsCancelResult)
					desc.Append(XCardsRes.equipSpecialIsCancelResult).Append("\n");
				if (specialEffect.DecreaseLifeAmount > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialDecreaseLifeAmount, specialEffect.DecreaseLifeAmount)).Append("\n");
				if (specialEffect.DecreaseMagicAmount > 0)
					desc.Append(FormatString(XCardsRes.equipSpecialDecreaseMagicAmount, specialEffect.DecreaseMagicAmount)).Append("\n");
				// With nothing to show, the result is a single space rather than an empty string,
				// the same value the error path returns.
				if (desc.Length == 0)
					desc.Append(" ");
				return desc.ToString();
			}
			catch (Exception ex)
			{
				Cocos2D.CCLog.Log("Error getting equip description: " + ex);
			}
			return " ";
		}

		public static string GetDiceDescription(List<XQConsts.DiceColors> dices)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.DiceColors dice in dices)
			{
				// Black and Blue share the first die name, just as they share a power of 1 in
				// DiceHelper. Colors not listed add nothing. For example, [Green, Red] gives "1 <B
				// name>,1 <C name>" once the trailing comma is removed.
				if (dice == XQConsts.DiceColors.Black || dice == XQConsts.DiceColors.Blue)
					desc.Append("1 " + XCardsRes.dieTypeA + ",");
				else if (dice == XQConsts.DiceColors.Green)
					desc.Append("1 " + XCardsRes.dieTypeB + ",");
				else if (dice == XQConsts.DiceColors.Red)
					desc.Append("1 " + XCardsRes.dieTypeC + ",");
				else if (dice == XQConsts.DiceColors.Violet)
					desc.Append("1 " + XCardsRes.dieTypeD + ",");
			}
			if (desc.Length > 0)
			{
				// Drops the trailing comma; an empty list gives an empty string.
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

		public static string GetEnemiesDescription(List<XQConsts.EnemiesTypes> enemies)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.EnemiesTypes enemy in enemies)
			{
				// Names are joined by commas with no spaces; two enemies of one type give the name
				// twice.
				desc.Append(EnemyStatsHelper.GetEnemyName(enemy) + ",");
			}
			if (desc.Length > 0)
			{
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

		public static string FormatString(string value, params object[] parameters)
		{
			try
			{
				// A malformed template or too few parameters makes string.Format throw; the raw
				// template is then returned instead of failing the caller.
				return string.Format(value, parameters);
			}
			catch
			{
			}
			return value;
		}
	}
}
