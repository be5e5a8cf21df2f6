/*
 * Builds an info screen: a layer with a background, a title bar, a scrollable block of centred
 * text that shows the multiplayer pass code, and a row of three icon buttons in the top-right
 * corner. The email, web and social-page buttons each call a phone helper, and any exception goes
 * to a shared error handler. The scene wraps a new layer and forwards back-button queries to its
 * first child. The layer answers false, so the default back handling runs.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.OnlineInfo
{
    public class OnlineInfoLayer : BaseTitleBarLayer
    {
        public OnlineInfoLayer()
        {
            // The background is added first, so the title bar and contents added later at the same
            // z-order are drawn over it.
            CreateBackground();

            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.infoTitle);

            CreateContents();
        }

        public override void OnBackButtonTap(object sender)
        {
            // BackButtonPressed currently returns false, so control always falls through to the
            // base handler.
            if (BackButtonPressed())
                return;

            base.OnBackButtonTap(sender);
        }

        public bool BackButtonPressed()
        {
            return false;
        }

        #region Overall

        //
        // Overall
        //

        void CreateContents()
        {
            CreateTextsPanel();
            CreateButtonsPanel();
        }

        void CreateTextsPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // The panel fills 90% of the width with 5% margins. Its height is 94% of the usable
            // height, and its top edge sits at 97%: with a usable height of 1000 it is 940 high,
            // and Y = 970 - 940 = 30.
            float panelX = winSize.Width * 0.05f;
            float panelW = winSize.Width * 0.9f;
            float panelH = GetUsableHeight() * 0.94f;
            float panelY = GetUsableHeight() * 0.97f - panelH;

            CCScrollView scrollView = new CCScrollView(new CCSize(panelW, panelH));
            scrollView.Direction = CCScrollViewDirection.Vertical;

            //
            // Specify a description to calculate the scale ratio
            //
            CCLabelBMFont testLabel = new CCLabelBMFont(
                new string('A', 8) + new string('a', 48) + new string(' ', 7),
                "fonts/std-spaced-font-export.fnt");
            // The scale makes a reference line of 63 characters (8 capitals, 48 lowercase, 7
            // spaces) exactly fill the panel width. If that line measures 1200 and panelW is 900,
            // every glyph is drawn at 0.75.
            float scaleRatio = panelW / testLabel.ContentSize.Width;

            //
            // Create real description
            //
            CCLabelBMFont label = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", panelW, CCTextAlignment.Center);
            label.Scale = scaleRatio;

            // A null or empty pass code is shown as four question marks.
            string text = String.Format(XRes.onlineInfoText, 
                String.IsNullOrEmpty(MPContext.PassCode) ? "????" : MPContext.PassCode);

            label.SetString(UIHelper.FormatLongText(text), true);
            // The label is anchored at its bottom centre, at the container's horizontal middle and
            // y = 0.
            label.AnchorPoint = new CCPoint(0.5f, 0.0f);
            label.Color = new CCColor3B(0xFF, 0xFF, 0xD2);

            label.Position = new CCPoint(panelW / 2, 0);
            scrollView.Bounceable = false;
            scrollView.ClippingToBounds = true;
            // Zoom is pinned at 1, so the view can only scroll.
            scrollView.MinScale = scrollView.MaxScale = scrollView.ZoomScale = 1;
            scrollView.AddChild(label, 0, 0);

            scrollView.AnchorPoint = new CCPoint(0, 0);
            scrollView.Position = new CCPoint(panelX, panelY);
            // The container is never shorter than the panel, even when the text is short.
            scrollView.ContentSize = new CCSize(
                panelW, Math.Max(panelH, label.ContentSizeInPixels.Height));

            // Scrolls to the top of the text. With a panel of 940 and content of 1500, the offset
            // is -560. When the content fits, the minimum keeps the offset at 0.
            scrollView.SetContentOffset(
                new CCPoint(0, Math.Min(0, scrollView.BoundingBox.Size.Height - scrollView.Container.ContentSize.Height)),
                false);

            AddChild(scrollView);

            // Text shorter than the panel would sit at its bottom, so the whole view is raised by
            // the gap. A panel of 940 and a label of 600 lift it by 340.
            if (label.ContentSizeInPixels.Height < scrollView.BoundingBox.Size.Height)
                scrollView.Position = new CCPoint(
                    panelX,
                    panelY + (scrollView.BoundingBox.Size.Height - label.ContentSizeInPixels.Height));
        }

        void CreateButtonsPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float offsetX = winSize.Width * 0.01f;

            // The square side is the smaller of 12% of the height and 5.5% of the width. The first
            // button's right edge lands at 99% of the width, 1% below the top.
            float buttonSize = Math.Min(winSize.Height * 0.12f, winSize.Width * 0.055f);
            float buttonX = winSize.Width * 0.99f - (buttonSize / 2);
            float buttonY = winSize.Height - (buttonSize / 2) - winSize.Height * 0.01f;
            CDControlButton btnMail = UIHelper.CreateFixedSizeButton(
                UIHelper.CI("controls/button-email"), buttonSize, buttonSize, buttonX, buttonY, " ");
            btnMail.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnMail.OnButtonTap += btnMail_OnButtonTap;
            AddChild(btnMail);

            // Each later button moves left by one button width plus a 1%-of-width gap, so the
            // order from right to left is mail, web, social page.
            buttonX -= buttonSize;
            buttonX -= offsetX;
            CDControlButton btnWeb = UIHelper.CreateFixedSizeButton(
                UIHelper.CI("controls/button-web"), buttonSize, buttonSize, buttonX, buttonY, " ");
            btnWeb.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnWeb.OnButtonTap += btnWeb_OnButtonTap;
            AddChild(btnWeb);

            buttonX -= buttonSize;
            buttonX -= offsetX;
            CDControlButton btnFacebook = UIHelper.CreateFixedSizeButton(
                UIHelper.CI("controls/button-facebook"), buttonSize, buttonSize, buttonX, buttonY, " ");
            btnFacebook.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnFacebook.OnButtonTap += btnFacebook_OnButtonTap;
            AddChild(btnFacebook);
        }

        void btnMail_OnButtonTap(object sender)
        {
            try
            {
                PhoneHelper.SendEmail("Arcane Quest 2 Online Info", "info@studio.example");
            }
            catch (Exception e)
            {
                // A failure to open the mail composer is reported through the common handler, with
                // this layer as context.
                XQHelper.HandleCommonError(e, this);
                return;
            }
        }

        void btnWeb_OnButtonTap(object sender)
        {
            try
            {
                PhoneHelper.OpenUrL("http://www.studio.example/arcane-quest2");
            }
            catch (Exception e)
            {
                // A failure to open the browser is handled the same way as in the mail handler.
                XQHelper.HandleCommonError(e, this);
                return;
            }
        }

        void btnFacebook_OnButtonTap(object sender)
        {
            try
            {
                PhoneHelper.OpenUrL("https://www.facebook.com/arcanequest2");
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
                return;
            }
        }

        #endregion

    }

    public class OnlineInfoScene : BaseScene
    {
        public OnlineInfoScene()
            : base(new OnlineInfoLayer())
        {
        }

        #region override

        public override bool BackButtonPressed()
        {
            try
            {
                // The first child is cast to the info layer. Any exception, including a failed
                // cast, is swallowed, and the press is reported as not handled.
                if (ChildrenCount > 0)
                    return ((OnlineInfoLayer)Children[0]).BackButtonPressed();
            }
            catch
            {
            }
            return false;
        }

        #endregion

    }
}
