/*
 * Builds what an achievements screen shows from the codes tracked by AchievementContext. This
 * covers list items with localized titles, descriptions and progress, trophy images earned per
 * number of achievements, points, icons and completion percentages. Progress comes from
 * GetAchievemntValues, which maps a code to its counter in AchievementContext.Stats and a fixed
 * target. These targets repeat the thresholds the context checks, so a change to one must be made
 * in both. Text comes from the XAchievRes resource manager under keys built from the code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Engine.Achievements
{
	public class AchievementHelper
	{
		/// <summary>
		/// Returns 30 entries in a fixed order, then moves the achieved ones to the front while
		/// keeping their relative order.
		/// </summary>
		public static List<AchievementListItem> GetAchievementsList()
		{
			var achievements = new List<AchievementListItem>();

			achievements.Add(GetAchievementListItem("aqarcherolvl5"));
			achievements.Add(GetAchievementListItem("aqarcherolvl10"));
			achievements.Add(GetAchievementListItem("aqarcherolvl20"));

			//creatures
			achievements.Add(GetAchievementListItem("aqakilledgoblow"));
			achievements.Add(GetAchievementListItem("aqakilledgobhigh"));
			achievements.Add(GetAchievementListItem("aqakilledundlow"));
			achievements.Add(GetAchievementListItem("aqakilledundhigh"));
			achievements.Add(GetAchievementListItem("aqakilledcreatlow"));
			achievements.Add(GetAchievementListItem("aqakilledcreathigh"));
			achievements.Add(GetAchievementListItem("aqaklboss1"));
			achievements.Add(GetAchievementListItem("aqaklboss2"));
			achievements.Add(GetAchievementListItem("aqaklboss3"));
			achievements.Add(GetAchievementListItem("aqaklboss4"));
			achievements.Add(GetAchievementListItem("aqaklboss5"));

			//trade
			achievements.Add(GetAchievementListItem("aqagoldspent"));
			achievements.Add(GetAchievementListItem("aqagoldfromsales"));

			//quests
			achievements.Add(GetAchievementListItem("aqadungeoncompleted"));

			//traps
			achievements.Add(GetAchievementListItem("aqatrapsdiscovered"));
			achievements.Add(GetAchievementListItem("aqatrapsarmed"));
			achievements.Add(GetAchievementListItem("aqatrapsdisarmed"));

			//cards
			achievements.Add(GetAchievementListItem("aqaspellscasted"));
			
			achievements.Add(GetAchievementListItem("aqagoldfound"));
			achievements.Add(GetAchievementListItem("aqaitemsearched"));
			achievements.Add(GetAchievementListItem("aqaitemsempty"));
			achievements.Add(GetAchievementListItem("aqapurchequiptypes"));
			achievements.Add(GetAchievementListItem("aqapurchspellstypes"));
			achievements.Add(GetAchievementListItem("aqapurchiapitem"));
			achievements.Add(GetAchievementListItem("aqaportalone"));
			achievements.Add(GetAchievementListItem("aqaportalall"));
			
			achievements.Add(GetAchievementListItem("aqadungeonside"));

			// ind is the next slot for an achieved item and never passes i. Removing at i and
			// inserting at ind shifts the items between them right by one, so the item that lands
			// at i was already examined. Example: [A, b, C] with A and C achieved: A stays at 0
			// and ind becomes 1, b is skipped, and C is removed from 2 and inserted at 1, giving
			// [A, C, b].
			int ind = 0;
			for (int i = 0; i < achievements.Count; i++)
			{
				if (achievements[i].IsAchieved)
				{
					var aitem = achievements[i];
					achievements.RemoveAt(i);

					achievements.Insert(ind, aitem);
					ind++;

					// Stops once every entry is known to be achieved.
					if (ind >= achievements.Count)
					{
						break;
					}
				}
			}

			return achievements;

		}

		/// <summary>
		/// Unlocked items are only flagged. Locked ones get a progress suffix when the code has a
		/// positive target, and progress above the target is shown as the target. Example:
		/// goblinKilled 7 gives " (7/10)", while one-shot codes such as bosses have target 0 and
		/// get no suffix.
		/// </summary>
		private static AchievementListItem GetAchievementListItem(string code)
		{
			var result = new AchievementListItem();

			var ach = new Achievement(code);
			result.Code = ach.Code;
			result.Title = ach.Title;
			result.Description = ach.Description;

			if (AchievementContext.IsAchievementUnlocked(code))
			{
				result.IsAchieved = true;
			}
			else
			{
				try
				{
					var vals = GetAchievemntValues(code);
					if (vals[1] > 0)
					{
						result.Description += " (" 
							+ (vals[0] > vals[1] ? vals[1].ToString("#,##0") : vals[0].ToString("#,##0"))
							+ "/" + vals[1].ToString("#,##0") + ")";
					}
				}
				catch
				{ 
                }
			}

			return result;
		}

		/// <summary>
		/// Gives one regular trophy per 3 achieved, up to 10, and one special trophy per 6, up to
		/// 5. Example: 14 achieved gives ach-trophy01 to ach-trophy04 plus ach-trophyS1 and
		/// ach-trophyS2. Regular names are zero-padded to two digits and special names are not.
		/// </summary>
		public static List<AchievementTrophyItem> GetAchievementTrophies(List<AchievementListItem> achievements)
		{
			var result = new List<AchievementTrophyItem>();

			var gotCount = achievements.Count(x => x.IsAchieved);

			//regular

			for (int i = 3; i <= gotCount && i<=30; i += 3)
			{
				var n = i / 3;
				var item = new AchievementTrophyItem();

				item.IsSpecial = false;
				item.ImageName = "ach-trophy" + n.ToString("00");
				
				result.Add(item);

			}

			//special

			for (int i = 6; i <= gotCount && i <= 30; i += 6)
			{
				var n = i / 6;
				var item = new AchievementTrophyItem();

				item.IsSpecial = true;
				item.ImageName = "ach-trophyS" + n;

				result.Add(item);

			}

			return result;
		}

		#region "Achievement getters"

		/// <summary>
		/// Falls back to the code wrapped in asterisks when the resource is missing or empty, or
		/// when the lookup throws.
		/// </summary>
		public static string GetAchievementTitle(string code)
		{
			var result = "";
			
			try
			{
				result = XAchievRes.ResourceManager.GetString("ach_" + code + "_title", XAchievRes.Culture);
			}
			catch
			{ }

			if (result == null || result.Length == 0)
			{
				result = "*" + code + "*";
			}

			return result;
		}

		/// <summary>
		/// Has no fallback, so it may return null or empty when the resource is missing. For a code
		/// with a positive target, the text is used as a format string with the thousands-separated
		/// target as argument {0}.
		/// </summary>
		public static string GetAchievementDescription(string code)
		{
			var result = "";

			try
			{
				result = XAchievRes.ResourceManager.GetString("ach_" + code + "_description", XAchievRes.Culture);
			}
			catch
			{ }

			if (result != null && result.Length > 0)
			{
				try {

				var vals = GetAchievemntValues(code);
				if (vals[1]>0)
				{
					result = string.Format(result, vals[1].ToString("#,##0"));
					
				}
							
				}
				catch
				{ 
                }

			}

			return result;
		}

		/// <summary>
		/// Returns [progress, target]. Unlisted codes, including boss, level, portal,
		/// quest-completed and in-app purchase codes, give [0, 0], which callers treat as having no
		/// progress to show. The distinct-purchase counts read 0 while their lists are null.
		/// </summary>
		public static long[] GetAchievemntValues(string code)
		{
			long progress = 0;
			int target = 0;

			#region "Multi step achievements"

			if ("aqakilledgoblow".Equals(code))
			{
				progress = AchievementContext.Stats.goblinKilled;
				target = 10;
			}
			else if ("aqakilledgobhigh".Equals(code))
			{
				progress = AchievementContext.Stats.goblinKilled;
				target = 50;
			}
			else if ("aqakilledundlow".Equals(code))
			{
				progress = AchievementContext.Stats.undeadKilled;
				target = 30;
			}
			else if ("aqakilledundhigh".Equals(code))
			{
				progress = AchievementContext.Stats.undeadKilled;
				target = 100;
			}
			else if ("aqakilledcreatlow".Equals(code))
			{
				progress = AchievementContext.Stats.creaturesKilled;
				target = 100;
			}
			else if ("aqakilledcreathigh".Equals(code))
			{
				progress = AchievementContext.Stats.creaturesKilled;
				target = 250;
			}
			else if ("aqagoldspent".Equals(code))
			{
				progress = AchievementContext.Stats.totalGoldSpent;
				target = 100000;
			}
			else if ("aqagoldfromsales".Equals(code))
			{
				progress = AchievementContext.Stats.totalGoldFromSales;
				target = 50000;
			}
			else if ("aqatrapsdiscovered".Equals(code))
			{
				progress = AchievementContext.Stats.trapsDiscovered;
				target = 20;
			}
			else if ("aqatrapsarmed".Equals(code))
			{
				progress = AchievementContext.Stats.trapsArmed;
				target = 20;
			}
			else if ("aqatrapsdisarmed".Equals(code))
			{
				progress = AchievementContext.Stats.trapsDisarmed;
				target = 20;
			}
			else if ("aqaspellscasted".Equals(code))
			{
				progress = AchievementContext.Stats.spellsCasted;
				target = 100;
			}
			else if ("aqagoldfound".Equals(code))
			{
				progress = AchievementContext.Stats.totalGoldFromSearch;
				target = 10000;
			}
			else if ("aqaitemsearched".Equals(code))
			{
				progress = AchievementContext.Stats.itemsSearched;
				target = 50;
			}
			else if ("aqaitemsempty".Equals(code))
			{
				progress = AchievementContext.Stats.itemsEmptyFound;
				target = 50;
			}
			else if ("aqapurchequiptypes".Equals(code))
			{
				progress = AchievementContext.Stats.purchasedEquipments != null ? AchievementContext.Stats.purchasedEquipments.Count : 0;
				target = 20;
			}
			else if ("aqapurchspellstypes".Equals(code))
			{
				progress = AchievementContext.Stats.purchasedSpells != null ? AchievementContext.Stats.purchasedSpells.Count : 0;
				target = 10;
			}
			else if ("aqadungeonside".Equals(code))
			{
				progress = AchievementContext.Stats.questSideCompleted;
				target = 10;
			}

			#endregion

			return new long[] { progress, target };
		}

		/// <summary>
		/// Returns 0 when progress or target is not positive, otherwise progress as a percentage
		/// capped at 100. Example: 7 of 10 gives 70, and 60 of 50 gives 100.
		/// </summary>
		public static float GetAchievementPercentComplete(string code)
		{
			var vals = GetAchievemntValues(code);
			if (vals[0]>0 && vals[1] > 0)
			{
				float pr = ((float)vals[0]) * 100f / vals[1];
				if (pr > 100)
				{
					pr = 100;
				}
				return pr;
			}

			return 0;
		}

		/// <summary>
		/// Any code not matched below falls through to 5 points.
		/// </summary>
		public static int GetPointsForAchievement(string code)
		{

			if (code == "aqakilledgoblow")
			{
				return 10;
			}
			else if (code == "aqakilledgobhigh")
			{
				return 20;
			}
			else if (code == "aqakilledundlow")
			{
				return 10;
			}
			else if (code == "aqakilledundhigh")
			{
				return 20;
			}
			else if (code == "aqakilledcreatlow")
			{
				return 10;
			}
			else if (code == "aqakilledcreathigh")
			{
				return 20;
			}
			else if (code == "aqagoldspent")
			{
				return 20;
			}
			else if (code == "aqagoldfromsales")
			{
				return 20;
			}
			else if (code == "aqatrapsdiscovered")
			{
				return 20;
			}
			else if (code == "aqatrapsarmed")
			{
				return 20;
			}
			else if (code == "aqatrapsdisarmed")
			{
				return 20;
			}
			else if (code == "aqaspellscasted")
			{
				return 20;
			}
			else if (code == "aqagoldfound")
			{
				return 20;
			}
			else if (code == "aqaitemsearched")
			{
				return 20;
			}
			else if (code == "aqaitemsempty")
			{
				return 20;
			}
			else if (code == "aqapurchequiptypes")
			{
				return 20;
			}
			else if (code == "aqapurchspellstypes")
			{
				return 20;
			}
			else if (code == "aqapurchiapitem")
			{
				return 50;
			}
			else if (code == "aqarcherolvl5")
			{
				return 50;
			}
			else if (code == "aqarcherolvl10")
			{
				return 75;
			}
			else if (code == "aqarcherolvl20")
			{
				return 100;
			}

			else if (code == "aqaklboss1")
			{
				return 20;
			}
			else if (code == "aqaklboss2")
			{
				return 40;
			}
			else if (code == "aqaklboss3")
			{
				return 55;
			}
			else if (code == "aqaklboss4")
			{
				return 75;
			}
			else if (code == "aqaklboss5")
			{
				return 125;
			}

			else if (code == "aqadungeoncompleted")
			{
				return 15;
			}
			else if (code == "aqaportalone")
			{
				return 20;
			}
			else if (code == "aqaportalall")
			{
				return 50;
			}
			else if (code == "aqadungeonside")
			{
				return 15;
			}
			return 5;
		}

		/// <summary>
		/// Returns null for codes not listed.
		/// </summary>
		public static string GetAchievementIcon(string code)
		{
			if ("aqakilledgoblow".Equals(code))
			{
				return "char-enemy-goblin_warrior-icon";
			}
			else if ("aqakilledgobhigh".Equals(code))
			{
				return "char-enemy-goblin_archer-icon";
			}
			else if ("aqakilledundlow".Equals(code))
			{
				return "char-enemy-skeleton_warrior-icon";
			}
			else if ("aqakilledundhigh".Equals(code))
			{
				return "char-enemy-zombie-icon";
			}
			else if ("aqakilledcreatlow".Equals(code))
			{
				return "char-enemy-orc_warrior-icon";
			}
			else if ("aqakilledcreathigh".Equals(code))
			{
				return "char-enemy-arpy-icon";
			}
			else if ("aqagoldspent".Equals(code))
			{
				return "char-enemy-chaos_warrior-icon";
			}
			else if ("aqagoldfromsales".Equals(code))
			{
				return "char-cleric-icon";
			}
			else if ("aqatrapsdiscovered".Equals(code))
			{
				return "char-ranger-icon";
			}
			else if ("aqatrapsarmed".Equals(code))
			{
				return "char-enemy-evo_golem-icon";
			}
			else if ("aqatrapsdisarmed".Equals(code))
			{
				return "char-fighter-icon";
			}
			else if ("aqaspellscasted".Equals(code))
			{
				return "char-wizard-icon";
			}
			else if ("aqagoldfound".Equals(code))
			{
				return "char-enemy-evo_minotaur-icon";
			}
			else if ("aqaitemsearched".Equals(code))
			{
				return "char-enemy-vampire-icon";
			}
			else if ("aqaitemsempty".Equals(code))
			{
				return "char-enemy-orc_wizard-icon";
			}
			else if ("aqapurchequiptypes".Equals(code))
			{
				return "char-monk-icon";
			}
			else if ("aqapurchspellstypes".Equals(code))
			{
				return "char-witch-icon";
			}
			else if ("aqapurchiapitem".Equals(code))
			{
				return "char-evoker-icon";
			}
			else if ("aqarcherolvl5".Equals(code))
			{
				return "char-assassin-icon";
			}
			else if ("aqarcherolvl10".Equals(code))
			{
				return "char-barbarian-icon";
			}
			else if ("aqarcherolvl20".Equals(code))
			{
				return "char-berserker-icon";
			}

			else if ("aqaklboss1".Equals(code))
			{
				return "char-enemy-boss_eyebeast-icon";
			}
			else if ("aqaklboss2".Equals(code))
			{
				return "char-enemy-boss_worm-icon";
			}
			else if ("aqaklboss3".Equals(code))
			{
				return "char-enemy-boss_skeleton-icon";
			}
			else if ("aqaklboss4".Equals(code))
			{
				return "char-enemy-boss_demon-icon";
			}
			else if ("aqaklboss5".Equals(code))
			{
				return "char-enemy-boss_dragon-icon";
			}

			else if ("aqadungeoncompleted".Equals(code))
			{
				return "char-enemy-mummy-icon";
			}
			else if ("aqaportalone".Equals(code))
			{
				return "char-enemy-gnoll-icon";
			}
			else if ("aqaportalall".Equals(code))
			{
				return "char-enemy-necromancer-icon";
			}
			else if ("aqadungeonside".Equals(code))
			{
				return "char-enemy-devourer-icon";
			}

			return null;
		}

		#endregion

	}

	/// <summary>
	/// Display row built by GetAchievementListItem; for locked items, Description may carry the
	/// progress suffix.
	/// </summary>
	public class AchievementListItem
	{
		public string Code { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public bool IsAchieved { get; set; }
	}

	/// <summary>
	/// IsSpecial marks entries from the every-6 series; ImageName is the trophy image name.
	/// </summary>
	public class AchievementTrophyItem
	{
		public bool IsSpecial;
		public string ImageName;
	}

}
