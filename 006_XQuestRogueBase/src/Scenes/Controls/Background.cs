/*
 * Loads an image into a sprite and stretches it on each axis separately to cover the whole window
 * from the bottom-left corner, so the aspect ratio is not kept.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Controls
{
    public class Background : CCSprite
    {
        public Background(string fileName)
            :base()
        {
            this.InitWithFile(fileName);
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            this.AnchorPoint = new CCPoint(0f, 0f);
            this.Position = new CCPoint(0f, 0f);
            // For example, a 1024x768 image in an 800x480 window gets ScaleX 0.78125 and ScaleY
            // 0.625.
            this.ScaleX = winSize.Width / this.ContentSize.Width;
            this.ScaleY = winSize.Height / this.ContentSize.Height;
        }
    }
}
