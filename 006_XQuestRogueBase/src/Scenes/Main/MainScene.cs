/*
 * Wraps a MainLayer in a scene and passes the back button to it, returning false when there are no
 * children, the first child is another type, or the call throws.
 */
using Cocos2D;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
    public class MainScene : Scenes.Common.BaseScene
    {
        public MainScene()
            : base(new Scenes.Main.MainLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return (this.Children[0] as Scenes.Main.MainLayer).BackButtonPressed();
                }
            }
            catch { }

            return false;
        }

    }
}
