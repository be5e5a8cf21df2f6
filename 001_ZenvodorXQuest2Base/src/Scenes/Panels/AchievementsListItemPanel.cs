/*
 * Draws one achievement row: a background stretched to the row size, the title, a description
 * below it, and a star on each side when the achievement is achieved. Children are placed around
 * the node's origin, which the list puts at the cell centre, so x = 0 is the row's horizontal
 * middle.
 */
using System;

using Cocos2D;

using Zenvodor.XQuest2Base.Common;

using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    public class AchievementsListItemPanel : CCNode
    {
        public AchievementsListItemPanel(AchievementListItem item, CCSize itemSize)
        {
            this.CreateContents(item, itemSize);
        }

        private void CreateContents(AchievementListItem item, CCSize itemSize)
        {
            // The background keeps its default centre anchor and no position, so it is centred on
            // the origin.
            this.ContentSize = itemSize;
            CCSprite bg = new CCSprite(UIHelper.CI(@"controls/quest-info-bg"));
            bg.ScaleX = this.ContentSize.Width / bg.ContentSize.Width;
            bg.ScaleY = this.ContentSize.Height / bg.ContentSize.Height;
            this.AddChild(bg);

            string title = item.Title;
            // A missing title or description is shown as "???".
            if (String.IsNullOrEmpty(title))
            {
                title = "???";
            }

            string descr = item.Description;
            if (String.IsNullOrEmpty(descr))
            {
                descr = "???";
            }

            float titleX = 0;
            // The title is centred, 60% of the width wide, with its top 38% of the height above
            // the centre.
            float titleY = this.ContentSize.Height * 0.38f;
            float titlew = this.ContentSize.Width * 0.6f;
            float titleh = this.ContentSize.Height * 0.25f;
            CCLabelBMFontFit labelTitle = new CCLabelBMFontFit(title,
                @"fonts/std-main-font-export.fnt",
                titlew, titleh);
            labelTitle.AnchorPoint = new CCPoint(0.5f, 1);
            labelTitle.Position = new CCPoint(titleX, titleY);
            labelTitle.Color = new CCColor3B(80,7,7);
            this.AddChild(labelTitle);

            // Stars sit 48% of the width left and right of the centre, both top-aligned 42% of the
            // height above it; their size is the smaller of 24% of the width and 36% of the
            // height, so a 600x150 row gives 54.
            if (item.IsAchieved)
            {
                //Draw insignias here
                titleX = -(this.ContentSize.Width * 0.48f);
                titlew = this.ContentSize.Width * 0.24f;
                titleh = this.ContentSize.Height * 0.36f;
                float starY = this.ContentSize.Height * 0.42f;

                var isize = Math.Min(titlew, titleh);

                CCSprite sp1 = new CCSprite(UIHelper.CI(@"controls/achievement-star"));
                sp1.Scale = isize / sp1.ContentSize.Width;
                sp1.AnchorPoint = new CCPoint(0, 1);
                sp1.Position = new CCPoint(titleX, starY);
                this.AddChild(sp1);

                titleX = this.ContentSize.Width * 0.48f;

                CCSprite sp2 = new CCSprite(UIHelper.CI(@"controls/achievement-star"));
                sp2.Scale = isize / sp2.ContentSize.Width;
                sp2.AnchorPoint = new CCPoint(1, 1);
                sp2.Position = new CCPoint(titleX, starY);
                this.AddChild(sp2);
            }

            titleX = 0;
            // The description's top starts below the title's rendered height plus a 15% gap, and
            // it may span 90% of the width.
            titleY -= labelTitle.ContentSizeInPixels.Height + this.ContentSize.Height*0.15f;
            titlew = this.ContentSize.Width * 0.9f;
            titleh = this.ContentSize.Height * 0.2f;
            CCLabelBMFontFit labelDescr = new CCLabelBMFontFit(descr,
                @"fonts/std-main-font-export.fnt",
                titlew, titleh);
            labelDescr.AnchorPoint = new CCPoint(0.5f, 1);
            labelDescr.Position = new CCPoint(titleX, titleY);
            labelDescr.Color = new CCColor3B(0, 0, 40);
            this.AddChild(labelDescr);
        }
    }
}
