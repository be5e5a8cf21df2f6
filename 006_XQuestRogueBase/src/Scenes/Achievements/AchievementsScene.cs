/*
 * Scene holding an AchievementsLayer as its first child; it forwards the back button to that layer
 * and returns false on any failure.
 */
using Cocos2D;

using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Achievements
{

	public class AchievementsScene : BaseScene
	{

		public AchievementsScene()
			: base(new AchievementsLayer()) {
		}

		public override bool BackButtonPressed() {
			try {
				if (ChildrenCount > 0)
					return ((AchievementsLayer)Children[0]).BackButtonPressed();
			} catch {
			}

			return false;
		}
	}

}
