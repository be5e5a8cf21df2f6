using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.QuestSystem;
using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Engine
{
    /// <summary>
    /// The quests of the adventure: the base room, one outdoor area behind each portal (4), three side dungeons
    /// and one primary dungeon (with the portal's crystal) for each outdoor area, and the final outdoor area and dungeon.
    /// </summary>
    public class QuestsHelper
    {
        /// <summary>
        /// These counts set how many numbered quest names are generated below.
        /// </summary>
        public const int PORTALS_COUNT = 4;
        public const int SIDE_DUNGEONS_COUNT = 12;

        // quest files: XQConsts.Quests (base room, final outdoor and dungeon) and the numbered ones below
        private const string QUEST_OUTDOOR = "outdoor";
        private const string QUEST_DUNGEON_SIDE = "dungeonside";
        private const string QUEST_DUNGEON_PRIMARY = "dungeonprimary";

        public static QuestSystemQuest GetQuest(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            QuestSystemQuest quest = new QuestSystemQuest();
            quest.FileName = fileName;
            quest.QuestType = GetQuestType(fileName);
            // Spaces are removed only for the resource lookup; FileName keeps them. QuestInfo is
            // null when the quest zip or its quest file is missing.
            quest.QuestInfo = LevelHelper.LoadQuest(fileName.Replace(" ", ""));
            return quest;
        }

        public static XQConsts.QuestTypes GetQuestType(string fileName)
        {
            // The named quests are matched exactly before the substring tests. Any other name
            // falls through to Outdoor.
            if (fileName == XQConsts.Quests.BaseRoom)
                return XQConsts.QuestTypes.OutdoorInitial;
            if (fileName == XQConsts.Quests.OutdoorFinal)
                return XQConsts.QuestTypes.OutdoorFinal;
            if (fileName == XQConsts.Quests.DungeonFinal)
                return XQConsts.QuestTypes.DungeonFinal;
            if (fileName.Contains(QUEST_DUNGEON_PRIMARY))
                return XQConsts.QuestTypes.DungeonPrimary;
            if (fileName.Contains(QUEST_DUNGEON_SIDE))
                return XQConsts.QuestTypes.DungeonSide;
            return XQConsts.QuestTypes.Outdoor;
        }

        /// <summary>
        /// The outdoor areas, one behind each portal.
        /// </summary>
        public static List<string> GetQuestOutdoor()
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= PORTALS_COUNT; i++)
            {
                // Gives Q011_outdoor1 to Q014_outdoor4. The "Q01" + i pattern stays three digits
                // only while i is a single digit.
                list.Add("Q01" + i + "_" + QUEST_OUTDOOR + i);
            }
            return list;
        }

        public static List<string> GetQuestDungeonSide()
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= SIDE_DUNGEONS_COUNT; i++)
            {
                // Numbers 21..32 are padded to three digits: Q021_dungeonside1 to
                // Q032_dungeonside12.
                list.Add("Q" + (20 + i).ToString("000") + "_" + QUEST_DUNGEON_SIDE + i);
            }
            return list;
        }

        /// <summary>
        /// The primary dungeon of the portal (0-based index), where its crystal is.
        /// </summary>
        public static string GetQuestDungeonPrimary(int portalIndex)
        {
            // Portal 0 gives Q041_dungeonprimary1. The number stays three digits only for portal
            // indices 0..8.
            return "Q04" + (portalIndex + 1) + "_" + QUEST_DUNGEON_PRIMARY + (portalIndex + 1);
        }
    }
}
