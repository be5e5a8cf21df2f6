/*
 * Game scene built around a new GameLayer; back-button presses are passed on to the scene's first
 * child.
 */
using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.Game
{
    public class GameScene : Common.BaseScene
    {
        public GameScene()
            : base(new GameLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                // Any exception, including a failed cast of the first child to GameLayer, is
                // swallowed and the method returns false.
                if (ChildrenCount > 0)
                    return ((GameLayer)Children[0]).BackButtonPressed();
            }
            catch
            {
            }
            return false;
        }
    }
}
