/*
 * Holds the constants of the server protocol: page names, query parameter names, reply codes,
 * separators and response size limits. MPClient joins the page and parameter names into URLs. The
 * parsers check reply lengths against the size limits, then compare reply bodies against the
 * result codes.
 */
namespace Zenvodor.XQuestRogueBase.Online
{
    /// <summary>
    /// Define constants used in Zenvodor server protocol
    /// </summary>
    public class MPConsts
    {
        #region addresses

        /// <summary>
        /// Read once from an environment variable when the class is first used, falling back to the
        /// built-in address. The value must end with a slash, because page names are appended to it
        /// directly.
        /// </summary>
        public static readonly string SERVER_ADDRESS = System.Environment.GetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS") ?? "http://questservice.example/";

        public const string PAGE_LOGIN = "gamelogin.php";
        public const string PAGE_UPDATE_PLAYER = "updateplayer.php";
        public const string PAGE_LIST_LEVELS = "listlevels.php";
        public const string PAGE_GET_LEVEL = "getlevel.php";
        public const string PAGE_RATE_LEVEL = "ratelevel.php";
        public const string PAGE_IAP_SUBMIT = "iap_submit_receipt.php";

        #endregion
        #region common

        /// <summary>
        /// MPHelper.ConvertServerToLocalDate parses server dates with exactly this pattern and
        /// treats them as UTC.
        /// </summary>
        public const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        #endregion

        #region size limits to prevent problems

        /// <summary>
        /// Maximum reply lengths in characters, checked in CommonParser.ParseHttpResult. The
        /// standard limit suits single status codes, while the largest one is used for level lists
        /// and level contents. A longer reply is reported as an unexpected error.
        /// </summary>
        public const int MAX_RESPONSE_SIZE_STD  =    500;
        public const int MAX_RESPONSE_SIZE_LEV1 =   4000;
        public const int MAX_RESPONSE_SIZE_LEV2 = 1000000;

        #endregion

        #region standard params

        public const string STD_PARAM_DEVICEID = "z";
        public const string STD_PARAM_DEVICE_TYPE = "x";
        public const string STD_PARAM_PAIDAPP = "y";
        public const string STD_PARAM_APPVERSION = "w";
        public const string STD_PARAM_PLAYERID = "u";
        public const string STD_PARAM_LANGUAGE = "t";

        #endregion

        #region specific pages params

        // login
        public const string GAME_LOGIN_PARAM_LAST_MESSAGE_NUM = "c";
        /// <summary>
        /// Reply codes belong to one page, so the same text means different things on different
        /// pages. For example, "5" means no data from listlevels, not inserted from getlevel and
        /// not found from ratelevel; each parser checks only its own page's codes.
        /// </summary>
        public const string GAME_LOGIN_RESULT_APP_VERSION_OLD = "8";
        public const string GAME_LOGIN_RESULT_MAINTENANCE = "7";
        public const string GAME_LOGIN_RESULT_GENERIC_ERROR = "6";
        public const string GAME_LOGIN_RESULT_INFO_MESSAGE = "IMSG";

        // updateplayer
        public const string UPDATE_PLAYER_PARAM_PLAYER_NAME = "n";
        public const string UPDATE_PLAYER_RESULT_NOT_FOUND = "9";
        public const string UPDATE_PLAYER_RESULT_DUPLICATE = "8";

        // listlevels
        public const string LIST_LEVELS_RESULT_NO_DATA = "5";
        
        // getlevel
        public const string GET_LEVEL_PARAM_QUEST_ID = "j";
        public const string GET_LEVEL_RESULT_NOT_FOUND = "4";
        public const string GET_LEVEL_RESULT_NOT_INSERTED = "5";

        // ratelevel
        public const string RATE_LEVEL_PARAM_QUEST_ID = "g";
        public const string RATE_LEVEL_PARAM_RATE_VALUE = "v";
        public const string RATE_LEVEL_PARAM_LEVEL_VERSION = "h";
        public const string RATE_LEVEL_RESULT_NOT_FOUND = "5";

        // iap_submit_receipt
        public const string IAP_SUBMIT_PARAM_PRODUCT_ID = "a";
        public const string IAP_SUBMIT_PARAM_PRODUCT_NAME = "b";
        public const string IAP_SUBMIT_PARAM_PRICE = "c";
        public const string IAP_SUBMIT_PARAM_RECEIPT = "d";
        
        #endregion
        
        #region misc

        /// <summary>
        /// GetSafeValue replaces disallowed characters with this one. Replies use STD_SEPARATOR
        /// between fields and LINE_SEPARATOR between records.
        /// </summary>
        public const string SAFE_CHARACTER = "*";
        public const string STD_SEPARATOR = "#";
        public const string LINE_SEPARATOR = "|";

        /// <summary>
        /// CommonParser.ParseResult treats a reply that starts with STD_RESULT_CUSTOM_MESSAGE as an
        /// error whose text follows the first field separator.
        /// </summary>
        public const string STD_RESULT_OK = "1";
        public const string STD_RESULT_KO = "0";
        public const string STD_RESULT_CUSTOM_MESSAGE = "XXX";

        /// <summary>
        /// CommonParser.ParseResult turns these codes into errors before any page-specific check
        /// runs.
        /// </summary>
        public const string ERROR_PARAMS_INCORRECT = "999";
        public const string ERROR_DB_CONNECTION = "998";
        public const string ERROR_DB_QUERY = "997";
        public const string ERROR_GENERIC = "996";

        public const string MYSQL_ERR_DUPLICATE = "1062";

        public const string WP7_DEVICE_PREFIX = "WP7.";
        public const string WP8_DEVICE_PREFIX = "WP8.";
        public const string ANDROID_DEVICE_PREFIX = "AND.";
        public const string IOS_DEVICE_PREFIX = "IOS.";

        #endregion
    }
}
