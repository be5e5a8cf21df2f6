/*
 * Builds the game-mode choice screen: a background and title bar, then two side-by-side columns,
 * one for mode 0 (normal) and one for mode 1 (hardcore). Each column holds a rotated scroll
 * backdrop, a button and a black description label. Each button carries its mode in Tag. Tapping a
 * button creates a new game slot for that mode and navigates to the intro scene; any failure goes
 * to the common error handler.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Scenes.Intro;
using Zenvodor.Common.Cocos2d.Common;
using Zenvodor.XQuest2Base.Res.Strings;


namespace Zenvodor.XQuest2Base.Scenes.ModeSelection
{
    public class ModeSelectionLayer : BaseTitleBarLayer
    {
        public ModeSelectionLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.modeSelTitle);
            CreateContents();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// This always returns false, so a back tap falls through to the base handling.
        /// ModeSelectionScene also queries it for hardware back presses.
        /// </summary>
        public bool BackButtonPressed()
        {
            return false;
        }


        #region Layout

        private void CreateContents()
        {
            AddModeContents(0);
            AddModeContents(1);
        }

        private void AddModeContents(int mode)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float xMargin = winSize.Width * 0.05f;
            float middleMargin = winSize.Width * 0.03f;
            // The width left after two outer margins and one middle gap is split in two. For
            // example, at 800 px wide the margins are 40, the gap is 24 and each column is
            // (800-80-24)/2 = 348.
            float columnWidth = (winSize.Width - (xMargin * 2) - middleMargin) / 2;

            // The sprite is rotated 90 degrees below, so its width is scaled to half the screen
            // height and its height to the column width. After rotation it therefore spans the
            // column across and half the screen down.
            float bgWidth = winSize.Height * 0.5f;
            float bgHeight = columnWidth;

            float x = xMargin + columnWidth / 2;
            float y = winSize.Height * 0.5f;

            string modeText = XRes.modeNormal;
            string modeDescText = UIHelper.FormatStringForUI(XRes.modeNormalDesc);

            if (mode == 1)
            {
                // The second column's centre is one column plus the gap further right: 40+174 =
                // 214 becomes 214+348+24 = 586 in the 800 px example.
                x += columnWidth + middleMargin;
                modeText = XRes.modeHardcore;
                modeDescText = UIHelper.FormatStringForUI(XRes.modeHardcoreDesc);
            }
             
            CCSprite bgEnabled = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
            bgEnabled.ScaleX = bgWidth / bgEnabled.ContentSize.Width;
            bgEnabled.ScaleY = bgHeight / bgEnabled.ContentSize.Height;
            bgEnabled.Rotation = 90f;
            bgEnabled.AnchorPoint = new CCPoint(0.5f, 0.5f);
            bgEnabled.Position = new CCPoint(x, y);
            AddChild(bgEnabled);

            y = winSize.Height * 0.55f;
            // The button and text use 70% of the column width so they sit inside the backdrop.
            columnWidth *= 0.7f;

            float btnHeight = winSize.Height * 0.12f;

            CDControlButton btnMode = UIHelper.CreateFixedSizeButton("controls/button-std", columnWidth, btnHeight, x, y, modeText);
            btnMode.Tag = mode;
            btnMode.OnButtonTap += new CCButtonTapDelegate(btnStartGame_OnButtonTap);
            AddChild(btnMode);

            // The description's top edge starts just under the button, half the button height plus
            // 1% of the screen height below its centre.
            y -= (btnHeight / 2 + winSize.Height * 0.01f);

            // A fixed 29-character sample is measured to get a scale at which that sample exactly
            // fills the shortened column width. The description label reuses this scale.
            CCLabelBMFont testLabel = new CCLabelBMFont(new string('A', 2) + new string('a', 22) + new string(' ', 5), "fonts/std-spaced-font-export.fnt");
            float scale = columnWidth / testLabel.ContentSize.Width;

            CCLabelBMFont labelDesc = new CCLabelBMFont(modeDescText, "fonts/std-spaced-font-export.fnt", columnWidth, CCTextAlignment.Center);
            labelDesc.Scale = scale;
            labelDesc.AnchorPoint = new CCPoint(0.5f, 1f);
            labelDesc.Position = new CCPoint(x, y);
            labelDesc.Color = new CCColor3B(0, 0, 0);
            AddChild(labelDesc);
        }
        #endregion




        #region Events

        void btnStartGame_OnButtonTap(object sender)
        {
            try
            {
                // The Tag set in AddModeContents is the mode index (0 or 1) that the new game slot
                // is created with.
                int mode = ((CCNode)sender).Tag;
                XQContext.CreateNewGameSlot(mode);
                IntroScene scene = new IntroScene();
                this.NavigateTo(scene, false);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        #endregion


    }
}
