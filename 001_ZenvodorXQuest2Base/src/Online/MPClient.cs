/*
 * Sends the game's online requests over one shared WebClient and reports each reply through a
 * typed event. Each public request method builds a GET URL (or, for IAPSubmit, a form POST),
 * attaches its own completion handler to the shared client, and starts the async call. The handler
 * passes the event args to the matching parser, raises the event, and detaches itself in a finally
 * block. Because the client is shared and gated by IsBusy, only one request runs at a time. A call
 * made while another request is in flight does nothing and raises nothing, as does a call with no
 * subscriber on its event.
 */
using System;
using System.ComponentModel;
using System.Net;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Online.Parser;

namespace Zenvodor.XQuest2Base.Online
{
	public class MPClient
	{
		public delegate void LoginCompletedDelegate (LoginResult result);

		public delegate void UpdatePlayerCompletedDelegate (UpdatePlayerResult result);

		public delegate void ListLevelsCompletedDelegate (ListLevelsResult result);

		public delegate void GetLevelCompletedDelegate (GetLevelResult result);

		public delegate void RateLevelCompletedDelegate (RateLevelResult result);

		public delegate void IAPSubmitCompletedDelegate (IAPSubmitResult result);

		public delegate void CheckAQACompletedDelegate (bool result);

		public event LoginCompletedDelegate LoginCompleted;

		public event UpdatePlayerCompletedDelegate UpdatePlayerCompleted;

		public event ListLevelsCompletedDelegate ListLevelsCompleted;

		public event GetLevelCompletedDelegate GetLevelCompleted;

		public event RateLevelCompletedDelegate RateLevelCompleted;

		public event IAPSubmitCompletedDelegate IAPSubmitCompleted;

		public event CheckAQACompletedDelegate CheckAQACompleted;

		/// <summary>
		/// Single client reused by every request; its IsBusy flag is the only guard against
		/// overlapping calls, and its completion events are shared by all handlers.
		/// </summary>
		private WebClient webClient;
				
		public MPClient ()
		{
			webClient = new WebClient ();
		}

		#region BASE
			
		private void webWorker_DoWork (object sender, DoWorkEventArgs e)
		{
			webClient.DownloadStringAsync (new Uri ((string)e.Argument));
		}

		/// <summary>
		/// Cancels whatever request is in flight; the attached handler still runs with Cancelled
		/// set, so the parser marks the result IsCancelled. Errors from CancelAsync are ignored.
		/// </summary>
		public void CancelAll ()
		{
			try {
				webClient.CancelAsync ();
			} catch {
			}
		}

		private void cancelWorker_DoWork (object sender, DoWorkEventArgs e)
		{
			try {
				webClient.CancelAsync ();
			} catch {
			}
		}

		/// <summary>
		/// Builds the query string shared by most requests. Example: GetBaseUrl(PAGE_LIST_LEVELS,
		/// true) gives SERVER_ADDRESS +
		/// "listlevels.php?z={DeviceId}&amp;x={OsVersion}&amp;w={AppVersionNumber}&amp;t={LanguageCode}",
		/// then "&amp;y=1" only for a paid app, then "&amp;u={PlayerId}", and last
		/// "&amp;xxx={ticks}".
		/// </summary>
		private string GetBaseUrl (string page, bool includePlayerId)
		{
			string url = MPConsts.SERVER_ADDRESS + page;

			url += "?" + MPConsts.STD_PARAM_DEVICEID + "=" + MPContext.DeviceId;
			url += "&" + MPConsts.STD_PARAM_DEVICE_TYPE + "=" + MPContext.OsVersion;
			url += "&" + MPConsts.STD_PARAM_APPVERSION + "=" + MPContext.AppVersionNumber;
			url += "&" + MPConsts.STD_PARAM_LANGUAGE + "=" + MPContext.LanguageCode;

			if (MPContext.IsPaidApp) {
				url += "&" + MPConsts.STD_PARAM_PAIDAPP + "=1";
			}

			if (includePlayerId) {
				url += "&" + MPConsts.STD_PARAM_PLAYERID + "=" + MPContext.PlayerId;
			}

			// The current tick count makes every URL distinct, so an HTTP cache cannot answer with
			// an earlier reply.
			url += "&xxx=" + DateTime.Now.Ticks.ToString ();

			return url;
		}

