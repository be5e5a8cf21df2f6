/*
 * Builds the help screen: a background and title bar, a subtitle, and a two-column grid of
 * buttons, one per help topic code. Each button's Tag holds its index into helpCodes, so a tap
 * maps back to its topic code and opens a GameHelpPanel for it. The open panel is kept in helpPnl
 * until the panel raises PanelClosed. While it is set, the back button closes the panel instead of
 * leaving the screen. HelpScene reaches this layer through BackButtonPressed.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Help
{
	public class HelpLayer : BaseTitleBarLayer
	{
		private List<string> helpCodes;
		GameHelpPanel helpPnl;

		public HelpLayer ()
		{
			this.CreateBackground ();
			this.CreateStdTitleBar (true);
			this.CreateStdTitleLabel (XRes.helpTitle);
			this.CreateContents ();
		}

		public override void OnBackButtonTap (object sender)
		{
			// BackButtonPressed returns true when it closed an open help panel, so the base back
			// behaviour runs only when no panel is showing.
			if (!this.BackButtonPressed ()) {
				base.OnBackButtonTap (sender);
			}
		}

		public bool BackButtonPressed()
		{
			// helpPnl is cleared only by helpPnl_PanelClosed. Until the panel raises that event,
			// every back press goes to the panel.
			if (this.helpPnl != null) {
				this.helpPnl.Close ();
				return true;
			}
			return false;
		}

		private void CreateContents()
		{
			this.CreateSubtitle ();

			this.CreateButtonsPanel ();
		}

		private void CreateSubtitle ()
		{
			var wsize = CCDirector.SharedDirector.WinSize;
			var w = wsize.Width * 0.7f;
			var h = wsize.Height * 0.04f;
			var labelX = wsize.Width / 2f;
			// The label is anchored at its top centre, so 96% of the usable height marks its top
			// edge. Its box is 70% of the window width by 4% of the window height.
			var labelY = this.GetUsableHeight () * 0.96f;

			var label = new CCLabelBMFontFit (XRes.helpSubtitle, "fonts/std-main-font-export.fnt", w, h);
			label.Position = new CCPoint (labelX, labelY);
			label.AnchorPoint = new CCPoint (0.5f, 1f);
			label.Color = new CCColor3B (230, 230, 230);
			this.AddChild (label);
		}

		private void CreateButtonsPanel()
		{
			// Button order and Tag values both follow this list, so its order decides both the
			// grid layout and which topic each button opens.
			this.helpCodes = new List<string> ();

			helpCodes.Add ("modes");

			helpCodes.Add ("gamestart1");
			helpCodes.Add ("gamestart2");
			helpCodes.Add ("gamestart3");

			helpCodes.Add ("searchitems");
			helpCodes.Add ("searchroom");
			helpCodes.Add ("chardetails");

			helpCodes.Add ("attack1");
			helpCodes.Add ("attack2");

			helpCodes.Add ("items");

			int cols = 2;
			int rows = 5;

			var wsize = CCDirector.SharedDirector.WinSize;
			float colSpacing = wsize.Width * 0.02f;
			float rowSpacing = wsize.Height * 0.03f;

			// Example for a 1000x600 window: colSpacing 20, w = (900 - 20) / 2 = 440; rowSpacing
			// 18, h = (420 - 4 * 18) / 5 = 69.6.
			float w = (wsize.Width * 0.9f - colSpacing * (cols - 1)) / cols;
			float listHeight = wsize.Height * 0.7f;
			float h = (listHeight - rowSpacing * (rows - 1)) / rows;

			// With the same numbers, x0 = 50 + 220 = 270. The second column sits at 270 + 440 + 20
			// = 730, and each button is positioned by its centre.
			float x0 = wsize.Width * 0.05f + w / 2f;
			float x = x0;
			float y = this.GetUsableHeight () * 0.88f - h / 2f;

			var labels = new List<CCNode> ();

			for (int i = 0; i < this.helpCodes.Count; i++) {
				var btn = UIHelper.CreateFixedSizeButton ("controls/button-std", w, h, x, y, this.GetHelpTitle(this.helpCodes[i]));
				btn.Tag = i;
				btn.OnButtonTap += this.btn_OnButtonTap;
				this.AddChild (btn);

				labels.Add (btn.TitleLabel);

				x += w + colSpacing;
				// After every second button, x returns to the first column and y drops one row.
				// Ten codes fill exactly the five rows.
				if ((i + 1) % cols == 0) {
					x = x0;
					y -= h + rowSpacing;
				}
			}

			// Every title label is gathered and passed to NormalizeScales in one call.
			UIHelper.NormalizeScales(labels.ToArray());
		}

		private void btn_OnButtonTap (object sender)
		{
			try
			{
				var btn = (CCNode)sender;
				// Tag was set to the button's index in CreateButtonsPanel, which is how the tap
				// finds its topic code.
				var helpCode = this.helpCodes[btn.Tag];

				this.helpPnl = new GameHelpPanel (helpCode, 10f, 94f, 80f, 84f);
				this.helpPnl.PanelClosed += this.helpPnl_PanelClosed;
				// Z-order 100 draws the panel above the buttons and labels, which were added at
				// the default order.
				this.AddChild (this.helpPnl, 100);
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		private void helpPnl_PanelClosed (string obj)
		{
			this.helpPnl = null;
		}

		private string GetHelpTitle(string helpCode)
		{
			const string TITLE = "help_title_";
			string title = "";
			try {
				// The resource key is "help_title_" plus the code, e.g. "help_title_modes". Any
				// lookup exception is swallowed, and a null or empty result becomes "???".
				title = XHelpRes.ResourceManager.GetString (TITLE + helpCode, XHelpRes.Culture);
			} catch {
			}

			if (string.IsNullOrEmpty (title)) {
				title = "???";
			}

			return title;
		}
	}
}
