/*
 * Process-wide static values that GetBaseUrl copies into every request, so they must be set before
 * the first call; until then each string is empty and IsPaidApp is false.
 */
namespace Zenvodor.Common.Common.Online
{
    public class CmnMPContext
    {
        public static string DeviceId = "";
        public static string AppVersionNumber = "";
        public static string OsVersion = "";
        public static string LanguageCode = "";
        public static bool IsPaidApp = false;

        public static string PlayerId = "";
        public static string PlayerName = "";

        /// <summary>
        /// Gives only the four device fields as comma-separated name=value pairs.
        /// </summary>
        public static string GetPropertiesString()
        {
            return "DeviceID=" + DeviceId + "," +
                    "AppVersion=" + AppVersionNumber + "," +
                    "OsVersion=" + OsVersion + "," +
                    "LanguageCode=" + LanguageCode;
        }
    }
}
