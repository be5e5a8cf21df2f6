/*
 * Builds a horizontally repeating background from two copies of one image, placed side by side one
 * window width apart. The constructor stores the layout options and calls Init, which creates both
 * sprites through CreateBackgroundSprite. SetOffsetX then scales the given offset by
 * ParallaxSpeed. Any sprite that would pass more than one window width beyond either edge jumps
 * two window widths to the other side.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
    public class RepeatableBackround : CCNode
    {
        /// <summary>
        /// Both sprites stay null until Init runs, and SetOffsetX checks them before use.
        /// </summary>
        private CCSprite backSprite1 = null;
        private CCSprite backSprite2 = null;

        public string FileName { get; set; }
        public bool IsScaledX { get; set; }
        public bool IsScaledY { get; set; }
        public bool IsAlignMid { get; set; }
        public bool IsAlignBottom { get; set; }
        public float ParallaxSpeed { get; set; }

        public RepeatableBackround(string fileName, bool isScaledX, bool isScaledY, bool isAlignMid, bool isAlignBottom, float parallaxSpeed)
            : base()
        {
            this.FileName = fileName;
            this.IsScaledX = isScaledX;
            this.IsScaledY = isScaledY;
            this.IsAlignMid = isAlignMid;
            this.IsAlignBottom = isAlignBottom;
            this.ParallaxSpeed = parallaxSpeed;

            Init();
        }

        public override bool Init()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            this.backSprite1 = CreateBackgroundSprite();
            this.AddChild(backSprite1);
            this.backSprite2 = CreateBackgroundSprite();
            // The second copy starts one window width to the right of the first and keeps the Y
            // chosen by CreateBackgroundSprite, so together the two copies cover two screens.
            this.backSprite2.Position = new CCPoint(winSize.Width, backSprite2.Position.Y);
            this.AddChild(backSprite2);

            return true;
        }

        private CCSprite CreateBackgroundSprite()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            CCSprite backSprite = new CCSprite(this.FileName);
            // With a bottom-left anchor, Position is the image's lower-left corner.
            backSprite.AnchorPoint = new CCPoint(0f, 0f);

            if (this.IsScaledX)
            {
                backSprite.Scale = winSize.Width / backSprite.ContentSize.Width;
            }

            if (this.IsScaledY)
            {
                // Scale sets both axes, so when IsScaledX and IsScaledY are both true this later
                // assignment wins and the image fits the window height.
                backSprite.Scale = winSize.Height / backSprite.ContentSize.Height;
            }

            // IsAlignMid takes precedence over IsAlignBottom, and with neither set the image's top
            // edge meets the window top. For example, with window height 480 and image height 320,
            // mid gives Y 80 and the default gives Y 160.
            if (this.IsAlignMid)
            {
                backSprite.Position = new CCPoint(0f, (winSize.Height - backSprite.ContentSizeInPixels.Height) / 2);
            }
            else if (this.IsAlignBottom)
            {
                backSprite.Position = new CCPoint(0f, 0f);
            }
            else
            {
                backSprite.Position = new CCPoint(0f, winSize.Height - backSprite.ContentSizeInPixels.Height);
            }

            return backSprite;
        }

        public void SetOffsetX(float offsetX)
        {
            // A ParallaxSpeed of 0.5 turns an offset of -100 into -50, and a speed of 0 makes
            // every offset 0.
            offsetX = this.ParallaxSpeed * offsetX;

            if (this.backSprite1 != null && this.backSprite2 != null)
            {
                CCSize winSize = CCDirector.SharedDirector.WinSize;

                // For example, with window width 800, a sprite at X -780 and a scaled offset of
                // -50 gives -830 < -800, so the sprite jumps to X 820. Sprites are only
                // repositioned when they wrap; otherwise this method leaves their X unchanged.
                if (offsetX + this.backSprite1.PositionX < -winSize.Width)
                {
                    this.backSprite1.Position = new CCPoint(this.backSprite1.PositionX + winSize.Width * 2, this.backSprite1.PositionY);
                }
                else if (offsetX + this.backSprite1.PositionX > winSize.Width)
                {
                    this.backSprite1.Position = new CCPoint(this.backSprite1.PositionX - winSize.Width * 2, this.backSprite1.PositionY);
                }

                if (offsetX + this.backSprite2.PositionX < -winSize.Width)
                {
                    this.backSprite2.Position = new CCPoint(this.backSprite2.PositionX + winSize.Width * 2, this.backSprite2.PositionY);
                }
                else if (offsetX + this.backSprite2.PositionX > winSize.Width)
                {
                    this.backSprite2.Position = new CCPoint(this.backSprite2.PositionX - winSize.Width * 2, this.backSprite2.PositionY);
                }
            }
        }
    }
}
