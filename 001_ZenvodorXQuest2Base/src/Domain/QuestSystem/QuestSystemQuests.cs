/*
 * Plain data holder for one quest entry, linking a file name and location identifier to quest
 * type, editor info, completion state and count, with no validation between fields.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Domain.QuestSystem
{
    public class QuestSystemQuest
    {
        public string FileName;
        public string LocationId;
        public XQConsts.QuestTypes QuestType;
        public EditorQuestInfo QuestInfo;
        public bool IsCompleted;
        public CompletedQuestStatus CompletedStatus;
        public int CompletedCount;
        public bool IsUnrepeatable;
        public bool HasLeaderboard;
    }
}
