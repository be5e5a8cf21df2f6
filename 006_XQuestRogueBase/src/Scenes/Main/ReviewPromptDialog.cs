/*
 * Shows a dialog that asks the player to review the game and records the answer in Result for the
 * caller to read once the dialog closes. CreateContent lays out a wide OK button above a row of
 * two smaller No and Later buttons, with a wrapped prompt text near the top. Each tap handler sets
 * Result and closes the dialog.
 */
using SystemD=System.Diagnostics;
using A=System;

using Cocos2D;

using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
	public class ReviewPromptDialog:BaseDialog
	{
		#region Attributes
		/// <summary>
		/// 1=OK, 2=No, 0=Later
		/// </summary>
		public int Result { get;set; }
		
		private CDControlButton btnOK;
		private CDControlButton btnNo;
		private CDControlButton btnLater;
		#endregion
		
		public ReviewPromptDialog ():base()
		{
			// Starting at 0 means that a close which goes through none of the three button
			// handlers reads as Later.
			this.Result = 0;
		}

		/// <summary>
		/// A touch counts as inside only when it hits the close button or one of the three answer
		/// buttons. The null checks cover touches that arrive before CreateContent has built the
		/// buttons.
		/// </summary>
		protected override bool IsTouchInsideDialog(CCTouch touch) {
			if(btnCloseDialog!=null && btnCloseDialog.IsTouchInside(touch)) return true;
			if(btnOK!=null && btnOK.IsTouchInside(touch)) return true;
			if(btnNo!=null && btnNo.IsTouchInside(touch)) return true;
			if(btnLater!=null && btnLater.IsTouchInside(touch)) return true;

			return false;
		}

		protected override void CreateContent () {
			#region Buttons
			//OK button
			float wButton=DialogPanel.ContentSize.Width*0.4f;
			// The small buttons are 70% of the OK button. For a 400x300 panel: OK is 160x60,
			// No/Later are 112x42, and the OK centre y is 36+42+0+30 = 108.
			float hButton=DialogPanel.ContentSize.Height*0.2f;
			float wBtnNo=wButton*0.7f;
			float hBtnNo=hButton*0.7f;
			float wPadding=DialogPanel.ContentSize.Width*0.015f;
			float hPadding=0;
			float y=DialogPanel.ContentSize.Height*0.12f+hBtnNo+hPadding+hButton/2f;
			float x=DialogPanel.ContentSize.Width/2f;
			this.btnOK=UIHelper.CreateFixedSizeButton("controls/button-std",
			                                                                wButton, hButton, x, y, XRes.mainReviewPromptOK);
			btnOK.OnButtonTap += btnOK_OnButtonTap;
			DialogPanel.AddChild(btnOK);
			
			//No
			y-=(hBtnNo/2f+hPadding+hButton/2f);
			// No and Later sit either side of the centre with a gap of 2*wPadding. In the example
			// they land at 200-56-6 = 138 and 200+56+6 = 262.
			x=DialogPanel.ContentSize.Width/2f-wBtnNo/2f-wPadding;
			this.btnNo=UIHelper.CreateFixedSizeButton("controls/button-std",
			                                          wBtnNo, hBtnNo, x, y, XRes.mainReviewPromptNO);
			btnNo.OnButtonTap += btnNo_OnButtonTap;
			DialogPanel.AddChild(btnNo);
			
			//Later
			x=DialogPanel.ContentSize.Width/2f+wBtnNo/2f+wPadding;
			this.btnLater=UIHelper.CreateFixedSizeButton("controls/button-std", 
			                                              wBtnNo, hBtnNo, x, y, XRes.mainReviewPromptLater);
			btnLater.OnButtonTap += btnLater_OnButtonTap;
			DialogPanel.AddChild(btnLater);
			#endregion
			#region Contents
			float wLabels=DialogPanel.ContentSize.Width*0.8f;
			float yTop=DialogPanel.ContentSize.Height*0.2f;
			wPadding=DialogPanel.ContentSize.Width*0.1f;
			
			//Calculate the font scale based on a sample text line
			var style=new CCLabelBMFont(new string('A', 4)+new string('a', 30), "fonts/std-spaced-font-export.fnt");
			// The sample line of 34 characters is measured at natural size, so the scale makes a
			// line of about that length fill 80% of the panel width.
			float scale=wLabels/style.ContentSize.Width;

			//Create the text which asks to review the game
			var localRecord=new CCLabelBMFont(UIHelper.FormatStringForUI(XRes.mainReviewPrompt), "fonts/std-spaced-font-export.fnt", wLabels, CCTextAlignment.Center);
			localRecord.Scale=scale;
			// The label is anchored at its top centre, so its top edge sits 20% of the height
			// below the top of the panel and the text grows downward.
			localRecord.AnchorPoint=new CCPoint(0.5f, 1);
			localRecord.Position=new CCPoint(DialogPanel.ContentSize.Width/2f, DialogPanel.ContentSize.Height-yTop);
			DialogPanel.AddChild(localRecord);
			#endregion
		}
		
		#region Event Handlers
		void btnLater_OnButtonTap(object sender)
		{
			Result=0;
			Close(true);
		}
		
		
		void btnNo_OnButtonTap(object sender)
		{
			Result=2;
			Close(true);
		}

		void btnOK_OnButtonTap(object sender)
		{
			Result=1;
			Close(true);
		}
		#endregion
	}
}
