/*
 * Scene that holds one IntroLayer and passes back-button presses on to it, so back skips the
 * intro.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Intro
{
    public class IntroScene : BaseScene
    {
        public IntroScene()
            : base(new IntroLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                // With no children or a failed cast, the press counts as unhandled and false is
                // returned.
                if (ChildrenCount > 0)
                    return ((IntroLayer)Children[0]).BackButtonPressed();
            }
            catch
            {
            }
            return false;
        }
    }
}
