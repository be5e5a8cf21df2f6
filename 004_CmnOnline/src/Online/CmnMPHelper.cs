/*
 * Converts the plain strings in server responses into typed values and prepares text for the
 * server's format. Each converter returns a default instead of throwing: DateTime.MinValue, false
 * or 0 for null, empty or unparseable input. A missing field therefore looks the same as a real
 * zero.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Zenvodor.Common.Common.Online
{
    public class CmnMPHelper
    {
        /// <summary>
        /// Needs the exact DATETIME_FORMAT layout, reads the value as UTC and returns it in local
        /// time; any other layout gives MinValue.
        /// </summary>
        public static DateTime ConvertServerToLocalDate(string serverStr)
        {
            if (string.IsNullOrEmpty(serverStr)) return DateTime.MinValue;

            DateTime dateValue = DateTime.MinValue;
            if (DateTime.TryParseExact(serverStr, CmnMPConsts.DATETIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dateValue))
            {
                return dateValue.ToLocalTime();
            }

            return DateTime.MinValue;
        }

        public static bool ConvertServerToBool(string serverStr)
        {
            if (string.IsNullOrEmpty(serverStr)) return false;

            // Only the exact, case-sensitive strings 1 and true count; True or yes return false.
            return serverStr == "1" || serverStr == "true";
        }

        public static int ConvertServerToInt(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                int result = 0;
                if (int.TryParse(serverStr, out result))
                {
                    return result;
                }
            }

            return 0;
        }

        public static long ConvertServerToLong(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                long result = 0;
                if (long.TryParse(serverStr, out result))
                {
                    return result;
                }
            }

            return 0;
        }

        /// <summary>
        /// Replaces each character other than letters, digits, space and underscore with *, so the
        /// result can't contain the # or | separators; for example a#b|c! becomes a*b*c*.
        /// </summary>
        public static string GetSafeValue(string value)
        {
            string safeValue = value;

            if (string.IsNullOrEmpty(safeValue)) return "";

            safeValue = safeValue.Replace(CmnMPConsts.STD_SEPARATOR, CmnMPConsts.SAFE_CHARACTER);
            safeValue = safeValue.Replace(CmnMPConsts.LINE_SEPARATOR, CmnMPConsts.SAFE_CHARACTER);
            try
            {
                string pattern = "[^a-zA-Z0-9 _]";
                Regex regEx = new Regex(pattern);
                safeValue = regEx.Replace(safeValue, CmnMPConsts.SAFE_CHARACTER);
            }
            catch { }

            return safeValue;
        }


        /// <summary>
        /// Lowercases the type and checks prefixes in order: wp.7 gives device_wp7, other wp values
        /// give device_wp8, and values starting with and give device_android. Anything else,
        /// including an empty string, gives device_ios, while null gives device_wp7.
        /// </summary>
        public static string GetDeviceTypeIcon(string deviceType)
        {
            if (deviceType != null)
            {
                deviceType = deviceType.ToLower();
                if (deviceType.StartsWith("wp"))
                {
                    if (deviceType.StartsWith("wp.7"))
                    {
                        return "device_wp7";
                    }
                    return "device_wp8";
                }
                else if (deviceType.StartsWith("and"))
                {
                    return "device_android";
                }
                else
                {
                    return "device_ios";
                }
            }
            else
            {
                return "device_wp7";
            }
        }
    }
}
