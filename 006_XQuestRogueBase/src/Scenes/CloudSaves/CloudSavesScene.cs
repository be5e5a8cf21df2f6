/*
 * Hosts a CloudSavesLayer and passes the back button to it, so an open dialog closes first.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.CloudSaves
{
    /// <summary>
    /// Cloud Saves Screen
    /// </summary>
    public class CloudSavesScene : BaseScene
    {
        #region ctor

        public CloudSavesScene()
            : base(new CloudSavesLayer())
        {
        }
        #endregion ctor

        #region public
        /// <summary>
        /// Handle back button pressed events
        /// </summary>
        /// <returns></returns>
        public override bool BackButtonPressed()
        {
            try
            {
                // Assumes the first child is the layer; an empty scene or any exception, such as a
                // failed cast, returns false.
                if (ChildrenCount > 0)
                    return ((CloudSavesLayer)Children[0]).BackButtonPressed();
            }
            catch { }

            return false ;
        }
        #endregion public
    }
}
