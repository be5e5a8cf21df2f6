/*
 * Wraps a new OnlineMainLayer in a scene and passes the back key to it, returning false when the
 * layer has no dialog to close or the lookup fails.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.OnlineMain
{
    public class OnlineMainScene : BaseScene
    {
        public OnlineMainScene()
            : base(new OnlineMainLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((OnlineMainLayer)Children[0]).BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
