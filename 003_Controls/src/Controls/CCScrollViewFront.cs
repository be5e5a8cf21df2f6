using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// A scroll view in front of the others: it gets touches before the rest of the scene and keeps those that begin on it.
    /// </summary>
    public class CCScrollViewFront : CCScrollView
    {
        public CCScrollViewFront(CCSize size) : base(size)
        {
            // A value near the lowest int, so this view is dispatched before delegates with higher
            // priority values.
            TouchPriority = int.MinValue + 10;
        }

        public override void RegisterWithTouchDispatcher()
        {
            // Registered with swallowing on, so a touch it accepts in TouchBegan is not passed on
            // to other delegates.
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, true);
        }

        public override bool TouchBegan(CCTouch pTouch)
        {
            if(Visible == false)
                return false;

            return base.TouchBegan(pTouch);
        }
    }
}
