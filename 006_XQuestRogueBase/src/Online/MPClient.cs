/*
 * Sends the game's online commands to the server over HTTP and returns each parsed result through
 * a matching completion event. All commands share one WebClient. A command does nothing unless its
 * event has a subscriber and the client is idle. Otherwise it builds its URL from GetBaseUrl plus
 * its own parameters, attaches its completion handler and starts the asynchronous request. On
 * completion the handler runs the matching parser, raises the event and detaches itself, so the
 * next command finds only its own handler attached. A call made while another request is running
 * is dropped without notice.
 */
using System;
using System.Net;
using System.ComponentModel;

using Zenvodor.XQuestRogueBase.Online.Parser;
using Zenvodor.XQuestRogueBase.Online.Entity;

using Cocos2D;

namespace Zenvodor.XQuestRogueBase.Online
{
    public class MPClient
    {
        #region DelegateHandling

        public delegate void LoginCompletedDelegate( LoginResult result );

        /// <summary>
        /// Each command's event is backed by a private delegate field like this one. The command
        /// method tests the field for null before sending anything. The completion handler invokes
        /// it with the parsed result, including on errors and cancellation, because the parsers
        /// report those inside the result.
        /// </summary>
        private LoginCompletedDelegate _handlerLoginCompleted;
        /// <summary>
        /// Fires when the Login command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event LoginCompletedDelegate LoginCompleted {
            add { _handlerLoginCompleted += value; }
            remove { _handlerLoginCompleted -= value; }
        }


        public delegate void UpdatePlayerCompletedDelegate( UpdatePlayerResult result );

