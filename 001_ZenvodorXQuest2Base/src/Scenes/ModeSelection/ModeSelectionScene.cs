/*
 * Wraps a ModeSelectionLayer as the scene content and forwards hardware back presses to it,
 * treating the first child as that layer. It reports the press as not handled when there are no
 * children or when the cast or call throws.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.ModeSelection
{
    public class ModeSelectionScene : BaseScene
    {
        public ModeSelectionScene()
            : base(new ModeSelectionLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((ModeSelectionLayer)Children[0]).BackButtonPressed();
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
