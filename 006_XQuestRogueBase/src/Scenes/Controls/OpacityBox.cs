/*
 * Declares an internal class with only an empty parameterless constructor.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Controls
{
    class OpacityBox
    {
        public OpacityBox()
        {
        }
    }
}
