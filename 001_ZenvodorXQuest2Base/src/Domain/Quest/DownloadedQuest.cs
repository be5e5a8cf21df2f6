/*
 * Local record of a quest downloaded from the online listing. It inherits every listing field and
 * adds the storage file name and the player's own rating.
 */
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Online;

namespace Zenvodor.XQuest2Base.Domain.Quest
{
    public class DownloadedQuest : ListLevelsSingleResult
    {
        public string LevelFileName
        {
            get;
            set;
        }

        public int MyRating
        {
            get;
            set;
        }

        public DownloadedQuest()
        {
        }

        /// <summary>
        /// Copies the listing fields one by one. IsDownloaded, IsNewVersion and DownloadDate are
        /// not copied and keep their default values.
        /// </summary>
        public DownloadedQuest(ListLevelsSingleResult result)
        {
            QuestId = result.QuestId;
            QuestStatus = result.QuestStatus;
            QuestTitle = result.QuestTitle;
            QuestSupportedCultures = result.QuestSupportedCultures;
            QuestAuthor = result.QuestAuthor;
            QuestDifficulty = result.QuestDifficulty;
            QuestSuggestedTeamSize = result.QuestSuggestedTeamSize;
            QuestLevelsCount = result.QuestLevelsCount;
            IsPaidAppOnly = result.IsPaidAppOnly;
            IsZenvodorQuest = result.IsZenvodorQuest;
            QuestVersion = result.QuestVersion;
            QuestVersionDate = result.QuestVersionDate;
            DownloadsCount = result.DownloadsCount;
            RatingsCount = result.RatingsCount;
            RatingsAvgValue = result.RatingsAvgValue;
            RatingIndicator = result.RatingIndicator;

            // Built from the quest id alone, the only argument passed.
            LevelFileName = MPStorageHelper.BuildQuestFileName(result.QuestId);
        }
    }
}
