using System;
using System.IO;
using System.Linq;
using System.Net;
using Cocos2D;
using Xunit;
using Zenvodor.Common.Services;
using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Main;
using Zenvodor.XQuest2Base.Scenes.OnlineDownload;
using Zenvodor.XQuest2Base.Scenes.OnlineInfo;
using Zenvodor.XQuest2Base.Scenes.OnlineLevelSelection;
using Zenvodor.XQuest2Base.Scenes.OnlineMain;
using Zenvodor.XQuest2Base.Scenes.Panels;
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
		private readonly GameLoop game = new GameLoop();

		public OnlineXQuest2Tests()
		{
			OnlineServer.Start();
			AndroidContext.ctx = new Microsoft.Xna.Framework.AndroidGameActivity();
			XQContext.Initialize();
			MPContext.Init();
			MPContext.PlayerId = null;
			MPContext.Quests = null;
			MPContext.Slots = null;
		}

		public void Dispose()
		{
			game.Dispose();
		}

		private static string Texts()
		{
			return string.Join(" | ", GameLoop.All<CCLabelBMFont>(GameLoop.Scene).Where(GameLoop.IsShown).Select(l => l.Text));
		}

		// the titles a list shows, in order (asked of its data source)
		private static string[] ListTitles(int listIndex = 0)
		{
			CCTableView table = GameLoop.All<CCTableView>(GameLoop.Scene).Where(GameLoop.IsShown).ElementAt(listIndex);
			var source = (ICCTableViewDataSource)table.Delegate;
			return Enumerable.Range(0, source.NumberOfCellsInTableView(table))
				.Select(i => GameLoop.All<CCLabelBMFont>(source.TableCellAtIndex(table, i)).First().Text).ToArray();
		}

		private void OpenMainMenu()
		{
			game.Run(new MainScene());
			game.Frames(40);
			if (GameLoop.All<GameHelpPanel>(GameLoop.Scene).Any())
			{
				game.Tap(new CCPoint(640, 360)); // closes the "new in this version" help
			}
		}

		// main menu, "User quests": the online main screen logs in
		private void OpenOnlineMain(bool loggedIn = true)
		{
			OpenMainMenu();
			game.Tap(XRes.mainMenuUserQuests);
			Assert.IsType<OnlineMainScene>(GameLoop.Scene);
			if (loggedIn)
			{
				game.Until(() => GameLoop.HasButton(XRes.stdEdit));
			}
		}

		private void Download(string title)
		{
			game.Tap(XRes.onlineMenuDownload);
			game.Until(() => GameLoop.HasButton(XRes.onlineMenuTopRated));
			game.TapCell(0, Array.IndexOf(ListTitles(), title));
			game.Until(() => Texts().Contains(XRes.onlineDownloadComplete));
			game.Tap(XRes.stdConfirm);
			game.Tap(XRes.stdBack);
			Assert.IsType<OnlineMainScene>(GameLoop.Scene);
		}

		private void BeginAtEasy()
		{
			game.TapCell(0, 0);
			game.Tap(XRes.onlineQuestBegin);
			Assert.IsType<OnlineLevelSelectionScene>(GameLoop.Scene);
			game.Tap(XRes.onlineLevelSelDiffEasy);
			Assert.IsType<TeamSelectionScene>(GameLoop.Scene);
			foreach (HeroIconPanel hero in GameLoop.All<HeroIconPanel>(GameLoop.Scene).Take(4))
			{
				game.Tap(hero);
			}
			game.Tap(XRes.stdContinue);
		}

		[Fact]
		public void OnlineMainLogsInShowsTheServerMessageAndRenamesThePlayer()
		{
			OpenOnlineMain();

			Assert.StartsWith("Player", MPContext.PlayerName);
			Assert.Contains(MPContext.PlayerName + " | " + XRes.onlineMainPassCode + ": " + MPContext.PassCode, Texts());
			game.Tap(XRes.onlineMenuNotifications + " (!)");
			Assert.Contains("Welcome to XQuest online!", Texts());
			game.Tap(XRes.stdConfirm);
			Assert.True(GameLoop.HasButton(XRes.onlineMenuNotifications));

			Console.SetIn(new StringReader("Sir Galahad!\n")); // the keyboard's answer
			game.Tap(XRes.stdEdit);
			game.Until(() => MPContext.PlayerName == "Sir Galahad*");
			Assert.Contains("Sir Galahad* | ", Texts());
		}

		[Fact]
		public void DownloadBrowsesEachFilterAndStoresTheQuest()
		{
			OpenOnlineMain();
			game.Tap(XRes.onlineMenuDownload);
			game.Until(() => GameLoop.HasButton(XRes.onlineMenuTopRated));

			Assert.Equal(new[] { "Orc Fortress", "Crypt of Bones", "The Goblin Caves" }, ListTitles());
			game.Tap(XRes.onlineMenuTopRated);
			Assert.Equal(new[] { "The Goblin Caves", "Crypt of Bones", "Orc Fortress" }, ListTitles());
			game.Tap(XRes.onlineMenuUpdates);
			Assert.Empty(ListTitles());

			game.Tap(XRes.onlineMenuNewest);
			game.TapCell(0, 2);
			game.Until(() => Texts().Contains(XRes.onlineDownloadComplete));

			Assert.Equal("The Goblin Caves", MPContext.Quests.Single().QuestTitle);
			Assert.Equal("The Goblin Caves", MPContext.OpenQuestFile(MPContext.Quests[0]).GetCurrentTranslatedData().Title);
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
				string list = web.DownloadString(MPConsts.SERVER_ADDRESS + MPConsts.PAGE_LIST_LEVELS + "?z=x&u=" + MPContext.PlayerId);
				Assert.Contains("#Orc Fortress#", list.Split('|').Single(l => l.Contains("#Orc Fortress#")));
				Assert.EndsWith("#1#2.00#2", list.Split('|').Single(l => l.Contains("#Orc Fortress#")));
			}

			game.TapCell(0, 0);
			game.Tap(XRes.onlineQuestDelete);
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
			Assert.Equal(MPContext.Quests.Single().QuestId, MPContext.Slots.SavedSlotsInfos.Single().OnlineQuestId);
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

				OpenOnlineMain(loggedIn: false);
				game.Until(() => GameLoop.HasButton(XRes.stdReload));
				Assert.Contains(XRes.onlineErrorLogin, Texts());
				Assert.Contains(XRes.onlineCommunicationError, Texts());
				Assert.False(GameLoop.HasButton(XRes.onlineMenuDownload));
			}
			finally
			{
				OnlineServer.Start();
			}
		}

		[Fact]
		public void MarketRefusesACouponCode()
		{
			GameMainBase.IAPHandler = new Zenvodor.XQuest2Lite.MonoDroid.MainActivity(); // the app's store (the billing stand-in: nothing owned)
			OpenMainMenu();
			game.Tap(XRes.mainMenuMarket);
			Console.SetIn(new StringReader("gold-for-free\n"));
			game.Tap(XRes.iapRedeem);
			game.Until(() => Texts().Contains(XRes.couponNotFound));

			Assert.DoesNotContain(new[] { XQConsts.StoreProducts.HeroPack1, XQConsts.StoreProducts.HeroPack2, XQConsts.StoreProducts.LocationPack1,
				XQConsts.StoreProducts.OnlinePack1, XQConsts.StoreProducts.UltimatePack1 }, XQContext.IsProductPurchased);
		}
	}
}
