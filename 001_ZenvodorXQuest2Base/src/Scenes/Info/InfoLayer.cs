/*
 * Shows the info screen, which has a vertically scrolling credits text under the title bar and a
 * row of five square buttons at the top right. Each button calls a PhoneHelper action, such as
 * email, web page, share, rating or social page, and hands any exception to
 * XQHelper.HandleCommonError with this layer. Back presses first go to BackButtonPressed, which
 * closes the confirmation dialog if one is set, and only fall through to the base title-bar
 * behaviour when nothing was closed. InfoScene calls the same BackButtonPressed for the hardware
 * back key.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Domain;

namespace Zenvodor.XQuest2Base.Scenes.Info
{
	public class InfoLayer : BaseTitleBarLayer
	{
		private ConfirmDialog confirmDlg = null;
		
		public InfoLayer()
		{
			CreateBackground();
			CreateStdTitleBar (true);
			CreateStdTitleLabel (XRes.infoTitle);
			CreateContents ();
		}
		
		/// <summary>
		/// The base back action runs only when BackButtonPressed did not consume the press.
		/// </summary>
		public override void OnBackButtonTap(object sender)
		{
			if (!BackButtonPressed()) 
			{
				base.OnBackButtonTap(sender);
			}
		}
		
		/// <summary>
		/// Returns true after closing an open confirmation dialog, so the caller does not also
		/// navigate back.
		/// </summary>
		public bool BackButtonPressed()
		{
			if (confirmDlg != null) {
				confirmDlg.Close (false);
				return true;
			}
			return false;
		}
		
		private void CreateContents()
		{
			CreateTextsPanel ();
			CreateButtonsPanel ();
		}
		
		private void CreateTextsPanel()
		{
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			// The panel takes 90% of the width and 94% of the usable height, with its top at 97%
			// of that height. Example: a usable height of 600 gives height 564 and y = 582 - 564 =
			// 18.
			float panelWidth = size.Width * 0.9f;
			float panelHeight = GetUsableHeight() * 0.94f;
			
			float panelX = size.Width * 0.05f;
			float panelY = GetUsableHeight() * 0.97f - panelHeight;
			
			CCScrollView scroll = new CCScrollView(new CCSize(panelWidth, panelHeight));
			scroll.Direction = CCScrollViewDirection.Vertical;
			
			// The text scale is measured with a sample line of 63 characters, so about that many
			// characters of this font fill the panel width.
			CCLabelBMFont temp = new CCLabelBMFont(new string('A', 6) + new string('a', 50) + new string(' ', 7), "fonts/std-spaced-font-export.fnt");
			float scale = panelWidth / temp.ContentSize.Width;
			
			CCLabelBMFont item = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", panelWidth, CCTextAlignment.Center);
			item.Scale = scale;
			item.SetString(UIHelper.FormatLongText(XRes.infoCreditsText), true);
			
			// The text is anchored bottom-centre at the bottom of the scroll container and grows
			// upward from there.
			item.AnchorPoint = new CCPoint(0.5f, 0);
			item.Color = new CCColor3B(255, 255, 210);
			item.Position = new CCPoint(panelWidth / 2, 0);
			
			scroll.Bounceable = false;
			scroll.ClippingToBounds = true;
			
			scroll.MinScale = scroll.MaxScale = scroll.ZoomScale = 1;
			
			scroll.AddChild(item, 0, 0);
			
			scroll.AnchorPoint = new CCPoint(0, 0);
			
			scroll.Position = new CCPoint(panelX, panelY);
			// The content height is at least the panel height, so short text still fills the
			// scroll area.
			scroll.ContentSize = new CCSize(panelWidth, Math.Max(panelHeight, item.ContentSizeInPixels.Height));
			
			// An offset of min(0, view height - content height) scrolls to the top of the text.
			// Example: a view of 500 and content of 800 gives an offset of -300.
			scroll.SetContentOffset(new CCPoint(0, Math.Min(0, scroll.BoundingBox.Size.Height - scroll.Container.ContentSize.Height)), false);
			
			AddChild(scroll);
			
			// When the text is shorter than the panel, the whole scroll view is moved up by the
			// gap so the text starts at the panel's top. Example: panelY 18, view 564 and text 400
			// give y = 182.
			if (item.ContentSizeInPixels.Height < scroll.BoundingBox.Size.Height)
				scroll.Position = new CCPoint(panelX, panelY + (scroll.BoundingBox.Size.Height - item.ContentSizeInPixels.Height));
		}
		
		private void CreateButtonsPanel()
		{
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			float buttonSpace = size.Width * 0.01f;
			// Buttons are squares sized min(12% of height, 5.5% of width) and placed from the
			// right edge leftward, each step being one button plus 1% of the width. Example: at
			// 800x480 the size is 44, the first centre x is 770 and the next is 718.
			float buttonSize = Math.Min(size.Height * 0.12f, size.Width * 0.055f);
			
			float x = size.Width * 0.99f - buttonSize / 2;
			float y = size.Height - buttonSize / 2 - size.Height * 0.01f;
			
			CDControlButton btn;
			
			btn = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-email"),
			                                     buttonSize, buttonSize, 
			                                     x, y,
			                                     " ");
			btn.AnchorPoint = new CCPoint(0.5f, 0.5f);
			btn.OnButtonTap += new CCButtonTapDelegate(btnMail_OnButtonTap);
			AddChild(btn);
			
			x -= buttonSize;
			x -= buttonSpace;
			
			btn = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-web"),
			                                     buttonSize, buttonSize, 
			                                     x, y,
			                                     " ");
			btn.AnchorPoint = new CCPoint(0.5f, 0.5f);
			btn.OnButtonTap += new CCButtonTapDelegate(btnWeb_OnButtonTap);
			AddChild(btn);
			
			x -= buttonSize;
			x -= buttonSpace;
			
			btn = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-share"),
			                                     buttonSize, buttonSize, 
			                                     x, y,
			                                     " ");
			btn.AnchorPoint = new CCPoint(0.5f, 0.5f);
			btn.OnButtonTap += new CCButtonTapDelegate(btnShare_OnButtonTap);
			AddChild(btn);
			
			x -= buttonSize;
			x -= buttonSpace;
			
			btn = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-rate"),
			                                     buttonSize, buttonSize, 
			                                     x, y,
			                                     " ");
			btn.AnchorPoint = new CCPoint(0.5f, 0.5f);
			btn.OnButtonTap += new CCButtonTapDelegate(btnRate_OnButtonTap);
			AddChild(btn);
			
			x -= buttonSize;
			x -= buttonSpace;
			
			btn = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-facebook"),
			                                     buttonSize, buttonSize, 
			                                     x, y,
			                                     " ");
			btn.AnchorPoint = new CCPoint(0.5f, 0.5f);
			btn.OnButtonTap += new CCButtonTapDelegate(btnFacebook_OnButtonTap);
			AddChild(btn);
			
		}
		
		private void btnMail_OnButtonTap(object sender)
		{
			try 
			{
				PhoneHelper.SendEmail("Arcane Quest 2 Info", "info@game-studio.example");
			} 
			catch(Exception exc) 
			{
				XQHelper.HandleCommonError (exc, this);
			}
		}
		
		private void btnWeb_OnButtonTap(object sender)
		{
			try 
			{
				PhoneHelper.OpenUrL("http://www.game-studio.example");
			} 
			catch(Exception exc) 
			{
				XQHelper.HandleCommonError (exc, this);
			}
		}
		
		private void btnShare_OnButtonTap(object sender)
		{
			try 
			{
				PhoneHelper.OpenShareApp("com.zenvodor.xquest2", XRes.shareTitle, XRes.shareMessage);
			} 
			catch(Exception exc) 
			{
				XQHelper.HandleCommonError (exc, this);
			}	
		}
						
		private void btnFacebook_OnButtonTap(object sender)
		{
			try 
			{
				PhoneHelper.LaunchFacebook("https://www.facebook.com/example-game-page", "FACEBOOK_PAGE_ID");
			} 
			catch(Exception exc) 
			{
				XQHelper.HandleCommonError (exc, this);
			}
		}
		
		/// <summary>
		/// If OpenRate throws, the store page is opened instead, and an error is reported only when
		/// that fallback also fails.
		/// </summary>
		private void btnRate_OnButtonTap(object sender)
		{
			try 
			{
				PhoneHelper.OpenRate();
			} 
			catch 
			{
				try 
				{
					PhoneHelper.OpenMarketplace("com.zenvodor.xquest2");
				} 
				catch(Exception exc) 
				{
					XQHelper.HandleCommonError (exc, this);
				}
			}
		}
		
	}
}
