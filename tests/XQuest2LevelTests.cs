/*
 * Tests the dungeon board's rules on a Level built straight from a hand-made map, with no game
 * scenes, by filling the static XQContext with fresh settings, a slot, a quest with a 3-turn limit
 * and two heroes (warrior, elf). Each test calls NewBoard, which also makes the new Level the
 * current XQGameContext.Lvl, and then calls Level methods directly, checking square highlights,
 * character positions and turns. Because that context is static, the class shares the "XQuest2"
 * collection, so its tests do not run in parallel with the game tests.
 */
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest 2 dungeon board: movement, attack, traps, search, turns, save/restore, and the shipped quest files.
	/// Map (rows 0-4, cols 0-8; even = squares, odd = separators):
	///   a 3x3 room at (0,0) with heroes at (0,0) and (4,0), a goblin at (0,2), a hidden trap at (4,2), a chest at (4,4);
	///   a door at (2,5) and walls at (0,5), (4,5) on its right side; corridor squares at (0,6), (2,6), (2,8).
	/// </summary>
	[Collection("XQuest2")]
	public class XQuest2LevelTests
	{
		/// <summary>
		/// The view rectangle given to every Level these tests build or restore.
		/// </summary>
		private static readonly CCRect View = new CCRect(0, 0, 800, 480);

		private static MapItem Tile(string name, int size)
		{
			return new MapItem { Tile = new EditorItem { ItemType = EditorItem.EditorItemTypes.Tile, Name = name, WCols = size, HRows = size } };
		}

		private static void Put(List<List<MapItem>> map, int row, int col, EditorItem.EditorItemTypes type, string name)
		{
			map[row][col].Item = new EditorItem { ItemType = type, Name = name, WCols = 1, HRows = 1 };
		}

		/// <summary>
		/// The level info and the heroes go into the static context before the Level is built,
		/// since the Level is given only a null parent and the view.
		/// </summary>
		private static Level NewBoard(out DungeonStatus dungeon)
		{
			var map = new List<List<MapItem>>();
			for (int r = 0; r < 5; r++)
				map.Add(Enumerable.Range(0, 9).Select(c => new MapItem()).ToList());
			map[0][0] = Tile("tile1_01", 3);
			map[0][6] = Tile("tile001", 1);
			map[2][6] = Tile("tile001", 1);
			map[2][8] = Tile("tile001", 1);
			Put(map, 0, 5, EditorItem.EditorItemTypes.Item, "awall_h_05");
			Put(map, 4, 5, EditorItem.EditorItemTypes.Item, "awall_h_05");
			Put(map, 2, 5, EditorItem.EditorItemTypes.Item, "door01");
			Put(map, 4, 2, EditorItem.EditorItemTypes.Item, "trap_dmg");
			Put(map, 4, 4, EditorItem.EditorItemTypes.Item, "chest01");
			Put(map, 0, 0, EditorItem.EditorItemTypes.Character, "start01");
			Put(map, 4, 0, EditorItem.EditorItemTypes.Character, "start02");
			Put(map, 0, 2, EditorItem.EditorItemTypes.Character, "goblin_warrior");

			XQContext.Settings = new GameSettings();
			XQContext.Slot = new SaveSlotStatus();
			XQContext.Slot.CurrentQuestStatus = new QuestStatus();
			XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo = new EditorLevelInfo { MapItems = map, TurnsLimit = 3 };
			dungeon = new DungeonStatus();
			dungeon.Heroes.Add(new Hero(XQConsts.HeroesTypes.warrior));
			dungeon.Heroes.Add(new Hero(XQConsts.HeroesTypes.elf));
			XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus = dungeon;

			var level = new Level(null, View);
			level.InitNewGame();
			dungeon.Level = level;
			XQGameContext.Lvl = level;
			return level;
		}

		private static LevelSquare.HighlightStatuses At(Level level, int row, int col)
		{
			return level.Squares[row][col].HighlightStatus;
		}

		[Fact]
		public void MovesStopAtWallsAndRangeAttacksOnlyAdjacentEnemiesAndAKilledEnemyFreesItsSquare()
		{
			var level = NewBoard(out var dungeon);
			var first = dungeon.Heroes[0];
			var goblin = level.Enemies.Single();
			level.BeginPlayerTurn(false);
			// Four steps reach (2,6) through the door, but not (0,6), which needs five steps
			// around the wall.
			first.CurrentMovementSteps = 4;

			level.HighlightPlayerActions(first);

			Assert.Equal(LevelSquare.HighlightStatuses.Attack, At(level, 0, 2));
			Assert.Equal(LevelSquare.HighlightStatuses.Movement, At(level, 2, 6));   // through the door, 4 steps
			Assert.Equal(LevelSquare.HighlightStatuses.None, At(level, 0, 6));       // behind the wall: 5 steps round
			Assert.Equal(LevelSquare.HighlightStatuses.None, At(level, 4, 0));       // an ally stands there
			Assert.Equal(LevelSquare.HighlightStatuses.None, At(level, 4, 4));       // the chest is not walkable
			Assert.Equal(4, level.Squares[2][6].HighlightPath.Count);

			level.HighlightPlayerActions(dungeon.Heroes[1]);
			// The elf at (4,0) is not next to the goblin at (0,2), so the goblin's square is no
			// attack target for it.
			Assert.NotEqual(LevelSquare.HighlightStatuses.Attack, At(level, 0, 2));

			// With 100 damage RemoveCharacterLife returns true, and the dead goblin's square
			// becomes a place to move to.
			Assert.True(level.RemoveCharacterLife(goblin, first, 100));
			level.HighlightPlayerActions(first);
			Assert.Equal(LevelCharacter.CharStatuses.Dead, goblin.Status);
			Assert.Equal(LevelSquare.HighlightStatuses.Movement, At(level, 0, 2));
		}

		[Fact]
		public void AHeroWalksSquareBySquareOverTimeAndAHiddenTrapOnItsWayHurtsItAndIsUsedUp()
		{
			var level = NewBoard(out var dungeon);
			var second = dungeon.Heroes[1];
			var scene = new CCScene();
			// The level node is put into a running scene so its move actions advance as the
			// director's main loop is stepped.
			scene.AddChild(level.LevelNode);
			CCDirector.SharedDirector.RunWithScene(scene);
			CCDirector.SharedDirector.MainLoop(0);
			level.BeginPlayerTurn(false);
			int health = second.CurrentHealthPoints;

			level.HighlightPlayerActions(second);
			level.MoveCharacter(second, level.Squares[4][2]);
			Assert.True(level.IsAnyCharacterMoving());
			// Frames of 0.1 s, up to 30 of them, give the walk at most 3 seconds to finish.
			for (int frame = 0; frame < 30 && level.IsAnyCharacterMoving(); frame++)
				CCDirector.SharedDirector.MainLoop(0.1f);

			Assert.False(level.IsAnyCharacterMoving());
			Assert.Equal(new[] { 4, 2 }, new[] { second.Row, second.Col });
			// The hidden trap at (4,2) costs exactly one health point and is removed from its
			// square.
			Assert.Equal(health - 1, second.CurrentHealthPoints);
			Assert.Null(level.Squares[4][2].Item);
		}

		[Fact]
		public void EndingTheTurnCountsItAndTakesTheActionsUntilTheNextTurn()
		{
			var level = NewBoard(out var dungeon);
			var first = dungeon.Heroes[0];
			level.BeginPlayerTurn(false);
			Assert.True(first.HasAttackOrSearchActions());
			Assert.Equal(3, level.TurnsLimit);

			level.EndPlayerTurn();

			Assert.Equal(1, level.CurrentTurn);
			// After the turn ends, the hero has neither an action nor movement left until
			// BeginPlayerTurn is called again.
			Assert.False(first.HasAttackOrSearchActions());
			Assert.False(first.IsMovementAllowed());

			level.BeginPlayerTurn(false);
			Assert.True(first.HasAttackOrSearchActions());
		}

		[Fact]
		public void ASavedBoardIsRestoredWithItsTurnEnemiesAndFoundTraps()
		{
			var level = NewBoard(out var dungeon);
			level.BeginPlayerTurn(false);
			// The elf at (4,0) searches, which finds the hidden trap at (4,2) next to it.
			level.SearchSecrets(dungeon.Heroes[1]);
			level.EndPlayerTurn();
			level.PrepareForSave();

			// An XML round trip of the dungeon status stands for a save and a load; the copy
			// becomes the playing dungeon before it is restored.
			var copy = ObjectHelper<DungeonStatus>.XmlClone(dungeon);
			XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus = copy;
			// The restore runs in this order: the status first, then the level with the view, then
			// the saved game's setup, then a new player turn.
			copy.InitAfterLoad();
			copy.Level.InitAfterLoad(null, View);
			copy.Level.InitSavedGame();
			copy.Level.BeginPlayerTurn(false);

			Assert.Equal(1, copy.Level.CurrentTurn);
			var goblin = copy.Level.Enemies.Single();
			Assert.Equal(new[] { 0, 2 }, new[] { goblin.Row, goblin.Col });
			Assert.Equal(LevelCharacter.CharStatuses.Normal, goblin.Status);
			copy.Level.HighlightPlayerActions(copy.Heroes[1]);
			// The trap found before the save stays found, so it is a disarm target for the elf.
			Assert.Equal(LevelSquare.HighlightStatuses.Disarm, At(copy.Level, 4, 2));
			copy.Level.HighlightPlayerActions(copy.Heroes[0]);
			Assert.Equal(LevelSquare.HighlightStatuses.Attack, At(copy.Level, 0, 2));
		}

		[Fact]
		public void EveryCampaignQuestShipsItsQuestAndLevelFilesAndTheFirstDungeonIsGeneratedWithHeroesAndAnExit()
		{
			NewBoard(out var dungeon);
			// The first level of the intro quest is loaded from the shipped files into the same
			// context and generated into a new Level.
			XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo = LevelHelper.LoadLevel("Q001_IntroQuest", 1);
			var generated = new Level(null, View);
			generated.InitNewGame();
			Assert.Contains(generated.Squares.SelectMany(x => x), x => x.Item != null && x.Item.ItemType == XQConsts.LevelItemTypes.exit);
			// Each hero must stand on a square (even row and col) that is visible to the heroes.
			Assert.All(dungeon.Heroes, x => Assert.True(x.Row % 2 == 0 && x.Col % 2 == 0 && generated.Squares[x.Row][x.Col].IsVisibleToHeroes));


			foreach (var quest in QuestsHelper.GetAllQuests())
			{
				// Spaces are removed from a quest's file name to get the folder that its quest.txt
				// and level files are loaded from.
				var info = LevelHelper.LoadQuest(quest.FileName.Replace(" ", ""), "quest.txt");
				Assert.False(string.IsNullOrEmpty(info.GetCurrentTranslatedData().Title), quest.FileName);
				Assert.NotEmpty(info.LevelsFileNames);
				for (int n = 1; n <= info.LevelsFileNames.Count; n++)
				{
					var level = LevelHelper.LoadLevel(quest.FileName.Replace(" ", ""), n);
					// Every shipped level must have autogeneration options and a title in the
					// current translation.
					Assert.NotNull(level.AutogenOptions);
					Assert.False(string.IsNullOrEmpty(level.GetCurrentTranslatedData().Title), quest.FileName);
				}
			}
		}
	}
}
