using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Common
{
    /// <summary>
    /// A rectangle as four plain fields (origin at the lower left), so that it can be serialized.
    /// </summary>
    public struct CCRect2
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        /// <summary>
        /// Copies the origin and size out of a CCRect, so Y stays the lower edge as in CCRect.
        /// </summary>
        public CCRect2(CCRect rect)
        {
            X = rect.Origin.X;
            Y = rect.Origin.Y;
            Width = rect.Size.Width;
            Height = rect.Size.Height;
        }
    }
}
