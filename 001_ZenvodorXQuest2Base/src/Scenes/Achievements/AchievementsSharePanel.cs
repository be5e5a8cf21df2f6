/*
 * Builds a share panel of the given width and height: a background stretched to fill it, with the
 * trophy shelves placed inside it on the left.
 */
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Scenes.Achievements
{
    public class AchievementsSharePanel : CCNode
    {
        public AchievementsSharePanel(List<AchievementTrophyItem> trophies, float w, float h)
        {
            ContentSize = new CCSize(w, h);
            AnchorPoint = new CCPoint(0, 0);

            CreateContents(trophies);
        }

        private void CreateContents(List<AchievementTrophyItem> trophies)
        {
            CCSprite sprBgSharePanel = new CCSprite(UIHelper.CI("backgrounds/bg-share-achievements"));
            // ScaleX and ScaleY are set separately, so the background fills the panel exactly even
            // when its aspect ratio differs.
            sprBgSharePanel.ScaleX = ContentSize.Width / sprBgSharePanel.ContentSize.Width;
            sprBgSharePanel.ScaleY = ContentSize.Height / sprBgSharePanel.ContentSize.Height;
            sprBgSharePanel.AnchorPoint = new CCPoint(0, 0);
            sprBgSharePanel.Position = new CCPoint(0, 0);
            this.AddChild(sprBgSharePanel);

            float btnWidth = ContentSize.Width * 0.44f;
            float btnHeight = ContentSize.Height * 0.7f;
            float btnPosX = ContentSize.Width * 0.03f;
            // The trophies panel anchors at its top-left, so placing it at 90% of the height with
            // a 70% height makes it span from 90% down to 20%.
            float btnPosY = ContentSize.Height * 0.9f;
            AchievementsTrophiesPanel pnlTrophies = new AchievementsTrophiesPanel(trophies, btnWidth, btnHeight, btnPosX, btnPosY);
            this.AddChild(pnlTrophies);
        }

    }
}
