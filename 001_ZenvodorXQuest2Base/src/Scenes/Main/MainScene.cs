/*
 * Hosts a MainLayer as the scene's only layer and returns whatever that layer reports for a back
 * press. With no children, or on any exception including a failed cast, it reports false.
 */
#region using...


using Cocos2D;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;

#endregion

namespace Zenvodor.XQuest2Base.Scenes.Main
{
    public class MainScene : BaseScene
    {
        #region Construction

        public MainScene()
            : base(new MainLayer())
        {
        }
        #endregion

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    return ((MainLayer)Children[0]).BackButtonPressed();
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
