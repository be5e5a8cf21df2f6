using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Common
{
    public static class ShapesHelper
    {
        /// <summary>
        /// Shrinks the rectangle by marginX on the left and on the right, and by marginY at the bottom and at the top.
        /// </summary>
        public static void AddInnerMargin(ref CCRect rect, float marginX, float marginY)
        {
            // Each margin comes off the size twice, so a margin over half the width or height
            // leaves a negative size.
            rect = new CCRect(rect.Origin.X + marginX, rect.Origin.Y + marginY,
                rect.Size.Width - marginX * 2, rect.Size.Height - marginY * 2);
        }

        /// <summary>
        /// Shrinks the rectangle on each side by a percentage of its width (marginPctX) and of its height (marginPctY).
        /// </summary>
        public static void AddInnerMarginPct(ref CCRect2 rect, float marginPctX, float marginPctY)
        {
            // The margin is a percent of the current size: width 200 with marginPctX 10 gives a
            // margin of 20 and a width of 160.
            float marginX = rect.Width * marginPctX / 100f;
            float marginY = rect.Height * marginPctY / 100f;
            rect.X += marginX;
            rect.Y += marginY;
            rect.Width -= marginX * 2;
            rect.Height -= marginY * 2;
        }
    }
}
