/*
 * Keeps downloaded quests in one storage folder as separate quest files, plus an XML-serialized
 * index listing their DownloadedQuest entries. Each public change reads the whole index, edits it
 * in memory, then rewrites it whole along with writing or deleting the quest file named by the
 * entry's LevelFileName. Reads return the index with the newest download first.
 */
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.XQuest2Base.Online
{
    public class MPStorageHelper
    {
        public const string QUEST_FOLDER = "dlquests";
        private const string QUEST_LIST_FILENAME = "dlquestlist";
        public const string FILE_NAME_SEPARATOR = "_";
        private const string QUEST_FILE_NAME_PREFIX = "DL";
        private const string QUEST_FILE_NAME_EXTENSION = ".xqs";

        public static List<DownloadedQuest> GetDownloadedQuests()
        {
            // Stays null when no index file exists or deserialization returns null; both cases end
            // as an empty list, never null.
            List<DownloadedQuest> levels = null;
            if (StorageEngine.FileExists(QUEST_FOLDER, QUEST_LIST_FILENAME))
            {
                byte[] contents = StorageEngine.ReadFile(QUEST_FOLDER, QUEST_LIST_FILENAME);
                levels = ObjectSerializer<List<DownloadedQuest>>.XmlDeserialize(contents);
            }

            if (levels == null)
            {
                levels = new List<DownloadedQuest>();
            }

            // Entries are stored in append order, so every read sorts them here by descending
            // DownloadDate.
            levels = levels.OrderByDescending(x => x.DownloadDate).ToList();

            return levels;
        }

        public static void SaveDownloadedQuest(DownloadedQuest downloadedLevel, byte[] fileContents)
        {
            var downloadedLevels = GetDownloadedQuests();

            // Removing an equal entry before adding replaces it instead of listing one quest
            // twice.
            if (downloadedLevels.Contains(downloadedLevel))
            {
                downloadedLevels.Remove(downloadedLevel);
            }

            downloadedLevels.Add(downloadedLevel);

            SaveQuest(downloadedLevel, fileContents);
            SaveLevelsList(downloadedLevels);
        }

        public static void DeleteDownloadedQuest(DownloadedQuest level)
        {
            var levels = GetDownloadedQuests();
            if (levels.Contains(level))
            {
                levels.Remove(level);
            }

            SaveLevelsList(levels);
            DeleteQuestFile(level);
        }

        private static void SaveQuest(DownloadedQuest level, byte[] levelContents)
        {
            // Any existing file of that name is removed first, so the write replaces an earlier
            // download.
            DeleteQuestFile(level);
            byte[] data = levelContents;
            StorageEngine.WriteFile(QUEST_FOLDER, level.LevelFileName, data);
        }

        private static void SaveLevelsList(List<DownloadedQuest> levelsList)
        {
            // The old index is deleted, then rewritten entirely from the given list.
            if (StorageEngine.FileExists(QUEST_FOLDER, QUEST_LIST_FILENAME))
            {
                StorageEngine.DeleteFile(QUEST_FOLDER, QUEST_LIST_FILENAME);
            }

            byte[] data = ObjectSerializer<List<DownloadedQuest>>.XmlSerialize(levelsList);
            StorageEngine.WriteFile(QUEST_FOLDER, QUEST_LIST_FILENAME, data);
        }

        private static void DeleteQuestFile(DownloadedQuest level)
        {
            if (StorageEngine.FileExists(QUEST_FOLDER, level.LevelFileName))
            {
                StorageEngine.DeleteFile(QUEST_FOLDER, level.LevelFileName);
            }
        }

        /// <summary>
        /// Joins prefix, separator, id and extension; for questId "42" the result is "DL_42.xqs".
        /// </summary>
        public static string BuildQuestFileName(string questId)
        {
            string fileName = QUEST_FILE_NAME_PREFIX;
            fileName += FILE_NAME_SEPARATOR;
            fileName += questId;
            fileName += QUEST_FILE_NAME_EXTENSION;

            return fileName;
        }
    }
}
