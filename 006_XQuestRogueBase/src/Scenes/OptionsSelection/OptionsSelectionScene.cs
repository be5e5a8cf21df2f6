/*
 * Scene that hosts an OptionsSelectionLayer and passes Back presses on to it. It returns false
 * when there is no child or when the cast fails.
 */
using Cocos2D;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.OptionsSelection
{
	public class OptionsSelectionScene:BaseScene
	{
		public OptionsSelectionScene () : base(new OptionsSelectionLayer())
		{
		}
		
		public override bool BackButtonPressed () {
			try {
				if(this.ChildrenCount>0)
					return ((OptionsSelectionLayer)this.Children[0]).BackButtonPressed();
			} catch {
			}
			
			return false;
		}
	}
}
