/*
 * Settings dialog with one labelled on/off switch row per option (dice-less, fast movement, auto
 * end turn, music, sound). Each switch starts from XQContext.Settings. Every change is written
 * back to the settings and saved at once. The auto-end-turn row is shown only while dice-less is
 * on. Turning music on or off starts or stops it through the owning MainLayer.
 */
using D=System.Diagnostics;
using A=System;

using Cocos2D;

using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

using Zenvodor.Common.Services.Logging;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
	public class SettingsDialog:ConfirmDialog
	{
		/// <summary>
		/// Each tag is used both as the row index, which sets the vertical position, and as the Tag
		/// of that row's label and switch. The handlers and EnableAutoEndTurn find rows by these
		/// values.
		/// </summary>
		private const int TAG_DICELESS=0;
		private const int TAG_FAST_MOVE=1;
		private const int TAG_AUTO_END_TURN=2;
		private const int TAG_MUSIC=3;
		private const int TAG_SOUND=4;
		
		#region Attributes

		private CCControlSwitch swtSound;
		private CCControlSwitch swtMusic;
		private CCControlSwitch swtDiceLess;
		private CCControlSwitch swtFastMovements;
		private CCControlSwitch swtAutoEndTurn;

		private MainLayer parent;
		#endregion
		
		public SettingsDialog (MainLayer parent) : base(null, 25, true, XRes.settingsTitle)
		{
			this.parent=parent;
		}

		/// <summary>
		/// Any exception during the checks is swallowed and the touch is treated as inside. The
		/// auto-end-turn switch counts only while it is visible, because EnableAutoEndTurn hides
		/// it.
		/// </summary>
		protected override bool IsTouchInsideDialog(CCTouch touch) {
			try {
				if(base.IsTouchInsideDialog(touch))
					return true;

				if(swtDiceLess!=null && swtDiceLess.IsTouchInside(touch))
					return true;
				if(swtFastMovements!=null && swtFastMovements.IsTouchInside(touch))
					return true;
				if(swtAutoEndTurn!=null && swtAutoEndTurn.Visible && swtAutoEndTurn.IsTouchInside(touch))
					return true;
				if(swtMusic!=null && swtMusic.IsTouchInside(touch))
					return true;
				if(swtSound!=null && swtSound.IsTouchInside(touch))
					return true;

				return false;
			} catch {
			}
			return true;
		}

        protected override void CreateContent () {
			base.CreateContent();
			
			this.swtDiceLess=CreateSwitch(XRes.settingsDiceLess, TAG_DICELESS, XQContext.Settings.IsDiceLess);
			this.swtFastMovements=CreateSwitch(XRes.settingsFastMovement, TAG_FAST_MOVE, XQContext.Settings.IsFastMovements);
			this.swtAutoEndTurn=CreateSwitch(XRes.settingsAutoEndTurn, TAG_AUTO_END_TURN, XQContext.Settings.IsAutoEndTurn);
			this.swtMusic=CreateSwitch(XRes.settingsMusic, TAG_MUSIC, XQContext.Settings.IsMusicOn);
			this.swtSound=CreateSwitch(XRes.settingsSfx, TAG_SOUND, XQContext.Settings.IsSoundOn);

			// This must run after all the switches exist, because it dereferences swtAutoEndTurn.
			// It hides that row when dice-less is off.
			EnableAutoEndTurn(XQContext.Settings.IsDiceLess);
		}

		private CCControlSwitch CreateSwitch(string label, int idx, bool isOn) {
			return CreateSwitch(label, idx, isOn, null, null);
		}
		
		private CCControlSwitch CreateSwitch(string label, int idx, bool isOn, string lblOn, string lblOff) {
			float rowHeight=ContentRect.Size.Height*0.075f;
			float lblWidth=ContentRect.Size.Width*0.6f;
			float lblHeight=ContentRect.Size.Height*0.06f;
			float swHeightDesired=lblHeight*1.2f;
			float xLbl=ContentRect.MinX;
			float yLbl=ContentRect.MaxY-ContentRect.Size.Height*0.08f;
			// Rows are spaced rowHeight+lblHeight = 13.5% of the content height apart. Row 0
			// starts 8% below the top, and row 4 starts 8%+4*13.5% = 62% below the top.
			yLbl-=(rowHeight+lblHeight)*idx;
			
			//Create the label at left
			var lbl=new CCLabelBMFontFit(label, "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
			lbl.AnchorPoint=new CCPoint(0, 1);
			lbl.Position=new CCPoint(xLbl, yLbl);
			// The label gets the same tag as its switch so that EnableAutoEndTurn can hide both.
			lbl.Tag=idx;
			DialogPanel.AddChild(lbl);

			//Create the switch
			var swtOn=new CCSprite("extensions/switch-on");
			var swtOff=new CCSprite("extensions/switch-off");
			var swtThumb=new CCSprite("extensions/switch-thumb");
			var swtMask=new CCSprite("extensions/switch-mask");
			
			var sw=new CCControlSwitch(swtMask, swtOn, swtOff, swtThumb);
			
			float swScale=swHeightDesired/sw.ContentSize.Height;
			sw.Scale=swScale;
			sw.AnchorPoint=new CCPoint(0.5f, 0.5f);
			
			// This value is used as the vertical coordinate: the switch centre sits half a label
			// height below the label's top. The next value is used as the horizontal coordinate,
			// placing the switch against the right edge of the content rect.
			float xSw=yLbl-lbl.ContentSizeInPixels.Height/2;
			float ySw=ContentRect.MaxX-sw.ContentSizeInPixels.Width/2;
			
			sw.Position=new CCPoint(ySw, xSw);
			sw.Tag=idx;
			sw.SetOn(isOn);
			// All switches share valueChanged, which tells them apart by Tag.
			sw.AddTargetWithActionForControlEvents(this, valueChanged, CCControlEvent.ValueChanged);
			DialogPanel.AddChild(sw);

			return sw;
		}
		
		private void EnableAutoEndTurn(bool isEnabled) {
			try {
				this.swtAutoEndTurn.Visible=this.swtAutoEndTurn.Enabled=isEnabled;
				
				// Every panel child tagged TAG_AUTO_END_TURN is switched, which here is the label
				// and the switch of that row.
				foreach(CCNode ch in this.DialogPanel.Children) {
					if(ch.Tag==TAG_AUTO_END_TURN)
						ch.Visible=isEnabled;
				}
			} catch {
			}
		}
		#region Event Handlers
		public void valueChanged(object sender, CCControlEvent controlEvent) 
		{
			try {
				CCControlSwitch sw=(CCControlSwitch)sender;
				if(sw.Tag==TAG_DICELESS) {
					XQContext.Settings.IsDiceLess=sw.IsOn();
					// Turning dice-less off also forces auto end turn off in the settings. Either
					// way, the row's visibility follows the dice-less state.
					if(!XQContext.Settings.IsDiceLess) {//Auto-end-turn doesn't work in Dice mode
						XQContext.Settings.IsAutoEndTurn=false;
						EnableAutoEndTurn(false);
					} else {
						EnableAutoEndTurn(true);
					}
				} else if(sw.Tag==TAG_FAST_MOVE)
					XQContext.Settings.IsFastMovements=sw.IsOn();
				else if(sw.Tag==TAG_AUTO_END_TURN)
					XQContext.Settings.IsAutoEndTurn=sw.IsOn();
				else if(sw.Tag==TAG_MUSIC) {
					XQContext.Settings.IsMusicOn=sw.IsOn();
					if(XQContext.Settings.IsMusicOn) {
						parent.MusicPlay();
					} else {
						parent.MusicStop();
					}
				} else if(sw.Tag==TAG_SOUND)
					XQContext.Settings.IsSoundOn=sw.IsOn();
				
				// Every handled change is saved immediately, so there is no separate confirm step
				// for these values.
				XQContext.Settings.Save();
			} catch {
			}
		}
		#endregion
	}
}
