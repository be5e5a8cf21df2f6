/*
 * A confirmation dialog built on BaseDialog, showing either Cancel and Confirm or Confirm alone.
 * The text is formatted once in the constructor. CreateContent places the buttons near the bottom
 * of DialogPanel and a centered black message above them. Confirm calls Close(true) and Cancel
 * calls Close(false); both handlers are virtual so subclasses can change them.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Common
{
	public class ConfirmDialog : BaseDialog
	{
		bool showConfirmOnly;

		/// <summary>
		/// This is the length of a run of 'a' characters whose rendered width sets the message
		/// scale, so a larger count gives smaller text. Values of zero or less fall back to 30.
		/// </summary>
		int testCharsCount;

		CDControlButton btnConfirm;

		CDControlButton btnCancel;

		public string Text
		{
			get;
			set;
		}

		public ConfirmDialog(string text) : this(text, 30)
		{
		}

		public ConfirmDialog(string text, int testCharsCount) : this(text, testCharsCount, false)
		{
		}

		public ConfirmDialog(string text, int testCharsCount, bool showConfirmOnly)
		{
			Text = XQHelper.FormatForPanel(text);
			this.testCharsCount = testCharsCount;
			this.showConfirmOnly = showConfirmOnly;
			// Turns the platform newline sequence into single '\n' characters.
			if (Text != null) Text = Text.Replace(Environment.NewLine, new string ('\n', 1));
		}

		/// <summary>
		/// Only touches on the buttons, including the close button from BaseDialog, count as inside
		/// the dialog.
		/// </summary>
		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			return (btnConfirm != null && btnConfirm.IsTouchInside(touch)) ||
				(btnCancel != null && btnCancel.IsTouchInside(touch)) || 
				(btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch));
		}

		protected override void CreateContent()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			// btnsY is passed as the button height: the larger of 12% of screen height and 17% of
			// panel height. btnX is passed as the vertical position: 12% of panel height plus half
			// that button height.
			var btnHeight = winSize.Height * 0.12f;
			var btnWidth = DialogPanel.ContentSize.Width * 0.32f;
			var btnsY = Math.Max(btnHeight, DialogPanel.ContentSize.Height * 0.17f);
			var btnMargin = DialogPanel.ContentSize.Width * 0.015f;

			var btnX = DialogPanel.ContentSize.Height * 0.12f + btnsY / 2f;

			if (showConfirmOnly) {
				var cx = DialogPanel.ContentSize.Width / 2f;
				btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnsY, cx, btnX, XQuest2Base.Res.Strings.XRes.stdConfirm);
				btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
				// In Cocos2D a lower touch priority value receives touches first, so a value near
				// Int32.MinValue lets these buttons win over layers underneath.
				btnConfirm.TouchPriority = Int32.MinValue + 2;
				DialogPanel.AddChild(btnConfirm);
			} else {
				// The buttons sit symmetrically about the panel center, Cancel on the left and
				// Confirm on the right. The gap between them is twice btnMargin, which is 3% of
				// the panel width.
				var cx = DialogPanel.ContentSize.Width / 2f - btnWidth / 2f - btnMargin;
				btnCancel = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnsY, cx, btnX, XQuest2Base.Res.Strings.XRes.stdCancel);
				btnCancel.OnButtonTap += btnCancel_OnButtonTap;
				btnCancel.TouchPriority = Int32.MinValue + 2;
				DialogPanel.AddChild(btnCancel);

				cx = DialogPanel.ContentSize.Width / 2f + btnWidth / 2f + btnMargin;
				btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnsY, cx, btnX, XQuest2Base.Res.Strings.XRes.stdConfirm);
				btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
				btnConfirm.TouchPriority = Int32.MinValue + 2;
				DialogPanel.AddChild(btnConfirm);
			}

			var lblWidth = DialogPanel.ContentSize.Width * 0.8f;
			var lblHeight = DialogPanel.ContentSize.Height * 0.2f;
			btnMargin = DialogPanel.ContentSize.Width * 0.1f;

			// The scale makes testCharsCount 'a' characters span 80% of the panel width. The same
			// scale is applied to the wrapped message.
			var testString = new string('a', testCharsCount > 0 ? testCharsCount : 30);

			var labelTestSize = new CCLabelBMFont(testString, "fonts/std-spaced-font-export.fnt");
			var scale = lblWidth / labelTestSize.ContentSize.Width;

			var messageLabel = new CCLabelBMFont(UIHelper.FormatStringForUI(Text), "fonts/std-spaced-font-export.fnt", lblWidth, CCTextAlignment.Center);
			messageLabel.Scale = scale;
			messageLabel.AnchorPoint = new CCPoint(0.5f, 1f);
			// The message's top edge sits 20% of the panel height below the panel's top.
			messageLabel.Position = new CCPoint(DialogPanel.ContentSize.Width / 2f, DialogPanel.ContentSize.Height - lblHeight);
			messageLabel.Color = new CCColor3B(0, 0, 0);
			DialogPanel.AddChild(messageLabel);
		}

		protected virtual void btnCancel_OnButtonTap(object sender)
		{
			Close(false);
		}

		protected virtual void btnConfirm_OnButtonTap(object sender)
		{
			Close(true);
		}
	}
}
