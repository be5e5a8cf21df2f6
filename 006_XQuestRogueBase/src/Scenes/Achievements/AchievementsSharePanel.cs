/*
 * Composes the off-screen image used for sharing: a background stretched to the requested size,
 * with the trophy panel placed on its left part.
 */
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Achievements
{
	public class AchievementsSharePanel : CCNode
	{

		public AchievementsSharePanel(List<Engine.Achievements.AchievementTrophyItem> trophies, float w, float h) {
			ContentSize = new CCSize(w, h);
			AnchorPoint = new CCPoint(0, 0);

			CreateContents(trophies);
		}

		void CreateContents(List<Engine.Achievements.AchievementTrophyItem> trophies) {
			var bgSl = new CCSprite(UIHelper.CI("backgrounds/bigbg-ach-share"));
			// Independent X and Y scales stretch the background exactly to w×h, ignoring its
			// aspect ratio.
			bgSl.ScaleX = ContentSize.Width / bgSl.ContentSize.Width;
			bgSl.ScaleY = ContentSize.Height / bgSl.ContentSize.Height;
			bgSl.AnchorPoint = new CCPoint(0, 0);
			bgSl.Position = new CCPoint(0, 0);
			AddChild(bgSl);




			// The trophy panel anchors top-left, so y marks its top edge; for 1280×720 it spans
			// 563.2×504 from (38.4, 648).
			var w = ContentSize.Width * 0.44f;
			var h = ContentSize.Height * 0.7f;
			var x = ContentSize.Width * 0.03f;
			var y = ContentSize.Height * 0.9f;
			var trophiesSl = new AchievementsTrophiesPanel(trophies, w, h, x, y);
			AddChild(trophiesSl);
		}
	}

}
