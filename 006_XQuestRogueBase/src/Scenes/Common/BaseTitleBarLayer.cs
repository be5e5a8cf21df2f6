/*
 * Extends the scene layer with a top bar of equally sized buttons and a centred page title.
 * CreateStdTitleBar fits an optional back button plus the given toolbar buttons into 80% of the
 * screen width and stores those buttons. Each toolbar button's node Tag holds its index.
 * btn_OnButtonTap uses that index to toggle selection and then call the virtual ToolbarButtonTap.
 * A single label scale, measured from sample text, is applied to every bar button so their
 * captions match.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Res;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
	public class BaseTitleBarLayer : BaseSceneLayer
	{
		/// <summary>
		/// Top bar z-order: drawn above background and default-order content.
		/// </summary>
		protected const int ZORDER_TOPBAR = 10;
		protected const float TOPBAR_HEIGHT_PCT = 0.14f;

		protected CCNode topbarPanel;

		protected ToolbarButton[] toolbarButtons;

		protected CDControlButton btnBackTitlebar;

		protected string customBackButtonText;


		public override void OnEnter ()
		{
			base.OnEnter ();

			UpdateTitlebarValues ();
		}

		protected void CreateStdTitleLabel(string title)
		{
			this.CreateStdTitleLabel (title, 0);
		}

		protected void CreateStdTitleLabel(string title, int zOrder)
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			// Title box is 58% of the width by 6% of the height, or 40% by 5% on 4:3 displays. The
			// label hangs from 97% of the screen height.
			float stdLabelW = winSize.Width * 0.58f;
			float stdLabelH = winSize.Height * 0.06f;
			float currX = winSize.Width / 2;
			float currY = winSize.Height * 0.97f;
			if (XQContext.IsDisplay43) {
				stdLabelW = winSize.Width * 0.4f;
				stdLabelH = winSize.Height * 0.05f;
			}

			CCLabelBMFontFit lbl = new CCLabelBMFontFit (title, "fonts/std-main-font-export.fnt", stdLabelW, stdLabelH);
			lbl.Color = new CCColor3B (247, 184, 14);
			lbl.AnchorPoint = new CCPoint (0.5f, 1f);
			lbl.Position = new CCPoint (currX, currY); 
			this.AddChild (lbl, zOrder+1);

			// decorative text footer
			currY -= stdLabelH * 0.7f;
			stdLabelH = stdLabelH / 2;
			stdLabelW = lbl.ContentSizeInPixels.Width * 1.1f;
			CCSprite bgLabel = new CCSprite (UIHelper.CI ("controls/page-title-bg"));
			bgLabel.ScaleY = stdLabelH / bgLabel.ContentSize.Height;
			bgLabel.ScaleX = stdLabelW / bgLabel.ContentSize.Width;
			bgLabel.AnchorPoint = new CCPoint (0.5f, 1f);
			bgLabel.Position = new CCPoint (currX, currY);
			this.AddChild (bgLabel, zOrder);
		}

		protected void CreateStdTitleBar(bool addBackButton)
		{
			this.CreateStdTitleBar (addBackButton, false, new ToolbarButton[0]);
		}

		protected void CreateStdTitleBar(bool addBackButton, bool addGold, params ToolbarButton[] toolbarButtons)
		{
			this.toolbarButtons = toolbarButtons;

			CCSize winSize = CCDirector.SharedDirector.WinSize;

			// The back button counts as one slot alongside the toolbar buttons.
			int buttonsCount = (addBackButton == true) ? 1 : 0;
			if (toolbarButtons != null)
			{
				buttonsCount += toolbarButtons.Length;
			}

			float topbarH = winSize.Height * TOPBAR_HEIGHT_PCT;
			float header_view_w_pct = 0.80f;
			float header_btnsgap_x_pct = 0.01f;

			// Buttons share 80% of the width minus 1% gaps, capped at a quarter of that space (a
			// third with addGold). Example: width 1000, back plus two buttons: 800 - 2*10 = 780;
			// 780/3 = 260, cap 780/4 = 195, so each button is 195 wide.
			float wideButton = System.Math.Min((winSize.Width * header_view_w_pct - (buttonsCount - 1) * (winSize.Width * header_btnsgap_x_pct))
				/ (addGold ? 3 : 4), (winSize.Width * header_view_w_pct - (buttonsCount - 1) * (winSize.Width * header_btnsgap_x_pct))
				/ buttonsCount);
			float hih_button = winSize.Height * 0.1f;

			topbarPanel = new CCNode ();
			topbarPanel.ContentSize = new CCSize (winSize.Width, topbarH);
			topbarPanel.AnchorPoint = new CCPoint(0, 1);
			topbarPanel.Position = new CCPoint(0, winSize.Height);
			this.AddChild (topbarPanel, ZORDER_TOPBAR);

			// The first button centre sits half a button from a 0.5% left margin. currY centres
			// buttons half a button height below the bar top.
			float currX = winSize.Width * 0.005f + wideButton / 2;
			float currY = topbarH - hih_button * 0.5f;

			float titleLabelsScale = this.GetLabelScale (wideButton, hih_button, toolbarButtons);

			// Z-orders count down from 100, so earlier buttons draw above later ones.
			int ordinal = 100;

			if (addBackButton)
			{
                btnBackTitlebar = UIHelper.CreateFixedSizeButton("controls/button-std",
                     wideButton, hih_button, currX, currY, (String.IsNullOrEmpty(customBackButtonText)) ? XRes.stdBack : customBackButtonText, 0, false, titleLabelsScale);

                btnBackTitlebar.OnButtonTap += OnBackButtonTap;

				topbarPanel.AddChild (btnBackTitlebar, ordinal--);
				currX += wideButton+(winSize.Width*header_btnsgap_x_pct); //adding buttons space
			}

			if (toolbarButtons != null)
			{
				for (int i = 0; i < toolbarButtons.Length; i++)
				{
					var btn = UIHelper.CreateFixedSizeButton("controls/button-std",
						wideButton, hih_button, currX, currY, toolbarButtons[i].Text, 0, false, titleLabelsScale);
					// The tag carries the array index that btn_OnButtonTap uses to find the
					// ToolbarButton.
					btn.Tag = i;
					btn.OnButtonTap += btn_OnButtonTap;

					topbarPanel.AddChild (btn, ordinal--);
					currX += wideButton+(winSize.Width*header_btnsgap_x_pct); //adding buttons space
				}
			}
		}

		protected void SetToolbarButtonSelected(int idx)
		{
			// Marks only idx as selected and clears all others, so toggle buttons behave as a
			// single-choice group.
			for (int i = 0; i < this.toolbarButtons.Length; i++)
			{
				this.toolbarButtons [i].SetSelected (i == idx);
			}
		}

		// here give one big button default width and one giant small buton, calculate how much to scale the Labels inside toobars to fit "OnMobile"
		private float GetLabelScale(
			float btnWidth, 
			float btnHeight, 
			params ToolbarButton[] toolbarButtons)
		{
			// Captions get 75% of the button width and 42% of its height.
			float avW = btnWidth - btnWidth * 0.25f;
			float avH = btnHeight - btnHeight * 0.58f;
			var lblTestBMFont = new CCLabelBMFont ("Equipment", "fonts/std-main-font-export.fnt");
			// "Equipment" sets a baseline scale. Each button caption, padded with "ii", can only
			// lower it. Example: 150 px available and text 300 px wide gives 0.5.
			float sc = System.Math.Min (avW / lblTestBMFont.ContentSize.Width, avH / lblTestBMFont.ContentSize.Height);
			if (toolbarButtons != null && toolbarButtons.Length > 0) {
				foreach (ToolbarButton btn in toolbarButtons) {
					var lblBmFontTest = new CCLabelBMFont (btn.Text+"ii", "fonts/std-main-font-export.fnt");
					float scLocal = System.Math.Min (avW / lblBmFontTest.ContentSize.Width, avH / lblBmFontTest.ContentSize.Height);
					if (sc == 0 || scLocal < sc) {
						sc = scLocal;
					}
				}
			}
			return sc;
		}

		protected float GetUsableHeight()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			float topbarH = winSize.Height * TOPBAR_HEIGHT_PCT;

			// Subtracts only 70% of the bar height. On a 720-high window the bar is 100.8 and the
			// result is 720 - 70.56 = 649.44.
			return winSize.Height - topbarH * 0.70f;
		}

		private void btn_OnButtonTap(object sender)
		{
			int idx = ((CCNode)sender).Tag;
			if (this.toolbarButtons[idx].IsToggle)
			{
				// Toggle buttons update the selection before the derived handler runs, so the
				// handler already sees the new state.
				this.SetToolbarButtonSelected (idx);
			}

			this.ToolbarButtonTap (idx);
		}

		private void btnHome_OnButtonTap(object sender)
		{
			try 
			{
				if (IsInTransition == false)
				{
					if (CCDirector.SharedDirector.CanPopScene)
					{
                        CCTransitionScene next = new CCTransitionFade(0.0f, new CCScene());

						// Pops back to stack level 1 rather than one level, with the same
						// zero-length fade pattern as NavigateBack.
						CCDirector.SharedDirector.PopToSceneStackLevel(1, XQContext.SceneTransitionTime, next);
					}
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}

		public void UpdateTitlebarValues()
		{

		}

		public virtual void ToolbarButtonTap(int buttonIdx)
		{
		}

		public virtual void OnBackButtonTap(object sender)
		{
			try
			{
				// Taps during a transition are ignored. Exceptions are passed to
				// XQHelper.HandleCommonError instead of propagating.
				if (IsInTransition == false)
				{
					this.NavigateBack();
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError (ex, this);
			}
		}
	}
}
