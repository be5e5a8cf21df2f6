// Stands in for Google Play services (Xamarin.GooglePlayServices Base, Games, Drive): the GoogleApiClient, Play Games sign-in,
// achievements, leaderboards and saved-game snapshots, as GameHelper calls them. Sign-in succeeds locally (the connect callbacks
// fire at the game's next frame); achievements and leaderboard scores are kept in memory; snapshots are files in the app's data folder.
// Pending results hand their result to the callback when it is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Common.Data;
using Android.Gms.Games.Achievement;
using Android.Gms.Games.LeaderBoard;
using Android.Gms.Games.Snapshot;
using Android.OS;
using Android.Views;
using Stubs;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;

		// A local sign-in never fails, so there is nothing to resolve.
		public bool HasResolution
		{
			get { return false; }
		}

		public void StartResolutionForResult(Activity activity, int requestCode)
		{
			throw new InvalidOperationException("This connection result has no resolution.");
		}
	}

	public static class GooglePlayServicesUtil
	{
		public static int IsGooglePlayServicesAvailable(Context context)
		{
			// This always gives Success, whereas the library returns a missing, disabled or
			// update-required code on a device without current Google Play services.
			return ConnectionResult.Success;
		}
	}
}

namespace Android.Gms.Common.Data
{
	public class DataBuffer : Java.Lang.Object
	{
		private readonly List<Java.Lang.Object> items;

		internal DataBuffer(IEnumerable<Java.Lang.Object> items)
		{
			this.items = items.ToList();
		}

		public int Count
		{
			get { return items.Count; }
		}

		public Java.Lang.Object Get(int index)
		{
			return items[index];
		}
	}
}

namespace Android.Gms.Common.Apis
{
	public class Api
	{
		internal Api(string name) { Name = name; }
		public string Name { get; }
	}

	public class Scope
	{
		internal Scope(string uri) { Uri = uri; }
		public string Uri { get; }
	}

	public class Status : Java.Lang.Object
	{
		internal Status(int statusCode) { StatusCode = statusCode; }
		public int StatusCode { get; }
	}

	public interface IResult
	{
		Status Status { get; }
	}

	public interface IResultCallback
	{
		void OnResult(Java.Lang.Object result);
	}

	public interface IPendingResult
	{
		void SetResultCallback(IResultCallback callback);
	}

	internal sealed class PendingResult : IPendingResult
	{
		private readonly Java.Lang.Object result;

		internal PendingResult(Java.Lang.Object result)
		{
			this.result = result;
		}

		public void SetResultCallback(IResultCallback callback)
		{
			// The callback runs at once, inside this call, so code after SetResultCallback runs
			// after it; the library delivers the result later, on the main thread.
			callback.OnResult(result);
		}
	}

	public interface IGoogleApiClientConnectionCallbacks
	{
		void OnConnected(Bundle connectionHint);
		void OnConnectionSuspended(int cause);
	}

	public interface IGoogleApiClientOnConnectionFailedListener
	{
		void OnConnectionFailed(ConnectionResult result);
	}

	public interface IGoogleApiClient : IDisposable
	{
		bool IsConnected { get; }
		bool IsConnecting { get; }
		void Connect();
		void Disconnect();
		void Reconnect();
	}

	public class GoogleApiClientBuilder
	{
		private readonly IGoogleApiClientConnectionCallbacks callbacks;
		private string accountName;

		public GoogleApiClientBuilder(Context context, IGoogleApiClientConnectionCallbacks callbacks, IGoogleApiClientOnConnectionFailedListener listener)
		{
			// The failure listener is dropped, so OnConnectionFailed is never called in this stub.
			this.callbacks = callbacks;
		}

		/// <summary>
		/// APIs, scopes and popup settings are ignored here: once connected, every Games and
		/// snapshot call works, whatever was added to the builder.
		/// </summary>
		public GoogleApiClientBuilder AddApi(Api api) { return this; }
		public GoogleApiClientBuilder AddScope(Scope scope) { return this; }
		public GoogleApiClientBuilder SetGravityForPopups(int gravity) { return this; }
		public GoogleApiClientBuilder SetViewForPopups(View view) { return this; }
		public GoogleApiClientBuilder SetAccountName(string accountName) { this.accountName = accountName; return this; }

		public IGoogleApiClient Build()
		{
			return new LocalApiClient(callbacks, string.IsNullOrEmpty(accountName) ? System.Environment.UserName : accountName);
		}
	}

