using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.Common
{
    /// <summary>
    /// Base for all layers and dialogs of the game
    /// </summary>
    public class BaseLayer : CCLayer
    {
    }
}
