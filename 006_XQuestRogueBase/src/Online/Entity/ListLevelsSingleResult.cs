/*
 * One quest entry from an online level listing: identity, status, author, difficulty, version,
 * downloads and ratings.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
    public class ListLevelsSingleResult
    {
        public string QuestId { get; set; }

        public string QuestStatus { get; set; }

        public string QuestTitle { get; set; }

        public string QuestSupportedCultures { get; set; }

        public string QuestAuthor { get; set; }

        public string QuestDifficulty { get; set; }

        public int QuestSuggestedTeamSize { get; set; }

        public int QuestLevelsCount { get; set; }

        public bool IsPaidAppOnly { get; set; }

        public bool IsZenvodorQuest { get; set; }

        public int QuestVersion { get; set; }

        public string QuestVersionDate { get; set; }

        public int DownloadsCount { get; set; }

        public int RatingsCount { get; set; }

        public double RatingsAvgValue { get; set; }

        public int RatingIndicator { get; set; }

        /// <summary>
        /// Two entries are equal when their QuestId values match, whatever their other fields, so
        /// list lookups and hash sets treat a refreshed entry for the same quest as the same item;
        /// two null QuestIds count as equal and share hash 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is ListLevelsSingleResult)
            {
                return this.QuestId == ((ListLevelsSingleResult)obj).QuestId;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.QuestId == null ? 0 : this.QuestId.GetHashCode();
        }
    }
}
