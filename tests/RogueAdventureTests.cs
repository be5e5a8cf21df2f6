using System;
using System.IO;
using System.Linq;
using Cocos2D;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;
using Zenvodor.XQuestRogueBase.Scenes.IAP;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueLite.MonoDroid;

namespace Zenvodor.Tests
{
	// XQuest Rogue's adventure from the program's start (MainActivity): a saved adventure, prepared as the save file
	// that Continue loads, played by tapping the board and the dialogs' buttons.
	public class RogueAdventureTests : IDisposable
	{
		private readonly string dataDir;
		private MainActivity activity;

		static RogueAdventureTests()
		{
			if (Environment.GetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS") == null)
				Environment.SetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS", "http://127.0.0.1:1/");
		}

		public RogueAdventureTests()
		{
			dataDir = GameDriver.NewDataDir();
		}

		public void Dispose()
		{
			activity?.Game.Dispose();
		}

		private void Launch()
		{
			activity?.Game.Dispose();
			activity = new MainActivity();
			activity.PerformCreate(null);
			GameDriver.Start(activity.Game);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		// A new adventure saved by the game's own slot code, its save file then edited, and the game restarted to its menu.
		private void LaunchWithSavedAdventure(XQConsts.HeroesTypes hero, Action<JObject> edit)
		{
			Launch();
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, hero, 1);
			XQContext.SaveCurrentSlot();
			EditSave(edit);
			Launch();
		}

		private void EditSave(Action<JObject> edit)
		{
			string file = Directory.GetFiles(dataDir, "xqass_*.xqss", SearchOption.AllDirectories).Single();
			JObject save = JObject.Parse(File.ReadAllText(file));
			edit(save);
			File.WriteAllText(file, save.ToString());
		}

		private static CDControlButton Button(string text)
		{
			return GameDriver.Find<CDControlButton>(b => b.Enabled && (b.TitleLabel as CCLabelBMFont)?.Text == text);
		}

		private static void TapButton(string text)
		{
			CDControlButton button = Button(text);
			Assert.True(button != null, "no button " + text);
			GameDriver.Tap(button);
			GameDriver.Frames(12);
		}

		private static void Continue()
		{
			TapButton(XRes.mainMenuContinueAdventure);
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.True(GameDriver.Until(() => GameDriver.Find<GameLayer>() != null && XQGameContext.Lvl != null));
			CloseHelp();
		}

		private static void CloseHelp()
		{
			for (int i = 0; i < 10 && GameDriver.Find<GameHelpPanel>() != null; i++)
			{
				GameDriver.Frames(10);
				GameDriver.Tap(new CCPoint(5, 5));
			}
			GameDriver.Frames(10);
		}

		private static void TapSquare(int row, int col)
		{
			CCPoint origin = XQGameContext.Lvl.LevelNode.ConvertToNodeSpace(new CCPoint(0, 0));
			GameDriver.Tap(new CCPoint(col * LevelHelper.tileSizePx + 32 - origin.X, -row * LevelHelper.tileSizePx - 32 - origin.Y));
			GameDriver.Frames(30);
		}

		private static void EndTurn()
		{
			GameDriver.Tap(GameDriver.Find<GameActionBarPanel>().Children.OfType<CCControlButton>().First());
			GameDriver.Frames(30);
		}

		// A saved adventure played from the camp through portal 1 and its outdoor's first exit into that side dungeon, saved there
		// from the game's menu; the save file (the adventure's, then the dungeon level's) edited; the game restarted and continued.
		private void LaunchInSavedDungeon(Action<JObject> editAdventure, Action<JToken> editLevel)
		{
			LaunchWithSavedAdventure(XQConsts.HeroesTypes.fighter, editAdventure);
			Continue();
			TapSquare(4, 2);
			TapSquare(5, 1);
			ConfirmToNextLevel();
			TapSquare(2, 2);
			ConfirmToNextLevel();
			Assert.Equal(XQConsts.QuestTypes.DungeonSide, XQContext.Slot.QuestStatus.QuestType);
			SaveAndExit();
			EditSave(save => editLevel(save["QuestStatus"]["LevelStatus"]["Level"]));
			Launch();
			Continue();
		}

		private static void SaveAndExit()
		{
			GameDriver.Tap(GameDriver.Find<GameLayer>().Children.OfType<CCControlButton>().First());
			GameDriver.Frames(12);
			TapButton(XRes.gameMenuSaveAndExit);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		// a chest left on the board with the card, as the level's DropItem leaves one
		private static JToken SavedDrop(int row, int col, GameCardItem item, GameCardEquipment equipment)
		{
			return RogueGameTests.Saved(new LevelItem { ItemType = XQConsts.LevelItemTypes.chest, ImagePath = "chest_drop", Row = row, Col = col,
				HeightRows = 1, WidthCols = 1, DroppedItem = item, DroppedEquipment = equipment, IsVisibleToHeroes = true });
		}

		// Confirms the dialog that a square opened (a portal, an exit) and waits for the next level.
		private static void ConfirmToNextLevel()
		{
			Level previous = XQGameContext.Lvl;
			TapButton(XRes.stdConfirm);
			Assert.True(GameDriver.Until(() => XQGameContext.Lvl != null && XQGameContext.Lvl != previous));
			CloseHelp();
		}

		private static void CloseDialog<T>() where T : BaseDialog
		{
			T dialog = GameDriver.Find<T>();
			Assert.NotNull(dialog);
			GameDriver.Tap(GameDriver.Nodes(dialog).OfType<CCControlButton>().First());
			GameDriver.Frames(12);
			Assert.Null(GameDriver.Find<T>());
		}

		private static Hero PlayerHero
		{
			get { return XQGameContext.Lvl.Heroes.OfType<Hero>().Single(); }
		}

		[Fact]
		public void ARecruitedMercenaryFollowsTheHeroThroughThePortal()
		{
			LaunchWithSavedAdventure(XQConsts.HeroesTypes.fighter, save => save["QuestStatus"]["LevelStatus"]["PlayerGold"] = 1000);
			Continue();
			Assert.Equal(new[] { 3, 5 }, new[] { PlayerHero.Row, PlayerHero.Col });
			TapSquare(3, 2);
			TapSquare(3, 1);
			TapButton(XRes.gameMercsRecruit);
			Assert.Equal(250, XQContext.Slot.LevelStatus.PlayerGold);
			Assert.Single(XQGameContext.Lvl.Heroes.OfType<Enemy>(), c => c.IsMercenary && c.IsPlaying);
			EndTurn();
			TapSquare(4, 2);
			TapSquare(5, 1);
			ConfirmToNextLevel();
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Enemy merc = XQGameContext.Lvl.Heroes.OfType<Enemy>().Single(c => c.IsMercenary && c.IsPlaying);
			Assert.Equal(merc.GetMaxHealthPoints(), merc.CurrentHealthPoints);
			Hero hero = PlayerHero;
			int row = hero.Row;
			TapSquare(hero.Row, hero.Col);
			TapSquare(row + 1, hero.Col);
			Assert.Equal(row + 1, hero.Row);
		}

		[Fact]
		public void FacebookGoldGoesToTheAdventureThatContinueLoads()
		{
			LaunchWithSavedAdventure(XQConsts.HeroesTypes.fighter, save => save["QuestStatus"]["LevelStatus"]["PlayerGold"] = 100);
			TapButton(XRes.mainMenuMarket);
			Assert.NotNull(GameDriver.WaitForScene<IAPScene>());
			Assert.True(GameDriver.Until(() => GameDriver.Find<CCTableViewCell>() != null));
			IAPItemDetailsPanel details = GameDriver.Find<IAPItemDetailsPanel>();
			foreach (CCTableViewCell cell in GameDriver.Nodes(GameDriver.Find<IAPListPanel>()).OfType<CCTableViewCell>().ToList())
				if (details.Product?.ProductId != IAPHelper.PRODUCT_FB_GOLD_PACK)
					GameDriver.Tap(cell.Children[0]);
			Assert.Equal(IAPHelper.PRODUCT_FB_GOLD_PACK, details.Product.ProductId);
			TapButton(XRes.iapPurchase);
			Assert.True(GameDriver.Until(() => GameDriver.Find<ConfirmDialog>(d => d.Text == XRes.iapComplete) != null));
			TapButton(XRes.stdConfirm);
			TapButton(XRes.stdBack);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
			Continue();
			Assert.Equal(100 + IAPHelper.GetGoldAmountByProduct(IAPHelper.PRODUCT_FB_GOLD_PACK), XQContext.Slot.LevelStatus.PlayerGold);
		}

		[Fact]
		public void BackOutsideAfterADungeonTheHeroStandsByItsEntranceAndMoves()
		{
			// the saved dungeon without its enemies, the hero next to the stairs
			LaunchInSavedDungeon(save => { }, level =>
			{
				((JArray)level["Enemies"]).Clear();
				level["Heroes"][0]["Row"] = 5;
				level["Heroes"][0]["Col"] = 7;
			});
			TapSquare(5, 8);
			Assert.True(GameDriver.Until(() => Button(XRes.gameResultReturnOutdoor) != null));
			Level dungeon = XQGameContext.Lvl;
			TapButton(XRes.gameResultReturnOutdoor);
			Assert.True(GameDriver.Until(() => XQGameContext.Lvl != null && XQGameContext.Lvl != dungeon));
			CloseHelp();
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Hero hero = PlayerHero;
			Assert.True(hero.IsPlaying);
			Assert.Equal(1, Math.Abs(hero.Row - 2) + Math.Abs(hero.Col - 2));
			int row = hero.Row;
			TapSquare(row + 1, hero.Col);
			Assert.Equal(row + 1, hero.Row);
		}

		[Fact]
		public void WhatTheHeroPicksUpAfterContinueGoesWithItOutOfTheDungeon()
		{
			// the saved dungeon without its enemies, the hero next to the stairs and to a scroll left on the board; picked up, saved again
			LaunchInSavedDungeon(save => { }, level =>
			{
				((JArray)level["Enemies"]).Clear();
				level["Heroes"][0]["Row"] = 5;
				level["Heroes"][0]["Col"] = 7;
				level["Squares"][4][7]["Item"] = SavedDrop(4, 7, new GameCardItem(XQConsts.ItemCardTypes.ScrollTeleport, 0), null);
			});
			TapSquare(4, 7);
			Assert.Contains(PlayerHero.Items, i => i.ItemType == XQConsts.ItemCardTypes.ScrollTeleport);
			CloseDialog<GameItemDetailsDialog>();
			SaveAndExit();
			Continue();
			TapSquare(5, 8);
			Assert.True(GameDriver.Until(() => Button(XRes.gameResultReturnOutdoor) != null));
			Level dungeon = XQGameContext.Lvl;
			TapButton(XRes.gameResultReturnOutdoor);
			Assert.True(GameDriver.Until(() => XQGameContext.Lvl != null && XQGameContext.Lvl != dungeon));
			Assert.Contains(PlayerHero.Items, i => i.ItemType == XQConsts.ItemCardTypes.ScrollTeleport);
		}

		#region board
		[Fact]
		public void AnEquipmentDropRestoredFromTheSaveShowsItsDetailsWhenPickedUp()
		{
			// an enemy's equipment drop next to the hero
			LaunchInSavedDungeon(save => { }, level =>
			{
				((JArray)level["Enemies"]).Clear();
				level["Heroes"][0]["Row"] = 3;
				level["Heroes"][0]["Col"] = 2;
				level["Squares"][3][3]["Item"] = SavedDrop(3, 3, null, new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior, true));
			});
			TapSquare(3, 3);
			Assert.NotNull(GameDriver.Find<GameEquipmentDetailsDialog>());
		}

		[Fact]
		public void AnEnemyStoppedByATrapDoesNotAttackFromAfar()
		{
			// the goblin on the hero's row, the hidden trap between them
			LaunchInSavedDungeon(save => { }, level =>
			{
				level["Heroes"][0]["Row"] = 3;
				level["Heroes"][0]["Col"] = 1;
				level["Enemies"][0]["Row"] = 3;
				level["Enemies"][0]["Col"] = 5;
				level["Enemies"][0]["CurrentHealthPoints"] = 20;
			});
			Hero hero = PlayerHero;
			Enemy goblin = XQGameContext.Lvl.Enemies.Single();
			EndTurn();
			Assert.True(GameDriver.Until(() => GameDriver.Find<GameLayer>().IsPlayerTurn() || GameDriver.Find<GameAttackDialog>() != null));
			Assert.Equal(new[] { 3, 3 }, new[] { goblin.Row, goblin.Col });
			Assert.Null(GameDriver.Find<GameAttackDialog>());
			Assert.Equal(hero.GetMaxHealthPoints(), hero.CurrentHealthPoints);
		}

		[Fact]
		public void APathGoesRoundATrapTheHeroHasFound()
		{
			LaunchInSavedDungeon(save => { }, level =>
			{
				((JArray)level["Enemies"]).Clear();
				level["Heroes"][0]["Row"] = 3;
				level["Heroes"][0]["Col"] = 2;
				level["Squares"][3][3]["Item"]["IsVisibleToHeroes"] = true;
			});
			Hero hero = PlayerHero;
			TapSquare(3, 4);
			Assert.Equal(new[] { 3, 4 }, new[] { hero.Row, hero.Col });
			Assert.NotNull(XQGameContext.Lvl.Squares[3][3].Item);
			Assert.Equal(hero.GetMaxHealthPoints(), hero.CurrentHealthPoints);
		}
		#endregion

		[Fact]
		public void TheKeyFoundInASideDungeonOpensItsLockedChestAndTheArmoryHoldsEquipment()
		{
			// the first dungeon of portal 1 is the side dungeon with the key, its locked chest and the armory
			LaunchInSavedDungeon(save => save["PortalsQuests"][0]["DungeonsFileNames"][0] = "Q021_dungeonside1", level => ((JArray)level["Enemies"]).Clear());
			Hero hero = PlayerHero;
			TapSquare(2, 3);
			TapSquare(2, 4);
			Assert.Contains(hero.Items, i => i.KeyType == 3);
			CloseDialog<GameItemDetailsDialog>();
			EndTurn();
			TapSquare(1, 7);
			LevelItem chest = XQGameContext.Lvl.Squares[1][8].Item;
			Assert.Equal(3, chest.RequiredKeyType);
			TapSquare(1, 8);
			Assert.True(chest.HasBeenSearched);
			Assert.DoesNotContain(hero.Items, i => i.KeyType == 3);
			Assert.Same(chest, XQGameContext.Lvl.Squares[1][8].Item);
			CloseDialog<BaseDialog>();
			EndTurn();
			TapSquare(2, 2);
			EndTurn();
			TapSquare(4, 1);
			Assert.Equal(XQConsts.LevelItemTypes.armory, XQGameContext.Lvl.Squares[5][1].Item.ItemType);
			TapSquare(5, 1);
			Assert.NotNull(GameDriver.Find<GameEquipmentDetailsDialog>());
		}
	}
}
