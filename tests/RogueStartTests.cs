/*
 * Starts XQuest Rogue's Android activity and drives the menus around the game by tapping the real
 * buttons: loading, language, settings, review prompt, info, help, achievements, market, coupon,
 * hero selection, saved adventures and cloud saves. Each test launches the app, finds nodes by
 * type, tag or label text, and waits a number of frames for scenes to change. Actions that would
 * leave the app, such as opening a store page, mail or a share, are checked through what they
 * write to the console, captured by ConsoleOf. Settings, slots and unlocked items go through the
 * game's static contexts, and relaunching shows what was kept on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cocos2D;
using Xunit;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Achievements;
using Zenvodor.XQuestRogueBase.Scenes.CloudSaves;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Help;
using Zenvodor.XQuestRogueBase.Scenes.HeroSelection;
using Zenvodor.XQuestRogueBase.Scenes.IAP;
using Zenvodor.XQuestRogueBase.Scenes.Info;
using Zenvodor.XQuestRogueBase.Scenes.Intro;
using Zenvodor.XQuestRogueBase.Scenes.Loading;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.OptionsSelection;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueLite.MonoDroid;

namespace Zenvodor.Tests
{
	// XQuest Rogue's jobs outside the dungeon, from the program's start (MainActivity), tapping the real buttons.
	public class RogueStartTests : RogueApp
	{
		// The main menu's top bar, left to right as built: settings, help, then (from the right) language, info, Google Play.
		private static void TapTopButton(int index)
		{
			// The bar is the node whose exact type is CCNode, not a subclass, and whose size
			// equals the window's; the index follows the order of the bar's buttons among its
			// children.
			CCNode bar = GameDriver.Find<CCNode>(n => n.GetType() == typeof(CCNode) && n.ContentSize.Equals(CCDirector.SharedDirector.WinSize));
			GameDriver.Tap(bar.Children.OfType<CDControlButton>().ElementAt(index));
			// Twelve frames give the dialog or scene time to appear.
			GameDriver.Frames(12);
		}

		private static bool Shows(string text)
		{
			// True when any label anywhere on the screen contains the text; labels with no text
			// are skipped.
			return GameDriver.Find<CCLabelBMFont>(l => l.Text != null && l.Text.Contains(text)) != null;
		}

		private static string ConsoleOf(Action action)
		{
			// Console.Out is swapped for a StringWriter while the action runs, put back in finally
			// even when the action throws, and everything written in the meantime is returned.
			TextWriter previous = Console.Out;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			try { action(); }
			finally { Console.SetOut(previous); }
			return writer.ToString();
		}

		private static void CloseHelpPanel()
		{
			// Works on any scene: taps near the corner until no help panel is found, at most ten
			// times, with ten frames before each tap and ten after.
			for (int i = 0; i < 10 && GameDriver.Find<GameHelpPanel>() != null; i++)
			{
				GameDriver.Frames(10);
				GameDriver.Tap(new CCPoint(5, 5));
			}
			GameDriver.Frames(10);
		}

		[Fact]
		public void LoadingScreenLeadsToTheMainMenu()
		{
			// Builds the activity by hand instead of through Launch, so the very first scene can
			// be checked: right after start it is the loading scene.
			activity = new MainActivity();
			activity.PerformCreate(null);
			GameDriver.Start(activity.Game);
			Assert.IsType<LoadingScene>(CCDirector.SharedDirector.RunningScene);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
			Assert.NotNull(Button(XRes.mainMenuNewAdventure));
			Assert.NotNull(Button(XRes.mainMenuAchievements));
			// On this start the menu offers no continue button.
			Assert.Null(Button(XRes.mainMenuContinueAdventure));
		}

		[Fact]
		public void LanguageFlagChangesTheLanguage()
		{
			Launch();
			// Index 2 is the language button.
			TapTopButton(2);
			LanguageDialog dialog = GameDriver.Find<LanguageDialog>();
			// The flag tagged 2 selects French, as the next checks confirm.
			GameDriver.Tap(GameDriver.Nodes(dialog).OfType<CDControlButton>().First(b => b.Tag == 2));
			GameDriver.Frames(10);
			Assert.Null(GameDriver.Find<LanguageDialog>());
			Assert.Equal("fr", XQContext.Settings.AppLanguage);
			// the main menu speaks French, from French's own table, and still does after a restart
			string french = XRes.ResourceManager.GetString("mainMenuNewAdventure", new System.Globalization.CultureInfo("fr"));
			Assert.NotEqual(XRes.ResourceManager.GetString("mainMenuNewAdventure", System.Globalization.CultureInfo.InvariantCulture), french);
			Assert.NotNull(Button(french));
			// After the relaunch the setting and the French button are still there, so both were
			// stored.
			Launch();
			Assert.Equal("fr", XQContext.Settings.AppLanguage);
			Assert.NotNull(Button(french));
		}
		[Fact]
		public void SettingsSwitchesAreKeptAfterARestart()
		{
			Launch();
			// Music is playing from the start.
			Assert.True(CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying());
			TapTopButton(0);
			CCControlSwitch Switch(int tag) => GameDriver.Find<CCControlSwitch>(s => s.Tag == tag);
			Assert.Null(Switch(2)); // auto end turn only with dice-less
			// The order matters: switch 2 is absent until dice-less is on, and Switch is looked up
			// again on each pass, so it is found by the time the loop reaches tag 2.
			foreach (int tag in new[] { 0, 1, 2, 3, 4 })
				GameDriver.Tap(Switch(tag));
			// Turning music off stops it straight away, before Confirm is tapped.
			Assert.False(CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying());
			TapButton(XRes.stdConfirm);
			Assert.Null(GameDriver.Find<SettingsDialog>());
			// After the relaunch all five values are as the taps left them.
			Launch();
			Assert.True(XQContext.Settings.IsDiceLess);
			Assert.True(XQContext.Settings.IsFastMovements);
			Assert.True(XQContext.Settings.IsAutoEndTurn);
			Assert.False(XQContext.Settings.IsMusicOn);
			Assert.False(XQContext.Settings.IsSoundOn);
			Assert.False(CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying());
		}

		[Fact]
		public void ReviewPromptOnTheFifthStartOpensTheStore()
		{
			Launch();
			Assert.Null(GameDriver.Find<ReviewPromptDialog>());
			// The counter is set to 4 and saved, so the next start, the fifth, shows the prompt.
			XQContext.Settings.ReviewRunCounter = 4;
			XQContext.Settings.Save();
			Launch();
			Assert.NotNull(GameDriver.Find<ReviewPromptDialog>());
			// Answering OK writes the store link to the console, records answer 1 and closes the
			// prompt.
			string log = ConsoleOf(() => TapButton(XRes.mainReviewPromptOK));
			Assert.Contains("market://details?id=", log);
			Assert.Equal(1, XQContext.Settings.ReviewAnswer);
			Assert.Null(GameDriver.Find<ReviewPromptDialog>());
		}

		[Fact]
		public void InfoButtonsOpenMailWebShareRateAndFacebook()
		{
			Launch();
			TapTopButton(3);
			Assert.NotNull(GameDriver.WaitForScene<InfoScene>());
			// The five icon buttons are the ones whose title is a single space.
			var buttons = GameDriver.Nodes(CCDirector.SharedDirector.RunningScene).OfType<CDControlButton>().Where(b => (b.TitleLabel as CCLabelBMFont)?.Text == " ").ToList();
			Assert.Equal(5, buttons.Count);
			string log = ConsoleOf(() => buttons.ForEach(b => GameDriver.Tap(b)));
			// Each tap logs one StartActivity; splitting on that word gives one more piece than
			// there are matches, hence Length - 1.
			Assert.Equal(5, log.Split("StartActivity").Length - 1);
			Assert.Contains("mailto:", log);
			Assert.Contains("facebook", log);
			// Back returns from the info scene to the main menu.
			TapButton(XRes.stdBack);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		[Fact]
		public void HelpTopicsShowTheirText()
		{
			Launch();
			TapTopButton(1);
			Assert.NotNull(GameDriver.WaitForScene<HelpScene>());
			// For each topic the title and the body are taken from the help resources in their
			// current culture.
			foreach (string code in new[] { "modes", "gamestart1", "gamestart2", "gamestart3", "searchitems", "searchroom", "chardetails", "attack1", "attack2", "items" })
			{
				TapButton(XHelpRes.ResourceManager.GetString("help_title_" + code, XHelpRes.Culture));
				Assert.NotNull(GameDriver.Find<GameHelpPanel>());
				// The body is compared after FormatLongText, so the label's text has to equal the
				// formatted text exactly.
				string text = UIHelper.FormatLongText(XHelpRes.ResourceManager.GetString("help_" + code, XHelpRes.Culture));
				Assert.NotNull(GameDriver.Find<CCLabelBMFont>(l => l.Text == text));
				CloseHelpPanel();
				Assert.Null(GameDriver.Find<GameHelpPanel>());
			}
		}

		[Fact]
		public void AchievementsListGooglePlayAndShare()
		{
			Launch();
			// Three achievements are unlocked in memory only, before the scene opens.
			foreach (string code in new[] { "aqarcherolvl5", "aqarcherolvl10", "aqakilledgoblow" })
				AchievementContext.UnlockedAchievements.Add(new Achievement(code));
			TapButton(XRes.mainMenuAchievements);
			Assert.NotNull(GameDriver.WaitForScene<AchievementsScene>());
			// the unlocked achievements come first, in the list's own order, then the locked ones
			var items = (List<AchievementListItem>)typeof(AchievementsListPanel).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameDriver.Find<AchievementsListPanel>());
			// The fourth entry is the first locked achievement in the list's own order.
			Assert.Equal(new[] { "aqarcherolvl5", "aqarcherolvl10", "aqakilledgoblow", "aqarcherolvl20" }, items.Take(4).Select(i => i.Code));
			Assert.NotNull(GameDriver.Find<AchievementsTrophiesPanel>());
			// The first button with a single-space title starts an activity, and Share logs a JPEG
			// share.
			var gplay = GameDriver.Nodes(CCDirector.SharedDirector.RunningScene).OfType<CDControlButton>().First(b => (b.TitleLabel as CCLabelBMFont)?.Text == " ");
			Assert.Contains("StartActivity", ConsoleOf(() => GameDriver.Tap(gplay)));
			Assert.Contains("image/jpeg", ConsoleOf(() => TapButton(XRes.stdShare)));
			// The share leaves a non-empty screenshot file somewhere under the data folder.
			Assert.Contains(Directory.GetFiles(dataDir, "AQ Adventures Achievements*.jpg", SearchOption.AllDirectories), f => new FileInfo(f).Length > 0);
		}
		[Fact]
		public void MarketListsProductsAndAnUnpaidPurchaseUnlocksNothing()
		{
			Launch();
			TapButton(XRes.mainMenuMarket);
			Assert.NotNull(GameDriver.WaitForScene<IAPScene>());
			// Waits until the product list holds cells, then requires more than three of them.
			Assert.True(GameDriver.Until(() => GameDriver.Find<CCTableViewCell>() != null));
			Assert.True(GameDriver.Nodes(GameDriver.Find<IAPListPanel>()).OfType<CCTableViewCell>().Count() > 3);
			IAPItemDetailsPanel details = GameDriver.Find<IAPItemDetailsPanel>();
			// The cells are fixed with ToList and tapped in turn, stopping once the details panel
			// shows the ultimate pack.
			foreach (CCTableViewCell cell in GameDriver.Nodes(GameDriver.Find<IAPListPanel>()).OfType<CCTableViewCell>().ToList())
				if (details.Product?.ProductId != IAPHelper.PRODUCT_ULTIMATE_PACK)
					GameDriver.Tap(cell.Children[0]);
			Assert.Equal(IAPHelper.PRODUCT_ULTIMATE_PACK, details.Product.ProductId);
			// Purchasing with nothing paid unlocks no product and shows no completion text, ads
			// stay on, and a locked hero remains.
			TapButton(XRes.iapPurchase);
			Assert.Empty(XQContext.UnlockedItems.IAPProducts);
			Assert.False(Shows(XRes.iapComplete));
			Assert.True(XQContext.IsAdsEnabled);
			Assert.Contains(XQContext.GetAvailableHeroes(), h => !h.IsEnabled);
		}

		// The coupon pages of the game server stand-in always refuse (a licence check): the code is not found.
		[Fact]
		public void CouponIsRefusedByTheServer()
		{
			// The server is started before Launch and stopped in finally, even when an assertion
			// fails.
			OnlineServer.Start();
			try
			{
				Launch();
				TapButton(XRes.mainMenuMarket);
				Assert.NotNull(GameDriver.WaitForScene<IAPScene>());
				Assert.True(GameDriver.Until(() => Button(XRes.iapRedeem) != null));
				TextReader stdin = Console.In;
				// The code is given on standard input for the redeem tap, and the earlier reader
				// is put back in finally.
				Console.SetIn(new StringReader("ROGUE-GIFT\n"));
				try { TapButton(XRes.iapRedeem); }
				finally { Console.SetIn(stdin); }
				Assert.True(GameDriver.Until(() => GameDriver.Find<ConfirmDialog>() != null));
				// The dialog shows the not-found text, nothing is unlocked, and the redeem button
				// is still offered.
				Assert.Equal(XRes.couponNotFound, GameDriver.Find<ConfirmDialog>().Text);
				Assert.Empty(XQContext.UnlockedItems.IAPProducts);
				Assert.NotNull(Button(XRes.iapRedeem));
			}
			finally
			{
				OnlineServer.Stop();
			}
		}

		// Taps the hero at the index in the list and returns the label of the details panel's button.
		private static string SelectHero(int index)
		{
			// The last button of the details panel reads Confirm for a playable hero and Purchase
			// for a locked one, which is what the callers check.
			CCTableViewCell cell = GameDriver.Nodes(GameDriver.Find<HeroesListPanel>()).OfType<CCTableViewCell>().First(c => c.Tag == index);
			GameDriver.Tap(cell.Children[0]);
			return (GameDriver.Nodes(GameDriver.Find<HeroSelectionCharPanel>()).OfType<CDControlButton>().Last().TitleLabel as CCLabelBMFont).Text;
		}

		private void StartNewAdventure(int heroIndex, int skin)
		{
			Assert.NotNull(GameDriver.WaitForScene<HeroSelectionScene>());
			GameDriver.Frames(5);
			// The chosen hero must be playable, so its button reads Confirm before it is tapped.
			Assert.Equal(XRes.heroesSelectionConfirm, SelectHero(heroIndex));
			TapButton(XRes.heroesSelectionConfirm);
			HeroSelectionSkinDialog dialog = GameDriver.Find<HeroSelectionSkinDialog>();
			// The skin is chosen by the tag of its button in the skin dialog, and twelve frames
			// let the next scene begin.
			GameDriver.Tap(GameDriver.Nodes(dialog).OfType<CDControlButton>().First(b => b.Tag == skin));
			GameDriver.Frames(12);
		}

		[Fact]
		public void NewAdventureWithOptionsHeroSkinAndIntro()
		{
			Launch();
			TapButton(XRes.mainMenuNewAdventure);
			Assert.NotNull(GameDriver.WaitForScene<OptionsSelectionScene>());
			GameDriver.Frames(10);
			// On this start the options screen shows help, which has to be closed before its
			// buttons can be tapped.
			Assert.NotNull(GameDriver.Find<GameHelpPanel>());
			CloseHelpPanel();
			// Remember is ticked first; selecting the mode tagged 1 then turns on dice-less, fast
			// movements and automatic end of turn together.
			TapButton(XRes.optSelRemember);
			Assert.True(XQContext.Settings.IsRememberOptions);
			GameDriver.Tap(GameDriver.Find<CDControlButton>(b => b.Tag == 1 && (b.TitleLabel as CCLabelBMFont)?.Text == XRes.stdSelect));
			Assert.True(XQContext.Settings.IsDiceLess && XQContext.Settings.IsFastMovements && XQContext.Settings.IsAutoEndTurn);
			StartNewAdventure(1, 2);
			Assert.NotNull(GameDriver.WaitForScene<IntroScene>());
			// The slot already exists and is loadable while the intro plays.
			Hero hero = (Hero)XQContext.Slot.Heroes[0];
			Assert.Equal(XQContext.GetAvailableHeroes()[1].HeroType, hero.HeroType);
			Assert.Equal(2, hero.SkinIndex);
			Assert.True(XQContext.Slots.HasLoadableSlot);
			// Waits for the begin button, up to 2000 calls of Frames with 0.5 as its second value.
			for (int i = 0; i < 2000 && Button(XRes.introBegin) == null; i++)
				GameDriver.Frames(1, 0.5f);
			TapButton(XRes.introBegin);
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.True(GameDriver.Until(() => GameDriver.Find<GameLayer>() != null));
		}
		// A saved adventure, made by the game's own slot code, then the game restarted to its menu.
		private void LaunchWithSavedAdventure(XQConsts.HeroesTypes hero)
		{
			Launch();
			// The slot is created and saved while the menu is up, and the relaunch then lets the
			// menu see the save.
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, hero, 1);
			XQContext.SaveCurrentSlot();
			Launch();
		}

		[Fact]
		public void ContinueTheSavedAdventure()
		{
			LaunchWithSavedAdventure(XQConsts.HeroesTypes.knight);
			// Continue loads the saved knight into the game.
			TapButton(XRes.mainMenuContinueAdventure);
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.Equal(XQConsts.HeroesTypes.knight, ((Hero)XQContext.Slot.Heroes[0]).HeroType);
		}

		[Fact]
		public void NewAdventureOverSavedOneAsksFirstAndCancelKeepsIt()
		{
			LaunchWithSavedAdventure(XQConsts.HeroesTypes.cleric);
			// Both flags are set in memory just before New Adventure is tapped.
			XQContext.Settings.IsRememberOptions = XQContext.Settings.HasAlreadyPlayed = true;
			TapButton(XRes.mainMenuNewAdventure);
			Assert.NotNull(GameDriver.Find<ConfirmDialog>(d => d.Text == XRes.mainMenuNewAdventureConfirm));
			// Cancel keeps the main menu and the save.
			TapButton(XRes.stdCancel);
			Assert.IsType<MainScene>(CCDirector.SharedDirector.RunningScene);
			Assert.True(XQContext.Slots.HasLoadableSlot);
			TapButton(XRes.mainMenuNewAdventure);
			// Confirm goes ahead with the new adventure, which replaces the cleric with the first
			// available hero.
			TapButton(XRes.stdConfirm);
			StartNewAdventure(0, 1); // remembered options: straight to the heroes; played before: no intro
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.Equal(XQContext.GetAvailableHeroes()[0].HeroType, ((Hero)XQContext.Slot.Heroes[0]).HeroType);
		}

		[Fact]
		public void LockedHeroLeadsToTheMarket()
		{
			Launch();
			XQContext.Settings.IsRememberOptions = true;
			TapButton(XRes.mainMenuNewAdventure);
			Assert.NotNull(GameDriver.WaitForScene<HeroSelectionScene>());
			GameDriver.Frames(5);
			// The first hero that is not enabled; its button reads Purchase and leads to the
			// market without creating any slot.
			int locked = XQContext.GetAvailableHeroes().FindIndex(h => !h.IsEnabled);
			Assert.Equal(XRes.heroesSelectionPurchase, SelectHero(locked));
			TapButton(XRes.heroesSelectionPurchase);
			Assert.NotNull(GameDriver.WaitForScene<IAPScene>());
			Assert.Null(XQContext.Slot);
		}

		[Fact]
		public void CloudSavesFindAndLoadBackTheGamesSave()
		{
			Launch();
			TapTopButton(4);
			Assert.NotNull(GameDriver.WaitForScene<CloudSavesScene>());
			// At first the cloud screen finds no data.
			Assert.True(GameDriver.Until(() => Shows(XRes.cloudSavesNoData)));
			TapButton(XRes.stdBack);
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, XQConsts.HeroesTypes.witch, 2);
			XQContext.SaveCurrentSlot();
			activity.PerformPause(); // the window closes: Program.cs pauses the activity once Run() returns, which backs the saves up
			Launch(); // a fresh run
			// The new run saves its own fighter slot, so finding the witch after the load shows
			// that the backed-up save replaced it.
			XQContext.CreateNewGameSlot(XQContext.GameModes.Adventure, XQConsts.HeroesTypes.fighter, 1);
			XQContext.SaveCurrentSlot();
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
			TapTopButton(4);
			Assert.True(GameDriver.Until(() => Button(XRes.cloudSavesLoad) != null));
			Assert.True(Shows(XRes.cloudSavesFound));
			TapButton(XRes.cloudSavesLoad);
			TapButton(XRes.stdConfirm);
			// Loading asks for confirmation and then reports success; a second Confirm returns to
			// the main menu.
			Assert.True(Shows(XRes.cloudSavesResultOk));
			TapButton(XRes.stdConfirm);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
			TapButton(XRes.mainMenuContinueAdventure);
			Assert.NotNull(GameDriver.WaitForScene<GameScene>());
			Assert.Equal(XQConsts.HeroesTypes.witch, ((Hero)XQContext.Slot.Heroes[0]).HeroType);
		}
	}
}
