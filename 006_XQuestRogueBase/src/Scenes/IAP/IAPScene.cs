/*
 * Scene that holds one IAPLayer, built in the given mode, and passes back-button presses on to it.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.IAP
{
    public class IAPScene : BaseScene
    {
        public IAPScene(IAPLayer.IAPLayerModes mode)
            : base(new IAPLayer(mode))
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                // Any exception, such as the first child not being an IAPLayer, is swallowed and
                // the press is reported as unhandled by returning false.
                if (ChildrenCount > 0)
                    return ((IAPLayer)Children[0]).BackButtonPressed();
            }
            catch
            {
            }
            return false;
        }
    }
}
