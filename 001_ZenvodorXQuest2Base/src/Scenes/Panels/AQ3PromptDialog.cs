/*
 * A BaseDialog subclass that shows the dlg-aq3 background with one fixed-size download button,
 * whose tap closes the dialog. It registers for targeted touches at a very high priority and
 * swallows them. Hit-testing counts only this button and the inherited close button as inside the
 * dialog.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class AQ3PromptDialog : BaseDialog
	{
		CDControlButton btnGetGame;

		public AQ3PromptDialog ()
			: base ()
		{
		}

		protected override string GetBackgroundFileName ()
		{
			return UIHelper.CI ("controls/dlg-aq3");
		}

		protected override bool IsTouchInsideDialog (CCTouch touch)
		{
			try
			{
				// A button that has not been created yet is skipped, and any exception during
				// hit-testing falls through to false.
				return (btnGetGame != null && btnGetGame.IsTouchInside (touch))
                    || (btnCloseDialog != null && btnCloseDialog.IsTouchInside (touch));
			}
			catch
			{
			}
			return false;
		}

		public override void RegisterWithTouchDispatcher ()
		{
			// In cocos2d, lower priority values receive touches first, and true makes this dialog
			// swallow the touches it claims.
			CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate (this, int.MinValue + 5, true);
		}

		protected override void CreateContent ()
		{
			TouchEnabled = true;
			TouchPriority = 5;
			var csDialog = DialogPanel.ContentSize;
			var cxCell = csDialog.Width / 2.0f;
			var cyCell = (csDialog.Height * 0.83f);
			var cxButton = csDialog.Width * 0.74f;
			var cyButton = csDialog.Height * 0.6f;
			// These assignments set the final layout. For a 300x200 panel, cyButton is 40, cyCell
			// is 20 + 20 = 40, cxButton is 240 and cxCell is 150.
			cyButton = csDialog.Height * 0.2f;
			cyCell = csDialog.Height * 0.1f + cyButton / 2.0f;
			cxButton = csDialog.Width * 0.8f;
			cxCell = csDialog.Width * 0.5f;
			btnGetGame = UIHelper.CreateFixedSizeButton ("controls/button-std", cxButton, cyButton, cxCell, cyCell, XRes.aqaDownload);
			btnGetGame.OnButtonTap += btnGetGame_OnButtonTap;
			DialogPanel.AddChild (btnGetGame);
		}

		void btnGetGame_OnButtonTap (object sender)
		{
			// The download button's handler does nothing here except close the dialog.
			Close (true);
		}

	}
}
