/*
 * Builds the achievements screen: a scrollable achievement list on the left, a trophies panel on
 * the right, and Share and game-service buttons in the title bar. The achs list is loaded once and
 * shared by the list, the trophies panel and the share image, so it must exist before any panel is
 * built. Sharing draws a trophy summary into an off-screen image. That image is either passed to
 * the phone service or saved with a confirmation shown, and a back press closes the confirmation
 * before anything else.
 */
using System;
using System.Collections.Generic;

using Cocos2D;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Common;
using XRes = Zenvodor.XQuest2Base.Res.Strings.XRes;
using Zenvodor.Common.Services.PhoneService;
using System.IO;
using Zenvodor.Common;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.XQuest2Base.Scenes.Achievements
{
    public class AchievementsLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Read by the list panel and turned into trophies for both the trophies panel and the
        /// share image.
        /// </summary>
        private List<AchievementListItem> achs;

        /// <summary>
        /// Set only while the save confirmation is open; confirmDlg_DialogClosed resets it to null.
        /// </summary>
        private ConfirmDialog confirmDlg;


        public AchievementsLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.achievementsTitle);

            CreateContents();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Returns true when a back press was spent closing the open confirmation (closed with
        /// false); false lets OnBackButtonTap fall through to the base behaviour.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }

            return false;
        }

        private void CreateContents()
        {
            // Must run first, as both panels built after it read achs.
            LoadAchievements();

            CreateListPanel();
            CreateTrophiesPanel();
            CreateButtonsPanel();
        }

        private void LoadAchievements()
        {
            achs = AchievementHelper.GetAchievementsList();
        }

        private void CreateListPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            float listWidth = wsize.Width * 0.55f;
            float listHeight = this.GetUsableHeight() * 0.85f;

            float posX = wsize.Width * 0.03f;
            float posY = this.GetUsableHeight() - listHeight;



            // The root is anchored at its top-left on the window top, so its bottom edge sits at
            // posY; for 1280x720 with a usable height of 620, listHeight is 527, posY 93 and the
            // root 627 high, 38.4 in from the left.
            float rHeight = wsize.Height - posY;
            CCNode achRoot = new CCNode();
            achRoot.ContentSize = new CCSize(listWidth, rHeight);
            achRoot.AnchorPoint = new CCPoint(0, 1);
            achRoot.Position = new CCPoint(posX, wsize.Height);
            this.AddChild(achRoot);

            posX = 0;
            posY = 0;
            float width = achRoot.ContentSize.Width;

            AchievementsListPanel achPanel = new AchievementsListPanel(this.achs, width, listHeight, posX, posY);
            achRoot.AddChild(achPanel);
        }

        private void CreateTrophiesPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            float height = this.GetUsableHeight() * 0.75f;
            float width = wsize.Width * 0.4f;
            // Right-aligned with a 3% margin: a 1280-wide window gives width 512 and posX 729.6.
            float posX = wsize.Width - width - wsize.Width * 0.03f;
            float posY = this.GetUsableHeight();
            List<AchievementTrophyItem> trophies = AchievementHelper.GetAchievementTrophies(achs);
            AchievementsTrophiesPanel panel = new AchievementsTrophiesPanel(trophies, width, height,posX, posY);
            this.AddChild(panel);
        }

        private void CreateButtonsPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            float bw = wsize.Width * 0.19f;
            float bh = btnBackTitlebar.ContentSizeInPixels.Height;
            // x is treated as the button's centre, so the Share button's right edge is at 98% of
            // the width: with 1280, bw is 243.2 and x 1132.8.
            float x = wsize.Width * 0.98f - bw/2;
            float y = btnBackTitlebar.PositionY;

            var btnShare = UIHelper.CreateFixedSizeButton("controls/button-std", bw, bh, x, y, XRes.stdShare);
            btnShare.OnButtonTap += new CCButtonTapDelegate(btnShare_OnButtonTap);
            topbarPanel.AddChild(btnShare);

            // Moves left past half the Share button and a 1% gap, then half the new button, giving
            // x 934.4 at 1280.
            x -= bw/2 + wsize.Width*0.01f;
            bw = wsize.Width * 0.1f;
            x -= bw/2;

            var btnGPlay = UIHelper.CreateFixedSizeButton("controls/button-gplay", bw, bh, x, y);
            btnGPlay.OnButtonTap += new CCButtonTapDelegate(btnGPlay_OnButtonTap);
            topbarPanel.AddChild(btnGPlay);
        }


        private void btnGPlay_OnButtonTap(object sender)
        {
            try
            {
                // Without a gamer service the tap does nothing; errors go to the common error
                // handler.
                if (XQContext.GamerService != null)
                {
                    XQContext.GamerService.ShowAchievements();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void btnShare_OnButtonTap(object sender)
        {
            float iw = 1280;
            float ih = 720;

            try
            {
                List<AchievementTrophyItem> items = AchievementHelper.GetAchievementTrophies(achs);
                AchievementsSharePanel panel = new AchievementsSharePanel(items, iw, ih);
                CCRenderTexture image = new CCRenderTexture((int)iw, (int)ih);
                // Cleared to transparent; Visit then draws the panel into the texture until End.
                image.BeginWithClear(0, 0, 0, 0);

                panel.Visit();

                image.End();

                string name = "Arcane Quest 2 Achievements - " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".jpg";

                using (MemoryStream stream = new MemoryStream())
                {
                    image.SaveToStream(stream, CCImageFormat.kCCImageFormatJPEG);

                    // With the phone service enabled the stream and name go to its
                    // SaveAndShareMedia; otherwise the image goes to the media library and a
                    // confirmation with the file name opens above the layer at z-order 1000.
                    if (PhoneServiceHelper.IsPhoneServiceEnabled)
                    {
                        PhoneServiceHelper.PhoneService.SaveAndShareMedia(stream, name);
                    }
                    else
                    {
                        PhoneHelper.SaveImageToMedia(stream, name);

                        confirmDlg = new ConfirmDialog(XRes.achShareSaved + "\n" + name, 34, true);
                        confirmDlg.InitDialog(75, 70);
                        confirmDlg.DialogClosed += new Action<bool>(confirmDlg_DialogClosed);
                        this.AddChild(confirmDlg, 1000);
                    }
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
            finally
            {
                // After every attempt a second blank texture of the same size is created and
                // cleared; exceptions here are ignored so none leave the tap handler.
                try
                {
                    CCRenderTexture img2 = new CCRenderTexture((int)iw, (int)ih);
                    img2.BeginWithClear(0, 0, 0, 0);
                    img2.End();
                }
                catch
                { }
            }

        }

        private void confirmDlg_DialogClosed(bool obj)
        {
            confirmDlg = null;
        }
    }
}
