/*
 * Scene that holds one InfoLayer and passes back-button presses on to it.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Info
{
    public class InfoScene : BaseScene
    {
        public InfoScene()
            : base(new InfoLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                // With no children or a failed cast, the press counts as unhandled and false is
                // returned.
                if (ChildrenCount > 0)
                    return ((InfoLayer)Children[0]).BackButtonPressed();
            }
            catch
            {
            }
            return false;
        }
    }
}
