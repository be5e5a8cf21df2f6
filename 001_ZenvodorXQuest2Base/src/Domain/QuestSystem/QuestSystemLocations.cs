/*
 * Plain data holder for one map location: public fields carry its identifier, display name, map
 * position, quest progress counts and status flags, with no logic or checks tying them together.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Domain.QuestSystem
{
    public class QuestSystemLocation
    {
        public string LocationId;
        public string LocationName;
        public CCPoint LocationOnMap;
        public int CompletedQuestsCount;
        public int TotalQuestsCount;
        public bool IsCompleted;
        public bool IsEnabled;
        public bool IsIAP;

        public bool IsCurrent;
        public bool HasLeaderboards;
    }
}
