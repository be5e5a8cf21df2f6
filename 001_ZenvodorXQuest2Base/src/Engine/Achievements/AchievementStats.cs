/*
 * Running counters that AchievementHelper.GetAchievemntValues reads through
 * AchievementContext.Stats, turning each one into progress against a fixed threshold. Counters
 * start at zero.
 */
using System.Collections.Generic;
using static Zenvodor.XQuest2Base.Common.XQConsts;

namespace Zenvodor.XQuest2Base.Engine.Achievements
{
	public class AchievementStats
	{
		//combat
		public long goblinKilled = 0;
		public long undeadKilled = 0;
		public long giantsKilled = 0;
		public long evokedCreaturesKilled = 0;
		public long creaturesKilled = 0;
		
		//dungeon
		public long trapsDiscovered = 0;
		public long trapsDisarmed = 0;
		public long trapsArmed = 0;
		public long spellsCasted = 0;
		public long totalGoldFromSearch = 0;
		
		//shop 
		public long totalGoldSpent = 0;
		public long totalGoldFromSales = 0;
		/// <summary>
		/// The two purchase lists have no initializer and may be null; the helper counts a null
		/// list as zero entries.
		/// </summary>
		public List<EquipCardTypes> purchasedEquipments;
		public List<SpellCardTypes> purchasedSpells;
		
		//inventory
		public long itemsSearched = 0;
		public long itemsEmptyFound = 0;
		public long itemsPassed = 0;
		
		//game
		public long diceRolled = 0;
		public long questSideCompleted = 0;
		public long questSideHardcoreCompleted = 0;
		public long maxArcaneItemsFound = 0;
	}
}
