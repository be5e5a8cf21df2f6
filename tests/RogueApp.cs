using System;
using Cocos2D;
using Xunit;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueLite.MonoDroid;

namespace Zenvodor.Tests
{
	// XQuest Rogue started from the program's start (MainActivity) on a data folder of its own, without a game server.
	public abstract class RogueApp : IDisposable
	{
		protected readonly string dataDir;
		protected MainActivity activity;

		static RogueApp()
		{
			// no game server: a closed local port (the online tests' harness may have set its own address already)
			if (Environment.GetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS") == null)
				Environment.SetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS", "http://127.0.0.1:1/");
		}

		protected RogueApp()
		{
			dataDir = GameDriver.NewDataDir();
		}

		public void Dispose()
		{
			activity?.Game.Dispose();
		}

		// Starts (or restarts, on the same data folder) the game and waits for its main menu.
		protected virtual void Launch()
		{
			// The old game is disposed before relaunching on the same folder, so the new one reads
			// what the old one saved.
			activity?.Game.Dispose();
			activity = new MainActivity();
			activity.PerformCreate(null);
			GameDriver.Start(activity.Game);
			Assert.NotNull(GameDriver.WaitForScene<MainScene>());
		}

		protected static CDControlButton Button(string text)
		{
			return GameDriver.Find<CDControlButton>(b => b.Enabled && (b.TitleLabel as CCLabelBMFont)?.Text == text);
		}

		protected static void TapButton(string text)
		{
			CDControlButton button = Button(text);
			Assert.True(button != null, "no button " + text);
			GameDriver.Tap(button);
			// Gives the UI 12 frames to react to the tap.
			GameDriver.Frames(12);
		}
	}
}
