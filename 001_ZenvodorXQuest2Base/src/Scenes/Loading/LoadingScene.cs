/*
 * Wraps a LoadingLayer as the scene's only layer and forwards back presses to it; since that layer
 * always answers false, and a missing child or failed cast also yields false, back is never
 * reported as handled.
 */
#region using...

using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

#endregion

namespace Zenvodor.XQuest2Base.Scenes.Loading
{
    public class LoadingScene : BaseScene
    {
        #region Construction

        public LoadingScene()
            : base(new LoadingLayer())
        {
        }
        #endregion

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((LoadingLayer)Children[0]).BackButtonPressed();
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
