using System;
using System.Collections.Concurrent;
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
		/// <summary>
		/// Chosen once per process and never changed, so the address set below, the server's port
		/// and every test agree for the whole run.
		/// </summary>
		public static readonly int Port = FreePort();
		private static Process process;
		private static string dataDir;

		/// <summary>
		/// A module initializer runs before any other code in this assembly, so the variable is set
		/// before the game reads its server address once. The exit hook keeps the server process
		/// from outliving the test run.
		/// </summary>
		[ModuleInitializer]
		internal static void SetAddress()
		{
			Environment.SetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS", "http://127.0.0.1:" + Port + "/");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
		}

		private static int FreePort()
		{
			// Port 0 makes the OS pick a free port; the listener is stopped at once so the server
			// can bind that port itself.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Starts the server on a fresh data folder (seeded with its quests) unless it runs.</summary>
		public static void Start()
		{
			// Returns while the server still runs, so the class fixture and each test's
			// constructor both call this but only one server starts.
			if (process != null && !process.HasExited)
			{
				return;
			}
			// A new folder on every start, so a restart after Stop begins again from the seeded
			// data, not from what earlier tests changed.
			dataDir = Path.Combine(Path.GetTempPath(), "zenvodor-gameserver-" + Guid.NewGuid().ToString("N"));
			var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
			psi.ArgumentList.Add(Port.ToString());
			psi.ArgumentList.Add(dataDir);
			process = Process.Start(psi);
			// Redirected output is read and dropped so the child process never blocks on a full
			// pipe.
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			// Polls for up to 30 s. Once time is up or the server has exited, the filter lets the
			// WebException escape, so a failed start throws instead of looping forever.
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
				// Waits for the exit so the port and the data folder are free before the folder is
				// deleted or the server restarted.
				process.Kill();
				process.WaitForExit();
			}
			process = null;
			// Failures are ignored: Stop also runs at process exit, when the folder may be gone or
			// never made.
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
		/// <summary>
		/// Captured by the field initializer, before the constructor installs this context, so
		/// Dispose can put the old one back.
		/// </summary>
		private readonly SynchronizationContext previous = Current;
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "zenvodor-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Read before the constructor overwrites it, for the same reason.
		/// </summary>
		private readonly string previousDataDir = Environment.GetEnvironmentVariable("ZENVODOR_DATA_DIR");

		public GameLoop()
		{
			SetSynchronizationContext(this);
			Environment.SetEnvironmentVariable("ZENVODOR_DATA_DIR", DataDir);
			CCDrawManager.SetDesignResolutionSize(1280, 720, CCResolutionPolicy.FixedHeight);
		}

		/// <summary>
		/// Only queues the callback, so completions run on the test thread at the next Tick, never
		/// on the network thread.
		/// </summary>
		public override void Post(SendOrPostCallback d, object state)
		{
			posted.Enqueue((d, state));
		}

		/// <summary>Runs the completions that arrived, then one frame.</summary>
		public void Tick(float dt = 0.05f)
		{
			// Drains everything queued, including callbacks posted while draining, before the
			// frame, so the frame sees their results.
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
			// Checked before the first tick, so a condition that already holds returns at once.
			// The short sleep gives replies time to arrive between frames.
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
			// Clears scenes a previous test left on the stack.
			CCDirector.SharedDirector.ResetSceneStack();
			CCDirector.SharedDirector.RunWithScene(scene);
			Tick();
		}

		public static CCScene Scene
		{
			get { return CCDirector.SharedDirector.RunningScene; }
		}

		/// <summary>The visible, enabled button of the running scene showing this title.</summary>
		public static CCControlButton Button(string title)
		{
			// Single throws when no button or more than one matches, so a title must be unique
			// among shown, enabled buttons.
			return GameDriver.Nodes(Scene).OfType<CCControlButton>().Single(b => b.Visible && b.Enabled && GameDriver.IsShown(b) && (b.TitleLabel as CCLabelBMFont)?.Text == title);
		}

		public static bool HasButton(string title)
		{
			return GameDriver.Nodes(Scene).OfType<CCControlButton>().Any(b => b.Visible && b.Enabled && GameDriver.IsShown(b) && (b.TitleLabel as CCLabelBMFont)?.Text == title);
		}

		/// <summary>Taps the middle of a node (GameDriver), then lets 1.5 s of game time go by with the web replies.</summary>
		public void Tap(CCNode node)
		{
			GameDriver.Tap(node);
			Frames(30); // dialogs slide in and out, scenes change
		}

		public void Tap(CCPoint p)
		{
			GameDriver.Tap(p);
			Frames(30);
		}

		public void TapCell(int listIndex, int idx)
		{
			// The index counts only the shown table views, in node order.
			GameDriver.TapCell(GameDriver.Nodes(Scene).OfType<CCTableView>().Where(GameDriver.IsShown).ElementAt(listIndex), idx);
			Frames(30);
		}

		public void Tap(string buttonTitle)
		{
			Tap(Button(buttonTitle));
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
