namespace Zenvodor.XQuestRogueBase.Common
{
    /// <summary>
    /// Touch priorities of the menu dialogs (lower values receive the touches first).
    /// </summary>
    public enum TouchPriorities
    {
        StdDialog = -100,
        /// <summary>
        /// Popup is lower than StdDialog, so a popup takes touches before the dialog under it.
        /// </summary>
        Popup = -110
    }

    /// <summary>
    /// Touch priorities of the panels over the game board, above the game dialogs' buttons.
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// These are offsets from int.MinValue, below any ordinary priority. INFO_POPUP (MinValue +
        /// 10) is served before DIALOG (MinValue + 20). Subtracting from these would overflow.
        /// </summary>
        DIALOG = int.MinValue + 20,
        INFO_POPUP = int.MinValue + 10
    }
}
