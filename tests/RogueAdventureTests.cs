using System;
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

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest Rogue's game screen from a saved adventure, prepared as the save file that Continue loads after the app's
	/// restart (MainActivity): the camp's mercenaries, the market's gold, a side dungeon's board and the way back outdoors.
	/// </summary>
	public partial class RogueGameTests
	{
		// A new adventure saved by the game's own slot code, its save file then changed, and the app restarted to its menu.
		private void SaveNewAdventure(Action<JObject> change)
		{
			// The slot is created and saved by the game's own code, so the file has the game's
			// format before ChangeSave edits its JSON. Launch then restarts, so the edited file is
			// what Continue loads.
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, XQConsts.HeroesTypes.fighter, 1);
			XQContext.SaveCurrentSlot();
			if (change != null)
				ChangeSave(change);
			Launch();
		}

		// A saved adventure continued through portal 1 and its outdoor's first exit into that side dungeon, the adventure's
		// save changed before and the dungeon level's once there, then continued again.
		private void ContinueInSavedDungeon(Action<JObject> changeLevel, Action<JObject> changeAdventure = null)
		{
			SaveNewAdventure(changeAdventure);
			ContinueAdventure();
			EnterDungeon(2, 2);
			// The level changes below assume a side dungeon.
			Assert.Equal(XQConsts.QuestTypes.DungeonSide, XQContext.Slot.QuestStatus.QuestType);
			ContinueChangedSave(slot => changeLevel(SavedLevel(slot)));
		}

		// the saved level without its enemies, its hero on the square
		private static JObject HeroAloneAt(JObject level, int row, int col)
		{
			// With no enemies, no enemy turn interferes. The save must hold at least one hero.
			level["Enemies"] = new JArray();
			level["Heroes"][0]["Row"] = row;
			level["Heroes"][0]["Col"] = col;
			return level;
		}

		// a chest left on the board with the card, as the level's DropItem leaves one
		private static JToken SavedDrop(int row, int col, GameCardItem item, GameCardEquipment equipment)
		{
			// Visible to the heroes, so the chest shows and can be tapped.
			return Saved(new LevelItem { ItemType = XQConsts.LevelItemTypes.chest, ImagePath = "chest_drop", Row = row, Col = col,
				HeightRows = 1, WidthCols = 1, DroppedItem = item, DroppedEquipment = equipment, IsVisibleToHeroes = true });
		}

		// the hero, next to the dungeon's stairs, leaves by them and goes back outside
		private static void BackOutside()
		{
			// Callers place the hero at (5, 7), next to this square.
			TapSquare(5, 8);
			Assert.True(GameDriver.Until(() => Button(XRes.gameResultReturnOutdoor) != null));
			Level dungeon = XQGameContext.Lvl;
			TapButton(XRes.gameResultReturnOutdoor);
			// Waits for a different level object; the dungeon's level stays set until it is
			// replaced.
			Assert.True(GameDriver.Until(() => XQGameContext.Lvl != null && XQGameContext.Lvl != dungeon));
		}

		private static Hero PlayerHero
		{
			get { return XQGameContext.Lvl.Heroes.OfType<Hero>().Single(); }
		}

		[Fact]
		public void ARecruitedMercenaryFollowsTheHeroThroughThePortal()
		{
			// From 1000 gold, 250 remain after recruiting, so this mercenary costs 750.
			SaveNewAdventure(save => save["QuestStatus"]["LevelStatus"]["PlayerGold"] = 1000);
			ContinueAdventure();
			Assert.Equal(new[] { 3, 5 }, new[] { PlayerHero.Row, PlayerHero.Col });
			TapSquare(3, 2);
			TapSquare(3, 1);
			TapButton(XRes.gameMercsRecruit);
			Assert.Equal(250, XQContext.Slot.LevelStatus.PlayerGold);
			Assert.Single(XQGameContext.Lvl.Heroes.OfType<Enemy>(), c => c.IsMercenary && c.IsPlaying);
			EndTurn();
			EnterOutdoor();
			CloseHelp();
			Enemy merc = XQGameContext.Lvl.Heroes.OfType<Enemy>().Single(c => c.IsMercenary && c.IsPlaying);
			Assert.Equal(merc.GetMaxHealthPoints(), merc.CurrentHealthPoints);
			Hero hero = PlayerHero;
			// Read before moving. hero is the same object, so its Row is checked afterwards.
			int row = hero.Row;
			TapSquare(hero.Row, hero.Col);
			TapSquare(row + 1, hero.Col);
			Assert.Equal(row + 1, hero.Row);
		}

		[Fact]
		public void FacebookGoldGoesToTheAdventureThatContinueLoads()
		{
			SaveNewAdventure(save => save["QuestStatus"]["LevelStatus"]["PlayerGold"] = 100);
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
			ContinueAdventure();
			Assert.Equal(100 + IAPHelper.GetGoldAmountByProduct(IAPHelper.PRODUCT_FB_GOLD_PACK), XQContext.Slot.LevelStatus.PlayerGold);
		}

		[Fact]
		public void BackOutsideAfterADungeonTheHeroStandsByItsEntranceAndMoves()
		{
			ContinueInSavedDungeon(level => HeroAloneAt(level, 5, 7));
			BackOutside();
			CloseHelp();
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Hero hero = PlayerHero;
			Assert.True(hero.IsPlaying);
			// A Manhattan distance of 1 from (2, 2), the exit entered by EnterDungeon(2, 2): a
			// square beside the entrance, not on it.
			Assert.Equal(1, Math.Abs(hero.Row - 2) + Math.Abs(hero.Col - 2));
			int row = hero.Row;
			TapSquare(row + 1, hero.Col);
			Assert.Equal(row + 1, hero.Row);
		}

		[Fact]
		public void WhatTheHeroPicksUpAfterContinueGoesWithItOutOfTheDungeon()
		{
			// the hero next to the stairs and to a scroll left on the board; picked up, saved again
			ContinueInSavedDungeon(level => HeroAloneAt(level, 5, 7)["Squares"][4][7]["Item"] = SavedDrop(4, 7, new GameCardItem(XQConsts.ItemCardTypes.ScrollTeleport, 0), null));
			TapSquare(4, 7);
			Assert.Contains(PlayerHero.Items, i => i.ItemType == XQConsts.ItemCardTypes.ScrollTeleport);
			Assert.NotNull(Find<GameItemDetailsDialog>());
			CloseDialogs();
			// Saving and continuing again shows the picked-up scroll is kept in the save.
			SaveAndExit();
			ContinueAdventure();
			BackOutside();
			Assert.Contains(PlayerHero.Items, i => i.ItemType == XQConsts.ItemCardTypes.ScrollTeleport);
		}

		[Fact]
		public void AnEquipmentDropRestoredFromTheSaveShowsItsDetailsWhenPickedUp()
		{
			// an enemy's equipment drop next to the hero
			ContinueInSavedDungeon(level => HeroAloneAt(level, 3, 2)["Squares"][3][3]["Item"] = SavedDrop(3, 3, null, new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior, true)));
			TapSquare(3, 3);
			Assert.NotNull(GameDriver.Find<GameEquipmentDetailsDialog>());
		}

		[Fact]
		public void AnEnemyStoppedByATrapDoesNotAttackFromAfar()
		{
			// the goblin on the hero's row, the hidden trap between them
			ContinueInSavedDungeon(level =>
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
			Assert.True(GameDriver.Until(() => Layer.IsPlayerTurn() || Find<GameAttackDialog>() != null));
			// The goblin stops on the trap's square, halfway between column 5 and the hero at
			// column 1.
			Assert.Equal(new[] { 3, 3 }, new[] { goblin.Row, goblin.Col });
			Assert.Null(Find<GameAttackDialog>());
			Assert.Equal(hero.GetMaxHealthPoints(), hero.CurrentHealthPoints);
		}

		[Fact]
		public void APathGoesRoundATrapTheHeroHasFound()
		{
			// Squares[3][3] holds the trap. Once it is visible, the path from (3, 2) to (3, 4)
			// goes round it: the trap stays and the hero keeps full health.
			ContinueInSavedDungeon(level => HeroAloneAt(level, 3, 2)["Squares"][3][3]["Item"]["IsVisibleToHeroes"] = true);
			Hero hero = PlayerHero;
			TapSquare(3, 4);
			Assert.Equal(new[] { 3, 4 }, new[] { hero.Row, hero.Col });
			Assert.NotNull(XQGameContext.Lvl.Squares[3][3].Item);
			Assert.Equal(hero.GetMaxHealthPoints(), hero.CurrentHealthPoints);
		}

		[Fact]
		public void TheKeyFoundInASideDungeonOpensItsLockedChestAndTheArmoryHoldsEquipment()
		{
			// the first dungeon of portal 1 is the side dungeon with the key, its locked chest and the armory
			ContinueInSavedDungeon(level => HeroAloneAt(level, 1, 7), save => save["PortalsQuests"][0]["DungeonsFileNames"][0] = "Q021_dungeonside1");
			Hero hero = PlayerHero;
			LevelItem chest = XQGameContext.Lvl.Squares[1][8].Item;
			// without its key, the locked chest next to the hero is not offered and a tap on it does nothing
			Assert.Equal(LevelSquare.HighlightStatuses.None, XQGameContext.Lvl.Squares[1][8].HighlightStatus);
			TapSquare(1, 8);
			Assert.False(chest.HasBeenSearched);
			Assert.Null(Find<BaseDialog>());
			TapSquare(2, 5);
			TapSquare(2, 4);
			Assert.Contains(hero.Items, i => i.KeyType == 3);
			Assert.NotNull(Find<GameItemDetailsDialog>());
			CloseDialogs();
			EndTurn();
			TapSquare(1, 7);
			Assert.Equal(3, chest.RequiredKeyType);
			TapSquare(1, 8);
			Assert.True(chest.HasBeenSearched);
			// Opening the chest uses up the key.
			Assert.DoesNotContain(hero.Items, i => i.KeyType == 3);
			// The searched chest stays on its square.
			Assert.Same(chest, XQGameContext.Lvl.Squares[1][8].Item);
			Assert.NotNull(Find<BaseDialog>());
			CloseDialogs();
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
