/*
 * Table view that claims a touch only while visible and only if it lands inside its bounds,
 * registered with a very low touch priority value and swallowing claimed touches.
 */
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    public class CCTableViewCustom : CCTableView
    {
        public CCTableViewCustom(ICCTableViewDataSource dataSource, CCSize size) : base(dataSource, size)
        {
            TouchPriority = int.MinValue + 10;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, true);
        }

        public override bool TouchBegan(CCTouch pTouch)
        {
            if(Visible == false)
                return false;

            base.TouchBegan(pTouch);
            // BoundingBox is in the parent's coordinates, so the touch is converted through
            // Parent; base.TouchBegan still runs first, even for touches this returns false for.
            return BoundingBox.ContainsPoint(Parent.ConvertTouchToNodeSpace(pTouch));
        }
    }
}
