/*
 * Drives the adventure flow end to end through the XQuest2Start harness. Each test builds its game
 * inside a using block, so the console and the game are released even when an assertion fails. The
 * static helpers chain button taps by handler name, and the shop tests reuse NewGame, Confirm and
 * ToCity. Tests that need a city write the save state directly through XQContext, save the slot
 * and restart, so the next launch reads that state from the same data directory.
 */
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Scenes.Intro;
using Zenvodor.XQuest2Base.Scenes.MainSlots;
using Zenvodor.XQuest2Base.Scenes.Map;
using Zenvodor.XQuest2Base.Scenes.ModeSelection;
using Zenvodor.XQuest2Base.Scenes.QuestHub;

namespace Zenvodor.Tests
{
	public class XQuest2StartAdventureTests
	{
		// Adventure with no saves: mode selection, the intro, then the quest hub of the first quest.
		public static void NewGame(int mode = 0)
		{
			// With no saved slot, the Adventure button leads straight to mode selection. Once a
			// slot exists it opens the slot list instead, so this helper works only on fresh data.
			XQuest2Start.Go<ModeSelectionScene>("btnAdventure_OnButtonTap");
			// The mode button is picked by its Tag. The default 0 takes the first one; passing 1
			// is the case the first test checks as hardcore.
			XQuest2Start.Tap("btnStartGame_OnButtonTap", b => b.Tag == mode);
			ReadIntro();
			XQuest2Start.Go<QuestHubScene>("playButton_OnButtonTap");
		}

		// The Play button shows once the story has scrolled to its end.
		public static void ReadIntro()
		{
			Assert.NotNull(GameDriver.WaitForScene<IntroScene>());
			// Polls frame by frame until an enabled button hooked to the Play handler exists,
			// giving up after 3000 passes. No timeout is asserted here, so a missing button shows
			// up as the failed Go that follows.
			for (int i = 0; i < 3000 && XQuest2Start.Button("playButton_OnButtonTap") == null; i++)
				GameDriver.Frames(1, 0.05f);
		}

		public static void Confirm()
		{
			// Fails the test if no enabled button hooked to btnConfirm is on the running scene.
			XQuest2Start.Tap("btnConfirm_OnButtonTap");
		}

