/*
 * Hosts an AchievementsLayer as the scene's content and forwards back presses to it.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.Achievements
{
    public class AchievementsScene : BaseScene
    {
        public AchievementsScene()
            : base(new AchievementsLayer())
        {

        }

        public override bool BackButtonPressed()
        {
            try
            {
                // Uses the first child as that layer; any failure, including a failed cast, is
                // swallowed and reported as false.
                if (this.ChildrenCount > 0)
                {
                    return ((AchievementsLayer)this.Children[0]).BackButtonPressed();
                }
            }
            catch
            { }

            return false;
        }
    }
}
