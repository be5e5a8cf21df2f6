/*
 * A loading indicator sized from the given width and height, with a spinning icon at its center
 * and a status line below. The message defaults to XRes.onlineConnecting when null or empty.
 * StartLoading restarts the endless rotation of 15 degrees every 0.08 s and StopLoading halts it;
 * both swallow any exception.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Common {
	public class ServerLoadingPanel : CCNode {
		CCSprite loadingSprite;

		CCRepeatForever loadingAnim;

		public ServerLoadingPanel(float width, float height, string loadingMessage) {
			ContentSize = new CCSize(width, height);
			CreateContents(loadingMessage);
		}

		void CreateContents(string loadingMessage) {
			// The label is 70% of the width and 13% of the height, with its top edge at 35% of the
			// height. This puts it below the icon, which is scaled to 20% of the panel height and
			// centered.
			var lblWidth = ContentSize.Width / 100f * 70;
			var lblHeight = ContentSize.Height / 100f * 13;
			var lblY = ContentSize.Height / 100f * 35;

			if (String.IsNullOrEmpty(loadingMessage)) loadingMessage = XQuest2Base.Res.Strings.XRes.onlineConnecting;

			var lblStatus = new CCLabelBMFontFit(loadingMessage, "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
			lblStatus.Position = new CCPoint(ContentSize.Width / 2, lblY);
			lblStatus.AnchorPoint = new CCPoint(0.5f, 1f);
			lblStatus.Color = new CCColor3B(255, 255, 255);
			AddChild(lblStatus);

			lblWidth = ContentSize.Height / 100f * 20;

			loadingSprite = new CCSprite(UIHelper.CI("controls/server-loading-icon"));
			loadingSprite.Scale = lblWidth / loadingSprite.ContentSize.Width;
			loadingSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
			AddChild(loadingSprite);

			var rotAction = new CCRotateBy(0.08f, 15f);
			// One repeat action is stored and reused, and StartLoading stops all actions first, so
			// the sprite never runs it twice.
			loadingAnim = new CCRepeatForever(rotAction);
		}

		public void StartLoading() {
			try {
				loadingSprite.StopAllActions();
				loadingSprite.RunAction(loadingAnim);
			} catch { }
		}

		public void StopLoading() {
			try {
				loadingSprite.StopAllActions();
			} catch { }
		}
	}
}
