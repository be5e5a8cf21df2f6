/*
 * A toast banner that starts just above the top edge and slides into view over 0.4 s. After
 * displayLength seconds, counted from construction, it closes itself. Close slides it back up over
 * 0.3 s, waits 0.15 s, then removes the node. IsClosing makes repeated Close calls do nothing.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Common {
	public class ToastMessage : BaseLayer {
		public enum ToastMessageSizes { Normal, Small }

		public const float APPEAR_TIME_SEC = 0.4f;

		public const float DISAPPEAR_TIME_SEC = 0.3f;

		public const float DEF_DISPLAY_TIME_SEC = 3.0f;

		string message;

		public bool IsClosing { get; set; }

		public ToastMessage(string message, float displayLength, ToastMessageSizes toastSize) {
			this.message = XQHelper.FormatForPanel(message);
			CreateContents(toastSize);

			// This delay runs alongside the slide-in started in CreateContents, so the appear time
			// is part of displayLength.
			RunAction(new CCSequence(new CCDelayTime(displayLength), new CCCallFunc(AutoClose)));
		}

		public void CreateContents(ToastMessageSizes toastSize) {
			var winSize = CCDirector.SharedDirector.WinSize;

			// Normal toasts are 70% of screen width by 19% of height. Small ones are 40% by 16%.
			var toastW = winSize.Width / 100f * 70;
			var toastH = winSize.Height / 100f * 19;

			if (toastSize == ToastMessageSizes.Small) {
				toastW = winSize.Width / 100f * 40;
				toastH = winSize.Height / 100f * 16;
			}

			ContentSize = new CCSize(toastW, toastH);
			// The bottom-center anchor at the screen's top edge hides the toast at first. The move
			// below raises it by toastH so it becomes fully visible.
			AnchorPoint = new CCPoint(0.5f, 0);
			Position = new CCPoint(winSize.Width / 2, winSize.Height);

			var bg = new CCSprite(UIHelper.CI("backgrounds/bg-toast-std"));
			bg.ScaleX = toastW / bg.ContentSize.Width;
			bg.ScaleY = toastH / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0.5f, 0f);
			AddChild(bg);

			var lblWidth = toastW / 100f * 80;

			// The message scale makes 5 capitals, 25 lower-case letters and 5 spaces fill 80% of
			// the toast width.
			var testLab = new CCLabelBMFont(new string('A', 5) + new string('a', 25) + new string(' ', 5), "fonts/std-spaced-font-export.fnt");
			var scale = lblWidth / testLab.ContentSize.Width;

			// The message hangs from 94% of the toast height.
			var lblY = toastH * 0.94f;
			var lblX = 0f;

			var messageLabel = new CCLabelBMFont(message, "fonts/std-spaced-font-export.fnt", lblWidth, CCTextAlignment.Center);
			messageLabel.Scale = scale;
			messageLabel.AnchorPoint = new CCPoint(0.5f, 1f);
			messageLabel.Position = new CCPoint(lblX, lblY);
			messageLabel.Color = new CCColor3B(255, 200, 20);
			AddChild(messageLabel);

			var moveUp = new CCMoveTo(APPEAR_TIME_SEC, new CCPoint(winSize.Width / 2, winSize.Height - toastH));
			RunAction(moveUp);
		}

		void AutoClose() {
			try {
				StopAllActions();
			} catch { }
			Close();
		}

		public void Close() {
			if (!IsClosing) {
				IsClosing = true;

				var winSize = CCDirector.SharedDirector.WinSize;
				var movePanelDown = new CCMoveTo(DISAPPEAR_TIME_SEC, new CCPoint(winSize.Width / 2, winSize.Height));
				var delay = new CCDelayTime(0.15f);
				var cleanup = new CCCallFunc(DoClose);

				var sequence = new CCSequence(movePanelDown, delay, cleanup);
				RunAction(sequence);
			}
		}

		public void DoClose() {
			try {
				RemoveFromParentAndCleanup(true);
			} catch { }
		}
	}
}
