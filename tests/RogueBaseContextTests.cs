/*
 * Exercises XQuest Rogue's static game context directly, mostly without scenes, on a fresh data
 * folder per test. The constructor points ZENVODOR_DATA_DIR at a new folder and reloads settings,
 * slots, unlocked items and achievements from it, so nothing carries over from an earlier test.
 * Dispose clears the slot, gamer service and random source and puts the variable back. Most tests
 * create and save an adventure with NewAdventure, call context methods such as buying, selling,
 * portals, game over or cloud save, then check gold, cards and slot state. Dice tests swap
 * XQGameContext.Rnd for scripted faces so every roll is fixed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueBase;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Scenes.CloudSaves;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueLite.MonoDroid;

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest Rogue's game context on a fresh data folder: the saved adventure, the economy, the portals and the settings.
	/// (Same collection as the other tests that point ZENVODOR_DATA_DIR at their own folder, so they never run together.)
	/// </summary>
	[Collection("XQuest2")]
	public class RogueBaseContextTests : IDisposable
	{
		/// <summary>
		/// Restored in Dispose. It is null when the variable was unset, and SetEnvironmentVariable
		/// with null then removes it again.
		/// </summary>
		private readonly string previousDataDir;
		private readonly string dataDir;

		public RogueBaseContextTests()
		{
			previousDataDir = Environment.GetEnvironmentVariable("ZENVODOR_DATA_DIR");
			// The "N" format gives 32 hex digits with no hyphens, so each test gets a folder name
			// of its own.
			dataDir = Path.Combine(Path.GetTempPath(), "rogue-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", dataDir);

			// Loaded only after the variable points at the new, empty folder, so they start from
			// their defaults.
			XQContext.Settings = GameSettings.Load();
			XQContext.Slots = GameSlots.Load();
			XQContext.UnlockedItems = GameUnlockedItems.Load();
			// No adventure is open until a test creates or loads one.
			XQContext.Slot = null;
			AchievementContext.Load();
		}

		public void Dispose()
		{
			XQContext.Slot = null;
			XQContext.GamerService = null;
			// Dice tests replace the random source; a new Random gives later tests unscripted
			// rolls.
			XQGameContext.Rnd = new Random();
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", previousDataDir);
			// Failure to delete the folder is ignored so it cannot fail the test.
			try { Directory.Delete(dataDir, true); } catch { }
		}

		private static void NewAdventure(XQConsts.HeroesTypes heroType, int skin)
		{
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, heroType, skin);
			// Saving straight away makes the adventure appear in Slots, as later assertions rely
			// on.
			XQContext.SaveCurrentSlot();
		}

		[Fact]
		public void NewAdventureIsSavedReplacesTheOldOneAndContinuesFromTheBase()
		{
			Assert.False(XQContext.Slots.HasLoadableSlot);

			NewAdventure(XQConsts.HeroesTypes.knight, 2);
			// The first adventure's file name is kept to show that the second adventure replaces
			// it rather than adding a slot.
			string firstFile = XQContext.Slots.FirstSlot.FileName;
			NewAdventure(XQConsts.HeroesTypes.witch, 1);

			Assert.Single(XQContext.Slots.SavedSlotsInfos);
			Assert.NotEqual(firstFile, XQContext.Slots.FirstSlot.FileName);

			// Drops the open slot and reloads the slot list from storage, so the checks below read
			// what was saved.
			XQContext.CleanupSlot();
			XQContext.Slots = GameSlots.Load();
			Assert.True(XQContext.Slots.HasLoadableSlot);
			XQContext.LoadSavedSlot(XQContext.Slots.FirstSlot);

			Hero hero = XQContext.GetPlayerHero();
			Assert.Equal(XQConsts.HeroesTypes.witch, hero.HeroType);
			Assert.Equal(1, hero.SkinIndex);
			Assert.Equal(XQConsts.INITIAL_PLAYER_GOLD, XQContext.Slot.LevelStatus.PlayerGold);
			Assert.Equal(XQConsts.QuestTypes.OutdoorInitial, XQContext.Slot.QuestStatus.QuestType);
			Assert.True(XQContext.IsPlayingBaseRoom());
			Assert.Equal(QuestsHelper.GetQuestOutdoor().Count, XQContext.Slot.PortalsQuests.Count);
			// Every portal quest is built with three dungeon file names.
			Assert.All(XQContext.Slot.PortalsQuests, p => Assert.Equal(3, p.DungeonsFileNames.Count));
		}

		[Fact]
		public void BuyingAndSellingMoveThePartyGoldOnceAndTheCards()
		{
			NewAdventure(XQConsts.HeroesTypes.fighter, 1);
			Hero hero = XQContext.GetPlayerHero();
			LevelStatus party = XQContext.Slot.LevelStatus;
			// 5000 gold covers both purchases below.
			party.PlayerGold = 5000;

			GameCardEquipment sword = new GameCardEquipment(XQConsts.EquipCardTypes.Sword1);
			XQContext.BuyEquipment(sword, hero);
			Assert.Equal(5000 - sword.GoldCost, party.PlayerGold);
			Assert.Contains(sword, party.Equipments);

			XQContext.SellEquipment(sword, hero);
			// Worked example: the sword's price is paid once and its sell price returned once, so
			// gold is 5000 − GoldCost + GetSellCost().
			int afterSale = 5000 - sword.GoldCost + sword.GetSellCost();
			Assert.Equal(afterSale, party.PlayerGold);
			Assert.DoesNotContain(sword, party.Equipments);

			// selling what is no longer owned pays nothing
			XQContext.SellEquipment(sword, hero);
			Assert.Equal(afterSale, party.PlayerGold);
			// The second sale is not counted either: the sales total holds a single sell price.
			Assert.Equal(sword.GetSellCost(), AchievementContext.Stats.totalGoldFromSales);

			GameCardItem potion = new GameCardItem(XQConsts.ItemCardTypes.AddLifePointsA, 0);
			XQContext.BuyItem(potion, hero);
			Assert.Contains(potion, hero.Items);
			Assert.Equal(afterSale - potion.GoldCost, party.PlayerGold);
			XQContext.SellItem(potion, hero);
			Assert.DoesNotContain(potion, hero.Items);
			Assert.Equal(afterSale - potion.GoldCost + potion.GetSellCost(), party.PlayerGold);
		}

		[Fact]
		public void PerkCardsAreSoldOneAtATimeAndTheRestIsKept()
		{
			NewAdventure(XQConsts.HeroesTypes.fighter, 1);
			Hero hero = XQContext.GetPlayerHero();
			XQContext.Slot.LevelStatus.PlayerGold = 0;
			// One pack of two type-2 perks is recorded as unlocked and saved, matching the card
			// sold below.
			XQContext.UnlockedItems.PerksPacks.Add(new IAPPerksPack { PerkType = 2, PerksCount = 2, PerksValue = 300 });
			XQContext.UnlockedItems.Save();

			GameCardItem perk = new GameCardItem(CardsHelper.GetPerkCardType(2), 0) { PerkType = 2, CardsQuantity = 2, GoldCost = 300 };
			// The card says quantity 2, but one sale pays one GoldCost of 300 and takes one perk
			// from the pack.
			XQContext.SellItem(perk, hero);

			Assert.Equal(300, XQContext.Slot.LevelStatus.PlayerGold);
			// Reloaded from storage: the pack goes from 2 to 1 perk and is kept.
			Assert.Equal(1, GameUnlockedItems.Load().PerksPacks.Single().PerksCount);
			// The perk sale does not mark an unrelated product as purchased.
			Assert.False(XQContext.IsProductPurchased("aqa_heropack_01"));
		}

		[Fact]
		public void CrystalsOpenThePortalsOnlyOnceSecuredAndGameOverReturnsToThem()
		{
			NewAdventure(XQConsts.HeroesTypes.fighter, 1);
			Assert.True(XQContext.IsPortalOpen(1));
			// A new adventure opens portal 1 only.
			Assert.False(XQContext.IsPortalOpen(2));

			XQContext.EnterPortal(1);
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Assert.Equal(XQContext.Slot.PortalsQuests[0].FileName, XQContext.Slot.QuestStatus.QuestSystemFileName);

			// Entering from the outdoor with true leads to the portal's final primary dungeon.
			XQContext.EnterDungeonFromOutdoor(0, true);
			Assert.Equal(XQConsts.QuestTypes.DungeonPrimary, XQContext.Slot.QuestStatus.QuestType);
			Assert.Equal(XQContext.Slot.PortalsQuests[0].DungeonFinalFileName, XQContext.Slot.QuestStatus.QuestSystemFileName);

			XQContext.HandleCrystalFound(1);
			// Finding the crystal alone does not open the next portal.
			Assert.False(XQContext.IsPortalOpen(2));

			// Set before the confirm, so 777 becomes the secured gold.
			XQContext.Slot.LevelStatus.PlayerGold = 777;
			XQContext.ConfirmStatusToSlot();
			Assert.True(XQContext.Slot.HasFoundCrystal);
			Assert.True(XQContext.IsPortalOpen(2));
			// One secured crystal opens portal 2 but not portal 5.
			Assert.False(XQContext.IsPortalOpen(5));

			XQContext.ReturnOutdoorFromDungeon(true);
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Assert.Equal(777, XQContext.Slot.LevelStatus.PlayerGold);

			// what is gained after the crystal is lost with the party
			XQContext.Slot.LevelStatus.PlayerGold = 5;
			XQContext.HandleGameOver();
			Assert.True(XQContext.IsPlayingBaseRoom());
			Assert.Equal(777, XQContext.Slot.LevelStatus.PlayerGold);
			// With a crystal secured the adventure survives game over.
			Assert.True(XQContext.Slots.HasLoadableSlot);
		}

		[Fact]
		public void GameOverWithoutCrystalLosesTheAdventure()
		{
			NewAdventure(XQConsts.HeroesTypes.fighter, 1);
			XQContext.EnterPortal(1);

			// Game over before any crystal is secured.
			XQContext.HandleGameOver();

			Assert.False(XQContext.Slots.HasLoadableSlot);
		}

		[Fact]
		public void CloudSaveDataRestoresTheAdventureItWasTakenFrom()
		{
			NewAdventure(XQConsts.HeroesTypes.knight, 2);
			// Snapshot taken from the knight adventure before the witch adventure replaces it.
			byte[] data = CloudSaveStatus.GetDataToSave();
			NewAdventure(XQConsts.HeroesTypes.witch, 1);

			CloudSaveStatus status = CloudSaveStatus.Load(data);
			Assert.True(status.IsValid());
			Assert.True(status.HasLoadableSlot);
			// Committing writes the snapshot back as the saved adventure, replacing the witch one.
			status.Commit();

			XQContext.LoadSavedSlot(XQContext.Slots.FirstSlot);
			Assert.Equal(XQConsts.HeroesTypes.knight, XQContext.GetPlayerHero().HeroType);
			Assert.Equal(2, XQContext.GetPlayerHero().SkinIndex);
		}

		[Fact]
		public void SettingsAreKeptAndTheReviewIsAskedEveryFifthRunUntilAnswered()
		{
			XQContext.Settings.IsDiceLess = true;
			XQContext.Settings.IsAutoEndTurn = true;
			XQContext.Settings.Save();

			GameSettings settings = GameSettings.Load();
			Assert.True(settings.IsDiceLess);
			Assert.True(settings.IsAutoEndTurn);
			// Only the two options set above change; remembering options stays at its default of
			// false.
			Assert.False(settings.IsRememberOptions);

			// Each call counts one run, so only the fifth of five calls asks for a review.
			Assert.Equal(new[] { false, false, false, false, true }, Enumerable.Range(0, 5).Select(i => settings.ShouldPromptReview()).ToArray());
			settings.SetReviewAnswer(1);
			// A fresh load on each call shows the answer was saved and stops every later prompt.
			Assert.False(Enumerable.Range(0, 5).Any(i => GameSettings.Load().ShouldPromptReview()));
		}

		[Theory]
		// faces 1..6 for attack, hero defence and enemy defence; Black and Blue are Rogue's one-point dice
		[InlineData(XQConsts.DiceColors.Black, new[] { 0, 1, 1, 1, 1, 1 }, new[] { 0, 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 1, 1, 1 })]
		[InlineData(XQConsts.DiceColors.Green, new[] { 0, 0, 1, 1, 2, 2 }, new[] { 0, 0, 1, 1, 2, 2 }, new[] { 0, 0, 0, 1, 1, 2 })]
		[InlineData(XQConsts.DiceColors.Red, new[] { 0, 0, 1, 2, 2, 3 }, new[] { 0, 0, 1, 2, 2, 3 }, new[] { 0, 0, 1, 1, 2, 3 })]
		[InlineData(XQConsts.DiceColors.Violet, new[] { 0, 1, 2, 2, 3, 3 }, new[] { 0, 1, 2, 2, 3, 3 }, new[] { 0, 1, 1, 2, 2, 3 })]
		public void CombatDiceFollowTheirColourTableAndEnemiesDefendWorse(XQConsts.DiceColors colour, int[] attack, int[] heroDefence, int[] enemyDefence)
		{
			// Six dice of one colour. The scripted faces 1 to 6 go one per die, so the result
			// lists each face's value in order.
			var dice = Enumerable.Repeat(colour, 6).ToList();
			int total;

			// A new scripted source before each call, so every roll starts again from face 1.
			// Example for Black: attack 0,1,1,1,1,1 totals 5, while enemy defence 0,0,0,1,1,1
			// totals 3.
			XQGameContext.Rnd = new XQuest2ScriptedDice(1, 2, 3, 4, 5, 6);
			Assert.Equal(attack, DiceHelper.GetCombatRollingResult(true, dice, true, out total));
			Assert.Equal(attack.Sum(), total);
			XQGameContext.Rnd = new XQuest2ScriptedDice(1, 2, 3, 4, 5, 6);
			Assert.Equal(heroDefence, DiceHelper.GetCombatRollingResult(true, dice, false, out total));
			XQGameContext.Rnd = new XQuest2ScriptedDice(1, 2, 3, 4, 5, 6);
			Assert.Equal(enemyDefence, DiceHelper.GetCombatRollingResult(false, dice, false, out total));
			Assert.Equal(enemyDefence.Sum(), total);
		}

		[Theory]
		[InlineData(new[] { 4, 5 }, XQConsts.DisarmDiceResult.Success)]
		[InlineData(new[] { 1, 4 }, XQConsts.DisarmDiceResult.Explode)]
		[InlineData(new[] { 1, 3 }, XQConsts.DisarmDiceResult.Miss)]
		public void DisarmSucceedsOnAnyFiveOrSixElseAFourExplodesTheTrap(int[] faces, XQConsts.DisarmDiceResult expected)
		{
			XQConsts.DisarmDiceResult total;
			XQGameContext.Rnd = new XQuest2ScriptedDice(faces);

			// One die per scripted face. With 1 and 4 there is no 5 or 6, and the 4 makes the trap
			// explode.
			DiceHelper.GetDisarmRollingResult(faces.Length, out total);

			Assert.Equal(expected, total);
		}

		// through the app's own activity, which reports the achievements to Google Play under their Play ids
		[Fact]
		public void BuyingTwentyKindsOfEquipmentUnlocksItsAchievementReportedToTheGamerServiceAndKeptAfterAReload()
		{
			// Starts the app's activity so achievement reports go to its gamer service, which
			// writes them to the console.
			MainActivity activity = new MainActivity();
			activity.PerformCreate(null);
			GameDriver.Start(activity.Game);
			TextWriter output = Console.Out;
			StringWriter log = new StringWriter();
			// Console output is captured so the reports can be counted; the finally block restores
			// it.
			Console.SetOut(log);
			try
			{
				NewAdventure(XQConsts.HeroesTypes.fighter, 1);
				Hero hero = XQContext.GetPlayerHero();
				XQContext.Slot.LevelStatus.PlayerGold = 1000000;
				// The twenty cheapest equipment kinds; 1000000 gold covers them all.
				List<GameCardEquipment> kinds = CardsHelper.GetAllEquipmentCards().OrderBy(e => e.GoldCost).Take(20).ToList();

				// the same kind bought twice counts once
				XQContext.BuyEquipment(new GameCardEquipment(kinds[0].EquipmentType), hero);
				foreach (GameCardEquipment kind in kinds.Take(19))
				{
					XQContext.BuyEquipment(kind, hero);
				}
				Assert.Equal(19, AchievementContext.Stats.purchasedEquipments.Count);
				Assert.False(AchievementContext.IsAchievementUnlocked("aqapurchequiptypes"));
				// Counts occurrences of the increment line as the number of split pieces minus
				// one: 19, one per new kind and none for the repeat.
				Assert.Equal(19, log.ToString().Split("[Play Games] achievement CgkIlJibrOsTEAIQGQ incremented by 1").Length - 1);

				XQContext.BuyEquipment(kinds[19], hero);
				Assert.True(AchievementContext.IsAchievementUnlocked("aqapurchequiptypes"));
				// The twentieth kind unlocks the achievement, and exactly one unlocked line is
				// logged.
				Assert.Equal(new[] { "[Play Games] achievement unlocked: CgkIlJibrOsTEAIQGQ" }, log.ToString().Split('\n').Where(l => l.Contains("unlocked")).Select(l => l.Trim()));
				// Gold spent counts every purchase, so kinds[0]'s price appears twice: the sum of
				// all twenty plus kinds[0] again.
				Assert.Equal(kinds.Sum(k => k.GoldCost) + kinds[0].GoldCost, AchievementContext.Stats.totalGoldSpent);

				AchievementContext.SaveStats();
				// Saving and then reloading shows the unlock and all twenty kinds are kept.
				AchievementContext.Load();
				Assert.True(AchievementContext.IsAchievementUnlocked("aqapurchequiptypes"));
				Assert.Single(AchievementContext.UnlockedAchievements);
				Assert.Equal(20, AchievementContext.Stats.purchasedEquipments.Count);
			}
			finally
			{
				Console.SetOut(output);
				activity.Game.Dispose();
			}
		}

		[Fact]
		public void MerchantsOfferWhatTheHeroMayUseAtItsLevelNotOwnedAndASpellLevelOnlyAfterTheOneBelow()
		{
			NewAdventure(XQConsts.HeroesTypes.wizard, 1);
			Hero hero = XQContext.GetPlayerHero();
			LevelStatus party = XQContext.Slot.LevelStatus;
			party.PlayerGold = 100000;

			List<GameCardEquipment> equipments = CardsHelper.GetMerchantEquipments(party.Equipments, hero.HeroType, hero.CharLevel);
			// Every equipment offered is allowed for the hero's type and level.
			Assert.All(equipments, e => Assert.True(e.IsHeroAllowed(hero.HeroType) && e.MinHeroLevel <= hero.CharLevel));
			GameCardEquipment bought = equipments.First(e => e.IsUnique);
			XQContext.BuyEquipment(bought, hero);
			// A unique piece that is already owned is no longer offered.
			Assert.DoesNotContain(CardsHelper.GetMerchantEquipments(party.Equipments, hero.HeroType, hero.CharLevel), e => e.EquipmentType == bought.EquipmentType);

			Func<int, List<XQConsts.SpellCardTypes>> spellsOffered = level =>
				CardsHelper.GetMerchantSpells(party.Spells, hero.HeroType, level).Select(s => s.SpellType).ToList();
			Assert.Contains(XQConsts.SpellCardTypes.WallOfFire1, spellsOffered(1));
			// Before level 1 is owned, level 2 of the spell is not offered even at character level
			// 3, and a fighter is never offered the spell.
			Assert.DoesNotContain(XQConsts.SpellCardTypes.WallOfFire2, spellsOffered(3));
			Assert.DoesNotContain(XQConsts.SpellCardTypes.WallOfFire1, CardsHelper.GetMerchantSpells(party.Spells, XQConsts.HeroesTypes.fighter, 3).Select(s => s.SpellType));

			XQContext.BuySpell(new GameCardSpell(XQConsts.SpellCardTypes.WallOfFire1), hero);
			Assert.DoesNotContain(XQConsts.SpellCardTypes.WallOfFire1, spellsOffered(3));
			Assert.DoesNotContain(XQConsts.SpellCardTypes.WallOfFire2, spellsOffered(1));
			// Once level 1 is owned it leaves the offer; level 2 appears at level 3 but not at
			// level 1.
			Assert.Contains(XQConsts.SpellCardTypes.WallOfFire2, spellsOffered(3));
		}
	}
}
