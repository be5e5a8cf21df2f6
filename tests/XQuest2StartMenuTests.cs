using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Cocos2D;
using Xunit;
using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Main;
using Zenvodor.XQuest2Lite.MonoDroid;

namespace Zenvodor.Tests
{
	// Starts XQuest 2 through its activity (as Program.cs does) and finds buttons by the handler that the layer hooks to them.
	public class XQuest2Start : IDisposable
	{
		public MainActivity Activity;
		public string DataDir;
		public StringWriter Log = new StringWriter();
		/// <summary>
		/// Kept so that Dispose can give the console back after Log has taken it.
		/// </summary>
		private readonly TextWriter stdout = Console.Out;

		public XQuest2Start()
		{
			DataDir = GameDriver.NewDataDir();
			// Redirected before the launch, so the intents and achievement calls logged at startup
			// are caught too.
			Console.SetOut(Log);
			Launch();
		}

		public void Launch()
		{
			Activity = new MainActivity();
			// A null bundle makes this a first start with no saved instance state.
			Activity.PerformCreate(null);
			GameDriver.Start(Activity.Game);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
			// These frames let the main menu's first-visit help show before CloseHelp looks for
			// it.
			GameDriver.Frames(10);
			CloseHelp();
		}

		// A help message shown on a screen's first visit closes on a tap anywhere.
		public static void CloseHelp()
		{
			// Taps a corner until no help panel is found, within Until's limit of 10. The result
			// is not checked, so a panel that stays open shows up only in the next step.
			GameDriver.Until(() =>
			{
				var panel = GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.GameHelpPanel>();
				if (panel != null)
					GameDriver.Tap(new CCPoint(5, 5));
				return panel == null;
			}, 10);
		}

		// Android kills the app and starts it again on the same data.
		public void Restart()
		{
			// Only the game is disposed. DataDir stays, so settings and slots carry over to the
			// new launch.
			Activity.Game.Dispose();
			Launch();
		}

		public static bool Hooks(CCControlButton b, string handler)
		{
			// OnButtonTap is a private field of CCControlButton read by reflection. If it is not
			// found, f is null and GetValue throws.
			FieldInfo f = typeof(CCControlButton).GetField("OnButtonTap", BindingFlags.Instance | BindingFlags.NonPublic);
			Delegate d = (Delegate)f.GetValue(b);
			// A button counts if any delegate in its invocation list has this method name; the
			// declaring class is not checked.
			return d != null && d.GetInvocationList().Any(x => x.Method.Name == handler);
		}

		public static CCControlButton Button(string handler, Func<CCControlButton, bool> match = null)
		{
			// Disabled buttons are skipped, so a greyed button reads as missing.
			return GameDriver.Find<CCControlButton>(b => b.Enabled && Hooks(b, handler) && (match == null || match(b)));
		}

		public static void Tap(string handler, Func<CCControlButton, bool> match = null)
		{
			CCControlButton b = Button(handler, match);
			// The message names the running scene, which shows where the flow went instead.
			Assert.True(b != null, "no button for " + handler + " in " + CCDirector.SharedDirector.RunningScene);
			GameDriver.Tap(b);
			// Ten frames after each tap let the handler and any transition run.
			GameDriver.Frames(10);
		}

		public static T Go<T>(string handler) where T : CCScene
		{
			Tap(handler);
			T scene = GameDriver.WaitForScene<T>();
			Assert.True(scene != null, "not opened: " + typeof(T).Name + ", running " + CCDirector.SharedDirector.RunningScene);
			GameDriver.Frames(10);
			CloseHelp();
			return scene;
		}

		// Taps a list's cell. With no art, a list framed by placeholder images may get no height to show cells in: then the
		// cell is asked from the list's data source and reported to its delegate, as the table does on a touch.
		public static void TapCell(int idx, string list = null)
		{
			// A list is chosen by the type name of its delegate, which must also be its data
			// source. With no name given, the first such list found is used.
			CCTableView table = GameDriver.Find<CCTableView>(t => t.Delegate is ICCTableViewDataSource && (list == null || t.Delegate.GetType().Name == list));
			Assert.True(table != null, "no list " + list);
			GameDriver.TapCell(table, idx);
			GameDriver.Frames(10);
		}

		public void Dispose()
		{
			Console.SetOut(stdout);
			Activity.Game.Dispose();
		}
	}

	public class XQuest2StartMenuTests
	{
		[Fact]
		public void LoadingThenMainMenu_AgainAfterARestart_UserQuestsOpenTheOnlineScreen()
		{
			using (var g = new XQuest2Start())
			{
				Assert.NotNull(XQuest2Start.Button("btnAdventure_OnButtonTap"));
				g.Restart();
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.OnlineMain.OnlineMainScene>("btnCustomQuests_OnButtonTap");
			}
		}

		[Fact]
		public void Settings_EachSwitchIsKeptAfterARestart()
		{
			using (var g = new XQuest2Start())
			{
				var before = new[] { XQContext.Settings.IsFastCombats, XQContext.Settings.IsFastMovements, XQContext.Settings.IsMusicOn, XQContext.Settings.IsSoundOn };
				XQuest2Start.Tap("btnSettings_OnButtonTap");
				var switches = GameDriver.Nodes(CCDirector.SharedDirector.RunningScene).OfType<CCControlSwitch>().ToList();
				// Each switch is tapped once, so every setting must come back flipped after the
				// restart, whatever order the switches are found in.
				Assert.Equal(4, switches.Count);
				foreach (CCControlSwitch s in switches)
					GameDriver.Tap(s);
				g.Restart();
				Assert.Equal(before.Select(x => !x), new[] { XQContext.Settings.IsFastCombats, XQContext.Settings.IsFastMovements, XQContext.Settings.IsMusicOn, XQContext.Settings.IsSoundOn });
			}
		}

