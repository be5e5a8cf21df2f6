namespace Zenvodor.XQuest2Base.Domain.Status
{
    /// <summary>
    /// Contains statistics for the quest.
    /// </summary>
    public class QuestStats
    {
        /// <summary>
        /// Per-quest counters. They are public fields and are zero on a new instance.
        /// </summary>
        public int EnemiesKilled;
        public int DamageDone;
        public int DamageTaken;
        public int GoldFound;
        public int ItemsFound;
        public int ItemsUsed;
        public int SpellsUsed;
        public int TotalTurns;

        /// <summary>
        /// Level Difficulty for some Dungeon Event.
        /// </summary>
        public int LevelDifficulty;
    }
}
