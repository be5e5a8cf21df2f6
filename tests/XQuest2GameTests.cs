/*
 * Drives XQuest 2 end to end, from a fresh data directory and a real MainActivity, through the
 * game's own scenes, by tapping buttons and board squares via GameDriver and waiting on frames.
 * Most tests reach a dungeon through EnterDrawnDungeon, which saves a hand-built map into the save
 * slot and restarts the app so the game loads it as a continued dungeon. Press, CloseHelp,
 * TapSquare and Confirm are the shared input steps, and each clears any help panel so a tap is not
 * swallowed by it. The tests read XQContext and XQGameContext directly, so they share static game
 * state and run inside the "XQuest2" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Scenes.Game.Panels;
using Zenvodor.XQuest2Base.Scenes.Main;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using G = Zenvodor.Tests.GameDriver;

namespace Zenvodor.Tests
{
	/// <summary>XQuest 2's dungeon jobs, played from the program's start through the game's own screens.</summary>
	[Collection("XQuest2")]
	public class XQuest2GameTests : IDisposable
	{
		private Zenvodor.XQuest2Lite.MonoDroid.MainActivity activity;

		/// <summary>
		/// Each test gets its own data directory and a freshly created game, and waits until the
		/// main menu scene is running before the test body starts.
		/// </summary>
		public XQuest2GameTests()
		{
			G.NewDataDir();
			activity = new Zenvodor.XQuest2Lite.MonoDroid.MainActivity();
			activity.PerformCreate(null);
			G.Start(activity.Game);
			Assert.NotNull(G.WaitForScene<MainScene>());
		}

		public void Dispose()
		{
			activity.Game.Dispose();
		}

		// The app starts again on the same data and the game is continued from its save slot.
		private void ContinueSavedGame()
		{
			Restart();
			Press(XRes.mainMenuAdventure);
			G.WaitForScene<Zenvodor.XQuest2Base.Scenes.MainSlots.MainSlotsScene>();
			Press(XRes.stdContinue);
		}

		// Android kills the app and starts it again on the same data.
		private void Restart()
		{
			// The old game is disposed before the new activity is created, so only one game is
			// driven at a time; the data directory is not reset, so the save slot carries over.
			activity.Game.Dispose();
			activity = new Zenvodor.XQuest2Lite.MonoDroid.MainActivity();
			activity.PerformCreate(null);
			G.Start(activity.Game);
			Assert.NotNull(G.WaitForScene<MainScene>());
		}

		/// <summary>
		/// Icon buttons have no title, so they are matched by reading the private OnButtonTap
		/// delegate through reflection and checking whether any handler in its invocation list has
		/// this method name.
		/// </summary>
		private static bool Hooks(CCControlButton b, string handler)
		{
			var field = typeof(CCControlButton).GetField("OnButtonTap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			var tap = (Delegate)field.GetValue(b);
			return tap != null && tap.GetInvocationList().Any(x => x.Method.Name == handler);
		}

		// Taps the shown button with this title (or, for icon buttons, hooked to this handler).
		internal static void Press(string text)
		{
			// The 10-frame wait lets a scene or dialog that has just opened finish laying out its
			// buttons before they are searched.
			G.Frames(10);
			CloseHelp();
			// A button matches only while enabled, by its bitmap-font title or by the name of its
			// tap handler, so Press accepts either an XRes string or a handler name such as
			// "pauseButton_OnButtonTap".
			Func<CCControlButton, bool> match = b => b.Enabled && ((b.TitleLabel as CCLabelBMFont)?.Text == text || Hooks(b, text));
			G.Until(() => G.Find(match) != null, 10);
			var button = G.Find(match);
			// On failure the message lists every button in the running scene with (hidden) or
			// (off) marks, plus the shown Dialog and Panel node types, to show what was on screen
			// instead.
			Assert.True(button != null, "no button " + text + " in " + CCDirector.SharedDirector.RunningScene + ": " + string.Join("|", G.Nodes(CCDirector.SharedDirector.RunningScene).OfType<CCControlButton>().Select(b => (b.TitleLabel as CCLabelBMFont)?.Text + (G.IsShown(b) ? "" : "(hidden)") + (b.Enabled ? "" : "(off)"))) + " nodes " + string.Join(",", G.Nodes(CCDirector.SharedDirector.RunningScene).Where(G.IsShown).Select(n => n.GetType().Name).Where(n => n.Contains("Dialog") || n.Contains("Panel")).Distinct()));
			G.Tap(button);
			G.Frames(3);
		}

		// A help message closes on a tap anywhere (once it has been shown for a moment).
		internal static void CloseHelp()
		{
			// Each pass that still finds a help panel waits 5 frames before tapping near the
			// bottom-left corner, because the panel only closes once it has been shown for a
			// moment; the pass returns true only once no panel is left.
			G.Until(() =>
			{
				if (G.Find<GameHelpPanel>() == null)
					return true;
				G.Frames(5);
				G.Tap(new CCPoint(5, 5));
				return false;
			}, 20);
		}

		/// <summary>
		/// Adventure, then Normal mode, then the intro's Begin button, together start a new game
		/// and land on the quest hub.
		/// </summary>
		private static void ToQuestHub()
		{
			Press(XRes.mainMenuAdventure);
			G.WaitForScene<Zenvodor.XQuest2Base.Scenes.ModeSelection.ModeSelectionScene>();
			Press(XRes.modeNormal);
			G.WaitForScene<Zenvodor.XQuest2Base.Scenes.Intro.IntroScene>();
			Press(XRes.introBegin);
			Assert.NotNull(G.WaitForScene<QuestHubScene>());
		}

		/// <summary>
		/// The start panel is closed by a tap anywhere; the layer is captured before that tap, and
		/// the later help check covers a help message that opens once the panel is gone.
		/// </summary>
		internal static GameLayer StartDungeon()
		{
			Assert.NotNull(G.WaitForScene<GameScene>());
			Assert.True(G.Until(() => G.Find<GameStartPanel>() != null));
			var layer = G.Find<GameLayer>();
			G.Frames(10);
			G.Tap(new CCPoint(5, 5));
			Assert.True(G.Until(() => G.Find<GameStartPanel>() == null));
			G.Frames(5);
			CloseHelp();
			return layer;
		}

		/// <summary>
		/// A drawn dungeon (rows 0-4, cols 0-8; even = squares): a 3x3 room at (0,0) with the first hero at (0,0) and the
		/// second at (4,0), optionally a goblin at (0,2) and a hidden trap at (2,0); a chest at (4,4); a door at (2,5) to a
		/// corridor square (2,6) and the exit at (2,8).
		/// </summary>
		internal static EditorLevelInfo DrawnLevel(bool goblin, bool trap, int turnsLimit = 0)
		{
			var map = new List<List<MapItem>>();
			for (int r = 0; r < 5; r++)
				map.Add(Enumerable.Range(0, 9).Select(c => new MapItem()).ToList());
			// A tile item's WCols and HRows give its size in squares, so size 3 on cell (0,0)
			// makes the whole 3x3 room.
			Func<string, int, MapItem> tile = (name, size) => new MapItem { Tile = new EditorItem { ItemType = EditorItem.EditorItemTypes.Tile, Name = name, WCols = size, HRows = size } };
			Action<int, int, EditorItem.EditorItemTypes, string> put = (r, c, type, name) => map[r][c].Item = new EditorItem { ItemType = type, Name = name, WCols = 1, HRows = 1 };
			map[0][0] = tile("tile1_01", 3);
			map[2][6] = tile("tile001", 1);
			map[2][8] = tile("tile001", 1);
			put(0, 5, EditorItem.EditorItemTypes.Item, "awall_h_05");
			put(4, 5, EditorItem.EditorItemTypes.Item, "awall_h_05");
			put(2, 5, EditorItem.EditorItemTypes.Item, "door01");
			put(2, 8, EditorItem.EditorItemTypes.Item, "exit01");
			put(4, 4, EditorItem.EditorItemTypes.Item, "chest01");
			put(0, 0, EditorItem.EditorItemTypes.Character, "start01");
			put(4, 0, EditorItem.EditorItemTypes.Character, "start02");
			if (goblin)
				put(0, 2, EditorItem.EditorItemTypes.Character, "goblin_warrior");
			if (trap)
				put(2, 0, EditorItem.EditorItemTypes.Item, "trap_dmg");
			var level = new EditorLevelInfo { MapItems = map, TurnsLimit = turnsLimit };
			// An English title and description are added so the screens that show the dungeon's
			// name have text to show.
			level.TranslatedItems.Add(new EditorQuestTranslatedData { CultureId = "en", Title = "Drawn dungeon", Description = "A drawn dungeon." });
			return level;
		}

		// Through the real screens to the quest hub of a new game; then the save slot keeps, as Save and Exit would, the
		// dungeon begun on the drawn map (with this team), and the app, started again, continues it.
		private GameLayer EnterDrawnDungeon(EditorLevelInfo levelInfo, params XQConsts.HeroesTypes[] team)
		{
			ToQuestHub();
			// With a team given, the quest status is rebuilt around those slot heroes, in the
			// given order, so HeroAt(0) and HeroAt(1) follow that order; First throws if the slot
			// has no hero of a listed type.
			if (team.Length > 0)
				XQContext.CreateNewQuestStatus(XQContext.Slot.CurrentQuestStatus.Quest, team.Select(t => XQContext.Slot.Heroes.First(h => h.HeroType == t)).ToList());
			return ContinueDrawnDungeon(levelInfo);
		}

		private GameLayer ContinueDrawnDungeon(EditorLevelInfo levelInfo)
		{
			// The Level is built and saved here without any scene: the next dungeon number is
			// reserved, the board is set up for a new game and its first player turn is begun, and
			// then it is prepared for saving.
			XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo = levelInfo;
			XQContext.CreateNewDungeonStatus(XQContext.Slot.CurrentQuestStatus.GetNextDungeonNumber());
			var level = new Level(null, new CCRect(0, 0, 800, 480));
			level.InitNewGame();
			level.BeginPlayerTurn(false);
			// PrepareForSave runs before the level is stored and the slot is written, so the file
			// holds the board as it stands at the start of that first turn.
			level.PrepareForSave();
			XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Level = level;
			XQContext.SaveCurrentSlot();
			// Restarting and continuing makes the game itself load the dungeon from the save slot,
			// which is the path a player takes to resume a saved dungeon.
			ContinueSavedGame();
			return StartDungeon();
		}

		private static Hero HeroAt(int i)
		{
			// Index 0 is the hero placed on start01 at (0,0) and index 1 the hero on start02 at
			// (4,0).
			return XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes[i];
		}

		internal static void TapSquare(int row, int col)
		{
			CloseHelp();
			Level level = XQGameContext.Lvl;
			// The X origin of the square at grid column 2 gives the distance from one square to
			// the next, since squares sit on even grid indices.
			float step = LevelHelper.GetTileLocation(0, 2, 1, 1).Origin.X;
			// Grid (row, col) becomes the centre of its square in level-node space, with rows
			// running down along negative Y; for example, row 4, col 2 gives (1.5 * step, -2.5 *
			// step), which is then turned into a world point to tap.
			G.Tap(G.ToWorld(level.LevelNode, new CCPoint((col / 2 + 0.5f) * step, -(row / 2 + 0.5f) * step)));
			// The tap may start a walk, so the method waits until no character is moving before it
			// returns.
			G.Until(() => !level.IsAnyCharacterMoving(), 20);
			G.Frames(3);
			CloseHelp();
		}

		// Waits for a dialog and taps its button once its roll is shown.
		internal static T Confirm<T>(string button) where T : CCNode
		{
			Assert.True(G.Until(() => G.Find<T>() != null, 10), "no " + typeof(T).Name);
			var dialog = G.Find<T>();
			// The 30 frames give the dialog time to show its dice roll before it is closed.
			G.Frames(30);
			Press(button);
			// The dialog counts as closed once it is detached from its parent; it is returned so
			// the test can read its roll afterwards.
			Assert.True(G.Until(() => dialog.Parent == null, 10));
			CloseHelp();
			return dialog;
		}

		[Fact]
		public void EntersTheFirstDungeonFromTheQuestHub()
		{
			ToQuestHub();
			Press(XRes.questHubMenuEnter);
			var layer = StartDungeon();
			Assert.NotNull(XQGameContext.Lvl);
			// At least two heroes must be playing after entering the first dungeon of a new game.
			Assert.True(XQGameContext.Lvl.Heroes.Count(h => h.IsPlaying) >= 2);
		}

		[Fact]
		public void SelectsAHeroMovesItAndEndsTheTurnAndTheEnemyTakesItsTurn()
		{
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: true, trap: false));
			var second = HeroAt(1);
			// On the drawn map the second hero stands at (4,0), so a tap on that square selects
			// it.
			TapSquare(4, 0);
			Assert.Same(second, layer.SelectedHero);

			TapSquare(4, 2);
			Assert.Equal(new[] { 4, 2 }, new[] { second.Row, second.Col });

			Press(XRes.gameActionEndTurn);
			Assert.Equal(XQConsts.GameStatuses.CpuTurn, layer.Status);
			// the goblin walks up to a hero and attacks: the attack dialog rolls the dice
			Confirm<GameAttackDialog>(XRes.stdClose);
			Assert.True(G.Until(() => layer.IsPlayerTurn(), 20));
			// One enemy turn has passed, so the level's turn counter has moved from 0 to 1.
			Assert.Equal(1, XQGameContext.Lvl.CurrentTurn);
		}

		[Fact]
		public void AttacksAnAdjacentEnemyAndTheDiceDecideTheDamage()
		{
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: true, trap: false));
			var goblin = XQGameContext.Lvl.Enemies.Single();
			int health = goblin.CurrentHealthPoints;
			Assert.True(HeroAt(0) == layer.SelectedHero, "sel " + layer.SelectedHero + " st " + layer.Status + " h0 " + HeroAt(0).Row + "," + HeroAt(0).Col + " " + HeroAt(0).Status + " nodes " + string.Join(",", G.Nodes(CCDirector.SharedDirector.RunningScene).Where(G.IsShown).Select(n => n.GetType().Name).Where(n => n.Contains("Dialog") || n.Contains("Panel")).Distinct()));

			// The goblin at (0,2) is next to the first hero at (0,0), so the tap is an attack
			// rather than a move.
			TapSquare(0, 2);
			var dialog = Confirm<GameAttackDialog>(XRes.stdClose);

			// Damage is attack minus defense, never below zero, and health never goes below zero;
			// for example, health 2 with attack 3 and defense 1 leaves 0.
			Assert.Equal(Math.Max(0, health - Math.Max(0, dialog.AttackResult - dialog.DefenseResult)), goblin.CurrentHealthPoints);
			// One attack uses up the hero's attack or search action for the turn.
			Assert.False(HeroAt(0).HasAttackOrSearchActions());
		}

		[Fact]
		public void CastsASpellOnAnEnemyAndTheSpellDiceDecideItsEffect()
		{
			// The team is given as warrior and wizard, so the wizard is the second hero, at (4,0).
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: true, trap: false), XQConsts.HeroesTypes.warrior, XQConsts.HeroesTypes.wizard);
			var wizard = HeroAt(1);
			var goblin = XQGameContext.Lvl.Enemies.Single();
			int health = goblin.CurrentHealthPoints;
			TapSquare(4, 0);
			Assert.Same(wizard, layer.SelectedHero);

			Press(XRes.gameActionSpells);
			// The test takes the first castable spell and taps the first cell of the spell list,
			// expecting the two to be the same spell.
			var spell = wizard.GetCastableSpells().First();
			G.Frames(10);
			CloseHelp();
			G.Tap(G.Find<CCTableViewCell>());
			G.Frames(10);
			// After a spell is picked, the goblin's square at (0,2) must be highlighted as a spell
			// target.
			Assert.True(LevelSquare.HighlightStatuses.Spell == XQGameContext.Lvl.Squares[0][2].HighlightStatus, spell.SpellType + " mp " + wizard.CurrentMagicPoints + "/" + spell.MagicCost + " " + XQGameContext.Lvl.Squares[0][2].HighlightStatus);
			TapSquare(0, 2);
			var dialog = Confirm<GameSpellDiceDialog>(XRes.stdOK);

			Assert.True(goblin.CurrentHealthPoints <= health);
			// The goblin loses health exactly when the spell dice result is above zero.
			Assert.Equal(health > goblin.CurrentHealthPoints, dialog.SpellDiceResult > 0);
		}

		// What a room search finds is the first NextDouble of the dungeon's random source (nothing else draws one).
		private class SearchRoll : Random
		{
			/// <summary>
			/// The value returned by every NextDouble call on this source.
			/// </summary>
			public double Value;

			public override double NextDouble()
			{
				return Value;
			}
		}

		[Fact]
		public void SearchesTheRoomFindsAnItemAndUsesItFromTheInventory()
		{
			EnterDrawnDungeon(DrawnLevel(goblin: false, trap: false));
			var hero = HeroAt(0);
			// The stub replaces the dungeon's random source only while the Search button is
			// pressed; the finally block puts back a new Random even if Press fails.
			XQGameContext.Rnd = new SearchRoll { Value = 76.4 / 101 }; // the double movement card's band for a hero without luck
			try
			{
				Press(XRes.gameActionSearch);
			}
			finally
			{
				XQGameContext.Rnd = new Random();
			}
			var found = Confirm<GameItemDetailsDialog>(XRes.stdOK);
			Assert.Equal(XQConsts.ItemCardTypes.DoubleMovement, ((GameCardItem)found.Item).ItemType);
			// The found card goes into the searching hero's inventory as its only item.
			Assert.Same(found.Item, hero.Items.Single());

			int steps = hero.CurrentMovementSteps;
			// The inventory button is an icon, so it is found by its tap handler's name.
			Press("btnInventory_OnButtonTap");
			G.Frames(10);
			CloseHelp();
			G.Tap(G.Find<CCTableViewCell>());
			G.Frames(5);
			Assert.Empty(hero.Items);
			// Using the card takes it out of the inventory and adds the hero's maximum movement
			// points to the steps it has left.
			Assert.Equal(steps + hero.GetMaxMovementPoints(), hero.CurrentMovementSteps);
		}

		// The second hero selected, the goblin is out of its reach: a tap on it shows it in the enemy's panel.
		[Fact]
		public void TheHerosAndTheEnemysPanelsOpenTheirCharacterDetails()
		{
			EnterDrawnDungeon(DrawnLevel(goblin: true, trap: false));
			var goblin = XQGameContext.Lvl.Enemies.Single();
			TapSquare(4, 0);
			TapSquare(0, 2);
			foreach (LevelCharacter character in new LevelCharacter[] { HeroAt(1), goblin })
			{
				// Each character has its own info panel, found by the character it shows.
				var panel = G.Find<GameCharInfoPanel>(p => p.Character == character);
				G.Tap(G.Nodes(panel).OfType<CCControlButton>().First(b => Hooks(b, "btnDetails_OnButtonTap")));
				// The details dialog is closed by its cancel handler, and it must have shown the
				// same character as the panel it was opened from.
				Assert.Same(character, Confirm<GameCharInfoDialog>("btnCancel_OnButtonTap").Character);
			}
		}

		// The hero's room corner, closed by a chest at (2,0), has one free neighbour (0,2), which both skeletons head for.
		[Fact]
		public void AfterTheEnemiesTurnNoTwoPlayingCharactersShareASquare()
		{
			var map = DrawnLevel(goblin: false, trap: false);
			// A chest at (2,0) blocks the hero's way down, and skeletons are placed at (0,4) and
			// (2,4).
			map.MapItems[2][0].Item = new EditorItem { ItemType = EditorItem.EditorItemTypes.Item, Name = "chest01", WCols = 1, HRows = 1 };
			foreach (int row in new[] { 0, 2 })
				map.MapItems[row][4].Item = new EditorItem { ItemType = EditorItem.EditorItemTypes.Character, Name = "skeleton_warrior", WCols = 1, HRows = 1 };
			var layer = EnterDrawnDungeon(map, XQConsts.HeroesTypes.warrior);

			Press(XRes.gameActionEndTurn);
			Assert.True(G.Until(() =>
			{
				// Any attack dialog that opens during the enemies' turn is confirmed so their turn
				// can go on; the wait gives up after 60.
				if (G.Find<GameAttackDialog>() != null)
					Confirm<GameAttackDialog>(XRes.stdClose);
				return layer.IsPlayerTurn();
			}, 60));
			// Each square is encoded as row * 100 + col; (0,2) becomes 2, which must be held by
			// one of the characters, and a duplicate code would mean two characters share a
			// square.
			var squares = XQGameContext.Lvl.Enemies.Where(e => e.IsPlaying).Select(e => e.Row * 100 + e.Col).Append(HeroAt(0).Row * 100 + HeroAt(0).Col).ToList();
			Assert.Contains(2, squares);
			Assert.Equal(squares.Count, squares.Distinct().Count());
		}

		[Fact]
		public void SearchRevealsAHiddenTrapWhichTheHeroDisarms()
		{
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: false, trap: true));
			Assert.Same(HeroAt(0), layer.SelectedHero);
			// While hidden, the trap square at (2,0) still shows as a plain movement target.
			Assert.Equal(LevelSquare.HighlightStatuses.Movement, XQGameContext.Lvl.Squares[2][0].HighlightStatus);

			Press(XRes.gameActionSearch);
			G.Frames(10);
			// A search may also find an item, whose dialog has to be closed before the turn can be
			// ended.
			if (G.Find<GameItemDetailsDialog>() != null)
				Confirm<GameItemDetailsDialog>(XRes.stdOK);
			Press(XRes.gameActionEndTurn);
			// The test waits for turn 1 with the first hero selected again, at which point the
			// trap the search revealed has become a disarm target.
			Assert.True(G.Until(() => XQGameContext.Lvl.CurrentTurn == 1 && layer.IsPlayerTurn() && layer.SelectedHero == HeroAt(0), 20));
			Assert.Equal(LevelSquare.HighlightStatuses.Disarm, XQGameContext.Lvl.Squares[2][0].HighlightStatus);
			TapSquare(2, 0);
			var dialog = Confirm<GameTrapDisarmDialog>(XRes.stdOK);

			bool removed = XQGameContext.Lvl.Squares[2][0].Item == null;
			// The trap item leaves the square exactly when the disarm result is Disarm or Explode.
			Assert.Equal(dialog.DisarmResult == XQConsts.DisarmDiceResult.Disarm || dialog.DisarmResult == XQConsts.DisarmDiceResult.Explode, removed);
		}

		[Fact]
		public void PausesAndResumesThenSavesAndExitsAndTheSaveContinuesFromTheSlots()
		{
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: false, trap: false));
			TapSquare(4, 0);
			// The second hero is moved to (4,2) so that the restored position can be checked after
			// the save is loaded.
			TapSquare(4, 2);
			Press("pauseButton_OnButtonTap");
			Press(XRes.gameMenuResume);
			Assert.Null(G.Find<GamePauseDialog>());
			Assert.True(layer.IsPlayerTurn());

			Press("pauseButton_OnButtonTap");
			Press(XRes.gameMenuSaveAndExit);
			Assert.NotNull(G.WaitForScene<MainScene>());

			ContinueSavedGame();
			StartDungeon();
			Assert.Equal(new[] { 4, 2 }, new[] { HeroAt(1).Row, HeroAt(1).Col });
		}

		[Fact]
		public void ExitsWithoutSavingAndAbandonsADungeon()
		{
			EnterDrawnDungeon(DrawnLevel(goblin: false, trap: false));
			Press("pauseButton_OnButtonTap");
			Press(XRes.gameMenuExitWithoutSave);
			Assert.NotNull(G.WaitForScene<MainScene>());
			// Exiting without saving clears the slot's playing dungeon.
			Assert.Null(XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus);

			Press(XRes.mainMenuAdventure);
			G.WaitForScene<Zenvodor.XQuest2Base.Scenes.MainSlots.MainSlotsScene>();
			Press(XRes.stdContinue);
			G.WaitForScene<QuestHubScene>();
			// The quest hub is reached through the slots' Continue button, and then a new drawn
			// dungeon is begun there to be abandoned.
			ContinueDrawnDungeon(DrawnLevel(goblin: false, trap: false));
			Press("pauseButton_OnButtonTap");
			Press(XRes.gameMenuAbandonDungeon);
			Press(XRes.stdConfirm);
			Assert.True(G.WaitForScene<QuestHubScene>(10) != null, "at " + CCDirector.SharedDirector.RunningScene + " " + string.Join(",", G.Nodes(CCDirector.SharedDirector.RunningScene).Where(G.IsShown).Select(n => n.GetType().Name).Where(n => n.Contains("Dialog") || n.Contains("Panel")).Distinct()));
			Assert.Null(XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus);
			// An abandoned dungeon does not count as completed.
			Assert.Equal(0, XQContext.Slot.CurrentQuestStatus.LastCompletedDungeonNumber);
		}

		// Both heroes walk through the door to the exit (as many turns as their moves need).
		internal static void WalkOutOfTheDrawnDungeon(GameLayer layer)
		{
			// There are at most 6 rounds, stopping early once the game is no longer playing; each
			// round moves every playing hero and then ends the turn if it is still the player's.
			for (int turn = 0; turn < 6 && layer.IsGamePlaying(); turn++)
			{
				foreach (var hero in XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes)
				{
					if (!hero.IsPlaying || !layer.IsGamePlaying())
						continue;
					TapSquare(hero.Row, hero.Col);
					var level = XQGameContext.Lvl;
					// The candidates run from the exit back towards the room, so each hero goes to
					// the square closest to the exit that it can reach this turn; if none is
					// highlighted, it stays where it is.
					var target = new[] { new[] { 2, 8 }, new[] { 2, 6 }, new[] { 2, 4 }, new[] { 2, 2 } }
						.FirstOrDefault(p => level.Squares[p[0]][p[1]].HighlightStatus == LevelSquare.HighlightStatuses.Movement);
					if (target != null)
						TapSquare(target[0], target[1]);
				}
				if (layer.IsPlayerTurn())
				{
					Press(XRes.gameActionEndTurn);
					// The wait ends at the next player turn or as soon as the game stops playing,
					// as it does once the heroes are out.
					G.Until(() => layer.IsPlayerTurn() || !layer.IsGamePlaying(), 20);
				}
			}
			Assert.Equal(XQConsts.GameStatuses.GameComplete, layer.Status);
		}

		[Fact]
		public void WinsADungeonByTheExitAndGoesBackToTheQuestHub()
		{
			var layer = EnterDrawnDungeon(DrawnLevel(goblin: false, trap: false));
			WalkOutOfTheDrawnDungeon(layer);
			Confirm<GameResultDialog>(XRes.stdClose);
			Assert.NotNull(G.WaitForScene<QuestHubScene>());
			// Winning the first dungeon of the quest records it as the last completed one.
			Assert.Equal(1, XQContext.Slot.CurrentQuestStatus.LastCompletedDungeonNumber);
		}

		[Fact]
		public void LosesADungeonAtTheTurnLimitAndRetriesFromTheLastSave()
		{
			// With a turn limit of 1, ending the first turn loses the dungeon.
			EnterDrawnDungeon(DrawnLevel(goblin: false, trap: false, turnsLimit: 1));
			Press("pauseButton_OnButtonTap");
			// Saving and exiting first gives the result dialog a last save to reload.
			Press(XRes.gameMenuSaveAndExit);
			Assert.NotNull(G.WaitForScene<MainScene>());
			ContinueSavedGame();
			var layer = StartDungeon();
			Press(XRes.gameActionEndTurn);
			Assert.Equal(XQConsts.GameStatuses.GameOver, layer.Status);
			Confirm<GameResultDialog>(XRes.gameReloadLastSave);
			var retried = StartDungeon();
			Assert.True(retried.IsPlayerTurn());
			// The reload starts the saved dungeon again at turn 0 and on the player's turn.
			Assert.Equal(0, XQGameContext.Lvl.CurrentTurn);

			// the retried dungeon runs its music check again: music that stops is started again
			CocosDenshion.CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
			G.Frames(40);
			Assert.True(CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying());
		}

		// Plays each dungeon of the quest (on the drawn map) to its exit; the last one leads to the quest result screen.
		private void PlayQuestToItsResult(string questFileName, int heroes)
		{
			ToQuestHub();
			// The quest is looked up by file name among the quests of every location and started
			// with the first given number of enabled slot heroes.
			var quest = QuestsHelper.GetLocations().SelectMany(QuestsHelper.GetQuestsByLocation).First(q => q.FileName == questFileName);
			XQContext.CreateNewQuestStatus(quest, XQContext.GetSlotEnabledHeroes().Take(heroes).ToList());
			// Every dungeon in the quest's level list is replaced by the drawn map, so each one
			// can be won by walking to the exit.
			for (int dungeon = 1; dungeon <= quest.QuestInfo.LevelsFileNames.Count; dungeon++)
			{
				WalkOutOfTheDrawnDungeon(ContinueDrawnDungeon(DrawnLevel(goblin: false, trap: false)));
				Confirm<GameResultDialog>(XRes.stdClose);
			}
			Assert.True(G.WaitForScene<Zenvodor.XQuest2Base.Scenes.QuestResult.QuestResultScene>() != null, "at " + CCDirector.SharedDirector.RunningScene + " done " + XQContext.Slot.CompletedQuestStatuses.Count);
		}

		[Fact]
		public void TheLastQuestEndsWithTheQuestResultAndTheEndScene()
		{
			PlayQuestToItsResult("Q032_Backtotheabyss", 2);
			// This quest's result screen has no score label.
			Assert.Null(G.Find<CCLabelBMFont>(l => l.Text == XRes.resultScore + ":"));
			Press("OnBackButtonTap");
			Assert.NotNull(G.WaitForScene<Zenvodor.XQuest2Base.Scenes.EndGame.EndGameScene>());
			// its four pictures follow one another, then its Back button leads to the main menu
			var pictures = new HashSet<CCNode>();
			// The end scene's pictures are Background nodes tagged 100; the set gathers each one
			// seen until four distinct ones have appeared, or the wait of 60 runs out.
			G.Until(() =>
			{
				pictures.UnionWith(G.Nodes(CCDirector.SharedDirector.RunningScene).OfType<Zenvodor.XQuest2Base.Scenes.Controls.Background>().Where(b => b.Tag == 100));
				return pictures.Count == 4;
			}, 60);
			Assert.Equal(4, pictures.Count);
			Press("OnBackButtonTap");
			Assert.NotNull(G.WaitForScene<MainScene>());
		}

		[Fact]
		public void AnArenaQuestShowsItsScoreAndSubmitsItToTheLeaderboard()
		{
			var log = new System.IO.StringWriter();
			var stdout = Console.Out;
			// Console output is captured while the quest is played so the leaderboard submission
			// line can be checked afterwards; the finally block puts the console back.
			Console.SetOut(log);
			try
			{
				PlayQuestToItsResult("Q036_TheGuildArena-Levels1-4", 1);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			var title = G.Find<CCLabelBMFont>(l => l.Text == XRes.resultScore + ":");
			Assert.NotNull(title);
			// The score's value is the next bitmap-font label after the "score:" title in the
			// title's parent.
			var score = G.Nodes(title.Parent).OfType<CCLabelBMFont>().SkipWhile(l => l != title).ElementAt(1).Text;
			// Thousands separators are stripped from the shown score before it is compared with
			// the logged submission.
			Assert.Contains("score " + score.Replace(",", "") + " submitted to LEADERBOARD_ID_ARENA_LEVELS_1_4", log.ToString());
			Press("OnBackButtonTap");
			// Leaving an arena quest's result screen goes to the city scene.
			Assert.NotNull(G.WaitForScene<Zenvodor.XQuest2Base.Scenes.City.CityScene>());
		}
	}
}
