// Stands in for MonoGame's Android-only members: AndroidGameActivity, Game.Activity (a C# 14 static extension property on
// Microsoft.Xna.Framework.Game), and Microsoft.Xna.Framework.GamerServices.Guide's keyboard input, which reads the answer as one
// line from standard input when it is redirected and has a line, else gives the default text.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Android.App.Activity
	{
	}

	public static class GameActivityExtension
	{
		private static AndroidGameActivity s_activity;

		extension(Game)
		{
			public static AndroidGameActivity Activity
			{
				get => s_activity;
				set => s_activity = value;
			}
		}
	}
}

namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		// A read of standard input that found no line yet (an open pipe with nothing in it) is kept for the next call.
		private static Task<string> pendingLine;

		public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
		{
			string line = null;
			if (Console.IsInputRedirected)
			{
				pendingLine ??= Task.Run(() => Console.In.ReadLine());
				if (pendingLine.Wait(TimeSpan.FromSeconds(1)))
				{
					line = pendingLine.Result;
					pendingLine = null;
				}
			}
			Console.WriteLine("[Guide] " + title + ": " + (line ?? defaultText));
			KeyboardInputResult result = new KeyboardInputResult(line ?? defaultText, state);
			callback?.Invoke(result);
			return result;
		}

		public static string EndShowKeyboardInput(IAsyncResult result)
		{
			return ((KeyboardInputResult)result).Text;
		}

		private sealed class KeyboardInputResult : IAsyncResult
		{
			internal KeyboardInputResult(string text, object state)
			{
				Text = text;
				AsyncState = state;
			}

			internal string Text { get; }
			public object AsyncState { get; }
			public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
			public bool CompletedSynchronously { get { return true; } }
			public bool IsCompleted { get { return true; } }
		}
	}
}
