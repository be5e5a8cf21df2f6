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
	/// <summary>
	/// XQuest Rogue's game screen from a new adventure, driven by taps on the board and the dialogs' buttons:
	/// the camp (Q001_baseroom), a portal's outdoor and its side dungeon (Res/Levels).
	/// </summary>
	[Collection("Director")]
	public partial class RogueGameTests : IDisposable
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

		private static System.Collections.Generic.IEnumerable<CCNode> All(CCNode node)
		{
			yield return node;
			if (node.Children != null)
				foreach (CCNode child in node.Children.ToList())
					foreach (CCNode n in All(child))
						yield return n;
		}

		private static string Title(CCControlButton b)
		{
			return string.Join("|", All(b).OfType<CCLabelBMFont>().Select(l => l.Text));
		}

		private static void TapNode(CCNode node)
		{
			CCPoint origin = node.Parent.ConvertToNodeSpace(new CCPoint(0, 0));
			CCRect box = node.BoundingBox;
			Tap(new CCPoint(box.Origin.X + box.Size.Width / 2 - origin.X, box.Origin.Y + box.Size.Height / 2 - origin.Y));
		}

		private static void TapButton(CCNode node, string title)
		{
			TapNode(All(node).OfType<CCControlButton>().First(b => b.Visible && Title(b) == title));
			Tick(1);
		}

		// through portal 1 to its outdoor, then through the outdoor's exit at (row, col) into its dungeon
		private static Level EnterDungeon(int row, int col)
		{
			TapSquare(4, 2);
			TapSquare(5, 1);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			TapSquare(row, col);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			CloseHelp();
			return XQGameContext.Lvl;
		}

		private static void StartAdventure(XQConsts.HeroesTypes heroType = XQConsts.HeroesTypes.fighter)
		{
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, heroType, 1);
			XQContext.SaveCurrentSlot();
			CCDirector.SharedDirector.RunWithScene(new GameScene());
			Tick(2);
			CloseHelp();
		}

		private static void CloseDialogs()
		{
			for (int i = 0; i < 6; i++)
			{
				CCControlButton close = All(Layer.Children.Last()).OfType<CCControlButton>()
					.FirstOrDefault(b => b.Visible && b.Enabled && (Title(b) == "OK" || Title(b) == "Close" || Title(b) == "Continue"));
				if (close == null || Layer.Children.Last() is GameActionBarPanel)
					return;
				TapNode(close);
				Tick(1);
			}
		}

		private static void EndTurn()
		{
			TapNode(Find<GameActionBarPanel>().Children.OfType<CCControlButton>().First());
			Tick(3);
		}

		[Fact]
		public void InTheCampTheHeroWalksAndTalksToTheStorytellerTheTalkerTheWheelKeeperTheMercenariesAndTheShops()
		{
			StartAdventure();
			Hero hero = (Hero)Layer.SelectedHero;
			Assert.Equal(3, hero.Row);

			TapSquare(2, 2);
			Assert.Equal(new[] { 2, 2 }, new[] { hero.Row, hero.Col });
			TapSquare(1, 1);
			Assert.NotNull(Find<GameConversationDialog>());
			TapButton(Find<GameConversationDialog>(), "Close");
			Assert.Null(Find<GameConversationDialog>());

			// the wheel: with too little gold the keeper says so; with gold a spin costs its price
			XQContext.Slot.LevelStatus.PlayerGold = 50;
			TapSquare(1, 3);
			Assert.Contains(All(Find<GameConversationDialog>()).OfType<CCLabelBMFont>(), l => l.Text.Contains("100 gold"));
			TapButton(Find<GameConversationDialog>(), "Close");
			XQContext.Slot.LevelStatus.PlayerGold = 1000;
			TapSquare(1, 3);
			GameMiniGameWheelDialog wheel = Find<GameMiniGameWheelDialog>();
			TapNode(All(wheel).OfType<CCControlButton>().ElementAt(1));
			Assert.Equal(900, XQContext.Slot.LevelStatus.PlayerGold);
			Tick(10);
			TapButton(wheel, "Close");
			Assert.Null(Find<GameMiniGameWheelDialog>());

			TapSquare(2, 4);
			TapSquare(1, 5);
			Assert.NotNull(Find<GameConversationDialog>());
			TapButton(Find<GameConversationDialog>(), "Close");

			EndTurn();
			TapSquare(3, 2);
			TapSquare(3, 1);
			int gold = XQContext.Slot.LevelStatus.PlayerGold;
			TapButton(Find<GameMercsDialog>(), "Recruit");
			Tick(1);
			Assert.Null(Find<GameMercsDialog>());
			Enemy merc = XQGameContext.Lvl.Heroes.OfType<Enemy>().Single(c => c.IsMercenary && c.IsPlaying);
			int price = EnemyStatsHelper.GetRecruitableMercenaries(hero).Single(m => m.EnemyType == merc.EnemyType).GoldPerKill;
			Assert.Equal(gold - price, XQContext.Slot.LevelStatus.PlayerGold);
			EndTurn();
			TapSquare(2, 6);
			TapSquare(1, 7);
			GameShopDialog shop = Find<GameShopDialog>();
			int items = hero.Items.Count;
			XQContext.Slot.LevelStatus.PlayerGold = 0;
			TapNode(All(shop).OfType<CCControlButton>().Last(b => b.Visible && Title(b) == "Buy"));
			Assert.Equal(items, hero.Items.Count);
			XQContext.Slot.LevelStatus.PlayerGold = 450;
			TapNode(All(shop).OfType<CCControlButton>().Last(b => b.Visible && Title(b) == "Buy"));
			Assert.Equal(items + 1, hero.Items.Count);
			Assert.Equal(350, XQContext.Slot.LevelStatus.PlayerGold);
		}

		[Fact]
		public void ThroughThePortalTheHeroEntersADungeonFightsSearchesAndLeavesByTheStairsBackOutdoorsWithTheReward()
		{
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			Level level = EnterDungeon(2, 2);
			Assert.Equal(XQConsts.QuestTypes.DungeonSide, XQContext.Slot.QuestStatus.QuestType);
			Hero hero = (Hero)Layer.SelectedHero;

			TapSquare(2, 3);
			TapSquare(2, 4);
			Assert.True(level.Squares[2][4].Item == null || level.Squares[2][4].Item.HasBeenSearched);
			CloseDialogs();

			hero.BaseHealthPoints = hero.CurrentHealthPoints = 500;
			for (int turn = 0; turn < 20 && level.Enemies.Any(e => e.IsPlaying); turn++)
			{
				Enemy near = level.Enemies.FirstOrDefault(e => e.IsPlaying && level.Squares[e.Row][e.Col].HighlightStatus == LevelSquare.HighlightStatuses.Attack);
				if (near != null)
				{
					TapSquare(near.Row, near.Col);
					Tick(5);
				}
				else
				{
					EndTurn();
					Tick(10);
				}
				CloseDialogs();
			}
			Assert.DoesNotContain(level.Enemies, e => e.IsPlaying);
			CloseDialogs();

			int gold = XQContext.Slot.LevelStatus.PlayerGold;
			EndTurn();
			TapSquare(4, 7);
			EndTurn();
			TapSquare(5, 8);
			Tick(5);
			Assert.NotNull(Find<GameResultDialog>());
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Assert.Equal(gold + XQContext.Slot.QuestStatus.Stats.TotalBonusGold, XQContext.Slot.LevelStatus.PlayerGold);
			TapButton(Find<GameResultDialog>(), "Back outside");
			Tick(5);
			Assert.NotSame(level, XQGameContext.Lvl);
			Assert.True(XQGameContext.Lvl.Squares[2][2].Item.ItemType == XQConsts.LevelItemTypes.exit);
		}
	}
}