		private void DownloadStringAsync (string url)
		{
			webClient.DownloadStringAsync (new Uri (url));
		}
		#endregion

		#region LOGIN

		/// <summary>
		/// Requests login with the number of the last info message the caller holds, sent as
		/// parameter c; no player id goes into the URL.
		/// </summary>
		public void Login (int lastMessageNum)
		{
			if (LoginCompleted != null && !webClient.IsBusy) {

				string url = GetBaseUrl (MPConsts.PAGE_LOGIN, false);

				url += "&" + MPConsts.GAME_LOGIN_PARAM_LAST_MESSAGE_NUM + "=" + lastMessageNum;

				// The handler is attached before the request starts so its completion cannot be
				// missed; it detaches itself when it runs.
				webClient.DownloadStringCompleted += this.login_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		/// <summary>
		/// Parses and raises LoginCompleted only if a subscriber is still attached at completion;
		/// the detach in finally runs either way, so the next request on the shared client does not
		/// trigger this handler.
		/// </summary>
		private void login_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				if (this.LoginCompleted != null) {
					LoginResult result = LoginParser.ParseResult (e);
					LoginCompleted (result);
				}
			} finally {
				try {
					webClient.DownloadStringCompleted -= login_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region UPDATE PLAYER

		/// <summary>
		/// Sends the new name URL-escaped as n, along with the standard parameters and player id.
		/// </summary>
		public void UpdatePlayer (string playerId, string newPlayerName)
		{
			if (UpdatePlayerCompleted != null && !webClient.IsBusy) {

				string url = GetBaseUrl (MPConsts.PAGE_UPDATE_PLAYER, true);

				url += "&n=" + Uri.EscapeDataString (newPlayerName);

				webClient.DownloadStringCompleted += this.updatePlayer_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		/// <summary>
		/// Unlike the login handler, this one parses even when no subscriber is attached; only
		/// raising the event is skipped.
		/// </summary>
		private void updatePlayer_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				UpdatePlayerResult result = UpdatePlayerParser.ParseResult (e);
				if (UpdatePlayerCompleted != null)
					UpdatePlayerCompleted (result);
			} finally {
				try {
					webClient.DownloadStringCompleted -= updatePlayer_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region LIST LEVELS

		/// <summary>
		/// Asks for the level list with the standard parameters and player id only.
		/// </summary>
		public void GetListLevels ()
		{
			if (ListLevelsCompleted != null && !webClient.IsBusy) {
				string url = GetBaseUrl (MPConsts.PAGE_LIST_LEVELS, true);

				webClient.DownloadStringCompleted += this.getListLevels_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		private void getListLevels_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				ListLevelsResult result = ListLevelsParser.ParseResult (e);
				if (ListLevelsCompleted != null)
					ListLevelsCompleted (result);
			} finally {
				try {
					webClient.DownloadStringCompleted -= getListLevels_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region GET LEVEL

		/// <summary>
		/// Fetches one level by quest id, passed as j; the reply text becomes
		/// GetLevelResult.LevelContents.
		/// </summary>
		public void GetLevel (string questId)
		{
			if (GetLevelCompleted != null && !webClient.IsBusy) {

				string url = GetBaseUrl (MPConsts.PAGE_GET_LEVEL, true);

				url += "&" + MPConsts.GET_LEVEL_PARAM_QUEST_ID + "=" + questId;

				webClient.DownloadStringCompleted += this.getGetLevel_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		private void getGetLevel_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				GetLevelResult result = GetLevelParser.ParseResult (e);
				if (GetLevelCompleted != null)
					GetLevelCompleted (result);
			} finally {
				try {
					webClient.DownloadStringCompleted -= getGetLevel_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region RATE LEVEL

		/// <summary>
		/// Sends the level id (g), its version (h) and the rating value (v) along with the standard
		/// parameters.
		/// </summary>
		public void RateLevel (string levelId, int levelVersion, int rateValue)
		{
			if (RateLevelCompleted != null && !webClient.IsBusy) {

				string url = GetBaseUrl (MPConsts.PAGE_RATE_LEVEL, true);

				url += "&" + MPConsts.RATE_LEVEL_PARAM_QUEST_ID + "=" + levelId;
				url += "&" + MPConsts.RATE_LEVEL_PARAM_LEVEL_VERSION + "=" + levelVersion;
				url += "&" + MPConsts.RATE_LEVEL_PARAM_RATE_VALUE + "=" + rateValue;

				webClient.DownloadStringCompleted += this.rateLevel_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		private void rateLevel_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				RateLevelResult result = RateLevelParser.ParseResult (e);
				if (RateLevelCompleted != null)
					RateLevelCompleted (result);
			} finally {
				try {
					webClient.DownloadStringCompleted -= rateLevel_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region IAP SUBMIT

		/// <summary>
		/// Posts the encoded purchase parameters as a form body; the base URL carries only the
		/// standard device parameters, without the player id.
		/// </summary>
		public void IAPSubmit (IAPSubmitParams pms)
		{
			if (IAPSubmitCompleted != null && !webClient.IsBusy) {

				string url = GetBaseUrl (MPConsts.PAGE_IAP_SUBMIT, false);

				// Setting content-type header
				webClient.Headers ["Content-Type"] = "application/x-www-form-urlencoded";

				// Upload completion is a separate event from download completion, so this handler
				// goes on UploadStringCompleted.
				webClient.UploadStringCompleted += this.iapSubmit_UploadStringCompleted;
				webClient.UploadStringAsync (new Uri (url), "POST", pms.GetEncodedParams ());
			}
		}

		private void iapWorker_DoWork (object sender, DoWorkEventArgs e)
		{
			string[] data = (string[])e.Argument;
			webClient.UploadStringAsync (new Uri (data [0]), "POST", (string)data [1]);
		}

		private void iapSubmit_UploadStringCompleted (object sender, UploadStringCompletedEventArgs e)
		{
			try {
				if (this.IAPSubmitCompleted != null) {
					IAPSubmitResult result = IAPSubmitParser.ParseResult (e);
					IAPSubmitCompleted (result);
				}
			} finally {
				try {
					webClient.UploadStringCompleted -= iapSubmit_UploadStringCompleted;
				} catch {
				}
			}
		}
		#endregion

		#region CHECK AQA AVAILABILITY

		/// <summary>
		/// Queries the availability page with only a tick-based x parameter and none of the
		/// standard device parameters.
		/// </summary>
		public void CheckAQA ()
		{
			if (CheckAQACompleted != null && !webClient.IsBusy) {

				string url = MPConsts.SERVER_ADDRESS;
				url += MPConsts.PAGE_CHECK_AQA;

				url += "?x=" + DateTime.Now.Ticks.ToString ();

				webClient.DownloadStringCompleted += this.checkAQA_DownloadStringCompleted;
				DownloadStringAsync (url);
			}
		}

		/// <summary>
		/// A reply counts as available only when the request succeeded and the trimmed text is
		/// non-blank and not "0"; that text is stored as the app id. Example: reply " ABC " stores
		/// "ABC" and raises CheckAQACompleted(true). On "0", an error or a cancel, nothing is saved
		/// and no event is raised.
		/// </summary>
		private void checkAQA_DownloadStringCompleted (object sender, DownloadStringCompletedEventArgs e)
		{
			try {
				if (!e.Cancelled && e.Error == null && !string.IsNullOrWhiteSpace (e.Result) && e.Result.Trim () != "0") {
					XQContext.Settings.AQAAppId = e.Result.Trim ();
					XQContext.Settings.IsAQAAvailable = true;
					XQContext.Settings.IsAQAPromptShown = true;
					// Settings are saved before the event fires, so a subscriber already sees the
					// stored values.
					XQContext.Settings.Save ();

					if (CheckAQACompleted != null) {
						CheckAQACompleted (true);
					}
				}
			} finally {
				try {
					webClient.DownloadStringCompleted -= checkAQA_DownloadStringCompleted;
				} catch {
				}
			}
		}
		#endregion
	}
}
