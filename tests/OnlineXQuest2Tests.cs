/*
 * Drives XQuest 2's online screens end to end, against the local server process that OnlineServer
 * launches, by tapping through scenes with a per-test GameLoop. Each test starts with a fresh
 * GameLoop and cleared static MPContext state, so tests do not inherit a login, downloads or
 * saves. Tests then walk the menus through a chain of helpers: OpenMainMenu, then OpenOnlineMain,
 * Download and BeginAtEasy. Assertions read the shown labels (Texts), list data sources
 * (ListTitles) and the static contexts. Some tests also query the server directly over HTTP, or
 * stop it to see each screen's error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Cocos2D;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services;
using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Panels;
using Zenvodor.XQuest2Base.Scenes.Main;
using Zenvodor.XQuest2Base.Scenes.OnlineDownload;
using Zenvodor.XQuest2Base.Scenes.OnlineInfo;
using Zenvodor.XQuest2Base.Scenes.OnlineLevelSelection;
using Zenvodor.XQuest2Base.Scenes.OnlineMain;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Scenes.QuestResult;
using Zenvodor.XQuest2Base.Scenes.TeamSelection;

namespace Zenvodor.Tests
{
	/// <summary>
	/// XQuest 2's online jobs (user quests: screens 21 to 25, and the market's coupon), from the main menu, against the game
	/// server stand-in started on a free local port (its seed: Orc Fortress 2015-09, Crypt of Bones 2015-06 rated 3.0,
	/// The Goblin Caves 2015-03 rated 4.5; one server message).
	/// </summary>
	[Collection("Director")]
	public class OnlineXQuest2Tests : IClassFixture<OnlineServerFixture>, IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so the test thread's synchronization
		/// context and the fresh ZENVODOR_DATA_DIR folder are in place before the contexts below
		/// are initialized.
		/// </summary>
		private readonly GameLoop game = new GameLoop();

		public OnlineXQuest2Tests()
		{
			// Returns at once while the fixture's process still runs. It relaunches the server, on
			// a new data folder, if an earlier test left it exited.
			OnlineServer.Start();
			AndroidContext.ctx = new Microsoft.Xna.Framework.AndroidGameActivity();
			XQContext.Initialize();
			MPContext.Init();
			// The contexts are static and outlive the test instance. Clearing the player, quests
			// and slots makes every test begin logged out, with nothing downloaded or saved.
			MPContext.PlayerId = null;
			MPContext.Quests = null;
			MPContext.Slots = null;
		}

		public void Dispose()
		{
			// Puts back the previous synchronization context and data-folder variable, then
			// deletes this test's folder.
			game.Dispose();
		}

		private static string Texts()
		{
			// Joins the text of every shown bitmap-font label in node order with " | ". Tests can
			// then match neighbouring labels as one string: labels "A" and "B" give "A | B".
			return string.Join(" | ", GameDriver.Nodes(GameLoop.Scene).OfType<CCLabelBMFont>().Where(GameDriver.IsShown).Select(l => l.Text));
		}

		// the titles a list shows, in order (asked of its data source)
		private static string[] ListTitles(int listIndex = 0)
		{
			// listIndex counts only the shown table views, in node order, so 0 is the first
			// visible list on the screen.
			CCTableView table = GameDriver.Nodes(GameLoop.Scene).OfType<CCTableView>().Where(GameDriver.IsShown).ElementAt(listIndex);
			// The table's Delegate is cast to the data source; this throws if the screen's
			// delegate object does not also implement ICCTableViewDataSource.
			var source = (ICCTableViewDataSource)table.Delegate;
			// Asks the data source for every cell instead of reading the cells on screen, so rows
			// scrolled out of view are counted too. Each row's title is the first label in its
			// cell.
			return Enumerable.Range(0, source.NumberOfCellsInTableView(table))
				.Select(i => GameDriver.Nodes(source.TableCellAtIndex(table, i)).OfType<CCLabelBMFont>().First().Text).ToArray();
		}

		private void OpenMainMenu(bool serverUp = true)
		{
			game.Run(new MainScene());
			// At the default 0.05 s tick, 40 frames are 2 s of game time for the menu to settle.
			game.Frames(40);
			if (GameDriver.Nodes(GameLoop.Scene).OfType<GameHelpPanel>().Any())
			{
				// The point is the centre of the 1280x720 design resolution that GameLoop sets.
				game.Tap(new CCPoint(640, 360)); // closes the "new in this version" help
			}
			// With the server down no promotion prompt arrives, so waiting for it would only end
			// in a timeout.
			if (!serverUp)
			{
				return;
			}
			game.Until(() => GameDriver.Nodes(GameLoop.Scene).OfType<AQAPromptDialog>().Any()); // the seeded server promotes a game
			// The prompt's cancel button is picked by the handler it is hooked to rather than by
			// its title.
			game.Tap(GameDriver.Nodes(GameLoop.Scene).OfType<AQAPromptDialog>().SelectMany(GameDriver.Nodes).OfType<CCControlButton>().First(b => XQuest2Start.Hooks(b, "btnCancel_OnButtonTap")));
		}

		// main menu, "User quests": the online main screen logs in
		private void OpenOnlineMain(bool loggedIn = true)
		{
			// loggedIn false is used when the server is stopped, so the main menu skips the wait
			// for the server's prompt.
			OpenMainMenu(loggedIn);
			game.Tap(XRes.mainMenuUserQuests);
			Assert.IsType<OnlineMainScene>(GameLoop.Scene);
			if (loggedIn)
			{
				// The edit button is awaited as the sign that the asynchronous login has finished.
				game.Until(() => GameLoop.HasButton(XRes.stdEdit));
			}
		}

		private void Download(string title)
		{
			game.Tap(XRes.onlineMenuDownload);
			// The filter buttons appearing means the list reply has been handled.
			game.Until(() => GameLoop.HasButton(XRes.onlineMenuTopRated));
			// IndexOf gives -1 when no row has the title, and TapCell then fails on that index.
			game.TapCell(0, Array.IndexOf(ListTitles(), title));
			game.Until(() => Texts().Contains(XRes.onlineDownloadComplete));
			game.Tap(XRes.stdConfirm);
			game.Tap(XRes.stdBack);
			Assert.IsType<OnlineMainScene>(GameLoop.Scene);
		}

		private void BeginAtEasy(int heroes = 4)
		{
			// The downloaded quest is taken to be row 0 of the online main list; every caller
			// downloads a single quest first.
			game.TapCell(0, 0);
			game.Tap(XRes.onlineQuestBegin);
			Assert.IsType<OnlineLevelSelectionScene>(GameLoop.Scene);
			game.Tap(XRes.onlineLevelSelDiffEasy);
			Assert.IsType<TeamSelectionScene>(GameLoop.Scene);
			// Selects the first heroes icons in node order.
			foreach (HeroIconPanel hero in GameDriver.Nodes(GameLoop.Scene).OfType<HeroIconPanel>().Take(heroes))
			{
				game.Tap(hero);
			}
			game.Tap(XRes.stdContinue);
		}

		[Fact]
		public void OnlineMainLogsInShowsTheServerMessageAndRenamesThePlayer()
		{
			OpenOnlineMain();

			// The player's name is read from MPContext rather than from the screen, so the next
			// line can check the label shows it.
			Assert.StartsWith("Player", MPContext.PlayerName);
			Assert.Contains(MPContext.PlayerName + " | " + XRes.onlineMainPassCode + ": " + MPContext.PassCode, Texts());
			// The " (!)" suffix marks an unread message; once it is confirmed, the button title
			// loses it.
			game.Tap(XRes.onlineMenuNotifications + " (!)");
			Assert.Contains("Welcome to XQuest online!", Texts());
			game.Tap(XRes.stdConfirm);
			Assert.True(GameLoop.HasButton(XRes.onlineMenuNotifications));

			Console.SetIn(new StringReader("Sir Galahad!\n")); // the keyboard's answer
			game.Tap(XRes.stdEdit);
			// The rename is awaited with Until because it completes through the frame loop, not
			// within the tap's 30 frames.
			game.Until(() => MPContext.PlayerName == "Sir Galahad*");
			Assert.Contains("Sir Galahad* | ", Texts());
		}

		[Fact]
		public void DownloadBrowsesEachFilterAndStoresTheQuest()
		{
			OpenOnlineMain();
			game.Tap(XRes.onlineMenuDownload);
			game.Until(() => GameLoop.HasButton(XRes.onlineMenuTopRated));

			// The default filter is newest first. Top rated sorts 4.5, then 3.0, then the unrated
			// quest. Updates is empty because nothing is downloaded yet.
			Assert.Equal(new[] { "Orc Fortress", "Crypt of Bones", "The Goblin Caves" }, ListTitles());
			game.Tap(XRes.onlineMenuTopRated);
			Assert.Equal(new[] { "The Goblin Caves", "Crypt of Bones", "Orc Fortress" }, ListTitles());
			game.Tap(XRes.onlineMenuUpdates);
			Assert.Empty(ListTitles());

			game.Tap(XRes.onlineMenuNewest);
			// Row 2 of the newest list is The Goblin Caves.
			game.TapCell(0, 2);
			game.Until(() => Texts().Contains(XRes.onlineDownloadComplete));

			Assert.Equal("The Goblin Caves", MPContext.Quests.Single().QuestTitle);
			// Opens the stored file itself, which shows the download was written and reads back
			// with the same title.
			Assert.Equal("The Goblin Caves", MPContext.OpenQuestFile(MPContext.Quests[0]).GetCurrentTranslatedData().Title);
			// A downloaded quest leaves the download list.
			Assert.Equal(new[] { "Orc Fortress", "Crypt of Bones" }, ListTitles());
		}

		[Fact]
		public void QuestDetailsRateAndDelete()
		{
			OpenOnlineMain();
			Download("Orc Fortress");

			game.TapCell(0, 0);
			game.Tap(XRes.onlineQuestRate);
			game.Tap(string.Format(XRes.onlineQuestRateValue, "2/5"));
			game.Until(() => Texts().Contains(XRes.onlineMainRateComplete));
			game.Tap(XRes.stdConfirm);
			using (var web = new WebClient())
			{
				// Reads the level list straight from the server for this player. Records are split
				// on '|' and their fields are joined by '#'.
				string list = web.DownloadString(MPConsts.SERVER_ADDRESS + MPConsts.PAGE_LIST_LEVELS + "?z=x&u=" + MPContext.PlayerId);
				Assert.Contains("#Orc Fortress#", list.Split('|').Single(l => l.Contains("#Orc Fortress#")));
				// Checks the fields at the end of the quest's record after this single 2/5 rating.
				Assert.EndsWith("#1#2.00#2", list.Split('|').Single(l => l.Contains("#Orc Fortress#")));
			}

			game.TapCell(0, 0);
			game.Tap(XRes.onlineQuestDelete);
			// Checked straight after the tap's frames with no Until, since nothing waits on a
			// reply.
			Assert.Empty(MPContext.Quests);
			Assert.Empty(ListTitles());
		}

		[Fact]
		public void BeginAtEasyOpensTheQuestHubWithAnOnlineSave()
		{
			OpenOnlineMain();
			Download("Orc Fortress");
			BeginAtEasy();

			Assert.IsType<Zenvodor.XQuest2Base.Scenes.QuestHub.QuestHubScene>(GameLoop.Scene);
			Assert.Contains("Orc Fortress - Dungeon 1", Texts());
			Assert.Equal(4, XQContext.Slot.CurrentQuestStatus.Heroes.Count);
			Assert.Equal("Orc Fortress (1/1)", MPContext.Slots.SavedSlotsInfos.Single().Title);
			// The save is tied to the downloaded quest by its id.
			Assert.Equal(MPContext.Quests.Single().QuestId, MPContext.Slots.SavedSlotsInfos.Single().OnlineQuestId);
		}

		// the downloaded quest's dungeons (the stand-in's are generated) become the drawn map of XQuest2GameTests
		private static void DrawTheDungeons(DownloadedQuest quest)
		{
			var output = new MemoryStream();
			// Reads the whole downloaded archive into memory, so the same file can be overwritten
			// afterwards.
			using (var zip = new ZipFile(new MemoryStream(StorageEngine.ReadFile(MPStorageHelper.QUEST_FOLDER, quest.LevelFileName))))
			using (var zipOut = new ZipOutputStream(output))
			{
				zipOut.PutNextEntry(new ZipEntry("aquest.aqs"));
				// Keeps the quest's aquest.aqs entry unchanged.
				zip.GetInputStream(zip.GetEntry("aquest.aqs")).CopyTo(zipOut);
				// Writes one entry per file name the quest lists, as level1.aql up to levelN.aql,
				// each holding the same drawn map serialized to JSON.
				for (int n = 1; n <= MPContext.OpenQuestFile(quest).LevelsFileNames.Count; n++)
				{
					zipOut.PutNextEntry(new ZipEntry("level" + n + ".aql"));
					byte[] level = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(XQuest2GameTests.DrawnLevel(goblin: false, trap: false)));
					zipOut.Write(level, 0, level.Length);
				}
			}
			// Written after the using block, because disposing the zip output stream finishes the
			// archive; MemoryStream.ToArray still works once the stream is closed.
			StorageEngine.WriteFile(MPStorageHelper.QUEST_FOLDER, quest.LevelFileName, output.ToArray());
		}

		// back from the quest hub to the online main screen, "Load game", the quest's only save
		private void OpenTheSave()
		{
			game.Tap(XRes.stdBack);
			// Leaving the quest hub asks for confirmation first.
			game.Tap(XRes.stdConfirm);
			Assert.IsType<OnlineMainScene>(GameLoop.Scene);
			game.Tap(XRes.onlineMenuLoad);
			Assert.IsType<Zenvodor.XQuest2Base.Scenes.OnlineLoadGame.OnlineLoadGameScene>(GameLoop.Scene);
			// Index 1 is the second shown list on the load screen; its row 0 is the quest's only
			// save.
			game.TapCell(1, 0);
		}

		[Fact]
		public void PlaysADownloadedQuestToItsResultContinuingItFromTheOnlineSaves()
		{
			OpenOnlineMain();
			Download("The Goblin Caves");
			DrawTheDungeons(MPContext.Quests.Single());
			// Two heroes only.
			BeginAtEasy(2);
			XQuest2GameTests.Press(XRes.questHubMenuEnter);
			XQuest2GameTests.WalkOutOfTheDrawnDungeon(XQuest2GameTests.StartDungeon());
			XQuest2GameTests.Confirm<GameResultDialog>(XRes.stdClose);
			game.Until(() => GameLoop.Scene is QuestHubScene);
			// After the first dungeon the save's title reads "(2/2)".
			Assert.Equal("The Goblin Caves (2/2)", MPContext.Slots.SavedSlotsInfos.Single().Title);

			OpenTheSave();
			game.Tap(XRes.onlineLoadSave);
			Assert.IsType<QuestHubScene>(GameLoop.Scene);
			// The loaded save resumes after dungeon 1, so the next dungeon entered is the quest's
			// last.
			Assert.Equal(1, XQContext.Slot.CurrentQuestStatus.LastCompletedDungeonNumber);
			XQuest2GameTests.Press(XRes.questHubMenuEnter);
			XQuest2GameTests.WalkOutOfTheDrawnDungeon(XQuest2GameTests.StartDungeon());
			XQuest2GameTests.Confirm<GameResultDialog>(XRes.stdClose);
			game.Until(() => GameLoop.Scene is QuestResultScene);
			// Finishing the quest reaches the result scene and removes its save.
			Assert.Empty(MPContext.Slots.SavedSlotsInfos);
		}

		[Fact]
		public void DeletesAnOnlineSave()
		{
			OpenOnlineMain();
			Download("Orc Fortress");
			BeginAtEasy();
			OpenTheSave();
			game.Tap(XRes.onlineDeleteSave);
			Assert.Empty(MPContext.Slots.SavedSlotsInfos);
			// Reloads the slots from storage to show the deletion was saved, not only removed in
			// memory.
			Assert.Empty(OnlineGameSlots.Load().SavedSlotsInfos);
		}

		[Fact]
		public void OnlineInfoShowsThePassCode()
		{
			OpenOnlineMain();
			game.Tap(XRes.onlineMenuAbout);

			Assert.IsType<OnlineInfoScene>(GameLoop.Scene);
			Assert.Contains(MPContext.PassCode, Texts());
		}

		[Fact]
		public void WithoutTheServerEachScreenShowsItsError()
		{
			OpenOnlineMain();
			// A quest is downloaded while the server is up, so the rate step below has a local row
			// to tap after the stop.
			Download("Crypt of Bones");
			OnlineServer.Stop();
			try
			{
				game.Tap(XRes.onlineMenuDownload);
				game.Until(() => GameLoop.HasButton(XRes.stdReload));
				Assert.IsType<OnlineDownloadScene>(GameLoop.Scene);
				Assert.Contains(XRes.onlineCommunicationError, Texts());
				game.Tap(XRes.stdBack);

				game.TapCell(0, 0);
				game.Tap(XRes.onlineQuestRate);
				game.Tap(string.Format(XRes.onlineQuestRateValue, "5/5"));
				game.Until(() => Texts().Contains(XRes.onlineMainRateError));
				game.Tap(XRes.stdConfirm);

				// With the server down the login fails, so its error and reload button are awaited
				// instead of the edit button.
				OpenOnlineMain(loggedIn: false);
				game.Until(() => GameLoop.HasButton(XRes.stdReload));
				Assert.Contains(XRes.onlineErrorLogin, Texts());
				Assert.Contains(XRes.onlineCommunicationError, Texts());
				Assert.False(GameLoop.HasButton(XRes.onlineMenuDownload));
			}
			finally
			{
				// Restarts the server even when an assertion fails, so later tests in the class
				// still reach it; Start uses a new data folder, so those tests see the seed again.
				OnlineServer.Start();
			}
		}

		[Fact]
		public void MarketRefusesACouponCode()
		{
			// The market needs a purchase handler; the app's own activity is installed as it.
			GameMainBase.IAPHandler = new Zenvodor.XQuest2Lite.MonoDroid.MainActivity(); // the app's store (the billing stand-in: nothing owned)
			OpenMainMenu();
			game.Tap(XRes.mainMenuMarket);
			// The code typed as the keyboard's answer.
			Console.SetIn(new StringReader("gold-for-free\n"));
			game.Tap(XRes.iapRedeem);
			game.Until(() => Texts().Contains(XRes.couponNotFound));

			// None of the five store products may be marked purchased after the coupon is refused.
			Assert.DoesNotContain(new[] { XQConsts.StoreProducts.HeroPack1, XQConsts.StoreProducts.HeroPack2, XQConsts.StoreProducts.LocationPack1,
				XQConsts.StoreProducts.OnlinePack1, XQConsts.StoreProducts.UltimatePack1 }, XQContext.IsProductPurchased);
		}
	}
}
