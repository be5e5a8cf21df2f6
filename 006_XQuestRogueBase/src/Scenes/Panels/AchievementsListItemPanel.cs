/*
 * Builds one row of the achievements list around the node's origin. Sprites keep their default
 * anchor and labels use x = 0, so content is centred and y values run roughly from −height/2 to
 * +height/2. The title sits near the top and the description sits below it. Achieved items get a
 * star in each top corner.
 */
using System;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
	public class AchievementsListItemPanel : CCNode
	{

		public AchievementsListItemPanel(AchievementListItem item, CCSize itemSize) {
			CreateContents(item, itemSize);
		}

		void CreateContents(AchievementListItem item, CCSize itemSize) {
			ContentSize = itemSize;

			var bgSl = new CCSprite(UIHelper.CI("controls/list-item-bg"));
			bgSl.ScaleX = ContentSize.Width / bgSl.ContentSize.Width;
			bgSl.ScaleY = ContentSize.Height / bgSl.ContentSize.Height;
			AddChild(bgSl);

			var title = item.Title;
			// Null or empty text shows "???" so the label never receives an empty string.
			if (string.IsNullOrEmpty(title))
				title = "???";

			var desc = item.Description;
			if (string.IsNullOrEmpty(desc))
				desc = "???";

			var x = 0f;
			// The title's top edge sits at 36% of the height above the centre.
			var y = ContentSize.Height * (0.40f - 0.04f);
			var w = ContentSize.Width * 0.6f;
			var h = ContentSize.Height * 0.26f;
			var titleSl = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", w, h);
			titleSl.AnchorPoint = new CCPoint(0.5f, 1f);
			titleSl.Position = new CCPoint(x, y);
			titleSl.Color = new CCColor3B(230, 200, 20);
			AddChild(titleSl);

			if (item.IsAchieved) {
				// The stars sit at ±48% of the width with opposite anchors, so both lie inside the
				// row's edges; each uses the smaller of 24% width and 44% height as its size.
				x = -ContentSize.Width * 0.48f;
				w = ContentSize.Width * 0.24f;
				h = ContentSize.Height * 0.44f;
				y = ContentSize.Height * 0.42f;
				var size = Math.Min(w, h);
				var tsl = new CCSprite(UIHelper.CI("controls/achievement-star"));
				tsl.Scale = size / tsl.ContentSize.Width;
				tsl.AnchorPoint = new CCPoint(0, 1);
				tsl.Position = new CCPoint(x, y);
				AddChild(tsl);

				x = ContentSize.Width * 0.48f;
				var tsr = new CCSprite(UIHelper.CI("controls/achievement-star"));
				tsr.Scale = size / tsr.ContentSize.Width;
				tsr.AnchorPoint = new CCPoint(1, 1);
				tsr.Position = new CCPoint(x, y);
				AddChild(tsr);
			}

			x = 0;
			// The description follows the title's actual rendered height plus a 6% gap, so a
			// shrunk title pulls it up.
			y -= titleSl.ContentSizeInPixels.Height + ContentSize.Height * 0.06f;
			w = ContentSize.Width * 0.9f;
			h = ContentSize.Height * 0.23f;
			var descSl = new CCLabelBMFontFit(desc, "fonts/std-main-font-export.fnt", w, h);
			descSl.AnchorPoint = new CCPoint(0.5f, 1f);
			descSl.Position = new CCPoint(x, y);
			descSl.Color = new CCColor3B(200, 200, 200);
			AddChild(descSl);
		}
	}

}
