/*
 * Wraps an OnlineDownloadLayer as the scene content and passes hardware back presses to it, so an
 * open message box on the layer is closed first. It treats the first child as that layer and
 * reports the press as not handled when there are no children or the call throws.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.OnlineDownload
{
    public class OnlineDownloadScene : BaseScene
    {
        public OnlineDownloadScene()
            : base(new OnlineDownloadLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    // A true result means the layer closed its message box, and the scene should
                    // not go back.
                    return ((OnlineDownloadLayer)Children[0]).BackButtonPressed();
                }
                else
                {
                    return false;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
