/*
 * Holds a MapLayer as its only content and passes back-button presses on to it.
 */
using Cocos2D;

using Zenvodor.XQuest2Base.Scenes.Common;


namespace Zenvodor.XQuest2Base.Scenes.Map
{
    public class MapScene : BaseScene
    {
        public MapScene()
            : base(new MapLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    // Assumes the first child is the MapLayer. A failed cast is caught, and the
                    // method then returns false.
                    MapLayer gameLayer = (MapLayer)this.Children[0];
                    return gameLayer.BackButtonPressed();
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
