/*
 * Scene that hosts a single HelpLayer and hands it the back button. It returns false when there is
 * no child or anything throws.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Help
{
	public class HelpScene : BaseScene
	{
		public HelpScene () : base(new HelpLayer ())
		{
		}

		public override bool BackButtonPressed()
		{
			try {
				if (this.ChildrenCount > 0) {
					var layer = (HelpLayer)this.Children [0];

					return layer.BackButtonPressed ();
				}
			} catch {
			}

			return false;
		}
	}
}
