namespace Zenvodor.XQuest2Base.Common
{
    /// <summary>
    /// Touch priorities of the popup panels (the lower value receives the touches first)
    /// </summary>
    public enum CTouchPriority
    {
        /// <summary>
        /// One above int.MinValue, so only int.MinValue itself is lower.
        /// </summary>
        StdPanels = int.MinValue + 1
    }

    /// <summary>
    /// Touch priorities of the dialog controls
    /// </summary>
    public enum UITouchPriority
    {
        PVPSceneDialog = 5
    }
}
