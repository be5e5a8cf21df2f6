/*
 * End-to-end tests that play XQuest Rogue's game screen by tapping nodes, ticking frames and
 * reading back the live game objects. Most tests set the shared dice-less setting, start an
 * adventure, enter a dungeon, then rewrite the saved slot's JSON through ContinueChangedSave
 * before acting. After a rewrite they fetch the hero and level again from Layer and XQGameContext
 * rather than keep the objects they held before. The helpers EnemyNextTo, WalkTo, Shows and
 * ActionButton build on the shared driver calls. Static state that outlives a test, such as
 * XQGameContext.Rnd and Console.Out, is put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.EndGame;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Newtonsoft.Json.Linq;

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest Rogue's game screen, the dungeon's jobs: dice, spells, traps, loot, inventory, the hero's sheets,
	/// the way back to the base and the crystals; the shop's other jobs.
	/// </summary>
	public partial class RogueGameTests
	{
		/// <summary>
		/// Returns the action bar's CCControlButton at the given index, counted in child order. As
		/// these tests use it, index 1 searches and index 2 opens the inventory.
		/// </summary>
		private static CCControlButton ActionButton(int index)
		{
			return Find<GameActionBarPanel>().Children.OfType<CCControlButton>().ElementAt(index);
		}

		// the level's enemy, a goblin warrior with the given life, next to the hero in the saved adventure
		private Enemy EnemyNextTo(Hero hero, int healthPoints)
		{
			// The position is read from the hero passed in, before the save is rewritten, because
			// the target square is hero.Col + 1 in the same row.
			int row = hero.Row, col = hero.Col + 1;
			ContinueChangedSave(slot =>
			{
				// Single throws unless the saved level holds exactly one enemy, so the helper
				// needs a level with one enemy in its save.
				JObject enemy = (JObject)SavedLevel(slot)["Enemies"].Single();
				enemy["EnemyType"] = (int)XQConsts.EnemiesTypes.goblin_warrior;
				enemy["Row"] = row;
				enemy["Col"] = col;
				// Base and current life get the same value, so the enemy starts unhurt with
				// exactly healthPoints.
				enemy["BaseHealthPoints"] = enemy["CurrentHealthPoints"] = healthPoints;
			});
			TapSquare(hero.Row, hero.Col);
			// The enemy is looked up by position in the reloaded level, so callers get the object
			// the running game now uses.
			return XQGameContext.Lvl.Enemies.Single(e => e.Row == row && e.Col == col);
		}

		[Fact]
		public void TheHeroAttacksWithTheDiceDialogAndTheRollDecidesTheDamage()
		{
			// IsDiceLess is shared settings state, so every test sets it. False sends the attack
			// through the dice dialog.
			XQContext.Settings.IsDiceLess = false;
			StartAdventure();
			EnterDungeon(2, 2);
			Hero hero = (Hero)Layer.SelectedHero;
			Enemy enemy = EnemyNextTo(hero, 100);
			// The hero is fetched again because EnemyNextTo reloaded the save.
			hero = (Hero)Layer.SelectedHero;

			TapSquare(enemy.Row, enemy.Col);
			CloseHelp();
			GameAttackDialog dice = Find<GameAttackDialog>();
			// The dialog shows exactly two dice panels.
			Assert.Equal(2, GameDriver.Nodes(dice).OfType<GameDicePanel>().Count(GameDriver.IsShown));
			// Frames pass so the roll settles before the dialog closes and its results are read.
			Tick(5);
			TapButton(dice, "Close");
			Assert.Null(Find<GameAttackDialog>());
			// Damage is attack minus defence, never below zero. For example, 5 against 2 leaves 97
			// life, and 2 against 5 leaves 100.
			Assert.Equal(100 - Math.Max(0, dice.AttackResult - dice.DefenseResult), enemy.CurrentHealthPoints);
			// One attack uses up the hero's attack for the turn.
			Assert.False(hero.IsAttackAllowed());
		}

		[Fact]
		public void DiceLessTheAttackIsResolvedAtOnceWithTheSameDiceAndNoDialog()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			Hero hero = (Hero)Layer.SelectedHero;
			Enemy enemy = EnemyNextTo(hero, 100);
			hero = (Hero)Layer.SelectedHero;
			var attackDice = hero.GetCurrentAttackDices(enemy);
			// The dice are read before the script is installed, so the script can be sized from
			// them. It holds twenty more ones than there are defence dice, so any extra draws
			// still read as ones.
			int defenceDice = enemy.GetCurrentDefenseDices(hero).Count;

			// every attack die shows a six, every defence die a one (no defence point)
			XQGameContext.Rnd = new XQuest2ScriptedDice(Enumerable.Repeat(6, attackDice.Count).Concat(Enumerable.Repeat(1, defenceDice + 20)).ToArray());
			// The finally block puts back a fresh Random, so the scripted sequence cannot leak
			// into later tests even if the tap throws.
			try
			{
				TapSquare(enemy.Row, enemy.Col);
			}
			finally
			{
				XQGameContext.Rnd = new Random();
			}

			Assert.Null(Find<GameAttackDialog>());
			// With every die on six, the expected points come from the die colours: green counts
			// 2, red or violet 3, any other 1. One green plus two red gives 8.
			int attack = attackDice.Sum(c => c == XQConsts.DiceColors.Green ? 2 : c == XQConsts.DiceColors.Red || c == XQConsts.DiceColors.Violet ? 3 : 1);
			// This guards the subtraction on the next line. With fixed defence 2 and attack 8, the
			// enemy drops from 100 to 94.
			Assert.True(attack > enemy.GetCurrentDefenseFixed());
			Assert.Equal(100 - (attack - enemy.GetCurrentDefenseFixed()), enemy.CurrentHealthPoints);
			Assert.False(hero.IsAttackAllowed());
		}

		[Fact]
		public void AWizardCastsASpellFromTheActionBarPayingItsMagic()
		{
			XQContext.Settings.IsDiceLess = false;
			StartAdventure(XQConsts.HeroesTypes.wizard);
			EnterDungeon(2, 2);
			Hero hero = (Hero)Layer.SelectedHero;
			Enemy enemy = EnemyNextTo(hero, 100);
			hero = (Hero)Layer.SelectedHero;
			int magic = hero.CurrentMagicPoints;

			// The spell buttons come after the first three action buttons, and the first one that
			// is visible and enabled is used.
			CCControlButton spellButton = Find<GameActionBarPanel>().Children.OfType<CCControlButton>().Skip(3).First(b => b.Visible && b.Enabled);
			TapNode(spellButton);
			Tick(1);
			// A spell that needs a target highlights the enemy's square. Otherwise the cast
			// already happened on the button tap.
			if (XQGameContext.Lvl.Squares[enemy.Row][enemy.Col].HighlightStatus == LevelSquare.HighlightStatuses.Spell)
				TapSquare(enemy.Row, enemy.Col);
			// The spell dice dialog appears only for some casts, so it is rolled and confirmed
			// only when it is present.
			if (Find<GameSpellDiceDialog>() != null)
			{
				Tick(5);
				TapButton(Find<GameSpellDiceDialog>(), "OK");
			}
			// Exactly one spell is counted in the quest stats.
			Assert.Equal(1, XQContext.Slot.QuestStatus.Stats.SpellsUsed);
			Assert.True(hero.CurrentMagicPoints < magic);
		}

		[Fact]
		public void ASearchShowsATrapNextToTheHeroAndTheDisarmDialogRollsForIt()
		{
			XQContext.Settings.IsDiceLess = false;
			StartAdventure();
			EnterDungeon(2, 2);
			// Every enemy is cleared from the saved level before the search.
			ContinueChangedSave(slot => SavedLevel(slot)["Enemies"] = new JArray());
			Level level = XQGameContext.Lvl;

			// a search shows the trap next to the hero; next turn the disarm dialog rolls for it
			TapNode(ActionButton(1));
			Tick(1);
			// The test relies on the level entered at 2,2 holding a trap on square 3,3.
			Assert.True(level.Squares[3][3].Item.IsVisibleToHeroes);
			EndTurn();
			// The Disarm highlight is checked only after the turn has ended.
			Assert.Equal(LevelSquare.HighlightStatuses.Disarm, level.Squares[3][3].HighlightStatus);
			TapSquare(3, 3);
			GameTrapDisarmDialog disarm = Find<GameTrapDisarmDialog>();
			Assert.NotNull(disarm);
			Tick(5);
			TapButton(disarm, "OK");
			Assert.Null(Find<GameTrapDisarmDialog>());
			// The trap stays on the board exactly when the roll was neither Success nor Explode.
			Assert.Equal(disarm.DisarmResult != XQConsts.DisarmDiceResult.Success && disarm.DisarmResult != XQConsts.DisarmDiceResult.Explode, level.Squares[3][3].Item != null);

		}

		[Fact]
		public void AnUnseenTrapSpringsOnTheHeroWalkingOnIt()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			Level level = EnterDungeon(2, 2);
			Hero hero = (Hero)Layer.SelectedHero;
			int health = hero.CurrentHealthPoints;
			TapSquare(3, 3);
			// Stepping on the unseen trap costs one life, removes the trap and ends the hero's
			// movement.
			Assert.Equal(health - 1, hero.CurrentHealthPoints);
			Assert.Null(level.Squares[3][3].Item);
			Assert.False(hero.IsMovementAllowed());
		}

		[Fact]
		public void LootLeftOnTheBoardShowsItsDetailsWhenPickedUp()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			// a chest left on the board with the card, as the level's DropItem leaves one
			ContinueChangedSave(slot => SavedLevel(slot)["Squares"][2][3]["Item"] = new JObject { ["ItemType"] = (int)XQConsts.LevelItemTypes.chest, ["ImagePath"] = "chest_drop",
				["Row"] = 2, ["Col"] = 3, ["HeightRows"] = 1, ["WidthCols"] = 1, ["DroppedItem"] = Saved(new GameCardItem(XQConsts.ItemCardTypes.AddLifePointsA, 0)), ["IsVisibleToHeroes"] = true });
			Level level = XQGameContext.Lvl;
			Hero hero = (Hero)Layer.SelectedHero;
			int items = hero.Items.Count;
			// Tapping the hero marks the neighbouring chest for a search.
			TapSquare(2, 2);
			Assert.Equal(LevelSquare.HighlightStatuses.Search, level.Squares[2][3].HighlightStatus);

			TapSquare(2, 3);
			Assert.NotNull(Find<GameItemDetailsDialog>());
			// Picking up the chest adds its one card and opens the item's details. The square
			// empties once the dialogs close.
			Assert.Equal(items + 1, hero.Items.Count);
			CloseDialogs();
			Assert.Null(Find<GameItemDetailsDialog>());
			Assert.Null(level.Squares[2][3].Item);
		}

		[Fact]
		public void EquipmentFoundInASearchedArmoryShowsItsDetails()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			ContinueChangedSave(slot => SavedLevel(slot)["Squares"][2][3]["Item"] = new JObject { ["ItemType"] = (int)XQConsts.LevelItemTypes.armory,
				["ImagePath"] = "armory01", ["Row"] = 2, ["Col"] = 3, ["HeightRows"] = 1, ["WidthCols"] = 1, ["IsVisibleToHeroes"] = true });
			// The count is taken before the search so the one new equipment can be checked. Its
			// name is the one shown in the dialog.
			int equipments = XQContext.Slot.LevelStatus.Equipments.Count;

			TapSquare(2, 2);
			TapSquare(2, 3);
			GameEquipmentDetailsDialog details = Find<GameEquipmentDetailsDialog>();
			Assert.NotNull(details);
			Assert.Equal(equipments + 1, XQContext.Slot.LevelStatus.Equipments.Count);
			Assert.Contains(All(details).OfType<CCLabelBMFont>(), l => l.Text == XQContext.Slot.LevelStatus.Equipments.Last().Name);
			CloseDialogs();
			Assert.Null(Find<GameEquipmentDetailsDialog>());
		}

		[Fact]
		public void TheInventoryUsesDropsAndEquips()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			ContinueChangedSave(slot =>
			{
				foreach (JObject saved in SavedHeroes(slot))
				{
					saved["Items"] = new JArray(Saved(new GameCardItem(XQConsts.ItemCardTypes.AddLifePointsA, 0)), Saved(new GameCardItem(XQConsts.ItemCardTypes.AddMagicPointsA, 0)));
					// With life at 1, using the life card must raise it.
					saved["CurrentHealthPoints"] = 1;
				}
				((JArray)slot["QuestStatus"]["LevelStatus"]["Equipments"]).Add(Saved(new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior, true)));
			});
			Level level = XQGameContext.Lvl;
			Hero hero = (Hero)Layer.SelectedHero;

			TapNode(ActionButton(2));
			CloseHelp();
			GameInventoryDialog inventory = Find<GameInventoryDialog>();
			// Use acts on the selected card, here the life card, leaving one item.
			TapButton(inventory, "Use");
			Assert.True(hero.CurrentHealthPoints > 1);
			Assert.Single(hero.Items);
			TapButton(inventory, "Drop");
			Assert.Empty(hero.Items);
			// Dropping the last item leaves it on the hero's own square as the square item's
			// DroppedItem.
			Assert.Equal(XQConsts.ItemCardTypes.AddMagicPointsA, level.Squares[hero.Row][hero.Col].Item.DroppedItem.ItemType);

			TapButton(inventory, "Equipment");
			GameItemsListPanel list = GameDriver.Nodes(inventory).OfType<GameItemsListPanel>().First();
			// The shown cards are snapshotted with ToList, then tapped in turn until an Equip
			// button is shown. Cards after that are skipped.
			foreach (CCControlButton card in GameDriver.Nodes(list).OfType<CCControlButton>().Where(GameDriver.IsShown).ToList())
				if (!GameDriver.Nodes(inventory).OfType<CCControlButton>().Any(b => GameDriver.IsShown(b) && Title(b) == "Equip"))
					TapNode(card);
			TapButton(inventory, "Equip");
			Assert.True(hero.IsEquipped(XQContext.Slot.LevelStatus.Equipments.Last()));
		}

		[Fact]
		public void TheHeroIconOpensTheCharacterSheetOrAfterALevelUpTheLevelUpDialog()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			Hero hero = (Hero)Layer.SelectedHero;
			CharIconPanel icon = GameDriver.Nodes(Find<GameActionBarPanel>()).OfType<CharIconPanel>().First();

			// The icon panel's first button opens the character sheet while no level-up is
			// pending.
			TapNode(GameDriver.Nodes(icon).OfType<CCControlButton>().First());
			CloseHelp();
			Assert.NotNull(Find<GameCharInfoDialog>());
			TapButton(Find<GameCharInfoDialog>(), "Close");
			Assert.Null(Find<GameCharInfoDialog>());

			ContinueChangedSave(slot =>
			{
				foreach (JObject saved in SavedHeroes(slot))
				{
					saved["CurrentXP"] = hero.NextLevelRequiredXP;
					saved["CharLevel"] = 2;
					// HasIncreasedLevel makes the same icon open the level-up dialog instead, and
					// opening it clears the flag.
					saved["HasIncreasedLevel"] = true;
				}
			});
			hero = (Hero)Layer.SelectedHero;
			Assert.Equal(2, hero.CharLevel);
			TapNode(GameDriver.Nodes(Find<GameActionBarPanel>()).OfType<CharIconPanel>().SelectMany(p => GameDriver.Nodes(p)).OfType<CCControlButton>().First());
			Assert.NotNull(Find<GameLevelUpDialog>());
			Assert.False(hero.HasIncreasedLevel);
			TapButton(Find<GameLevelUpDialog>(), "Close");
			Assert.Null(Find<GameLevelUpDialog>());
		}

		// moves the selected hero to the square, over as many turns as it takes
		private static void WalkTo(int row, int col)
		{
			Level level = XQGameContext.Lvl;
			LevelCharacter hero = Layer.SelectedHero;
			// Gives up after four turns without failing, so callers check the position or the
			// result themselves.
			for (int turn = 0; turn < 4 && !(hero.Row == row && hero.Col == col); turn++)
			{
				// Picks the Movement-highlighted square closest to the target by row plus column
				// distance. For target 5,8, squares 3,8 and 4,7 both score 2, and the stable
				// OrderBy keeps the one that comes first row by row.
				LevelSquare next = level.Squares.SelectMany(r => r).Where(q => q.HighlightStatus == LevelSquare.HighlightStatuses.Movement)
					.OrderBy(q => Math.Abs(q.Row - row) + Math.Abs(q.Col - col)).FirstOrDefault();
				// With no square highlighted, FirstOrDefault returns null and the turn is only
				// ended.
				if (next != null)
					TapSquare(next.Row, next.Col);
				if (!(hero.Row == row && hero.Col == col) && Layer.IsPlayerTurn())
					EndTurn();
			}
		}

		private static bool Shows(string text)
		{
			// Checks for an exact text match on any shown bitmap-font label anywhere under Layer.
			return All(Layer).OfType<CCLabelBMFont>().Any(l => GameDriver.IsShown(l) && l.Text == text);
		}

		[Fact]
		public void AfterAGameOverRestartBeginsANewAdventureWithTheSameHero()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure(XQConsts.HeroesTypes.cleric);
			// The XP is read before the rewrite because the rewrite's lambda uses it.
			long xp = ((Hero)Layer.SelectedHero).NextLevelRequiredXP;
			ContinueChangedSave(slot =>
			{
				foreach (JObject saved in SavedHeroes(slot))
				{
					saved["CurrentXP"] = xp;
					saved["CharLevel"] = 2;
					saved["CurrentHealthPoints"] = 1;
				}
				// A hero with one life on a trap square is killed by the next step, which brings
				// up the game-over dialog.
				SaveTrap(slot, 2, 2);
			});
			Hero hero = (Hero)Layer.SelectedHero;
			TapSquare(2, 2);
			Tick(5);
			TapButton(Find<GameOverDialog>(), "Restart");
			Tick(5);
			Hero newHero = (Hero)Layer.SelectedHero;
			Assert.NotSame(hero, newHero);
			Assert.Equal(XQConsts.HeroesTypes.cleric, newHero.HeroType);
			// Restart keeps the hero type but starts again at level 1 in the initial outdoor
			// quest.
			Assert.Equal(1, newHero.CharLevel);
			Assert.Equal(XQConsts.QuestTypes.OutdoorInitial, XQContext.Slot.QuestStatus.QuestType);
		}

		[Fact]
		public void FromTheMenuTheGameReturnsToBaseAndSavesAndExitsWithInterstitialsPausesResumesAndAGameOverLeadsBackToTheMenu()
		{
			// a save from outside a level (as a new adventure's), whose hero has a scroll of teleport
			StartAdventure();
			ContinueChangedSave(slot =>
			{
				// Removing the level and clearing HasSavedLevelStatus makes the save look like one
				// made outside any level.
				slot["QuestStatus"]["LevelStatus"]["Level"] = null;
				slot["HasSavedLevelStatus"] = false;
				((JArray)slot["QuestStatus"]["LevelStatus"]["Heroes"][0]["Items"]).Add(Saved(new GameCardItem(XQConsts.ItemCardTypes.ScrollTeleport, 0)));
			});
			// Console output is captured so the ad log lines can be counted. It is restored in the
			// finally block.
			TextWriter output = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				// Main-menu buttons are CDControlButtons found by their bitmap-font title.
				Func<string, CDControlButton> menuButton = text => GameDriver.Find<CDControlButton>(b => (b.TitleLabel as CCLabelBMFont)?.Text == text);

				// a scroll of teleport takes the party back to the base: the camp is built anew, after an interstitial
				TapNode(ActionButton(2));
				CloseHelp();
				GameInventoryDialog inventory = Find<GameInventoryDialog>();
				string scroll = new GameCardItem(XQConsts.ItemCardTypes.ScrollTeleport, 0).Name;
				// Cards are tapped until the scroll's name shows, which means the scroll is
				// selected.
				foreach (CCControlButton card in All(All(inventory).OfType<GameItemsListPanel>().First()).OfType<CCControlButton>().Where(GameDriver.IsShown).ToList())
					if (!All(inventory).OfType<CCLabelBMFont>().Any(l => GameDriver.IsShown(l) && l.Text == scroll))
						TapNode(card);
				TapButton(inventory, "Use");
				// The confirmation dialog is the layer's newest child.
				TapButton(Layer.Children.Last(), "Confirm");
				Tick(5);
				Assert.Contains("[Ads] interstitial", log.ToString());
				Assert.Equal(XQConsts.QuestTypes.OutdoorInitial, XQContext.Slot.QuestStatus.QuestType);
				Assert.DoesNotContain(((Hero)Layer.SelectedHero).Items, i => i.ItemType == XQConsts.ItemCardTypes.ScrollTeleport);
				TapSquare(2, 2);

				// The pause button is the layer's first CCControlButton child.
				CCControlButton pause = Layer.Children.OfType<CCControlButton>().First();
				TapNode(pause);
				TapButton(Find<GamePauseDialog>(), "Resume");
				Assert.Null(Find<GamePauseDialog>());
				Assert.True(Layer.IsGamePlaying());
				TapNode(pause);
				TapButton(Find<GamePauseDialog>(), "Save and exit");
				Assert.NotNull(GameDriver.WaitForScene<MainScene>());
				GameDriver.Frames(20);
				// Splitting on the marker gives one more piece than there are matches, so the two
				// interstitials are the teleport and the save-and-exit.
				Assert.Equal(2, log.ToString().Split("[Ads] interstitial").Length - 1);
				Assert.True(XQContext.Slots.HasLoadableSlot);

				// the saved hero with one life left next to an unseen trap
				ChangeSave(slot =>
				{
					foreach (JObject saved in SavedHeroes(slot))
						saved["CurrentHealthPoints"] = 1;
					SaveTrap(slot, 2, 3);
				});
				// ChangeSave, not ContinueChangedSave, is used because the game is already back at
				// the main menu.
				GameDriver.Tap(menuButton(XRes.mainMenuContinueAdventure));
				Assert.NotNull(GameDriver.WaitForScene<GameScene>());
				Tick(3);
				CloseHelp();
				Hero hero = (Hero)Layer.SelectedHero;
				Assert.Equal(new[] { 2, 2 }, new[] { hero.Row, hero.Col });
				TapSquare(2, 3);
				Tick(5);
				TapButton(Find<GameOverDialog>(), "Back to menu");
				Assert.NotNull(GameDriver.WaitForScene<MainScene>());
				// After a game over there is no slot left to continue.
				Assert.False(XQContext.Slots.HasLoadableSlot);
			}
			finally
			{
				Console.SetOut(output);
			}
		}

		[Fact]
		public void TheCrystalOfAPrimaryDungeonOpensTheNextPortal()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			// The square at 4,8 leads into the primary dungeon.
			Level level = EnterDungeon(4, 8);
			Assert.Equal(XQConsts.QuestTypes.DungeonPrimary, XQContext.Slot.QuestStatus.QuestType);
			Assert.False(XQContext.IsPortalOpen(2));
			ContinueChangedSave(slot =>
			{
				SavedLevel(slot)["Enemies"] = new JArray();
				// The trap square at 3,3 is cleared along with the enemies, so the walk to the
				// exit is not stopped.
				SavedLevel(slot)["Squares"][3][3]["Item"] = null;
			});
			WalkTo(5, 8);
			Tick(5);
			CloseHelp();
			level = XQGameContext.Lvl;
			// Reaching 5,8 moves the party on to the dungeon's second level.
			Assert.Equal(2, XQContext.Slot.QuestStatus.LevelStatus.LevelNumber);

			TapSquare(2, 3);
			// Searching from 2,3 into 2,4 finds the crystal.
			TapSquare(2, 4);
			CloseDialogs();
			Assert.True(level.HasFoundCrystal);
			EndTurn();
			// Leaving with the crystal brings up the result dialog and opens portal 2.
			WalkTo(5, 8);
			Tick(5);
			GameResultDialog result = Find<GameResultDialog>();
			Assert.True(Shows(XRes.gameResultPortalOpen));
			Assert.True(XQContext.IsPortalOpen(2));
			TapButton(result, "Back to base");
			Tick(5);
			Assert.Equal(XQConsts.QuestTypes.OutdoorInitial, XQContext.Slot.QuestStatus.QuestType);
		}

		[Fact]
		public void WithEveryCrystalTheLastPortalLeadsToTheFinalDungeonWhoseEndShowsTheEndScene()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			// Marks every crystal from 1 to PORTAL_CRYSTALS_COUNT as completed, so the last portal
			// at 5,9 opens.
			ContinueChangedSave(slot => slot["GemStatuses"] = new JArray(Enumerable.Range(1, XQConsts.PORTAL_CRYSTALS_COUNT).Select(id => new JObject { ["GemId"] = id, ["IsCompleted"] = true })));
			WalkTo(4, 9);
			TapSquare(5, 9);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			Assert.Equal(XQConsts.QuestTypes.OutdoorFinal, XQContext.Slot.QuestStatus.QuestType);
			TapSquare(4, 8);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			CloseHelp();
			Assert.Equal(XQConsts.QuestTypes.DungeonFinal, XQContext.Slot.QuestStatus.QuestType);

			// Removing the boss from the saved enemies lets the walk to the exit end the game.
			ContinueChangedSave(slot => SavedLevel(slot)["Enemies"].Single(e => (bool)e["IsBoss"]).Remove());
			WalkTo(5, 8);
			Assert.NotNull(GameDriver.WaitForScene<EndGameScene>());

			// its four pictures follow one another, then its Back button appears and leads to the main menu
			var pictures = new System.Collections.Generic.HashSet<CCNode>();
			GameDriver.Until(() =>
			{
				// The pictures are collected across frames because they are shown one after
				// another. Waiting stops at four, or after 60 tries.
				pictures.UnionWith(GameDriver.Nodes(CCDirector.SharedDirector.RunningScene).OfType<Background>().Where(b => b.Tag == 100));
				return pictures.Count == 4;
			}, 60);
			Assert.Equal(4, pictures.Count);
			Assert.True(GameDriver.Until(() => GameDriver.Find<CDControlButton>(b => (b.TitleLabel as CCLabelBMFont)?.Text == XRes.stdBack) != null, 60));
			TapButton(XRes.stdBack);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		[Fact]
		public void TheShopsSellTheHerosThingsRefuseAFullInventoryAndSellSpells()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure(XQConsts.HeroesTypes.wizard);
			// The inventory is filled to its maximum so that buying must be refused.
			int items = Layer.SelectedHero.GetCurrentMaxItemsCount();
			ContinueChangedSave(slot =>
			{
				slot["QuestStatus"]["LevelStatus"]["PlayerGold"] = 1000;
				foreach (JObject saved in SavedHeroes(slot))
					saved["Items"] = new JArray(Enumerable.Range(0, items).Select(i => Saved(new GameCardItem(XQConsts.ItemCardTypes.AddLifePointsA, 0))));
			});
			Hero hero = (Hero)Layer.SelectedHero;
			WalkTo(2, 7);
			TapSquare(1, 7);
			GameShopDialog shop = Find<GameShopDialog>();
			TapNode(All(shop).OfType<CCControlButton>().Last(b => GameDriver.IsShown(b) && Title(b) == "Buy"));
			Assert.Equal(items, hero.Items.Count);
			// The refused purchase leaves the gold untouched.
			Assert.Equal(1000, XQContext.Slot.LevelStatus.PlayerGold);
			Assert.True(Shows(XRes.gameShopInventoryFull));

			TapButton(shop, "Sell");
			// The last shown Sell button sells one item, and the gold rises above 1000.
			TapNode(All(shop).OfType<CCControlButton>().Last(b => GameDriver.IsShown(b) && Title(b) == "Sell"));
			Tick(1);
			Assert.Equal(items - 1, hero.Items.Count);
			Assert.True(XQContext.Slot.LevelStatus.PlayerGold > 1000);
			// The shown button with a blank title closes the shop.
			TapNode(All(shop).OfType<CCControlButton>().First(b => GameDriver.IsShown(b) && Title(b).Trim() == ""));
			Tick(1);
			Assert.Null(Find<GameShopDialog>());

			int gold = XQContext.Slot.LevelStatus.PlayerGold;
			int spells = XQContext.Slot.LevelStatus.Spells.Count;
			EndTurn();
			WalkTo(2, 9);
			TapSquare(1, 9);
			shop = Find<GameShopDialog>();
			GameItemsListPanel list = All(shop).OfType<GameItemsListPanel>().First();
			// Cards are tapped until a spell's details panel is shown, which means a spell is
			// selected before Buy.
			foreach (CCControlButton card in All(list).OfType<CCControlButton>().Where(GameDriver.IsShown).ToList())
				if (!All(shop).OfType<GameSpellDetailsPanel>().Any(GameDriver.IsShown))
					TapNode(card);
			TapNode(All(shop).OfType<CCControlButton>().Last(b => GameDriver.IsShown(b) && Title(b) == "Buy"));
			Assert.Equal(spells + 1, XQContext.Slot.LevelStatus.Spells.Count);
			Assert.True(XQContext.Slot.LevelStatus.PlayerGold < gold);
		}
	}
}
