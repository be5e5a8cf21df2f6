/*
 * Tests XQuest 2's dice, level prizes and stored data without any scene. The dice tests put a
 * scripted die into XQGameContext.Rnd, so each roll returns the next listed face and the expected
 * results can be written face by face. The prize tests check the level helper's bonus formulas
 * with worked values and a seeded random. The storage tests point ZENVODOR_DATA_DIR at a new
 * temporary folder and create slot 1 with 5000 gold before each test, then restore the variable
 * and delete the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.Tests
{
	/// <summary>
	/// A die that shows the given faces in turn (XQuest 2 rolls with XQGameContext.Rnd.Next(1, 7)).
	/// </summary>
	internal class XQuest2ScriptedDice : Random
	{
		/// <summary>
		/// Faces are returned in the order given; the range passed to Next is ignored, and Dequeue
		/// throws once there are more rolls than scripted faces, which fails a test that rolls too
		/// often.
		/// </summary>
		private readonly Queue<int> faces;

		public XQuest2ScriptedDice(params int[] faces)
		{
			this.faces = new Queue<int>(faces);
		}

		public override int Next(int minValue, int maxValue)
		{
			return faces.Dequeue();
		}
	}

	/// <summary>
	/// XQuest 2 dice: power of the dice, attack/defence/spell/disarm rolls.
	/// </summary>
	[Collection("XQuest2")]
	public class XQuest2DiceTests
	{
		[Fact]
		public void DiceNumericPowerAddsEachColourToTheFixedValue()
		{
			// Counts of 1, 1, 1, 1 give one die of each colour, in the order yellow, green, red,
			// violet.
			var dice = DiceHelper.GetDiceArray(1, 1, 1, 1);

			Assert.Equal(new[] { XQConsts.DiceColors.Yellow, XQConsts.DiceColors.Green, XQConsts.DiceColors.Red, XQConsts.DiceColors.Violet }, dice);
			// Power is the fixed value 2 plus 1 for yellow, 2 for green, 3 for red and 4 for
			// violet: 2 + 10 = 12.
			Assert.Equal(2 + 1 + 2 + 3 + 4, DiceHelper.GetDiceNumericPower(dice, 2));
		}

		[Fact]
		public void AttackDieResultsFollowTheColourTable()
		{
			var expected = new Dictionary<XQConsts.DiceColors, int[]>
			{
				// results for faces 1..6
				{ XQConsts.DiceColors.Yellow, new[] { 0, 1, 1, 1, 1, 1 } },
				{ XQConsts.DiceColors.Green, new[] { 0, 0, 1, 1, 2, 2 } },
				{ XQConsts.DiceColors.Red, new[] { 0, 0, 1, 2, 2, 3 } },
				{ XQConsts.DiceColors.Violet, new[] { 0, 1, 2, 2, 3, 3 } },
			};

			foreach (var colour in expected.Keys)
			{
				// A new die for each colour, so its six rolls see faces 1 to 6 in order; the
				// lambda's face only counts the calls, and the die supplies the face.
				XQGameContext.Rnd = new XQuest2ScriptedDice(1, 2, 3, 4, 5, 6);
				var results = Enumerable.Range(1, 6).Select(face => DiceHelper.GetAttackRollingResult(colour)).ToArray();
				Assert.Equal(expected[colour], results);
			}
		}

		[Fact]
		public void EnemiesDefendWorseThanHeroesOnTheSameFaces()
		{
			var dice = DiceHelper.GetDiceArray(1, 1, 1, 1);
			int heroTotal, enemyTotal;

			// Both sides roll the same faces 3, 3, 5, 3: heroes score 1, 1, 2, 2, totalling 6,
			// while enemies score 0, 0, 2, 1, totalling 3.
			XQGameContext.Rnd = new XQuest2ScriptedDice(3, 3, 5, 3);
			var hero = DiceHelper.GetCombatRollingResult(true, dice, false, out heroTotal);
			XQGameContext.Rnd = new XQuest2ScriptedDice(3, 3, 5, 3);
			var enemy = DiceHelper.GetCombatRollingResult(false, dice, false, out enemyTotal);

			Assert.Equal(new List<int> { 1, 1, 2, 2 }, hero);
			Assert.Equal(new List<int> { 0, 0, 2, 1 }, enemy);
			Assert.Equal(6, heroTotal);
			Assert.Equal(3, enemyTotal);
		}

		[Fact]
		public void SpellRollUsesTheAttackTableAndSumsTheDice()
		{
			int total;
			// With no yellow, the three dice roll 6, 2, 1 and read 2, 0, 0 from the attack table,
			// totalling 2.
			XQGameContext.Rnd = new XQuest2ScriptedDice(6, 2, 1);
			var results = DiceHelper.GetSpellRollingResult(DiceHelper.GetDiceArray(0, 1, 1, 1), out total);

			Assert.Equal(new List<int> { 2, 0, 0 }, results);
			Assert.Equal(2, total);
		}

		[Fact]
		public void DisarmSucceedsOnAnyFiveOrSixElseFourExplodes()
		{
			XQConsts.DisarmDiceResult total;

			// Faces 4 and 5 give an explosion and a disarm, and the disarm decides the total; 1
			// and 4 make the total explode; 1, 2 and 3 leave it at None.
			XQGameContext.Rnd = new XQuest2ScriptedDice(4, 5);
			var dice = DiceHelper.GetDisarmRollingResult(2, out total);
			Assert.Equal(new List<XQConsts.DisarmDiceResult> { XQConsts.DisarmDiceResult.Explode, XQConsts.DisarmDiceResult.Disarm }, dice);
			Assert.Equal(XQConsts.DisarmDiceResult.Disarm, total);

			XQGameContext.Rnd = new XQuest2ScriptedDice(1, 4);
			DiceHelper.GetDisarmRollingResult(2, out total);
			Assert.Equal(XQConsts.DisarmDiceResult.Explode, total);

			XQGameContext.Rnd = new XQuest2ScriptedDice(1, 2, 3);
			DiceHelper.GetDisarmRollingResult(3, out total);
			Assert.Equal(XQConsts.DisarmDiceResult.None, total);
		}
	}

	/// <summary>
	/// XQuest 2 prizes of the level helper.
	/// </summary>
	[Collection("XQuest2")]
	public class XQuest2LevelPrizeTests
	{
		[Fact]
		public void DungeonPrizesGrowWithTheDifficulty()
		{
			// Difficulty 1 gives 50 XP and 75 gold; difficulty 4 gives 3 times the base times 3,
			// i.e. 450 and 675.
			Assert.Equal(50, LevelHelper.GetBonusXPPerLevelCompleted(1));
			Assert.Equal(3 * 50 * 3, LevelHelper.GetBonusXPPerLevelCompleted(4));
			Assert.Equal(75, LevelHelper.GetBonusGoldPerLevelCompleted(1));
			Assert.Equal(3 * 75 * 3, LevelHelper.GetBonusGoldPerLevelCompleted(4));
		}

		[Fact]
		public void PrimaryQuestsPayMoreThanSideQuests()
		{
			Assert.Equal(150, LevelHelper.GetBonusXPPerQuestCompleted(1, true));
			Assert.Equal(50, LevelHelper.GetBonusXPPerQuestCompleted(1, false));
			Assert.Equal(750, LevelHelper.GetBonusGoldPerQuestCompleted(1, true));
			Assert.Equal(200, LevelHelper.GetBonusGoldPerQuestCompleted(1, false));
			// The expected value is written in the same float arithmetic, truncated by the cast.
			Assert.Equal((int)(2.3f * 750 * 2), LevelHelper.GetBonusGoldPerQuestCompleted(3, true));
		}

		[Fact]
		public void ChestGoldStaysWithinTwentyPercentOfItsBase()
		{
			// Seed 7 makes the 200 draws the same on every run.
			XQGameContext.Rnd = new Random(7);
			for (int i = 0; i < 200; i++)
			{
				int gold = LevelHelper.GetGoldChestAmount(3); // base 2 * 50 * 2 = 200
				// Within 20 % of the base of 200, i.e. 200 ± 40.
				Assert.InRange(gold, 160, 240);
			}
			Assert.Equal(8, LevelHelper.GetGoldPerDisarmTrap(1, false));
			// The true flag pays 80 % of the 8 gold, truncated: 6.
			Assert.Equal((int)(8 * 0.8f), LevelHelper.GetGoldPerDisarmTrap(1, true));
		}
	}

	/// <summary>
	/// XQuest 2 data kept on disk: save slots, shop purchases, unlocked products and achievements.
	/// Everything is stored in a temporary data folder.
	/// </summary>
	[Collection("XQuest2")]
	public class XQuest2StorageTests : IDisposable
	{
		private readonly string dataDir;
		private readonly string previousDataDir;

		public XQuest2StorageTests()
		{
			// The earlier value is kept so that Dispose can put it back.
			previousDataDir = Environment.GetEnvironmentVariable("ZENVODOR_DATA_DIR");
			dataDir = Path.Combine(Path.GetTempPath(), "xq2tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataDir);
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", dataDir);

			// Online play, the gamer service and unlocked items are reset before the slots are
			// loaded from the empty folder.
			XQContext.IsOnlinePlay = false;
			XQContext.GamerService = null;
			XQContext.UnlockedItems = new GameUnlockedItems();
			XQContext.Slots = GameSlots.Load();
			// Slot 1 is saved with 5000 gold, the amount the shop tests subtract from.
			XQContext.TmpSlotIndex = 1;
			XQContext.CreateNewGameSlot(XQConsts.GameModes.ModeNormal);
			XQContext.Slot.PlayerGold = 5000;
			XQContext.SaveCurrentSlot();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", previousDataDir);
			// A failure to delete the folder is swallowed, so cleanup never fails a test.
			try { Directory.Delete(dataDir, true); } catch { }
		}

		private static SaveSlotStatus ReloadSlot(int slotIndex)
		{
			// Slots are read again from disk and the given one is loaded, so the checks see what
			// was saved rather than what is in memory.
			XQContext.Slots = GameSlots.Load();
			XQContext.LoadSavedSlot(XQContext.Slots.GetSlotByIndex(slotIndex));
			return XQContext.Slot;
		}

		[Fact]
		public void NewSlotIsSavedAndLoadedBack()
		{
			XQContext.TmpSlotIndex = 2;
			XQContext.CreateNewGameSlot(XQConsts.GameModes.ModeHardcore);
			XQContext.Slot.PlayerGold = 321;
			XQContext.SaveCurrentSlot();

			var slot = ReloadSlot(2);

			// Two slots: slot 1 from the constructor and slot 2 from here.
			Assert.Equal(2, XQContext.Slots.SavedSlotsInfos.Count);
			Assert.Equal(XQConsts.GameModes.ModeHardcore, XQContext.Slots.GetSlotByIndex(2).GameMode);
			Assert.Equal(321, slot.PlayerGold);
			Assert.True(XQContext.IsHardcoreMode);
			// A new slot holds 8 heroes, with the warrior first.
			Assert.Equal(8, slot.Heroes.Count);
			Assert.Equal(XQConsts.HeroesTypes.warrior, slot.Heroes[0].HeroType);
			Assert.False(slot.IsNewSlot);
		}

		[Fact]
		public void DeletedSlotIsGoneAfterReload()
		{
			XQContext.DeleteGameSlot(1);

			// Loads from disk instead of using XQContext.Slots, so the deletion must have reached
			// the stored data.
			Assert.Null(GameSlots.Load().GetSlotByIndex(1));
		}

		[Fact]
		public void BuyingEquipmentTakesItsGoldAndKeepsTheCard()
		{
			// The first weapon that has a price, so that the purchase changes the gold.
			var item = CardsHelper.GetPurchasableEquipments(XQConsts.EquipCategories.Weapon).First(x => x.GoldCost > 0);

			XQContext.BuyEquipment(item);

			var slot = ReloadSlot(1);
			Assert.Equal(5000 - item.GoldCost, slot.PlayerGold);
			Assert.Contains(slot.Equipments, x => x.AssignedCardId == item.AssignedCardId);
			// Unique equipment no longer appears in the shop's list once it has been bought.
			if (item.IsUnique)
			{
				Assert.DoesNotContain(CardsHelper.GetPurchasableEquipments(XQConsts.EquipCategories.Weapon), x => x.EquipmentType == item.EquipmentType);
			}
		}

		[Fact]
		public void BuyingASpellUnlocksItsNextLevelInTheShop()
		{
			var spell = CardsHelper.GetPurchasableSpells().First(x => x.SpellType == XQConsts.SpellCardTypes.WallOfFire1);
			// Wall of fire level 2 is offered only after level 1 has been bought.
			Assert.DoesNotContain(CardsHelper.GetPurchasableSpells(), x => x.SpellType == XQConsts.SpellCardTypes.WallOfFire2);

			XQContext.BuySpell(spell);

			var purchasable = CardsHelper.GetPurchasableSpells();
			Assert.DoesNotContain(purchasable, x => x.SpellType == XQConsts.SpellCardTypes.WallOfFire1);
			Assert.Contains(purchasable, x => x.SpellType == XQConsts.SpellCardTypes.WallOfFire2);
			Assert.Equal(5000 - spell.GoldCost, ReloadSlot(1).PlayerGold);
		}

		[Fact]
		public void SellingASpellPaysItBackButHeroAbilitiesAreNotForSale()
		{
			var spell = CardsHelper.GetPurchasableSpells().First(x => x.SpellType == XQConsts.SpellCardTypes.WallOfFire1);
			XQContext.BuySpell(spell);
			int goldBefore = XQContext.Slot.PlayerGold;

			XQContext.SellSpell(spell);

			// Selling pays back GetSellCost and leaves no spell to sell, and a hero's ability such
			// as fireball 1 is neither sellable nor purchasable.
			Assert.Equal(goldBefore + spell.GetSellCost(), XQContext.Slot.PlayerGold);
			Assert.Empty(CardsHelper.GetSellableSpells());
			var ability = new GameCardSpell(XQConsts.SpellCardTypes.Fireball1);
			Assert.False(CardsHelper.IsSpellSellable(ability));
			Assert.False(CardsHelper.IsSpellPurchasable(ability));
		}

		[Fact]
		public void UnlockedProductSurvivesAReloadAndIsStoredEncrypted()
		{
			// UnlockItem stores the product straight away, so a fresh Load sees it.
			XQContext.UnlockedItems.UnlockItem(XQConsts.StoreProducts.HeroPack1);

			var reloaded = GameUnlockedItems.Load();

			Assert.Contains(XQConsts.StoreProducts.HeroPack1, reloaded.IAPProducts);
			var files = Directory.GetFiles(dataDir, "*", SearchOption.AllDirectories);
			Assert.NotEmpty(files);
			// No file under the data folder contains the product id as plain UTF-8 text.
			Assert.DoesNotContain(files, f => System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(f)).Contains(XQConsts.StoreProducts.HeroPack1));
		}

		[Fact]
		public void UnlockedAchievementSurvivesAReload()
		{
			AchievementContext.Load();
			Assert.False(AchievementContext.IsAchievementUnlocked(AchievementConsts.PURCHASED_IAP_ITEM_CODE));

			AchievementContext.IAPPurchased();
			// Clearing the list before Load makes the unlocked state come back from storage
			// instead of from memory.
			AchievementContext.UnlockedAchievements = null;
			AchievementContext.Load();

			Assert.True(AchievementContext.IsAchievementUnlocked(AchievementConsts.PURCHASED_IAP_ITEM_CODE));
		}
	}
}
