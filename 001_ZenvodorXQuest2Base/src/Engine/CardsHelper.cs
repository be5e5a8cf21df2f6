/*
 * Static helpers for the equipment and spell cards: they build the card catalogues, filter them
 * against the current save slot for the shop's buy and sell lists and the hero equip screens, and
 * turn card data into localized display text. The only state they share is the global
 * XQContext.Slot, read fresh on every call, so results follow whatever the slot holds at that
 * moment. The purchasable lists start from freshly built catalogue cards and drop entries through
 * the IsXxxPurchasable predicates. The sellable and equippable lists start from cards the slot
 * already owns. The text helpers join resource strings with commas or newlines and fall back to a
 * single space or the raw template instead of failing.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zenvodor.XQuest2Base.Engine
{
	/// <summary>
	/// Has no fields and only static members, so nothing here is cached between calls.
	/// </summary>
	public class CardsHelper
	{
		/// <summary>
		/// Maps a category to a fixed display order: Weapon 0, Armor 1, Shield 2, Gloves 3, Helmet
		/// 4, Boots 5, Accessories 6, Belt 7.
		/// </summary>
		public static int GetEquipmentCategorySortIndex(XQConsts.EquipCategories equipCategory)
		{
			int equipmentCategorySortIndex;
			XQConsts.EquipCategories equipCategory2 = equipCategory;
			switch (equipCategory2)
			{
				case XQConsts.EquipCategories.Weapon:
				{
					equipmentCategorySortIndex = 0;
					break;
				}
				case XQConsts.EquipCategories.Armor:
				{
					equipmentCategorySortIndex = 1;
					break;
				}
				case XQConsts.EquipCategories.Shield:
				{
					equipmentCategorySortIndex = 2;
					break;
				}
				case XQConsts.EquipCategories.Gloves:
				{
					equipmentCategorySortIndex = 3;
					break;
				}
				case XQConsts.EquipCategories.Helmet:
				{
					equipmentCategorySortIndex = 4;
					break;
				}
				case XQConsts.EquipCategories.Boots:
				{
					equipmentCategorySortIndex = 5;
					break;
				}
				case XQConsts.EquipCategories.Accessories:
				{
					equipmentCategorySortIndex = 6;
					break;
				}
				case XQConsts.EquipCategories.Belt:
				{
					equipmentCategorySortIndex = 7;
					break;
				}
				default:
				{
					// Any category not listed above gets 99, so it sorts after all eight known
					// categories instead of being mixed in with them.
					equipmentCategorySortIndex = 99;
					break;
				}
			}
			return equipmentCategorySortIndex;
		}

		/// <summary>
		/// Returns the localized resource name for each of the eight known categories.
		/// </summary>
		public static string GetEquipmentCategoryName(XQConsts.EquipCategories equipCategory)
		{
			string equipmentCategoryName;
			XQConsts.EquipCategories equipCategory2 = equipCategory;
			switch (equipCategory2)
			{
				case XQConsts.EquipCategories.Armor:
				{
					equipmentCategoryName = XCardsRes.equipCategoryArmor;
					break;
				}
				case XQConsts.EquipCategories.Gloves:
				{
					equipmentCategoryName = XCardsRes.equipCategoryGloves;
					break;
				}
				case XQConsts.EquipCategories.Helmet:
				{
					equipmentCategoryName = XCardsRes.equipCategoryHelmet;
					break;
				}
				case XQConsts.EquipCategories.Shield:
				{
					equipmentCategoryName = XCardsRes.equipCategoryShield;
					break;
				}
				case XQConsts.EquipCategories.Weapon:
				{
					equipmentCategoryName = XCardsRes.equipCategoryWeapon;
					break;
				}
				case XQConsts.EquipCategories.Boots:
				{
					equipmentCategoryName = XCardsRes.equipCategoryBoots;
					break;
				}
				case XQConsts.EquipCategories.Accessories:
				{
					equipmentCategoryName = XCardsRes.equipCategoryAccessories;
					break;
				}
				case XQConsts.EquipCategories.Belt:
				{
					equipmentCategoryName = XCardsRes.equipCategoryBelt;
					break;
				}
				default:
				{
					// This fallback is a plain literal rather than a resource, so it is not
					// localized.
					equipmentCategoryName = "unknown";
					break;
				}
			}
			return equipmentCategoryName;
		}

		/// <summary>
		/// A card is buyable only if its own IsPurchasable flag is set; a unique card is also
		/// refused when the slot already owns any equipment of the same EquipmentType.
		/// </summary>
		public static bool IsEquipmentPurchasable(GameCardEquipment item)
		{
			bool flag = item.IsPurchasable;
			if (flag) {
				bool isUnique = item.IsUnique;
				bool equalsOther;
				if (isUnique)
				{
					// The enumerator is disposed in the finally block, so returning early from
					// inside the loop still releases it.
					List<GameCardEquipment>.Enumerator enumerator = XQContext.Slot.Equipments.GetEnumerator();
					try
					{
						while (enumerator.MoveNext()) {
							GameCardEquipment slotEquip = enumerator.Current;
							// The match uses EquipmentType, not AssignedCardId, so any owned copy
							// of that type blocks the purchase, whichever hero holds it.
							if (slotEquip.EquipmentType == item.EquipmentType) {
								equalsOther = false;
								return equalsOther;
							}
						}
						flag = true;
						return flag;
					}
					finally
					{
						enumerator.Dispose();
					}
				}
				// Non-unique purchasable cards are always offered, however many copies the slot
				// already holds.
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool result = flag;
			return result;
		}

		/// <summary>
		/// Selling is decided by the card's own IsSellable flag alone; ownership and whether a hero
		/// has it equipped are not checked here.
		/// </summary>
		public static bool IsEquipmentSellable(GameCardEquipment item)
		{
			return item.IsSellable;
		}

		/// <summary>
		/// A null or empty slot list gives an empty list, never null.
		/// </summary>
		public static List<GameCardEquipment> GetSellableEquipments()
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			if (XQContext.Slot.Equipments != null && XQContext.Slot.Equipments.Count > 0) {
				// The cards are copied into a new list, so removing unsellable entries never
				// changes the slot's own Equipments list.
				result.AddRange(XQContext.Slot.Equipments);
				// The loop walks backwards so that RemoveAt only shifts entries that have already
				// been checked.
				for (int i = result.Count - 1; i >= 0; i--) {
					if (!CardsHelper.IsEquipmentSellable(result[i])) {
						result.RemoveAt(i);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the whole catalogue for one category and keeps only the cards
		/// IsEquipmentPurchasable accepts. Because the catalogue cards are new instances, ownership
		/// is judged by EquipmentType and never by identity.
		/// </summary>
		public static List<GameCardEquipment> GetPurchasableEquipments(XQConsts.EquipCategories equipCategory)
		{
			List<GameCardEquipment> result = CardsHelper.GetAllEquipmentCards(equipCategory);
			for (int i = result.Count - 1; i >= 0; i--) {
				if (!CardsHelper.IsEquipmentPurchasable(result[i])) {
					result.RemoveAt(i);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the slot's owned cards of one category that the target hero's type may use and
		/// that no hero currently holds. With checkQuestHeroes set, a hero that also appears in the
		/// current quest status is checked against its quest copy's equipment instead of its slot
		/// copy.
		/// </summary>
		public static List<GameCardEquipment> GetEquippableEquipments(Hero targetHero, XQConsts.EquipCategories equipCategory, bool checkQuestHeroes)
		{
			List<GameCardEquipment> result = XQContext.Slot.Equipments;
			if (result == null) {
				result = new List<GameCardEquipment>();
			}
			// ToList creates a new list, so the RemoveAt calls below never touch
			// XQContext.Slot.Equipments.
			result = (from x in result
			where x.EquipmentCategory == equipCategory && x.IsHeroAllowed(targetHero.HeroType)
			select x).ToList<GameCardEquipment>();
			// Each index is checked against every slot hero in turn; the breaks below make sure a
			// card is removed at most once.
			for (int i = result.Count - 1; i >= 0; i--) {
				using (List<Hero>.Enumerator enumerator = XQContext.Slot.Heroes.GetEnumerator())
				{
					while (enumerator.MoveNext()) {
						Hero hero = enumerator.Current;
						List<GameCardEquipment> exstingEquipments = hero.Equipments;
						
						// The quest copy is looked up by CharId. If it exists, it replaces the
						// slot hero's list even when that list is null, so a hero missing from the
						// quest keeps its slot equipment.
						if (checkQuestHeroes && XQContext.Slot.CurrentQuestStatus != null && XQContext.Slot.CurrentQuestStatus.Heroes != null) {
							IEnumerable<Hero> questHeroes = XQContext.Slot.CurrentQuestStatus.Heroes;
							Hero questHero = questHeroes.Where((Hero x) => x.CharId == hero.CharId).FirstOrDefault<Hero>();
							if (questHero != null) {
								exstingEquipments = questHero.Equipments;
							}
						}
						
						if (exstingEquipments != null) {
							bool found = false;
							foreach (GameCardEquipment existingEquip in exstingEquipments) {
								// Cards are matched by AssignedCardId, so two owned copies of the
								// same type stay separate and only the one actually held is
								// removed.
								if (result[i].AssignedCardId == existingEquip.AssignedCardId) {
									found = true;
									result.RemoveAt(i);
									break;
								}
							}
							// After a removal result[i] is gone, so the hero loop must stop before
							// it compares another hero against a shifted or out-of-range index.
							if (found) {
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a new card for every type in one category: 34 weapons, 14 armors, 9 gloves, 6
		/// shields, 9 helmets, 9 boots, 7 belts or 10 accessories. Any other category gives an
		/// empty list. The categories are exclusive, so at most one block runs.
		/// </summary>
		public static List<GameCardEquipment> GetAllEquipmentCards(XQConsts.EquipCategories equipCategory)
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			if (equipCategory == XQConsts.EquipCategories.Weapon) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Axe1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Axe2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Axe3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Axe4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Blade1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Blade2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Blade3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Bow1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Bow2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Bow3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Hammer1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Hammer2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Hammer3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Hammer4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Hammer5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Spear1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Spear2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Spear3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Sword7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Wand9));
			}
			if (equipCategory == XQConsts.EquipCategories.Armor) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor9));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor10));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor11));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor12));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor13));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Armor14));
			}
			if (equipCategory == XQConsts.EquipCategories.Gloves) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Gloves9));
			}
			if (equipCategory == XQConsts.EquipCategories.Shield) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield6));
			}
			if (equipCategory == XQConsts.EquipCategories.Helmet) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Helmet9));
			}
			if (equipCategory == XQConsts.EquipCategories.Boots) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Boots9));
			}
			if (equipCategory == XQConsts.EquipCategories.Belt) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt7));
			}
			if (equipCategory == XQConsts.EquipCategories.Accessories) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories7));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories8));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories9));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Accessories10));
			}
			return result;
		}

		/// <summary>
		/// Turns a special card ID into an item type. 701, 702 and 703 map to fixed items; 700
		/// draws a rune the playing dungeon does not yet hold; every other ID, and any failure,
		/// gives EmptyChest.
		/// </summary>
		public static XQConsts.ItemCardTypes GetSpecialCardType(int specialCardId)
		{
			if (specialCardId == 700) {
				try {
					List<int> runesIndexes = new List<int>();
					// Collects every rune index from 1 to 15 for which GetRuneByIndex returns
					// null, that is, every rune not yet held.
					for (int i = 1; i <= 15; i++) {
						GameCardItem item = XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.GetRuneByIndex(i);
						if (item == null) {
							runesIndexes.Add(i);
						}
					}
					if (runesIndexes.Count > 0) {
						// The list holds only missing indexes, so an owned rune is never drawn.
						// For example, if only runes 4 and 9 are missing, the list is [4, 9] and
						// Rnd.Next(0, 2) chooses between them.
						int runeIndex = runesIndexes[XQGameContext.Rnd.Next(0, runesIndexes.Count)];
						// The enum name is built as text, e.g. index 9 gives "Rune9", and parsed
						// ignoring case; if no such member exists, Parse throws and the catch
						// below handles it.
						return (XQConsts.ItemCardTypes)Enum.Parse(typeof(XQConsts.ItemCardTypes), "Rune" + runeIndex, true);
					}
				}
				catch (Exception ex) {
					// A null quest status, dungeon status or runes object, or a failed parse, is
					// only logged; control then falls through to EmptyChest.
					Cocos2D.CCLog.Log("Error getting rune item: " + ex);
				}
			}
			else
			{
				if (specialCardId == 701) {
					return XQConsts.ItemCardTypes.SpecialEnvelope;
				}
				if (specialCardId == 702) {
					return XQConsts.ItemCardTypes.SpecialJournal;
				}
				if (specialCardId == 703) {
					return XQConsts.ItemCardTypes.SpecialKey;
				}
			}
			// Also reached for ID 700 when all 15 runes are already held.
			return XQConsts.ItemCardTypes.EmptyChest;
		}

		/// <summary>
		/// Hero abilities are never buyable. Any other purchasable spell is refused once the slot
		/// owns a spell of the same SpellType, so each spell type can be bought at most once.
		/// </summary>
		public static bool IsSpellPurchasable(GameCardSpell spell)
		{
			bool flag = spell.IsPurchasable && !spell.IsHeroAbility;
			bool equalsOther;
			if (flag) {
				List<GameCardSpell>.Enumerator enumerator = XQContext.Slot.Spells.GetEnumerator();
				try
				{
					while (enumerator.MoveNext()) {
						GameCardSpell slotSpell = enumerator.Current;
						if (slotSpell.SpellType == spell.SpellType) {
							equalsOther = false;
							return equalsOther;
						}
					}
					flag = true;
					return flag;
				}
				finally
				{
					enumerator.Dispose();
				}
			}
			flag = false;
			equalsOther = flag;
			return equalsOther;
		}

		/// <summary>
		/// Hero abilities can never be sold, whatever their IsSellable flag says.
		/// </summary>
		public static bool IsSpellSellable(GameCardSpell spell)
		{
			return spell.IsSellable && !spell.IsHeroAbility;
		}

		/// <summary>
		/// Same copy-then-filter pattern as GetSellableEquipments, so the slot's Spells list is
		/// left untouched and the result is never null.
		/// </summary>
		public static List<GameCardSpell> GetSellableSpells()
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			if (XQContext.Slot.Spells != null && XQContext.Slot.Spells.Count > 0) {
				result.AddRange(XQContext.Slot.Spells);
				for (int i = result.Count - 1; i >= 0; i--) {
					if (!CardsHelper.IsSpellSellable(result[i])) {
						result.RemoveAt(i);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// First drops catalogue spells the player cannot buy, then drops higher levels whose
		/// previous level is not owned, so the shop offers each spell line one level at a time.
		/// </summary>
		public static List<GameCardSpell> GetPurchasableSpells()
		{
			List<GameCardSpell> result = CardsHelper.GetAllSpellsCards();
			int i;
			for (i = result.Count - 1; i >= 0; i--) {
				if (!CardsHelper.IsSpellPurchasable(result[i])) {
					result.RemoveAt(i);
				}
			}
			List<GameCardSpell> cardSpell = XQContext.Slot.Spells;
			// Level 1 spells skip this check; every higher level needs an owned spell of the same
			// type group exactly one level below.
			for (int i2 = result.Count - 1; i2 >= 0; i2--) {
				if (result[i2].SpellLevel > 1) {
					bool found = false;
					string spellTypeGroup = result[i2].GetSpellTypeGroup();
					if (cardSpell != null && cardSpell.Count > 0) {
						foreach (GameCardSpell spell in cardSpell) {
							// For example, a level 3 card is kept only if the slot holds a card of
							// its type group at level 2. Because the first pass already removed
							// owned types, owning levels 1 and 2 leaves only level 3 of that group
							// on offer.
							if (spell.GetSpellTypeGroup() == spellTypeGroup && spell.SpellLevel == result[i2].SpellLevel - 1) {
								found = true;
								break;
							}
						}
					}
					if (!found) {
						result.RemoveAt(i2);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the slot's spells the target hero's type may use, minus hero abilities and minus
		/// spells any hero already holds. checkQuestHeroes swaps in quest copies exactly as in
		/// GetEquippableEquipments.
		/// </summary>
		public static List<GameCardSpell> GetEquippableSpells(Hero targetHero, bool checkQuestHeroes)
		{
			List<GameCardSpell> result = XQContext.Slot.Spells;
			if (result == null) {
				result = new List<GameCardSpell>();
			}
			result = (from x in result
			where x.IsHeroAllowed(targetHero.HeroType)
			select x).ToList<GameCardSpell>();
			for (int i = result.Count - 1; i >= 0; i--) {
				// Hero abilities are removed before the hero scan, so they are never offered for
				// equipping.
				if (result[i].IsHeroAbility) {
					result.RemoveAt(i);
				}
				else
				{
					using (List<Hero>.Enumerator enumerator = XQContext.Slot.Heroes.GetEnumerator())
					{
						while (enumerator.MoveNext()) {
							Hero hero = enumerator.Current;
							List<GameCardSpell> existingSpells = hero.Spells;
							if (checkQuestHeroes && XQContext.Slot.CurrentQuestStatus != null && XQContext.Slot.CurrentQuestStatus.Heroes != null) {
								IEnumerable<Hero> questHeroes = XQContext.Slot.CurrentQuestStatus.Heroes;
								Hero questHero = questHeroes.Where((Hero x) => x.CharId == hero.CharId).FirstOrDefault<Hero>();
								if (questHero != null) {
									existingSpells = questHero.Spells;
								}
							}
							// Unlike the equipment version, this uses the list's Contains, so a
							// match depends on GameCardSpell's equality rather than on an explicit
							// AssignedCardId comparison.
							if (existingSpells.Contains(result[i])) {
								result.RemoveAt(i);
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds new instances of all 32 spell cards on every call; GetPurchasableSpells filters
		/// this list and relies on it for the level chains checked there.
		/// </summary>
		public static List<GameCardSpell> GetAllSpellsCards()
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.WallOfFire1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.WallOfFire2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.WallOfFire3));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.InnerFire1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.InnerFire2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.StoneSkin1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.StoneSkin2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.RevealTraps1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.RevealTraps2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.WingsOfFate1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.WingsOfFate2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing11));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing12));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing13));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing21));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing22));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing23));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing31));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing32));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.Healing33));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.DamageReflection1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.GoldMiner1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.GoldMiner2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.GoldMiner3));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.InspiredBlessing1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.InspiredBlessing2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.InspiredBlessing3));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.SpeedOfGod1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.PoisonOfWeakness1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.CurseOfVulnerability1));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.CurseOfVulnerability2));
			result.Add(new GameCardSpell(XQConsts.SpellCardTypes.DispiritedCurse1));
			return result;
		}

		/// <summary>
		/// Adds one line for each active effect: numeric effects when greater than zero, flag
		/// effects when true. Every line, including the last, ends with "\n".
		/// </summary>
		public static string GetEquipmentSpecialDescription(GameCardEquipmentSpecial specialEffect)
		{
			try {
				StringBuilder desc = new StringBuilder();
				if (specialEffect.IncreaseResult > 0) {
					// FormatString puts the value into the resource template and returns the
					// template unchanged if formatting fails, so one bad template does not lose
					// the other lines.
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseResult, new object[]
					{
						specialEffect.IncreaseResult
					})).Append("\n");
				}
				if (specialEffect.IncreaseLifeEqualToDamagePct > 0f) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseLifeEqualToDamagePct, new object[]
					{
						specialEffect.IncreaseLifeEqualToDamagePct
					})).Append("\n");
				}
				if (specialEffect.IncreaseMagicEqualToDamagePct > 0f) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseMagicEqualToDamagePct, new object[]
					{
						specialEffect.IncreaseMagicEqualToDamagePct
					})).Append("\n");
				}
				if (specialEffect.IncreaseLifeAmount > 0) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseLifeAmount, new object[]
					{
						specialEffect.IncreaseLifeAmount
					})).Append("\n");
				}
				if (specialEffect.IncreaseMagicAmount > 0) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseMagicAmount, new object[]
					{
						specialEffect.IncreaseMagicAmount
					})).Append("\n");
				}
				if (specialEffect.IsIgnoreTargetBaseDefense) {
					desc.Append(XCardsRes.equipSpecialIsIgnoreTargetBaseDefense).Append("\n");
				}
				if (specialEffect.IsDoubleResult) {
					desc.Append(XCardsRes.equipSpecialIsDoubleResult).Append("\n");
				}
				if (specialEffect.IsTargetSkipTurn) {
					desc.Append(XCardsRes.equipSpecialIsTargetSkipTurn).Append("\n");
				}
				if (specialEffect.IncreaseActions > 0) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseActions, new object[]
					{
						specialEffect.IncreaseActions
					})).Append("\n");
				}
				if (specialEffect.IsCancelResult) {
					desc.Append(XCardsRes.equipSpecialIsCancelResult).Append("\n");
				}
				if (specialEffect.DecreaseLifeAmount > 0) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialDecreaseLifeAmount, new object[]
					{
						specialEffect.DecreaseLifeAmount
					})).Append("\n");
				}
				if (specialEffect.DecreaseMagicAmount > 0) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialDecreaseMagicAmount, new object[]
					{
						specialEffect.DecreaseMagicAmount
					})).Append("\n");
				}
				// With no active effects the result becomes a single space rather than an empty
				// string.
				if (string.IsNullOrEmpty(desc.ToString())) {
					desc.Append(" ");
				}
				return desc.ToString();
			}
			catch (Exception ex) {
				// Any exception is logged and the method returns the same single space used for
				// the no-effect case.
				Cocos2D.CCLog.Log("Error getting equip description: " + ex);
			}
			return " ";
		}

		/// <summary>
		/// Each recognised die adds "1 " plus its resource name and a comma, e.g. Yellow, Red gives
		/// "1 " + dieTypeA + ",1 " + dieTypeC. Colours other than these four add nothing.
		/// </summary>
		public static string GetDiceDescription(List<XQConsts.DiceColors> dices)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.DiceColors dice in dices) {
				if (dice == XQConsts.DiceColors.Yellow) {
					desc.Append("1 " + XCardsRes.dieTypeA + ",");
				}
				else
				{
					if (dice == XQConsts.DiceColors.Green) {
						desc.Append("1 " + XCardsRes.dieTypeB + ",");
					}
					else
					{
						if (dice == XQConsts.DiceColors.Red) {
							desc.Append("1 " + XCardsRes.dieTypeC + ",");
						}
						else
						{
							if (dice == XQConsts.DiceColors.Violet) {
								desc.Append("1 " + XCardsRes.dieTypeD + ",");
							}
						}
					}
				}
			}
			// Drops the trailing comma; an empty list, or one with only unrecognised colours,
			// returns an empty string.
			if (desc.Length > 0) {
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

		/// <summary>
		/// Joins enemy names from EnemyStatsHelper with commas, without spaces; an empty list gives
		/// an empty string.
		/// </summary>
		public static string GetEnemiesDescription(List<XQConsts.EnemiesTypes> enemies)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.EnemiesTypes enemy in enemies) {
				desc.Append(EnemyStatsHelper.GetEnemyName(enemy) + ",");
			}
			if (desc.Length > 0) {
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

		/// <summary>
		/// Wraps string.Format and returns the template unchanged whenever formatting throws, e.g.
		/// when the template has {1} but only one parameter is given.
		/// </summary>
		public static string FormatString(string value, params object[] parameters)
		{
			string result;
			try {
				result = string.Format(value, parameters);
				return result;
			}
			catch {
			}
			result = value;
			return result;
		}

		/// <summary>
		/// A null or empty AllowedCharTypes list means every hero may use the card, shown as the
		/// itemAllowAll resource; otherwise the hero race names are joined with commas.
		/// </summary>
		public static string GetAllowedHeroesString(GameCardEquipment equipment)
		{
			StringBuilder allowedHeroes = new StringBuilder();
			if (equipment.AllowedCharTypes != null && equipment.AllowedCharTypes.Count > 0) {
				foreach (XQConsts.HeroesTypes heroType in equipment.AllowedCharTypes) {
					allowedHeroes.Append(HeroStatsHelper.GetHeroRaceName(heroType) + ",");
				}
				if (allowedHeroes.Length > 0) {
					allowedHeroes.Remove(allowedHeroes.Length - 1, 1);
				}
			}
			else
			{
				allowedHeroes.Append(XRes.itemAllowAll);
			}
			// If the race names themselves come out empty, a single space is returned instead of
			// an empty string.
			if (string.IsNullOrEmpty(allowedHeroes.ToString())) {
				allowedHeroes.Append(" ");
			}
			return allowedHeroes.ToString();
		}

		/// <summary>
		/// Same rules as the equipment overload, applied to the spell's AllowedCharTypes.
		/// </summary>
		public static string GetAllowedHeroesString(GameCardSpell spell)
		{
			StringBuilder allowedHeroes = new StringBuilder();
			if (spell.AllowedCharTypes != null && spell.AllowedCharTypes.Count > 0) {
				foreach (XQConsts.HeroesTypes heroType in spell.AllowedCharTypes) {
					allowedHeroes.Append(HeroStatsHelper.GetHeroRaceName(heroType) + ",");
				}
				if (allowedHeroes.Length > 0) {
					allowedHeroes.Remove(allowedHeroes.Length - 1, 1);
				}
			}
			else
			{
				allowedHeroes.Append(XRes.itemAllowAll);
			}
			if (string.IsNullOrEmpty(allowedHeroes.ToString())) {
				allowedHeroes.Append(" ");
			}
			return allowedHeroes.ToString();
		}

		/// <summary>
		/// Finds the first slot hero, in list order, holding a card with the same AssignedCardId
		/// and returns that hero's race name; only one name is ever returned.
		/// </summary>
		public static string GetEquippedHeroesString(GameCardEquipment equipment)
		{
			if (XQContext.Slot != null && XQContext.Slot.Heroes != null) {
				foreach (Hero hero in XQContext.Slot.Heroes) {
					if (hero.Equipments != null) {
						foreach (GameCardEquipment heroEquip in hero.Equipments) {
							if (equipment.AssignedCardId == heroEquip.AssignedCardId) {
								string result = HeroStatsHelper.GetHeroRaceName(hero.HeroType);
								return result;
							}
						}
					}
				}
			}
			// Null means no hero holds the card, or the slot or its hero list is null.
			return null;
		}

		/// <summary>
		/// Same search as the equipment overload, matching against each hero's Spells by
		/// AssignedCardId and returning null when no hero holds it.
		/// </summary>
		public static string GetEquippedHeroesString(GameCardSpell spell)
		{
			if (XQContext.Slot != null && XQContext.Slot.Heroes != null) {
				foreach (Hero hero in XQContext.Slot.Heroes) {
					if (hero.Spells != null) {
						foreach (GameCardSpell heroSpell in hero.Spells) {
							if (spell.AssignedCardId == heroSpell.AssignedCardId) {
								string result = HeroStatsHelper.GetHeroRaceName(hero.HeroType);
								return result;
							}
						}
					}
				}
			}
			return null;
		}
	}
}
