/*
 * Manages the Google Play Games connection for the activity and uses it for achievements,
 * leaderboards and cloud saves. The sign-in state and the last account name are kept in the
 * googleplayservicessettings shared preferences, so Initialize builds a client at start-up unless
 * the player signed out earlier. SignIn and Start connect the client, which then calls back into
 * OnConnected, OnConnectionSuspended or OnConnectionFailed; these raise OnSignedIn or
 * OnSignInFailed. A failure that has a resolution opens the resolution screen, and the activity
 * must pass that screen's result to OnActivityResult. Cloud saves run as chains of asynchronous
 * snapshot calls: small nested callback objects receive each result and hand it to the next
 * private step, which finally reports to StoreCloudSavesCompleted or LoadCloudSavesCompleted on
 * the activity.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Android.Gms.Games.Snapshot;
using Android.OS;
using Android.Views;

using Java.Interop;
using Java.Lang;

using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;

using Exception = System.Exception;

namespace Zenvodor.XQuest2Lite.MonoDroid.GamerService
{
	public class GameHelper : Java.Lang.Object, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener
	{
        /// <summary>
        /// Request codes for the activities started here; only RC_RESOLVE is acted on in
        /// OnActivityResult.
        /// </summary>
        public const int REQUEST_LEADERBOARD = 9002;
        public const int REQUEST_ALL_LEADERBOARDS = 9003;
        public const int REQUEST_ACHIEVEMENTS = 9004;
        public const int RC_RESOLVE = 9001;

		private IGoogleApiClient client;
		private MainActivity activity;
		/// <summary>
		/// signedOut holds the player's choice and is persisted. signingin lets Start connect even
		/// while signedOut is set. resolving blocks a second resolution screen while one is open.
		/// </summary>
		private bool signedOut = true;
		private bool signingin = false;
		private bool resolving = false;
		
		private OpenForSaveSnapshotCallback openForSaveSnapshotCallback;
        private OpenForLoadSnapshotCallback openForLoadSnapshotCallback;
        private CommitSnapshotCallback commitSnapshotCallback;
        private ResolveConflictCallback resolveConflictCallback;

        /// <summary>
        /// Counts conflict resolutions during the current load; it is reset only when a snapshot
        /// opens successfully.
        /// </summary>
        private int conflictRetryCount;

        public bool SignedOut
		{
			get { return this.signedOut; }
			// Writes to the preferences only when the value changes, and commits synchronously.
			set
			{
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

		public event EventHandler OnSignedIn;
		public event EventHandler OnSignInFailed;

		public GameHelper(MainActivity activity)
		{
			this.activity = activity;

			this.openForSaveSnapshotCallback = new OpenForSaveSnapshotCallback(this);
            this.openForLoadSnapshotCallback = new OpenForLoadSnapshotCallback(this);
            this.commitSnapshotCallback = new CommitSnapshotCallback(this);
            this.resolveConflictCallback = new ResolveConflictCallback(this);
        }

		/// <summary>
		/// Must run before Start. It reads the stored flag straight into the field, so no
		/// preference is written. With nothing stored, the player counts as signed in and a client
		/// is created.
		/// </summary>
		public void Initialize()
		{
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
			string playerId = prefs.GetString("playerid", string.Empty);

			// The activity is the context, and this object receives both connection callbacks and
			// failures. The Drive app-folder scope is requested next to the games scope, and an
			// account name stored by an earlier OnConnected is reused.
			GoogleApiClientBuilder builder = new GoogleApiClientBuilder(this.activity, this, this);
			builder.AddApi(GamesClass.Api);
			builder.AddScope(GamesClass.ScopeGames);
            builder.AddScope(Android.Gms.Drive.DriveClass.ScopeAppfolder);
            builder.SetGravityForPopups((int)(GravityFlags.Bottom | GravityFlags.CenterHorizontal));
			if (!string.IsNullOrEmpty(playerId))
				builder.SetAccountName(playerId);

			this.client = builder.Build();
		}

		/// <summary>
		/// Returns true only when a connection attempt was started; the outcome arrives later
		/// through the callbacks. A signed-out player is not reconnected unless a SignIn is in
		/// progress, and without a client nothing happens.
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

		/// <summary>
		/// Marks a sign-in as in progress so that Start passes its signed-out check, and builds the
		/// client if Initialize skipped it. Returns false when the client is already connected or
		/// connecting, or when Play Services reports anything other than Success.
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
		/// Clears the in-progress flags, stores the signed-in state and the current account name
		/// for the next CreateClient, then raises OnSignedIn.
		/// </summary>
		public void OnConnected(Bundle connectionHint)
		{
			this.resolving = false;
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
		/// Treats a suspended connection as a failed sign-in: the client is disconnected and
		/// OnSignInFailed is raised, while the stored flag stays signed in.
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
			// While a resolution screen is open, further failures are ignored; its result arrives
			// in OnActivityResult, which clears resolving on cancel.
			if(this.resolving)
			{
				return;
			}

			// A resolvable failure opens the resolution screen under RC_RESOLVE. Any other failure
			// ends the attempt, keeps the stored flag signed in and raises OnSignInFailed.
			if(result.HasResolution)
			{
				this.resolving = true;
				result.StartResolutionForResult(this.activity, RC_RESOLVE);
			}
			else
			{
				this.resolving = false;
				this.SignedOut = false;
				this.signingin = false;

				if (this.OnSignInFailed != null)
				{
					this.OnSignInFailed(this, EventArgs.Empty);
				}
			}
		}

        /// <summary>
        /// These calls use the client as it stands, so they expect Initialize or SignIn to have
        /// created it.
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

        public void StoreSavedGames()
        {
            // Opening with true creates the snapshot if it does not exist; the result goes to
            // ContinueSaveSnapshot.
            IPendingResult result = GamesClass.Snapshots.Open(this.client, XQConsts.CLOUD_SAVED_GAME, true);
            result.SetResultCallback(this.openForSaveSnapshotCallback);
        }

        public void LoadSavedGames()
        {
            // Opening with false lets a missing snapshot come back as StatusSnapshotNotFound,
            // which ContinueLoadSnapshot reports separately.
            IPendingResult resullt = GamesClass.Snapshots.Open(this.client, XQConsts.CLOUD_SAVED_GAME, false);
            resullt.SetResultCallback(this.openForLoadSnapshotCallback);
        }

        /// <summary>
        /// Writes the serialized save data into the opened snapshot and commits it with a
        /// description made of a fixed prefix and the local time; the commit result goes to
        /// CompleteSaveSnapshot. A failed open reports false with its status code, or with 0 when
        /// there is no status. Any exception reports false with 0.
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

                    SnapshotMetadataChange metadataChange = new SnapshotMetadataChange.Builder()
                                                                                                .SetDescription("AQ2-" + DateTime.Now.ToString("yyyyMMdd-HHmmss"))
                                                                                                .Build();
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
                // Success is reported as (true, 0); failures follow the same status-code rule as
                // ContinueSaveSnapshot.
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
        /// Handles both a fresh open and the result of a conflict resolution, since
        /// ResolveConflictCallback feeds back into this method. Loaded data is reported as (status,
        /// false, false, 0), a missing snapshot as (null, true, false, 0), and any other failure as
        /// (null, false, true, code). Empty contents throw, so they end in the catch and are
        /// reported as an error with code 0.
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
                        CloudSaveStatus status = CloudSaveStatus.Load(data);

                        this.activity.LoadCloudSavesCompleted(status, false, false, 0);
                    }
                    else
                    {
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
                        // The newer of the two snapshots by last-modified time wins; if either
                        // lacks metadata, the opened snapshot is kept. Each resolution re-enters
                        // this method, and retries continue while the count is below 3, so a
                        // fourth conflict after three resolutions is reported as an error with the
                        // conflict status code.
                        ISnapshot snapshot = result.Snapshot;
                        ISnapshot conflictSnapshot = result.ConflictingSnapshot;

                        // Resolve between conflicts by selecting the newest of the conflicting snapshots.
                        ISnapshot resolvedSnapshot = snapshot;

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
        /// Only the resolution request is handled. Ok retries the connection through Start; any
        /// other result ends the attempt and raises OnSignInFailed.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RC_RESOLVE)
            {
                if (resultCode == Result.Ok)
                {
                    this.Start();
                }
                else
                {
                    //NOT resolved... sign-in failed or whatever..
                    this.resolving = false;
                    if (this.OnSignInFailed != null)
                    {
                        this.OnSignInFailed(this, EventArgs.Empty);
                    }
                }
            }
        }

		/// <summary>
		/// Each nested callback keeps its GameHelper, casts the Java result to the interface its
		/// step expects and forwards it. The instances are created once in the constructor and
		/// reused for every call.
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
                // A resolved conflict yields an open-snapshot result, so it goes back through the
                // load path.
                ISnapshotsOpenSnapshotResult saveGameResult = result.JavaCast<ISnapshotsOpenSnapshotResult>();
                this.helper.ContinueLoadSnapshot(saveGameResult);
            }
        }
	}
}
