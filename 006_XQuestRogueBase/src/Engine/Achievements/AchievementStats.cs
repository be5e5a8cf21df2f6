/*
 * Holds the running counters and distinct-purchase lists that AchievementContext updates and
 * persists as encrypted JSON, and that AchievementHelper reads to show progress.
 */
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Engine.Achievements
{
	public class AchievementStats
	{
		public long goblinKilled;
		public long undeadKilled;
		public long creaturesKilled;
		public long trapsDiscovered;
		public long trapsDisarmed;
		public long trapsArmed;
		public long spellsCasted;
		public long totalGoldFromSearch;
		public long totalGoldSpent;
		public long totalGoldFromSales;
		/// <summary>
		/// Null until the first purchase creates it; its Count is the distinct-type progress.
		/// </summary>
		public List<XQConsts.EquipCardTypes> purchasedEquipments;
		public List<XQConsts.SpellCardTypes> purchasedSpells;
		public long itemsSearched;
		public long itemsEmptyFound;
		public long itemsPassed;
		public long questSideCompleted;
		public long questSideHardcoreCompleted;

	}
}