	// Signs in the local user.
	internal sealed class LocalApiClient : Java.Lang.Object, IGoogleApiClient
	{
		private readonly IGoogleApiClientConnectionCallbacks callbacks;

		internal LocalApiClient(IGoogleApiClientConnectionCallbacks callbacks, string accountName)
		{
			this.callbacks = callbacks;
			AccountName = accountName;
		}

		internal string AccountName { get; }
		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }

		// As on Android, the connection comes back later, on the main thread: once the game runs its next frame.
		public void Connect()
		{
			if (IsConnected || IsConnecting) return;
			IsConnecting = true;
			Cocos2D.CCApplication.Posted.Enqueue(() =>
			{
				IsConnecting = false;
				IsConnected = true;
				callbacks.OnConnected(null);
			});
		}

		public void Disconnect() { IsConnected = false; IsConnecting = false; }

		public void Reconnect()
		{
			Disconnect();
			Connect();
		}

		public void Dispose() { Disconnect(); }

		// What the Games API requires before each call.
		internal static LocalApiClient Connected(IGoogleApiClient client)
		{
			LocalApiClient local = client as LocalApiClient;
			if (local == null || !local.IsConnected) throw new InvalidOperationException("GoogleApiClient is not connected yet.");
			return local;
		}
	}
}

namespace Android.Gms.Drive
{
	public static class DriveClass
	{
		public static readonly Scope ScopeAppfolder = new Scope("https://www.googleapis.com/auth/drive.appdata");
	}
}

namespace Android.Gms.Games
{
	public static class GamesStatusCodes
	{
		public const int StatusOk = 0;
		public const int StatusSnapshotNotFound = 4000;
		public const int StatusSnapshotConflict = 4004;
	}

	public static class GamesClass
	{
		public static readonly Api Api = new Api("Games.API");
		public static readonly Scope ScopeGames = new Scope("https://www.googleapis.com/auth/games");

		public static string GetCurrentAccountName(IGoogleApiClient client)
		{
			return LocalApiClient.Connected(client).AccountName;
		}

		public static void SignOut(IGoogleApiClient client)
		{
			// This only logs: the client stays connected and keeps its account name, whereas the
			// library signs the player out of Play Games.
			Console.WriteLine("[Play Games] " + LocalApiClient.Connected(client).AccountName + " signed out");
		}

		public static class Achievements
		{
			private static readonly Dictionary<string, LocalAchievement> achievements = new Dictionary<string, LocalAchievement>();

			private static LocalAchievement Get(string id)
			{
				LocalAchievement a;
				// Any id is accepted and made on first use, whereas the library fails for an id
				// that is not an achievement defined for the game.
				if (!achievements.TryGetValue(id, out a)) achievements[id] = a = new LocalAchievement(id);
				return a;
			}

			public static void Unlock(IGoogleApiClient client, string id)
			{
				LocalApiClient.Connected(client);
				Get(id).Unlocked = true;
				Console.WriteLine("[Play Games] achievement unlocked: " + id);
			}

			public static void Increment(IGoogleApiClient client, string id, int numSteps)
			{
				LocalApiClient.Connected(client);
				// Steps only add up here: there is no step total, so an incremental achievement
				// never unlocks, unlike the library, which caps the steps and unlocks at the
				// total.
				Get(id).Steps += numSteps;
				Console.WriteLine("[Play Games] achievement " + id + " incremented by " + numSteps);
			}

			public static Intent GetAchievementsIntent(IGoogleApiClient client)
			{
				LocalApiClient.Connected(client);
				return new Intent("com.google.android.gms.games.VIEW_ACHIEVEMENTS");
			}

			public static IPendingResult Load(IGoogleApiClient client, bool forceReload)
			{
				LocalApiClient.Connected(client);
				// This lists only the achievements unlocked or incremented since the process
				// started, as they live in memory; the library returns every achievement of the
				// game.
				return new PendingResult(new LoadAchievementsResult(new DataBuffer(achievements.Values)));
			}
		}

		public static class Leaderboards
		{
			private static readonly Dictionary<string, List<LocalScore>> scores = new Dictionary<string, List<LocalScore>>();

			public static void SubmitScore(IGoogleApiClient client, string leaderboardId, long score)
			{
				SubmitScore(client, leaderboardId, score, null);
			}

