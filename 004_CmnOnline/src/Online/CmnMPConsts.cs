/*
 * Fixed vocabulary of the coupon protocol: page names, single-letter query parameter names, app
 * and perk codes, the server's plain-text result and error codes, separators and response length
 * caps. SERVER_ADDRESS is read from the ZENVODOR_SERVER_ADDRESS environment variable when the
 * class is first used, with a built-in default when that variable is unset.
 */
namespace Zenvodor.Common.Common.Online
{
    public class CmnMPConsts
    {
        ////Common webservice params
        public static readonly string SERVER_ADDRESS = System.Environment.GetEnvironmentVariable("ZENVODOR_SERVER_ADDRESS") ?? "http://api.example/";

        /// <summary>
        /// GetBaseUrl appends these directly to SERVER_ADDRESS, so the address needs a trailing
        /// slash.
        /// </summary>
        public const string PAGE_REQ_COUPONS = "reqcoupons.php";
        public const string PAGE_REDEEM_COUPONS = "redeemcoupons.php";
        public const string PAGE_RESTORE_COUPONS = "restorecoupons.php";



        public class AppCodes
        {
            public const string AQ2 = "aq2";


            public const string AQADV = "aqa";

        }

        public class PerksCodes
        {
            public const string AQ2_ULTIMATE = "aq2u";
            public const string AQ2_HERO1 = "aq2h1";
            public const string AQ2_HERO2 = "aq2h2";
            public const string AQ2_ONLINE = "aq2on";
            public const string AQ2_CONTRACTS = "aq2cts";
            public const string AQ2_GOLD = "aq2gld";


            public const string AQA_ULTIMATE = "aqau";
            public const string AQA_HERO1 = "aqah1";
            public const string AQA_HERO2 = "aqah2";
            public const string AQA_PERKS1 = "aqap1";
            public const string AQA_PERKS2 = "aqap2";
            public const string AQA_PERKS3 = "aqap3";
            public const string AQA_PERKS4 = "aqap4";
        }

        /// <summary>
        /// Parsed by ConvertServerToLocalDate with the invariant culture, treating the value as
        /// UTC.
        /// </summary>
        public const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Caps on response length in characters, checked by CommonParser; the request parser uses
        /// SMALL, while redeem and restore use STD.
        /// </summary>
        public const int MAX_RESPONSE_SIZE_SMALL = 100;
        public const int MAX_RESPONSE_SIZE_STD = 500;
        public const int MAX_RESPONSE_SIZE_LEV1 = 4000;
        public const int MAX_RESPONSE_SIZE_LEV2 = 1000000;

        //Standard params
        public const string STD_PARAM_DEVICEID = "z";
        public const string STD_PARAM_DEVICE_TYPE = "x";
        public const string STD_PARAM_PAIDAPP = "y";
        public const string STD_PARAM_APPVERSION = "w";
        public const string STD_PARAM_PLAYERID = "u";
        public const string STD_PARAM_LANGUAGE = "t";

        //Request coupons params
        public const string STD_PARAM_TARGET_APP_CODE = "l";
        public const string STD_PARAM_PERK_CODE = "m";
        public const string STD_PARAM_PERK_QTY = "n";
        public const string STD_PARAM_PERK_DESC = "o";

        //Redeem coupons params
        public const string STD_PARAM_SOURCE_APP_CODE = "p";
        public const string STD_PARAM_COUPON_CODE = "r";

        //Restore coupons params
        public const string STD_PARAM_APP_CODE = "s";
        public const string STD_PARAM_COUPON_ID = "i";


        /// <summary>
        /// Whole-body answers of the redeem page, each mapped by RedeemCouponParser to one status
        /// flag.
        /// </summary>
        public const string RED_RESULT_NOT_FOUND = "10";
        public const string RED_RESULT_EXPIRED = "11";
        public const string RED_RESULT_ALREADY_USED = "12";
        public const string RED_RESULT_MIN_APP_VERSION_OLD = "13";


        //Separators
        public const string SAFE_CHARACTER = "*";

        /// <summary>
        /// Splits fields in redeem responses and XXX messages; GetSafeValue turns it and
        /// LINE_SEPARATOR into SAFE_CHARACTER.
        /// </summary>
        public const string STD_SEPARATOR = "#";
        public const string LINE_SEPARATOR = "|";

        //Standard responses
        public const string STD_RESULT_OK = "1";
        public const string STD_RESULT_KO = "0";
        /// <summary>
        /// A body starting with this carries its own error text in the field after the first '#'.
        /// </summary>
        public const string STD_RESULT_CUSTOM_MESSAGE = "XXX";

        /// <summary>
        /// 999 yields a parameters message; the other three yield a server message with the code
        /// appended.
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
    }
}
