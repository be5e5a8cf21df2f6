/*
 * Keeps the player's unlocked achievements and running statistics in static state, and loads and
 * saves both as AES-encrypted JSON under a settings folder. It also turns gameplay events into
 * unlocks. Calling Load replaces both static objects, so anything recorded in memory before it is
 * discarded. Each event handler updates Stats, unlocks any achievement whose threshold is reached,
 * and sends increments to the gamer service. None of the handlers saves Stats itself, and every
 * handler swallows its own exceptions so tracking failures never reach gameplay code.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Newtonsoft.Json;
using Zenvodor.Common.Common;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Engine.Achievements
{
	public class AchievementContext
	{
		/// <summary>
		/// Folder and file names shared by Load and both Save methods; data saved under other names
		/// is not read back.
		/// </summary>
		private const string PREF_FOLDER = "settings";

		private const string PREF_ACHS_NAME = "xqacs";

		private const string PREF_STATS_NAME = "xqast"; 

		/// <summary>
		/// Replaced wholesale by Load; the static constructor gives non-null defaults so handlers
		/// can run before Load.
		/// </summary>
		public static List<Achievement> UnlockedAchievements;	
		public static AchievementStats Stats;
		/// <summary>
		/// Set only when UnlockAchievment adds a new entry, and never cleared in this class.
		/// </summary>
		public static Achievement LastUnlockedAchievement;

		static AchievementContext()
		{
			Stats = new AchievementStats();
			UnlockedAchievements = new List<Achievement>();
		}

		public static void Load()
		{
			// Reset first so that a missing or unreadable file leaves empty defaults instead of
			// earlier in-memory data.
			UnlockedAchievements = new List<Achievement>();
			Stats = new AchievementStats();

			// Each file has its own try block, so a corrupt achievements file still lets the stats
			// file load, and the reverse.
			try
			{
				if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_ACHS_NAME))
				{
					var encryptedData = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_ACHS_NAME);
					var jsonData = EncryptionHelper.DecryptFromBytes_Aes(encryptedData);

					UnlockedAchievements = ObjectHelper<List<Achievement>>.JSonDeserialize(jsonData);
				}
			}
			catch (Exception cex)
			{
				CCLog.Log("Error loading achievemnts: " + cex);
			}

			try
			{
				if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_STATS_NAME))
				{
					var encryptedData = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_STATS_NAME);
					var jsonData = EncryptionHelper.DecryptFromBytes_Aes(encryptedData);

					Stats = ObjectHelper<AchievementStats>.JSonDeserialize(jsonData);
				}
			}
			catch (Exception cex)
			{
				CCLog.Log("Error loading achievemnts stats: " + cex);
			}

			// Deserialization may return null, so both are restored to empty defaults before use.
			if (UnlockedAchievements == null)
			{
				UnlockedAchievements = new List<Achievement>();
			}

			if (Stats == null)
			{
				Stats = new AchievementStats();
			}

			//init achievements
			foreach (var ach in UnlockedAchievements)
			{
				ach.Init(); 
			}

		}

		/// <summary>
		/// Writes the whole list each time; any exception during serialization, encryption or
		/// writing is swallowed without a log.
		/// </summary>
		public static void SaveAchievements()
		{
			try
			{
				var jsonData = ObjectHelper<List<Achievement>>.JSonSerialize(UnlockedAchievements);
				var encryptedData = EncryptionHelper.EncryptToBytes_Aes(jsonData);

				Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_ACHS_NAME, encryptedData);
			}
			catch
			{

			}
		}

		/// <summary>
		/// None of the event handlers in this class calls this, so changes to Stats stay in memory
		/// until it is called elsewhere.
		/// </summary>
		public static void SaveStats()
		{
			try
			{
				var jsonData = ObjectHelper<AchievementStats>.JSonSerialize(Stats);
				var encryptedData = EncryptionHelper.EncryptToBytes_Aes(jsonData);

				Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_STATS_NAME, encryptedData);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Adds the code only if no equal Achievement is already listed, which depends on how
		/// Achievement compares instances, and saves only on a new unlock. The code is reported to
		/// the gamer service on every call, even when it was already unlocked.
		/// </summary>
		private static void UnlockAchievment(string code)
		{
			try
			{
				if (!UnlockedAchievements.Contains(new Achievement(code)))
				{
					LastUnlockedAchievement = new Achievement(code);
					UnlockedAchievements.Add(LastUnlockedAchievement);
					SaveAchievements();
				}

				ReportAchievementProgress(code);
			}
			catch
			{ 
            }
		} 

		/// <summary>
		/// Builds a throwaway Achievement from the code and relies on the list's Contains, the same
		/// test UnlockAchievment uses.
		/// </summary>
		public static bool IsAchievementUnlocked(string code)
		{
			return UnlockedAchievements.Contains(new Achievement(code));
		}

		#region "Unlock achievements"

		/// <summary>
		/// Single-play only. The type checks form one else-if chain ordered goblins, undead, then
		/// each boss, so an enemy matching an earlier branch never reaches a later one. Every
		/// single-play kill also counts toward creaturesKilled. Example: the tenth goblin makes
		/// goblinKilled 10, unlocking the low goblin achievement, and both goblin increments are
		/// still sent.
		/// </summary>
		public static void EnemyKilled(Enemy enemy)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{

					var enemyType = enemy.EnemyType;

					if (enemyType == XQConsts.EnemiesTypes.goblin_archer
						|| enemyType == XQConsts.EnemiesTypes.goblin_warrior)
					{
						Stats.goblinKilled++;

						if (Stats.goblinKilled >= 10)
						{
							UnlockAchievment("aqakilledgoblow");
						}

						if (Stats.goblinKilled >= 50)
						{
							UnlockAchievment("aqakilledgobhigh");
						}

						// Increments go to the service on every kill, before and after the
						// threshold is met.
						ReportAchievementProgress("aqakilledgoblow", 1);
						ReportAchievementProgress("aqakilledgobhigh", 1);
					}
					else if (enemy.IsUndead)
					{
						Stats.undeadKilled++;

						if (Stats.undeadKilled >= 30)
						{
							UnlockAchievment("aqakilledundlow");
						}

						if (Stats.undeadKilled >= 100)
						{
							UnlockAchievment("aqakilledundhigh");
						}

						ReportAchievementProgress("aqakilledundlow", 1);
						ReportAchievementProgress("aqakilledundhigh", 1);
					}
					else if (enemyType == XQConsts.EnemiesTypes.boss_eyebeast)
					{
						UnlockAchievment("aqaklboss1");
					}
					else if (enemyType == XQConsts.EnemiesTypes.boss_demon)
					{
						UnlockAchievment("aqaklboss2");
					}
					else if (enemyType == XQConsts.EnemiesTypes.boss_skeleton)
					{
						UnlockAchievment("aqaklboss3");
					}
					else if (enemyType == XQConsts.EnemiesTypes.boss_worm)
					{
						UnlockAchievment("aqaklboss4");
					}
					else if (enemyType == XQConsts.EnemiesTypes.boss_dragon)
					{
						UnlockAchievment("aqaklboss5");
					}

					//all creatures

					Stats.creaturesKilled++;

					if (Stats.creaturesKilled >= 100)
					{
						UnlockAchievment("aqakilledcreatlow");
					}

					if (Stats.creaturesKilled >= 250)
					{
						UnlockAchievment("aqakilledcreathigh");
					}

					ReportAchievementProgress("aqakilledcreatlow", 1);
					ReportAchievementProgress("aqakilledcreathigh", 1);
				}
			}
			catch
			{ 
            }
		}

		/// <summary>
		/// Gold spent is one total shared with spells; distinct types are counted by EquipmentType.
		/// Example: buying a type already in purchasedEquipments adds its cost to the total but
		/// leaves the type count unchanged and sends no type increment.
		/// </summary>
		public static void EquipmentPurchased(GameCardEquipment equipment)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.totalGoldSpent += equipment.GoldCost;
					if (Stats.totalGoldSpent >= 100000)
					{
						UnlockAchievment("aqagoldspent");
					}

					var newpurchase = false;

					// A new AchievementStats has no list here, so it is created on the first
					// purchase.
					if (Stats.purchasedEquipments == null)
					{
						Stats.purchasedEquipments = new List<XQConsts.EquipCardTypes>();
					}
					if (!Stats.purchasedEquipments.Contains(equipment.EquipmentType))
					{
						Stats.purchasedEquipments.Add(equipment.EquipmentType);
						newpurchase = true;
					}

					if (Stats.purchasedEquipments.Count >= 20)
					{
						UnlockAchievment("aqapurchequiptypes");
					}

					ReportAchievementProgress("aqagoldspent", equipment.GoldCost);
					if (newpurchase)
					{
						ReportAchievementProgress("aqapurchequiptypes", 1);
					}
				}
			}
			catch
			{ 
            }
		}

		/// <summary>
		/// Same flow as EquipmentPurchased, with distinct spell types checked against 10 instead of
		/// 20.
		/// </summary>
		public static void SpellPurchased(GameCardSpell spell)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.totalGoldSpent += spell.GoldCost;
					if (Stats.totalGoldSpent >= 100000)
					{
						UnlockAchievment("aqagoldspent");
					}

					var newpurchase = false;

					if (Stats.purchasedSpells == null)
					{
						Stats.purchasedSpells = new List<XQConsts.SpellCardTypes>();
					}
					if (!Stats.purchasedSpells.Contains(spell.SpellType))
					{
						Stats.purchasedSpells.Add(spell.SpellType);
						newpurchase = true;
					}

					if (Stats.purchasedSpells.Count >= 10)
					{
						UnlockAchievment("aqapurchspellstypes");
					}

					ReportAchievementProgress("aqagoldspent", spell.GoldCost);
					if (newpurchase)
					{
						ReportAchievementProgress("aqapurchspellstypes", 1);
					}
				}
			}
			catch
			{
            }
		}

		/// <summary>
		/// Unlike the other handlers, this one does not check IsSinglePlay.
		/// </summary>
		public static void IAPPurchased()
		{
			try
			{
				UnlockAchievment("aqapurchiapitem");
			}
			catch
			{ 
            }
		}

		/// <summary>
		/// Equipment and spell sales share totalGoldFromSales, with 50000 as the threshold.
		/// </summary>
		public static void EquipmentSold(GameCardEquipment equipment)
		{

			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.totalGoldFromSales += equipment.GetSellCost();
					if (Stats.totalGoldFromSales >= 50000)
					{
						UnlockAchievment("aqagoldfromsales");
					}

					ReportAchievementProgress("aqagoldfromsales", equipment.GetSellCost());
				}
			}
			catch
			{ 
            }

		}

		public static void SpellSold(GameCardSpell spell)
		{

			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.totalGoldFromSales += spell.GetSellCost();
					if (Stats.totalGoldFromSales >= 50000)
					{
						UnlockAchievment("aqagoldfromsales");
					}

					ReportAchievementProgress("aqagoldfromsales", spell.GetSellCost());
				}
			}
			catch
			{ 
            }

		}

		/// <summary>
		/// Primary dungeon quests unlock one of two portal achievements depending on whether
		/// PortalId equals 4. Primary, side and final dungeon quests all unlock
		/// aqadungeoncompleted, and only side quests add to a counter.
		/// </summary>
		public static void QuestCompleted(QuestStatus quest)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{

					if (quest.QuestType == XQConsts.QuestTypes.DungeonPrimary)
					{
						if (quest.PortalId == 4)
						{
							UnlockAchievment("aqaportalall");
						}
						else
						{
							UnlockAchievment("aqaportalone");
						}
					}

					if (quest.QuestType == XQConsts.QuestTypes.DungeonSide)
					{

						Stats.questSideCompleted++;

						if (Stats.questSideCompleted >= 10)
						{
							UnlockAchievment("aqadungeonside");
						}

						ReportAchievementProgress("aqadungeonside", 1);
					}

					if (quest.QuestType == XQConsts.QuestTypes.DungeonPrimary
						|| quest.QuestType == XQConsts.QuestTypes.DungeonSide
						|| quest.QuestType == XQConsts.QuestTypes.DungeonFinal)
					{
						UnlockAchievment("aqadungeoncompleted");
					}

				}

			}
			catch
			{ 
            }

		}

		/// <summary>
		/// Each of the three trap handlers keeps its own counter with a threshold of 20.
		/// </summary>
		public static void TrapDiscovered()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.trapsDiscovered++;

					if (Stats.trapsDiscovered >= 20)
					{
						UnlockAchievment("aqatrapsdiscovered");
					}

					ReportAchievementProgress("aqatrapsdiscovered", 1);
				}
			}
			catch
			{ 
            }
		}

		public static void TrapArmed()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.trapsArmed++;

					if (Stats.trapsArmed >= 20)
					{
						UnlockAchievment("aqatrapsarmed");
					}

					ReportAchievementProgress("aqatrapsarmed", 1);
				}
			}
			catch
			{ 
            }
		}

		public static void TrapDisarmed()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.trapsDisarmed++;

					if (Stats.trapsDisarmed >= 20)
					{
						UnlockAchievment("aqatrapsdisarmed");
					}

					ReportAchievementProgress("aqatrapsdisarmed", 1);
				}
			}
			catch
			{ 
            }
		}

		public static void SpellCasted()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.spellsCasted++;

					if (Stats.spellsCasted >= 100)
					{
						UnlockAchievment("aqaspellscasted");
					}

					ReportAchievementProgress("aqaspellscasted", 1);
				}
			}
			catch
			{ 
            }
		}

		/// <summary>
		/// Adds the amount found rather than a count, and sends that same amount as the increment.
		/// </summary>
		public static void GoldFound(int goldAmount)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.totalGoldFromSearch += goldAmount;

					if (Stats.totalGoldFromSearch >= 10000)
					{
						UnlockAchievment("aqagoldfound");
					}

					ReportAchievementProgress("aqagoldfound", goldAmount);
				}
			}
			catch
			{ 
            }
		}

		public static void ItemSearched()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.itemsSearched++;

					if (Stats.itemsSearched >= 50)
					{
						UnlockAchievment("aqaitemsearched");
					}

					ReportAchievementProgress("aqaitemsearched", 1);
				}
			}
			catch { 
            }
		}

		public static void EmptyItemFound()
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					Stats.itemsEmptyFound++;

					if (Stats.itemsEmptyFound >= 50)
					{
						UnlockAchievment("aqaitemsempty");
					}

					ReportAchievementProgress("aqaitemsempty", 1);
				}
			}
			catch
			{ 
            }
		}

		/// <summary>
		/// Keeps no counter: thresholds are checked against the hero's current level, so a hero
		/// already at 20 unlocks all three if none is recorded yet.
		/// </summary>
		public static void HeroLevelIncreased(Hero hero)
		{
			try
			{
				if (XQContext.IsSinglePlay)
				{
					if (hero.CharLevel >= 5)
					{
						UnlockAchievment("aqarcherolvl5");
					}

					if (hero.CharLevel >= 10)
					{
						UnlockAchievment("aqarcherolvl10");
					}

					if (hero.CharLevel >= 20)
					{
						UnlockAchievment("aqarcherolvl20");
					}
				}
			}
			catch
			{ 
            }
		}

		#endregion

		#region "Report achievements"

		/// <summary>
		/// Sends a one-shot unlock; skipped when no gamer service is set.
		/// </summary>
		private static void ReportAchievementProgress(string achievementCode)
		{
			try
			{
				if (XQContext.GamerService != null)
				{
					XQContext.GamerService.UnlockAchievement(achievementCode);
				}
			}
			catch
			{
            }
		}

		/// <summary>
		/// Counter overload: forwards the amount of this event to IncrementAchievement, not the
		/// running total from Stats.
		/// </summary>
		private static void ReportAchievementProgress(string achievementCode, int progress)
		{
			try
			{
				if (XQContext.GamerService != null)
				{
					XQContext.GamerService.IncrementAchievement(achievementCode, progress);
				}
			}
			catch
			{ 
            }
		}
		#endregion

	}
}
