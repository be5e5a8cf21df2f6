/*
 * Wraps an EndGameLayer in a scene and forwards back-press queries to it. When the layer can't be
 * reached, the press is not swallowed.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.EndGame
{
    public class EndGameScene : BaseScene
    {
        public EndGameScene()
            : base(new EndGameLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    // Relies on the layer being the scene's first child.
                    return ((EndGameLayer)this.Children[0]).BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
