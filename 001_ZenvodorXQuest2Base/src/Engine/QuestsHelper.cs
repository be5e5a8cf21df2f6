/*
 * Builds the quest map's fixed catalogue of locations and quests and overlays the current save
 * slot's progress from XQContext.Slot on it. GetAllQuests creates a new quest list on every call
 * and marks each entry completed from the slot's stored statuses. GetLocations builds a new
 * location list, counts catalogue quests and distinct completions per location, and then unlocks
 * locations in list order from whether the previous location's primary quest is done. GetQuest and
 * GetQuestsByLocation take entries from GetAllQuests and attach the quest data loaded through
 * LevelHelper. Because every call rebuilds its lists, changes made to returned objects are not
 * kept, and results reflect the slot as it is at call time.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Domain.Status;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.XQuest2Base.Engine
{
    /// <summary>
    /// Every member is static and the class keeps no fields; all progress comes from XQContext at
    /// the moment of each call.
    /// </summary>
    public class QuestsHelper
    {
        /// <summary>
        /// Each lookup runs the whole of GetLocations, including the quest counting and unlock
        /// chain, and returns null when no id matches.
        /// </summary>
        public static QuestSystemLocation GetLocationById(string locationId)
        {
            var locations = GetLocations();
            return locations.FirstOrDefault(x => x.LocationId == locationId);
        }

        /// <summary>
        /// The order of the Add calls matters: the unlock loop below enables each location from the
        /// entry just before it in the list. Only loc001 and loc017 start enabled, and loc016 is
        /// flagged IsIAP so the chain never touches it.
        /// </summary>
        public static List<QuestSystemLocation> GetLocations()
        {
            var list = new List<QuestSystemLocation>();
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = true, IsIAP = false,
                LocationId = "loc001", LocationName = "Navanla", LocationOnMap = new CCPoint(965, 1081)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc002", LocationName = "Elham", LocationOnMap = new CCPoint(1089, 849)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc003", LocationName = "Kharbaraz", LocationOnMap = new CCPoint(679, 836)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc004", LocationName = "Temple of Earth", LocationOnMap = new CCPoint(849, 1215)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc005", LocationName = "Bilnaram", LocationOnMap = new CCPoint(761, 723)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc006", LocationName = "Beedon", LocationOnMap = new CCPoint(603, 622)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc007", LocationName = "Ereglath", LocationOnMap = new CCPoint(391, 629)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc008", LocationName = "Tatot", LocationOnMap = new CCPoint(219, 422)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc009", LocationName = "Bahyrst", LocationOnMap = new CCPoint(433, 423)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc010", LocationName = "Thyfalls", LocationOnMap = new CCPoint(328, 249)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc011", LocationName = "Dewick Ruins", LocationOnMap = new CCPoint(607, 207)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc012", LocationName = "Azore Keep", LocationOnMap = new CCPoint(827, 365)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc013", LocationName = "Weeton", LocationOnMap = new CCPoint(1106, 1364)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc014", LocationName = "Faburh", LocationOnMap = new CCPoint(1036, 1544)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = false,
                LocationId = "loc015", LocationName = "Tower of Scrow", LocationOnMap = new CCPoint(165, 1377)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = false, IsIAP = true,
                LocationId = "loc016", LocationName = "Elandyr's Tear", LocationOnMap = new CCPoint(280, 1060)
            });
            list.Add(new QuestSystemLocation()
            {
                IsEnabled = true, IsIAP = false, HasLeaderboards = true,
                LocationId = "loc017", LocationName = "The Guilds Arena", LocationOnMap = new CCPoint(419, 1079)
            });

            // Any exception thrown while counting is caught and dropped, so the list is still
            // returned, with counts set only for the locations handled before the failure.
            try
            {
                var quests = GetAllQuests();
                foreach (var location in list)
                {
                    // Counts catalogue entries, not saved progress; for example loc001 gets 3 and
                    // loc016 gets 8.
                    location.TotalQuestsCount = quests.Count(x => x.LocationId == location.LocationId);
                    // Distinct file names are counted, so a side quest finished several times
                    // counts once. For example, completing Q002 twice and Q001 once in loc001
                    // gives 2.
                    if (XQContext.Slot != null && XQContext.Slot.CompletedQuestStatuses != null)
                        location.CompletedQuestsCount = XQContext.Slot.CompletedQuestStatuses.Where(x => x.LocationId == location.LocationId).Select(x=>x.QuestSystemFileName).Distinct().Count();
                }
            }
            catch { }

            foreach (var location in list)
            {
                // A location counts as completed once any stored status for it is a primary quest.
                // loc016 and loc017 list only side quests, so they stay false unless such a status
                // exists for them.
                location.IsCompleted = IsPrimaryQuestCompleted(location);
            }

            // idx ends at the last location the chain enables. It starts at 0, so loc001 is the
            // fallback when nothing further is unlocked.
            var idx = 0;
            // Index 0 has no predecessor and is enabled in its initializer. A location is enabled
            // when the previous entry's primary quest is done, whether or not that previous entry
            // was itself enabled. For example, with the loc001 and loc002 primaries done, loc002
            // and loc003 become enabled and idx becomes 2. loc016 (IAP) and loc017 (already
            // enabled) are skipped.
            for (int i = 1; i < list.Count; i++)
            {
                if (!list[i].IsEnabled && !list[i].IsIAP)
                {
                    list[i].IsEnabled = list[i - 1].IsCompleted;
                    if (list[i].IsEnabled)
                        idx = i;
                }
            }
            // If the last unlocked location's primary quest is already done, no location is marked
            // current. For example, with loc015 completed, idx is 14 and IsCurrent stays unset
            // everywhere.
            if (!list[idx].IsCompleted)
                list[idx].IsCurrent = true;

            // Either store product unlocks loc016. This runs after the chain, which excludes IAP
            // entries, so a purchase is the only shown way to enable it.
            if (XQContext.IsProductPurchased(XQConsts.StoreProducts.LocationPack1) ||
                XQContext.IsProductPurchased(XQConsts.StoreProducts.UltimatePack1))
            {
                foreach (var item in list)
                {
                    // The location is matched by its literal id, so this string must stay in step
                    // with the id used in the list above.
                    if (item.LocationId == "loc016")
                        item.IsEnabled = true;
                }
            }

            return list;
        }

        /// <summary>
        /// Reads only the slot's stored statuses, not the catalogue. It returns false when there is
        /// no slot or no status list, and true on the first status with this location id and the
        /// Primary type.
        /// </summary>
        public static bool IsPrimaryQuestCompleted(QuestSystemLocation location)
        {
            if (XQContext.Slot != null && XQContext.Slot.CompletedQuestStatuses != null)
            {
                var completed = XQContext.Slot.CompletedQuestStatuses.FirstOrDefault(x => x.LocationId == location.LocationId
                    && x.QuestType == XQConsts.QuestTypes.Primary);
                return completed == null ? false : true;
            }
            return false;
        }

        /// <summary>
        /// Filters a fresh catalogue to the location, keeping the catalogue order, and loads each
        /// quest's data on every call. The file name is passed with spaces removed, together with
        /// "quest.txt".
        /// </summary>
        public static List<QuestSystemQuest> GetQuestsByLocation(QuestSystemLocation location)
        {
            var list = GetAllQuests();
            var quests = list.Where(x => x.LocationId == location.LocationId).ToList();
            foreach (var quest in quests)
            {
                quest.QuestInfo = LevelHelper.LoadQuest(quest.FileName.Replace(" ", ""), "quest.txt");
            }
            return quests;
        }

        /// <summary>
        /// Quests are added grouped by location, and this order is the order callers receive. File
        /// numbers do not follow the order of the list; for example, Q025 sits in loc009 and the
        /// arena lists Q036 first.
        /// </summary>
        public static List<QuestSystemQuest> GetAllQuests()
        {
            var questSystem = new List<QuestSystemQuest>();

            // One variable is reassigned before each location's block, so a quest added after the
            // wrong reassignment lands in the wrong location.
            string curLocationId = "loc001";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q001_IntroQuest", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q002_Helpforthevillage", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q003_Damselindistress", LocationId = curLocationId });

            curLocationId = "loc002";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q004_Thesecondfragement", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q005_Thunderstorm", LocationId = curLocationId });

            curLocationId = "loc003";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q006_MoonlightDance", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q007_Anyoldportinstorm", LocationId = curLocationId });

            curLocationId = "loc004";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q008_Greed", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q009_Agoodreward", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q010_Nightmares", LocationId = curLocationId });

            curLocationId = "loc005";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q011_SeekandDestroy", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q012_ThelandofCyclops", LocationId = curLocationId });

            curLocationId = "loc006";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q013_Retaliation", LocationId = curLocationId });

            curLocationId = "loc007";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q014_Demonicaide", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q015_Hauntedgraveyard", LocationId = curLocationId });

            curLocationId = "loc008";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q016_KeysandLocks", LocationId = curLocationId });

            curLocationId = "loc009";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q025_TauntingCobras", LocationId = curLocationId });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q026_Theexperiment", LocationId = curLocationId });

            curLocationId = "loc010";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q027_RevengeoftheCobra", LocationId = curLocationId });

            curLocationId = "loc011";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q028_Theenvelope", LocationId = curLocationId });

            curLocationId = "loc012";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q029_Thewarbegins", LocationId = curLocationId });

            curLocationId = "loc013";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q030_Fightfirewithfire", LocationId = curLocationId });

            curLocationId = "loc014";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q031_TheRampart", LocationId = curLocationId });

            curLocationId = "loc015";
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Primary, FileName = "Q032_Backtotheabyss", LocationId = curLocationId });

            curLocationId = "loc016";
            // The loc016 contracts are side quests flagged IsUnrepeatable, which makes
            // IsRepeatableQuest return false for them.
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q017_Contract_Karavarortheburgbear", LocationId = curLocationId , IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q018_Contract_Rakdark", LocationId = curLocationId, IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q019_Contract_Vorgermorthedevourer", LocationId = curLocationId, IsUnrepeatable = true });
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q020_Contract_Drakriusthedark", LocationId = curLocationId, IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q021_Contract_Grornamar", LocationId = curLocationId, IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q022_Contract_Gakruulthecyclop", LocationId = curLocationId, IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q023_Contract_Flagenathevampire", LocationId = curLocationId, IsUnrepeatable = true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q024_Contract_Devarortantheabomination", LocationId = curLocationId, IsUnrepeatable = true});

            curLocationId = "loc017";
            // The arena file names are matched literally in GetLeaderboardQuestRequirements, so
            // renaming one here changes which pair that method returns.
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q036_TheGuildArena-Levels1-4", LocationId = curLocationId, HasLeaderboard=true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q034_TheGuildArena-Levels4-7", LocationId = curLocationId, HasLeaderboard=true});
            questSystem.Add(new QuestSystemQuest() { QuestType = XQConsts.QuestTypes.Side, FileName = "Q035_TheGuildArena-Levels7-10", LocationId = curLocationId, HasLeaderboard=true });

            // Without a slot or a status list, every quest keeps its default completion values.
            if (XQContext.Slot != null && XQContext.Slot.CompletedQuestStatuses != null)
            {
                foreach (var mapQuest in questSystem)
                {
                    // Statuses are matched by file name alone, not by location id.
                    var list = XQContext.Slot.CompletedQuestStatuses.Where(x => x.QuestSystemFileName == mapQuest.FileName).ToList();
                    if (list != null && list.Count > 0)
                    {
                        mapQuest.IsCompleted = true;
                        // The last matching status in stored order becomes CompletedStatus, and
                        // the count covers all matches. For example, three saved completions of
                        // Q002 give CompletedCount 3 and the third entry as the status.
                        mapQuest.CompletedStatus = list[list.Count - 1];
                        mapQuest.CompletedCount = list.Count;
                    }
                }
            }

            return questSystem;
        }

        /// <summary>
        /// The match is an exact, case-sensitive comparison of FileName. When nothing matches, null
        /// is returned and no quest data is loaded.
        /// </summary>
        public static QuestSystemQuest GetQuest(string fileName)
        {
            var list = GetAllQuests();
            var quest = list.Where(x => x.FileName == fileName).FirstOrDefault();
            if (quest != null)
            {
                quest.QuestInfo = LevelHelper.LoadQuest(quest.FileName.Replace(" ", ""), "quest.txt");
            }
            return quest;
        }

        /// <summary>
        /// Primary quests are never repeatable; a side quest is repeatable unless it is flagged
        /// IsUnrepeatable. For example, Q001 gives false, Q002 gives true and Q017 gives false.
        /// </summary>
        public static bool IsRepeatableQuest(QuestSystemQuest quest)
        {
            if (quest.QuestType == XQConsts.QuestTypes.Primary)
                return false;
            if (quest.IsUnrepeatable)
                return false;
            return true;
        }

        /// <summary>
        /// Returns a new two-element array for each quest. The three arena quests map to {0,4},
        /// {0,7} and {0,10}, checked by exact file name.
        /// </summary>
        public static int[] GetLeaderboardQuestRequirements(QuestSystemQuest quest)
        {
            if (quest.FileName == "Q036_TheGuildArena-Levels1-4")
                return new[] { 0, 4 };
            if (quest.FileName == "Q034_TheGuildArena-Levels4-7")
                return new[] { 0, 7 };
            if (quest.FileName == "Q035_TheGuildArena-Levels7-10")
                return new[] { 0, 10 };
            // Any other quest, including one without a leaderboard, gets the same pair as the
            // Levels7-10 arena quest.
            return new[] { 0, 10 }; //error
        }

    }
}