		[Fact]
		public void NewGame_ModeIntroAndQuestHub_SavedInSlotOne()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2Start.Go<ModeSelectionScene>("btnAdventure_OnButtonTap");
				// Tag 1 is chosen here, and the asserts below expect hardcore mode, a current
				// quest status and exactly one saved slot.
				XQuest2Start.Tap("btnStartGame_OnButtonTap", b => b.Tag == 1);
				ReadIntro();
				XQuest2Start.Go<QuestHubScene>("playButton_OnButtonTap");
				Assert.True(XQContext.IsHardcoreMode);
				Assert.NotNull(XQContext.Slot.CurrentQuestStatus);
				Assert.Single(XQContext.Slots.SavedSlotsInfos);
			}
		}

		[Fact]
		public void Slots_ContinueOpensTheQuestHub_NewGameInAnEmptySlotAsksTheMode()
		{
			using (var g = new XQuest2Start())
			{
				NewGame();
				// Restart disposes the game and launches again on the same data directory. The
				// slot saved by NewGame is read back, so Adventure now opens the slot list.
				g.Restart();
				XQuest2Start.Go<MainSlotsScene>("btnAdventure_OnButtonTap");
				XQuest2Start.Go<QuestHubScene>("btnContinueGame_OnButtonTap");
				g.Restart();
				XQuest2Start.Go<MainSlotsScene>("btnAdventure_OnButtonTap");
				// New Game in a free slot goes to mode selection and sets TmpSlotIndex to a value
				// other than 0.
				XQuest2Start.Go<ModeSelectionScene>("btnNewGame_OnButtonTap");
				Assert.NotEqual(0, XQContext.TmpSlotIndex);
			}
		}

		[Fact]
		public void Slots_CloudBackupThenDeleteThenRestore()
		{
			using (var g = new XQuest2Start())
			{
				NewGame();
				g.Restart();
				XQuest2Start.Go<MainSlotsScene>("btnAdventure_OnButtonTap");
				// Backup asks for a confirmation, then the test waits for a label with the success
				// text before dismissing it with the second Confirm.
				XQuest2Start.Tap("btnBackupSaves_OnButtonTap");
				Confirm();
				Assert.True(GameDriver.Until(() => GameDriver.Find<CCLabelBMFont>(l => l.Text == XRes.savedSlotsOperationSuccess) != null, 5));
				Confirm();
				XQuest2Start.Tap("btnDeleteSave_OnButtonTap");
				Confirm();
				// Deleting the only slot empties the saved list and removes Continue, so Button
				// finds nothing and returns null.
				Assert.Empty(XQContext.Slots.SavedSlotsInfos);
				Assert.Null(XQuest2Start.Button("btnContinueGame_OnButtonTap"));
				XQuest2Start.Tap("btnRestoreSaves_OnButtonTap");
				Confirm();
				// Continue reappearing marks the restore as done, after which exactly one slot is
				// listed again.
				Assert.True(GameDriver.Until(() => XQuest2Start.Button("btnContinueGame_OnButtonTap") != null, 5));
				Assert.Single(XQContext.Slots.SavedSlotsInfos);
			}
		}

		// The intro quest done (as the dungeon's end confirms it, with the gold and the first runes found), Continue leads to the
		// city, with the map below it.
		public static void ToCity(XQuest2Start g, string locationId = "loc001", int gold = 0, int runes = 0)
		{
			NewGame();
			// Gold and runes go into the running quest status before ConfirmQuestStatus(true), so
			// they are part of the status it confirms.
			XQContext.Slot.CurrentQuestStatus.PlayerGold = gold;
			for (int i = 0; i < runes; i++)
				XQContext.Slot.CurrentQuestStatus.Runes.AddRune(new Zenvodor.XQuest2Base.Domain.Cards.GameCardItem(XQConsts.ItemCardTypes.Rune1 + i, 0));
			XQContext.ConfirmQuestStatus(true);
			XQContext.Slot.CurrentLocationId = locationId;
			// The slot must be saved before the restart below, which only sees saved data.
			// Continue then opens the city of CurrentLocationId.
			XQContext.SaveCurrentSlot();
			g.Restart();
			XQuest2Start.Go<MainSlotsScene>("btnAdventure_OnButtonTap");
			XQuest2Start.Go<CityScene>("btnContinueGame_OnButtonTap");
		}

		[Fact]
		public void City_QuestDetailsThenBegin_OpensTheQuestHubOfThatQuest()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g);
				// Cell 1 of the city's list opens the quest details dialog. Its quest is kept so
				// its file name can be compared once the hub opens.
				XQuest2Start.TapCell(1);
				var details = GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.QuestDetailsDialog>();
				Assert.NotNull(details);
				Confirm();
				Assert.NotNull(GameDriver.WaitForScene<QuestHubScene>());
				Assert.Equal(details.Quest.FileName, XQContext.Slot.CurrentQuestStatus.QuestSystemFileName);
				// Ten frames let the hub's first-visit help appear, so CloseHelp can dismiss it
				// before Begin is tapped.
				GameDriver.Frames(10);
				XQuest2Start.CloseHelp();
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.Game.GameScene>("btnBeginLevel_OnButtonTap");
			}
		}

		[Fact]
		public void TeamSelection_ForASmallerTeam_PickTheHeroesThenConfirm()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g, "loc017");
				XQuest2Start.TapCell(0);
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.TeamSelection.TeamSelectionScene>("btnConfirm_OnButtonTap");
				// The hero button is picked through its parent panel's HeroIndex, choosing index
				// 2.
				XQuest2Start.Tap("HeroIconPanel_OnButtonTap", b => b.Parent is Zenvodor.XQuest2Base.Scenes.Panels.HeroIconPanel p && p.HeroIndex == 2);
				// a declined confirmation leaves the screen free to go back
				XQuest2Start.Tap("btnContinue_OnButtonTap");
				XQuest2Start.Tap("btnCancel_OnButtonTap");
				XQuest2Start.Go<CityScene>("OnBackButtonTap");
				XQuest2Start.TapCell(0);
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.TeamSelection.TeamSelectionScene>("btnConfirm_OnButtonTap");
				XQuest2Start.Tap("HeroIconPanel_OnButtonTap", b => b.Parent is Zenvodor.XQuest2Base.Scenes.Panels.HeroIconPanel p && p.HeroIndex == 2);
				XQuest2Start.Tap("btnContinue_OnButtonTap");
				XQuest2Start.Go<QuestHubScene>("btnConfirm_OnButtonTap");
				Assert.Single(XQContext.Slot.CurrentQuestStatus.Heroes);
				// The confirmed team holds one hero whose type matches index 2 of
				// GetSlotEnabledHeroes, which ties HeroIndex to that list.
				Assert.Equal(XQContext.GetSlotEnabledHeroes()[2].HeroType, XQContext.Slot.CurrentQuestStatus.Heroes[0].HeroType);
			}
		}

		[Fact]
		public void QuestHub_HeroesThenAbandonBackToTheCity()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g);
				XQuest2Start.TapCell(1);
				Confirm();
				GameDriver.WaitForScene<QuestHubScene>();
				GameDriver.Frames(10);
				XQuest2Start.CloseHelp();
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.HeroesHub.HeroesHubScene>("btnHeroes_OnButtonTap");
				XQuest2Start.Go<QuestHubScene>("OnBackButtonTap");
				XQuest2Start.Tap("btnAbandonQuest_OnButtonTap");
				XQuest2Start.Go<CityScene>("btnConfirm_OnButtonTap");
				// After the confirmed abandon, the slot no longer has a current quest status.
				Assert.Null(XQContext.Slot.CurrentQuestStatus);
			}
		}
		[Fact]
		public void City_TheArenasLeaderboardButtonOpensGooglePlaysLeaderboards()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g, "loc017");
				XQuest2Start.Tap("btnLeaderboard_OnButtonTap");
				// The leaderboard request is checked only through the console output, which the
				// harness redirects into g.Log.
				Assert.Contains("com.google.android.gms.games.VIEW_LEADERBOARDS", g.Log.ToString());
			}
		}

		[Fact]
		public void Map_AnOpenLocationOpensItsCity()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g, "loc017");
				XQuest2Start.Go<MapScene>("OnBackButtonTap");
				var locations = QuestsHelper.GetLocations();
				// Map icon tags index into GetLocations(), so the predicate picks the icon whose
				// location is loc001.
				XQuest2Start.Tap("mapIcon_OnButtonTap", b => locations[b.Tag].LocationId == "loc001");
				Assert.NotNull(GameDriver.WaitForScene<CityScene>());
				Assert.Equal("loc001", XQContext.Slot.CurrentLocationId);
			}
		}

		[Fact]
		public void Map_ALockedLocationAsksToBuyThenOpensTheMarket()
		{
			using (var g = new XQuest2Start())
			{
				ToCity(g);
				XQuest2Start.Go<MapScene>("OnBackButtonTap");
				var locations = QuestsHelper.GetLocations();
				// The icon chosen belongs to a location that is an in-app purchase and not yet
				// enabled. Confirming its prompt opens the IAP scene.
				XQuest2Start.Tap("mapIcon_OnButtonTap", b => locations[b.Tag].IsIAP && !locations[b.Tag].IsEnabled);
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.IAP.IAPScene>("btnConfirm_OnButtonTap");
			}
		}
	}
}
