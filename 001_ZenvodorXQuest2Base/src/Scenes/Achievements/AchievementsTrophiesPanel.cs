/*
 * Lays out up to fifteen trophy icons on three equal-height shelves inside a node anchored at its
 * top-left. CreateContents takes the first ten non-special trophies, five per row in list order,
 * and the first five special ones for the bottom row. CreateTrophyRow then draws a shelf strip and
 * places that row's icons from left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Scenes.Achievements
{
    public class AchievementsTrophiesPanel : CCNode
    {
        public AchievementsTrophiesPanel(List<AchievementTrophyItem> trophies, float w, float h, float x, float y)
        {
            ContentSize = new CCSize(w, h);
            AnchorPoint = new CCPoint(0, 1);
            Position = new CCPoint(x, y);
            
            CreateContents(trophies);
        }

        private void CreateContents(List<AchievementTrophyItem> trophies)
        {
            // Rows are laid out from the top: row 1 starts at two thirds of the height, and each
            // later row moves down by one row height.
            float rowHeight = ContentSize.Height / 3;
            float rowPosX = 0; 
            float rowPosY = ContentSize.Height - rowHeight;
            
            List<AchievementTrophyItem> achievements = trophies.Where((t) => !t.IsSpecial).ToList();

            List<AchievementTrophyItem> achievementsRow1 = new List<AchievementTrophyItem>();
            // Non-special trophies beyond the tenth and special ones beyond the fifth are not
            // shown.
            for (int i = 0; i < achievements.Count && i < 5; i++)
            {
                achievementsRow1.Add(achievements[i]);
            }
            CreateTrophyRow(achievementsRow1, rowPosX, rowPosY, rowHeight); rowPosY -= rowHeight;

            List<AchievementTrophyItem> achievementsRow2 = new List<AchievementTrophyItem>();
            for (int i = 5; i < achievements.Count && i < 10; i++)
            {
                achievementsRow2.Add(achievements[i]);
            }
            CreateTrophyRow(achievementsRow2, rowPosX, rowPosY, rowHeight); rowPosY -= rowHeight;

            List<AchievementTrophyItem> specialAchievements = trophies.Where((t) => t.IsSpecial).ToList();
            List<AchievementTrophyItem> specialAchievementsRow3 = new List<AchievementTrophyItem>();
            for (int i = 0; i < specialAchievements.Count && i < 5; i++)
            {
                specialAchievementsRow3.Add(specialAchievements[i]);
            }
            CreateTrophyRow(specialAchievementsRow3, rowPosX, rowPosY, rowHeight);
        }

        private void CreateTrophyRow(List<AchievementTrophyItem> trophies, float x, float y, float h)
        {
            float w = ContentSize.Width;

            // Every row draws its shelf strip, even when its trophy list is empty; the strip fills
            // the bottom 30% of the row.
            float rowBgH = h * 0.3f;
            CCSprite sprTrophyHolder = new CCSprite(UIHelper.CI("achievements/ach-trophy-holder"));
            sprTrophyHolder.ScaleX = w / sprTrophyHolder.ContentSize.Width;
            sprTrophyHolder.ScaleY = rowBgH / sprTrophyHolder.ContentSize.Height;
            sprTrophyHolder.AnchorPoint = new CCPoint(0, 0);
            sprTrophyHolder.Position = new CCPoint(x, y);
            this.AddChild(sprTrophyHolder);

            // The width minus a 3% margin on each side is split into five slots. For example, w
            // 500 gives slots of 94 and icons up to 103.4 wide, so neighbouring icons may overlap
            // slightly.
            float trophyPaddingHoriz = (w - w * 0.06f) / 5;
            float trophyPaddingVert = trophyPaddingHoriz * 1.1f;
            float trophyH = h * 0.75f;
            // Icons sit 18% up the row, inside the shelf strip, and start after the 3% left
            // margin.
            y += h * 0.18f;
            x += w * 0.03f;
            foreach (AchievementTrophyItem trophy in trophies)
            {
                CCSprite sprTrophyIcon = new CCSprite(UIHelper.CI("achievements/" + trophy.ImageName));
                // A uniform scale picks the tighter of the width and height limits, keeping the
                // icon's aspect ratio.
                sprTrophyIcon.Scale = Math.Min(
                    trophyPaddingVert / sprTrophyIcon.ContentSize.Width,
                    trophyH / sprTrophyIcon.ContentSize.Height
                );

                sprTrophyIcon.AnchorPoint = new CCPoint(0, 0);
                sprTrophyIcon.Position = new CCPoint(x, y);
                this.AddChild(sprTrophyIcon);
                x += trophyPaddingHoriz;
            }
        }
        
    }
}
