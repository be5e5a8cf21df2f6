/*
 * Keeps counters that span every adventure rather than one save slot, stored as JSON in the
 * settings folder. Load reads the file when it exists. When the file is missing, or reading or
 * parsing throws, Load logs any error and returns a fresh instance with zero games and a default
 * time. SetGameCompleted bumps the count, stamps the time and writes straight back through Save.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain
{
    /// <summary>
    /// Results kept across the adventures (not in a slot).
    /// </summary>
    public class GameGlobalResults
    {
        const string PREF_FOLDER = "settings";
        const string PREF_NAME = "glbresults";

        public int GamesCompletedCount { get; set; }

        public DateTime LastGameCompletedTime { get; set; }

        public static GameGlobalResults Load()
        {
            GameGlobalResults ret = null;
            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] data = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    ret = ObjectHelper<GameGlobalResults>.JSonDeserialize(data);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error loading global results: " + ex);
            }
            // A missing file or a failed read leaves ret null, so the caller always gets an
            // object, never null.
            return ret ?? new GameGlobalResults();
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectHelper<GameGlobalResults>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error saving global results: " + ex);
            }
        }

        public void SetGameCompleted()
        {
            this.GamesCompletedCount++;
            // DateTime.Now gives local time, not UTC.
            this.LastGameCompletedTime = DateTime.Now;
            Save();
        }
    }
}