		[Fact]
		public void Language_PickedFlagIsSavedAndTheMenuSpeaksIt()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2Start.Tap("btnLanguage_OnButtonTap");
				string[] langs = XQConsts.GameLanguages.GetLanguages();
				// The flag with Tag 1 sets AppLanguage to GetLanguages()[1].
				XQuest2Start.Tap("btnLang_OnButtonTap", b => b.Tag == 1);
				Assert.Equal(langs[1], XQContext.Settings.AppLanguage);
				// the main menu speaks Italian, from Italian's own table, and still does after a restart
				string italian = XRes.ResourceManager.GetString("mainMenuAdventure", new System.Globalization.CultureInfo("it"));
				// If the Italian lookup fell back to the invariant text, the label checks below
				// would pass in any language.
				Assert.NotEqual(XRes.ResourceManager.GetString("mainMenuAdventure", System.Globalization.CultureInfo.InvariantCulture), italian);
				Assert.NotNull(GameDriver.Find<CCLabelBMFont>(l => l.Text == italian));
				g.Restart();
				Assert.Equal(langs[1], XQContext.Settings.AppLanguage);
				Assert.NotNull(GameDriver.Find<CCLabelBMFont>(l => l.Text == italian));
			}
		}

		[Fact]
		public void Help_ATopicOpensItsPanel()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.Help.HelpScene>("btnHelp_OnButtonTap");
				XQuest2Start.Tap("btn_OnButtonTap", b => b.Tag == 2);
				Assert.NotNull(GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.GameHelpPanel>());
			}
		}

		[Fact]
		public void Info_ButtonsOpenOtherApps()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.Info.InfoScene>("btnInfo_OnButtonTap");
				foreach (string h in new[] { "btnMail_OnButtonTap", "btnWeb_OnButtonTap", "btnShare_OnButtonTap", "btnRate_OnButtonTap", "btnFacebook_OnButtonTap" })
				{
					// Counts instead of Contains, because earlier buttons already logged a
					// StartActivity; each tap must add at least one more.
					int before = Regex.Matches(g.Log.ToString(), "StartActivity").Count;
					XQuest2Start.Tap(h);
					Assert.True(Regex.Matches(g.Log.ToString(), "StartActivity").Count > before, h);
				}
			}
		}

		[Fact]
		public void Achievements_ListGooglePlayAndShare()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.Achievements.AchievementsScene>("btnAchievements_OnButtonTap");
				XQuest2Start.Tap("btnGPlay_OnButtonTap");
				Assert.Contains("VIEW_ACHIEVEMENTS", g.Log.ToString());
				XQuest2Start.Tap("btnShare_OnButtonTap");
				Assert.Contains("MediaStore", g.Log.ToString());
				Assert.Contains("android.intent.action.CHOOSER", g.Log.ToString());
			}
		}

		// On the server stand-in's seeded data, the start's AQA check names the promoted game: the main menu shows the Get AQA
		// button and the prompt, whose Get game opens that game's store page. (The game loop runs the web replies between frames.)
		[Fact]
		public void GetAQA_OnTheServersSeededData_ShownWithItsPromptThatOpensTheGamesStorePage()
		{
			// The server is up before the activity starts, because the check runs at start. It is
			// stopped in finally even when an assert fails.
			OnlineServer.Start();
			var log = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(log);
			var loop = new GameLoop();
			var activity = new MainActivity();
			try
			{
				activity.PerformCreate(null);
				GameDriver.Start(activity.Game);
				loop.Until(() => GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.AQAPromptDialog>() != null);
				Assert.NotNull(XQuest2Start.Button("btnGetAQA_OnButtonTap"));
				loop.Frames(20);
				XQuest2Start.CloseHelp();
				XQuest2Start.Tap("btnGetGame_OnButtonTap");
				Assert.Contains("market://details?id=com.zenvodor.xquestrogue", log.ToString());
			}
			finally
			{
				Console.SetOut(stdout);
				activity.Game.Dispose();
				loop.Dispose();
				OnlineServer.Stop();
			}
		}

		// Stats kept from before the sync to Google Play existed are sent as increments once, not again at the next start.
		[Fact]
		public void AchievementsSync_SendsTheStatsOnce_NotAgainAfterARestart()
		{
			using (var g = new XQuest2Start())
			{
				Zenvodor.XQuest2Base.Engine.Achievements.AchievementContext.Stats.diceRolled = 19;
				Zenvodor.XQuest2Base.Engine.Achievements.AchievementContext.SaveStats();
				XQContext.Settings.IsAchievementsSynched = false;
				XQContext.Settings.Save();
				g.Restart();
				// One match over the whole log means the first restart sent 19 once and the second
				// added nothing.
				Assert.Single(Regex.Matches(g.Log.ToString(), "incremented by 19"));
				g.Restart();
				Assert.Single(Regex.Matches(g.Log.ToString(), "incremented by 19"));
			}
		}

		[Fact]
		public void ReviewPrompt_OnTheFifthRun_RateIsRememberedAndOpensTheStore()
		{
			using (var g = new XQuest2Start())
			{
				// Set to 4, the restart counts as the fifth run, the one that shows the prompt.
				XQContext.Settings.ReviewRunCounter = 4;
				XQContext.Settings.Save();
				g.Restart();
				Assert.NotNull(GameDriver.Find<ReviewPromptDialog>());
				XQuest2Start.Tap("btnOK_OnButtonTap");
				GameDriver.Frames(10);
				// ReviewAnswer 1 records that Rate was chosen.
				Assert.Equal(1, XQContext.Settings.ReviewAnswer);
				Assert.Contains("StartActivity", g.Log.ToString());
			}
		}
	}
}
