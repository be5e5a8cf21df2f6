using System;
using System.IO;
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.Tests
{
	[Collection("Director")]
	public class RogueGameTests : IDisposable
	{
		private readonly string previousDataDir;
		private readonly string dataDir;

		public RogueGameTests()
		{
			previousDataDir = Environment.GetEnvironmentVariable("ZENVODOR_DATA_DIR");
			dataDir = Path.Combine(Path.GetTempPath(), "rogue-game-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", dataDir);
			CCDrawManager.SetDesignResolutionSize(1280, 720, CCResolutionPolicy.FixedHeight);
			CCDirector.SharedDirector.ResetSceneStack();
			XQContext.Initialize();
		}

		public void Dispose()
		{
			CCDirector.SharedDirector.ResetSceneStack();
			XQContext.Slot = null;
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", previousDataDir);
			try { Directory.Delete(dataDir, true); } catch { }
		}

		private static void Tick(float seconds)
		{
			for (float t = 0; t < seconds; t += 0.1f)
				CCDirector.SharedDirector.MainLoop(0.1f);
		}

		private static void Tap(CCPoint p)
		{
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Began);
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Ended);
			Tick(0.3f);
		}

		private static void TapSquare(int row, int col)
		{
			Level level = XQGameContext.Lvl;
			CCPoint origin = level.LevelNode.ConvertToNodeSpace(new CCPoint(0, 0));
			Tap(new CCPoint(col * LevelHelper.tileSizePx + 32 - origin.X, -row * LevelHelper.tileSizePx - 32 - origin.Y));
			Tick(3);
		}

		private static GameLayer Layer
		{
			get { return (GameLayer)CCDirector.SharedDirector.RunningScene.Children[0]; }
		}

		private static T Find<T>() where T : CCNode
		{
			return Layer.Children.OfType<T>().LastOrDefault();
		}

		private static void CloseHelp()
		{
			for (int i = 0; i < 10 && Find<GameHelpPanel>() != null; i++)
			{
				Tick(1);
				if (Find<GameHelpPanel>() != null)
					Tap(new CCPoint(640, 700));
			}
			Tick(1);
		}

		private static void Dump()
		{
			Level level = XQGameContext.Lvl;
			foreach (var row in level.Squares)
				Console.WriteLine(string.Concat(row.Select(s => s.Character != null ? "H" : s.Item != null ? s.Item.ItemType.ToString().Substring(0,1) : s.Tile == null ? "?" : s.Tile.TileType == XQConsts.LevelTileTypes.empty ? "#" : s.HighlightStatus != LevelSquare.HighlightStatuses.None ? "*" : ".")));
			foreach (var n in CCDirector.SharedDirector.RunningScene.Children[0].Children)
				Console.WriteLine("  child " + n.GetType().Name);
		}

		[Fact]
		public void Explore()
		{
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, XQConsts.HeroesTypes.fighter, 1);
			XQContext.SaveCurrentSlot();
			CCDirector.SharedDirector.RunWithScene(new GameScene());
			Tick(2);
			Level level = XQGameContext.Lvl;
			Assert.NotNull(level);
			Dump();
			CloseHelp();
			TapSquare(2, 2);
			Dump();
			TapSquare(1, 1);
			Dump();
		}
	}
}
