using Cocos2D;
using Zenvodor.Common.Cocos2d.Screens;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Menus;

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
