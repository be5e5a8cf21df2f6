/*
 * Plays XQuest Rogue through the same touch input a player gives, from the main menu through the
 * camp, a portal's outdoor and its dungeon. Board squares and node bounds are turned into screen
 * points, dispatched to the Cocos2D director as touches, and followed by fixed runs of its main
 * loop so that moves, dialogs and turns settle before the next check. Helpers build on one
 * another, from Tap and Tick up to StartAdventure, EnterOutdoor and EnterDungeon, and each expects
 * the screen the previous step left. Game state such as gold or hit points is set by saving and
 * exiting, editing the slot file as JSON, relaunching and continuing. All of it lives in the
 * director and the static contexts, so the tests share state and run in sequence.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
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
using Zenvodor.XQuestRogueBase.Scenes.HeroSelection;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.OptionsSelection;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueLite.MonoDroid;
using Newtonsoft.Json.Linq;

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest Rogue's game screen from a new adventure, driven by taps on the board and the dialogs' buttons:
	/// the camp (Q001_baseroom), a portal's outdoor and its side dungeon (Res/Levels).
	/// </summary>
	[Collection("Director")]
	public partial class RogueGameTests : RogueApp
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test begins with its own fresh
		/// Launch.
		/// </summary>
		public RogueGameTests()
		{
			Launch();
		}

		/// <summary>
		/// Adds one step to the base launch: when the review prompt shows, it is answered with its
		/// later button, so that the tests' next taps go to the main menu and not to the prompt.
		/// </summary>
		protected override void Launch()
		{
			base.Launch();
			if (GameDriver.Find<ReviewPromptDialog>() != null) // every fifth start
				TapButton(XRes.mainReviewPromptLater);
		}

		/// <summary>
		/// Runs the director's main loop in steps of 0.1 s of game time until the given time is
		/// reached, so nothing waits on the clock; a partial step counts as a whole one, e.g.
		/// Tick(0.25f) runs three steps, at t = 0, 0.1 and 0.2.
		/// </summary>
		private static void Tick(float seconds)
		{
			for (float t = 0; t < seconds; t += 0.1f)
				CCDirector.SharedDirector.MainLoop(0.1f);
		}

		/// <summary>
		/// A tap is a Began touch and then an Ended touch at the same point with no move between
		/// them; the 0.3 s of loop afterwards gives the game time to react before the caller looks
		/// at the screen.
		/// </summary>
		private static void Tap(CCPoint p)
		{
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Began);
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Ended);
			Tick(0.3f);
		}

		/// <summary>
		/// Turns a board square into a touch point: columns go right and rows go down by the tile
		/// size, and the offsets of 32 move the point in from the square's corner.
		/// </summary>
		private static void TapSquare(int row, int col)
		{
			Level level = XQGameContext.Lvl;
			// Where the screen's origin lies in the level node's space; subtracting it keeps the
			// point on the right square when the board has scrolled. With that origin at (0, 0),
			// square (2, 3) is tapped at (3 * tile + 32, -2 * tile - 32).
			CCPoint origin = level.LevelNode.ConvertToNodeSpace(new CCPoint(0, 0));
			Tap(new CCPoint(col * LevelHelper.tileSizePx + 32 - origin.X, -row * LevelHelper.tileSizePx - 32 - origin.Y));
			// Three seconds let the hero walk, or let the tapped thing open its dialog, before the
			// caller checks.
			Tick(3);
		}

		private static GameLayer Layer
		{
			// First throws when the running scene has no game layer, so every helper that uses
			// Layer works only once StartGame has passed.
			get { return CCDirector.SharedDirector.RunningScene.Children.OfType<GameLayer>().First(); }
		}

		private static T Find<T>() where T : CCNode
		{
			// Searches only the layer's direct children, and the one added last wins when several
			// match; gives null when none is open.
			return Layer.Children.OfType<T>().LastOrDefault();
		}

		private static void CloseHelp()
		{
			// Help panels can come one after another, so it taps up to ten times, with a second of
			// loop before each tap, and stops as soon as no panel is left.
			for (int i = 0; i < 10 && Find<GameHelpPanel>() != null; i++)
			{
				Tick(1);
				if (Find<GameHelpPanel>() != null)
					Tap(new CCPoint(640, 700));
			}
			// A last second lets the closing of the final panel play out.
			Tick(1);
		}

		/// <summary>
		/// Depth-first walk over the whole subtree, parent before children. Each child list is
		/// copied with ToList, so the lazy walk goes over a snapshot and not the live list.
		/// </summary>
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
			// Joins the texts of every bitmap-font label inside the button with "|"; a button that
			// has a single label gives just its text, which is what TapButton and CloseDialogs
			// compare against.
			return string.Join("|", All(b).OfType<CCLabelBMFont>().Select(l => l.Text));
		}

		private static void TapNode(CCNode node)
		{
			// BoundingBox is given in the parent's space, so the screen origin is converted into
			// that space and subtracted, in the same way TapSquare does for the board; the tap
			// lands on the middle of the box.
			CCPoint origin = node.Parent.ConvertToNodeSpace(new CCPoint(0, 0));
			CCRect box = node.BoundingBox;
			Tap(new CCPoint(box.Origin.X + box.Size.Width / 2 - origin.X, box.Origin.Y + box.Size.Height / 2 - origin.Y));
		}

		private static void TapButton(CCNode node, string title)
		{
			// Takes the first button under the node whose own Visible flag is set and whose whole
			// title matches; the parents' visibility is not checked. First throws when no such
			// button exists, so a missing button fails the test at this call. A further second of
			// loop follows the tap.
			TapNode(All(node).OfType<CCControlButton>().First(b => b.Visible && Title(b) == title));
			Tick(1);
		}

		// from the camp through portal 1 to its outdoor
		private static void EnterOutdoor()
		{
			// Walks to (4, 2) first and then taps the portal at (5, 1); the dialog this opens is
			// the layer's last child, and its Confirm button is tapped.
			TapSquare(4, 2);
			TapSquare(5, 1);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			// After five more seconds the quest type shows that the move to the outdoor took
			// place.
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
		}

		// through portal 1 to its outdoor, then through the outdoor's exit at (row, col) into its dungeon
		private static Level EnterDungeon(int row, int col)
		{
			EnterOutdoor();
			// Tapping the exit opens a dialog like the portal's; once confirmed, the help panels
			// that come with the new level are closed.
			TapSquare(row, col);
			TapButton(Layer.Children.Last(), "Confirm");
			Tick(5);
			CloseHelp();
			// Read only after the switch, so the caller gets the dungeon's level and not the
			// outdoor's.
			return XQGameContext.Lvl;
		}

		// a new adventure through the menus: the options' mode as the settings say (dice, or dice-less then without the
		// automatic end of turn, as the old settings had it), the hero, its first skin, the intro
		private void StartAdventure(XQConsts.HeroesTypes heroType = XQConsts.HeroesTypes.fighter)
		{
			// The options screen tags its mode buttons 0 for dice and 1 for dice-less; the mode is
			// read from the settings before the menus change anything.
			int mode = XQContext.Settings.IsDiceLess ? 1 : 0;
			TapButton(XRes.mainMenuNewAdventure);
			Assert.NotNull(GameDriver.WaitForScene<OptionsSelectionScene>());
			GameDriver.Frames(10);
			// Any help panels on the options screen are closed by tapping near the corner, up to
			// ten times.
			for (int i = 0; i < 10 && GameDriver.Find<GameHelpPanel>() != null; i++)
			{
				GameDriver.Tap(new CCPoint(5, 5));
				GameDriver.Frames(10);
			}
			// The mode's button is the one whose tag equals the mode and whose title is the
			// standard select text.
			GameDriver.Tap(GameDriver.Find<CDControlButton>(b => b.Tag == mode && (b.TitleLabel as CCLabelBMFont)?.Text == XRes.stdSelect));
			Assert.NotNull(GameDriver.WaitForScene<HeroSelectionScene>());
			GameDriver.Frames(5);
			// A hero's position in the available list is the tag of its cell in the heroes list.
			int index = XQContext.GetAvailableHeroes().FindIndex(h => h.HeroType == heroType);
			GameDriver.Tap(GameDriver.Nodes(GameDriver.Find<HeroesListPanel>()).OfType<CCTableViewCell>().First(c => c.Tag == index).Children[0]);
			TapButton(XRes.heroesSelectionConfirm);
			GameDriver.Tap(GameDriver.Nodes(GameDriver.Find<HeroSelectionSkinDialog>()).OfType<CDControlButton>().First(b => b.Tag == 1));
			// Waits for the intro's begin button, with 1000 as the limit passed to Until.
			Assert.True(GameDriver.Until(() => GameDriver.Find<CDControlButton>(b => (b.TitleLabel as CCLabelBMFont)?.Text == XRes.introBegin) != null, 1000));
			TapButton(XRes.introBegin);
			StartGame();
			// In dice-less mode the options screen turns automatic end of turn on. This path
			// leaves through the main menu's settings, taps switch 2, checks that the setting is
			// now off and continues, so the tests end their turns themselves.
			if (mode == 1)
			{
				SaveAndExit();
				// The main menu's top bar is the node whose exact type is CCNode and whose size is
				// the window's; its first button opens the settings.
				CCNode bar = GameDriver.Find<CCNode>(n => n.GetType() == typeof(CCNode) && n.ContentSize.Equals(CCDirector.SharedDirector.WinSize));
				GameDriver.Tap(bar.Children.OfType<CDControlButton>().First());
				GameDriver.Frames(12);
				GameDriver.Tap(GameDriver.Find<CCControlSwitch>(sw => sw.Tag == 2));
				TapButton(XRes.stdConfirm);
				Assert.False(XQContext.Settings.IsAutoEndTurn);
				ContinueAdventure();
			}
		}

		private static void StartGame()
		{
			// Waits for the game scene and then its layer, after which two seconds pass and the
			// help shown at the start is cleared.
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.True(GameDriver.Until(() => GameDriver.Find<GameLayer>() != null));
			Tick(2);
			CloseHelp();
		}

		// Saves and exits through the pause menu (once a message has gone), changes the saved adventure, then restarts
		// the app and continues it.
		private void ContinueChangedSave(Action<JObject> change)
		{
			SaveAndExit();
			ChangeSave(change);
			// Relaunching makes the continued adventure load the changed file instead of the state
			// still held in memory.
			Launch();
			ContinueAdventure();
		}

		private static void ContinueAdventure()
		{
			// The main menu's continue button leads straight to the game, which StartGame then
			// waits for.
			TapButton(XRes.mainMenuContinueAdventure);
			StartGame();
		}

		private static void SaveAndExit()
		{
			// Waits, with 10 as the limit passed to Until, for any toast to go, and carries on
			// whether or not it went.
			GameDriver.Until(() => Find<ToastMessage>() == null, 10);
			// The layer's first direct button opens the pause dialog, whose save-and-exit button
			// returns to the main menu.
			TapNode(Layer.Children.OfType<CCControlButton>().First());
			TapButton(Find<GamePauseDialog>(), "Save and exit");
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		// Changes the saved adventure: its slot file, as JSON.
		private void ChangeSave(Action<JObject> change)
		{
			// Single requires exactly one slot file anywhere under the data folder; none, or more
			// than one, fails the test here.
			string file = Directory.GetFiles(dataDir, SaveSlotStatus.PREF_NAME_PREFIX + "_*", SearchOption.AllDirectories).Single();
			// The whole file is parsed, changed in place by the callback, and written back from
			// JObject.ToString.
			JObject slot = JObject.Parse(File.ReadAllText(file));
			change(slot);
			File.WriteAllText(file, slot.ToString());
		}

		private static JObject SavedLevel(JObject slot)
		{
			// A missing key gives null, and the next indexing on it then throws.
			return (JObject)slot["QuestStatus"]["LevelStatus"]["Level"];
		}

		// the party's heroes and the board's
		private static System.Collections.Generic.IEnumerable<JObject> SavedHeroes(JObject slot)
		{
			// Heroes held in the level status come first, followed by those in the saved level; a
			// hero that appears in both lists is yielded twice, so a change reaches each copy.
			return slot["QuestStatus"]["LevelStatus"]["Heroes"].Concat(SavedLevel(slot)["Heroes"]).Cast<JObject>();
		}

		// a card as the game saves it
		internal static JToken Saved(object card)
		{
			// Round-trips the card through the game's own serializer into a JToken, so it takes
			// the same shape as it would in the save JSON.
			return JToken.Parse(Encoding.UTF8.GetString(ObjectHelper<object>.JSonSerialize(card)));
		}

		private void ContinueWithGold(int gold)
		{
			// Sets the party's gold in the save and continues, e.g. ContinueWithGold(1000)
			// followed by a 100-gold spin leaves 900, as the camp test checks.
			ContinueChangedSave(slot => slot["QuestStatus"]["LevelStatus"]["PlayerGold"] = gold);
		}

		// an unseen damage trap on the square, as the levels have them
		private static void SaveTrap(JObject slot, int row, int col)
		{
			// Replaces whatever item the square held; the item repeats its own row and column and
			// takes up a single square.
			SavedLevel(slot)["Squares"][row][col]["Item"] = new JObject { ["ItemType"] = (int)XQConsts.LevelItemTypes.trapDamage, ["ImagePath"] = "trap01",
				["Row"] = row, ["Col"] = col, ["HeightRows"] = 1, ["WidthCols"] = 1, ["IsVisibleToHeroes"] = false };
		}

		private static void CloseDialogs()
		{
			// At most six rounds. Each round taps the first enabled, visible OK, Close or Continue
			// button in the layer's last child, and stops when there is none or when the action
			// bar is on top.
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
			// The action bar's first direct button ends the turn; three seconds let the turn
			// change play out.
			TapNode(Find<GameActionBarPanel>().Children.OfType<CCControlButton>().First());
			Tick(3);
		}

		[Fact]
		public void InTheCampTheHeroWalksAndTalksToTheStorytellerTheTalkerTheWheelKeeperTheMercenariesAndTheShops()
		{
			// The fighter is the default hero; the camp's board positions below are the ones the
			// test walks and taps.
			StartAdventure();
			Hero hero = (Hero)Layer.SelectedHero;
			Assert.Equal(3, hero.Row);

			// (2, 2) is free, so the hero walks onto it.
			TapSquare(2, 2);
			Assert.Equal(new[] { 2, 2 }, new[] { hero.Row, hero.Col });
			// The neighbouring square holds a character, so tapping it opens a conversation rather
			// than moving the hero.
			TapSquare(1, 1);
			Assert.NotNull(Find<GameConversationDialog>());
			TapButton(Find<GameConversationDialog>(), "Close");
			Assert.Null(Find<GameConversationDialog>());

			// the wheel: with too little gold the keeper says so; with gold a spin costs its price
			ContinueWithGold(50);
			// With 50 gold, less than the 100 the keeper names, a conversation saying the price
			// opens instead of the wheel.
			TapSquare(1, 3);
			Assert.Contains(All(Find<GameConversationDialog>()).OfType<CCLabelBMFont>(), l => l.Text.Contains("100 gold"));
			TapButton(Find<GameConversationDialog>(), "Close");
			ContinueWithGold(1000);
			// Each continue loads a new hero object, so the selected hero is read again after
			// every ContinueWithGold.
			hero = (Hero)Layer.SelectedHero;
			TapSquare(1, 3);
			GameMiniGameWheelDialog wheel = Find<GameMiniGameWheelDialog>();
			// The wheel's second button spins it; the price is taken at once, 1000 - 100 = 900,
			// before the ten seconds of spinning.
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
			// Recruiting takes the mercenary's GoldPerKill from the gold, and the mercenary joins
			// the level's heroes as a playing Enemy flagged IsMercenary.
			int gold = XQContext.Slot.LevelStatus.PlayerGold;
			TapButton(Find<GameMercsDialog>(), "Recruit");
			Tick(1);
			Assert.Null(Find<GameMercsDialog>());
			Enemy merc = XQGameContext.Lvl.Heroes.OfType<Enemy>().Single(c => c.IsMercenary && c.IsPlaying);
			int price = EnemyStatsHelper.GetRecruitableMercenaries(hero).Single(m => m.EnemyType == merc.EnemyType).GoldPerKill;
			Assert.Equal(gold - price, XQContext.Slot.LevelStatus.PlayerGold);
			EndTurn();
			TapSquare(2, 6);
			// With 0 gold, tapping the last Buy changes nothing, and the hero's item count stays
			// as it was.
			ContinueWithGold(0);
			hero = (Hero)Layer.SelectedHero;
			TapSquare(1, 7);
			GameShopDialog shop = Find<GameShopDialog>();
			int items = hero.Items.Count;
			TapNode(All(shop).OfType<CCControlButton>().Last(b => b.Visible && Title(b) == "Buy"));
			Assert.Equal(items, hero.Items.Count);
			// The first shown button with a blank title is tapped before the shop is left through
			// the save.
			TapNode(All(shop).OfType<CCControlButton>().First(b => GameDriver.IsShown(b) && Title(b).Trim() == ""));
			ContinueWithGold(450);
			hero = (Hero)Layer.SelectedHero;
			TapSquare(1, 7);
			shop = Find<GameShopDialog>();
			// With 450 gold the same Buy works: the hero has one more item and 450 - 100 = 350
			// gold remains.
			TapNode(All(shop).OfType<CCControlButton>().Last(b => b.Visible && Title(b) == "Buy"));
			Assert.Equal(items + 1, hero.Items.Count);
			Assert.Equal(350, XQContext.Slot.LevelStatus.PlayerGold);
		}

		[Fact]
		public void ThroughThePortalTheHeroEntersADungeonFightsSearchesAndLeavesByTheStairsBackOutdoorsWithTheReward()
		{
			// Dice-less mode, so StartAdventure also turns automatic end of turn off, and the
			// fight loop below decides when each turn ends.
			XQContext.Settings.IsDiceLess = true;
			StartAdventure();
			EnterDungeon(2, 2);
			Assert.Equal(XQConsts.QuestTypes.DungeonSide, XQContext.Slot.QuestStatus.QuestType);
			// Every hero in the save is set to 500 hit points, base and current alike, before the
			// fight.
			ContinueChangedSave(slot =>
			{
				foreach (JObject saved in SavedHeroes(slot))
					saved["BaseHealthPoints"] = saved["CurrentHealthPoints"] = 500;
			});
			Level level = XQGameContext.Lvl;

			TapSquare(2, 3);
			TapSquare(2, 4);
			// The second tap searches the square: either it held no item, or its item is now
			// marked as searched.
			Assert.True(level.Squares[2][4].Item == null || level.Squares[2][4].Item.HasBeenSearched);
			CloseDialogs();

			// Up to 20 rounds. Each round attacks a playing enemy whose square is highlighted for
			// attack, or else ends the turn and gives the enemies ten seconds, then closes any
			// dialogs that opened.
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

			// The gold before leaving; when the result dialog shows, it must have grown by exactly
			// the quest's TotalBonusGold.
			int gold = XQContext.Slot.LevelStatus.PlayerGold;
			EndTurn();
			// The hero takes two turns to reach the stairs, tapping (5, 8) on the second.
			TapSquare(4, 7);
			EndTurn();
			TapSquare(5, 8);
			Tick(5);
			Assert.NotNull(Find<GameResultDialog>());
			Assert.Equal(XQConsts.QuestTypes.Outdoor, XQContext.Slot.QuestStatus.QuestType);
			Assert.Equal(gold + XQContext.Slot.QuestStatus.Stats.TotalBonusGold, XQContext.Slot.LevelStatus.PlayerGold);
			TapButton(Find<GameResultDialog>(), "Back outside");
			Tick(5);
			// Going back outside loads a new level object, and its square (2, 2) holds the exit
			// that led into this dungeon.
			Assert.NotSame(level, XQGameContext.Lvl);
			Assert.True(XQGameContext.Lvl.Squares[2][2].Item.ItemType == XQConsts.LevelItemTypes.exit);
		}
	}
}