        private UpdatePlayerCompletedDelegate _handlerUpdatePlayerCompleted;
        /// <summary>
        /// Fires when the UpdatePlayer command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event UpdatePlayerCompletedDelegate UpdatePlayerCompleted {
            add { _handlerUpdatePlayerCompleted += value; }
            remove { _handlerUpdatePlayerCompleted -= value; }
        }


        public delegate void ListLevelsCompletedDelegate( ListLevelsResult result );

        private ListLevelsCompletedDelegate _handlerListLevelsCompleted;
        /// <summary>
        /// Fires when the ListLevels command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event ListLevelsCompletedDelegate ListLevelsCompleted {
            add { _handlerListLevelsCompleted += value; }
            remove { _handlerListLevelsCompleted -= value; }
        }


        public delegate void GetLevelCompletedDelegate( GetLevelResult result );

        private GetLevelCompletedDelegate _handlerGetLevelCompleted;
        /// <summary>
        /// Fires when the GetLevel command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event GetLevelCompletedDelegate GetLevelCompleted {
            add { _handlerGetLevelCompleted += value; }
            remove { _handlerGetLevelCompleted -= value; }
        }
        
        
        public delegate void RateLevelCompletedDelegate( RateLevelResult result );

        private RateLevelCompletedDelegate _handlerRateLevelCompleted;
        /// <summary>
        /// Fires when the RateLevel command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event RateLevelCompletedDelegate RateLevelCompleted {
            add { _handlerRateLevelCompleted += value; }
            remove { _handlerRateLevelCompleted -= value; }
        }


        public delegate void IAPSubmitCompletedDelegate( IAPSubmitResult result );

        private IAPSubmitCompletedDelegate _handlerIAPSubmitCompleted;
        /// <summary>
        /// Fires when the IAPSubmit command has completed (also in cases of errors or cancellation)
        /// </summary>
        public event IAPSubmitCompletedDelegate IAPSubmitCompleted {
            add { _handlerIAPSubmitCompleted += value; }
            remove { _handlerIAPSubmitCompleted -= value; }
        }

        #endregion

        
        #region Common

        /// <summary>
        /// The single client behind every command. Its IsBusy flag is the only guard against
        /// overlapping requests, and its completion events carry the per-command handlers.
        /// </summary>
        WebClient webClient;

        public MPClient()
        {
            webClient = new WebClient();
        }

        void webWorker_DoWork( object sender, DoWorkEventArgs e )
        {
                webClient.DownloadStringAsync(new Uri((string)e.Argument), null);
        }

        /// <summary>
        /// Asks the shared client to abort the running request and swallows any exception.
        /// WebClient still raises its completion event with Cancelled set, so the attached handler
        /// runs, the parser marks the result as cancelled and the command's event fires.
        /// </summary>
        public void CancelAll()
        {
            try {
                webClient.CancelAsync();
            }
            catch {}
        }

        void cancelWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            try {
                webClient.CancelAsync();
            }
            catch {}
        }


        /// <summary>
        /// Builds the common part of every request URL: the server address and page, then the
        /// device id, OS version, app version and language from MPContext as query parameters. A
        /// paid-app flag is added only for paid builds. Callers append their own parameters with a
        /// leading ampersand, because the query string is already open.
        /// </summary>
        private string GetBaseUrl(string page, bool includePlayerId)
        {
            string res = MPConsts.SERVER_ADDRESS + page;

            // standard parameters
            res += "?" + MPConsts.STD_PARAM_DEVICEID + "=" + MPContext.DeviceId;
            
            res += "&" + MPConsts.STD_PARAM_DEVICE_TYPE + "=" + MPContext.OsVersion;
            
            res += "&" + MPConsts.STD_PARAM_APPVERSION + "=" + MPContext.AppVersionNumber;
            
            res += "&" + MPConsts.STD_PARAM_LANGUAGE + "=" + MPContext.LanguageCode;
            // For free builds the parameter is left out entirely rather than sent as 0.
            if(MPContext.IsPaidApp)
            {
                res += "&" + MPConsts.STD_PARAM_PAIDAPP + "=1";
            }
            res += "&xxx=" + System.DateTime.Now.Ticks; // to avoid caching

            return res;
        }
        /// <summary>
        /// Starts the request on the shared client. The reply arrives only through the completion
        /// handler, which is why each command attaches its handler before calling this.
        /// </summary>
        private void DownloadStringAsync(string url)
        {
             webClient.DownloadStringAsync(new Uri(url), null);   
        }

        #endregion

        #region Login

        /// <summary>
        /// Sends the login request with the number of the last message the client has seen as an
        /// extra parameter. Nothing happens if LoginCompleted has no subscriber or a request is
        /// already running.
        /// </summary>
        public void Login(int lastMessageNum)
        {
            if (_handlerLoginCompleted != null)
            {
                if (!this.webClient.IsBusy)
                {
                    string url = this.GetBaseUrl(MPConsts.PAGE_LOGIN, false);
                    url += "&" + MPConsts.GAME_LOGIN_PARAM_LAST_MESSAGE_NUM + "=" + lastMessageNum;
                    // The handler is attached per call and removed again when the request
                    // completes. Attaching it only after the busy check keeps exactly one handler
                    // per request.
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(login_DownloadStringCompleted);
                    this.DownloadStringAsync(url);
                }
            }
        }

        /// <summary>
        /// Runs when the client completes a login request. Unlike most other handlers, it checks
        /// for a subscriber before parsing, so with none the reply is not parsed at all. The
        /// finally block detaches the handler even if parsing or a subscriber throws; otherwise it
        /// would fire again on the next command's completion.
        /// </summary>
        void login_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            try
            {
                if (_handlerLoginCompleted != null)
                {
                    LoginResult result = LoginParser.ParseResult(e);
                    _handlerLoginCompleted(result);
                }
            }
            finally {
                try {
                    // A fresh delegate instance removes the earlier one, because delegates to the
                    // same method on the same object compare equal.
                    webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(login_DownloadStringCompleted);
                }
                catch { }
            }
        }

        #endregion

        #region UpdatePlayer

        /// <summary>
        /// Sends a new display name for the player. A null name goes out as an empty value.
        /// </summary>
        public void UpdatePlayer(string playerId, string newPlayerName)
        {
            if (_handlerUpdatePlayerCompleted != null)
            {
                if (!this.webClient.IsBusy)
                {
                    string url = this.GetBaseUrl(MPConsts.PAGE_UPDATE_PLAYER, true);
                    // The name is URL-escaped, so "Red Fox" is sent as Red%20Fox.
                    url += "&" + MPConsts.UPDATE_PLAYER_PARAM_PLAYER_NAME + "=" + Uri.EscapeDataString(newPlayerName ?? "");
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(updatePlayer_DownloadStringCompleted);
                    this.DownloadStringAsync(url);
                }
            }
        }

        /// <summary>
        /// Parses first and raises UpdatePlayerCompleted only if someone is subscribed. It then
        /// always detaches itself, so later commands on the shared client do not trigger it.
        /// </summary>
        void updatePlayer_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            try
            {
                UpdatePlayerResult result = UpdatePlayerParser.ParseResult(e);
                if (_handlerUpdatePlayerCompleted != null)
                    _handlerUpdatePlayerCompleted(result);
            }
            finally {
                try {
                    webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(updatePlayer_DownloadStringCompleted);
                }
                catch { }
            }
        }

        #endregion

        #region get levels

        /// <summary>
        /// Requests the list of published levels with only the common parameters. ListLevelsParser
        /// splits the reply into one entry per level.
        /// </summary>
        public void GetListLevels()
        {
            if (_handlerListLevelsCompleted != null)
            {
                if (!this.webClient.IsBusy)
                {
                    string url = this.GetBaseUrl(MPConsts.PAGE_LIST_LEVELS, true);
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(getListLevels_DownloadStringCompleted);
                    this.DownloadStringAsync(url);
                }
            }
        }

        void getListLevels_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            try {
                ListLevelsResult result = ListLevelsParser.ParseResult(e);
                if (_handlerListLevelsCompleted != null)
                    _handlerListLevelsCompleted(result);
            }
            finally {
                try {
                    webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(getListLevels_DownloadStringCompleted);
                }
                catch { }
            }
        }

        #endregion

        #region GetLevel

        /// <summary>
        /// Downloads one level's contents by quest id. The parser allows a much larger reply for
        /// this than for the short status replies.
        /// </summary>
        public void GetLevel(string questId)
        {
            if (_handlerGetLevelCompleted != null)
            {
                if (!this.webClient.IsBusy)
                {
                    string url = this.GetBaseUrl(MPConsts.PAGE_GET_LEVEL, true);
                    url += "&" + MPConsts.GET_LEVEL_PARAM_QUEST_ID + "=" + questId;
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(getGetLevel_DownloadStringCompleted);
                    this.DownloadStringAsync(url);
                }
            }
        }

        void getGetLevel_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            try
            {
                GetLevelResult result = GetLevelParser.ParseResult(e);
                if (_handlerGetLevelCompleted != null)
                    _handlerGetLevelCompleted(result);
            }
            finally {
                try {
                    webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(getGetLevel_DownloadStringCompleted);
                }
                catch { }
            }
        }

        #endregion

        #region RateLevel

        /// <summary>
        /// Submits a rating for one version of a level. The level id, its version and the rating
        /// value go out as three extra query parameters.
        /// </summary>
        public void RateLevel(string levelId, int levelVersion, int rateValue)
        {
            if (_handlerRateLevelCompleted != null)
            {
                if (!this.webClient.IsBusy)
                {
                    string url = this.GetBaseUrl(MPConsts.PAGE_RATE_LEVEL, true);
                    url += "&" + MPConsts.RATE_LEVEL_PARAM_QUEST_ID + "=" + levelId;
                    url += "&" + MPConsts.RATE_LEVEL_PARAM_LEVEL_VERSION + "=" + levelVersion;
                    url += "&" + MPConsts.RATE_LEVEL_PARAM_RATE_VALUE + "=" + rateValue;
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(rateLevel_DownloadStringCompleted);
                    this.DownloadStringAsync(url);
                }
            }
        }

        void rateLevel_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            try
            {
                RateLevelResult result = RateLevelParser.ParseResult(e);
                if (_handlerRateLevelCompleted != null)
                    _handlerRateLevelCompleted(result);
            }
            finally {
                try {
                    webClient.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(rateLevel_DownloadStringCompleted);
                }
                catch { }
            }
        }

        #endregion

        #region IAPSubmit

        /// <summary>
        /// Posts an in-app purchase record instead of sending a GET. The URL carries only the
        /// common parameters, and the purchase fields travel in the request body as encoded by the
        /// params object. Completion arrives on UploadStringCompleted, so this command uses its own
        /// handler and parser.
        /// </summary>
        public void IAPSubmit( IAPSubmitParams pms )
        {
            if( _handlerIAPSubmitCompleted != null && !this.webClient.IsBusy ) {

                string url = this.GetBaseUrl( MPConsts.PAGE_IAP_SUBMIT, false );

                // Sets the form content type on the shared client so the server reads the body as
                // form fields.
                webClient.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                webClient.UploadStringCompleted += new UploadStringCompletedEventHandler( iapSubmit_UploadStringCompleted );

                webClient.UploadStringAsync( new Uri(url), "POST", pms.GetEncodedParams() );
                
            }
        }
        void iapWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            try {
                string[] args = (string[])e.Argument;
                webClient.UploadStringAsync( new Uri(args[0]), "POST", args[1] );
            }
            catch( Exception ex ) {
                CCLog.Log( "error: " + ex  );
            }
        }
        /// <summary>
        /// Like the login handler, it parses only when a subscriber exists. It always detaches
        /// itself from UploadStringCompleted in the finally block.
        /// </summary>
        void iapSubmit_UploadStringCompleted( object sender, UploadStringCompletedEventArgs e )
        {
            try {
                if( _handlerIAPSubmitCompleted != null ) {

                    IAPSubmitResult result = IAPSubmitParser.ParseResult( e );
                    _handlerIAPSubmitCompleted( result );
                }
            }
            finally {
                try {
                    webClient.UploadStringCompleted -= new UploadStringCompletedEventHandler( iapSubmit_UploadStringCompleted );
                }
                catch { }
            }
        }

        #endregion
    }
}
