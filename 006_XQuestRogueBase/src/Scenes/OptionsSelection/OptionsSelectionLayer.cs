/*
 * Screen where the player picks one of two play modes, each shown as a panel with a title, an
 * icon, three explanatory lines and a Select button. Selecting writes the matching dice-less,
 * fast-movement and auto-end-turn settings, saves them, moves to hero selection and logs the
 * choice. A toggle in the top bar flips the remember-options setting; two overlapping buttons show
 * its state.
 */
using System;

using Cocos2D;

using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Logging;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.HeroSelection;

namespace Zenvodor.XQuestRogueBase.Scenes.OptionsSelection
{
	public class OptionsSelectionLayer:BaseTitleBarLayer
	{
		#region Attributes
		private CDControlButton btnRemember;
		private CDControlButton btnRememberSelected;
		#endregion
		
		public OptionsSelectionLayer ()
		{
			this.CreateBackground();
			// The title bar has to be created before CreateContents, which adds the remember
			// buttons to topbarPanel.
			this.CreateStdTitleBar(true, false, new ToolbarButton[0]);
			this.CreateStdTitleLabel(XRes.optionsSelectionTitle);
			this.CreateContents();
		}
		
		public override void OnEnterTransitionDidFinish () {
			base.OnEnterTransitionDidFinish ();
			
			// Runs after the entry transition, so any help for the "modes" topic appears over a
			// screen that has finished showing.
			CheckGameHelp("modes");
		}

		/// <summary>
		/// When the help panel is open, the back press closes it and reports the press as handled
		/// (true). Otherwise it returns false so the caller can handle it.
		/// </summary>
		public bool BackButtonPressed() {
			if(this.helpPanel!=null) {
				this.helpPanel.Close();
				return true;
			}
			
			return false;
		}

		#region UI creation
		private void CreateContents() {
			CCSize size=CCDirector.SharedDirector.WinSize;
			
			float padding=size.Width*0.06f;
			// Two panels with three equal gaps: for a width of 1000, padding is 60 and each panel
			// is 410. The panels start at x 60 and 530, which leaves 60 on the right.
			float w=(size.Width-padding*3f)/2f;
			float h=size.Height*0.74f;
			float x=padding;
			float y=size.Height*0.12f;
			
			//Option 0
			AddOptionsPanel(0, x, y, w, h);
			
			//Option 1
			x+=padding+w;
			AddOptionsPanel(1, x, y, w, h);
			
			//Information
			w=size.Width*0.8f;
			h=size.Height*0.04f;
			x=size.Width/2f;
			y=size.Height*0.04f;
			var lblInfo=new CCLabelBMFontFit(XRes.optSelInfo, "fonts/std-main-font-export.fnt", w, h);
			lblInfo.Color=new CCColor3B(200,200,200);
			lblInfo.AnchorPoint=new CCPoint(0.5f,0);
			lblInfo.Position=new CCPoint(x, y);
			AddChild(lblInfo);

			//Option to remember the choice
			w=size.Width*0.30f;
			h=size.Height*0.10f;
			float yTB=size.Height*TOPBAR_HEIGHT_PCT;
			// The button's right edge sits at 99% of the screen width, and its centre is half its
			// height below the top-bar height.
			x=size.Width*0.99f-w/2f;
			y=yTB-h*0.5f;

			this.btnRemember=UIHelper.CreateFixedSizeButton("controls/button-std",
			                                              w, h, x, y, XRes.optSelRemember);
			btnRemember.OnButtonTap+=btnRemember_OnButtonTap;
			topbarPanel.AddChild(btnRemember);
			
			// The selected-style button is placed at exactly the same spot. UpdateRememberSettings
			// keeps only one of the pair visible and enabled, and both call the same toggle
			// handler.
			this.btnRememberSelected=UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected",
			                                              w, h, x, y, XRes.optSelRemember);
			btnRememberSelected.OnButtonTap+=btnRemember_OnButtonTap;
			topbarPanel.AddChild(btnRememberSelected);
			
			UpdateRememberSettings();
		}
		
		private void UpdateRememberSettings() {
			this.btnRemember.Visible=this.btnRemember.Enabled=!XQContext.Settings.IsRememberOptions;
			// The selected button is always the opposite of the plain one, so it shows when
			// remember-options is on.
			this.btnRememberSelected.Visible=this.btnRememberSelected.Enabled=!this.btnRemember.Visible;
		}

