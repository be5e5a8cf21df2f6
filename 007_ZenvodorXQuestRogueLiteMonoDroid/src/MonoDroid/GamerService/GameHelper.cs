/*
 * Wraps a Google Play Games API client for MainActivity. It keeps a signed-out flag and the last
 * account name in shared preferences, builds and connects the client, and turns connection
 * callbacks into OnSignedIn, OnSignInFailed and OnSignedOut events. Achievements, leaderboards and
 * one cloud save slot go through the client. Their asynchronous results arrive in nested callback
 * objects that re-enter private methods: a save runs open, write, then commit; a load runs open,
 * then possibly conflict resolution, before MainActivity hears the outcome. Initialize must run
 * before Start, and the host must forward activity results to OnActivityResult.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Android.Gms.Games.Achievement;
using Android.Gms.Games.LeaderBoard;
using Android.Gms.Games.Snapshot;
using Android.OS;
using Android.Views;

using Java.Interop;
using Java.Lang;

using Zenvodor.XQuestRogueBase.Domain.Status;

using Exception = System.Exception;

namespace Zenvodor.XQuestRogueLite.MonoDroid.GamerService
{
	public class GameHelper : Java.Lang.Object, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener
	{
        /// <summary>
        /// Request codes for StartActivityForResult. OnActivityResult acts only on RC_RESOLVE; the
        /// other codes just tag the screens launched below.
        /// </summary>
        public const int REQUEST_LEADERBOARD = 9002;
        public const int REQUEST_ALL_LEADERBOARDS = 9003;
        public const int REQUEST_ACHIEVEMENTS = 9004;
        public const int REQUEST_SAVED_GAMES_LIST = 9009;
        public const int RC_RESOLVE = 9001;

		/// <summary>
		/// Null until CreateClient runs, and set back to null by SignOut after the client is
		/// disposed.
		/// </summary>
		private IGoogleApiClient client;
		private MainActivity activity;
		/// <summary>
		/// Mirrors the "SignedOut" preference. It starts true, but Initialize overwrites it from
		/// storage.
		/// </summary>
		private bool signedOut = true;
		/// <summary>
		/// Set by SignIn so that Start may connect even while signedOut is true. It is cleared when
		/// a connection succeeds, fails without a resolution, or is suspended.
		/// </summary>
		private bool signingin = false;
		/// <summary>
		/// Stops a second resolution screen from launching while one is pending. Cleared on connect
		/// and in OnActivityResult.
		/// </summary>
		private bool resolving = false;
		
		/// <summary>
		/// Each callback is created once and reused for every request of its kind, so every result
		/// routes back to this helper.
		/// </summary>
		private AchievementsCallback achievmentsCallback;
		private LeaderBoardsCallback leaderboardsCallback;
		private OpenForSaveSnapshotCallback openForSaveSnapshotCallback;
        private OpenForLoadSnapshotCallback openForLoadSnapshotCallback;
        private CommitSnapshotCallback commitSnapshotCallback;
        private ResolveConflictCallback resolveConflictCallback;

        /// <summary>
        /// Counts the conflict resolutions tried during the current load. It is reset only when an
        /// open succeeds.
        /// </summary>
        private int conflictRetryCount;

        public bool SignedOut
		{
			get { return this.signedOut; }
			set
			{
				// The preference is written only when the value changes. Commit writes
				// synchronously before the editor is disposed.
				if (this.signedOut != value)
				{
					this.signedOut = value;

					using (ISharedPreferences prefs = this.activity.GetSharedPreferences("googleplayservicessettings", FileCreationMode.Private))
					{
						using (ISharedPreferencesEditor editor = prefs.Edit())
						{
							editor.PutBoolean("SignedOut", this.signedOut);
                            editor.Commit();
						}
					}
				}
			}
		}

		/// <summary>
		/// Read only inside CreateClient, so changing it after the client is built affects only the
		/// next client created.
		/// </summary>
		public GravityFlags GravityForPopups
        {
            get;
            set;
		}

		public View ViewForPopups
        {
            get;
            set;
		}


		public event EventHandler OnSignedIn;
		public event EventHandler OnSignInFailed;
		public event EventHandler OnSignedOut;

		public GameHelper(MainActivity activity)
		{
			this.activity = activity;
			// Popups default to the bottom centre of the screen.
			this.GravityForPopups = GravityFlags.Bottom | GravityFlags.CenterHorizontal;

			this.achievmentsCallback = new AchievementsCallback(this);
			this.leaderboardsCallback = new LeaderBoardsCallback(this);
			this.openForSaveSnapshotCallback = new OpenForSaveSnapshotCallback(this);
            this.openForLoadSnapshotCallback = new OpenForLoadSnapshotCallback(this);
            this.commitSnapshotCallback = new CommitSnapshotCallback(this);
            this.resolveConflictCallback = new ResolveConflictCallback(this);
        }

		public void Initialize()
		{
			// The default of false means a first launch counts as signed in and builds a client at
			// once. A stored sign-out skips client creation until SignIn.
			ISharedPreferences prefs = this.activity.GetSharedPreferences("googleplayservicessettings", FileCreationMode.Private);
			this.signedOut = prefs.GetBoolean("SignedOut", false);
			if(!this.signedOut)
			{
				this.CreateClient();
			}
		}

		private void CreateClient()
		{
			ISharedPreferences prefs = this.activity.GetSharedPreferences("googleplayservicessettings", FileCreationMode.Private);
			// Empty when no connection has succeeded yet, or after SignOut cleared it.
			string playerId = prefs.GetString("playerid", string.Empty);

			GoogleApiClientBuilder builder = new GoogleApiClientBuilder(this.activity, this, this);
			builder.AddApi(GamesClass.Api);
			builder.AddScope(GamesClass.ScopeGames);
            // Requests the games scope plus the Drive app-folder scope, which the Snapshots save
            // slot below works with.
            builder.AddScope(Android.Gms.Drive.DriveClass.ScopeAppfolder);
            builder.SetGravityForPopups((int)this.GravityForPopups);
			if(this.ViewForPopups != null)
			{
				builder.SetViewForPopups(this.ViewForPopups);
			}
			// Reuses the account stored by the last successful OnConnected.
			if (!string.IsNullOrEmpty(playerId))
				builder.SetAccountName(playerId);

			this.client = builder.Build();
		}

		/// <summary>
		/// Returns true only when a connect was actually started. It returns false when signed out
		/// outside a sign-in, when no client exists, or when already connected. The outcome arrives
		/// later in OnConnected or OnConnectionFailed.
		/// </summary>
		public bool Start()
		{
			if(this.SignedOut && !this.signingin)
			{
				return false;
			}

			if(this.client != null && !this.client.IsConnected)
			{
				this.client.Connect();
				return true;
			}

			return false;
		}

		public void Stop()
		{
			if(this.client != null && this.client.IsConnected)
			{
				this.client.Disconnect();
			}
		}

		public void Reconnect()
		{
			if(this.client != null)
			{
				this.client.Reconnect();
			}
		}

		public void SignOut()
		{
			// The flag is persisted first, so a sign-out survives a restart even if the client was
			// not connected. Client teardown and the OnSignedOut event happen only for a connected
			// client.
			this.SignedOut = true;
			if(this.client != null && this.client.IsConnected)
			{
				GamesClass.SignOut(this.client);
				Stop();
				using (ISharedPreferences prefs = this.activity.GetSharedPreferences("googleplayservicessettings", FileCreationMode.Private))
				{
					using (ISharedPreferencesEditor editor = prefs.Edit())
					{
						editor.PutString("playerid", string.Empty);
                        editor.Commit();
					}
				}

				// Disposing and nulling the client makes the next SignIn build a fresh one without
				// a preselected account.
				this.client.Dispose();
				this.client = null;

				if(this.OnSignedOut != null)
					this.OnSignedOut(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns true only when a connect was started. The early false returns (already
		/// connected, connecting, or Play services unavailable) leave signingin set.
		/// </summary>
		public bool SignIn()
		{
			this.signingin = true;

			if(this.client == null)
			{
				this.CreateClient();
			}
			if (this.client.IsConnected)
				return false;
			
			if(this.client.IsConnecting)
				return false;

			int resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this.activity);
			if (resultCode != ConnectionResult.Success)
				return false;

			return this.Start();
        }

        /// <summary>
        /// Returns the live list filled by AchievementsCallback. It is empty until a
        /// LoadAchievements result arrives and is refilled in place on each load.
        /// </summary>
        public List<IAchievement> Achievements
        {
            get { return this.achievments; }
        }

		public void OnConnected(Bundle connectionHint)
		{
			this.resolving = false;
			// Setting SignedOut to false also persists it. The stored account name lets
			// CreateClient reuse that account later.
			this.SignedOut = false;

			this.signingin = false;
			using (ISharedPreferences prefs = this.activity.GetSharedPreferences("googleplayservicessettings", FileCreationMode.Private))
			{
				using (ISharedPreferencesEditor editor = prefs.Edit())
				{
					editor.PutString("playerid", GamesClass.GetCurrentAccountName(this.client));
					editor.Commit();
				}
			}

			if (this.OnSignedIn != null)
			{
                this.OnSignedIn(this, EventArgs.Empty);
            }
		}

		/// <summary>
		/// A suspension is handled like a failed sign-in: flags reset, SignedOut set to false, the
		/// client disconnected, and OnSignInFailed raised.
		/// </summary>
		public void OnConnectionSuspended(int resultCode)
		{
			this.resolving = false;
			this.SignedOut = false;
			this.signingin = false;
            this.client.Disconnect();

            if (this.OnSignInFailed != null)
			{
				this.OnSignInFailed(this, EventArgs.Empty);
			}
		}

		public void OnConnectionFailed(ConnectionResult result)
		{
			// While a resolution screen is open, further failures are ignored until
			// OnActivityResult clears the flag.
			if(this.resolving)
			{
				return;
			}

			if(result.HasResolution)
			{
				this.resolving = true;
				// The outcome comes back through OnActivityResult with RC_RESOLVE.
				result.StartResolutionForResult(this.activity, RC_RESOLVE);
			}
			else
			{
				this.resolving = false;
				// SignedOut stays false, so Initialize creates a client again on the next launch.
				this.SignedOut = false;
				this.signingin = false;

				if (this.OnSignInFailed != null)
				{
					this.OnSignInFailed(this, EventArgs.Empty);
				}
			}
		}

		private List<IAchievement> achievments = new List<IAchievement>();
        private Dictionary<string, List<ILeaderboardScore>> scores = new Dictionary<string, List<ILeaderboardScore>>();

        /// <summary>
        /// These calls pass this.client directly, which is null before CreateClient and after
        /// SignOut.
        /// </summary>
        public void UnlockAchievement(string achievementCode)
        {
            GamesClass.Achievements.Unlock(this.client, achievementCode);
        }

        public void IncrementAchievement(string achievementCode, int progress)
        {
            GamesClass.Achievements.Increment(client, achievementCode, progress);
        }

        public void ShowAchievements()
        {
            Intent intent = GamesClass.Achievements.GetAchievementsIntent(client);
            this.activity.StartActivityForResult(intent, REQUEST_ACHIEVEMENTS);
        }

        public void SubmitScore(string leaderboardCode, long value)
        {
            GamesClass.Leaderboards.SubmitScore(client, leaderboardCode, value);
        }

        public void SubmitScore(string leaderboardCode, long value, string metadata)
        {
            GamesClass.Leaderboards.SubmitScore(client, leaderboardCode, value, metadata);
        }

        public void ShowLeaderBoardIntentForLeaderboard(string leaderboardCode)
        {
            Intent intent = GamesClass.Leaderboards.GetLeaderboardIntent(client, leaderboardCode);
            this.activity.StartActivityForResult(intent, REQUEST_LEADERBOARD);
        }

        public void ShowAllLeaderBoardsIntent()
        {
            Intent intent = GamesClass.Leaderboards.GetAllLeaderboardsIntent(client);
            this.activity.StartActivityForResult(intent, REQUEST_ALL_LEADERBOARDS);
        }

        public void LoadAchievements()
        {
            // Passes false so the load is not forced to reload. The result goes to
            // AchievementsCallback.
            IPendingResult result = GamesClass.Achievements.Load(this.client, false);
            result.SetResultCallback(this.achievmentsCallback);
        }

        public void LoadTopScores(string leaderboardCode)
        {
            // Asks for up to 25 top all-time public scores. LeaderBoardsCallback stores them under
            // the leaderboard id.
            IPendingResult result = GamesClass.Leaderboards.LoadTopScores(this.client, leaderboardCode, LeaderboardVariant.TimeSpanAllTime, LeaderboardVariant.CollectionPublic, 25);
            result.SetResultCallback(this.leaderboardsCallback);
        }

        public void StoreSavedGames()
        {
            // Opens the fixed slot name with create set to true, so the first save makes the
            // snapshot. Work continues in ContinueSaveSnapshot.
            IPendingResult result = GamesClass.Snapshots.Open(this.client, "aqa-saved-slots", true);
            result.SetResultCallback(this.openForSaveSnapshotCallback);
        }

        public void LoadSavedGames()
        {
            // Create is false here, so a missing slot comes back as StatusSnapshotNotFound in
            // ContinueLoadSnapshot.
            IPendingResult resullt = GamesClass.Snapshots.Open(this.client, "aqa-saved-slots", false);
            resullt.SetResultCallback(this.openForLoadSnapshotCallback);
        }

        /// <summary>
        /// Success is not reported here; it waits for the commit. A bad open or any exception
        /// reports false with the status code, or 0 when there is no status.
        /// </summary>
        private void ContinueSaveSnapshot(ISnapshotsOpenSnapshotResult result)
        {
            try
            {
                if (result != null && result.Status.StatusCode == GamesStatusCodes.StatusOk)
                {
                    // Retrieve saved game
                    ISnapshot savedGame = result.Snapshot;
                    byte[] data = CloudSaveStatus.GetDataToSave();
                    savedGame.SnapshotContents.WriteBytes(data);

                    // The description is "AQA-" followed by the local time in yyyyMMdd-HHmmss
                    // form.
                    SnapshotMetadataChange metadataChange = new SnapshotMetadataChange.Builder()
                                                                                                .SetDescription("AQA-" + DateTime.Now.ToString("yyyyMMdd-HHmmss"))
                                                                                                .Build();
                    // The commit result goes to CompleteSaveSnapshot, which reports true with code
                    // 0 on StatusOk.
                    IPendingResult commitResult = GamesClass.Snapshots.CommitAndClose(this.client, savedGame, metadataChange);
                    commitResult.SetResultCallback(this.commitSnapshotCallback);
                }
                else
                {
                    this.activity.StoreCloudSavesCompleted(false, result != null && result.Status != null ? result.Status.StatusCode : 0);
                }
            }
            catch (Exception)
            {
                this.activity.StoreCloudSavesCompleted(false, 0);
            }
        }

        private void CompleteSaveSnapshot(ISnapshotsCommitSnapshotResult result)
        {
            try
            {
                if (result != null && result.Status.StatusCode == GamesStatusCodes.StatusOk)
                {
                    this.activity.StoreCloudSavesCompleted(true, 0);
                }
                else
                {
                    this.activity.StoreCloudSavesCompleted(false, result != null && result.Status != null ? result.Status.StatusCode : 0);
                }
            }
            catch (Exception)
            {
                this.activity.StoreCloudSavesCompleted(false, 0);
            }
        }

        /// <summary>
        /// Handles both the first open and each conflict-resolution result. It reports one of three
        /// patterns: (status, false, false, 0) when data loads, (null, true, false, 0) when no
        /// snapshot exists, and (null, false, true, code or 0) on any other failure.
        /// </summary>
        private void ContinueLoadSnapshot(ISnapshotsOpenSnapshotResult result)
        {
            try
            {
                if (result != null && result.Status.StatusCode == GamesStatusCodes.StatusOk)
                {
                    ISnapshot savedGame = result.Snapshot;
                    this.conflictRetryCount = 0;

                    byte[] data = savedGame.SnapshotContents.ReadFully();
                    if (data != null && data.Length > 0)
                    {
                        Zenvodor.XQuestRogueBase.Domain.Status.CloudSaveStatus status = Zenvodor.XQuestRogueBase.Domain.Status.CloudSaveStatus.Load(data);
                        // Attaches the snapshot metadata's last-modified time to the parsed
                        // status.
                        status.LastModifiedTimestamp = savedGame.Metadata.LastModifiedTimestamp;

                        this.activity.LoadCloudSavesCompleted(status, false, false, 0);
                    }
                    else
                    {
                        // Empty contents throw here and land in the catch below, reported as a
                        // failure with code 0.
                        throw new Exception("Saved snapshot contents are empty!");
                    }
                }
                else
                {
                    if (result != null && result.Status.StatusCode == GamesStatusCodes.StatusSnapshotNotFound)
                    {
                        this.activity.LoadCloudSavesCompleted(null, true, false, 0);
                    }
                    else if (result != null && result.Status.StatusCode == Android.Gms.Games.GamesStatusCodes.StatusSnapshotConflict && this.conflictRetryCount < 3)
                    {
                        ISnapshot snapshot = result.Snapshot;
                        ISnapshot conflictSnapshot = result.ConflictingSnapshot;

                        // Resolve between conflicts by selecting the newest of the conflicting snapshots.
                        ISnapshot resolvedSnapshot = snapshot;

                        // Example: a snapshot modified at 1000 against a conflicting one at 2000
                        // resolves to the conflicting one. Equal times, or missing metadata, keep
                        // result.Snapshot.
                        if (snapshot.Metadata != null && conflictSnapshot != null && conflictSnapshot.Metadata != null &&
                            snapshot.Metadata.LastModifiedTimestamp < conflictSnapshot.Metadata.LastModifiedTimestamp) resolvedSnapshot = conflictSnapshot;

                        this.conflictRetryCount++;
                        IPendingResult pendingResult = GamesClass.Snapshots.ResolveConflict(this.client, result.ConflictId, resolvedSnapshot);
                        pendingResult.SetResultCallback(this.resolveConflictCallback);
                    }
                    else
                    {
                        this.activity.LoadCloudSavesCompleted(null, false, true, result != null && result.Status != null ? result.Status.StatusCode : 0);
                    }

                }
            }
            catch (Exception)
            {
                this.activity.LoadCloudSavesCompleted(null, false, true, 0);
            }
        }

        /// <summary>
        /// Only RC_RESOLVE is handled. Ok reconnects the existing client through Start, and
        /// anything else raises OnSignInFailed. Either way, resolving is cleared so a later failure
        /// can start a new resolution.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RC_RESOLVE)
            {
                this.resolving = false;
                if (resultCode == Result.Ok)
                {
                    this.Start();
                }
                else
                {
                    //NOT resolved... sign-in failed or whatever..
                    if (this.OnSignInFailed != null)
                    {
                        this.OnSignInFailed(this, EventArgs.Empty);
                    }
                }
            }
        }

		/// <summary>
		/// Each nested callback keeps its helper and JavaCasts the generic result to the interface
		/// its request returns before calling back in.
		/// </summary>
		internal class OpenForSaveSnapshotCallback : Java.Lang.Object, IResultCallback
		{
			private GameHelper helper = null;
			public OpenForSaveSnapshotCallback(GameHelper helper)
			{
				this.helper = helper;
			}

			public void OnResult(Java.Lang.Object result)
			{
				ISnapshotsOpenSnapshotResult saveGameResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
				this.helper.ContinueSaveSnapshot(saveGameResult);
			}
		}

        internal class CommitSnapshotCallback : Java.Lang.Object, IResultCallback
        {
            private GameHelper helper = null;
            public CommitSnapshotCallback(GameHelper helper)
            {
                this.helper = helper;
            }

            public void OnResult(Java.Lang.Object result)
            {
                ISnapshotsCommitSnapshotResult saveGameResult = result.JavaCast<ISnapshotsCommitSnapshotResult>();
                this.helper.CompleteSaveSnapshot(saveGameResult);
            }
        }

        internal class OpenForLoadSnapshotCallback : Java.Lang.Object, IResultCallback
        {
            private GameHelper helper = null;
            public OpenForLoadSnapshotCallback(GameHelper helper)
            {
                this.helper = helper;
            }

            public void OnResult(Java.Lang.Object result)
            {
                ISnapshotsOpenSnapshotResult saveGameResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
                this.helper.ContinueLoadSnapshot(saveGameResult);
            }
        }

        internal class ResolveConflictCallback : Java.Lang.Object, IResultCallback
        {
            private GameHelper helper = null;
            public ResolveConflictCallback(GameHelper helper)
            {
                this.helper = helper;
            }

            public void OnResult(Java.Lang.Object result)
            {
                // A ResolveConflict result is also an open result, so it re-enters
                // ContinueLoadSnapshot, which may resolve again or report the outcome.
                ISnapshotsOpenSnapshotResult saveGameResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
                this.helper.ContinueLoadSnapshot(saveGameResult);
            }
        }

        internal class AchievementsCallback : Java.Lang.Object, IResultCallback
		{
			GameHelper helper;
			public AchievementsCallback(GameHelper helper)
			{
				this.helper = helper;
			}

			public void OnResult(Java.Lang.Object result)
			{
				IAchievementsLoadAchievementsResult res = result.JavaCast<IAchievementsLoadAchievementsResult>();

				if(res != null)
				{
					// Clearing before refilling makes the list reflect only the latest load.
					this.helper.achievments.Clear();
					for (int i = 0, j = res.Achievements.Count; i < j; i++)
					{
						Java.Lang.Object achievement = res.Achievements.Get(i);
						IAchievement ach = achievement.JavaCast<IAchievement>();
						this.helper.achievments.Add(ach);
					}
				}
			}
		}

		internal class LeaderBoardsCallback : Java.Lang.Object, IResultCallback
		{
			GameHelper helper;
			public LeaderBoardsCallback(GameHelper helper)
			{
				this.helper = helper;
			}

			public void OnResult(Java.Lang.Object result)
			{
				ILeaderboardsLoadScoresResult res = result.JavaCast<ILeaderboardsLoadScoresResult>();

				if(res != null && res.Leaderboard != null)
				{
					// Scores are grouped by the id in the result. An existing list is cleared
					// first, so reloading the same leaderboard replaces its scores instead of
					// appending to them.
					string id = res.Leaderboard.LeaderboardId;
					if (!this.helper.scores.ContainsKey(id))
					{
						this.helper.scores.Add(id, new List<ILeaderboardScore>());
					}
					this.helper.scores[id].Clear();
					for (int i = 0, j = res.Scores.Count; i < j; i++)
					{
						ILeaderboardScore sc = res.Scores.Get(i).JavaCast<ILeaderboardScore>();
						this.helper.scores[id].Add(sc);
					}
				}
			}
		}
	}
}
