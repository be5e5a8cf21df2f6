/*
 * Builds the data for the achievements screen from the shared AchievementContext.
 * GetAchievementsList makes one AchievementListItem per hard-coded code. Each item is marked
 * achieved when AchievementContext reports it unlocked; otherwise it gets a progress count, and
 * achieved items are then moved to the front. GetAchievemntValues is the one mapping from a code
 * to its current counter in AchievementContext.Stats and its required threshold, and the progress
 * suffix, the description formatting and the percentage all reuse it. GetAchievementTrophies turns
 * the achieved count into trophy images, while the points and icon lookups are plain code-to-value
 * tables with defaults for unknown codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;
using static Zenvodor.XQuest2Base.Common.XQConsts;

namespace Zenvodor.XQuest2Base.Engine.Achievements
{
	public class AchievementHelper
	{
		/// <summary>
		/// Returns all 34 achievements with achieved ones first; among achieved items and among the
		/// rest, the order written below is kept, except for the first item as noted at the loop.
		/// </summary>
		public static List<AchievementListItem> GetAchievementsList()
		{
			List<AchievementListItem> list = new List<AchievementListItem> ();

			list.Add (GetAchievementListItem("rcherolvl2"));
			list.Add (GetAchievementListItem("rcherolvl5"));
			list.Add (GetAchievementListItem("rcherolvl10"));

			list.Add (GetAchievementListItem("killedgoblow"));
			list.Add (GetAchievementListItem("killedgobhigh"));
			list.Add (GetAchievementListItem("killedundlow"));
			list.Add (GetAchievementListItem("killedundhigh"));
			list.Add (GetAchievementListItem("killedevoked"));
			list.Add (GetAchievementListItem("killedcreatlow"));
			list.Add (GetAchievementListItem("killedcreathigh"));
			
			list.Add (GetAchievementListItem("klboss1"));
			list.Add (GetAchievementListItem("klboss2"));
			list.Add (GetAchievementListItem("klboss3"));
			list.Add (GetAchievementListItem("klboss4"));
			
			list.Add (GetAchievementListItem("diceroll"));
			list.Add (GetAchievementListItem("goldspent"));
			list.Add (GetAchievementListItem("goldfromsales"));

			list.Add (GetAchievementListItem("dungeoncompleted"));

			list.Add (GetAchievementListItem("trapsdiscovered"));
			list.Add (GetAchievementListItem("trapsarmed"));
			list.Add (GetAchievementListItem("trapsdisarmed"));
			list.Add (GetAchievementListItem("spellscasted"));
			list.Add (GetAchievementListItem("goldfound"));
			list.Add (GetAchievementListItem("itemsearched"));
			list.Add (GetAchievementListItem("itemsempty"));

			list.Add (GetAchievementListItem("purchequiptypes"));
			list.Add (GetAchievementListItem("purchspellstypes"));
			list.Add (GetAchievementListItem("purchiapitem"));

			list.Add (GetAchievementListItem("questprim"));
			list.Add (GetAchievementListItem("questside"));
			list.Add (GetAchievementListItem("questprimhc"));
			list.Add (GetAchievementListItem("questsidehc"));

			list.Add (GetAchievementListItem("arcane1"));
			list.Add (GetAchievementListItem("arcane15"));
			
			//put achieved up
			int lastAchieveIndex = 0;
			// Each achieved item from index 1 on is removed and reinserted at the end of the
			// achieved block at the front. Both the removal and the insertion happen at or before
			// i, so the next item stays at i+1 and none is skipped. Example: [U0, A1, A2] becomes
			// [A1, U0, A2] and then [A1, A2, U0]. The loop starts at 1, so an achieved item at
			// index 0 is never moved itself, and later achieved items are inserted ahead of it.
			for (int i = 1; i < list.Count; i++) {
				if(list[i].IsAchieved)
				{
					AchievementListItem cur = list[i];
					list.RemoveAt(i);
					list.Insert(lastAchieveIndex, cur);
					
					lastAchieveIndex++;
					
					// The achieved block already covers the whole list, so nothing is left to
					// move.
					if(lastAchieveIndex >= list.Count)
					{
						break;
					}
				}
			}
			
			return list;
		}
		
		/// <summary>
		/// Copies code, title and description from an Achievement built for the code. For a locked
		/// achievement that has a threshold, it appends the progress count to the description.
		/// </summary>
		private static AchievementListItem GetAchievementListItem(string code)
		{
			AchievementListItem item = new AchievementListItem ();
			Achievement achievement = new Achievement (code);
			
			item.Code = achievement.Code;
			item.Title = achievement.Title;
			item.Description = achievement.Description;
			
			if (AchievementContext.IsAchievementUnlocked (code)) 
			{
				item.IsAchieved = true;
			} 
			else 
			{
				try 
				{
					long[] values = GetAchievemntValues(code);
					// A threshold of 0 means the code has no counter in GetAchievemntValues, for
					// example the boss or hero-level codes, so no suffix is added.
					if(values[1] > 0)
					{
						// The shown count is capped at the threshold and both numbers get group
						// separators. Example: 1234 of 10000 gives " (1,234/10,000)", and 25 of 20
						// gives " (20/20)".
						item.Description = item.Description + " (" + (values[0] > values[1] ? values[1].ToString("#,##0") : values[0].ToString("#,##0")) + "/" + values[1].ToString("#,##0") + ")";
					}
				}
				catch
				{}
				
			}
			return item;
		}
		
		/// <summary>
		/// Adds one normal trophy for every 3 achieved items and one special trophy for every 6,
		/// counting only up to 30 achieved. That gives at most 10 normal and 5 special trophies,
		/// and the normal ones come first in the list.
		/// </summary>
		public static List<AchievementTrophyItem> GetAchievementTrophies(List<AchievementListItem> achievements)
		{
			List<AchievementTrophyItem> trophies = new List<AchievementTrophyItem> ();
			
			int achievedCount = achievements.Count(x => x.IsAchieved);
			
			// Example: 14 achieved gives i = 3, 6, 9, 12, so the images are "ach-trophy01" to
			// "ach-trophy04" with a two-digit number.
			for (int i = 3; i <= achievedCount && i <= 30; i+=3)
			{
				int num = i / 3;
				
				AchievementTrophyItem trophy = new AchievementTrophyItem();
				trophy.IsSpecial = false;
				trophy.ImageName = "ach-trophy" + num.ToString("00"); 
				trophies.Add(trophy);
			}
			
			// Example: 14 achieved gives i = 6, 12, so the images are "ach-trophyS1" and
			// "ach-trophyS2", with no zero padding.
			for (int i = 6; i <= achievedCount && i <= 30; i+=6)
			{
				int num = i / 6;
				
				AchievementTrophyItem trophy = new AchievementTrophyItem();
				trophy.IsSpecial = true;
				trophy.ImageName = "ach-trophyS" + num; 
				trophies.Add(trophy);
			}
			
			return trophies;
		}
		
		/// <summary>
		/// Looks up the resource key "ach_" + code + "_title" in the current XAchievRes culture.
		/// </summary>
		public static string GetAchievementTitle(string code) 
		{
			string title = "";
			try 
			{
				title = XAchievRes.ResourceManager.GetString("ach_" + code + "_title", XAchievRes.Culture);
			}
			catch
			{}
			
			// When the lookup throws or gives null or an empty string, the title becomes the code
			// wrapped in asterisks, so a missing resource stays visible on screen.
			if(title == null || title.Length == 0)
			{
				title = "*" + code + "*";
			}
			
			return title;
		}
		
		/// <summary>
		/// Looks up "ach_" + code + "_description". It returns null when the resource manager
		/// returns null, and an empty string when the lookup throws.
		/// </summary>
		public static string GetAchievementDescription(string code)
		{
			string description = "";
			try 
			{
				description = XAchievRes.ResourceManager.GetString("ach_" + code + "_description", XAchievRes.Culture);
			}
			catch
			{}
			
			if(description != null && description.Length > 0)
			{
				try 
				{
					long[] values = GetAchievemntValues(code);
					if(values[1] > 0)
					{
						// Fills placeholder {0} with the formatted threshold, for example "Kill
						// {0} goblins" with 20. If String.Format throws, the catch below keeps the
						// unformatted text.
						description = String.Format(description, values[1].ToString("#,##0"));
					}
				}
				catch
				{}
			}
			
			return description;
		}
		
		/// <summary>
		/// Returns {current count, required count}. Codes not listed here, such as the boss,
		/// hero-level and primary-quest codes, return {0, 0}, and callers treat a zero threshold as
		/// "no progress to show".
		/// </summary>
		public static long[] GetAchievemntValues(string code)
		{
			long count = 0;
			int requiredCount = 0;
			
			if("killedgoblow".Equals(code))
			{
				count = AchievementContext.Stats.goblinKilled; requiredCount = 20;
			}
			else if("killedgobhigh".Equals(code))
			{
				count = AchievementContext.Stats.goblinKilled; requiredCount = 100;
			}
			else if("killedundlow".Equals(code))
			{
				count = AchievementContext.Stats.undeadKilled; requiredCount = 30;
			}
			else if("killedundhigh".Equals(code))
			{
				count = AchievementContext.Stats.undeadKilled; requiredCount = 100;
			}
			else if("killedevoked".Equals(code))
			{
				count = AchievementContext.Stats.evokedCreaturesKilled; requiredCount = 50;
			}
			else if("killedcreatlow".Equals(code))
			{
				count = AchievementContext.Stats.creaturesKilled; requiredCount = 500;
			}
			else if("killedcreathigh".Equals(code))
			{ 
				count = AchievementContext.Stats.creaturesKilled; requiredCount = 1000;
			}
			else if("diceroll".Equals(code))
			{
				count = AchievementContext.Stats.diceRolled; requiredCount = 200;
			}
			else if("goldspent".Equals(code))
			{
				count = AchievementContext.Stats.totalGoldSpent; requiredCount = 100000;
			}
			else if("goldfromsales".Equals(code))
			{
				count = AchievementContext.Stats.totalGoldFromSales; requiredCount = 50000;
			}
			else if("trapsdiscovered".Equals(code))
			{
				count = AchievementContext.Stats.trapsDiscovered; requiredCount = 200;
			}
			else if("trapsarmed".Equals(code))
			{
				count = AchievementContext.Stats.trapsArmed; requiredCount = 50;
			}
			else if("trapsdisarmed".Equals(code))
			{  
				count = AchievementContext.Stats.trapsDisarmed; requiredCount = 100;
			}
			else if("spellscasted".Equals(code))
			{
				count = AchievementContext.Stats.spellsCasted; requiredCount = 200;
			}
			else if("goldfound".Equals(code))
			{ 
				count = AchievementContext.Stats.totalGoldFromSearch; requiredCount = 10000;
			}
			else if("itemsearched".Equals(code))
			{
				count = AchievementContext.Stats.itemsSearched; requiredCount = 150;
			}
			else if("itemsempty".Equals(code))
			{
				count = AchievementContext.Stats.itemsEmptyFound; requiredCount = 100;
			}
			else if("purchequiptypes".Equals(code))
			{
				// A null purchase list counts as zero entries rather than throwing.
				count = AchievementContext.Stats.purchasedEquipments != null ? AchievementContext.Stats.purchasedEquipments.Count : 0; requiredCount = 25;
			}
			else if("purchspellstypes".Equals(code))
			{
				count = AchievementContext.Stats.purchasedSpells != null ? AchievementContext.Stats.purchasedSpells.Count : 0; requiredCount = 10;
			} 
			else if("questside".Equals(code))
			{
				count = AchievementContext.Stats.questSideCompleted; requiredCount = 10;
			}
			else if("questsidehc".Equals(code))
			{
				count = AchievementContext.Stats.questSideHardcoreCompleted; requiredCount = 10;
			}
			else if("arcane15".Equals(code))
			{
				count = AchievementContext.Stats.maxArcaneItemsFound; requiredCount = 15;
			}
			
			return new long[2] {count, requiredCount};
		}
		
		/// <summary>
		/// Gives the progress as a percentage capped at 100, and 0 when either the count or the
		/// threshold is zero. Example: 50 of 200 gives 25, and 300 of 200 gives 100.
		/// </summary>
		public static float GetAchievementPercentComplete(string code)
		{
			long[] values = GetAchievemntValues(code);
			
			if(values[0] > 0 && values[1] > 0)
			{
				// The count is multiplied by 100 in long arithmetic before the float division.
				float perc = ((float)(values[0] * 100) / (float)(values[1]));
				
				if(perc > 100)
				{
					perc = 100;
				}
				
				return perc; 
			}
			
			return 0;
		}
		
		/// <summary>
		/// Point values per code; any code not listed is worth 5.
		/// </summary>
		public static int GetPointsForAchievement(string code)
		{
			if(code == "killedgoblow")	return 10;
			if(code == "killedgobhigh")	return 20;
			if(code == "killedundlow")	return 10;
			if(code == "killedundhigh")	return 20;
			if(code == "killedevoked")	return 20;
			if(code == "killedcreatlow")	return 10;
			if(code == "killedcreathigh")	return 20;
			if(code == "diceroll")	return 20;
			if(code == "goldspent")	return 20;
			if(code == "goldfromsales")	return 20;
			if(code == "trapsdiscovered")	return 20;
			if(code == "trapsarmed")	return 20;
			if(code == "trapsdisarmed")	return 20;
			if(code == "spellscasted")	return 20;
			if(code == "goldfound")	return 20;
			if(code == "itemsearched")	return 20;
			if(code == "itemsempty")	return 20;
			if(code == "dungeoncompleted")	return 10;
			if(code == "purchequiptypes")	return 20;
			if(code == "purchspellstypes")	return 20;
			if(code == "purchiapitem")	return 50;
			
			if(code == "rcherolvl2")	return 20;
			if(code == "rcherolvl5")	return 50;
			if(code == "rcherolvl10")	return 100;
			
			if(code == "klboss1")	return 20;
			if(code == "klboss2")	return 50;
			if(code == "klboss3")	return 75;
			if(code == "klboss4")	return 100;
			
			if(code == "questprim")	return 15;
			if(code == "questside")	return 15;
			if(code == "questprimhc")	return 15;
			if(code == "questsidehc")	return 15;
			
			if(code == "arcane1")	return 15;
			if(code == "arcane15")	return 100;
			
			return 5;
		}
		
		/// <summary>
		/// Icon image name per code; unknown codes return null, so callers must handle a missing
		/// icon.
		/// </summary>
		public static string GetAchievementIcon(string code)
		{
			if(code == "killedgoblow")	return "char-enemy-goblin_warrior-icon";
			if(code == "killedgobhigh")	return "char-enemy-goblin_archer-icon";
			if(code == "killedundlow")	return "char-enemy-skeleton_warrior-icon";
			if(code == "killedundhigh")	return "char-enemy-zombie-icon";
			if(code == "killedevoked")	return "char-evoker-icon";
			if(code == "killedcreatlow")	return "char-enemy-orc_warrior-icon";
			if(code == "killedcreathigh")	return "char-enemy-abomination-icon";
			if(code == "diceroll")	return "char-enemy-burgbear-icon";
			if(code == "goldspent")	return "char-enemy-chaos_warrior-icon";
			if(code == "goldfromsales")	return "char-cleric-icon";
			if(code == "trapsdiscovered")	return "char-ranger-icon";
			if(code == "trapsarmed")	return "char-enemy-evo_golem-icon";
			if(code == "trapsdisarmed")	return "char-dwarf-icon";
			if(code == "spellscasted")	return "char-wizard-icon";
			if(code == "goldfound")	return "char-enemy-evo_minotaur-icon";
			if(code == "itemsearched")	return "char-enemy-vampire-icon";
			if(code == "itemsempty")	return "char-enemy-orc_wizard-icon";
			if(code == "dungeoncompleted")	return "char-enemy-ogre-icon";
			if(code == "purchequiptypes")	return "char-extra-2";
			if(code == "purchspellstypes")	return "char-extra-3";
			if(code == "purchiapitem")	return "char-extra-1";
			
			if(code == "rcherolvl2")	return "char-elf-icon";
			if(code == "rcherolvl5")	return "char-assassin-icon";
			if(code == "rcherolvl10")	return "char-warrior-icon";
			
			if(code == "klboss1")	return "char-enemy-boss_skeleton-icon";
			if(code == "klboss2")	return "char-enemy-boss_skorpio-icon";
			if(code == "klboss3")	return "char-enemy-boss_dragon-icon";
			if(code == "klboss4")	return "char-enemy-boss_dark_knight-icon";
			
			if(code == "questprim")	return "char-enemy-gnoll-icon";
			if(code == "questside")	return "char-enemy-necromancer-icon";
			if(code == "questprimhc")	return "char-enemy-devourer-icon";
			if(code == "questsidehc")	return "char-enemy-cyclop-icon";
			
			if(code == "arcane1")	return "full512_2";
			if(code == "arcane15")	return "full512_1";
			
			return null;
		}
	}
}
