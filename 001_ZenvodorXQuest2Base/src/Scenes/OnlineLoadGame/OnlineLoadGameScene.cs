/*
 * Wraps an OnlineLoadGameLayer in a scene and forwards the back button to it.
 */
using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLoadGame
{
	public class OnlineLoadGameScene : Common.BaseScene
	{
        public OnlineLoadGameScene() : base(new OnlineLoadGameLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                // If the first child is not the layer, the null result throws and is swallowed, so
                // back reports false.
                if (ChildrenCount > 0)
                {
                    OnlineLoadGameLayer layer = Children[0] as OnlineLoadGameLayer;
                    return layer.BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }
	}
}
