/*
 * Snapshot of a finished quest built from a QuestStatus: the quest system file, quest type, quest
 * and location ids, the finish time and the completed dungeon records.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Domain.Status
{
    public class CompletedQuestStatus
    {
        public string QuestSystemFileName;
        public XQConsts.QuestTypes QuestType;
        public string QuestInfoId;
        public string LocationId;
		public DateTime CompletedDate;

        public List<CompletedDungeonStatus> CompletedDungeons;
        
        public CompletedQuestStatus()
        {
            this.CompletedDungeons = new List<CompletedDungeonStatus>();
        }

		/// <summary>
		/// questStatus.Quest is not stored in the XML and must already be set, as
		/// QuestStatus.InitAfterLoad does, or this constructor throws.
		/// </summary>
		public CompletedQuestStatus(QuestStatus questStatus)
            : this()
		{
            this.QuestSystemFileName = questStatus.QuestSystemFileName;

            this.QuestType = questStatus.Quest.QuestType;
            this.QuestInfoId = questStatus.Quest.QuestInfo.QuestId;
            this.LocationId = questStatus.Quest.LocationId;

            this.CompletedDate = DateTime.Now;

            // Adds the same record objects rather than copies, so both lists share them.
            this.CompletedDungeons.AddRange(questStatus.CompletedDungeonStatuses);
		}
    }
}
