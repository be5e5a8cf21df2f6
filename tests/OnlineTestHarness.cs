using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Cocos2D;

namespace Zenvodor.Tests
{
	/// <summary>
	/// The game server stand-in (stubs/GameServer), run with `dotnet GameServer.dll port dataDir` on a free local port chosen
	/// once per test run: every SERVER_ADDRESS is read once from ZENVODOR_SERVER_ADDRESS, set here before any test runs.
	/// </summary>
	public static class OnlineServer
	{
		public static readonly int Port = FreePort();
		private static Process process;
		private static string dataDir;

		[ModuleInitializer]
		internal static void SetAddress()
		{
			Environment.SetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS", "http://127.0.0.1:" + Port + "/");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
		}

		private static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Starts the server on a fresh data folder (seeded with its quests) unless it runs.</summary>
		public static void Start()
		{
			if (process != null && !process.HasExited)
			{
				return;
			}
			dataDir = Path.Combine(Path.GetTempPath(), "zenvodor-gameserver-" + Guid.NewGuid().ToString("N"));
			var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
			psi.ArgumentList.Add(Port.ToString());
			psi.ArgumentList.Add(dataDir);
			process = Process.Start(psi);
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			var until = DateTime.Now.AddSeconds(30);
			while (true)
			{
				try
				{
					using (var wc = new WebClient())
					{
						wc.DownloadString("http://127.0.0.1:" + Port + "/aqa_and_check.php");
					}
					return;
				}
				catch (WebException) when (DateTime.Now < until && !process.HasExited)
				{
					Thread.Sleep(100);
				}
			}
		}

		public static void Stop()
		{
			if (process != null && !process.HasExited)
			{
				process.Kill();
				process.WaitForExit();
			}
			process = null;
			try
			{
				Directory.Delete(dataDir, true);
			}
			catch
			{
			}
		}
	}

	/// <summary>The server for a test class: started before its first test, stopped after its last.</summary>
	public sealed class OnlineServerFixture : IDisposable
	{
		public OnlineServerFixture()
		{
			OnlineServer.Start();
		}

		public void Dispose()
		{
			OnlineServer.Stop();
		}
	}

	/// <summary>
	/// A game frame loop for the tests: installs a synchronization context on the test thread, so WebClient's completions
	/// (which the game handles on the thread that started the call) run between frames, as on the game thread.
	/// </summary>
	public sealed class GameLoop : SynchronizationContext, IDisposable
	{
		private readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
		private readonly SynchronizationContext previous = Current;
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "zenvodor-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string previousDataDir = Environment.GetEnvironmentVariable("ZENVODOR_DATA_DIR");

		public GameLoop()
		{
			SetSynchronizationContext(this);
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", DataDir);
			CCDrawManager.SetDesignResolutionSize(1280, 720, CCResolutionPolicy.FixedHeight);
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			posted.Enqueue((d, state));
		}

		/// <summary>Runs the completions that arrived, then one frame.</summary>
		public void Tick(float dt = 0.05f)
		{
			while (posted.TryDequeue(out var p))
			{
				p.Item1(p.Item2);
			}
			CCDirector.SharedDirector.MainLoop(dt);
		}

		/// <summary>Ticks frames until the condition holds (fails after a timeout).</summary>
		public void Until(Func<bool> done, int seconds = 20)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				if (DateTime.Now > until)
				{
					throw new TimeoutException("the game did not get there in time");
				}
				Tick();
				Thread.Sleep(5);
			}
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Tick();
			}
		}

		public void Run(CCScene scene)
		{
			CCDirector.SharedDirector.ResetSceneStack();
			CCDirector.SharedDirector.RunWithScene(scene);
			Tick();
		}

		public static CCScene Scene
		{
			get { return CCDirector.SharedDirector.RunningScene; }
		}

		/// <summary>The nodes of type T under a node, depth first.</summary>
		public static IEnumerable<T> All<T>(CCNode node) where T : CCNode
		{
			if (node is T t)
			{
				yield return t;
			}
			if (node.Children != null)
			{
				foreach (CCNode child in node.Children.ToList())
				{
					foreach (T found in All<T>(child))
					{
						yield return found;
					}
				}
			}
		}

		/// <summary>The visible, enabled button of the running scene showing this title.</summary>
		public static CCControlButton Button(string title)
		{
			return All<CCControlButton>(Scene).Single(b => b.Visible && b.Enabled && IsShown(b) && (b.TitleLabel as CCLabelBMFont)?.Text == title);
		}

		public static bool HasButton(string title)
		{
			return All<CCControlButton>(Scene).Any(b => b.Visible && b.Enabled && IsShown(b) && (b.TitleLabel as CCLabelBMFont)?.Text == title);
		}

		public static bool IsShown(CCNode node)
		{
			for (CCNode n = node; n != null; n = n.Parent)
			{
				if (!n.Visible)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Taps the middle of a node (design space, y up), then lets 1.5 s of game time go by.</summary>
		public void Tap(CCNode node)
		{
			Tap(ToWorld(node, new CCPoint(node.ContentSize.Width / 2, node.ContentSize.Height / 2)));
		}

		public void Tap(CCPoint p)
		{
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Began);
			CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(p, CCTouchPhase.Ended);
			Frames(30); // dialogs slide in and out, scenes change

		}

		public void TapCell(int listIndex, int idx)
		{
			GameDriver.TapCell(All<CCTableView>(Scene).Where(IsShown).ElementAt(listIndex), idx);
			Frames(30);
		}

		public void Tap(string buttonTitle)
		{
			Tap(Button(buttonTitle));
		}

		// the world point of a point in a node's space, from the node's (affine) world-to-node conversion
		private static CCPoint ToWorld(CCNode node, CCPoint local)
		{
			CCPoint o = node.ConvertToNodeSpace(new CCPoint(0, 0));
			CCPoint ex = node.ConvertToNodeSpace(new CCPoint(1, 0));
			CCPoint ey = node.ConvertToNodeSpace(new CCPoint(0, 1));
			float a = ex.X - o.X, b = ey.X - o.X, c = ex.Y - o.Y, d = ey.Y - o.Y;
			float rx = local.X - o.X, ry = local.Y - o.Y, det = a * d - b * c;
			return new CCPoint((rx * d - b * ry) / det, (a * ry - c * rx) / det);
		}

		public void Dispose()
		{
			SetSynchronizationContext(previous);
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", previousDataDir);
			try
			{
				Directory.Delete(DataDir, true);
			}
			catch
			{
			}
		}
	}
}
