namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    /// <summary>
    /// A portal crystal (1-4): found in the primary dungeon of its portal, completed when that dungeon is completed with it.
    /// </summary>
    public class GemStatus
    {
        /// <summary>
        /// False until the primary dungeon of this crystal's portal is completed with it.
        /// </summary>
        public int GemId;
        public bool IsCompleted;
    }
}
