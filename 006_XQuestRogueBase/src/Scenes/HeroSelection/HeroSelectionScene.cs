/*
 * Scene that hosts a HeroSelectionLayer and forwards back presses to its first child, returning
 * false when there is no child or the forwarding throws.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.HeroSelection
{
    public class HeroSelectionScene : BaseScene
    {
        public HeroSelectionScene() : base(new HeroSelectionLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0) { return ((HeroSelectionLayer)this.Children[0]).BackButtonPressed(); }
            }
            catch { }

            return false;
        }
    }
}
