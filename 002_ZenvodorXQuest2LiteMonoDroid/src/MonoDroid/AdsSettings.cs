/*
 * Holds a settings string together with the date it was last downloaded.
 */
using System;

namespace Zenvodor.XQuest2Lite.MonoDroid
{
    public class AdsSettings
    {
        public string SettingsString { get; set; }
        public DateTime LastDownloadDate { get; set; }
    }
}
