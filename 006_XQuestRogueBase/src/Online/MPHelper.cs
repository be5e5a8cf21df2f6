/*
 * Converts raw reply fields from the server into typed values, returning a default instead of
 * throwing. It also cleans user text so it cannot break the delimited reply format.
 */
using System;
using System.Globalization;

using System.Text.RegularExpressions;

namespace Zenvodor.XQuestRogueBase.Online
{
    /// <summary>
    /// Provides some useful methods, that can be used by clients
    /// </summary>
    public class MPHelper
    {
        #region convert server values

        /// <summary>
        /// Converts the date format returned by server (UTC value), to the local DateTime
        /// </summary>
        /// <param name="serverStr">date value as string returned by server</param>
        /// <returns></returns>
        public static DateTime ConvertServerToLocalDate( string serverStr )
        {
            // Null, empty or unparsable input returns DateTime.MinValue. A matching string is read
            // as UTC because of AssumeUniversal, then converted to the device's local time.
            if( !string.IsNullOrEmpty( serverStr ) ) {
                DateTime test = DateTime.MinValue;
                if( DateTime.TryParseExact( serverStr, MPConsts.DATETIME_FORMAT, CultureInfo.InvariantCulture, 
                                            DateTimeStyles.AssumeUniversal, out test) )
                {
                    return test.ToLocalTime();
                }
            }
            return DateTime.MinValue;
        }

        public static bool ConvertServerToBool( string serverStr )
        {
            // Only the exact strings "1" and "true" count as true; "True", "yes" and null all give
            // false.
            return !string.IsNullOrEmpty( serverStr ) && (serverStr == "1" || serverStr == "true");
        }

        public static int ConvertServerToInt( string serverStr )
        {
            // Returns 0 for null, empty, non-numeric or out-of-range input, so a real 0 cannot be
            // told apart from a failed parse.
            if( !string.IsNullOrEmpty( serverStr ) ) {
                int a;
                if( int.TryParse( serverStr, out a ) ) {
                    return a;
                }
            }
            return 0;
        }

        public static long ConvertServerToLong( string serverStr )
        {
            // Follows the same rule as ConvertServerToInt, over the long range.
            if( !string.IsNullOrEmpty( serverStr ) ) {
                long a;
                if( long.TryParse( serverStr, out a ) ) {
                    return a;
                }
            }
            return 0;
        }

        #endregion

        #region misc

        /// <summary>
        /// Makes a value safe for the separator-delimited format. Every character other than ASCII
        /// letters, digits, space and underscore becomes *, so "a#b-c" turns into "a*b*c". Null or
        /// empty input gives an empty string.
        /// </summary>
        public static string GetSafeValue(string value)
        {
            string res = value;
            
            if (string.IsNullOrEmpty(res)){
                return "";
            }

            // remove unwanted characters
            res = res.Replace(MPConsts.STD_SEPARATOR, MPConsts.SAFE_CHARACTER);
            res = res.Replace(MPConsts.LINE_SEPARATOR, MPConsts.SAFE_CHARACTER);

            // remove all other non printable characters
            try {
                string pattern = @"[^a-zA-Z0-9 _]";
                Regex rgx = new Regex(pattern);
                res = rgx.Replace(res, MPConsts.SAFE_CHARACTER);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Picks an icon name from a lower-cased device type prefix. A wp7 prefix gives the WP7
        /// icon, any other wp prefix the WP8 icon, and an and prefix the Android icon. Anything
        /// else, including an empty string, falls back to iOS, while null gives the WP7 icon.
        /// </summary>
        public static string GetDeviceTypeIcon(string deviceType)
        {
            if( deviceType != null ) {
                deviceType = deviceType.ToLower();
                if( deviceType.StartsWith( "wp" ) ) {
                    if( deviceType.StartsWith( "wp7" ) ) {
                        return "device_wp7";
                    }
                    return "device_wp8";
                }
                if( deviceType.StartsWith( "and" ) ) return "device_android";
                return "device_ios";
            }
            return "device_wp7";
        }
        #endregion
    }
}