			public static void SubmitScore(IGoogleApiClient client, string leaderboardId, long score, string scoreTag)
			{
				LocalApiClient local = LocalApiClient.Connected(client);
				if (!scores.ContainsKey(leaderboardId)) scores[leaderboardId] = new List<LocalScore>();
				// Every submission is kept, so one player can fill the top scores, whereas the
				// library keeps only the player's best score for each time span.
				scores[leaderboardId].Add(new LocalScore(local.AccountName, score, scoreTag));
				Console.WriteLine("[Play Games] score " + score + " submitted to " + leaderboardId);
			}

			public static Intent GetLeaderboardIntent(IGoogleApiClient client, string leaderboardId)
			{
				LocalApiClient.Connected(client);
				return new Intent("com.google.android.gms.games.VIEW_LEADERBOARD_SCORES").PutExtra("com.google.android.gms.games.LEADERBOARD_ID", leaderboardId);
			}

			public static Intent GetAllLeaderboardsIntent(IGoogleApiClient client)
			{
				LocalApiClient.Connected(client);
				return new Intent("com.google.android.gms.games.VIEW_LEADERBOARDS");
			}

			// The best scores kept since the start (the time span and collection make no difference for one local player).
			public static IPendingResult LoadTopScores(IGoogleApiClient client, string leaderboardId, int span, int leaderboardCollection, int maxResults)
			{
				LocalApiClient.Connected(client);
				List<LocalScore> list;
				IEnumerable<LocalScore> top = scores.TryGetValue(leaderboardId, out list) ? list.OrderByDescending(s => s.Value).Take(maxResults) : Enumerable.Empty<LocalScore>();
				return new PendingResult(new LoadScoresResult(new LocalLeaderboard(leaderboardId), new DataBuffer(top)));
			}
		}

		public static class Snapshots
		{
			private static string FilePath(string name)
			{
				return Path.Combine(DataFolder.App("snapshots"), name);
			}

			public static IPendingResult Open(IGoogleApiClient client, string name, bool createIfMissing)
			{
				LocalApiClient.Connected(client);
				string path = FilePath(name);
				if (File.Exists(path))
				{
					return new PendingResult(new OpenSnapshotResult(GamesStatusCodes.StatusOk, new LocalSnapshot(name, File.ReadAllBytes(path), new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds())));
				}
				if (createIfMissing)
				{
					return new PendingResult(new OpenSnapshotResult(GamesStatusCodes.StatusOk, new LocalSnapshot(name, new byte[0], 0)));
				}
				return new PendingResult(new OpenSnapshotResult(GamesStatusCodes.StatusSnapshotNotFound, null));
			}

			public static IPendingResult CommitAndClose(IGoogleApiClient client, ISnapshot snapshot, SnapshotMetadataChange metadataChange)
			{
				LocalApiClient.Connected(client);
				Write((LocalSnapshot)snapshot, metadataChange.Description);
				return new PendingResult(new CommitSnapshotResult(GamesStatusCodes.StatusOk));
			}

			// One device makes no conflicts; the chosen snapshot is written and opened again.
			public static IPendingResult ResolveConflict(IGoogleApiClient client, string conflictId, ISnapshot snapshot)
			{
				LocalApiClient.Connected(client);
				Write((LocalSnapshot)snapshot, null);
				return Open(client, ((LocalSnapshot)snapshot).Name, false);
			}

			private static void Write(LocalSnapshot snapshot, string description)
			{
				File.WriteAllBytes(FilePath(snapshot.Name), snapshot.Data);
				Console.WriteLine("[Play Games] snapshot " + snapshot.Name + " saved (" + snapshot.Data.Length + " bytes" + (description != null ? ", " + description : "") + ")");
			}
		}
	}

	internal sealed class LocalAchievement : Java.Lang.Object, IAchievement
	{
		internal LocalAchievement(string id) { Id = id; }
		internal string Id { get; }
		internal bool Unlocked { get; set; }
		internal int Steps { get; set; }
	}

	internal sealed class LoadAchievementsResult : Java.Lang.Object, IAchievementsLoadAchievementsResult
	{
		internal LoadAchievementsResult(DataBuffer achievements) { Achievements = achievements; }
		public Status Status { get; } = new Status(GamesStatusCodes.StatusOk);
		public DataBuffer Achievements { get; }
	}

