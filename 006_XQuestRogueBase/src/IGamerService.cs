/*
 * Contract for player-account features: unlocking or incrementing achievements, showing them, and
 * storing or loading cloud saves through a CloudSavesLayer.
 */
using Zenvodor.XQuestRogueBase.Scenes.CloudSaves;

namespace Zenvodor.XQuestRogueBase
{
    public interface IGamerService
    {
        void UnlockAchievement(string achievementCode);
        void IncrementAchievement(string achievementCode, int progress);
        void ShowAchievements();
        void SetSavesLayer(CloudSavesLayer layer);
        bool StoreCloudSaves();
        bool LoadCloudSaves();
    }
}
