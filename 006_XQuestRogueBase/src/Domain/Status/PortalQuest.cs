using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    /// <summary>
    /// The quests behind a portal of the base: its outdoor map, the side dungeons of its exits and its primary dungeon.
    /// </summary>
    public class PortalQuest
    {
        public string FileName;
        /// <summary>
        /// Created empty so InitPortals can append three side dungeons for each portal.
        /// </summary>
        public List<string> DungeonsFileNames;
        public string DungeonFinalFileName;

        public PortalQuest()
        {
            this.DungeonsFileNames = new List<string>();
        }
    }
}
