/*
 * Wraps a new EndGameLayer in a scene and passes back-button checks to it. BackButtonPressed casts
 * the first child to EndGameLayer, and returns false when there are no children or the cast fails.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.EndGame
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
