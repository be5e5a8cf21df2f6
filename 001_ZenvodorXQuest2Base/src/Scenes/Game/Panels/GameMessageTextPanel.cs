/*
 * Shows a one-line message across the top of the window in a strip 6% of its height, with golden
 * text filling 90% of the strip. The constructor builds the label and starts the animation, and
 * the panel removes itself afterwards.
 */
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
			var winSize = CCDirector.SharedDirector.WinSize;
			
			float contentWidth = winSize.Width;
			float contentHeight = winSize.Height * 0.06f;
			ContentSize = new CCSize(contentWidth, contentHeight);
			AnchorPoint = new CCPoint(0.5f, 1f);
			Position = new CCPoint(winSize.Width / 2, winSize.Height);
			
			var textWidth = ContentSize.Width;
			var textHeight = ContentSize.Height * 0.90f;
			var messageLbl = new CCLabelBMFontFit(this.message, "fonts/std-main-font-export.fnt", textWidth, textHeight);
			messageLbl.AnchorPoint = new CCPoint(0.5f, 0.5f);
			messageLbl.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);						
			messageLbl.Color = new CCColor3B(247, 184, 14);
			AddChild(messageLbl);
			
			CreateOpeningEffect();
		}
		
		private void CreateOpeningEffect() {
			var winSize = CCDirector.SharedDirector.WinSize;
			var posStart = new CCPoint(winSize.Width / 2, winSize.Height + ContentSize.Height);
			var posFinish = new CCPoint(winSize.Width / 2, winSize.Height);
			// The strip starts its own height above the window, slides down in 0.5 s, stays 2.5 s,
			// then slides back and removes itself, 3.5 s in all.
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
