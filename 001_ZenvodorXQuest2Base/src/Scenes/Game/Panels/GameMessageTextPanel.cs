using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameMessageTextPanel : CCNode
	{
		const float SHOW_TIME_SEC = 2.5f;
		
		string message;
		
		public GameMessageTextPanel(string message) : base() {
			this.message = message;
			CreateContents();
		}
		
		private void CreateContents() {
			var iwSize = CCDirector.SharedDirector.WinSize;
			
			float nodematiw = iwSize.Width;
			float nodematih = iwSize.Height * 0.06f;
			ContentSize = new CCSize(nodematiw, nodematih);
			AnchorPoint = new CCPoint(0.5f, 1f);
			Position = new CCPoint(iwSize.Width / 2, iwSize.Height);
			
			var textlblw = ContentSize.Width;
			var textlblh = ContentSize.Height * 0.90f;
			var line1lbl = new CCLabelBMFontFit(this.message, "fonts/std-main-font-export.fnt", textlblw, textlblh);
			line1lbl.AnchorPoint = new CCPoint(0.5f, 0.5f);
			line1lbl.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);						
			line1lbl.Color = new CCColor3B(247, 184, 14);
			AddChild(line1lbl);
			
			CreateOpeningEffect();
		}
		
		private void CreateOpeningEffect() {
			var iwSize = CCDirector.SharedDirector.WinSize;
			var posStart = new CCPoint(iwSize.Width / 2, iwSize.Height + ContentSize.Height);
			var posFinish = new CCPoint(iwSize.Width / 2, iwSize.Height);
			Position = posStart;			
			var moveAction1 = new CCMoveTo(0.5f, posFinish);
			var delayAction = new CCDelayTime(SHOW_TIME_SEC);
			var moveAction2 = new CCMoveTo(0.5f, posStart);
			var removeSelfAction = new CCRemoveSelf(true);
			var sequence = new CCSequence(moveAction1, delayAction, moveAction2, removeSelfAction);
			RunAction(sequence);
		}
	}
}
