/*
 * Builds the achievements screen under a standard title bar. The achievement list is loaded once
 * into achs, and it feeds both the scrolling list on the left and the trophy panel on the right.
 * Two title-bar buttons open the gamer service's achievements view or share an image. Sharing
 * renders an AchievementsSharePanel off-screen at 1280×720, encodes it as JPEG, and either hands
 * it to the phone service or saves it and shows a confirmation dialog. While that dialog is open,
 * confirmDlg is set and the back button closes the dialog instead of leaving the screen.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.PhoneService;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using XnaGraphics = Microsoft.Xna.Framework.Graphics;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Achievements
{
	public class AchievementsLayer : BaseTitleBarLayer
	{
		/// <summary>
		/// Filled by LoadAchievements before any panel is built; the list panel, the trophy panel
		/// and the share handler all read it.
		/// </summary>
		List<AchievementListItem> achs;
		ConfirmDialog confirmDlg;

		public AchievementsLayer() {
			CreateBackground();

			CreateStdTitleBar(true);

			CreateStdTitleLabel(XRes.achievementsTitle);

			CreateContents();
		}

		public override void OnBackButtonTap(object sender) {
			// The base back handling runs only when no open dialog used up the press.
			if (!BackButtonPressed())
				base.OnBackButtonTap(sender);
		}

		public bool BackButtonPressed() {
			if (confirmDlg != null) {
				confirmDlg.Close(false);
				return true;
			}

			return false;
		}

		void CreateContents() {
			LoadAchievements();

			CreateListPanel();
			CreateTrophiesPanel();
			CreateButtonsPanel();
		}

		void LoadAchievements() {
			achs = AchievementHelper.GetAchievementsList();
		}

		void CreateListPanel() {
			var winSize = CCDirector.SharedDirector.WinSize;

			var pw = winSize.Width * 0.53f;
			var ph = ContentSize.Height * 0.84f;
			var px = winSize.Width * 0.01f;
			var py = ContentSize.Height * 0.03f;

			// Anchor (0,1) at the window's top edge hangs the holder down from the top, and its
			// height is the window height less the bottom margin py.
			var py2 = winSize.Height - py;
			var pnl = new CCNode {
				ContentSize = new CCSize(pw, py2),
				AnchorPoint = new CCPoint(0, 1),
				Position = new CCPoint(px, winSize.Height)
			};
			AddChild(pnl);

			px = 0;
			py = 0;
			pw = pnl.ContentSize.Width;
			var list = new AchievementsListPanel(achs, pw, ph, px, py);
			pnl.AddChild(list);
		}

		void CreateTrophiesPanel() {
			var winSize = CCDirector.SharedDirector.WinSize;

			var pnlw = winSize.Width * 0.4f;
			var pnlh = GetUsableHeight() * 0.75f;
			// Right-aligns the panel with a 3% window margin: on a 1280-wide window, pnlw is 512
			// and pnlx is 1280 − 512 − 38.4 = 729.6.
			var pnlx = winSize.Width - pnlw - winSize.Width * 0.03f;
			var pnly = GetUsableHeight();

			var trophies = AchievementHelper.GetAchievementTrophies(achs);
			var pnl = new AchievementsTrophiesPanel(trophies, pnlw, pnlh, pnlx, pnly);
			AddChild(pnl);
		}

		void CreateButtonsPanel() {
			var winSize = CCDirector.SharedDirector.WinSize;

			var bw = winSize.Width * 0.19f;
			var bh = btnBackTitlebar.ContentSizeInPixels.Height;
			// bx is 98% of the window width less half the button width; at 1280 px that is 1254.4
			// − 121.6 = 1132.8.
			var bx = winSize.Width * 0.98f - bw / 2;
			var by = btnBackTitlebar.PositionY;

			var btnShare = UIHelper.CreateFixedSizeButton("controls/button-std", bw, bh, bx, by, XRes.stdShare);
			btnShare.OnButtonTap += btnShare_OnButtonTap;
			topbarPanel.AddChild(btnShare);

			// Steps left by half the share button's width, a 1% gap and half of the square second
			// button (its width is set to bh), so the two x positions differ by both half widths
			// plus the gap.
			bx -= bw / 2 + winSize.Width * 0.01f;
			bw = bh;
			bx -= bw / 2;

			var btnGPlay = UIHelper.CreateFixedSizeButton("controls/button-gplay", bw, bh, bx, by);
			btnGPlay.OnButtonTap += btnGPlay_OnButtonTap;
			topbarPanel.AddChild(btnGPlay);
		}

		void btnGPlay_OnButtonTap(object sender) {
			try {
				if (XQContext.GamerService != null)
					XQContext.GamerService.ShowAchievements();
			} catch (System.Exception exc) {
				XQHelper.HandleCommonError(exc, this);
			}
		}

		void btnShare_OnButtonTap(object sender) {
			var imageW = 1280f;
			var imageH = 720f;

			try {
				var achTrophies = AchievementHelper.GetAchievementTrophies(achs);
				var panel = new AchievementsSharePanel(achTrophies, imageW, imageH);

				// Visit must run between BeginWithClear and End so the panel draws into this
				// transparent-cleared target rather than the screen.
				var rtex = new CCRenderTexture((int)imageW, (int)imageH, XnaGraphics.SurfaceFormat.Color, XnaGraphics.DepthFormat.None, XnaGraphics.RenderTargetUsage.PreserveContents);
				rtex.BeginWithClear(0, 0, 0, 0);

				panel.Visit();

				rtex.End();

				var filename = "AQ Adventures Achievements - " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".jpg";
				using (var imgStream = new System.IO.MemoryStream()) {
					rtex.SaveToStream(imgStream, CCImageFormat.Jpg);

					if (PhoneServiceHelper.IsPhoneServiceEnabled) {
						PhoneServiceHelper.PhoneService.SaveAndShareMedia(imgStream, filename);
					} else {
						PhoneHelper.SaveImageToMedia(imgStream, filename);

						// Only this branch opens a dialog, so confirmDlg stays null after sharing
						// through the phone service.
						confirmDlg = new ConfirmDialog(XRes.achShareSaved + "\n" + filename, 34, true);
						confirmDlg.InitDialog(75f, 70f);
						confirmDlg.DialogClosed += confirmDlg_DialogClosed;
						AddChild(confirmDlg, 1000);
					}
				}
			} catch (Exception exc) {
				XQHelper.HandleCommonError(exc, this);
			} finally {
				try {
					var rtex = new CCRenderTexture((int)imageW, (int)imageH, XnaGraphics.SurfaceFormat.Color, XnaGraphics.DepthFormat.None, XnaGraphics.RenderTargetUsage.PreserveContents);
					rtex.BeginWithClear(0, 0, 0, 0);
					rtex.End();
				} catch {
				}
			}
		}

		void confirmDlg_DialogClosed(bool obj) {
			// Resetting the field lets the back button leave the screen again.
			confirmDlg = null;
		}
	}

}
