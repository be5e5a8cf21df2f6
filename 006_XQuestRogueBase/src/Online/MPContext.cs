using System.Globalization;

using Zenvodor.Common.Services.Game;

namespace Zenvodor.XQuestRogueBase.Online
{
    /// <summary>
    /// Contains useful information about running device
    /// </summary>
    public class MPContext
    {
        /// <summary>
        /// Every field gets a non-null default first, then Init overwrites the device-derived ones.
        /// IsPaidApp and IsLoginRequested are set only here.
        /// </summary>
        static MPContext()
        {
            DeviceId = "";
            AppVersionNumber = "";
            OsVersion = "";
            LanguageCode = "";
            IsPaidApp = false;
            IsLoginRequested = true;

            Init();
        }

        public static bool IsLoginRequested;

        /// <summary>
        /// Gets the unique device identifier (UDID)
        /// </summary>
        public static string DeviceId;

        /// <summary>
        /// Gets the application version number.
        /// Important: it must correspond to the version on the game server, to permit the communication
        /// </summary>
        public static string AppVersionNumber;

        /// <summary>
        /// Gets the operating system version number
        /// </summary>
        public static string OsVersion;

        public static string LanguageCode;
        public static bool IsPaidApp;

        /// <summary>
        /// Public, so it can be called again to refresh the values. LanguageCode follows the
        /// culture current at call time, e.g. "en" under en-GB.
        /// </summary>
        public static void Init()
        {
            DeviceId = DeviceProperties.DeviceId;

            // application version
            AppVersionNumber = DeviceProperties.ApplicationVersionNumber;

            // operating system version
            OsVersion = DeviceProperties.OsVersion;

            // language
            LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}
