/*
 * Keeps one list of completed quests in a single XML file under the saves folder, shared by all
 * save slots. Load always returns a usable object. Each added completion rewrites the whole file
 * at once.
 */
using System;
using System.Collections.Generic;
using Zenvodor.Common.Common;
using Cocos2D;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Domain
{
    /// <summary>
    /// Results kept across all the save slots (the quests completed in any slot)
    /// </summary>
    public class GameGlobalResults
    {
        public const string PREF_FOLDER = "saves";
        public const string PREF_NAME = "gmglobalresults";

        public List<CompletedQuestStatus> CompletedQuests { get; set; }

        public GameGlobalResults()
        {
            this.CompletedQuests = new List<CompletedQuestStatus>();
        }

        public static GameGlobalResults Load()
        {
            GameGlobalResults results = null;

            try
            {
                // A missing file is not an error: results stays null and a fresh object is built
                // below.
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] bytes = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    results = ObjectSerializer<GameGlobalResults>.XmlDeserialize(bytes);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error loading global results: " + ex.ToString());
            }

            if (results == null)
            {
                results = new GameGlobalResults();
            }
            // A null list after deserialization is replaced, so callers can always add to it
            // without a null check.
            if (results.CompletedQuests == null)
            {
                results.CompletedQuests = new List<CompletedQuestStatus>();
            }

            return results;
        }

        public void StoreQuestCompletedStatus(CompletedQuestStatus completedQuest)
        {
            // No duplicate check is made; the same quest added twice is stored twice.
            this.CompletedQuests.Add(completedQuest);
            Save();
        }

        private void Save()
        {
            // Write failures are only logged; the entry stays in memory and is written again with
            // the next successful save.
            try
            {
                byte[] bytes = ObjectSerializer<GameGlobalResults>.XmlSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, bytes);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error saving global results: " + ex.ToString());
            }
        }
    }
}
