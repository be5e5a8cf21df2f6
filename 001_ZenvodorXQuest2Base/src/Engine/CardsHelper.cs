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
	public class CardsHelper
	{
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
					equipmentCategorySortIndex = 99;
					break;
				}
			}
			return equipmentCategorySortIndex;
		}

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
					equipmentCategoryName = "unknown";
					break;
				}
			}
			return equipmentCategoryName;
		}

		public static bool IsEquipmentPurchasable(GameCardEquipment item)
		{
			bool flag = item.IsPurchasable;
			if (flag) {
				bool isUnique = item.IsUnique;
				bool equalsOther;
				if (isUnique)
				{
					List<GameCardEquipment>.Enumerator enumerator = XQContext.Slot.Equipments.GetEnumerator();
					try
					{
						while (enumerator.MoveNext()) {
							GameCardEquipment slotEquip = enumerator.Current;
							bool flag2 = slotEquip.EquipmentType == item.EquipmentType;
							if (flag2) {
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
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool result = flag;
			return result;
		}

		public static bool IsEquipmentSellable(GameCardEquipment item)
		{
			return item.IsSellable;
		}

		public static List<GameCardEquipment> GetSellableEquipments()
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			bool flag = XQContext.Slot.Equipments != null && XQContext.Slot.Equipments.Count > 0;
			if (flag) {
				result.AddRange(XQContext.Slot.Equipments);
				for (int i = result.Count - 1; i >= 0; i--) {
					bool flag2 = !CardsHelper.IsEquipmentSellable(result[i]);
					if (flag2) {
						result.RemoveAt(i);
					}
				}
			}
			return result;
		}

		public static List<GameCardEquipment> GetPurchasableEquipments(XQConsts.EquipCategories equipCategory)
		{
			List<GameCardEquipment> result = CardsHelper.GetAllEquipmentCards(equipCategory);
			for (int i = result.Count - 1; i >= 0; i--) {
				bool flag = !CardsHelper.IsEquipmentPurchasable(result[i]);
				if (flag) {
					result.RemoveAt(i);
				}
			}
			return result;
		}

		public static List<GameCardEquipment> GetEquippableEquipments(Hero targetHero, XQConsts.EquipCategories equipCategory, bool checkQuestHeroes)
		{
			List<GameCardEquipment> result = XQContext.Slot.Equipments;
			bool flag = result == null;
			if (flag) {
				result = new List<GameCardEquipment>();
			}
			result = (from x in result
			where x.EquipmentCategory == equipCategory && x.IsHeroAllowed(targetHero.HeroType)
			select x).ToList<GameCardEquipment>();
			for (int i = result.Count - 1; i >= 0; i--) {
				using (List<Hero>.Enumerator enumerator = XQContext.Slot.Heroes.GetEnumerator())
				{
					while (enumerator.MoveNext()) {
						Hero hero = enumerator.Current;
						List<GameCardEquipment> exstingEquipments = hero.Equipments;
						
						bool flag2 = checkQuestHeroes && XQContext.Slot.CurrentQuestStatus != null && XQContext.Slot.CurrentQuestStatus.Heroes != null;
						if (flag2) {
							IEnumerable<Hero> questHeroes = XQContext.Slot.CurrentQuestStatus.Heroes;
							Hero questHero = questHeroes.Where((Hero x) => x.CharId == hero.CharId).FirstOrDefault<Hero>();
							bool flag3 = questHero != null;
							if (flag3) {
								exstingEquipments = questHero.Equipments;
							}
						}
						
						bool flag4 = exstingEquipments != null;
						if (flag4) {
							bool found = false;
							foreach (GameCardEquipment existingEquip in exstingEquipments) {
								bool flag5 = result[i].AssignedCardId == existingEquip.AssignedCardId;
								if (flag5) {
									found = true;
									result.RemoveAt(i);
									break;
								}
							}
							bool flag6 = found;
							if (flag6) {
								break;
							}
						}
					}
				}
			}
			return result;
		}

		public static List<GameCardEquipment> GetAllEquipmentCards(XQConsts.EquipCategories equipCategory)
		{
			List<GameCardEquipment> result = new List<GameCardEquipment>();
			bool flag = equipCategory == XQConsts.EquipCategories.Weapon;
			if (flag) {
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
			bool flag2 = equipCategory == XQConsts.EquipCategories.Armor;
			if (flag2) {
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
			bool flag3 = equipCategory == XQConsts.EquipCategories.Gloves;
			if (flag3) {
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
			bool flag4 = equipCategory == XQConsts.EquipCategories.Shield;
			if (flag4) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Shield6));
			}
			bool flag5 = equipCategory == XQConsts.EquipCategories.Helmet;
			if (flag5) {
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
			bool flag6 = equipCategory == XQConsts.EquipCategories.Boots;
			if (flag6) {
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
			bool flag7 = equipCategory == XQConsts.EquipCategories.Belt;
			if (flag7) {
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt1));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt2));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt3));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt4));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt5));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt6));
				result.Add(new GameCardEquipment(XQConsts.EquipCardTypes.Belt7));
			}
			bool flag8 = equipCategory == XQConsts.EquipCategories.Accessories;
			if (flag8) {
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

		public static XQConsts.ItemCardTypes GetSpecialCardType(int specialCardId)
		{
			bool flag = specialCardId == 700;
			if (flag) {
				try {
					List<int> runesIndexes = new List<int>();
					for (int i = 1; i <= 15; i++) {
						GameCardItem item = XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.GetRuneByIndex(i);
						bool flag2 = item == null;
						if (flag2) {
							runesIndexes.Add(i);
						}
					}
					bool flag3 = runesIndexes.Count > 0;
					if (flag3) {
						int runeIndex = runesIndexes[XQGameContext.Rnd.Next(0, runesIndexes.Count)];
						return (XQConsts.ItemCardTypes)Enum.Parse(typeof(XQConsts.ItemCardTypes), "Rune" + runeIndex, true);
					}
				}
				catch (Exception ex) {
					Cocos2D.CCLog.Log("Error getting rune item: " + ex);
				}
			}
			else
			{
				bool flag4 = specialCardId == 701;
				if (flag4) {
					return XQConsts.ItemCardTypes.SpecialEnvelope;
				}
				bool flag5 = specialCardId == 702;
				if (flag5) {
					return XQConsts.ItemCardTypes.SpecialJournal;
				}
				bool flag6 = specialCardId == 703;
				if (flag6) {
					return XQConsts.ItemCardTypes.SpecialKey;
				}
			}
			return XQConsts.ItemCardTypes.EmptyChest;
		}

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
						bool flag2 = slotSpell.SpellType == spell.SpellType;
						if (flag2) {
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

		public static bool IsSpellSellable(GameCardSpell spell)
		{
			return spell.IsSellable && !spell.IsHeroAbility;
		}

		public static List<GameCardSpell> GetSellableSpells()
		{
			List<GameCardSpell> result = new List<GameCardSpell>();
			bool flag = XQContext.Slot.Spells != null && XQContext.Slot.Spells.Count > 0;
			if (flag) {
				result.AddRange(XQContext.Slot.Spells);
				for (int i = result.Count - 1; i >= 0; i--) {
					bool flag2 = !CardsHelper.IsSpellSellable(result[i]);
					if (flag2) {
						result.RemoveAt(i);
					}
				}
			}
			return result;
		}

		public static List<GameCardSpell> GetPurchasableSpells()
		{
			List<GameCardSpell> result = CardsHelper.GetAllSpellsCards();
			int i;
			for (i = result.Count - 1; i >= 0; i--) {
				bool flag = !CardsHelper.IsSpellPurchasable(result[i]);
				if (flag) {
					result.RemoveAt(i);
				}
			}
			List<GameCardSpell> cardSpell = XQContext.Slot.Spells;
			for (int i2 = result.Count - 1; i2 >= 0; i2--) {
				bool flag2 = result[i2].SpellLevel > 1;
				if (flag2) {
					bool found = false;
					string spellTypeGroup = result[i2].GetSpellTypeGroup();
					bool flag3 = cardSpell != null && cardSpell.Count > 0;
					if (flag3) {
						foreach (GameCardSpell spell in cardSpell) {
							bool flag4 = spell.GetSpellTypeGroup() == spellTypeGroup && spell.SpellLevel == result[i2].SpellLevel - 1;
							if (flag4) {
								found = true;
								break;
							}
						}
					}
					bool flag5 = !found;
					if (flag5) {
						result.RemoveAt(i2);
					}
				}
			}
			return result;
		}

		public static List<GameCardSpell> GetEquippableSpells(Hero targetHero, bool checkQuestHeroes)
		{
			List<GameCardSpell> result = XQContext.Slot.Spells;
			bool flag = result == null;
			if (flag) {
				result = new List<GameCardSpell>();
			}
			result = (from x in result
			where x.IsHeroAllowed(targetHero.HeroType)
			select x).ToList<GameCardSpell>();
			for (int i = result.Count - 1; i >= 0; i--) {
				bool flag2 = result[i].IsHeroAbility;
				if (flag2) {
					result.RemoveAt(i);
				}
				else
				{
					using (List<Hero>.Enumerator enumerator = XQContext.Slot.Heroes.GetEnumerator())
					{
						while (enumerator.MoveNext()) {
							Hero hero = enumerator.Current;
							List<GameCardSpell> existingSpells = hero.Spells;
							bool flag3 = checkQuestHeroes && XQContext.Slot.CurrentQuestStatus != null && XQContext.Slot.CurrentQuestStatus.Heroes != null;
							if (flag3) {
								IEnumerable<Hero> questHeroes = XQContext.Slot.CurrentQuestStatus.Heroes;
								Hero questHero = questHeroes.Where((Hero x) => x.CharId == hero.CharId).FirstOrDefault<Hero>();
								bool flag4 = questHero != null;
								if (flag4) {
									existingSpells = questHero.Spells;
								}
							}
							bool flag5 = existingSpells.Contains(result[i]);
							if (flag5) {
								result.RemoveAt(i);
								break;
							}
						}
					}
				}
			}
			return result;
		}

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

		public static string GetEquipmentSpecialDescription(GameCardEquipmentSpecial specialEffect)
		{
			try {
				StringBuilder desc = new StringBuilder();
				bool flag = specialEffect.IncreaseResult > 0;
				if (flag) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseResult, new object[]
					{
						specialEffect.IncreaseResult
					})).Append("\n");
				}
				bool flag2 = specialEffect.IncreaseLifeEqualToDamagePct > 0f;
				if (flag2) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseLifeEqualToDamagePct, new object[]
					{
						specialEffect.IncreaseLifeEqualToDamagePct
					})).Append("\n");
				}
				bool flag3 = specialEffect.IncreaseMagicEqualToDamagePct > 0f;
				if (flag3) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseMagicEqualToDamagePct, new object[]
					{
						specialEffect.IncreaseMagicEqualToDamagePct
					})).Append("\n");
				}
				bool flag4 = specialEffect.IncreaseLifeAmount > 0;
				if (flag4) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseLifeAmount, new object[]
					{
						specialEffect.IncreaseLifeAmount
					})).Append("\n");
				}
				bool flag5 = specialEffect.IncreaseMagicAmount > 0;
				if (flag5) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseMagicAmount, new object[]
					{
						specialEffect.IncreaseMagicAmount
					})).Append("\n");
				}
				bool flag6 = specialEffect.IsIgnoreTargetBaseDefense;
				if (flag6) {
					desc.Append(XCardsRes.equipSpecialIsIgnoreTargetBaseDefense).Append("\n");
				}
				bool flag7 = specialEffect.IsDoubleResult;
				if (flag7) {
					desc.Append(XCardsRes.equipSpecialIsDoubleResult).Append("\n");
				}
				bool flag8 = specialEffect.IsTargetSkipTurn;
				if (flag8) {
					desc.Append(XCardsRes.equipSpecialIsTargetSkipTurn).Append("\n");
				}
				bool flag9 = specialEffect.IncreaseActions > 0;
				if (flag9) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialIncreaseActions, new object[]
					{
						specialEffect.IncreaseActions
					})).Append("\n");
				}
				bool flag10 = specialEffect.IsCancelResult;
				if (flag10) {
					desc.Append(XCardsRes.equipSpecialIsCancelResult).Append("\n");
				}
				bool flag11 = specialEffect.DecreaseLifeAmount > 0;
				if (flag11) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialDecreaseLifeAmount, new object[]
					{
						specialEffect.DecreaseLifeAmount
					})).Append("\n");
				}
				bool flag12 = specialEffect.DecreaseMagicAmount > 0;
				if (flag12) {
					desc.Append(CardsHelper.FormatString(XCardsRes.equipSpecialDecreaseMagicAmount, new object[]
					{
						specialEffect.DecreaseMagicAmount
					})).Append("\n");
				}
				bool flag13 = string.IsNullOrEmpty(desc.ToString());
				if (flag13) {
					desc.Append(" ");
				}
				return desc.ToString();
			}
			catch (Exception ex) {
				Cocos2D.CCLog.Log("Error getting equip description: " + ex);
			}
			return " ";
		}

		public static string GetDiceDescription(List<XQConsts.DiceColors> dices)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.DiceColors dice in dices) {
				bool flag = dice == XQConsts.DiceColors.Yellow;
				if (flag) {
					desc.Append("1 " + XCardsRes.dieTypeA + ",");
				}
				else
				{
					bool flag2 = dice == XQConsts.DiceColors.Green;
					if (flag2) {
						desc.Append("1 " + XCardsRes.dieTypeB + ",");
					}
					else
					{
						bool flag3 = dice == XQConsts.DiceColors.Red;
						if (flag3) {
							desc.Append("1 " + XCardsRes.dieTypeC + ",");
						}
						else
						{
							bool flag4 = dice == XQConsts.DiceColors.Violet;
							if (flag4) {
								desc.Append("1 " + XCardsRes.dieTypeD + ",");
							}
						}
					}
				}
			}
			bool flag5 = desc.Length > 0;
			if (flag5) {
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

		public static string GetEnemiesDescription(List<XQConsts.EnemiesTypes> enemies)
		{
			StringBuilder desc = new StringBuilder();
			foreach (XQConsts.EnemiesTypes enemy in enemies) {
				desc.Append(EnemyStatsHelper.GetEnemyName(enemy) + ",");
			}
			bool flag = desc.Length > 0;
			if (flag) {
				desc.Remove(desc.Length - 1, 1);
			}
			return desc.ToString();
		}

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

		public static string GetAllowedHeroesString(GameCardEquipment equipment)
		{
			StringBuilder allowedHeroes = new StringBuilder();
			bool flag = equipment.AllowedCharTypes != null && equipment.AllowedCharTypes.Count > 0;
			if (flag) {
				foreach (XQConsts.HeroesTypes heroType in equipment.AllowedCharTypes) {
					allowedHeroes.Append(HeroStatsHelper.GetHeroRaceName(heroType) + ",");
				}
				bool flag2 = allowedHeroes.Length > 0;
				if (flag2) {
					allowedHeroes.Remove(allowedHeroes.Length - 1, 1);
				}
			}
			else
			{
				allowedHeroes.Append(XRes.itemAllowAll);
			}
			bool flag3 = string.IsNullOrEmpty(allowedHeroes.ToString());
			if (flag3) {
				allowedHeroes.Append(" ");
			}
			return allowedHeroes.ToString();
		}

		public static string GetAllowedHeroesString(GameCardSpell spell)
		{
			StringBuilder allowedHeroes = new StringBuilder();
			bool flag = spell.AllowedCharTypes != null && spell.AllowedCharTypes.Count > 0;
			if (flag) {
				foreach (XQConsts.HeroesTypes heroType in spell.AllowedCharTypes) {
					allowedHeroes.Append(HeroStatsHelper.GetHeroRaceName(heroType) + ",");
				}
				bool flag2 = allowedHeroes.Length > 0;
				if (flag2) {
					allowedHeroes.Remove(allowedHeroes.Length - 1, 1);
				}
			}
			else
			{
				allowedHeroes.Append(XRes.itemAllowAll);
			}
			bool flag3 = string.IsNullOrEmpty(allowedHeroes.ToString());
			if (flag3) {
				allowedHeroes.Append(" ");
			}
			return allowedHeroes.ToString();
		}

		public static string GetEquippedHeroesString(GameCardEquipment equipment)
		{
			bool flag = XQContext.Slot != null && XQContext.Slot.Heroes != null;
			if (flag) {
				foreach (Hero hero in XQContext.Slot.Heroes) {
					bool flag2 = hero.Equipments != null;
					if (flag2) {
						foreach (GameCardEquipment heroEquip in hero.Equipments) {
							bool flag3 = equipment.AssignedCardId == heroEquip.AssignedCardId;
							if (flag3) {
								string result = HeroStatsHelper.GetHeroRaceName(hero.HeroType);
								return result;
							}
						}
					}
				}
			}
			return null;
		}

		public static string GetEquippedHeroesString(GameCardSpell spell)
		{
			bool flag = XQContext.Slot != null && XQContext.Slot.Heroes != null;
			if (flag) {
				foreach (Hero hero in XQContext.Slot.Heroes) {
					bool flag2 = hero.Spells != null;
					if (flag2) {
						foreach (GameCardSpell heroSpell in hero.Spells) {
							bool flag3 = spell.AssignedCardId == heroSpell.AssignedCardId;
							if (flag3) {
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
