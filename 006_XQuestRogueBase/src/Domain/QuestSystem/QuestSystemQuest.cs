/*
 * Pairs a quest file name and quest type with its loaded editor quest information.
 */
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Quest;

namespace Zenvodor.XQuestRogueBase.Domain.QuestSystem
{
    public class QuestSystemQuest
    {
        public string FileName;
        public XQConsts.QuestTypes QuestType;
        public EditorQuestInfo QuestInfo;
    }
}
