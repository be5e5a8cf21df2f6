/*
 * Lays out trophies in three equal-height rows stacked from the top. The first two rows take up to
 * ten non-special trophies, five per row in list order, and the third row takes up to five special
 * ones; any further trophies are not drawn. CreateTrophyRow puts a holder strip along the bottom
 * 30% of each row, then places the row's trophies left to right, each in a fifth of the width
 * inside 3% side margins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Achievements
{

	public class AchievementsTrophiesPanel : CCNode
	{

		public AchievementsTrophiesPanel(List<Engine.Achievements.AchievementTrophyItem> trophies, float w, float h, float x, float y) {
			ContentSize = new CCSize(w, h);
			AnchorPoint = new CCPoint(0, 1);
			Position = new CCPoint(x, y);

			CreateContents(trophies);
		}

		void CreateContents(List<Engine.Achievements.AchievementTrophyItem> trophies) {
			// py is a row's bottom edge in local coordinates, starting at the top row and dropping
			// by rowh per row.
			var rowh = ContentSize.Height / 3;
			var y = 0f;

			var py = ContentSize.Height - rowh;
			var normalAch = trophies.Where(t => !t.IsSpecial).ToList();
			var list = new List<Engine.Achievements.AchievementTrophyItem>();
			for (int i = 0; i < normalAch.Count && i < 5; i++) {
				list.Add(normalAch[i]);
			}
			CreateTrophyRow(list, y, py, rowh);

			py -= rowh;
			list = new List<Engine.Achievements.AchievementTrophyItem>();
			for (int i = 5; i < normalAch.Count && i < 10; i++) {
				list.Add(normalAch[i]);
			}
			CreateTrophyRow(list, y, py, rowh);

			py -= rowh;
			var specialAch = trophies.Where(t => t.IsSpecial).ToList();
			list = new List<Engine.Achievements.AchievementTrophyItem>();
			for (int i = 0; i < specialAch.Count && i < 5; i++) {
				list.Add(specialAch[i]);
			}
			CreateTrophyRow(list, y, py, rowh);
		}

		void CreateTrophyRow(List<Engine.Achievements.AchievementTrophyItem> trophies, float x, float y, float h) {
			var w = ContentSize.Width;
			var holderh = h * 0.3f;
			var holderSl = new CCSprite(UIHelper.CI("achievements/ach-trophy-holder"));
			holderSl.ScaleX = w / holderSl.ContentSize.Width;
			holderSl.ScaleY = holderh / holderSl.ContentSize.Height;
			holderSl.AnchorPoint = new CCPoint(0, 0);
			holderSl.Position = new CCPoint(x, y);
			AddChild(holderSl);

			var tw = w - w * 0.06f;
			// With w = 512, the inner width is 481.28 and each slot is 96.256 wide. Trophy images
			// may be up to 10% wider than a slot (105.88), so neighbours can overlap.
			var tbw = tw / 5;
			var tiw = tbw * 1.1f;
			var tih = h * 0.75f;
			y += h * 0.18f;
			x += w * 0.03f;
			foreach (var t in trophies) {
				var tsl = new CCSprite(UIHelper.CI("achievements/" + t.ImageName));
				// Taking the smaller ratio fits the image inside tiw×tih while keeping its aspect
				// ratio.
				tsl.Scale = Math.Min(tiw / tsl.ContentSize.Width, tih / tsl.ContentSize.Height);
				tsl.AnchorPoint = new CCPoint(0, 0);
				tsl.Position = new CCPoint(x, y);
				AddChild(tsl);

				x += tbw;
			}
		}
	}
}
