/*
 * Hosts an OnlineLevelSelectionLayer and forwards back presses to it, treating child 0 as that
 * layer. Any exception in the cast or the call is swallowed, and the method returns false.
 */
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLevelSelection
{
    /// <summary>
    /// Online mode level selection panel.
    /// </summary>
    public class OnlineLevelSelectionScene : BaseScene
    {
        #region Constructors

        public OnlineLevelSelectionScene()
            : base(new OnlineLevelSelectionLayer())
        {
        }

        #endregion Constructors

        #region Methods

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    return ((OnlineLevelSelectionLayer)(this.Children[0])).BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }

        #endregion Methods
    }
}