		/// <summary>
		/// Mode 0 uses the optSel0 texts and the dice icon. Any other value uses the optSel1 texts
		/// and the action icon.
		/// </summary>
		private void AddOptionsPanel(int mode, float xPanel, float yPanel, float wPanel, float hPanel) {
			var pnl=new CCNode();
			pnl.ContentSize=new CCSize(wPanel, hPanel);
			pnl.AnchorPoint=new CCPoint(0, 0);
			pnl.Position=new CCPoint(xPanel, yPanel);
			AddChild(pnl);


			//Panel background
			var sprBackground=new CCSprite("controls/pnl-small");
			sprBackground.ScaleX=wPanel/sprBackground.ContentSize.Width;
			sprBackground.ScaleY=hPanel/sprBackground.ContentSize.Height;
			sprBackground.AnchorPoint=new CCPoint(0, 0);
			sprBackground.Position=new CCPoint(0, 0);
			pnl.AddChild(sprBackground);

			float w, h, x, y;
			
			w=wPanel*0.9f;
			h=hPanel*0.07f;
			x=wPanel/2f;
			y=hPanel*0.92f;
			//Title
			var lblTitle=new CCLabelBMFontFit(mode==0?XRes.optSel0Title:XRes.optSel1Title, "fonts/std-main-font-export.fnt", w, h);
			lblTitle.Color=new CCColor3B(237, 210, 28);
			lblTitle.AnchorPoint=new CCPoint(0.5f,1);
			lblTitle.Position=new CCPoint(x,y);
			pnl.AddChild(lblTitle);


			//Panel
			y-=h;
			y-=hPanel*0.02f;
			
			float hBanner=hPanel*0.4f;
			float wBanner=wPanel*0.9f;
			
			string ICON=mode==0?"controls/opt-dice":"controls/opt-action";
			var iconDice=new CCSprite(ICON);
			// Math.Min keeps the icon's aspect ratio while fitting it inside 90% of the panel
			// width and 40% of its height.
			iconDice.Scale=Math.Min(wBanner/iconDice.ContentSize.Width, hBanner/iconDice.ContentSize.Height);
			iconDice.AnchorPoint=new CCPoint(0.5f,1);
			iconDice.Position=new CCPoint(wPanel/2f, y);
			pnl.AddChild(iconDice);
			
			//Explanatory labels
			y-=hBanner;

			float hLblPanel=hPanel*0.2f;
			float hLbl=hLblPanel*0.08f;
			// The label area is 20% of the panel height, holding three rows and two gaps. Each gap
			// is 1.6% of the panel height and each row is (20%-3.2%)/3 = 5.6%.
			float hRow=(hLblPanel-hLbl*2)/3f;
			x=wPanel*0.13f;
			

			float wRow=wPanel*0.75f;
			var lblRow1=new CCLabelBMFontFit("- "+(mode==0?XRes.optSel0Row1:XRes.optSel1Row1),
			                                   "fonts/std-main-font-export.fnt", wRow, hRow);

			lblRow1.AnchorPoint=new CCPoint(0,1);
			lblRow1.Position=new CCPoint(x, y);
			pnl.AddChild(lblRow1);
			
			y-=hRow;
			y-=hLbl;
			var lblRow2=new CCLabelBMFontFit("- "+(mode==0?XRes.optSel0Row2:XRes.optSel1Row2),
			                                 "fonts/std-main-font-export.fnt", wRow, hRow);
			lblRow2.AnchorPoint=new CCPoint(0,1);
			lblRow2.Position=new CCPoint(x, y);
			pnl.AddChild(lblRow2);
			
			y-=hRow;
			y-=hLbl;
			var lblRow3=new CCLabelBMFontFit("- "+(mode==0?XRes.optSel0Row3:XRes.optSel1Row3),
			                                 "fonts/std-main-font-export.fnt", wRow, hRow);
			lblRow3.AnchorPoint=new CCPoint(0,1);
			lblRow3.Position=new CCPoint(x, y);
			pnl.AddChild(lblRow3);


			y-=hRow;
			y-=hLbl;
			
			#region Panel
			//Select button
			w=wPanel*0.7f;
			h=hPanel*0.15f;
			x=wPanel/2f;
			// The button is centred so that its bottom edge sits 5% of the panel height above the
			// panel's bottom.
			y=hPanel*0.05f+h/2f;
			var btnSelect=UIHelper.CreateFixedSizeButton("controls/button-std", 
			                                             w, h, x, y, XRes.stdSelect);
			// The tag carries the mode to btnSelect_OnButtonTap.
			btnSelect.Tag=mode;
			btnSelect.OnButtonTap+=btnSelect_OnButtonTap;
			pnl.AddChild(btnSelect);
			#endregion
		}
		#endregion

		#region Event Handlers
		void btnRemember_OnButtonTap(object sender)
		{
			try {
				// Flips the stored flag, saves it, then swaps which of the two buttons is shown.
				XQContext.Settings.IsRememberOptions=!XQContext.Settings.IsRememberOptions;
				XQContext.Settings.Save();

				UpdateRememberSettings();
			} catch(Exception xcp) {
				XQHelper.HandleCommonError(xcp, this, false);
			}
		}
		
		void btnSelect_OnButtonTap(object sender)
		{
			//Only allow one attempt at a time
			if(this.IsInTransition)
				return;
			
			int mode=0;
			try {
				mode=((CCNode)sender).Tag;
				
				// Mode 0 turns all three play flags off. Any other mode turns all three on.
				if(mode==0) {
					XQContext.Settings.IsDiceLess=false;
					XQContext.Settings.IsFastMovements=false;
					XQContext.Settings.IsAutoEndTurn=false;
				} else {
					XQContext.Settings.IsDiceLess=true;
					XQContext.Settings.IsFastMovements=true;
					XQContext.Settings.IsAutoEndTurn=true;
				}
				
				XQContext.Settings.Save();
			} catch(Exception xcp) {
				XQHelper.HandleCommonError(xcp, this, false);
			}
			
			// Each step has its own try block, so a failure while saving settings still lets
			// navigation to hero selection go ahead. A failure while logging is ignored.
			try {
				var scene=new HeroSelectionScene();
				
				NavigateTo(scene, false);
            } catch(Exception xcp) {
                XQHelper.HandleCommonError(xcp, this);
            }

			try {
				// If reading the tag failed, mode stays 0 and the event is logged as RPG.
				LogHelper.LogEvent("OPTIONS", "MODE_"+(mode==0?"RPG":"ACTION"));
			} catch {}
		}
		#endregion
	}
}