	internal sealed class LocalScore : Java.Lang.Object, ILeaderboardScore
	{
		internal LocalScore(string player, long value, string tag) { Player = player; Value = value; Tag = tag; }
		internal string Player { get; }
		internal long Value { get; }
		internal string Tag { get; }
	}

	internal sealed class LocalLeaderboard : Java.Lang.Object, ILeaderboard
	{
		internal LocalLeaderboard(string id) { LeaderboardId = id; }
		public string LeaderboardId { get; }
	}

	internal sealed class LoadScoresResult : Java.Lang.Object, ILeaderboardsLoadScoresResult
	{
		internal LoadScoresResult(ILeaderboard leaderboard, DataBuffer scores) { Leaderboard = leaderboard; Scores = scores; }
		public Status Status { get; } = new Status(GamesStatusCodes.StatusOk);
		public ILeaderboard Leaderboard { get; }
		public DataBuffer Scores { get; }
	}

	internal sealed class LocalSnapshot : Java.Lang.Object, ISnapshot, ISnapshotContents, ISnapshotMetadata
	{
		internal LocalSnapshot(string name, byte[] data, long lastModified) { Name = name; Data = data; LastModifiedTimestamp = lastModified; }
		internal string Name { get; }
		internal byte[] Data { get; private set; }
		public long LastModifiedTimestamp { get; }
		public ISnapshotContents SnapshotContents { get { return this; } }
		public ISnapshotMetadata Metadata { get { return this; } }

		public bool WriteBytes(byte[] content)
		{
			Data = (byte[])content.Clone();
			return true;
		}

		public byte[] ReadFully()
		{
			return (byte[])Data.Clone();
		}
	}

	internal sealed class OpenSnapshotResult : Java.Lang.Object, ISnapshotsOpenSnapshotResult
	{
		internal OpenSnapshotResult(int statusCode, ISnapshot snapshot) { Status = new Status(statusCode); Snapshot = snapshot; }
		public Status Status { get; }
		public ISnapshot Snapshot { get; }
		/// <summary>
		/// These are always null, as Open here never reports StatusSnapshotConflict; the library
		/// fills them in when two saved versions disagree.
		/// </summary>
		public ISnapshot ConflictingSnapshot { get { return null; } }
		public string ConflictId { get { return null; } }
	}

	internal sealed class CommitSnapshotResult : Java.Lang.Object, ISnapshotsCommitSnapshotResult
	{
		internal CommitSnapshotResult(int statusCode) { Status = new Status(statusCode); }
		public Status Status { get; }
	}
}

namespace Android.Gms.Games.Achievement
{
	public interface IAchievement
	{
	}

	public interface IAchievementsLoadAchievementsResult : IResult
	{
		DataBuffer Achievements { get; }
	}
}

namespace Android.Gms.Games.LeaderBoard
{
	public static class LeaderboardVariant
	{
		public const int TimeSpanAllTime = 2;
		public const int CollectionPublic = 0;
	}

	public interface ILeaderboard
	{
		string LeaderboardId { get; }
	}

	public interface ILeaderboardScore
	{
	}

	public interface ILeaderboardsLoadScoresResult : IResult
	{
		ILeaderboard Leaderboard { get; }
		DataBuffer Scores { get; }
	}
}

namespace Android.Gms.Games.Snapshot
{
	public interface ISnapshotContents
	{
		bool WriteBytes(byte[] content);
		byte[] ReadFully();
	}

	public interface ISnapshotMetadata
	{
		long LastModifiedTimestamp { get; }
	}

	public interface ISnapshot
	{
		ISnapshotContents SnapshotContents { get; }
		ISnapshotMetadata Metadata { get; }
	}

	public interface ISnapshotsOpenSnapshotResult : IResult
	{
		ISnapshot Snapshot { get; }
		ISnapshot ConflictingSnapshot { get; }
		string ConflictId { get; }
	}

	public interface ISnapshotsCommitSnapshotResult : IResult
	{
	}

	public class SnapshotMetadataChange : Java.Lang.Object
	{
		private SnapshotMetadataChange(string description) { Description = description; }

		internal string Description { get; }

		public class Builder
		{
			private string description;

			public Builder SetDescription(string description)
			{
				this.description = description;
				return this;
			}

			public SnapshotMetadataChange Build()
			{
				return new SnapshotMetadataChange(description);
			}
		}
	}
}
