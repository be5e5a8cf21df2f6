namespace Zenvodor.XQuest2Base.Common.IFaces
{
    /// <summary>
    /// Represents "IRewardVideoPostback" class.
    /// </summary>
    public interface IRewardVideoPostback
    {
        /// <summary>
        /// Method for Reward AdColony Callback.
        /// </summary>
        /// <param name="isWatched">True if user viewed video.</param>
        void RewardVideoCompleted(bool isWatched);
    }
}
