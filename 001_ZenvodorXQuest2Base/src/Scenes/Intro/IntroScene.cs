/*
 * Wraps IntroLayer in a scene and passes the back key on to it, returning false when there is no
 * child or the call throws.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Intro
{
    public class IntroScene : BaseScene
    {
        public IntroScene() : base(new IntroLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if(ChildrenCount > 0)
                    return ((IntroLayer)Children[0]).BackButtonPressed(); 
            }
            catch
            {
            }

            return false;
        }
    }
}
