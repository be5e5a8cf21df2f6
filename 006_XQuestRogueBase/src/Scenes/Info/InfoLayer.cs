/*
 * Builds the info screen: a background, a standard title bar and title, a scrollable panel with
 * the formatted credits text, and a row of five icon buttons along the top right. The constructor
 * runs the whole build in order: background, title bar, title, then text panel and buttons. Each
 * button handler calls one PhoneHelper action inside a try block. A failure is passed to
 * XQHelper.HandleCommonError with this layer, so it is reported instead of escaping the tap
 * handler.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.XQuestRogueBase.Scenes.Info
{
    public class InfoLayer : BaseTitleBarLayer
    {
        #region Constructor, destructor
        public InfoLayer()
        {
            //Create background
            this.CreateBackground();

            //Create title bar
            this.CreateStdTitleBar(true);

            //Create title
            this.CreateStdTitleLabel(XRes.infoTitle);

            //Create contents
            CreateContents();
        }
        #endregion

        #region Public helpers
        /// <summary>
        /// BackButtonPressed on this layer always returns false, so the base class back handling
        /// always runs.
        /// </summary>
        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }
        public bool BackButtonPressed()
        {
            return false;
        }
        #endregion

        #region Private Helpers
        private void CreateContents()
        {
            //Create texts panel
            CreateTextsPanel();

            //Create buttons
            CreateButtonsPanel();
        }
        private void CreateTextsPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;

            // The panel spans 90% of the window width with a 5% margin on each side. Its height is
            // 94% of the usable height and its top sits at 97%, which leaves a 3% gap below. For a
            // usable height of 400: panelH = 376 and panelY = 388 - 376 = 12.
            float panelX = wsize.Width * 0.05f;
            float panelW = wsize.Width * 0.9f;
            float panelH = GetUsableHeight() * 0.94f;
            float panelY = GetUsableHeight() * 0.97f - panelH;

            //Create scrollable panel
            var scrollPanel = new CCScrollView(new CCSize(panelW, panelH));
            scrollPanel.Direction = CCScrollViewDirection.Vertical;

            //Get default text size
            CCLabelBMFont lblDummy = new CCLabelBMFont(new string('A',6) + new string('a',50) + new string(' ',7), "fonts/std-spaced-font-export.fnt");
            // The dummy text is 63 characters (6 capitals, 50 lowercase, 7 spaces). Scaling its
            // measured width to panelW makes a line of about that length fill the panel width.
            float textScale = panelW / lblDummy.ContentSize.Width;

            //Create 'container'
            CCLabelBMFont container = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", panelW, CCTextAlignment.Center);
            container.Scale = textScale;
            container.SetString(UIHelper.FormatLongText(XRes.infoCreditsText), true);
            // Anchored at bottom centre and placed at x = panelW / 2, so the text is centred
            // horizontally in the scroll container.
            container.AnchorPoint = new CCPoint(0.5f, 0);
            container.Position = new CCPoint(panelW / 2, 0);
            scrollPanel.Bounceable = false;
            scrollPanel.ClippingToBounds = true;
            // Zoom is pinned at 1, so only vertical scrolling changes what is shown.
            scrollPanel.MinScale = scrollPanel.MaxScale = scrollPanel.ZoomScale = 1.0f;
            scrollPanel.AddChild(container, 0, 0);
            scrollPanel.AnchorPoint = new CCPoint(0, 0);
            scrollPanel.Position = new CCPoint(panelX, panelY);
            // The content height is at least the panel height, so a short text still gets a
            // full-height scroll area.
            scrollPanel.ContentSize = new CCSize(panelW, System.Math.Max(panelH,container.ContentSizeInPixels.Height));
            // The offset is zero or negative. When the content is taller than the view, a negative
            // Y lines the container's top up with the top of the view, so reading starts at the
            // first line.
            scrollPanel.SetContentOffset(new CCPoint(0,
                                                    Math.Min(0,scrollPanel.BoundingBox.Size.Height - scrollPanel.Container.ContentSize.Height)), false);
            AddChild(scrollPanel);

            // When the text is shorter than the view, the whole panel is raised by the unused
            // height so the text sits at the top instead of the bottom.
            if (container.ContentSizeInPixels.Height < scrollPanel.BoundingBox.Size.Height)
            {
                //Move it to top
                scrollPanel.Position = new CCPoint(panelX, 
                                                    panelY + 
                                                    (scrollPanel.BoundingBox.Size.Height - container.ContentSizeInPixels.Height));
            }
        }
        private void CreateButtonsPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;

            //Define button layout
            float space = wsize.Width * 0.01f;
            // The buttons are square. Their side is the smaller of 12% of the window height and
            // 5.5% of its width; on 800x480 that is min(57.6, 44) = 44.
            var btnSize = Math.Min(wsize.Height * 0.12f, wsize.Width * 0.055f);
            // x and y are button centres (anchor 0.5, 0.5), and the first button sits 1% in from
            // the right and top edges. On 800x480: x = 792 - 22 = 770 and y = 480 - 22 - 4.8 =
            // 453.2.
            float x = wsize.Width * 0.99f - btnSize/2;
            float y = wsize.Height - btnSize/2 - wsize.Height * 0.01f;

            //Create Mail-button
            var btnMail = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-email"), btnSize, btnSize, x, y, " ");
            btnMail.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnMail.OnButtonTap += new CCButtonTapDelegate(btnMail_OnButtonTap);
            AddChild(btnMail);

            //Position next button
            x -= btnSize;
            // Each following button moves left by one button width plus a 1% gap, so the row runs
            // right to left: mail, web, share, rate, then the social page. On 800x480 the second
            // centre is 770 - 44 - 8 = 718.
            x -= space;

            //Create Web-button
            var btnWeb = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-web"), btnSize, btnSize, x, y, " ");
            btnWeb.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnWeb.OnButtonTap += new CCButtonTapDelegate(btnWeb_OnButtonTap);
            AddChild(btnWeb);

            //Position next button
            x -= btnSize;
            x -= space;

            //Create Share-button
            var btnShare = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-share"), btnSize, btnSize, x, y, " ");
            btnShare.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnShare.OnButtonTap += new CCButtonTapDelegate(btnShare_OnButtonTap);
            AddChild(btnShare);

            //Position next button
            x -= btnSize;
            x -= space;

            //Create Rate-button
            var btnRate = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-rate"), btnSize, btnSize, x, y, " ");
            btnRate.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnRate.OnButtonTap += new CCButtonTapDelegate(btnRate_OnButtonTap);
            AddChild(btnRate);

            //Position next button
            x -= btnSize;
            x -= space;

            //Create Facebook-button
            var btnFacebook = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-facebook"), btnSize, btnSize, x, y, " ");
            btnFacebook.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnFacebook.OnButtonTap += new CCButtonTapDelegate(btnFacebook_OnButtonTap);
            AddChild(btnFacebook);
        }
        #endregion

        #region Button-event handlers
        private void btnMail_OnButtonTap(object sender)
        {
            try
            {
                // Opens an email draft with a fixed subject and recipient.
                PhoneHelper.SendEmail("Arcane Quest Adventures Info", "info@gamestudio.example");
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        private void btnWeb_OnButtonTap(object sender)
        {
            try
            {
                PhoneHelper.OpenUrL("http://www.gamestudio.example");
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        private void btnShare_OnButtonTap(object sender)
        {
            try
            {
                // Shares the app identifier together with the localized share title and message.
                PhoneHelper.OpenShareApp("com.zenvodor.xquestrogue", XRes.shareTitle, XRes.shareMessage);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        private void btnFacebook_OnButtonTap(object sender)
        {
            try
            {
                // Opens the social page, passing the helper both a web link and a page identifier.
                PhoneHelper.LaunchFacebook("https://www.facebook.com/examplegamepage", "FACEBOOK_PAGE_ID");
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        private void btnRate_OnButtonTap(object sender)
        {
            try
            {
                // If the rating page cannot be opened, the store page for the same app identifier
                // is tried instead. Only a failure of that second call reaches HandleCommonError,
                // so an OpenRate failure by itself shows nothing.
                PhoneHelper.OpenRate();
            }
            catch
            {
                try
                {
                    PhoneHelper.OpenMarketplace("com.zenvodor.xquestrogue");
                }
                catch (Exception ex)
                {
                    XQHelper.HandleCommonError(ex, this);
                }
            }
        }
        #endregion
    }
}
