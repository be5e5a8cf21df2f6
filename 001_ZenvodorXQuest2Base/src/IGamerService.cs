namespace Zenvodor.XQuest2Base
{
    using System;
    using Zenvodor.XQuest2Base.Scenes.MainSlots;

    /// <summary>
    /// Interface for control the Game Service (Game Center, Google Play, other).
    /// </summary>
    public interface IGamerService
    {
        /// <summary>
        /// Unlocks the achievement specified.
        /// </summary>
        /// <param name="achievementCode">Code for unlock.</param>
        void UnlockAchievement(string achievementCode);

        /// <summary>
        /// Increases the progress of the achievement.
        /// </summary>
        /// <param name="achievementCode">Code for unlock.</param>
        /// <param name="progress">Progress of increase.</param>
        void IncrementAchievement(string achievementCode, int progress);

        /// <summary>
        /// Displays available achievements.
        /// </summary>
        void ShowAchievements();

        /// <summary>
        /// Saves user score to the leaderboard.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard id for save score.</param>
        /// <param name="score">Score to save.</param>
        void SaveUserScore(string leaderboardId, int score);

        /// <summary>
        /// Displays available leaderboards.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard id to display.</param>
        void ShowLeaderboards(string leaderboardId);

        /// <summary>
        /// Sets the instance of "SlotsLayer" to be able to select slot number when loading cloud.
        /// that method is called from "SlotsLayer" to resume some action.
        /// </summary>
        /// <param name="layer">An instance of "SlotsLayer"</param>
        void SetSlotsLayer(MainSlotsLayer layer);

        /// <summary>
        /// Stores initiates store to cloud save procedure.
        /// </summary>
        /// <returns>True if procedure can start.</returns>
        bool StoreCloudSaves();

        /// <summary>
        /// Loads cloud save slots procedure.
        /// </summary>
        /// <returns>Result of executing.</returns>
        bool LoadCloudSaves();
    }
}
