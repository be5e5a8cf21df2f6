/*
 * Counts a slot's play statistics; Increase adds every counter of another SlotStats into this one
 * to accumulate totals.
 */
namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    public class SlotStats
    {
        public int EnemiesKilled;
        public int DamageDone;
        public int DamageTaken;
        public int GoldFound;
        public int ItemsFound;
        public int ItemsUsed;
        public int SpellsUsed;
        public int TotalTurns;
        public int TotalBonusGold;

        public SlotStats()
        {
        }

        /// <summary>
        /// Sums field by field, e.g. EnemiesKilled 5 plus 3 gives 8; incStats must not be null and
        /// is left unchanged.
        /// </summary>
        public void Increase(SlotStats incStats)
        {
            this.EnemiesKilled += incStats.EnemiesKilled;
            this.DamageDone += incStats.DamageDone;
            this.DamageTaken += incStats.DamageTaken;
            this.GoldFound += incStats.GoldFound;
            this.ItemsFound += incStats.ItemsFound;
            this.ItemsUsed += incStats.ItemsUsed;
            this.SpellsUsed += incStats.SpellsUsed;
            this.TotalTurns += incStats.TotalTurns;
            this.TotalBonusGold += incStats.TotalBonusGold;
        }
    }
}
