/*
 * Scene that wraps one IAPLayer for the given mode and forwards the back button to it, returning
 * false when there is no child or the cast fails.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.IAP
{
    public class IAPScene : BaseScene
    {
        public IAPScene(IAPLayer.IAPLayerModes mode) : base(new IAPLayer(mode))
        { }

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                    return ((IAPLayer)this.Children[0]).BackButtonPressed();
            }
            catch
            { }

            return false;
        }
    }
}
