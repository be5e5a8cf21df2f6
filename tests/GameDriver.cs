using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cocos2D;
using Microsoft.Xna.Framework;
using Xunit;

namespace Zenvodor.Tests
{
	// Drives a game as a player would: starts it through its own activity, ticks the director and taps nodes
	// through the touch dispatcher.
	public static class GameDriver
	{
		/// <summary>
		/// Each call makes a fresh directory with a GUID name. The environment variable is
		/// process-wide, so a game started after a later call uses that later directory.
		/// </summary>
		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zenvodor-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", dir);
			return dir;
		}

		// Initialises the game (window, AppDelegate, first scene) with one MonoGame frame; later frames are ticked here.
		public static void Start(Game game)
		{
			// MonoGame takes the first thread that used it for its UI thread, and xunit may run a later test class on another
			// thread: the game's UI thread is the one that starts it
			typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, Environment.CurrentManagedThreadId);
			// Later frames go straight to the director's MainLoop, not through MonoGame.
			game.RunOneFrame();
			Frames(2);
		}

		/// <summary>
		/// Each frame advances dt seconds of game time; no real time passes.
		/// </summary>
		public static void Frames(int count, float dt = 0.1f)
		{
			for (int i = 0; i < count; i++)
				CCDirector.SharedDirector.MainLoop(dt);
		}

		// Ticks until the condition holds; false after maxSeconds of game time. Each frame also lets 10 ms of real time pass,
		// for the work that the games do on other threads (loading, web requests).
		public static bool Until(Func<bool> condition, float maxSeconds = 30f)
		{
			// With the default 30 s this is about 300 frames, and at least 3 s of real time from
			// the sleeps.
			for (float t = 0; t < maxSeconds; t += 0.1f)
			{
				if (condition())
					return true;
				CCDirector.SharedDirector.MainLoop(0.1f);
				System.Threading.Thread.Sleep(10);
			}
			// The condition is checked once more, so a change made by the last frame still counts.
			return condition();
		}

		public static T WaitForScene<T>(float maxSeconds = 30f) where T : CCScene
		{
			// Gives null if the scene did not arrive in time.
			Until(() => CCDirector.SharedDirector.RunningScene is T, maxSeconds);
			return CCDirector.SharedDirector.RunningScene as T;
		}

		public static IEnumerable<CCNode> Nodes(CCNode root)
		{
			if (root == null)
				yield break;
			yield return root;
			if (root.Children == null)
				yield break;
			// Children are copied first, so nodes added or removed while the caller walks the tree
			// do not break the enumeration.
			foreach (CCNode child in root.Children.ToList())
				foreach (CCNode node in Nodes(child))
					yield return node;
		}

		public static T Find<T>(Func<T, bool> match = null) where T : CCNode
		{
			// Depth-first with parents before children; only a node whose whole chain of parents
			// is visible can match.
			return Nodes(CCDirector.SharedDirector.RunningScene).OfType<T>().FirstOrDefault(n => IsShown(n) && (match == null || match(n)));
		}

		public static bool IsShown(CCNode node)
		{
			for (CCNode n = node; n != null; n = n.Parent)
				if (!n.Visible)
					return false;
			return true;
		}

		// The world point of a node-space point, from the inverse that the node gives (its transform is affine).
		public static CCPoint ToWorld(CCNode node, CCPoint local)
		{
			// These three points give the world-to-node map as an offset o and a matrix [a b; c
			// d], and the 2x2 inverse solves it for the world point. E.g. o=(-5,0), ex=(-4.5,0),
			// ey=(-5,0.5) give a=d=0.5, b=c=0, det=0.25, and local (1,1) maps to world (12,2).
			CCPoint o = node.ConvertToNodeSpace(new CCPoint(0, 0));
			CCPoint ex = node.ConvertToNodeSpace(new CCPoint(1, 0));
			CCPoint ey = node.ConvertToNodeSpace(new CCPoint(0, 1));
			float a = ex.X - o.X, b = ey.X - o.X, c = ex.Y - o.Y, d = ey.Y - o.Y;
			float det = a * d - b * c;
			float px = local.X - o.X, py = local.Y - o.Y;
			return new CCPoint((d * px - b * py) / det, (a * py - c * px) / det);
		}

		public static void Tap(CCPoint world)
		{
			CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;
			// Began and Ended at the same point make a tap; the frame after it lets the scene act
			// on it.
			dispatcher.DispatchTouch(world, CCTouchPhase.Began);
			dispatcher.DispatchTouch(world, CCTouchPhase.Ended);
			Frames(1);
		}

		// Taps the middle of a list's cell that is in view.
		public static void TapCell(CCTableView table, int idx)
		{
			CCTableViewCell cell = table.CellAtIndex(idx);
			Assert.True(cell != null, "cell " + idx + " is not in view");
			// The cell size comes from the table's data source; the table's Delegate must
			// implement ICCTableViewDataSource, or this cast throws.
			CCSize size = ((ICCTableViewDataSource)table.Delegate).TableCellSizeForIndex(table, idx);
			Tap(ToWorld(cell, new CCPoint(size.Width / 2, size.Height / 2)));
		}

		public static void Tap(CCNode node)
		{
			Tap(ToWorld(node, new CCPoint(node.ContentSize.Width / 2, node.ContentSize.Height / 2)));
		}
	}
}
